// Stand-in for the PropertyGrid package, written from the program's callers.
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Handles <see cref="PropertyGrid.PropertyValueChanged"/>.
    /// </summary>
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);

    /// <summary>
    /// Handles <see cref="PropertyGrid.PreparePropertyItem"/>.
    /// </summary>
    public delegate void PropertyItemEventHandler(object sender, PropertyItemEventArgs e);

    /// <summary>
    /// Data of <see cref="PropertyGrid.PropertyValueChanged"/>. OriginalSource is the
    /// <see cref="PropertyItem"/> whose value changed.
    /// </summary>
    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        internal PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The item's value before the change.
        /// </summary>
        public object OldValue { get; }

        /// <summary>
        /// The item's new value. A handler that sets it to something else makes the item take that
        /// value (written to the object too) once the handlers have run, without a further event.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// Calls a <see cref="PropertyValueChangedEventHandler"/>.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((PropertyValueChangedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Data of <see cref="PropertyGrid.PreparePropertyItem"/>. OriginalSource is the item being
    /// prepared.
    /// </summary>
    public class PropertyItemEventArgs : RoutedEventArgs
    {
        internal PropertyItemEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        /// <summary>
        /// Calls a <see cref="PropertyItemEventHandler"/>.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((PropertyItemEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
