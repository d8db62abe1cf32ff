// Stand-in for the native core's string types and helpers (std::string, std::wstring and the
// marshalling calls of the C++/CLI support code). Not the real native module.
using System.Runtime.InteropServices;

namespace std
{
	//! Narrow native string: a null-terminated ANSI buffer
	public unsafe struct db
	{
		public sbyte* data;
	}

	//! Wide native string: a null-terminated UTF-16 buffer
	public unsafe struct dn
	{
		public char* data;
	}
}

internal static unsafe class NativeMethods
{
	internal static string MarshalAs(std.db* from)
	{
		return Marshal.PtrToStringAnsi((System.IntPtr)from->data) ?? string.Empty;
	}

	internal static string MarshalAs(std.dn* from)
	{
		return Marshal.PtrToStringUni((System.IntPtr)from->data) ?? string.Empty;
	}

	//! Frees a buffer made by Utils.string_to_char_array
	internal static void Delete(sbyte* ptr)
	{
		Marshal.FreeHGlobal((System.IntPtr)ptr);
	}
}
