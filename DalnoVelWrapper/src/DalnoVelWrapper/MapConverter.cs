/*
 * Declares an internal class that has no fields or methods.
 */
namespace DalnoVelWrapper
{
	internal class MapConverter
	{
	}
}
