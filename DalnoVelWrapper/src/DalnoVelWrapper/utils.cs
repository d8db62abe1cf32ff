/*
 * Links managed callers to a native map object. Utils turns strings into unmanaged ANSI buffers.
 * MapBase holds the native pointer and routes disposal, and Map forwards controller operations
 * through that pointer. DownloadFromController and SendMapToController convert the path first and
 * free the buffer as soon as the native call returns. SetParameters keeps its addresses in static
 * fields across calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace DalnoVelWrapper
{
	public class Utils
	{
		/// <summary>
		/// Converts a managed string into an unmanaged ANSI string (to use it in a NATIVE method)
		/// </summary>
		/// <param name="string">A System.String string</param>
		/// <returns>char* string (UNMANAGED)</returns>
		public static unsafe sbyte* string_to_char_array(string @string)
		{
			// StringToHGlobalAnsi allocates unmanaged memory that the caller owns and must release
			// with Marshal.FreeHGlobal, as the Map methods do after their native calls.
			IntPtr pSystemCharArray = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(@string);
			return (sbyte*)pSystemCharArray.ToPointer();
		}

		/// <summary>
		/// Does the same conversion as string_to_char_array, and the caller owns the returned
		/// buffer in the same way.
		/// </summary>
		public static unsafe sbyte* string_to_char_array_str(string @string)
		{
			IntPtr pSystemCharArray = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(@string);
			return (sbyte*)pSystemCharArray.ToPointer();
		}

		public static void DeleteFolder(string path)
		{
			try
			{
				System.IO.Directory.Delete(path, true);
			}
			catch (System.IO.IOException)
			{
				// On an IOException the thread gives up its time slice and the delete is tried
				// once more; a second failure is not caught and reaches the caller.
				System.Threading.Thread.Sleep(0);
				System.IO.Directory.Delete(path, true);	
			}
		}
	}
	/*--------------------------------------------------------------------------------------*/

	public unsafe partial class MapBase : IDisposable
	{
		/*! \property m_Instance
		* \brief Pointer of the instance of class that 
		* consist realization of common interface */
		protected Core.Map* m_Instance;

		/*! \fn MapBase()
		* \brief Constructor.
		*/
		public MapBase(Core.Map* instance)
		{
			// The pointer is stored as given, and every Map call dereferences it, so it must point
			// to a live Core.Map.
			this.m_Instance = instance;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Exactly one branch runs: a true argument calls ReleaseManaged and a false argument
			// calls ReleaseUnmanaged.
			if (disposing)
				ReleaseManaged();
			else
				ReleaseUnmanaged();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public unsafe partial class Map : MapBase
	{
		/// <summary>
		/// These static pointers hold the last address set for each controller kind and are shared
		/// by every instance.
		/// </summary>
		private static sbyte* TcpipAddress;
		private static sbyte* TcpipAddressDea;
		private static sbyte* ServiceIPAddressForCAA;

		public bool IsDemoLicense()
		{
			Console.WriteLine("The wrapper calls IsDemoLicense method");
			return m_Instance->IsDemoLicense();
		}
		
		public bool DownloadFromController(
			 ControllerType type, ConnectionType connection)
		{
			Console.WriteLine("The wrapper calls DownloadFromController method");
			// The unmanaged copy of the path is freed once the native call returns.
			sbyte* path = Utils.string_to_char_array(FullPath);
			// The enum casts pass underlying numeric values, so ControllerType and ConnectionType
			// members must match Core.E_MapType and Core.EXpertConnectionType by value.
			bool result = m_Instance->DownloadFromController(
				path, 
				(Core.E_MapType) type, (Core.EXpertConnectionType) connection);
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)path);
			return result;
		}

		public bool SendMapToController(
			ControllerType type, ConnectionType connection)
		{
			Console.WriteLine("The wrapper calls SendMapToController method");
			
			// A null or empty FullPath returns false without calling native code.
			if(this.FullPath != null && this.FullPath.Length >0)
			{
				sbyte* path = Utils.string_to_char_array(FullPath);
				bool result = m_Instance->SendMapToController(
					path, 
					(Core.E_MapType) type, (Core.EXpertConnectionType) connection);
				System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)path);
				return result;
			}
			else
			{
				return false;
			}
		}

		public bool SaveMap(EditorMapFile cmap, 
			ControllerType type, ref List<string> changedParametersList_)
		{
			Console.WriteLine("The wrapper calls SaveMap method");
			if(FullPath != null && FullPath.Length >0)
			{
				// A path whose last part has no extension is treated as a folder, except for EZeissY,
				// which always goes through SaveFile.
				if (!System.IO.Path.HasExtension(FullPath) && type != ControllerType.EZeissY)
					return this.SaveFolder(FullPath, cmap, type);
				else
				{
					return this.SaveFile(FullPath, cmap, type, ref changedParametersList_);
				}
			}
			else
			{
				return false;
			}
		}

		public void SetParameters(ConnectionType connectionType, 
			string tcpipAddress, string comPort, int baudRate,
			ControllerType type, int activateFromWeb_)
		{
			Console.WriteLine("The wrapper calls ConnectToController method");
			// Each call replaces only one static pointer. For example, an EZeissCAA call sets
			// ServiceIPAddressForCAA, and the native call still gets the earlier TcpipAddress and
			// TcpipAddressDea, which are null if never set.
			if (type == ControllerType.EZeissCAA)
				ServiceIPAddressForCAA = Utils.string_to_char_array(tcpipAddress);
			else if (type == ControllerType.EHexagonBSDEA && connectionType == ConnectionType.EConnectionTypeTCPIP_DC)
				TcpipAddressDea = Utils.string_to_char_array(tcpipAddress);
			else
				TcpipAddress = Utils.string_to_char_array(tcpipAddress);

			//! Set the parameters ones not every time it touched
			m_Instance->SetParameters(
				(Core.EXpertConnectionType)connectionType, TcpipAddress, 
				TcpipAddressDea, Utils.string_to_char_array(comPort), 
				baudRate, type ==  ControllerType.EHexagonBSDEA ? 1 : 0, 
				ServiceIPAddressForCAA, activateFromWeb_);
		}

		public float Property
		{
			get
			{
				// Reads the first four bytes at the native instance address as a float; the setter
				// writes to the same place.
				return *(float*)m_Instance;
			}

			private set
			{
				*(float*)m_Instance = value;
			}			
		}
	}
}
