using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

using System.Windows.Media.Effects;
using System.Timers;

using DalnoVel.Model;
using DalnoVel.Common;
using DalnoVel.Operation;


namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewCalibSquarePage.xaml
    /// </summary>
    public partial class XmViewCalibSquarePage : UserControl
    {
        /// <summary>
        /// The four text boxes share m_oldText and the paste flag. GotFocus reloads m_oldText from
        /// whichever box takes focus.
        /// </summary>
        public XmViewCalibSquarePage()
        {
            InitializeComponent();
            // Every paste (Ctrl+V, Shift+Insert or the context menu) is checked in TextChanged.
            DataObject.AddPastingHandler(this, (sender, e) => m_valuePastedInEditMode = true);
        }

        // member to save old value in case of check failed
        string m_oldText;

        // flag to indicate that a value pasted in edit mode.
        // this flag is used to indicate that text changed callback is called
        // when value is pasted.
        bool m_valuePastedInEditMode = false;

        /// <summary>
        /// Runs before typed text enters the box, and setting e.Handled drops the input. If the
        /// whole text is selected, or the box is empty, a typed '-' or numeric character replaces
        /// the text outright, since "-" alone never parses. Example: with "12.5" all selected,
        /// typing 7 gives strOut "712.5", whose length 5 is 4 + 1, so the box becomes "7".
        /// </summary>
        void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox_ = sender as TextBox;

            // The selection is not removed here, so strOut still holds the selected text.
            string strOut = textBox_.Text.Insert(textBox_.SelectionStart, e.Text);
            string selectedText = textBox_.SelectedText;
            double x;
            if ((e.Text.All(c => c == '-') && strOut.Length - 1 == selectedText.Length) ||
                (selectedText != string.Empty &&
                double.TryParse(e.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.CurrentCulture, out x) && strOut.Length - 1 == selectedText.Length))
            {
                textBox_.Text = e.Text;
                m_oldText = e.Text;
                e.Handled = true;
                textBox_.CaretIndex = textBox_.Text.Length;
                return;
            }

            // The typed text replaces the selection. Only a leading sign and the current culture's
            // decimal point are allowed, so spaces, group separators and exponents are refused.
            strOut = textBox_.Text.Remove(textBox_.SelectionStart, textBox_.SelectionLength).Insert(textBox_.SelectionStart, e.Text);
            bool isTextAllowed = double.TryParse(strOut, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                    CultureInfo.CurrentCulture, out x);

            e.Handled = !isTextAllowed;

            if (isTextAllowed)
            {
                m_oldText = strOut;
            }
        }

        void ToolTipOpenedHandler(object sender, RoutedEventArgs e)
        {
            // This compares the exact type name, so a subclass of ToolTip does not pass.
            if (sender.GetType().FullName.Equals("System.Windows.Controls.ToolTip"))
            {
                ToolTip tip = (ToolTip)sender;
                UIElement element = tip.PlacementTarget;

                // This is the point 8 px right of the target's top-left corner, in the tip's
                // coordinates. A positive Y means the tip starts above it.
                Point p = element.TranslatePoint(new Point(8, 0), tip);
                if (p.Y > 0)
                {
                    tip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                }

                tip.Tag = new Thickness(p.X, -1.5, 0, -1.5);
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox_ = sender as TextBox;
            if (textBox_ is TextBox)
            {
                // Ctrl+V with no other modifier sets the flag, as the pasting handler does for
                // every paste. Pasted text skips PreviewTextInput, so TextChanged checks it instead.
                if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // value is pasted, set the flag indicating that
                    // Validity is then checked in TextChanged callback
                    m_valuePastedInEditMode = true;
                    return;
                }
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox_ = e.OriginalSource as TextBox;
            if (textBox_ is TextBox)
            {
                m_oldText = textBox_.Text;
            }
        }

        private void HandlePastedValue(TextBox textBox_)
        {
            string newText = textBox_.Text;
            double x;
            bool isValidText = double.TryParse(newText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                    CultureInfo.CurrentCulture, out x);
            if (isValidText == false)
            {
                Utils.Utils.ShowError((string)System.Windows.Application.Current.Resources["PastedValueIsNotValid"], false, MessageBoxImage.Asterisk);
                // This raises TextChanged again. The flag is already cleared, so the restored text
                // goes through the normal check.
                textBox_.Text = m_oldText;
                textBox_.CaretIndex = textBox_.Text.Length;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox_ = sender as TextBox;
            if (textBox_ is TextBox)
            {
                if (m_valuePastedInEditMode)
                {
                    // The flag is cleared before HandlePastedValue, so its own restore of the text
                    // is not taken for another paste.
                    m_valuePastedInEditMode = false;

                    HandlePastedValue(textBox_);
                    e.Handled = false;
                    return;
                }

                string newText = textBox_.Text;
                bool isEmptyString = (string.IsNullOrWhiteSpace(newText));
                double x;
                bool isValidText = double.TryParse(newText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                    CultureInfo.CurrentCulture, out x);
                // All is true for empty text, so an emptied box counts here and is saved as
                // m_oldText.
                bool isDashText = (newText.All(c => c == '-'));

                if ((isEmptyString || (isValidText == false)) && (isDashText == false))
                {
                    // The handler is detached so the space-stripping assignment does not re-enter
                    // it. Example: "1 2" becomes "12".
                    textBox_.TextChanged -= TextBox_TextChanged;
                    textBox_.Text = textBox_.Text.Replace(" ", "");
                    textBox_.CaretIndex = textBox_.Text.Length;
                    textBox_.TextChanged += TextBox_TextChanged;
                    e.Handled = false;
                }
                else
                {
                    // else save it.
                    m_oldText = newText;
                }
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox_ = e.OriginalSource as TextBox;
            if (textBox_ is TextBox)
            {
                // A lone sign such as "-" or "--" is cleared when leaving the box.
                if (textBox_.Text == string.Empty || textBox_.Text.All(c => c == '-'))
                {
                    textBox_.Text = string.Empty;
                }
            }
        }
    }
}
