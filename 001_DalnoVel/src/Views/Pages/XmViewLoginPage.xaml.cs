using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Effects;
using DalnoVel.Model;
using DalnoVel.Common;
using DalnoVel.Operation;


namespace DalnoVel.Views.Pages
{
    /// <summary>
    /// Interaction logic for XmViewLoginPage.xaml
    /// </summary>
    public partial class XmViewLoginPage : UserControl
    {
        public XmViewLoginPage()
        {
            InitializeComponent();
        }

        private void TextBlock_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var control = sender as TextBox;
            oldText = control.Text;
        }

        string oldText = "";
        /// <summary>
        /// Whitespace-only text becomes empty. Letters and digits of any script, space and
        /// underscore are allowed, with no two spaces at the end.
        /// </summary>
        private void TxtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var control = sender as TextBox;
            string text = control.Text;
            bool isEmty = string.IsNullOrWhiteSpace(text);
            if (isEmty)
            {
                text = string.Empty;
                control.Text = text;
            }

            bool isTextValied = text.All(c => c == ' ' || char.IsLetterOrDigit(c) || c == '_');
            bool chackDoubleSpace = false;

            if (text.Length > 1)
            {
                if (text[text.Length - 1] == ' ' && text[text.Length - 2] == ' ')
                {
                    chackDoubleSpace = true;
                }
            }
            // Only the last character is dropped. Setting Text re-enters this handler, so each
            // pass trims one more, e.g. "a!!" becomes "a!" and then "a".
            if (!isTextValied || chackDoubleSpace)
            {
                // text is never empty here, because All is true for empty text.
                text = text.Remove(text.Length - 1);
                control.Text = text;
            }
            
            // The caret is moved to the end after every change, including an edit in the middle.
            control.CaretIndex = control.Text.Length;
        }
    }
}
