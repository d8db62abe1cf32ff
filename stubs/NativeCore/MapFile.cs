// Stand-in for the native core's map readers and writers. Not a vendor format: every controller
// type is kept in this one plain text format of the stand-in's own.
//   line 1   DalnoVel map
//   then one field of EditorMapFile a line, tab-separated, numbers in the invariant culture:
//   mapFileType  11                               the ControllerType the map was saved as
//   machineNum   M-100                            a text, number or flag
//   squarness    0.5  -1.25  2                    a list
//   operationFactors  7  0.00001  1.00002         row 7 of an array of rows
//   mitutoyoExtraParameters  3  4  v00 v01 ...    rows, columns, then the values row by row
//   axisOperation  0  -100  0 1.5  10 2.5 0.1     operation 0: axisStart, then a point a cell,
//                                                 "position deviation..." split by spaces
//   changedParameters  fX  SquareXY               the parameters an editor changed
// Fields of other types are not kept. A file map keeps the extension of its type; a folder map
// holds one such file, map.txt. Reading fills the sizes the program relies on: 24 operations,
// 18 factor rows of 2, 3 squareness values, 3x4 Mitutoyo parameters, 4 kinematics parameters,
// 3 origin values, a map header, the arm lists, a deviation in every point, and an empty text
// for every text field the file does not hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DalnoVelWrapper;

namespace Core
{
	internal static class MapFile
	{
		internal const string FolderMapName = "map.txt";
		private const string Header = "DalnoVel map";
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		//! The file of a map: the path itself, or the map file of a folder map
		internal static string PathOf(string path)
		{
			return Directory.Exists(path) ? Path.Combine(path, FolderMapName) : path;
		}

		private static IEnumerable<FieldInfo> Fields
		{
			get
			{
				return typeof(EditorMapFile).GetFields(BindingFlags.Public | BindingFlags.Instance)
					.Where(f => !f.IsInitOnly && f.Name != "readingSucceed" && f.Name != "mapFilePath" && f.Name != "mapFileType");
			}
		}

		internal static void Write(string path, EditorMapFile map, E_MapType type, List<string> changedParametersList)
		{
			List<string> lines = new List<string> { Header, "mapFileType\t" + (int)type };
			foreach (FieldInfo field in Fields)
			{
				object value = field.GetValue(map);
				if (value is double[][] rows)
				{
					for (int i = 0; i < rows.Length; i++)
						if (rows[i] != null)
							lines.Add(Line(field.Name, new object[] { i }.Concat(rows[i].Cast<object>())));
				}
				else if (value is double[,] table)
					lines.Add(Line(field.Name, new object[] { table.GetLength(0), table.GetLength(1) }.Concat(table.Cast<object>())));
				else if (value is MeasurementMachineData[] operations)
				{
					for (int i = 0; i < operations.Length; i++)
						if (operations[i] != null)
							lines.Add(Line(field.Name, new object[] { i, operations[i].axisStart }.Concat(
								(operations[i].dataItem ?? new List<MeasurementAxisData>()).Select(point =>
									string.Join(" ", new[] { point.position }.Concat(point.deviation).Select(d => Format(d)))))));
				}
				else if (value is IList list && IsSimple(field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0]))
					lines.Add(Line(field.Name, list.Cast<object>()));
				else if (value != null && IsSimple(field.FieldType))
					lines.Add(Line(field.Name, new[] { value }));
			}
			if (changedParametersList != null && changedParametersList.Count > 0)
				lines.Add(Line("changedParameters", changedParametersList));
			File.WriteAllLines(path, lines);
		}

		//! Fills map from the file; gives the error text, or null when the map was read
		internal static string Read(string path, E_MapType type, EditorMapFile map)
		{
			if (!File.Exists(path))
				return "No map at " + path;
			string[] lines = File.ReadAllLines(path);
			if (lines.Length < 2 || lines[0] != Header || !lines[1].StartsWith("mapFileType\t"))
				return path + " is not a map.";
			try
			{
				foreach (string line in lines.Skip(1).Where(l => l.Length > 0 && !l.StartsWith("changedParameters\t")))
					ReadField(map, line.Split('\t'));
			}
			catch (Exception exception)
			{
				return "The map " + path + " is malformed: " + exception.Message;
			}
			// Mixed and DEA take any type and report the one found.
			if (type != E_MapType.Mixed && type != E_MapType.EHexagonBSDEA && map.mapFileType != (int)type)
				return "The map " + path + " is a " + (ControllerType)map.mapFileType + " map, not a " + (ControllerType)type + " map.";
			Complete(map);
			return null;
		}

		private static void ReadField(EditorMapFile map, string[] cells)
		{
			FieldInfo field = typeof(EditorMapFile).GetField(cells[0]);
			if (field == null || field.IsInitOnly)
				throw new FormatException("unknown field " + cells[0]);
			Type type = field.FieldType;
			if (type == typeof(double[][]))
			{
				double[][] rows = (double[][])field.GetValue(map) ?? new double[0][];
				int row = int.Parse(cells[1], Invariant);
				if (row >= rows.Length)
					Array.Resize(ref rows, row + 1);
				rows[row] = cells.Skip(2).Select(c => double.Parse(c, Invariant)).ToArray();
				field.SetValue(map, rows);
			}
			else if (type == typeof(double[,]))
			{
				double[,] table = new double[int.Parse(cells[1], Invariant), int.Parse(cells[2], Invariant)];
				for (int i = 0; i < table.Length; i++)
					table[i / table.GetLength(1), i % table.GetLength(1)] = double.Parse(cells[3 + i], Invariant);
				field.SetValue(map, table);
			}
			else if (type == typeof(MeasurementMachineData[]))
			{
				int operation = int.Parse(cells[1], Invariant);
				if (map.axisOperation == null || operation >= map.axisOperation.Length)
					Array.Resize(ref map.axisOperation, operation + 1);
				map.axisOperation[operation] = new MeasurementMachineData
				{
					axisStart = double.Parse(cells[2], Invariant),
					dataItem = cells.Skip(3).Select(ReadPoint).ToList()
				};
			}
			else if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), cells.Length - 1);
				for (int i = 1; i < cells.Length; i++)
					array.SetValue(Parse(type.GetElementType(), cells[i]), i - 1);
				field.SetValue(map, array);
			}
			else if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (string cell in cells.Skip(1))
					list.Add(Parse(type.GetGenericArguments()[0], cell));
				field.SetValue(map, list);
			}
			else
				field.SetValue(map, Parse(type, cells[1]));
		}

		private static MeasurementAxisData ReadPoint(string cell)
		{
			double[] numbers = cell.Split(' ').Select(n => double.Parse(n, Invariant)).ToArray();
			MeasurementAxisData point = new MeasurementAxisData { position = numbers[0] };
			point.deviation.AddRange(numbers.Skip(1));
			return point;
		}

		//! Gives every field the program reads at least the size it relies on
		private static void Complete(EditorMapFile map)
		{
			if (map.axisOperation == null || map.axisOperation.Length < 24)
				Array.Resize(ref map.axisOperation, 24);
			for (int i = 0; i < map.axisOperation.Length; i++)
			{
				MeasurementMachineData operation = map.axisOperation[i] = map.axisOperation[i] ?? new MeasurementMachineData();
				operation.dataItem = operation.dataItem ?? new List<MeasurementAxisData>();
				foreach (MeasurementAxisData point in operation.dataItem.Where(p => p.deviation.Count == 0))
					point.deviation.Add(0.0);
			}
			if (map.operationFactors == null || map.operationFactors.Length < 18)
				Array.Resize(ref map.operationFactors, 18);
			for (int i = 0; i < map.operationFactors.Length; i++)
				if (map.operationFactors[i] == null || map.operationFactors[i].Length < 2)
					Array.Resize(ref map.operationFactors[i], 2);
			if (map.squarness == null || map.squarness.Length < 3)
				Array.Resize(ref map.squarness, 3);
			if (map.mitutoyoKinematicsParameters == null || map.mitutoyoKinematicsParameters.Length < 4)
				Array.Resize(ref map.mitutoyoKinematicsParameters, 4);
			map.mitutoyoExtraParameters = map.mitutoyoExtraParameters ?? new double[3, 4];
			map.machineOrigin = map.machineOrigin ?? new List<double>();
			while (map.machineOrigin.Count < 3)
				map.machineOrigin.Add(0.0);
			map.deaMapHeader = map.deaMapHeader ?? new List<string>();
			if (map.deaMapHeader.Count == 0)
				map.deaMapHeader.Add(string.Empty);
			map.bandingRN = map.bandingRN ?? new List<double>();
			map.bandingRP = map.bandingRP ?? new List<double>();
			map.bandingY = map.bandingY ?? new List<double>();
			foreach (FieldInfo field in Fields.Where(f => f.FieldType == typeof(string) && f.GetValue(map) == null))
				field.SetValue(map, string.Empty);
		}

		private static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string);
		}

		private static object Parse(Type type, string text)
		{
			return type.IsEnum ? Enum.ToObject(type, int.Parse(text, Invariant)) : Convert.ChangeType(text, type, Invariant);
		}

		private static string Format(object value)
		{
			if (value is Enum)
				return Convert.ToInt32(value, Invariant).ToString(Invariant);
			if (value is double number)
				return number.ToString("R", Invariant);
			return Convert.ToString(value, Invariant).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}

		private static string Line(string name, IEnumerable<object> values)
		{
			// An empty list is the name alone.
			return values.Any() ? name + "\t" + string.Join("\t", values.Select(Format)) : name;
		}
	}
}
