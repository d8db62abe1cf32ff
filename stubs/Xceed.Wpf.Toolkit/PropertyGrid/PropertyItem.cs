// Stand-in for the PropertyGrid package, written from the program's callers.
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// The row the grid makes for one property of its SelectedObject.
    /// </summary>
    public class PropertyItem : CustomPropertyItem
    {
        internal PropertyItem(PropertyGrid owner, object instance, PropertyDescriptor descriptor)
            : base(owner, instance, descriptor)
        {
        }

        /// <summary>
        /// The property's own (code) name, such as "SquareXY1".
        /// </summary>
        public string PropertyName => Descriptor.Name;
    }
}
