namespace DalnoVel.Editor
{
	//! The axis operations of a Mitutoyo map: one a axis
	public enum axisType
	{
		X,
		Y,
		Z
	}
}
