/*
 * Shows a Nikon-type map in a property grid and writes the user's edits back into an
 * `EditorMapFile`. `Init` sets the read-only header fields before it calls `base.Init` and fills
 * the machine origin afterwards. The Fill methods copy linearity factors and squareness out of the
 * map twice: as raw strings in inherited properties such as `fX` and `SquareXY`, and as converted
 * strings in the `1`-suffixed twins. The Update methods parse only the raw strings back into the
 * map. The property-changed handlers tell a raw name from its twin by the name's length and
 * recompute the other one, so the two stay in step while the user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using DalnoVel.Utils;
using DalnoVel.Resources;
using DalnoVel.ViewModel;
using DalnoVelWrapper;
using DalnoVel.Utils.Models;
using DalnoVel.Utils.MyMsgBox;
using DalnoVel.MathProcessing;

namespace DalnoVel.Editor
{
    internal class LKMapConfiguration : BaseMapConfiguration
    {
        [Category("General")]
        [DisplayName("Machine Type")]
        [Display(Order = 3)]
        [ReadOnly(true)]
        public string MachineType { get; set; }

        [Category("General")]
        [DisplayName("D.U.S.N")]
        [Display(Order = 3)]
        [ReadOnly(true)]
        public string DUSN { get; set; }

        [Category("General")]
        [DisplayName("S Axis")]
        public bool SAxis { get; set; }

        /// <summary>
        /// Holds the same squareness values as the inherited `SquareXY`, `SquareYZ` and `SquareZX`,
        /// converted by `MicronsPerMeterToArcSeconds`. The squareness handler finds these
        /// properties by taking a raw name and appending `1`, so the names must stay exactly nine
        /// characters long.
        /// </summary>
        [Category("Squareness")]
        [DisplayName("XY (Arcsec)")]
        [Display(Order = 4)]
        public string SquareXY1 { get; set; }

        [Category("Squareness")]
        [DisplayName("YZ (Arcsec)")]
        [Display(Order = 5)]
        public string SquareYZ1 { get; set; }

        [Category("Squareness")]
        [DisplayName("ZX (Arcsec)")]
        [Display(Order = 6)]
        public string SquareZX1 { get; set; }

        /// <summary>
        /// These are the µm/m forms of `fX`, `fY` and `fZ`, produced by
        /// `ConvertFactorToMicronPerMeter`. The linear handler tells them from the raw names by
        /// length: three characters here against two for the raw names.
        /// </summary>
        [Category("Linearity")]
        [DisplayName("fX (µm/m)")]
        [Display(Order = 4)]
        public string fX1 { get; set; }

        [Category("Linearity")]
        [DisplayName("fY (µm/m)")]
        [Display(Order = 5)]
        public string fY1 { get; set; }

        [Category("Linearity")]
        [DisplayName("fZ (µm/m)")]
        [Display(Order = 6)]
        public string fZ1 { get; set; }

        /// <summary>
        /// The origin fields stay at their default of zero unless the map holds at least three
        /// `machineOrigin` entries.
        /// </summary>
        [Category("Machine origin")]
        [DisplayName("X")]
        [Display(Order = 13)]
        [ReadOnly(true)]
        public decimal moX { get; set; }

        [Category("Machine origin")]
        [DisplayName("Y")]
        [Display(Order = 14)]
        [ReadOnly(true)]
        public decimal moY { get; set; }

        [Category("Machine origin")]
        [DisplayName("Z")]
        [Display(Order = 15)]
        [ReadOnly(true)]
        public decimal moZ { get; set; }

        /// <summary>
        /// Reads the first value of each of the first three `operationFactors` rows as X, Y and Z.
        /// Only row 0 is checked for emptiness, so rows 1 and 2 are expected to hold a value
        /// whenever row 0 does. Each value is rounded to eight decimals; for example, 0.123456789
        /// becomes "0.12345679".
        /// </summary>
        protected override void FillLinearData(EditorMapFile wmap)
        {
            if(wmap.operationFactors[0].Length > 0)
            {
                // The cast to `decimal` throws an `OverflowException` for NaN, infinity or any
                // magnitude outside the `decimal` range.
                fX = Math.Round((decimal)wmap.operationFactors[0][0], 8).ToString();
                fY = Math.Round((decimal)wmap.operationFactors[1][0], 8).ToString();
                fZ = Math.Round((decimal)wmap.operationFactors[2][0], 8).ToString();

                // The µm/m twin is parsed back from the rounded raw string rather than taken from
                // the double, so it reflects the eight-decimal value. Both sides use the current
                // culture, so the decimal separator written by `ToString` is the one `Parse`
                // expects.
                fX1 = DalnoVel.Utils.Utils.ConvertFactorToMicronPerMeter(
                    double.Parse(fX,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                        System.Globalization.CultureInfo.CurrentCulture)).ToString("f4");

                fY1 = DalnoVel.Utils.Utils.ConvertFactorToMicronPerMeter(
                    double.Parse(fY,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                        System.Globalization.CultureInfo.CurrentCulture)).ToString("f4");

                fZ1 = DalnoVel.Utils.Utils.ConvertFactorToMicronPerMeter(
                    double.Parse(fZ,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                        System.Globalization.CultureInfo.CurrentCulture)).ToString("f4");
            }
        }
        /// <summary>
        /// Only the raw strings flow back into the map; the µm/m twins are display values. A raw
        /// string that is not a plain signed decimal in the current culture makes `double.Parse`
        /// throw `FormatException`. Exponents and thousands separators are not accepted.
        /// </summary>
        protected override void UpdateLinearData(EditorMapFile wmap)
        {
            if (wmap.operationFactors[0].Length > 0)
            {
                wmap.operationFactors[0][0] = double.Parse(fX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                wmap.operationFactors[1][0] = double.Parse(fY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                wmap.operationFactors[2][0] = double.Parse(fZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Index 0 is XY, 1 is YZ and 2 is ZX. Unlike the linear factors, the arcsecond values are
        /// converted from the unrounded doubles and only then rounded.
        /// </summary>
        protected override void FillSquarenessData(EditorMapFile wmap)
        {
            SquareZX = Math.Round((decimal)wmap.squarness[2], 8).ToString();
            SquareXY = Math.Round((decimal)wmap.squarness[0], 8).ToString();
            SquareYZ = Math.Round((decimal)wmap.squarness[1], 8).ToString();

            var arcSeconds = DalnoVel.Utils.Utils.MicronsPerMeterToArcSeconds(wmap.squarness[0]);
            SquareXY1 = Math.Round((decimal)arcSeconds, 8).ToString();

            arcSeconds = DalnoVel.Utils.Utils.MicronsPerMeterToArcSeconds(wmap.squarness[1]);
            SquareYZ1 = Math.Round((decimal)arcSeconds, 8).ToString();

            arcSeconds = DalnoVel.Utils.Utils.MicronsPerMeterToArcSeconds(wmap.squarness[2]);
            SquareZX1 = Math.Round((decimal)arcSeconds, 8).ToString();
        }

        /// <summary>
        /// The arcsecond twins are never written to the map. They are always recomputed from
        /// `squarness` when the map is filled again.
        /// </summary>
        protected override void UpdateSquarenessData(EditorMapFile wmap)
        {
            wmap.squarness[0] = double.Parse(SquareXY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            wmap.squarness[1] = double.Parse(SquareYZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            wmap.squarness[2] = double.Parse(SquareZX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The S axis flag is edited in the grid and written back with the map.
        /// </summary>
        protected override void UpdateData(EditorMapFile lmap)
        {
            lmap.axisSyncExist = SAxis;
        }

        /// <summary>
        /// `MapType`, `DUSN`, `MachineType` and `SAxis` are set before `base.Init` runs.
        /// `nikonMachineType` is expected to be non-null, and `Trim` strips carriage returns from
        /// both of its ends.
        /// </summary>
        internal protected override void Init(EditorMapFile lmap, string path)
        {
            MapType = "Nikon Map";
            // The dongle is held as a double: its whole part is shown as upper-case hex padded to
            // at least six digits, e.g. 0x1A2B becomes "001A2B".
            DUSN = ((long)lmap.dongle).ToString("X6");
            MachineType = lmap.nikonMachineType;
            MachineType = MachineType.Trim('\r');
            SAxis = lmap.axisSyncExist;

            base.Init(lmap, path);

            if (lmap.machineOrigin != null && lmap.machineOrigin.Count >= 3)
            {
                moX = Math.Round((decimal)lmap.machineOrigin[0], 8);
                moY = Math.Round((decimal)lmap.machineOrigin[1], 8);
                moZ = Math.Round((decimal)lmap.machineOrigin[2], 8);
            }
        }

        /// <summary>
        /// Keeps a squareness value and its arcsecond twin in step after an edit. An 8-character
        /// name such as "SquareXY" is converted µm/m → arcsec and aimed at "SquareXY1". A
        /// 9-character name such as "SquareYZ1" is converted back and has its ninth character
        /// removed, giving "SquareYZ". Any other length leaves `value_` at zero and a name that
        /// matches nothing in the updater.
        /// </summary>
        protected override void OnSquarenessPropertyChanged(object obj)
        {
            if (obj != null && obj is Parameter)
            {
                var p = (Parameter)obj;
                if (p.Name != null && p.Name is string && p.NewValue != p.OldValue)
                {
                    var validMeasure = double.TryParse(p.NewValue.ToString(), System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out _);

                    if (validMeasure)
                    {
                        var name_ = (string)p.Name;
                        decimal value_ = default(decimal);

                        if (name_.Length == 8)
                        {
                            value_ = (decimal)DalnoVel.Utils.Utils.MicronsPerMeterToArcSeconds(Convert.ToDouble(p.NewValue));
                            name_ += "1";
                        }
                        else if (name_.Length == 9)
                        {
                            value_ = (decimal)DalnoVel.Utils.Utils.ArcSecondsToMicronsPerMeter(Convert.ToDouble(p.NewValue));
                            name_ = name_.Remove(8, 1);
                        }

                        UpdateSquarenessAfterPropertyChanged(name_, value_);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the squareness handler, but for the linear factors. A 2-character name such
        /// as "fX" converts a factor to µm/m and targets "fX1". A 3-character name such as "fZ1"
        /// converts back and becomes "fZ".
        /// </summary>
        protected override void OnLinearFactorPropertyChanged(object obj)
        {
            if (obj != null && obj is Parameter)
            {
                var p = (Parameter)obj;
                if (p.Name != null && p.Name is string && p.NewValue != p.OldValue)
                {
                    var validMeasure = double.TryParse(p.NewValue.ToString(), System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out _);

                    if (validMeasure)
                    {
                        var name_ = (string)p.Name;
                        decimal value_ = default(decimal);

                        if (name_.Length == 2)
                        {
                            value_ = (decimal)DalnoVel.Utils.Utils.ConvertFactorToMicronPerMeter(Convert.ToDouble(p.NewValue));
                            name_ += "1";
                        }
                        else if (name_.Length == 3)
                        {
                            value_ = (decimal)DalnoVel.Utils.Utils.ConvertMicronPerMeterToFactor(Convert.ToDouble(p.NewValue));
                            name_ = name_.Remove(2, 1);
                        }

                        UpdateLinearFactorAfterPropertyChanged(name_, value_);
                    }

                }

            }
        }

        /// <summary>
        /// Sets the property whose `nameof` matches the given name, formatted with four decimals. A
        /// name that matches none of the six leaves every property unchanged.
        /// </summary>
        private void UpdateSquarenessAfterPropertyChanged(string squarenessName_, decimal squarenessValue_)
        {
            if (squarenessName_ == nameof(SquareXY))
                SquareXY = squarenessValue_.ToString("f4");
            else if (squarenessName_ == nameof(SquareYZ))
                SquareYZ = squarenessValue_.ToString("f4");
            if (squarenessName_ == nameof(SquareZX))
                SquareZX = squarenessValue_.ToString("f4");
            else if (squarenessName_ == nameof(SquareXY1))
                SquareXY1 = squarenessValue_.ToString("f4");
            else if (squarenessName_ == nameof(SquareYZ1))
                SquareYZ1 = squarenessValue_.ToString("f4");
            else if (squarenessName_ == nameof(SquareZX1))
                SquareZX1 = squarenessValue_.ToString("f4");
        }

        /// <summary>
        /// Raw factors are written with the decimal's full precision, while µm/m twins are cut to
        /// four decimals. This keeps the value that `UpdateLinearData` later parses as exact as the
        /// conversion allows.
        /// </summary>
        private void UpdateLinearFactorAfterPropertyChanged(string factorName_, decimal factorValue_)
        {

            if (factorName_ == nameof(fX))
                fX = factorValue_.ToString();
            else if (factorName_ == nameof(fY))
                fY = factorValue_.ToString();
            if (factorName_ == nameof(fZ))
                fZ = factorValue_.ToString();
            else if (factorName_ == nameof(fX1))
                fX1 = factorValue_.ToString("f4");
            else if (factorName_ == nameof(fY1))
                fY1 = factorValue_.ToString("f4");
            else if (factorName_ == nameof(fZ1))
                fZ1 = factorValue_.ToString("f4");
        }
    }
}
