// Stands in for the ObjectListView library's TreeListView: a tree of models shown as indented
// rows of a details ListView.
namespace BrightIdeasSoftware
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the roots in Objects and, under each expanded row, the children ChildrenGetter gives.
    /// Rows are rebuilt from the models by Objects, ModelFilter, ExpandAll, Reveal and Refresh.
    /// </summary>
    public class TreeListView : ListView, ISupportInitialize
    {
        private readonly HashSet<object> _expanded = new HashSet<object>();
        private readonly ImageList _images = new ImageList();
        private IEnumerable _roots = new object[0];
        private List<OLVColumn> _allColumns = new List<OLVColumn>();
        private IModelFilter _modelFilter;
        private bool _building;
        private bool _syncing;
        private bool _selectionPending;
        private IList _reportedSelection = new object[0];

        public TreeListView()
        {
            View = View.Details;
            SmallImageList = _images;
        }

        /// <summary>
        /// Raised for each shown row after it is built.
        /// </summary>
        public event EventHandler<FormatRowEventArgs> FormatRow;

        /// <summary>
        /// Raised once, through the message loop, after the selected models change.
        /// </summary>
        public event EventHandler SelectionChanged;

        public Func<object, bool> CanExpandGetter { get; set; }

        public Func<object, IEnumerable> ChildrenGetter { get; set; }

        public Func<object, object> ParentGetter { get; set; }

        public bool CellEditUseWholeCell { get; set; }

        /// <summary>
        /// Name of the model property that holds the check state.
        /// </summary>
        public string CheckedAspectName { get; set; }

        /// <summary>
        /// When set, checking or unchecking a row does the same to all rows below it.
        /// </summary>
        public bool HierarchicalCheckboxes { get; set; }

        public bool ShowImagesOnSubItems { get; set; }

        public Color UnfocusedSelectedBackColor { get; set; }

        public bool UseFilterIndicator { get; set; }

        public bool UseFiltering { get; set; }

        /// <summary>
        /// Kept only; the list never runs in the ListView's virtual mode.
        /// </summary>
        public new bool VirtualMode { get; set; }

        /// <summary>
        /// The columns RebuildColumns shows; null gives a new empty list.
        /// </summary>
        public List<OLVColumn> AllColumns
        {
            get { return _allColumns; }
            set { _allColumns = value ?? new List<OLVColumn>(); }
        }

        /// <summary>
        /// The root models; null clears the list.
        /// </summary>
        public IEnumerable Objects
        {
            get { return _roots; }
            set
            {
                _roots = value ?? new object[0];
                _expanded.Clear();
                BuildRows();
            }
        }

        /// <summary>
        /// Rows whose model it rejects are not shown, nor the rows below them; null shows all.
        /// </summary>
        public IModelFilter ModelFilter
        {
            get { return _modelFilter; }
            set
            {
                _modelFilter = value;
                BuildRows();
            }
        }

        public IList SelectedObjects
        {
            get { return Items.Cast<ListViewItem>().Where(i => i.Selected).Select(i => i.Tag).ToList(); }
            set
            {
                HashSet<object> wanted = new HashSet<object>(value?.Cast<object>() ?? new object[0]);
                foreach (ListViewItem item in Items)
                {
                    item.Selected = wanted.Contains(item.Tag);
                }
                ScheduleSelectionChanged();
            }
        }

        /// <summary>
        /// Every model in the tree, shown or not, whose check state is true.
        /// </summary>
        public IList CheckedObjects
        {
            get { return Walk(_roots).Where(GetChecked).ToList(); }
        }

        public void SetObjects(IEnumerable objects)
        {
            Objects = objects;
        }

        public void ClearObjects()
        {
            Objects = null;
        }

        /// <summary>
        /// Shows the columns of AllColumns.
        /// </summary>
        public void RebuildColumns()
        {
            Columns.Clear();
            Columns.AddRange(_allColumns.ToArray());
            BuildRows();
        }

        public void ExpandAll()
        {
            _expanded.UnionWith(Walk(_roots).Where(CanExpand));
            BuildRows();
        }

        /// <summary>
        /// Expands every ancestor of the model (through ParentGetter) so its row is shown, and
        /// optionally makes it the selection.
        /// </summary>
        public void Reveal(object model, bool select)
        {
            bool changed = false;
            for (object p = ParentGetter?.Invoke(model); p != null; p = ParentGetter(p))
            {
                changed |= _expanded.Add(p);
            }
            if (changed)
            {
                BuildRows();
            }
            if (select)
            {
                SelectedObjects = new[] { model };
            }
            EnsureShown(model);
        }

        public void CheckObject(object model)
        {
            SetChecked(model, true);
            SyncChecks();
        }

        public void UncheckObject(object model)
        {
            SetChecked(model, false);
            SyncChecks();
        }

        /// <summary>
        /// Rebuilds the rows so they show the models' current state.
        /// </summary>
        public override void Refresh()
        {
            if (!_building)
            {
                BuildRows();
            }
            base.Refresh();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (_building)
            {
                return;
            }
            if (!_syncing)
            {
                SetChecked(e.Item.Tag, e.Item.Checked);
                SyncChecks();
            }
            base.OnItemChecked(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!_building)
            {
                ScheduleSelectionChanged();
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// A click on a row's "+" or "-" mark expands or collapses it.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            ListViewItem item = GetItemAt(e.X, e.Y);
            if (item != null && CanExpand(item.Tag))
            {
                int left = item.GetBounds(ItemBoundsPortion.Label).Left;
                string mark = item.Text.Substring(0, item.Text.Length - item.Text.TrimStart().Length + 2);
                if (e.X >= left && e.X < left + TextRenderer.MeasureText(mark, Font).Width)
                {
                    if (!_expanded.Remove(item.Tag))
                    {
                        _expanded.Add(item.Tag);
                    }
                    object model = item.Tag;
                    BuildRows();
                    EnsureShown(model);
                }
            }
            base.OnMouseClick(e);
        }

        private void ScheduleSelectionChanged()
        {
            if (_selectionPending || !IsHandleCreated)
            {
                return;
            }
            _selectionPending = true;
            BeginInvoke(new Action(() =>
            {
                _selectionPending = false;
                IList selection = SelectedObjects;
                if (!selection.Cast<object>().SequenceEqual(_reportedSelection.Cast<object>()))
                {
                    _reportedSelection = selection;
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }));
        }

        private void EnsureShown(object model)
        {
            ListViewItem item = Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == model);
            if (item != null && IsHandleCreated)
            {
                item.EnsureVisible();
            }
        }

        private bool CanExpand(object model)
        {
            return CanExpandGetter != null && ChildrenGetter != null && CanExpandGetter(model);
        }

        private IEnumerable<object> Walk(IEnumerable models)
        {
            foreach (object model in models)
            {
                yield return model;
                if (CanExpand(model))
                {
                    foreach (object child in Walk(ChildrenGetter(model)))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the items by rows for the shown models, keeping the selected models selected.
        /// </summary>
        private void BuildRows()
        {
            HashSet<object> selected = new HashSet<object>(SelectedObjects.Cast<object>());
            List<ListViewItem> rows = new List<ListViewItem>();
            _building = true;
            BeginUpdate();
            Items.Clear();
            _images.Images.Clear();
            AddRows(rows, _roots, 0, new Dictionary<Image, string>());
            Items.AddRange(rows.ToArray());
            foreach (ListViewItem item in rows)
            {
                item.Selected = selected.Contains(item.Tag);
                FormatRow?.Invoke(this, new FormatRowEventArgs { Model = item.Tag, Item = item });
            }
            EndUpdate();
            _building = false;
            ScheduleSelectionChanged();
        }

        private void AddRows(List<ListViewItem> rows, IEnumerable models, int depth, Dictionary<Image, string> imageKeys)
        {
            foreach (object model in models)
            {
                if (_modelFilter != null && !_modelFilter.Filter(model))
                {
                    continue;
                }
                bool canExpand = CanExpand(model);
                bool expanded = canExpand && _expanded.Contains(model);
                ListViewItem item = new ListViewItem { Tag = model, Checked = GetChecked(model) };
                for (int i = 0; i < Columns.Count; i++)
                {
                    string text = GetText(Columns[i] as OLVColumn, model);
                    if (i == 0)
                    {
                        item.Text = new string(' ', 4 * depth) + (canExpand ? (expanded ? "- " : "+ ") : "") + text;
                    }
                    else
                    {
                        item.SubItems.Add(text);
                    }
                }
                Image image = (Columns.Count > 0 ? (Columns[0] as OLVColumn)?.ImageGetter?.Invoke(model) : null) as Image;
                if (image != null)
                {
                    string key;
                    if (!imageKeys.TryGetValue(image, out key))
                    {
                        imageKeys[image] = key = imageKeys.Count.ToString();
                        _images.Images.Add(key, image);
                    }
                    item.ImageKey = key;
                }
                rows.Add(item);
                if (expanded)
                {
                    AddRows(rows, ChildrenGetter(model), depth + 1, imageKeys);
                }
            }
        }

        private static string GetText(OLVColumn column, object model)
        {
            if (column?.AspectGetter != null)
            {
                return Convert.ToString(column.AspectGetter(model));
            }
            return Convert.ToString(FindProperty(model.GetType(), column?.AspectName)?.GetValue(model));
        }

        private bool GetChecked(object model)
        {
            return Equals(FindProperty(model.GetType(), CheckedAspectName)?.GetValue(model), true);
        }

        private void SetChecked(object model, bool value)
        {
            FindProperty(model.GetType(), CheckedAspectName)?.SetValue(model, value);
            if (HierarchicalCheckboxes && CanExpand(model))
            {
                foreach (object child in ChildrenGetter(model))
                {
                    SetChecked(child, value);
                }
            }
        }

        /// <summary>
        /// Sets each shown item's check box from its model; ListView raises ItemChecked for each
        /// change.
        /// </summary>
        private void SyncChecks()
        {
            bool syncing = _syncing;
            _syncing = true;
            foreach (ListViewItem item in Items)
            {
                bool value = GetChecked(item.Tag);
                if (item.Checked != value)
                {
                    item.Checked = value;
                }
            }
            _syncing = syncing;
        }

        /// <summary>
        /// The property of that name declared nearest to the type, so a property hidden by a
        /// derived class with "new" is not ambiguous.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (; name != null && type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }
    }
}
