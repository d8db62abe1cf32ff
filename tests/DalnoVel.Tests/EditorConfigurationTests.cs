/*
 * Tests the editor's map configurations on maps that went through the wrapper. Read saves a sample
 * map for one controller type to a temporary file and reads it back; each test then calls Init on
 * a configuration, checks the texts and numbers it shows, edits fields and calls Update to check
 * what lands in the map. The last two tests send change messages through the shared Mediator and
 * check that the paired field of each listening configuration follows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using DalnoVel.Editor;
using DalnoVel.Utils;
using DalnoVelWrapper;
using Xunit;

namespace DalnoVel.Tests
{
    /// <summary>
    /// The editor's map configurations: Init from a map the wrapper read, an edit, and Update
    /// back into the map, as the editor calls them; and the paired fields kept in step through
    /// the change messages the editor window sends.
    /// </summary>
    [Collection("Controllers")]
    public class EditorConfigurationTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance and so its own folder under the temporary path; Dispose
        /// deletes it with all its files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "DalnoVelTests", Guid.NewGuid().ToString("N"));

        public EditorConfigurationTests()
        {
            // Shown values are compared as text such as "-2.25", so the current culture is fixed
            // to the invariant one, with '.' as the decimal separator.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>A map saved and read back through the wrapper, as the editor gets it.</summary>
        private EditorMapFile Read(ControllerType type, string machineType = "LK-G90")
        {
            var map = MapTests.Sample("M-9");
            map.nikonMachineType = machineType;
            map.dongle = 0x1A2B;
            map.machineOrigin = new List<double> { 1.5, 2.5, 3.5 };
            map.deaMapHeader = new List<string> { "CRYSTA" };
            // Only element [2,3] is set, and Mitutoyo's F34 is expected to show it: 0.75.
            map.mitutoyoExtraParameters = new double[3, 4];
            map.mitutoyoExtraParameters[2, 3] = 0.75;
            map.mitutoyoKinematicsParameters = new[] { 1, 2, 3, 4 };
            map.Tilt = 0.25;
            // The file name carries the controller type number, so maps saved for different types
            // don't share a file.
            var native = new Map { FullPath = Path.Combine(_root, "map" + (int)type + ".dat") };
            var changed = new List<string>();
            Assert.True(native.SaveMap(map, type, ref changed));
            var read = native.ReadMapfile(type);
            Assert.True(read.readingSucceed);
            return read;
        }

        [Fact]
        public void Base_InitShowsSizesSquarenessAndFactors_UpdateWritesTheEdits()
        {
            var map = Read(ControllerType.eCtLkEncoder);
            var config = new BaseMapConfiguration();
            config.Init(map, "C:\\maps\\map.dat");
            Assert.Equal(200m, config.YSize);
            Assert.Equal("-2.25", config.SquareYZ);
            config.SquareXY = "4.5";
            config.fY = "1.5";
            config.Update(map);
            Assert.Equal(4.5, map.squarness[0]);
            Assert.Equal(1.5, map.operationFactors[7][1]);
        }

        [Fact]
        public void BS_HidesLinearityAndSquareness_AndShowsTheMachineNumber()
        {
            var config = new BSMapConfiguration();
            config.Init(Read(ControllerType.eCtHexagon), "map.dat");
            // The names come from TypeDescriptor, as the grid's do, so a field this configuration
            // hides is absent from the list.
            var names = TypeDescriptor.GetProperties(config).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            Assert.Contains("MachineNumber", names);
            Assert.DoesNotContain("fX", names);
            Assert.DoesNotContain("SquareXY", names);
            Assert.Equal("M-9", config.MachineNumber);
        }

        [Fact]
        public void LK_InitShowsDongleInHexAndOrigin_UpdateWritesTheFactor()
        {
            var map = Read(ControllerType.Nikon);
            var config = new LKMapConfiguration();
            config.Init(map, "map");
            // The dongle 0x1A2B is shown as six upper-case hex digits, zero-padded: "001A2B".
            Assert.Equal("001A2B", config.DUSN);
            Assert.Equal("LK-G90", config.MachineType);
            // moY shows the second entry of machineOrigin {1.5, 2.5, 3.5}.
            Assert.Equal(2.5m, config.moY);
            Assert.Equal("1000000.0000", config.fZ1);
            config.fX = "1.00002";
            config.SAxis = true;
            config.Update(map);
            Assert.Equal(1.00002, map.operationFactors[0][0]);
            Assert.True(map.axisSyncExist);
        }

        [Fact]
        public void LK_MapSavedWithoutAMachineType_ShowsItEmpty_AndUpdates()
        {
            // A map saved with a null machine type reads back as an empty text, and Update still
            // works on it.
            var map = Read(ControllerType.Nikon, null);
            var config = new LKMapConfiguration();
            config.Init(map, "map");
            Assert.Equal("", config.MachineType);
            config.SquareYZ = "-3.5";
            config.Update(map);
            Assert.Equal(-3.5, map.squarness[1]);
        }

        [Fact]
        public void Mitutoyo_InitShowsFactorsAndKinematics_UpdateWritesTheFactor()
        {
            var map = Read(ControllerType.Mitutoyo);
            var config = new MitutoyoMapConfiguration();
            config.Init(map, "map.mit");
            Assert.Equal("CRYSTA", config.MachineType);
            Assert.Equal(0.75, config.F34);
            // parameterD shows the fourth kinematics entry, 4.
            Assert.Equal(4, config.parameterD);
            Assert.Equal(200m, config.ZSize);
            config.fZ = "3";
            config.Update(map);
            Assert.Equal(3, map.operationFactors[2][0]);
        }

        [Fact]
        public void Renishaw_InitShowsTilt_UpdateWritesTheEdit()
        {
            var map = Read(ControllerType.Renishaw);
            var config = new RenishawMapConfiguration(ControllerType.Renishaw);
            config.Init(map, "map.gecs");
            Assert.Equal("0.25", config.tilt);
            config.roll = "-1.5";
            config.Update(map);
            Assert.Equal(-1.5, map.roll);
            // A small value is shown in exponent form and still read back.
            map.Tilt = 0.00005;
            config.Init(map, "map.gecs");
            // Update with no edit must turn the shown text back into the same 0.00005.
            config.Update(map);
            Assert.Equal(0.00005, map.Tilt);
        }

        [Fact]
        public void Zeiss_InitShowsTheFactors_UpdateWritesTheEdit()
        {
            var map = Read(ControllerType.EZeissCAA);
            var config = new ZeissMapConfiguration(ControllerType.EZeissCAA);
            config.Init(map, "zeiss");
            Assert.Equal("13", config.LZY);
            Assert.Equal("1.5", config.SquareXY);
            config.RYZ = "0.5";
            config.fY = "1.25";
            config.Update(map);
            Assert.Equal(0.5, map.operationFactors[11][0]);
            // fY and LYY show one factor; the edited one is kept.
            Assert.Equal(1.25, map.operationFactors[7][0]);
        }

        [Fact]
        public void Dea_InitShowsTheMapAndTheSecondArmFlag()
        {
            var config = new DeaMapConfiguration();
            config.Init(Read(ControllerType.EHexagonBSDEA), "map.dat");
            Assert.Equal("DEA Map", config.MapType);
            Assert.Equal("M-9", config.MachineNumber);
            // The description is read through TypeDescriptor, which is where the grid takes a
            // row's tooltip.
            Assert.Equal("2nd Arm machine", TypeDescriptor.GetProperties(config)["SecondArm"].Description);
        }

        [Fact]
        public void LK_FactorAndMicronsPerMetre_KeptInStep()
        {
            // The configuration is only constructed, with no Init, yet it already follows the
            // messages.
            var config = new LKMapConfiguration();
            Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, new Parameter { Name = "fX", NewValue = "1.00001", OldValue = "1" });
            // fX1 is the factor's deviation from 1 in microns per metre: (1.00001 - 1) × 1,000,000
            // = 10, shown with four decimals.
            Assert.Equal("10.0000", config.fX1);
            Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, new Parameter { Name = "fZ1", NewValue = "-5", OldValue = "0" });
            // The reverse way: 1 + (-5) / 1,000,000 = 0.999995.
            Assert.Equal("0.999995", config.fZ);
            // Text that is no number leaves the partner as it was.
            Mediator.Instance.NotifyColleagues(ViewModelMessages.LinearFactorPropertyChanged, new Parameter { Name = "fX", NewValue = "-", OldValue = "1" });
            Assert.Equal("10.0000", config.fX1);
        }

        [Fact]
        public void LKAndZeiss_SquarenessMicronsPerMetreAndArcSeconds_KeptInStep()
        {
            // One message reaches both configurations, each keeping its own pair in step.
            var lk = new LKMapConfiguration();
            var zeiss = new ZeissMapConfiguration(ControllerType.EZeissCAA);
            Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, new Parameter { Name = "SquareXY", NewValue = "10", OldValue = "0" });
            // 10 microns per metre is 0.00001 rad; times 206,264.8 arcseconds per radian gives
            // 2.0626.
            Assert.Equal("2.0626", lk.SquareXY1);
            Assert.Equal("2.0626", zeiss.SquareXY1);
            Mediator.Instance.NotifyColleagues(ViewModelMessages.SquarenessPropertyChanged, new Parameter { Name = "SquareZX1", NewValue = "1", OldValue = "0" });
            // 1 arcsecond is 1 / 206,264.8 rad, or 4.8481 microns per metre.
            Assert.Equal("4.8481", lk.SquareZX);
            Assert.Equal("4.8481", zeiss.SquareZX);
        }
    }
}
