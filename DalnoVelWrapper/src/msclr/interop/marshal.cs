/*
 * Moves strings between managed and native memory. When disposed, marshal_context disposes each
 * entry in its clean-up list that implements IDisposable. Its string methods pass native std.db
 * and std.dn strings to NativeMethods.MarshalAs. SByteBufferHandle frees a native sbyte buffer
 * through NativeMethods.Delete. UnicodeStringMarshaler owns an HGlobal UTF-16 copy of a string
 * until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	internal class context_node_base
	{
		/// <summary>
		/// Defaults to true; each node class declares its own static field set to false.
		/// </summary>
		public static bool _Needs_Context = true;
	}

	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		private void CleanUp()
		{
			// Entries that are not IDisposable are skipped, and the list itself is left as it is.
			foreach (object it in _clean_up_list)
			{
				IDisposable disposable = it as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// When disposing is false, nothing is released.
			if (disposing)
				CleanUp();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public unsafe string MarshalDbToString(std.db* _from)
		{
			return NativeMethods.MarshalAs(_from);
		}

		public unsafe string MarshalDnToString(std.dn* _from)
		{
			return NativeMethods.MarshalAs(_from);
		}

		public class ManagedMarshalHelper
		{
		}

		public class DnStringMarshaler
		{
			public static unsafe string marshal_as(std.dn* _from, LinkedList<object> _clean_up_list)
			{
				return NativeMethods.MarshalAs(_from);
			}
		}

		public class DbStringMarshaler
		{
			public static unsafe string marshal_as(std.db* _from, LinkedList<object> _clean_up_list)
			{
				return NativeMethods.MarshalAs(_from);
			}
		}
	}

	internal unsafe class SByteBufferHandle : context_node_base, IDisposable
	{
		private sbyte* _ptr;

		private void DeleteBuffer()
		{
			NativeMethods.Delete(_ptr);
		}

		private void ReleaseBuffer()
		{
			NativeMethods.Delete(_ptr);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both branches free the same native buffer, so the buffer is released whether
			// disposal is explicit or comes from a finalizer; the pointer is then cleared, so a
			// second Dispose frees nothing.
			if (disposing)
				NativeMethods.Delete(_ptr);
			else
				ReleaseBuffer();
			_ptr = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class UnicodeStringMarshaler : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
		{
			// StringToHGlobalUni allocates a UTF-16 copy, and the pointer written to _to_object
			// stays valid only until FreeString runs.
			IntPtr ip = Marshal.StringToHGlobalUni(_from_object);
			_ip = ip;
			*_to_object = (char*)_ip.ToPointer();
		}

		private void ReleaseString()
		{
			FreeString();
		}

		private void FreeString()
		{
			// A zero handle is skipped; a freed handle is set to zero, so it is freed once.
			if (_ip != IntPtr.Zero)
				Marshal.FreeHGlobal(_ip);
			_ip = IntPtr.Zero;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The string is freed whether or not disposal is explicit.
			FreeString();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
