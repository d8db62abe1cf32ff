// Stand-in for the PropertyGrid package, written from the program's callers.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Placed on a class, gives one category its place in the grid: lower numbers come first, and
    /// categories without an order come after all ordered ones. A class may carry one per category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CategoryOrderAttribute : Attribute
    {
        /// <summary>
        /// Orders the category named <paramref name="categoryName"/> at <paramref name="order"/>.
        /// </summary>
        public CategoryOrderAttribute(string categoryName, int order)
        {
            CategoryName = categoryName;
            Order = order;
        }

        internal string CategoryName { get; }

        internal int Order { get; }

        /// <summary>
        /// One identity per category name, so TypeDescriptor keeps every such attribute of a class
        /// and of its base classes instead of only one.
        /// </summary>
        public override object TypeId => (typeof(CategoryOrderAttribute), CategoryName);
    }
}
