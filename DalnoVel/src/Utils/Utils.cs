using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using DalnoVelWrapper;
using Microsoft.Win32;

namespace DalnoVel.Utils
{
    /// <summary>
    /// The program's helpers: its folders and settings, file names, dialogs and message boxes, and
    /// the unit conversions of the editor.
    /// </summary>
    public static class Utils
    {
        private const string SettingsSection = "Settings";

        #region Folders and settings

        /// <summary>
        /// The folder of the settings and the log.
        /// </summary>
        public static string SettingsDir
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "DalnoVel");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private static string SettingsFile => Path.Combine(SettingsDir, "settings.ini");

        /// <summary>
        /// The chosen map folder, else DalnoVel in the user's documents.
        /// </summary>
        private static string MapFolder
        {
            get
            {
                var folder = GetEntry("MapFolder");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "DalnoVel") : folder;
            }
        }

        /// <summary>
        /// The folder maps are saved in, ending with a separator; it is created if missing.
        /// </summary>
        public static string GetSaveDir()
        {
            var dir = Path.Combine(MapFolder, "SavedMaps") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The folder backups are kept in, ending with a separator; it is created if missing.
        /// </summary>
        public static string GetBackupDir()
        {
            var dir = Path.Combine(MapFolder, "Backup") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string GetEntry(string key)
        {
            return IniParser.Load(SettingsFile, SettingsSection, key);
        }

        public static void StoreSettings(string key, string value)
        {
            IniParser.Save(SettingsFile, SettingsSection, key, value);
        }

        /// <summary>
        /// Keeps the user's details from the Login page.
        /// </summary>
        public static void StoreSettings(string name, string company, string address, string phone)
        {
            StoreSettings("UserName", name);
            StoreSettings("Company", company);
            StoreSettings("Address", address);
            StoreSettings("Phone", phone);
        }

        /// <summary>
        /// The name given on the Login page, else the system's user name.
        /// </summary>
        public static string GetUserName()
        {
            var name = GetEntry("UserName");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }

        /// <summary>
        /// How a DC controller is activated (the "DCActivateType" setting; 0 when unset).
        /// </summary>
        public static int GetDCActivateType()
        {
            int.TryParse(GetEntry("DCActivateType"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int type);
            return type;
        }

        #endregion

        #region Files and folders

        /// <summary>
        /// A new file name from the time, e.g. Map_20261214_101500_123.mit.
        /// </summary>
        public static string GenerateTempName(string extension)
        {
            return "Map_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + extension;
        }

        /// <summary>
        /// A new folder name, ending with a separator.
        /// </summary>
        public static string GenerateTempFolderName()
        {
            return GenerateTempName(string.Empty) + Path.DirectorySeparatorChar;
        }

        public static string GenerateTempFullPath(string extension)
        {
            return GetSaveDir() + GenerateTempName(extension);
        }

        public static void CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Copies a folder with its subfolders; without overwrite, files already there are kept.
        /// </summary>
        public static void CopyFolder(string source, string destination, bool overwrite)
        {
            Directory.CreateDirectory(destination);
            foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(destination, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (overwrite || !File.Exists(target))
                    File.Copy(file, target, overwrite);
            }
        }

        public static void DeleteFolder(string path)
        {
            DalnoVelWrapper.Utils.DeleteFolder(path);
        }

        /// <summary>
        /// The extension of a map file of the type, with its dot; empty for folder maps and the
        /// Zeiss Y file, which has none.
        /// </summary>
        public static string GetExtensionPerType(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Mitutoyo:
                    return ".mit";
                case ControllerType.MitutoyoC:
                    return ".c";
                case ControllerType.Solberia:
                    return ".vo2";
                case ControllerType.EasyCmm:
                    return ".map";
                case ControllerType.Renishaw:
                    return ".gecs";
                case ControllerType.EZeissCAA:
                case ControllerType.EZeissY:
                case ControllerType.Nikon:
                case ControllerType.Sucofind:
                case ControllerType.FolderMap:
                    return string.Empty;
                default:
                    return ".dat";
            }
        }

        #endregion

        #region Dialogs and message boxes

        private const string Caption = "DalnoVel";

        /// <summary>
        /// An open-file dialog: the 1-based index of the chosen filter, or -1 when cancelled.
        /// </summary>
        public static int OpenFile(string filter, ref string path)
        {
            var dialog = new OpenFileDialog { Filter = filter, InitialDirectory = GetEntry("MapDir") ?? string.Empty };
            if (dialog.ShowDialog() != true)
                return -1;
            path = dialog.FileName;
            return dialog.FilterIndex;
        }

        /// <summary>
        /// A folder dialog; true when a folder was chosen.
        /// </summary>
        public static bool OpenFolder(ref string path)
        {
            var dialog = new FolderSelectDialog { InitialDirectory = GetSaveDir(), Title = "Select a folder" };
            if (!dialog.Show(new WindowInteropHelper(Application.Current.MainWindow).Handle))
                return false;
            path = dialog.FileName;
            return true;
        }

        /// <summary>
        /// A save-as dialog for files of the extension; true when a path was chosen.
        /// </summary>
        public static bool SaveFile(string extension, ref string path)
        {
            var pattern = "*" + (string.IsNullOrEmpty(extension) ? ".*" : extension);
            var dialog = new SaveFileDialog { Filter = pattern + "|" + pattern, DefaultExt = extension, InitialDirectory = GetSaveDir() };
            if (dialog.ShowDialog() != true)
                return false;
            path = dialog.FileName;
            return true;
        }

        /// <summary>
        /// An error box; with log, the message is written to the log too.
        /// </summary>
        public static void ShowError(string message, bool log, MessageBoxImage image)
        {
            if (log)
                XmLogger.Logger.Error(message);
            MessageBox.Show(message, Caption, MessageBoxButton.OK, image);
        }

        public static void ShowInfo(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static MessageBoxResult ShowQuestion(string message)
        {
            return MessageBox.Show(message, Caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        #endregion

        #region Unit conversions

        private const double ArcSecondsPerRadian = 648000.0 / Math.PI;

        /// <summary>
        /// A linear scale factor as a deviation in µm/m: 1 is none, 1.00001 is 10 µm/m.
        /// </summary>
        public static double ConvertFactorToMicronPerMeter(double factor)
        {
            return (factor - 1.0) * 1e6;
        }

        public static double ConvertMicronPerMeterToFactor(double micronsPerMeter)
        {
            return 1.0 + micronsPerMeter * 1e-6;
        }

        /// <summary>
        /// A squareness in µm/m as an angle in arc seconds: 1 µm/m is about 0.2063″.
        /// </summary>
        public static double MicronsPerMeterToArcSeconds(this double micronsPerMeter)
        {
            return micronsPerMeter * 1e-6 * ArcSecondsPerRadian;
        }

        public static double ArcSecondsToMicronsPerMeter(double arcSeconds)
        {
            return arcSeconds / ArcSecondsPerRadian * 1e6;
        }

        #endregion
    }
}
