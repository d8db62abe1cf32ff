// Stand-in for the PropertyGrid package, written from the program's callers.
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// A row: the property's name, and a <see cref="PropertyGridEditorTextBox"/> bound to
    /// <see cref="Value"/>. Value is always the editor's text (never null; a boxed double set on it
    /// becomes text in the current culture). Each change of Value is converted to the property's
    /// type, written to the object and reported by <see cref="PropertyGrid.PropertyValueChanged"/>;
    /// text that does not convert is not written, and the next Update shows the object's value.
    /// A read-only row writes and reports nothing.
    /// </summary>
    public class CustomPropertyItem : PropertyItemBase
    {
        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(CustomPropertyItem),
            new FrameworkPropertyMetadata(string.Empty, OnValueChanged, CoerceValue));

        internal CustomPropertyItem(PropertyGrid owner, object instance, PropertyDescriptor descriptor)
            : base(owner)
        {
            Instance = instance;
            Descriptor = descriptor;

            DisplayAttribute display = (DisplayAttribute)descriptor.Attributes[typeof(DisplayAttribute)];
            DisplayNameAttribute displayName = (DisplayNameAttribute)descriptor.Attributes[typeof(DisplayNameAttribute)];
            PropertyOrderAttribute propertyOrder = (PropertyOrderAttribute)descriptor.Attributes[typeof(PropertyOrderAttribute)];
            EditableAttribute editable = (EditableAttribute)descriptor.Attributes[typeof(EditableAttribute)];

            DisplayName = displayName.IsDefaultAttribute() ? display?.GetName() ?? descriptor.Name : displayName.DisplayName;
            Description = string.IsNullOrEmpty(descriptor.Description) ? display?.GetDescription() ?? string.Empty : descriptor.Description;
            Category = descriptor.Category;
            int? order = propertyOrder?.Order ?? display?.GetOrder();
            HasOrder = order.HasValue;
            PropertyOrder = order ?? 0;
            IsReadOnly = descriptor.IsReadOnly || (editable != null && !editable.AllowEdit);

            Refresh();
            Content = BuildRow();
        }

        /// <summary>
        /// The property's category (its Category attribute, else "Misc").
        /// </summary>
        public string Category { get; }

        /// <summary>
        /// The property's place in its category: its PropertyOrder attribute, else
        /// Display(Order), else 0.
        /// </summary>
        public int PropertyOrder { get; }

        /// <summary>
        /// The text of the property's value, as the editor shows it. Setting it writes the
        /// converted value to the object and raises <see cref="PropertyGrid.PropertyValueChanged"/>.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        internal object Instance { get; }

        internal PropertyDescriptor Descriptor { get; }

        internal bool HasOrder { get; }

        internal bool IsReadOnly { get; }

        /// <summary>
        /// Re-reads the value from the object without writing it back or raising an event.
        /// </summary>
        internal void Refresh()
        {
            SetQuietly(Descriptor.GetValue(Instance));
        }

        private bool _quiet;

        private FrameworkElement BuildRow()
        {
            Grid row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, SharedSizeGroup = "PropertyName" });
            row.ColumnDefinitions.Add(new ColumnDefinition());
            string toolTip = string.IsNullOrEmpty(Description) ? null : Description;
            row.Children.Add(new TextBlock { Text = DisplayName, ToolTip = toolTip, Margin = new Thickness(4, 2, 8, 2) });

            // Read-only rows cannot take the focus, so they never commit anything.
            PropertyGridEditorTextBox editor = new PropertyGridEditorTextBox
            {
                DataContext = this, ToolTip = toolTip, IsReadOnly = IsReadOnly, Focusable = !IsReadOnly, MinWidth = 80
            };
            editor.SetBinding(TextBox.TextProperty, new Binding(nameof(Value))
            {
                Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            });
            Grid.SetColumn(editor, 1);
            row.Children.Add(editor);
            return row;
        }

        private void SetQuietly(object value)
        {
            _quiet = true;
            try
            {
                Value = value;
            }
            finally
            {
                _quiet = false;
            }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.CurrentCulture) : value?.ToString() ?? string.Empty;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomPropertyItem item = (CustomPropertyItem)d;
            if (!item._quiet && !item.IsReadOnly)
            {
                item.Commit((string)e.OldValue, (string)e.NewValue);
            }
        }

        /// <summary>
        /// Writes a new value to the object and reports it; then takes whatever value a handler
        /// put in NewValue.
        /// </summary>
        private void Commit(string oldValue, string newValue)
        {
            Write(newValue);
            PropertyValueChangedEventArgs args = new PropertyValueChangedEventArgs(PropertyGrid.PropertyValueChangedEvent, this, oldValue, newValue);
            RaiseEvent(args);

            string replaced = (string)CoerceValue(this, args.NewValue);
            if (replaced != newValue && replaced != (string)Value)
            {
                SetQuietly(replaced);
                Write(replaced);
            }
        }

        /// <summary>
        /// Converts the text to the property's type with the current culture and sets it on the
        /// object. Text that does not convert is not written.
        /// </summary>
        private void Write(string text)
        {
            object converted = text;
            if (Descriptor.PropertyType != typeof(string) && Descriptor.PropertyType != typeof(object))
            {
                try
                {
                    converted = Descriptor.Converter.ConvertFromString(null, CultureInfo.CurrentCulture, text);
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException)
                {
                    return;
                }
            }
            Descriptor.SetValue(Instance, converted);
        }
    }
}
