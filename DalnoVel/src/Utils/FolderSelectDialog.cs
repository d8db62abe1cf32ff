using System;
using System.Windows.Forms;

namespace DalnoVel.Utils
{
    /// <summary>
    /// A folder picker owned by a window handle.
    /// </summary>
    public class FolderSelectDialog
    {
        public string InitialDirectory { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// The chosen folder.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// True when the user chose a folder.
        /// </summary>
        public bool Show(IntPtr owner)
        {
            using (var dialog = new FolderBrowserDialog { InitialDirectory = InitialDirectory ?? string.Empty, Description = Title, UseDescriptionForTitle = true })
            {
                if (dialog.ShowDialog(new Owner { Handle = owner }) != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }

        private class Owner : IWin32Window
        {
            public IntPtr Handle { get; set; }
        }
    }
}
