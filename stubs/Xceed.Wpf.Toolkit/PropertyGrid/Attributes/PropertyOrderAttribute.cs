// Stand-in for the PropertyGrid package, written from the program's callers.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Places a property inside its category: lower numbers come first. It is read before
    /// DataAnnotations' Display(Order).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// Places the property at <paramref name="order"/> within its category.
        /// </summary>
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        internal int Order { get; }
    }
}
