using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalnoVel.ViewModels
{
    /// <summary>
    /// One undo history a tab of the editor (X, Y, Z, arm, dual): each step is a copy of the
    /// tab's rows, and the first step is the map as loaded.
    /// </summary>
    public class XmUndoRedoManager
    {
        private const int TabCount = 5;
        private readonly List<IList>[] _steps = Enumerable.Range(0, TabCount).Select(i => new List<IList>()).ToArray();
        private readonly int[] _current = new int[TabCount];

        /// <summary>
        /// Records the tab's rows as the newest step; steps that were undone are dropped.
        /// </summary>
        public void AddStep(XmViewModelEditor editor, int tabIndex)
        {
            var steps = _steps[tabIndex];
            if (steps.Count > 0)
                steps.RemoveRange(_current[tabIndex] + 1, steps.Count - _current[tabIndex] - 1);
            steps.Add(Copy(Rows(editor, tabIndex)));
            _current[tabIndex] = steps.Count - 1;
        }

        /// <summary>
        /// Goes back one step; zeroState tells whether every tab is back to the map as loaded, since
        /// the editor then counts the grids as unchanged.
        /// </summary>
        public void Undo(XmViewModelEditor editor, int tabIndex, ref bool zeroState)
        {
            if (CanUndo(tabIndex))
                Restore(editor, tabIndex, --_current[tabIndex]);
            zeroState = _current.All(step => step == 0);
        }

        public void Redo(XmViewModelEditor editor, int tabIndex)
        {
            if (CanRedo(tabIndex))
                Restore(editor, tabIndex, ++_current[tabIndex]);
        }

        public bool CanUndo(int tabIndex)
        {
            return _current[tabIndex] > 0;
        }

        public bool CanRedo(int tabIndex)
        {
            return _current[tabIndex] < _steps[tabIndex].Count - 1;
        }

        /// <summary>
        /// Adds the name of every column whose current step differs from the map as loaded, e.g.
        /// "LYZ" for the third column of the Y tab.
        /// </summary>
        public void GetChangedParameters(ref List<string> changedParameters)
        {
            for (int tab = 0; tab < TabCount; tab++)
            {
                if (_steps[tab].Count == 0)
                    continue;
                var loaded = _steps[tab][0].Cast<object>().Select(Cells).ToList();
                var current = _steps[tab][_current[tab]].Cast<object>().Select(Cells).ToList();
                var names = ColumnNames(tab);
                for (int column = 0; column < names.Length; column++)
                {
                    if (loaded.Count != current.Count || loaded.Zip(current, (a, b) => a[column] != b[column]).Any(changed => changed))
                        changedParameters.Add(names[column]);
                }
            }
        }

        private static string[] ColumnNames(int tabIndex)
        {
            if (tabIndex == 3)
                return new[] { "RN", "RP", "Y" };
            // The dual tab holds the second arm's X operations.
            var axis = tabIndex < 3 ? "XYZ"[tabIndex] : 'X';
            var prefix = tabIndex == 4 ? "Dual " : string.Empty;
            return new[] { "L{0}X", "L{0}Y", "L{0}Z", "R{0}X", "R{0}Y", "R{0}Z", "L{0}X2" }
                .Select(name => prefix + string.Format(name, axis))
                .ToArray();
        }

        private static string[] Cells(object row)
        {
            if (row is ArmParameters arm)
                return new[] { arm.RN, arm.RP, arm.Y };
            var data = (MapAxisData)row;
            return new[] { data.LNX, data.LNY, data.LNZ, data.RNX, data.RNY, data.RNZ, (row as MapAxisXData)?.LXX2 };
        }

        private static IList Rows(XmViewModelEditor editor, int tabIndex)
        {
            switch (tabIndex)
            {
                case 0: return editor.XData;
                case 1: return editor.YData;
                case 2: return editor.ZData;
                case 3: return editor.AData;
                default: return editor.DData;
            }
        }

        private static IList Copy(IList rows)
        {
            switch (rows)
            {
                case ObservableCollection<MapAxisXData> x: return XmViewModelEditor.copyAxisXDataCollection(x);
                case ObservableCollection<ArmParameters> arm: return XmViewModelEditor.copyArmParametersCollection(arm);
                default: return XmViewModelEditor.copyAxisYZDDataCollection((ObservableCollection<MapAxisData>)rows);
            }
        }

        /// <summary>
        /// A copy of the step goes back into the tab, so later edits leave the step as it was.
        /// </summary>
        private void Restore(XmViewModelEditor editor, int tabIndex, int step)
        {
            var rows = Copy(_steps[tabIndex][step]);
            switch (tabIndex)
            {
                case 0: editor.XData = (ObservableCollection<MapAxisXData>)rows; break;
                case 1: editor.YData = (ObservableCollection<MapAxisData>)rows; break;
                case 2: editor.ZData = (ObservableCollection<MapAxisData>)rows; break;
                case 3: editor.AData = (ObservableCollection<ArmParameters>)rows; break;
                default: editor.DData = (ObservableCollection<MapAxisData>)rows; break;
            }
        }
    }
}
