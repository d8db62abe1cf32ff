/*
 * Shows a Mitutoyo-type map in a property grid. `Init` sets the map type, machine number and
 * machine type, copies the temperature-factor matrix and the kinematics parameters into read-only
 * properties, and then calls `base.Init`. Linear factors are shown and written back only as raw
 * strings, with no converted twins. Machine sizes are derived from each axis's start and its last
 * data position.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using DalnoVel.Utils;
using DalnoVel.Utils.Models;
using DalnoVel.Resources;
using DalnoVelWrapper;

namespace DalnoVel.Editor
{
	/// <summary>
	/// Places the "Factors" category at position 6 in the Xceed property grid's category order.
	/// </summary>
	[Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrder("Factors", 6)]
	class MitutoyoMapConfiguration : BaseMapConfiguration
	{
		[Category("File Header")]
        [DisplayName("Machine Type")]
        [ReadOnly(true)]
        public string MachineType { get; set; }

        /// <summary>
        /// `Fij` holds `mitutoyoExtraParameters[i-1, j-1]`, and the display name shows the indices
        /// 1-based; for example, "2.3" is `[1, 2]`.
        /// </summary>
        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("1.1")]
		public double F11 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("1.2")]
		public double F12 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("1.3")]
		public double F13 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("1.4")]
		public double F14 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("2.1")]
		public double F21 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("2.2")]
		public double F22 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("2.3")]
		public double F23 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("2.4")]
		public double F24 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("3.1")]
		public double F31 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("3.2")]
		public double F32 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("3.3")]
		public double F33 { get; set; }

        [Category("Temperature factors")]
		[ReadOnly(true)]
		[DisplayName("3.4")]
		public double F34 { get; set; }

		/// <summary>
		/// A to D stay at zero unless the map holds exactly four kinematics parameters.
		/// </summary>
		[Category("Kinematics parameters")]
		[ReadOnly(true)]
		[DisplayName("A")]
		public double parameterA { get; set; }

		[Category("Kinematics parameters")]
		[ReadOnly(true)]
		[DisplayName("B")]
		public double parameterB { get; set; }

		[Category("Kinematics parameters")]
		[ReadOnly(true)]
		[DisplayName("C")]
		public double parameterC { get; set; }

		[Category("Kinematics parameters")]
		[ReadOnly(true)]
		[DisplayName("D")]
		public double parameterD { get; set; }

		/// <summary>
		/// `deaMapHeader[0]` supplies the machine type, so the header is expected to have at least
		/// one entry. The factors and kinematics parameters are filled before `base.Init` runs.
		/// </summary>
		internal protected override void Init(EditorMapFile mmap, string path)
		{
            MapType = "Mitutoyo Map";

			MachineNumber = mmap.machineNum;
			MachineType = mmap.deaMapHeader[0];

			FillFactors(mmap);
			FillKinematicsParameters(mmap);

			base.Init(mmap, path);
        }

		/// <summary>
		/// Only the first value of each of the first three rows is used. The emptiness check covers
		/// row 0 alone, so rows 1 and 2 are expected to be filled whenever row 0 is.
		/// </summary>
		protected override void FillLinearData(EditorMapFile wmap)
		{
			if (wmap.operationFactors[0].Length > 0)
			{
				fX = Math.Round((decimal)wmap.operationFactors[0][0], 8).ToString();
				fY = Math.Round((decimal)wmap.operationFactors[1][0], 8).ToString();
				fZ = Math.Round((decimal)wmap.operationFactors[2][0], 8).ToString();
			}
		}
        protected override void UpdateLinearData(EditorMapFile wmap)
		{
			if(wmap.operationFactors[0].Length > 0)
			{
				wmap.operationFactors[0][0] = double.Parse(fX, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
				wmap.operationFactors[1][0] = double.Parse(fY, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
				wmap.operationFactors[2][0] = double.Parse(fZ, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Each size is |last data position| + |axisStart|, rounded to three decimals. For example,
		/// a start of -10 and a last position of 490 give 500. Every axis needs at least one data
		/// item, or the `Count - 1` index falls below zero.
		/// </summary>
		protected override void FillMachineSizes(EditorMapFile wmap)
		{
			XSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[(int)axisType.X].dataItem[wmap.axisOperation[(int)axisType.X].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[(int)axisType.X].axisStart), 3);
			YSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[(int)axisType.Y].dataItem[wmap.axisOperation[(int)axisType.Y].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[(int)axisType.Y].axisStart), 3);
			ZSize = Math.Round(Math.Abs((decimal)wmap.axisOperation[(int)axisType.Z].dataItem[wmap.axisOperation[(int)axisType.Z].dataItem.Count - 1].position) + Math.Abs((decimal)wmap.axisOperation[(int)axisType.Z].axisStart), 3);
		}

		/// <summary>
		/// Expects `mitutoyoExtraParameters` to be at least 3 × 4. Rows map to the first digit of
		/// the display name and columns to the second.
		/// </summary>
		protected void FillFactors(EditorMapFile mmap)
		{
			F11 = mmap.mitutoyoExtraParameters[0, 0];
			F12 = mmap.mitutoyoExtraParameters[0, 1];
			F13 = mmap.mitutoyoExtraParameters[0, 2];
			F14 = mmap.mitutoyoExtraParameters[0, 3];

			F21 = mmap.mitutoyoExtraParameters[1, 0];
			F22 = mmap.mitutoyoExtraParameters[1, 1];
			F23 = mmap.mitutoyoExtraParameters[1, 2];
			F24 = mmap.mitutoyoExtraParameters[1, 3];

			F31 = mmap.mitutoyoExtraParameters[2, 0];
			F32 = mmap.mitutoyoExtraParameters[2, 1];
			F33 = mmap.mitutoyoExtraParameters[2, 2];
			F34 = mmap.mitutoyoExtraParameters[2, 3];
		}

		/// <summary>
		/// The parameters are only taken when exactly four are present; null or any other length
		/// leaves A to D unchanged.
		/// </summary>
		protected void FillKinematicsParameters(EditorMapFile mmap)
		{
			if(mmap.mitutoyoKinematicsParameters != null && mmap.mitutoyoKinematicsParameters.Length == 4)
			{
				parameterA = mmap.mitutoyoKinematicsParameters[0];
				parameterB = mmap.mitutoyoKinematicsParameters[1];
				parameterC = mmap.mitutoyoKinematicsParameters[2];
				parameterD = mmap.mitutoyoKinematicsParameters[3];
			}
		}
	}
}
