/*
 * Fills a property grid view of a map from the wrapper's map file and writes its editable parts
 * back on save. Init copies the header data, the sphere position and eighteen factors, each
 * rounded to eight decimal places. UpdateData writes back only the three sphere coordinates and
 * the activation flag. The factors and the read-only header values are for display only.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using System;

namespace DalnoVel.Editor
{
    /// <summary>
    /// Shows a Solberia map in the property grid. Sphere position is kept as text, so typed values
    /// are parsed only when the map is saved.
    /// </summary>
    [CategoryOrder("Sphere Position", 3)]
    [CategoryOrder("Factors", 6)]
    public class SolberiaMapConfiguration : BaseMapConfiguration
    {
        #region Sphere Position

        /// <summary>
        /// Kept as strings so the grid accepts any text; UpdateData's parse is the first place a
        /// bad value is rejected.
        /// </summary>
        [Category("Sphere Position")]
        [DisplayName("X")]
        public string SpherePositionX { get; set; }

        [Category("Sphere Position")]
        [DisplayName("Y")]
        public string SpherePositionY { get; set; }

        [Category("Sphere Position")]
        [DisplayName("Z")]
        public string SpherePositionZ { get; set; }

        #endregion //Sphere Position

        /// <summary>
        /// Read-only in the grid; UpdateData never writes this back, and the same holds for the
        /// calibration date and dongle number.
        /// </summary>
        [Category("File Header")]
        [DisplayName("File Version")]
        [ReadOnly(true)]
        public string FileVersion { get; set; }

        [Category("File Header")]
        [DisplayName("Calibration Date")]
        [ReadOnly(true)]
        public string CalibrationDate { get; set; }

        [Category("File Header")]
        [DisplayName("Dongle Number")]
        [ReadOnly(true)]
        public int DongleNumber { get; set; }

        /// <summary>
        /// The only header field open to editing; its value reaches the map through UpdateData.
        /// </summary>
        [Category("File Header")]
        [DisplayName("File Activation")]
        public bool FileActivation { get; set; }

        #region Factors

        /// <summary>
        /// Only LXX carries Editable(false). All eighteen factors have private setters, are
        /// assigned only in Init and are never written back.
        /// </summary>
        [Category("Factors")]
        [Editable(false)]
        public decimal LXX { get; private set; }

        [Category("Factors")]
        public decimal LXY { get; private set; }

        [Category("Factors")]
        public decimal LXZ { get; private set; }

        [Category("Factors")]
        public decimal RXX { get; private set; }

        [Category("Factors")]
        public decimal RXY { get; private set; }

        [Category("Factors")]
        public decimal RXZ { get; private set; }

        [Category("Factors")]
        public decimal LYX { get; private set; }

        [Category("Factors")]
        public decimal LYY { get; private set; }

        [Category("Factors")]
        public decimal LYZ { get; private set; }

        [Category("Factors")]
        public decimal RYX { get; private set; }

        [Category("Factors")]
        public decimal RYY { get; private set; }

        [Category("Factors")]
        public decimal RYZ { get; private set; }

        [Category("Factors")]
        public decimal LZX { get; private set; }

        [Category("Factors")]
        public decimal LZY { get; private set; }

        [Category("Factors")]
        public decimal LZZ { get; private set; }

        [Category("Factors")]
        public decimal RZX { get; private set; }

        [Category("Factors")]
        public decimal RZY { get; private set; }

        [Category("Factors")]
        public decimal RZZ { get; private set; }

        #endregion //Factors

        /// <summary>
        /// base.Init runs first and MapType is set afterwards, so the value assigned here is the
        /// one the object keeps. MachineNumber is also filled here, and this class does not hide it
        /// from the grid.
        /// </summary>
        internal protected override void Init(DalnoVelWrapper.EditorMapFile wmap, string path)
        {
            base.Init(wmap, path);
            MapType = "Solberia Map";
            // The "0.##" format keeps at most two decimals and drops trailing zeros: 2.50 shows as
            // "2.5", 3 as "3" and 1.234 as "1.23".
            FileVersion = wmap.calibrationFileversion.ToString("0.##");
            CalibrationDate = wmap.calibrationDate;
            DongleNumber = (int)wmap.dongle;
            FileActivation = wmap.mapActivate;
            MachineNumber = wmap.machineNum;

            // Each coordinate is rounded to eight places as a double, so 12.3456789012 becomes
            // 12.3456789. It is then formatted in the current culture, the same culture UpdateData
            // parses with.
            Point3D positionSphere = new Point3D(
                Math.Round(wmap.xSpherePosition,8), 
                Math.Round(wmap.ySpherePosition,8), 
                Math.Round(wmap.zSpherePosition,8));

            SpherePositionX = positionSphere.X.ToString();
            SpherePositionY = positionSphere.Y.ToString();
            SpherePositionZ = positionSphere.Z.ToString();

            // Factors come from column 1 of rows 0 to 17, three rows per group in the order LX,
            // RX, LY, RY, LZ, RZ, with each group holding X, Y and Z. Fewer than eighteen rows
            // make the indexing throw, and the decimal cast throws OverflowException for NaN,
            // infinity or out-of-range values.
            LXX = Math.Round((decimal)wmap.operationFactors[0][1],8); // Scale LX
            LXY = Math.Round((decimal)wmap.operationFactors[1][1],8);
            LXZ = Math.Round((decimal)wmap.operationFactors[2][1],8);

            RXX = Math.Round((decimal)wmap.operationFactors[3][1],8);
            RXY = Math.Round((decimal)wmap.operationFactors[4][1],8);
            RXZ = Math.Round((decimal)wmap.operationFactors[5][1],8);

            LYX = Math.Round((decimal)wmap.operationFactors[6][1],8);
            LYY = Math.Round((decimal)wmap.operationFactors[7][1],8); // Scale LY
            LYZ = Math.Round((decimal)wmap.operationFactors[8][1],8);

            RYX = Math.Round((decimal)wmap.operationFactors[9][1],8);
            RYY = Math.Round((decimal)wmap.operationFactors[10][1],8);
            RYZ = Math.Round((decimal)wmap.operationFactors[11][1],8);

            LZX = Math.Round((decimal)wmap.operationFactors[12][1],8);
            LZY = Math.Round((decimal)wmap.operationFactors[13][1],8);
            LZZ = Math.Round((decimal)wmap.operationFactors[14][1],8); // Scale LZ

            RZX = Math.Round((decimal)wmap.operationFactors[15][1],8);
            RZY = Math.Round((decimal)wmap.operationFactors[16][1],8);
            RZZ = Math.Round((decimal)wmap.operationFactors[17][1],8);
        }

        /// <summary>
        /// The factors and the read-only header fields are not written here, so saving keeps the
        /// map's own values for them.
        /// </summary>
        protected override void UpdateData(DalnoVelWrapper.EditorMapFile wmap)
        {
            // A sign, a decimal point and an exponent (Init gives e.g. "5E-05") are accepted.
            // Whitespace and group separators throw FormatException, and null text throws
            // ArgumentNullException. If Y or Z fails, X is already written.
            wmap.xSpherePosition = double.Parse(SpherePositionX,System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            wmap.ySpherePosition = double.Parse(SpherePositionY, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            wmap.zSpherePosition = double.Parse(SpherePositionZ, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.CurrentCulture);
            // The activation is edited in the grid too.
            wmap.mapActivate = FileActivation;
        }
    }
}
