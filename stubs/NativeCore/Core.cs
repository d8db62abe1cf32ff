// Stand-in for the native map core (Core::Map), the half of the wrapper that talks to the
// controllers and reads the vendors' map formats. Not the real module:
// - a controller is a folder on this machine, ControllersRoot/<address>, whose stored map is
//   ControllersRoot/<address>/map.txt; ControllersRoot is the DALNOVEL_CONTROLLERS environment
//   variable, else DalnoVelControllers in the temp folder. The address is the one SetParameters
//   gave for the link: the COM port for RS232, the service IP for Zeiss CAA, the DEA address for
//   DEA over TCP/IP, else the TCP/IP address; without one, "default". Nothing goes over a network.
// - every map is kept in one plain text format of the stand-in's own (MapFile.cs).
// - the licence server stand-in always refuses: no licence, demo mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DalnoVelWrapper;

namespace Core
{
	//! Numbered as DalnoVelWrapper.ControllerType, which is cast to it
	public enum E_MapType
	{
		EHexagonBSDEA	= (int)ControllerType.EHexagonBSDEA,
		EZeissCAA		= (int)ControllerType.EZeissCAA,
		Mixed			= (int)ControllerType.Mixed
	}

	//! Numbered as DalnoVelWrapper.ConnectionType, which is cast to it
	public enum EXpertConnectionType
	{
		NOT_INIT				= (int)ConnectionType.NOT_INIT,
		EConnectionTypeTCPIP_DC	= (int)ConnectionType.EConnectionTypeTCPIP_DC,
		Rs232					= (int)ConnectionType.Rs232
	}

	public unsafe struct Map
	{
		//! The wrapper reads the first four bytes of the map as a float
		public float value;

		//! Last error text
		private std.db m_error;

		//! GCHandle of the connection settings
		private IntPtr m_settings;

		private sealed class Settings
		{
			public string tcpipAddress;
			public string tcpipAddressDea;
			public string comPort;
			public string serviceIpAddressForCaa;
			public bool isDea;
			public IntPtr progressCallback;
		}

		private Settings settings
		{
			get { return (Settings)GCHandle.FromIntPtr(m_settings).Target; }
		}

		public static string ControllersRoot
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("DALNOVEL_CONTROLLERS");
				return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "DalnoVelControllers") : root;
			}
		}

		internal static Map* New()
		{
			Map* map = (Map*)NativeMemory.AllocZeroed((nuint)sizeof(Map));
			map->m_settings = GCHandle.ToIntPtr(GCHandle.Alloc(new Settings()));
			return map;
		}

		internal static void Delete(Map* map)
		{
			GCHandle.FromIntPtr(map->m_settings).Free();
			NativeMethods.Delete(map->m_error.data);
			NativeMemory.Free(map);
		}

		public std.db* GetErrorMessage()
		{
			fixed (std.db* error = &m_error)
				return error;
		}

		//! Takes over the buffer
		public void SetErrorMessage(sbyte* text)
		{
			NativeMethods.Delete(m_error.data);
			m_error.data = text;
		}

		private bool Fail(string error)
		{
			SetErrorMessage((sbyte*)Marshal.StringToHGlobalAnsi(error));
			return false;
		}

		public bool IsDemoLicense()
		{
			return true;
		}

		public bool HasLicense(int* options)
		{
			*options = 0;
			return Fail("The licence server refused: no licence is installed.");
		}

		public bool GetLicense(sbyte* key, sbyte* id)
		{
			return Fail("The licence server refused the licence key.");
		}

		public void SetParameters(EXpertConnectionType connectionType, sbyte* tcpipAddress,
			sbyte* tcpipAddressDea, sbyte* comPort, int baudRate, int isDea,
			sbyte* serviceIpAddressForCaa, int activateFromWeb)
		{
			Settings s = settings;
			s.tcpipAddress = new string(tcpipAddress);
			s.tcpipAddressDea = new string(tcpipAddressDea);
			s.comPort = new string(comPort);
			s.serviceIpAddressForCaa = new string(serviceIpAddressForCaa);
			s.isDea = isDea != 0;
		}

		public void ProgressBarRegisterCallback(IntPtr callback)
		{
			settings.progressCallback = callback;
		}

		public bool DownloadFromController(sbyte* fullPath, E_MapType type, EXpertConnectionType connection)
		{
			string controller = ControllerFolder(type, connection);
			if (controller == null)
				return false;
			string stored = Path.Combine(controller, MapFile.FolderMapName);
			if (!File.Exists(stored))
				return Fail("The controller holds no map.");
			return Copy(stored, MapFile.PathOf(new string(fullPath)), "Downloading the map");
		}

		public bool SendMapToController(sbyte* fullPath, E_MapType type, EXpertConnectionType connection)
		{
			string source = MapFile.PathOf(new string(fullPath));
			if (!File.Exists(source))
				return Fail("No map at " + source);
			string controller = ControllerFolder(type, connection);
			return controller != null && Copy(source, Path.Combine(controller, MapFile.FolderMapName), "Sending the map");
		}

		public bool ReadMapfile(sbyte* fullPath, E_MapType type, EditorMapFile map)
		{
			map.mapFilePath = new string(fullPath);
			string error = MapFile.Read(MapFile.PathOf(map.mapFilePath), type, map);
			return error == null || Fail(error);
		}

		public bool SaveFile(sbyte* path, EditorMapFile map, E_MapType type, List<string> changedParametersList)
		{
			return Save(new string(path), map, type, changedParametersList);
		}

		public bool SaveFolder(sbyte* path, EditorMapFile map, E_MapType type)
		{
			return Save(Path.Combine(new string(path), MapFile.FolderMapName), map, type, null);
		}

		private bool Save(string path, EditorMapFile map, E_MapType type, List<string> changedParametersList)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				MapFile.Write(path, map, type, changedParametersList);
				return true;
			}
			catch (Exception exception)
			{
				return Fail("Cannot save the map: " + exception.Message);
			}
		}

		private string ControllerFolder(E_MapType type, EXpertConnectionType connection)
		{
			Settings s = settings;
			string address = connection == EXpertConnectionType.Rs232 ? s.comPort
				: type == E_MapType.EZeissCAA ? s.serviceIpAddressForCaa
				: s.isDea && connection == EXpertConnectionType.EConnectionTypeTCPIP_DC ? s.tcpipAddressDea
				: s.tcpipAddress;
			// Without an address the controller is the one named "default".
			string folder = Path.Combine(ControllersRoot, string.IsNullOrEmpty(address) ? "default" : address);
			if (!Directory.Exists(folder))
			{
				Fail("The controller at '" + address + "' does not answer.");
				return null;
			}
			return folder;
		}

		//! Copies in tenths through a temporary file, reporting each tenth; a false answer cancels
		private bool Copy(string source, string target, string label)
		{
			byte[] bytes = File.ReadAllBytes(source);
			string partial = target + ".part";
			bool cancelled = false;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
			using (FileStream stream = File.Create(partial))
			{
				int step = Math.Max(1, (bytes.Length + 9) / 10);
				for (int done = 0; done < bytes.Length && !cancelled; done += step)
				{
					cancelled = !Report(done * 100 / bytes.Length, label);
					if (!cancelled)
						stream.Write(bytes, done, Math.Min(step, bytes.Length - done));
				}
			}
			if (cancelled || !Report(100, label))
			{
				File.Delete(partial);
				return Fail(label + " was cancelled.");
			}
			File.Move(partial, target, true);
			return true;
		}

		private bool Report(int percentage, string label)
		{
			IntPtr callback = settings.progressCallback;
			return callback == IntPtr.Zero
				|| Marshal.GetDelegateForFunctionPointer<ProgressBarCB>(callback)(percentage, label);
		}
	}
}
