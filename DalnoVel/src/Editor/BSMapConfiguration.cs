/*
 * Hides the linearity and squareness fields of a B&S map from property grids by acting as its own
 * type descriptor. Init tags the map type, lets the base class fill the sizes, squareness,
 * linearity and path from the map file, then copies the machine number. Every
 * ICustomTypeDescriptor member passes through to TypeDescriptor with noCustomTypeDesc set to true,
 * so the lookup uses plain reflection and does not call back into this class without end. Only the
 * property and event lookups change the result: each is sent through a filter that drops
 * descriptors whose names are in the exclusion arrays. The hidden values are still filled in, and
 * the base Update still parses them back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using DalnoVelWrapper;
using DalnoVel.Utils;

namespace DalnoVel.Editor
{
    public class BSMapConfiguration : BaseMapConfiguration, ICustomTypeDescriptor
    {
        #region Public members

        protected internal override void Init(EditorMapFile bmap, string path)
        {
            // Set before base.Init, so the type is already in place when the shared fields and
            // path are filled.
            MapType = "B&S Map";
            base.Init(bmap, path);
            // Of the header data, only the machine number is copied here; the base Init does not
            // read it.
            MachineNumber = bmap.machineNum;
        }

        #endregion

        #region Construtor

        public BSMapConfiguration()
        {
            MapType = "B&S Map";
        }

        #endregion

        #region Custom UI

        /// <summary>
        /// Compared by exact, case-sensitive property name. Of the twelve properties declared in
        /// BaseMapConfiguration, the six linearity and squareness ones are removed and the path,
        /// type, machine number and three sizes remain.
        /// </summary>
        private string[] _excludeBrowsableProperties = { "fX", "fY", "fZ", "SquareXY", "SquareYZ", "SquareZX" };
        /// <summary>
        /// Descriptors whose names are not in this list pass through unchanged.
        /// </summary>
        private string[] _excludeBrowsableEvents = {
                                                       "AutoSizeChanged",
                                                       "AutoValidateChanged",
                                                       "BindingContextChanged",
                                                       "CausesValidationChanged",
                                                       "ChangeUICues",
                                                       "ImeModeChanged",
                                                       "RightToLeftChanged",
                                                       "Scroll",
                                                       "TabIndexChanged",
                                                       "TabStopChanged",
                                                       "Validated",
                                                       "Validating"
                                                   };

        public AttributeCollection GetAttributes()
        { return TypeDescriptor.GetAttributes(this, true); }

        public string GetClassName()
        { return TypeDescriptor.GetClassName(this, true); }

        public string GetComponentName()
        { return TypeDescriptor.GetComponentName(this, true); }

        public TypeConverter GetConverter()
        { return TypeDescriptor.GetConverter(this, true); }

        public EventDescriptor GetDefaultEvent()
        { return TypeDescriptor.GetDefaultEvent(this, true); }

        public PropertyDescriptor GetDefaultProperty()
        { return TypeDescriptor.GetDefaultProperty(this, true); }

        public object GetEditor(Type editorBaseType)
        { return TypeDescriptor.GetEditor(this, editorBaseType, true); }

        /// <summary>
        /// Filtering happens after the attribute match, so an excluded event stays hidden whatever
        /// attributes are asked for.
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            EventDescriptorCollection events = TypeDescriptor.GetEvents(this, attributes, true);
            return FilterEvents(events);
        }

        public EventDescriptorCollection GetEvents()
        {
            EventDescriptorCollection events = TypeDescriptor.GetEvents(this, true);
            return FilterEvents(events);
        }

        /// <summary>
        /// Property grids usually call this overload with a browsable-attribute filter; the
        /// exclusion list is applied to its result as well.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            return FilterProperties(properties);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, true);
            return FilterProperties(properties);
        }

        /// <summary>
        /// The descriptors read and write this instance directly, not a wrapped object.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        { return this; }

        private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection originalCollection)
        {

            // Names are compared as a linear search of the small array for each descriptor, and
            // the original order is kept.
            var filteredProperties = from p in originalCollection.OfType<PropertyDescriptor>()
                                     where !(_excludeBrowsableProperties).Contains(p.Name)
                                     select p;
            // A fresh collection is returned, so the one from TypeDescriptor is not changed.
            return new PropertyDescriptorCollection(filteredProperties.ToArray());
        }

        private EventDescriptorCollection FilterEvents(EventDescriptorCollection origEvents)
        {
            var filteredEvents = from e in origEvents.OfType<EventDescriptor>()
                                 where !(_excludeBrowsableEvents).Contains(e.Name)
                                 select e;
            return new EventDescriptorCollection(filteredEvents.ToArray());
        }
        #endregion

    }
}
