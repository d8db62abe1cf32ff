// Stand-in for the PropertyGrid package, written from the program's callers.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// One row of a <see cref="PropertyGrid"/>. A row can take keyboard focus itself (focusing it
    /// moves focus out of its editor, which commits the edit), and the row holding the keyboard
    /// focus becomes the grid's <see cref="PropertyGrid.SelectedPropertyItem"/>.
    /// </summary>
    public abstract class PropertyItemBase : ContentControl
    {
        internal PropertyItemBase(PropertyGrid owner)
        {
            Owner = owner;
            Focusable = true;
            IsTabStop = false;
        }

        /// <summary>
        /// The name shown for the property: its DisplayName attribute, else Display(Name), else
        /// the property's name.
        /// </summary>
        public string DisplayName { get; private protected set; }

        /// <summary>
        /// The property's Description attribute, else Display(Description), else an empty string.
        /// </summary>
        public string Description { get; private protected set; }

        internal PropertyGrid Owner { get; }

        /// <summary>
        /// Selects this row in its grid when the focus comes into it.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue)
            {
                Owner?.Select(this);
            }
        }
    }
}
