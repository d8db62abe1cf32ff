/*
 * Holds the values of a map file that are shown and edited in a property grid, grouped by the
 * category and display attributes. Init fills them from an EditorMapFile: machine sizes as
 * decimals, and squareness and linear factors as strings rounded to eight places. Update parses
 * those strings back into the same file arrays. The sizes and general fields are read-only in the
 * grid. Squareness and linearity stay as editable text, so their format must survive the round
 * trip. The constructor registers two overridable hooks with the mediator for the squareness and
 * linear-factor messages.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using DalnoVelWrapper;
using DalnoVel.Utils;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DalnoVel.Editor
{
    /// <summary>
    /// Squareness and Linearity are both given order 4, so the order between those two categories
    /// is left to the grid.
    /// </summary>
    [CategoryOrder("General", 1)]
    [CategoryOrder("File Header", 2)]
    [CategoryOrder("Machine Sizes", 3)]
    [CategoryOrder("Squareness", 4)]
    [CategoryOrder("Linearity", 4)]
    public class BaseMapConfiguration : INotifyPropertyChanged
    {
        #region Public members

        [Category("General")]
        [ReadOnly(true)]
        [DisplayName("Map Path")]
        [Display(Order = 1)]
        public string MapPath { get; set; }

        [Category("General")]
        [ReadOnly(true)]
        [DisplayName("Map Type")]
        [Display(Order = 2)]
        public string MapType { get; set; }

        [Category("File Header")]
        [ReadOnly(true)]
        [DisplayName("Machine Number")]
        public string MachineNumber { get; set; }


        [Category("Machine Sizes")]
        [ReadOnly(true)]
        [DisplayName("X Size")]
        public decimal XSize { get; protected set; }

        [Category("Machine Sizes")]
        [ReadOnly(true)]
        [DisplayName("Y Size")]
        public decimal YSize { get; protected set; }

        [Category("Machine Sizes")]
        [ReadOnly(true)]
        [DisplayName("Z Size")]
        public decimal ZSize { get; protected set; }

        /// <summary>
        /// Editable text that UpdateLinearData parses with the current culture. Only a sign and a
        /// decimal point are accepted, so forms like "1e-5" or thousands separators throw a
        /// FormatException.
        /// </summary>
        [Category("Linearity")]
        [DisplayName("fX")]
        [Display(Order = 1)]
        public string fX { get; set; }

        [Category("Linearity")]
        [DisplayName("fY")]
        [Display(Order = 2)]
        public string fY { get; set; }

        [Category("Linearity")]
        [DisplayName("fZ")]
        [Display(Order = 3)]
        public string fZ { get; set; }

        [Category("Squareness")]
        [DisplayName("XY (µm/m)")]
        [Display(Order = 1)]
        public string SquareXY { get; set; }

        [Category("Squareness")]
        [DisplayName("YZ (µm/m)")]
        [Display(Order = 2)]
        public string SquareYZ { get; set; }

        [Category("Squareness")]
        [DisplayName("ZX (µm/m)")]
        [Display(Order = 3)]
        public string SquareZX { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// No setter shown here raises this; it fires only through OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        public BaseMapConfiguration()
        {
            // The fields keep references to the exact delegate instances given to
            // Mediator.Instance, so the same objects are at hand later.
            _linearFactorPropertyChanged = new Action<object>(OnLinearFactorPropertyChanged);
            Mediator.Instance.Register(this._linearFactorPropertyChanged, ViewModelMessages.LinearFactorPropertyChanged);
            _squarenessPropertyChanged = new Action<object>(OnSquarenessPropertyChanged);
            Mediator.Instance.Register(this._squarenessPropertyChanged, ViewModelMessages.SquarenessPropertyChanged);
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The path is assumed non-null, because its Length is read without a check.
        /// </summary>
        protected internal virtual void Init(EditorMapFile wmap, string path)
        {
            FillMachineSizes(wmap);
            FillSquarenessData(wmap);
            FillLinearData(wmap);

            MapPath = path;
            // Paths longer than 35 characters get a line break after the last backslash at or
            // before index 35. For example, if the last backslash within the first 36 characters
            // is at index 20, "\n" goes in at 21 and the first line ends with that backslash. If
            // there is no backslash at indexes 1 to 35, the loop ends at 0 and the break goes in
            // front of the whole path.
            if (MapPath.Length > 35)
            {
                var slashPosition = 35;
                for (; slashPosition > 0; slashPosition--)
                {
                    if (MapPath[slashPosition] == '\\')
                    {
                        ++slashPosition;
                        break;
                    }
                }
                MapPath = path.Insert(slashPosition, "\n");
            }
        }

        protected virtual void FillSquarenessData(EditorMapFile wmap)
        {
            // Casting a double to decimal throws OverflowException for NaN, infinity or values
            // outside the decimal range. Rounding to eight places turns values below 5e-9 in size
            // into zero, and Update then writes that zero back.
            SquareXY = Math.Round((decimal)wmap.squarness[0], 8).ToString();
            SquareYZ = Math.Round((decimal)wmap.squarness[1], 8).ToString();
            SquareZX = Math.Round((decimal)wmap.squarness[2], 8).ToString();
        }


        protected virtual void FillMachineSizes(EditorMapFile wmap)
        {
            // Each size is the absolute last position plus the absolute start of the axis entry at
            // index 0, 7 or 14, rounded to three places. For example, a start of -10 and a last
            // position of 990 give 1000. Each of those entries needs at least one data item.
            XSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[0].dataItem[wmap.axisOperation[0].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[0].axisStart), 3);
            YSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[7].dataItem[wmap.axisOperation[7].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[7].axisStart), 3);
            ZSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[14].dataItem[wmap.axisOperation[14].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[14].axisStart), 3);
        }

        protected virtual void FillLinearData(EditorMapFile wmap)
        {
            // Only row 0 is checked, so rows 7 and 14 must also have at least two entries. If the
            // check fails, fX, fY and fZ stay null, and UpdateLinearData skips them under the same
            // check.
            if (wmap.operationFactors[0].Length > 1)
            {
                fX = Math.Round((decimal)wmap.operationFactors[0][1], 8).ToString();
                fY = Math.Round((decimal)wmap.operationFactors[7][1], 8).ToString();
                fZ = Math.Round((decimal)wmap.operationFactors[14][1], 8).ToString();
            }
        }

        /// <summary>
        /// Squareness is written before linearity. A parse failure part way through leaves the
        /// earlier array slots already changed in the file.
        /// </summary>
        public virtual void Update(EditorMapFile wmap)
        {
            UpdateSquarenessData(wmap);
            UpdateLinearData(wmap);
            UpdateData(wmap);
        }

        protected virtual void UpdateLinearData(EditorMapFile wmap)
        {
            if (wmap.operationFactors[0].Length > 1)
            {
                wmap.operationFactors[0][1] = double.Parse(fX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                wmap.operationFactors[7][1] = double.Parse(fY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
                wmap.operationFactors[14][1] = double.Parse(fZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            }
        }

        protected virtual void UpdateSquarenessData(EditorMapFile wmap)
        {
            wmap.squarness[0] = double.Parse(SquareXY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            wmap.squarness[1] = double.Parse(SquareYZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            wmap.squarness[2] = double.Parse(SquareZX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Runs after the shared fields are written back, so derived classes can add their own data
        /// here.
        /// </summary>
        protected virtual void UpdateData(EditorMapFile wmap)
        {

        }

        /// <summary>
        /// Called by the mediator with the message payload. It does nothing here; derived classes
        /// override it.
        /// </summary>
        protected virtual void OnLinearFactorPropertyChanged(object obj)
        { }

        protected virtual void OnSquarenessPropertyChanged(object obj)
        { }

        #region Private members

        private Action<object> _linearFactorPropertyChanged;
        private Action<object> _squarenessPropertyChanged;

        #endregion
    }
}
