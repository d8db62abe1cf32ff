/*
 * Shows a map file's header, linear factors and squareness as text in a property grid, and writes
 * the edited text back as doubles. Init copies the header fields. The Fill methods round each
 * factor to eight decimal places through decimal and format it in the current culture. The Update
 * methods parse the text back with that same culture, so loading and saving must run under one
 * culture. The class also acts as its own type descriptor: it returns the reflected properties and
 * events with a fixed list of names removed, which hides MachineNumber from the grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using DalnoVelWrapper;

namespace DalnoVel.Editor
{
    public class RenishawMapConfiguration : BaseMapConfiguration, ICustomTypeDescriptor
    {
        #region File Header

        /// <summary>
        /// The first three header fields are read-only in the grid and UpdateData never writes them
        /// back; the other five are edited and parsed on save.
        /// </summary>
        [property: Category("File Header"), PropertyOrder(1), ReadOnly(true), DisplayName("OEM ID")]
        public string oemId { get; set; }

        [property: Category("File Header"), PropertyOrder(2), ReadOnly(true), DisplayName("Map ID")]
        public string mapId { get; set; }

        [property: Category("File Header"), PropertyOrder(3), ReadOnly(true), DisplayName("Build on")] //Date
        public string buildOn { get; set; }

        [property: Category("File Header"), PropertyOrder(4), DisplayName("Tilt")]
        public string tilt { get; set; }

        [property: Category("File Header"), PropertyOrder(5), DisplayName("Bend 2")]
        public string bend2 { get; set; }

        [property: Category("File Header"), PropertyOrder(6), DisplayName("Bend 3")]
        public string bend3 { get; set; }

        [property: Category("File Header"), PropertyOrder(7), DisplayName("Pitch")]
        public string pitch { get; set; }

        [property: Category("File Header"), PropertyOrder(8), DisplayName("Roll")]
        public string roll { get; set; }

        #endregion //File Header

        /// <summary>
        /// Takes column 0 of the first three operation factor rows as the X, Y and Z linear
        /// factors. Only row 0's length is checked; when that row is empty, fX, fY and fZ keep
        /// whatever they held before.
        /// </summary>
        protected override void FillLinearData(EditorMapFile rmap)
        {
            if (rmap.operationFactors[0].Length > 0)
            {
                // The double-to-decimal cast throws OverflowException for NaN, infinity or values
                // beyond decimal's range. Rounding to eight places turns 1.000012345678912 into
                // "1.00001235". Decimal text never uses exponent notation, so the parse in
                // UpdateLinearData needs no exponent flag.
                fX = Math.Round((decimal)rmap.operationFactors[0][0],8).ToString();
                fY = Math.Round((decimal)rmap.operationFactors[1][0],8).ToString();
                fZ = Math.Round((decimal)rmap.operationFactors[2][0],8).ToString();
            }
        }

        /// <summary>
        /// Mirrors FillLinearData and uses the same row-0 length check. Text with group separators,
        /// spaces or an exponent throws FormatException, and if fY fails the new X value is already
        /// stored.
        /// </summary>
        protected override void UpdateLinearData(EditorMapFile rmap)
        {
            if (rmap.operationFactors[0].Length > 0)
            {
                rmap.operationFactors[0][0] = double.Parse(fX,System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
                rmap.operationFactors[1][0] = double.Parse(fY, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
                rmap.operationFactors[2][0] = double.Parse(fZ, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Squareness holds XY, YZ and ZX at indices 0, 1 and 2. There is no length check, so an
        /// array with fewer than three entries throws IndexOutOfRangeException.
        /// </summary>
        protected override void FillSquarenessData(EditorMapFile rmap)
        {
            SquareXY = Math.Round((decimal)rmap.squarness[0],8).ToString();
            SquareYZ = Math.Round((decimal)rmap.squarness[1],8).ToString();
            SquareZX = Math.Round((decimal)rmap.squarness[2],8).ToString();
        }

        /// <summary>
        /// The indices are written in the order 1, 2, 0. If SquareXY fails to parse, the YZ and ZX
        /// values are already stored while XY keeps its old value.
        /// </summary>
        protected override void UpdateSquarenessData(EditorMapFile rmap)
        {
            rmap.squarness[1] = double.Parse(SquareYZ, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
            rmap.squarness[2] = double.Parse(SquareZX, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
            rmap.squarness[0] = double.Parse(SquareXY, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
        }

        protected override void UpdateData(EditorMapFile rmap)
        {
            // Parsing stops at the first failure, and the fields parsed before it stay written.
            // A sign, a decimal point and an exponent are accepted, as Init formats small values
            // as e.g. "5E-05".
            rmap.Tilt = double.Parse(tilt, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            rmap.bend2 = double.Parse(bend2, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            rmap.bend3 = double.Parse(bend3, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            rmap.pitch = double.Parse(pitch, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            rmap.roll = double.Parse(roll, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// MapType is set before base.Init is called, so it is already in place during that call.
        /// The header doubles are then formatted with plain ToString in the current culture and are
        /// not rounded, which can give exponent text.
        /// </summary>
        internal protected override void Init(EditorMapFile rmap, string path)
        {
            MapType = "Renishaw Map";
            base.Init(rmap, path);
            oemId = rmap.oemId;
            mapId = rmap.mapId;
            buildOn = rmap.buildOn;
            tilt = rmap.Tilt.ToString();
            bend2 = rmap.bend2.ToString();
            bend3 = rmap.bend3.ToString();
            pitch = rmap.pitch.ToString();
            roll = rmap.roll.ToString();
        }


        /// <summary>
        /// FilterProperties matches these names exactly against PropertyDescriptor.Name; a name
        /// that matches nothing has no effect.
        /// </summary>
        readonly string[] _excludeBrowsableProperties = { "MachineNumber" };
        /// <summary>
        /// FilterEvents removes these event names, using the same exact-name rule.
        /// </summary>
        readonly string[] _excludeBrowsableEvents = { "AutoSizeChanged", "AutoValidateChanged", "BindingContextChanged", "CausesValidationChanged", "ChangeUICues", "ImeModeChanged", "RightToLeftChanged", "Scroll", "TabIndexChanged", "TabStopChanged", 
            "Validated", "Validating"};

        /// <summary>
        /// Set only by the public constructor; the private parameterless constructor leaves both
        /// this field and MapType unassigned.
        /// </summary>
        private ControllerType _type;

        private RenishawMapConfiguration()
        { }

        public RenishawMapConfiguration(ControllerType type)
        {
            _type = type;
            MapType = "Renishaw Map";
        }

        /// <summary>
        /// Each ICustomTypeDescriptor member passes true for noCustomTypeDesc. TypeDescriptor then
        /// reads this type's metadata directly instead of calling back into these methods, which
        /// would recurse without end.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Both GetEvents overloads, with or without an attribute filter, pass their result through
        /// FilterEvents.
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            EventDescriptorCollection origEvents = TypeDescriptor.GetEvents(this, attributes, true);
            return FilterEvents(origEvents);
        }

        public EventDescriptorCollection GetEvents()
        {
            EventDescriptorCollection origEvents = TypeDescriptor.GetEvents(this, true);
            return FilterEvents(origEvents);
        }

        /// <summary>
        /// Both GetProperties overloads go through FilterProperties, so whichever overload the grid
        /// calls, it never receives the excluded names.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection originalCollection = TypeDescriptor.GetProperties(this, attributes, true);
            return FilterProperties(originalCollection);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection originalCollection = TypeDescriptor.GetProperties(this, true);
            return FilterProperties(originalCollection);
        }

        /// <summary>
        /// Returning this makes every listed property read from and write to this instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Keeps the original descriptor order and drops only exact name matches; an empty input
        /// gives an empty collection.
        /// </summary>
        PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection originalCollection)
        {
            var filteredPropertyDescriptors = (from p in originalCollection
                                               .OfType<PropertyDescriptor>()
                                               where !_excludeBrowsableProperties.Contains(p.Name)
                                               select p).ToArray();

            var filteredCollection = new PropertyDescriptorCollection(filteredPropertyDescriptors);
            return filteredCollection;
        }

        /// <summary>
        /// Applies the same filter as FilterProperties, here to event descriptors.
        /// </summary>
        EventDescriptorCollection FilterEvents(EventDescriptorCollection origEvents)
        {
            var filteredEvents = (from e in origEvents.OfType<EventDescriptor>()
                                  where !_excludeBrowsableEvents.Contains(e.Name)
                                  select e).ToArray();

            return new EventDescriptorCollection(filteredEvents);
        }
    }
}
