// Stand-in for the PropertyGrid package, written from the program's callers.
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    /// <summary>
    /// The editor of one grid row; its DataContext is its <see cref="PropertyItem"/>, its text is
    /// bound to the item's Value. The edit is committed on Enter and when the box loses keyboard
    /// focus, before that loss bubbles on (so PropertyValueChanged comes first).
    /// </summary>
    public class PropertyGridEditorTextBox : TextBox
    {
        /// <summary>
        /// Commits the edit, then lets the loss of focus go on.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Commits on Enter.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Sends the text to the item's Value, then shows the Value again, since a
        /// PropertyValueChanged handler may have set it back.
        /// </summary>
        private void Commit()
        {
            BindingExpression binding = GetBindingExpression(TextProperty);
            if (binding != null && !IsReadOnly)
            {
                binding.UpdateSource();
                binding.UpdateTarget();
            }
        }
    }
}
