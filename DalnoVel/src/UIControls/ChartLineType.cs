namespace DalnoVel.UIControls
{
    /// <summary>
    /// How a curve is drawn: a polyline or a smooth Bezier curve, the knot variants with markers.
    /// </summary>
    public enum ChartLineType
    {
        PolylineType,
        PolylineKnotsType,
        BezierKnotsType
    }
}
