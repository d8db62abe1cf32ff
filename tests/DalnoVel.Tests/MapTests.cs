/*
 * Checks the Map wrapper end to end against controllers that are folders under a per-test
 * temporary root. Each test makes controllers by saving maps into that folder through Map.SaveMap.
 * It then drives SetParameters, DownloadFromController, SendMapToController and ReadMapfile and
 * compares what comes back. Map.FullPath is shared state that every call reads, so each test sets
 * it again before the call that should act on a new location. The Controllers collection keeps
 * these tests from running in parallel with WizardTests, which sets the same process-wide
 * environment variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DalnoVelWrapper;
using Xunit;

namespace DalnoVel.Tests
{
    /// <summary>
    /// The wrapper's jobs, through DalnoVelWrapper.Map as the program calls it, against the
    /// native-core stand-in: its controllers are folders under DALNOVEL_CONTROLLERS.
    /// </summary>
    [Collection("Controllers")]
    public class MapTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own GUID-named folder under the temp directory, so tests do
        /// not see each other's maps or controllers.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "DalnoVelTests", Guid.NewGuid().ToString("N"));
        private readonly Map _map = new Map();
        /// <summary>
        /// Receives SaveMap's by-ref list of changes; the tests pass it along but never inspect it.
        /// </summary>
        private List<string> _changed = new List<string>();

        public MapTests()
        {
            // This is set before any Map call so that controller addresses resolve under this
            // test's root; it is process-wide, hence the shared collection.
            Environment.SetEnvironmentVariable("DALNOVEL_CONTROLLERS", Path.Combine(_root, "controllers"));
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            // The wrapper is disposed first, then the whole test folder is deleted recursively.
            _map.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds a map with every array filled: three squareness values, 18 operation-factor pairs
        /// and 24 axis operations of three points each. It is internal so WizardTests can reuse it.
        /// </summary>
        internal static EditorMapFile Sample(string machineNum)
        {
            var map = new EditorMapFile
            {
                machineNum = machineNum,
                squarness = new[] { 1.5, -2.25, 3.0 },
                operationFactors = new double[18][],
                axisOperation = new MeasurementMachineData[24]
            };
            for (int i = 0; i < 18; i++)
                map.operationFactors[i] = new[] { i, 1 + i / 1e5 };
            for (int op = 0; op < 24; op++)
            {
                map.axisOperation[op] = new MeasurementMachineData { axisStart = -100, dataItem = new List<MeasurementAxisData>() };
                for (int p = 0; p < 3; p++)
                {
                    var point = new MeasurementAxisData { position = p * 50.0 };
                    // Deviation is added to, not assigned, so MeasurementAxisData must create that
                    // list itself. The value is op + p/10, so operation 17, point 2 holds 17.2.
                    point.deviation.Add(op + p / 10.0);
                    map.axisOperation[op].dataItem.Add(point);
                }
            }
            return map;
        }

        private string PathOf(string name) => Path.Combine(_root, name);

        /// <summary>Makes a controller at the address, holding the map.</summary>
        private void Controller(string address, EditorMapFile held, ControllerType type)
        {
            // FullPath is left pointing at the controller's folder, so callers must set it again
            // before a download or a read.
            _map.FullPath = PathOf(Path.Combine("controllers", address));
            Assert.True(_map.SaveMap(held, type, ref _changed));
        }

        [Fact]
        public void Download_IntoFileMapAndZeissFolderMap_HoldsTheControllersValues()
        {
            Controller("mitutoyo-cmm", Sample("M-1"), ControllerType.Mitutoyo);
            // The address argument is the controller's folder name; the port, speed and last
            // argument are unused by a plain FTP link here.
            _map.SetParameters(ConnectionType.Ftp2, "mitutoyo-cmm", "", 0, ControllerType.Mitutoyo, 0);
            // The download target is set only after SetParameters, because Controller left
            // FullPath on the controller itself.
            _map.FullPath = PathOf("download.mit");
            Assert.True(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.Ftp2));
            Assert.Equal("M-1", _map.ReadMapfile(ControllerType.Mitutoyo).machineNum);

            Controller("zeiss-cmm", Sample("Z-2"), ControllerType.EZeissCAA);
            _map.SetParameters(ConnectionType.Zeiss, "zeiss-cmm", "", 0, ControllerType.EZeissCAA, 0);
            // A Zeiss map is a folder, so the target is a created directory; FullName gives its
            // absolute path.
            _map.FullPath = Directory.CreateDirectory(PathOf("zeiss")).FullName;
            Assert.True(_map.DownloadFromController(ControllerType.EZeissCAA, ConnectionType.Zeiss));
            var read = _map.ReadMapfile(ControllerType.EZeissCAA);
            Assert.True(read.readingSucceed);
            Assert.Equal("Z-2", read.machineNum);
            Assert.Equal(-2.25, read.squarness[1]);
            // Sample's deviation for operation 17, point 2 is 17 + 2/10.
            Assert.Equal(17.2, read.axisOperation[17].dataItem[2].deviation[0]);
        }

        [Fact]
        public void ReadMapfile_FileAndFolderMaps_FillWhatTheProgramReads_AndMixedReportsTheType()
        {
            _map.FullPath = PathOf("map.gecs");
            // Only machineNum is set, so the checks below show the reader allocating every array
            // at its fixed size even when the saved map had none.
            var empty = new EditorMapFile { machineNum = "R-3" };
            Assert.True(_map.SaveMap(empty, ControllerType.Renishaw, ref _changed));
            // Mixed accepts whatever type is on disk and reports it in mapFileType; here that is
            // Renishaw.
            var file = _map.ReadMapfile(ControllerType.Mixed);
            Assert.True(file.readingSucceed);
            Assert.Equal((int)ControllerType.Renishaw, file.mapFileType);
            Assert.Equal(24, file.axisOperation.Length);
            Assert.Equal(2, file.operationFactors[17].Length);
            Assert.Equal(4, file.mitutoyoExtraParameters.GetLength(1));
            Assert.Empty(file.bandingRN);
            Assert.Single(file.deaMapHeader);

            // A path without an extension, saved as a Nikon map, is read back as a folder map
            // whose mapFilePath is that folder.
            _map.FullPath = PathOf("lk");
            Assert.True(_map.SaveMap(Sample("N-4"), ControllerType.Nikon, ref _changed));
            var folder = _map.ReadMapfile(ControllerType.Nikon);
            Assert.True(folder.readingSucceed);
            // Factor 7 from Sample is 1 + 7/1e5.
            Assert.Equal(1.00007, folder.operationFactors[7][1]);
            Assert.Equal(_map.FullPath, folder.mapFilePath);
        }

        [Fact]
        public void ReadMapfile_MissingMalformedOrOtherTypeMap_FailsWithAnError()
        {
            _map.FullPath = PathOf("missing.mit");
            Assert.False(_map.ReadMapfile(ControllerType.Mitutoyo).readingSucceed);
            Assert.Contains("missing.mit", _map.ErrorMessage);

            // A header, a type line and a squareness row whose second value is not a number; the
            // reader rejects the row as malformed.
            File.WriteAllText(PathOf("bad.mit"), "DalnoVel map\nmapFileType\t7\nsquarness\t1\tx\n");
            _map.FullPath = PathOf("bad.mit");
            Assert.False(_map.ReadMapfile(ControllerType.Mitutoyo).readingSucceed);
            Assert.Contains("malformed", _map.ErrorMessage);

            // FullPath still names bad.mit, so reading it as another type fails as well.
            Assert.False(_map.ReadMapfile(ControllerType.Solberia).readingSucceed);
        }

        [Fact]
        public void SaveMap_EditedFileAndFolderMaps_ReadBackWithTheEdits_AndConvertsToAnotherType()
        {
            var map = Sample("E-5");
            map.squarness[0] = 7.75;
            map.axisOperation[6].dataItem[1].deviation[0] = -3.5;
            _map.FullPath = PathOf("edited.mit");
            Assert.True(_map.SaveMap(map, ControllerType.Mitutoyo, ref _changed));
            var read = _map.ReadMapfile(ControllerType.Mitutoyo);
            Assert.Equal(7.75, read.squarness[0]);
            Assert.Equal(-3.5, read.axisOperation[6].dataItem[1].deviation[0]);

            // A folder whose parent has a dot in its name is still a folder map.
            _map.FullPath = PathOf(Path.Combine("j.doe", "tmp"));
            // Saving the Mitutoyo map that was read back as EZeissCAA converts it; the map.txt
            // inside the target shows it was written as a folder.
            Assert.True(_map.SaveMap(read, ControllerType.EZeissCAA, ref _changed));
            Assert.True(File.Exists(Path.Combine(_map.FullPath, "map.txt")));
            Assert.Equal(7.75, _map.ReadMapfile(ControllerType.EZeissCAA).squarness[0]);
            // The converted folder does not read back as a Mitutoyo map.
            Assert.False(_map.ReadMapfile(ControllerType.Mitutoyo).readingSucceed);
        }

        [Fact]
        public void SendMapToController_ThenDownload_GivesTheSentMap_AndNoPathGivesFalse()
        {
            Controller("dea-cmm", Sample("OLD"), ControllerType.EHexagonBSDEA);
            _map.SetParameters(ConnectionType.EConnectionTypeTCPIP_DC, "dea-cmm", "", 0, ControllerType.EHexagonBSDEA, 0);
            _map.FullPath = PathOf("sent.dat");
            // The local file holds NEW while the controller still holds OLD, so the download below
            // shows that the send replaced it.
            Assert.True(_map.SaveMap(Sample("NEW"), ControllerType.EHexagonBSDEA, ref _changed));
            Assert.True(_map.SendMapToController(ControllerType.EHexagonBSDEA, ConnectionType.EConnectionTypeTCPIP_DC));

            _map.FullPath = PathOf("again.dat");
            // The download goes to a different file so that the check reads the controller's copy,
            // not sent.dat.
            Assert.True(_map.DownloadFromController(ControllerType.EHexagonBSDEA, ConnectionType.EConnectionTypeTCPIP_DC));
            Assert.Equal("NEW", _map.ReadMapfile(ControllerType.EHexagonBSDEA).machineNum);

            _map.FullPath = null;
            Assert.False(_map.SendMapToController(ControllerType.EHexagonBSDEA, ConnectionType.EConnectionTypeTCPIP_DC));
        }

        [Fact]
        public void SetParameters_ThenDownload_ReachesTheControllerTheyName()
        {
            Controller("cmm-a", Sample("A"), ControllerType.Mitutoyo);
            // A serial port name is also a controller folder, so the test can tell which link a
            // download used.
            Controller("COM3", Sample("SERIAL"), ControllerType.Mitutoyo);
            _map.FullPath = PathOf("a.mit");

            _map.SetParameters(ConnectionType.Rs232, "cmm-a", "COM3", 9600, ControllerType.Mitutoyo, 0);
            // With Rs232 the port argument is used, and COM3's map arrives; with Ftp below, the
            // TCP/IP address cmm-a is used.
            Assert.True(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.Rs232));
            Assert.Equal("SERIAL", _map.ReadMapfile(ControllerType.Mitutoyo).machineNum);

            Assert.True(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.Ftp));
            Assert.Equal("A", _map.ReadMapfile(ControllerType.Mitutoyo).machineNum);
            // Double LK and Zeiss Y download with no link chosen: the TCP/IP address is taken.
            File.Delete(_map.FullPath);
            Assert.True(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.NOT_INIT));
            Assert.Equal("A", _map.ReadMapfile(ControllerType.Mitutoyo).machineNum);

            _map.SetParameters(ConnectionType.Ftp, "cmm-b", "", 0, ControllerType.Mitutoyo, 0);
            // cmm-b has no folder, so the download fails and the error names the address.
            Assert.False(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.Ftp));
            Assert.Contains("cmm-b", _map.ErrorMessage);
        }

        [Fact]
        public unsafe void StringMarshaler_DisposedTwice_FreesItsCopyOnce()
        {
            // The marshaler type is looked up by name in the wrapper assembly; its constructor
            // takes a char** to fill and the managed string.
            var type = typeof(Map).Assembly.GetType("msclr.interop.UnicodeStringMarshaler");
            char* text = null;
            // Pointer.Box passes &text as a char** argument, and the marshaler stores the address
            // of its native copy in text.
            var marshaler = (IDisposable)type.GetConstructors()[0].Invoke(new object[] { Pointer.Box(&text, typeof(char**)), "COM3" });
            // new string(char*) reads up to the terminating null.
            Assert.Equal("COM3", new string(text));
            marshaler.Dispose();
            // A second free of the same memory would abort the test host.
            marshaler.Dispose();
        }

        [Fact]
        public void Licence_IsRefused()
        {
            // The arguments are passed by ref; only the results and the error text are checked.
            int options = 5;
            string error = null, key = "KEY-1", id = "user@example.com";
            Assert.False(_map.HasLicense(ref options, ref error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.False(_map.GetLicense(ref key, ref id));
            Assert.False(string.IsNullOrEmpty(_map.ErrorMessage));
            Assert.True(_map.IsDemoLicense());
        }

        [Fact]
        public void Download_ProgressCallback_SeesProgress_AndFalseStopsIt()
        {
            Controller("cmm-p", Sample("P"), ControllerType.Mitutoyo);
            _map.SetParameters(ConnectionType.Ftp2, "cmm-p", "", 0, ControllerType.Mitutoyo, 0);
            _map.FullPath = PathOf("p.mit");
            var seen = new List<int>();
            // Returns true while below 50 and false at 50, so the download is cancelled at the
            // sixth report: 0, 10, 20, 30, 40, 50.
            ProgressBarCB callback = (percentage, label) => { seen.Add(percentage); return percentage < 50; };
            _map.ProgressBarRegisterCallback(callback);

            Assert.False(_map.DownloadFromController(ControllerType.Mitutoyo, ConnectionType.Ftp2));
            // Only the first six reports are compared; any reports after the cancellation are not
            // checked.
            Assert.Equal(new[] { 0, 10, 20, 30, 40, 50 }, seen.ToArray().AsSpan(0, 6).ToArray());
            Assert.False(File.Exists(_map.FullPath));
            Assert.Contains("cancelled", _map.ErrorMessage);
            // Keeps the delegate reachable until the download has finished, so it is not collected
            // while the wrapper may still call it.
            GC.KeepAlive(callback);
        }
    }
}
