// Stand-in for the PropertyGrid package, written from the program's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Lists the browsable properties of <see cref="SelectedObject"/>, as TypeDescriptor gives them
    /// (so an ICustomTypeDescriptor on the object chooses them), one <see cref="PropertyItem"/> per
    /// property under a header per category. Categories are ordered by the object's
    /// CategoryOrder attributes (unordered ones last, then by name); inside a category, items with
    /// a PropertyOrder or Display(Order) come first by that number, then the rest, ties by name.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="SelectedObject"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid),
            new FrameworkPropertyMetadata(null, (d, e) => d.Dispatcher.BeginInvoke(new Action(((PropertyGrid)d).Rebuild))));

        /// <summary>
        /// Identifies the <see cref="PropertyValueChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(PropertyValueChanged), RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        /// <summary>
        /// Identifies the <see cref="SelectedPropertyItemChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedPropertyItemChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedPropertyItemChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<PropertyItemBase>), typeof(PropertyGrid));

        /// <summary>
        /// Identifies the <see cref="PreparePropertyItem"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PreparePropertyItemEvent = EventManager.RegisterRoutedEvent(
            nameof(PreparePropertyItem), RoutingStrategy.Bubble, typeof(PropertyItemEventHandler), typeof(PropertyGrid));

        /// <summary>
        /// Makes an empty grid.
        /// </summary>
        public PropertyGrid()
        {
            Focusable = false;
            Grid.SetIsSharedSizeScope(_panel, true);
            Content = new ScrollViewer { Content = _panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Raised when an item's Value has changed and been written to the object. OriginalSource
        /// is the <see cref="PropertyItem"/>.
        /// </summary>
        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add => AddHandler(PropertyValueChangedEvent, value);
            remove => RemoveHandler(PropertyValueChangedEvent, value);
        }

        /// <summary>
        /// Raised when <see cref="SelectedPropertyItem"/> changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<PropertyItemBase> SelectedPropertyItemChanged
        {
            add => AddHandler(SelectedPropertyItemChangedEvent, value);
            remove => RemoveHandler(SelectedPropertyItemChangedEvent, value);
        }

        /// <summary>
        /// Raised for each item once it has been made and placed in the grid. OriginalSource is
        /// the item.
        /// </summary>
        public event PropertyItemEventHandler PreparePropertyItem
        {
            add => AddHandler(PreparePropertyItemEvent, value);
            remove => RemoveHandler(PreparePropertyItemEvent, value);
        }

        /// <summary>
        /// The object whose properties are listed. Setting it makes the items anew once the current
        /// UI work is done, so they show the values the object holds by then.
        /// </summary>
        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        /// <summary>
        /// The item that last had the keyboard focus within it, or null.
        /// </summary>
        public PropertyItemBase SelectedPropertyItem { get; private set; }

        /// <summary>
        /// Re-reads every item's value from <see cref="SelectedObject"/>, without raising
        /// <see cref="PropertyValueChanged"/>. The items themselves are kept.
        /// </summary>
        public void Update()
        {
            foreach (PropertyItem item in _items)
            {
                item.Refresh();
            }
        }

        internal void Select(PropertyItemBase item)
        {
            PropertyItemBase old = SelectedPropertyItem;
            SelectedPropertyItem = item;
            if (item != old)
            {
                RaiseEvent(new RoutedPropertyChangedEventArgs<PropertyItemBase>(old, item, SelectedPropertyItemChangedEvent));
            }
        }

        private readonly StackPanel _panel = new StackPanel();
        private readonly List<PropertyItem> _items = new List<PropertyItem>();

        private void Rebuild()
        {
            _panel.Children.Clear();
            _items.Clear();
            Select(null);
            object instance = SelectedObject;
            if (instance == null)
            {
                return;
            }

            Dictionary<string, int> categoryOrders = new Dictionary<string, int>();
            // The first one met wins; a derived class's attributes come before its base class's.
            foreach (CategoryOrderAttribute attribute in TypeDescriptor.GetAttributes(instance).OfType<CategoryOrderAttribute>())
            {
                categoryOrders.TryAdd(attribute.CategoryName, attribute.Order);
            }

            IEnumerable<PropertyItem> items = TypeDescriptor.GetProperties(instance, new Attribute[] { BrowsableAttribute.Yes })
                .Cast<PropertyDescriptor>()
                .Select(descriptor => new PropertyItem(this, instance, descriptor))
                .OrderBy(item => categoryOrders.TryGetValue(item.Category, out int order) ? order : int.MaxValue)
                .ThenBy(item => item.Category, StringComparer.CurrentCulture)
                .ThenBy(item => item.HasOrder ? 0 : 1)
                .ThenBy(item => item.PropertyOrder)
                .ThenBy(item => item.DisplayName, StringComparer.CurrentCulture);

            string category = null;
            foreach (PropertyItem item in items)
            {
                if (item.Category != category)
                {
                    category = item.Category;
                    _panel.Children.Add(new TextBlock { Text = category, FontWeight = FontWeights.Bold, Background = SystemColors.ControlBrush, Padding = new Thickness(4, 2, 4, 2) });
                }
                _panel.Children.Add(item);
                _items.Add(item);
                item.RaiseEvent(new PropertyItemEventArgs(PreparePropertyItemEvent, item));
            }
        }
    }
}
