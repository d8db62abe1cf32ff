/// <summary>
/// Empty class whose only member is a parameterless constructor.
/// </summary>
public class Vector
{
	public Vector() { }
}
