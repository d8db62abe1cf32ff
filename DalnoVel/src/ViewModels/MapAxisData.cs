namespace DalnoVel.ViewModels
{
    /// <summary>
    /// A row of the Y, Z and dual tabs: the position and the six deviations, as text.
    /// </summary>
    public class MapAxisData
    {
        public double Axis { get; set; }
        public string LNX { get; set; }
        public string LNY { get; set; }
        public string LNZ { get; set; }
        public string RNX { get; set; }
        public string RNY { get; set; }
        public string RNZ { get; set; }
    }

    /// <summary>
    /// A row of the X tab, with the second LXX column when the map has one.
    /// </summary>
    public class MapAxisXData : MapAxisData
    {
        public string LXX2 { get; set; }
    }

    /// <summary>
    /// A row of the arm tab.
    /// </summary>
    public class ArmParameters
    {
        public double Axis { get; set; }
        public string RN { get; set; }
        public string RP { get; set; }
        public string Y { get; set; }
    }

    /// <summary>
    /// The X, Y and Z ranges of a new map.
    /// </summary>
    public class MapInitData
    {
        public double StartX { get; set; }
        public double StepX { get; set; }
        public double EndX { get; set; }
        public double YStart { get; set; }
        public double YStep { get; set; }
        public double YEnd { get; set; }
        public double ZStart { get; set; }
        public double ZStep { get; set; }
        public double ZEnd { get; set; }
    }
}
