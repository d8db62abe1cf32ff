using System;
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
            int caret = control.CaretIndex, length = text.Length;
            Func<char, bool> isAllowed = c => c == ' ' || char.IsLetterOrDigit(c) || c == '_';
            bool isEmpty = string.IsNullOrWhiteSpace(text);
            if (isEmpty)
            {
                text = string.Empty;
                control.Text = text;
            }

            bool isTextValid = text.All(isAllowed);
            bool hasDoubleSpace = false;

            if (text.Length > 1)
            {
                if (text[text.Length - 1] == ' ' && text[text.Length - 2] == ' ')
                {
                    hasDoubleSpace = true;
                }
            }
            // Disallowed characters are dropped wherever they are, e.g. "a!b" becomes "ab"; a
            // second trailing space is dropped. Setting Text re-enters this handler.
            if (!isTextValid || hasDoubleSpace)
            {
                // text is never empty here, because All is true for empty text.
                text = isTextValid ? text.Remove(text.Length - 1) : new string(text.Where(isAllowed).ToArray());
                control.Text = text;
            }
            
            // The caret stays where the edit was, less the characters dropped before it.
            control.CaretIndex = Math.Max(0, caret - (length - control.Text.Length));
        }
    }
}
