using System.ComponentModel;

using DalnoVelWrapper;

namespace DalnoVel.Editor
{
	/// <summary>
	/// The DEA map: the base view and the "2nd Arm machine" flag. Changing the flag mirrors the
	/// map's Y positions; the editor does that when the grid reports the change.
	/// </summary>
	public class DeaMapConfiguration : BaseMapConfiguration
	{
		[Category("General")]
		[DisplayName("2nd Arm")]
		[Description("2nd Arm machine")]
		public bool SecondArm { get; set; }

		protected internal override void Init(EditorMapFile dmap, string path)
		{
			MapType = "DEA Map";
			base.Init(dmap, path);
			MachineNumber = dmap.machineNum;
		}

		public DeaMapConfiguration()
		{
			MapType = "DEA Map";
		}
	}
}
