/*
 * Keeps the editable settings of a Zeiss map as text for a property grid and moves them to and
 * from an EditorMapFile. Init reads the machine fields and the eighteen factors in column 0 of
 * operationFactors rows 0 to 17, rounding each to 8 decimals, and UpdateData parses them back. The
 * linear and squareness Fill/Update overrides do the same for fX/fY/fZ and the squareness fields,
 * but only when the controller type is EZeissCAA. The squareness values exist twice, as the base
 * fields and as arcsecond copies, and OnSquarenessPropertyChanged keeps each pair in step. The
 * controller type given to the constructor also decides, through the ICustomTypeDescriptor
 * members, whether the grid sees a filtered property and event list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using DalnoVel.Utils;
using DalnoVelWrapper;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace DalnoVel.Editor
{
    /// <summary>
    /// Map settings for the Zeiss controller type. The ICustomTypeDescriptor members exist so the
    /// property grid can be given a filtered property list: for eCtGapsGages the Zeiss-only fields
    /// are hidden, and for every other type the full list is shown.
    /// </summary>
    [CategoryOrderAttribute("Factors", 6)]
    public class ZeissMapConfiguration : BaseMapConfiguration, ICustomTypeDescriptor
    {
        #region Props
        /// <summary>
        /// Filled from the map's nikonMachineType in Init and shown read-only. UpdateData does not
        /// write it back, so it only displays the map's value.
        /// </summary>
        [ReadOnly(true)]
        [Category("General")]
        [DataAnnotations.Display(Order = 4)]
        [DisplayName("Machine Type")]
        public string MachineType { get; set; }

        /// <summary>
        /// SquareXY1, SquareYZ1 and SquareZX1 are the arcsecond forms of the base SquareXY,
        /// SquareYZ and SquareZX values. FillSquarenessData sets both forms from squarness[0..2],
        /// and OnSquarenessPropertyChanged recomputes one form whenever the other is edited. Only
        /// the base forms are parsed into the map.
        /// </summary>
        [Category("Squareness")]
        [DataAnnotations.Display(Order = 4)]
        [DisplayName("XY (Arcsec)")]
        public string SquareXY1 { get; set; }

        [Category("Squareness")]
        [DataAnnotations.Display(Order = 5)]
        [DisplayName("YZ (Arcsec)")]
        public string SquareYZ1 { get; set; }

        [Category("Squareness")]
        [DataAnnotations.Display(Order = 6)]
        [DisplayName("ZX (Arcsec)")]
        public string SquareZX1 { get; set; }

        /// <summary>
        /// The eighteen factor strings map to column 0 of operationFactors rows 0 to 17, and each
        /// Display Order is its row plus one: LXX is order 1 and row 0, LYY is order 8 and row 7,
        /// and RZZ is order 18 and row 17. Init and UpdateData both rely on this mapping, so adding
        /// or reordering a factor must change both.
        /// </summary>
        [Category("Factors")]
        [DataAnnotations.Display(Order = 1)]
        [DisplayName("LXX")]
        public string LXX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 2)]
        [DisplayName("LXY")]
        public string LXY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 3)]
        [DisplayName("LXZ")]
        public string LXZ { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 4)]
        [DisplayName("RXX")]
        public string RXX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 5)]
        [DisplayName("RXY")]
        public string RXY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 6)]
        [DisplayName("RXZ")]
        public string RXZ { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 7)]
        [DisplayName("LYX")]
        public string LYX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 8)]
        [DisplayName("LYY")]
        public string LYY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 9)]
        [DisplayName("LYZ")]
        public string LYZ { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 10)]
        [DisplayName("RYX")]
        public string RYX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 11)]
        [DisplayName("RYY")]
        public string RYY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 12)]
        [DisplayName("RYZ")]
        public string RYZ { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 13)]
        [DisplayName("LZX")]
        public string LZX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 14)]
        [DisplayName("LZY")]
        public string LZY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 15)]
        [DisplayName("LZZ")]
        public string LZZ { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 16)]
        [DisplayName("RZX")]
        public string RZX { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 17)]
        [DisplayName("RZY")]
        public string RZY { get; set; }

        [Category("Factors")]
        [DataAnnotations.Display(Order = 18)]
        [DisplayName("RZZ")]
        public string RZZ { get; set; }
        #endregion

        #region Process Functions
        /// <summary>
        /// Runs only for EZeissCAA and only when row 0 of operationFactors holds at least one
        /// value; otherwise fX, fY and fZ keep what they had. They take column 0 of rows 0, 7 and
        /// 14, the same cells shown as LXX, LYY and LZZ, rounded to 8 decimals, so 0.123456789
        /// shows as 0.12345679. A NaN or infinite cell makes the decimal cast throw
        /// OverflowException.
        /// </summary>
        protected override void FillLinearData(EditorMapFile zmap)
        {
            if (_type == ControllerType.EZeissCAA)
            {
                if (zmap.operationFactors[0].Length != 0)
                {
                    fX = Math.Round((decimal)zmap.operationFactors[0][0], 8).ToString();
                    fY = Math.Round((decimal)zmap.operationFactors[7][0], 8).ToString();
                    fZ = Math.Round((decimal)zmap.operationFactors[14][0], 8).ToString();
                }
            }
        }

        /// <summary>
        /// Uses the same type and row 0 length conditions as FillLinearData, so fX, fY and fZ are
        /// only parsed under the conditions in which they are filled.
        /// </summary>
        protected override void UpdateLinearData(EditorMapFile zmap)
        {
            if (_type == ControllerType.EZeissCAA)
            {
                if (zmap.operationFactors[0].Length != 0)
                {
                    // UpdateData also writes rows 0, 7 and 14 from LXX, LYY and LZZ, so a factor
                    // whose LXX, LYY or LZZ was left as read takes the fX, fY or fZ entry there.
                    // The styles allow only a sign and a decimal point: grouping separators,
                    // exponents, surrounding spaces and empty text throw FormatException.
                    if (LXX == Math.Round((decimal)zmap.operationFactors[0][0], 8).ToString()) LXX = fX;
                    if (LYY == Math.Round((decimal)zmap.operationFactors[7][0], 8).ToString()) LYY = fY;
                    if (LZZ == Math.Round((decimal)zmap.operationFactors[14][0], 8).ToString()) LZZ = fZ;
                    // These writes come after the three comparisons because the comparisons must
                    // read the cells as they were filled. Parsing first would make each comparison
                    // test the new value. If fY fails to parse, row 0 has already been updated.
                    zmap.operationFactors[0][0] = double.Parse(fX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                    zmap.operationFactors[7][0] = double.Parse(fY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                    zmap.operationFactors[14][0] = double.Parse(fZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Fills both squareness forms only for EZeissCAA. The base fields get squarness[0..2]
        /// rounded to 8 decimals, and the arcsecond copies get the same entries passed through
        /// MicronsPerMeterToArcSeconds before rounding. For any other type, both sets keep their
        /// earlier text.
        /// </summary>
        protected override void FillSquarenessData(EditorMapFile zmap)
        {
            if (_type == ControllerType.EZeissCAA)
            {
                SquareXY = Math.Round((decimal)zmap.squarness[0], 8).ToString();
                SquareYZ = Math.Round((decimal)zmap.squarness[1], 8).ToString();
                SquareZX = Math.Round((decimal)zmap.squarness[2], 8).ToString();

                SquareXY1 = Math.Round((decimal)Utils.Utils.MicronsPerMeterToArcSeconds(zmap.squarness[0]), 8).ToString();
                SquareYZ1 = Math.Round((decimal)Utils.Utils.MicronsPerMeterToArcSeconds(zmap.squarness[1]), 8).ToString();
                SquareZX1 = Math.Round((decimal)Utils.Utils.MicronsPerMeterToArcSeconds(zmap.squarness[2]), 8).ToString();
            }
        }

        /// <summary>
        /// Parses only SquareXY, SquareYZ and SquareZX. The arcsecond copies are not read here, so
        /// an edit to one of them reaches the map only after OnSquarenessPropertyChanged has
        /// rewritten the matching base field. Text produced by FillSquarenessData or by the f4
        /// formatting has no group separators or exponents, so it passes these strict styles.
        /// </summary>
        protected override void UpdateSquarenessData(EditorMapFile zmap)
        {
            if (_type == ControllerType.EZeissCAA)
            {
                zmap.squarness[0] = double.Parse(SquareXY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                zmap.squarness[1] = double.Parse(SquareYZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                zmap.squarness[2] = double.Parse(SquareZX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// MapType is set before base.Init runs, so it is already in place during the base
        /// initialization. Unlike the linear overrides, this reads rows 0 to 17 without a length
        /// check. The map must therefore have at least 18 rows of operationFactors, each with an
        /// entry at index 0; otherwise an IndexOutOfRangeException is thrown after the earlier
        /// fields are already set.
        /// </summary>
        internal protected override void Init(EditorMapFile zmap, string path)
        {
            MapType = "Zeiss Map";
            base.Init(zmap, path);
            MachineType = zmap.nikonMachineType;
            MachineNumber = zmap.machineNum;
            LXX = Math.Round((decimal)zmap.operationFactors[0][0], 8).ToString();
            LXY = Math.Round((decimal)zmap.operationFactors[1][0], 8).ToString();
            LXZ = Math.Round((decimal)zmap.operationFactors[2][0], 8).ToString();
            RXX = Math.Round((decimal)zmap.operationFactors[3][0], 8).ToString();
            RXY = Math.Round((decimal)zmap.operationFactors[4][0], 8).ToString();
            RXZ = Math.Round((decimal)zmap.operationFactors[5][0], 8).ToString();
            LYX = Math.Round((decimal)zmap.operationFactors[6][0], 8).ToString();
            LYY = Math.Round((decimal)zmap.operationFactors[7][0], 8).ToString();
            LYZ = Math.Round((decimal)zmap.operationFactors[8][0], 8).ToString();
            RYX = Math.Round((decimal)zmap.operationFactors[9][0], 8).ToString();
            RYY = Math.Round((decimal)zmap.operationFactors[10][0], 8).ToString();
            RYZ = Math.Round((decimal)zmap.operationFactors[11][0], 8).ToString();
            LZX = Math.Round((decimal)zmap.operationFactors[12][0], 8).ToString();
            LZY = Math.Round((decimal)zmap.operationFactors[13][0], 8).ToString();
            LZZ = Math.Round((decimal)zmap.operationFactors[14][0], 8).ToString();
            RZX = Math.Round((decimal)zmap.operationFactors[15][0], 8).ToString();
            RZY = Math.Round((decimal)zmap.operationFactors[16][0], 8).ToString();
            RZZ = Math.Round((decimal)zmap.operationFactors[17][0], 8).ToString();
        }
        /// <summary>
        /// Writes every factor back to column 0 of its row in order, parsing through decimal with
        /// the current culture and only sign and decimal-point styles. A bad string, such as
        /// 1,000.5 in an English culture, throws FormatException and leaves the rows before it
        /// already changed. A null string throws ArgumentNullException.
        /// </summary>
        protected override void UpdateData(EditorMapFile zmap)
        {
            zmap.operationFactors[0][0] = Decimal.ToDouble(decimal.Parse(LXX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[1][0] = Decimal.ToDouble(decimal.Parse(LXY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[2][0] = Decimal.ToDouble(decimal.Parse(LXZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[3][0] = Decimal.ToDouble(decimal.Parse(RXX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[4][0] = Decimal.ToDouble(decimal.Parse(RXY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[5][0] = Decimal.ToDouble(decimal.Parse(RXZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[6][0] = Decimal.ToDouble(decimal.Parse(LYX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[7][0] = Decimal.ToDouble(decimal.Parse(LYY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[8][0] = Decimal.ToDouble(decimal.Parse(LYZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[9][0] = Decimal.ToDouble(decimal.Parse(RYX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[10][0] = Decimal.ToDouble(decimal.Parse(RYY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[11][0] = Decimal.ToDouble(decimal.Parse(RYZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[12][0] = Decimal.ToDouble(decimal.Parse(LZX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[13][0] = Decimal.ToDouble(decimal.Parse(LZY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[14][0] = Decimal.ToDouble(decimal.Parse(LZZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[15][0] = Decimal.ToDouble(decimal.Parse(RZX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[16][0] = Decimal.ToDouble(decimal.Parse(RZY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
            zmap.operationFactors[17][0] = Decimal.ToDouble(decimal.Parse(RZZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// These names are removed from the grid only for eCtGapsGages. The list also hides fX,
        /// fY, fZ and the SquareXY/YZ/ZX fields declared on the base.
        /// </summary>
        private string[] _excludeBrowsableProperties = new string[] { "fX","fY","fZ","SquareXY","SquareYZ","SquareZX","SquareXY1","SquareYZ1","SquareZX1",
                                                                      "LXX","LXY","LXZ","RXX","RXY","RXZ","LYX","LYY","LYZ","RYX","RYY","RYZ","LZX","LZY",
                                                                      "LZZ","RZX","RZY","RZZ"};
        /// <summary>
        /// Events whose names appear here are dropped from the event list only for eCtGapsGages.
        /// </summary>
        private string[] _excludeBrowsableEvents = new string[] { "AutoSizeChanged", "AutoValidateChanged",
                                                                  "BindingContextChanged", "CausesValidationChanged",
                                                                  "ChangeUICues", "ImeModeChanged",
                                                                  "RightToLeftChanged", "Scroll", "TabIndexChanged",
                                                                  "TabStopChanged", "Validated", "Validating" };
        /// <summary>
        /// Set only by the public constructor. It is read by every Fill/Update override and by both
        /// filters; the private constructor leaves it at the enum's default value.
        /// </summary>
        private ControllerType _type;

        /// <summary>
        /// Leaves _type at its default and does not set MapType, though Init still sets MapType
        /// later.
        /// </summary>
        private ZeissMapConfiguration() : base() { }

        /// <summary>
        /// The type given here stays for the object's life, since nothing else assigns _type.
        /// </summary>
        public ZeissMapConfiguration(ControllerType type)
        {
            _type = type;
            MapType = "Zeiss Map";
        }

        #region ICustomTypeDescriptor Implementations
        /// <summary>
        /// Each delegating member passes true as noCustomTypeDesc, so TypeDescriptor reads the
        /// type's own metadata instead of calling back into this ICustomTypeDescriptor. Calling
        /// back would recurse without end.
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
        /// Both GetEvents overloads fetch the unfiltered list the same way and pass it through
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
        /// With the attribute overload, TypeDescriptor first keeps only the properties matching the
        /// given attributes, and the exclusion list is applied to that result.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection origProps = TypeDescriptor.GetProperties(this, attributes, true);
            return FilterProperties(origProps);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection origProps = TypeDescriptor.GetProperties(this, true);
            return FilterProperties(origProps);
        }

        /// <summary>
        /// Returning this tells callers that every descriptor, including those declared on the base
        /// class, reads and writes this same object.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        /// <summary>
        /// Filtering keeps the original order and compares names exactly and case-sensitively, so
        /// with eCtGapsGages a descriptor named SquareXY is dropped while squareXY would stay. The
        /// result is a new collection. Names in the list that the type lacks are simply never
        /// matched.
        /// </summary>
        private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection originalCollection)
        {
            // Only eCtGapsGages is filtered. Any other controller type gets the original
            // collection back unchanged.
            if (_type == ControllerType.eCtGapsGages)
            {
                IEnumerable<PropertyDescriptor> propsQuery =
                    from PropertyDescriptor p in originalCollection
                    where !_excludeBrowsableProperties.Contains(p.Name)
                    select p;

                PropertyDescriptor[] filteredProps = propsQuery.ToArray();

                PropertyDescriptorCollection filteredPropsCollection = new PropertyDescriptorCollection(filteredProps);

                return filteredPropsCollection;
            }
            return originalCollection;
        }

        /// <summary>
        /// Works like FilterProperties but on event descriptors and _excludeBrowsableEvents. Only
        /// eCtGapsGages gets a new, filtered collection; every other type gets origEvents itself.
        /// </summary>
        private EventDescriptorCollection FilterEvents(EventDescriptorCollection origEvents)
        {
            if (_type == ControllerType.eCtGapsGages)
            {
                IEnumerable<EventDescriptor> eventsQuery =
                    from EventDescriptor e in origEvents
                    where !_excludeBrowsableEvents.Contains(e.Name)
                    select e;

                EventDescriptor[] filteredEvents = eventsQuery.ToArray();

                EventDescriptorCollection filteredEventsCollection = new EventDescriptorCollection(filteredEvents);

                return filteredEventsCollection;
            }
            return origEvents;
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Keeps each squareness pair in step by telling the two forms apart by name length. An
        /// 8-character name such as SquareXY is the base form, and a 9-character name such as
        /// SquareXY1 is the arcsecond copy.
        /// </summary>
        protected override void OnSquarenessPropertyChanged(object obj)
        {
            if (obj != null && obj is Parameter)
            {
                Parameter param = (Parameter)obj;

                if (param.Name != null && param.Name is string && param.NewValue != param.OldValue)
                {
                    // NewValue must parse as a number in the current culture with only a sign and
                    // a decimal point. Empty text or 1,000 is therefore ignored, and the other
                    // form keeps its value.
                    bool isNumber = Double.TryParse(param.NewValue.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out _);

                    if (isNumber)
                    {
                        string propertyName = (string)param.Name;
                        decimal sqnValue = new decimal();

                        // For SquareXY, the value is converted to arcseconds and the target
                        // becomes SquareXY1. For SquareXY1, it is converted back and Remove(8, 1)
                        // drops the trailing 1 to target SquareXY. A name of any other length
                        // leaves sqnValue at 0 with the name unchanged, and the next step matches
                        // nothing, because all six names it knows have 8 or 9 characters.
                        if (propertyName.Length == 8)
                        {
                            sqnValue = (decimal)Utils.Utils.MicronsPerMeterToArcSeconds(Convert.ToDouble(param.NewValue));
                            propertyName += "1";
                        }
                        else if (propertyName.Length == 9)
                        {
                            sqnValue = (decimal)Utils.Utils.ArcSecondsToMicronsPerMeter(Convert.ToDouble(param.NewValue));
                            propertyName = propertyName.Remove(8, 1);
                        }

                        UpdateSquarenessAfterPropertyChanged(propertyName, sqnValue);
                    }
                }
            }
        }

        /// <summary>
        /// Sets at most one property: the chain restarts at SquareZX, but the six names are
        /// distinct, so no name can satisfy both chains. The value is written with format f4, four
        /// decimals in the current culture, so 0.123456 becomes 0.1235. A value derived here
        /// therefore carries four decimals, while FillSquarenessData shows eight.
        /// </summary>
        private void UpdateSquarenessAfterPropertyChanged(string squarenessName_, decimal squarenessValue_)
        {
            if (squarenessName_ == "SquareXY")
            {
                SquareXY = squarenessValue_.ToString("f4");
            }
            else if (squarenessName_ == "SquareYZ")
            {
                SquareYZ = squarenessValue_.ToString("f4");
            }
            if (squarenessName_ == "SquareZX")
            {
                SquareZX = squarenessValue_.ToString("f4");
            }
            else if (squarenessName_ == "SquareXY1")
            {
                SquareXY1 = squarenessValue_.ToString("f4");
            }
            else if (squarenessName_ == "SquareYZ1")
            {
                SquareYZ1 = squarenessValue_.ToString("f4");
            }
            else if (squarenessName_ == "SquareZX1")
            {
                SquareZX1 = squarenessValue_.ToString("f4");
            }
        }
        #endregion
    }
}
