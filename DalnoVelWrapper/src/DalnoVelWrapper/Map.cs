using System;
using System.Collections.Generic;

namespace DalnoVelWrapper
{
	public unsafe partial class MapBase
	{
		//! Explicit disposal: the map holds no managed resources of its own, so only the native map is freed
		protected void ReleaseManaged()
		{
			ReleaseUnmanaged();
		}

		//! Frees the native map once
		protected void ReleaseUnmanaged()
		{
			if (m_Instance != null)
			{
				Core.Map.Delete(m_Instance);
				m_Instance = null;
			}
		}
	}

	public unsafe partial class Map
	{
		private string m_fullPath = string.Empty;

		/*! \fn Map()
		* \brief Constructor: creates the native map.
		*/
		public Map() : base(Core.Map.New())
		{
		}

		//! Path of the map file, or of the map folder; never null
		public string FullPath
		{
			get { return m_fullPath; }
			set { m_fullPath = value ?? string.Empty; }
		}

		//! Last error text of the native module
		public string ErrorMessage
		{
			get
			{
				using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
					return context.MarshalDbToString(m_Instance->GetErrorMessage());
			}
			set
			{
				m_Instance->SetErrorMessage(Utils.string_to_char_array(value));
			}
		}

		/// <summary>
		/// Reads the map at FullPath. The result is never null: readingSucceed tells whether it
		/// was parsed, and mapFileType holds the type found in it.
		/// </summary>
		public EditorMapFile ReadMapfile(ControllerType type)
		{
			Console.WriteLine("The wrapper calls ReadMapfile method");
			EditorMapFile map = new EditorMapFile();
			map.readingSucceed = m_Instance->ReadMapfile(
				Utils.string_to_char_array(FullPath), (Core.E_MapType) type, map);
			return map;
		}

		public bool SaveFile(string path, EditorMapFile map,
			ControllerType type, ref List<string> changedParametersList_)
		{
			Console.WriteLine("The wrapper calls SaveFile method");
			return m_Instance->SaveFile(Utils.string_to_char_array(path), map,
				(Core.E_MapType) type, changedParametersList_);
		}

		public bool SaveFolder(string path, EditorMapFile map, ControllerType type)
		{
			Console.WriteLine("The wrapper calls SaveFolder method");
			return m_Instance->SaveFolder(Utils.string_to_char_array(path), map, (Core.E_MapType) type);
		}

		public bool HasLicense(ref int options, ref string error)
		{
			Console.WriteLine("The wrapper calls HasLicense method");
			int nativeOptions = options;
			bool hasLicense = m_Instance->HasLicense(&nativeOptions);
			options = nativeOptions;
			error = hasLicense ? string.Empty : ErrorMessage;
			return hasLicense;
		}

		public bool GetLicense(ref string key, ref string id)
		{
			Console.WriteLine("The wrapper calls GetLicense method");
			return m_Instance->GetLicense(
				Utils.string_to_char_array(key), Utils.string_to_char_array(id));
		}

		//! The native module keeps a function pointer, so the caller keeps the delegate alive
		public void ProgressBarRegisterCallback(ProgressBarCB callback)
		{
			Console.WriteLine("The wrapper calls ProgressBarRegisterCallback method");
			m_Instance->ProgressBarRegisterCallback(
				System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(callback));
		}
	}
}
