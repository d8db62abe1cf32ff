/*
 * Each node class hides the base _Needs_Context with its own static field set to false, so reading
 * it through these types gives false.
 */
namespace msclr.interop
{
	internal class NoContextNodeA : context_node_base
	{
		public static new bool _Needs_Context = false;
	}

	internal class NoContextNodeB : context_node_base
	{
		public static new bool _Needs_Context = false;
	}

	internal class NoContextNodeC : context_node_base
	{
		public static new bool _Needs_Context = false;
	}
}
