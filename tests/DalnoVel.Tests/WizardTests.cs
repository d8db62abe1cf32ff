/*
 * Runs the wizard pages' shared logic from XmViewModelPageBase without WPF. Pages are created with
 * RuntimeHelpers.GetUninitializedObject, so no constructor runs. The nested Page class exposes the
 * base's static state (the shared Map, the editor's map data and the connection details) and its
 * protected steps as public members. Because that state is static, the constructor resets it and
 * points settings, controllers and the map folder at a per-test temporary root. Tests then set the
 * static MapType, Model or scenario, call a step, and check the shared state or the files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using DalnoVel.Utils;
using DalnoVel.ViewModels;
using DalnoVel.ViewModels.Pages;
using DalnoVel.ViewModels.Pages.Base;
using DalnoVelWrapper;
using Xunit;
using static DalnoVel.Commands.Globals;

namespace DalnoVel.Tests
{
    /// <summary>
    /// The wizard pages' shared logic (XmViewModelPageBase) that runs without WPF. A page's
    /// constructor reads the WPF application's resources, so the page is made without it;
    /// methods that name a WPF type (the download, which reads a failure text) cannot run here.
    /// </summary>
    [Collection("Controllers")]
    public class WizardTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "DalnoVelTests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// GetUninitializedObject allocates the page without running its own or the base
        /// constructor, so every instance field stays at its default value.
        /// </summary>
        private readonly Page _page = (Page)RuntimeHelpers.GetUninitializedObject(typeof(Page));

        private class Page : XmViewModelPageBase
        {
            public override string DisplayName => "Test";
            internal override bool IsPageValid() => true;
            /// <summary>
            /// This is the one static Map every wizard page uses, so FullPath set here is what the
            /// pages' steps act on.
            /// </summary>
            public static Map Native => _mapInstance;
            public static EditorMapFile Data { get => _mapData; set => _mapData = value; }
            public static ConnectionDetails Connection { get => _connectionDetails; set => _connectionDetails = value; }
            public bool Restore() => RestoreConnectionDetails();
            /// <summary>
            /// CreateConnectionString writes the connection-entry text built from the static
            /// MapType, Model and connection details.
            /// </summary>
            public string Entry() { CreateConnectionString(out var entry); return entry; }
            public bool Open() => GetDownloadedMap();
            public bool Convert() => ConvertMap();
            public bool Save() => SaveMap();
            public bool BackupExists() => IsBackupExist();
        }

        public WizardTests()
        {
            // The program's settings, maps and controllers stay in this test's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "config"));
            Environment.SetEnvironmentVariable("DALNOVEL_CONTROLLERS", Path.Combine(_root, "controllers"));
            // This runs after XDG_CONFIG_HOME is set, so the map-folder setting is written among
            // this test's files.
            Utils.Utils.StoreSettings("MapFolder", Path.Combine(_root, "maps"));
            // Static state outlives each test, so it is cleared here: no map data, an empty
            // connection and an empty FullPath.
            Page.Data = null;
            Page.Connection = new ConnectionDetails();
            Page.Native.FullPath = string.Empty;
        }

        public void Dispose()
        {
            // The shared static Map is not disposed here, because later tests keep using it.
            Directory.Delete(_root, true);
        }

        private string SaveMap(string path, string machineNum, ControllerType type)
        {
            // A separate Map writes the map, so the shared instance's FullPath stays as the test
            // sets it; the path is returned for assignment.
            var native = new Map { FullPath = path };
            var changed = new List<string>();
            Assert.True(native.SaveMap(MapTests.Sample(machineNum), type, ref changed));
            return path;
        }

        [Fact]
        public void Licence_RefusedAtStart_AndDemoSavesNothing()
        {
            int options = 0;
            string error = null;
            Assert.False(XmViewModelPageBase.HasLic(ref options, ref error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.True(XmViewModelPageBase.IsDemoLicense());

            XmViewModelPageBase.MapType = ControllerType.Mitutoyo;
            Page.Native.FullPath = SaveMap(Path.Combine(_root, "a.mit"), "M-1", ControllerType.Mitutoyo);
            var before = File.ReadAllText(Page.Native.FullPath);
            Page.Data = Page.Native.ReadMapfile(ControllerType.Mitutoyo);
            // The edit makes a successful save detectable; with the demo licence, Save returns
            // false and the file text stays the same.
            Page.Data.squarness[0] = 99;
            Assert.False(_page.Save());
            Assert.Equal(before, File.ReadAllText(Page.Native.FullPath));
        }

        [Fact]
        public void ConnectionEntry_WrittenForAMachine_IsRestoredForThatMachine()
        {
            // Serial, as the Configuration page stores it after a download.
            XmViewModelPageBase.MapType = ControllerType.EHexagonBSDEA;
            XmViewModelPageBase.Model = ControllerModel.BS_B3C_FB2;
            // UseRs2 with a port and speed is stored as a serial link.
            Page.Connection = new ConnectionDetails { UseRs2 = true, Port = "COM3", Bps = 19200 };
            var file = Utils.Utils.GetSaveDir() + "/connections.ini";
            // The section is the MapType name minus its first character (EHexagonBSDEA gives
            // HexagonBSDEA), the key is the machine number, and the value is the entry text.
            IniParser.Save(file, XmViewModelPageBase.MapType.ToString().Substring(1), "M-7", _page.Entry());

            Page.Connection = new ConnectionDetails();
            Page.Data = new EditorMapFile { machineNum = "M-7" };
            // Restore looks the entry up by Page.Data.machineNum and fills the shared connection
            // details from it.
            Assert.True(_page.Restore());
            Assert.Equal("COM3", Page.Connection.Port);
            Assert.Equal(19200, Page.Connection.Bps);
            Assert.Equal(ConnectionType.Rs232, Page.Connection.ConType);

            // A Mitutoyo entry holds the model, which is restored with its link.
            XmViewModelPageBase.MapType = ControllerType.Mitutoyo;
            XmViewModelPageBase.Model = ControllerModel.UC400;
            Page.Connection = new ConnectionDetails();
            // The section is Mitutoyo minus its first character, matching the Substring(1) rule
            // above.
            IniParser.Save(file, "itutoyo", "M-7", _page.Entry());
            // Model is cleared, so the next assertion shows that Restore set it from the entry.
            XmViewModelPageBase.Model = ControllerModel.Undefined;
            Assert.True(_page.Restore());
            Assert.Equal(ControllerModel.UC400, XmViewModelPageBase.Model);
            Assert.Equal(ConnectionType.UC400, Page.Connection.ConType);

            // Another machine has no entry.
            Page.Data.machineNum = "M-8";
            // There is no key for M-8 in that section, so nothing is restored.
            Assert.False(_page.Restore());
        }

        [Fact]
        public void SelectMapType_RememberedConnection_IsHandedToTheWrapper()
        {
            // A local B&S map goes on to be sent back; the model is picked on SelectMapType.
            XmViewModelPageBase.ActiveScenario = Scenario.OpenLocal;
            XmViewModelPageBase.MapType = ControllerType.EHexagonBSDEA;
            XmViewModelPageBase.Model = ControllerModel.BS_B3C_FB2;
            Page.Connection = new ConnectionDetails { Ip = "cmm-7" };
            IniParser.Save(Utils.Utils.GetSaveDir() + "connections.ini", "HexagonBSDEA", "M-7", _page.Entry());
            Page.Connection = new ConnectionDetails();
            Page.Data = new EditorMapFile { machineNum = "M-7" };
            // Controller cmm-7 holds REMOTE, so the download below proves that the remembered
            // address reached the wrapper.
            SaveMap(Path.Combine(_root, "controllers", "cmm-7"), "REMOTE", ControllerType.EHexagonBSDEA);

            var page = (XmViewModelSelectMapTypePage)RuntimeHelpers.GetUninitializedObject(typeof(XmViewModelSelectMapTypePage));
            // UpdateModel is private and is invoked by reflection on an uninitialized page; the
            // test expects it to restore the connection for M-7 and choose the transfer page next.
            typeof(XmViewModelSelectMapTypePage).GetMethod("UpdateModel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);

            Assert.Equal(PageIndexes.TransferMapPage, page.NextPage);
            Page.Native.FullPath = Path.Combine(_root, "down.dat");
            // The link type comes from the restored connection details, not from a value the test
            // supplies.
            Assert.True(Page.Native.DownloadFromController(ControllerType.EHexagonBSDEA, Page.Connection.ConType));
            Assert.Equal("REMOTE", Page.Native.ReadMapfile(ControllerType.EHexagonBSDEA).machineNum);
        }

        [Fact]
        public void OpenLocalMap_FileOfAFolderType_IsTakenAsChosen_AndItsBackupSaved()
        {
            XmViewModelPageBase.MapType = ControllerType.LkSolberia;
            // An LkSolberia map is saved to a .dat file path; Open still reads it as the chosen
            // type.
            Page.Native.FullPath = SaveMap(Path.Combine(_root, "lk.dat"), "L-2", ControllerType.LkSolberia);
            Assert.True(_page.Open());
            Assert.Equal("L-2", Page.Data.machineNum);
            Assert.False(_page.BackupExists());
            Assert.True(_page.SaveBackup());
            Assert.True(_page.BackupExists());

            // A map of another type is not read.
            XmViewModelPageBase.MapType = ControllerType.Renishaw;
            // FullPath still names the LkSolberia map, which does not open as Renishaw.
            Assert.False(_page.Open());
        }

        [Fact]
        public void ConvertMap_ReadsTheMap_AndKeepsItForTheEditor()
        {
            XmViewModelPageBase.MapType = ControllerType.EZeissCAA;
            Page.Native.FullPath = SaveMap(Path.Combine(_root, "zeiss"), "Z-3", ControllerType.EZeissCAA);
            // The OLD data must be replaced by the map that Convert reads from FullPath.
            Page.Data = new EditorMapFile { machineNum = "OLD" };
            Assert.True(_page.Convert());
            Assert.Equal("Z-3", Page.Data.machineNum);
        }

        [Fact]
        public void CreateMap_FromRanges_SavesAMapWhoseAxesHoldEveryColumn()
        {
            // The page's OpenEditorCommand builds the map this way before the editor reads it.
            var page = (XmViewModelCreateMapPage)RuntimeHelpers.GetUninitializedObject(typeof(XmViewModelCreateMapPage));
            page.SelectedType = ControllerType.Renishaw;
            Page.Data = new EditorMapFile { machineNum = "OLD" };
            // X runs 0 to 30 in steps of 10, Y 0 to 20 in steps of 5, and Z -10 to 20 in steps of
            // 10.
            var ranges = new MapInitData { StartX = 0, StepX = 10, EndX = 30, YStart = 0, YStep = 5, YEnd = 20, ZStart = -10, ZStep = 10, ZEnd = 20 };
            typeof(XmViewModelCreateMapPage).GetMethod("CreateMap", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { ranges });

            // CreateMap leaves Page.Data null, and the map is read back from the shared Map's
            // FullPath, where CreateMap must have saved it.
            Assert.Null(Page.Data);
            var map = Page.Native.ReadMapfile(ControllerType.Renishaw);
            Assert.True(map.readingSucceed);
            Assert.Equal(new[] { 0.0, 5.0, 10.0 }, map.axisOperation[10].dataItem.ConvertAll(p => p.position));
            Assert.Equal(10.0, map.axisOperation[17].dataItem[2].position);
        }
    }
}
