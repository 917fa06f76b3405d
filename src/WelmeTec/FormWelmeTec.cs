/*
 * Runs the main window, which joins a checkable tree of model items, a grouped property tree and a
 * 3D viewer control hosted in the lower pane. The form plays the view role. The model pushes
 * changes in through the observer methods (login, project, project list, view list, columns, grid
 * rows, properties), and user actions either go straight to the controller or raise the project
 * and view name events. Selection is kept in step both ways: picks in the viewer select and reveal
 * tree rows, and tree selection or checking highlights ids in the viewer. SetController must be
 * called before any handler that reaches the controller. Several handlers share the _UsedIDs and
 * _MultipleeTakeoffTypesSelected state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login;
using Assemble.Desktop.ViewerControl;
using Assemble.Public.Data.Details;

using WelmeTec.Controllers;
using WelmeTec.Models;
using WelmeTec.Views;

using pelriNex;

using NLog;

using Property = Assemble.Public.Data.Projects.Property;

namespace WelmeTec
{
    public partial class FormWelmeTec : Form, ILoginObserver, IWelmeTecObserver, IWelmeTecView
    {
        /// <summary>
        /// Class-wide logger; each catch block in this form shows a message box and then logs the
        /// exception here.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Column key for the unit column. AddTreeListDataCol treats this key as the one exception
        /// that gets a fixed "Unit" header instead of a name looked up in the property dictionary.
        /// </summary>
        private const string _TakeOffUnitAbbreviation = "TakeoffUnitAbbreviation";
        private const string _TakeOffQuantity = "TakeoffQuantity";
        /// <summary>
        /// Key of the first fixed column, which is also the only column that shows the "assigned"
        /// icon next to its text.
        /// </summary>
        private const string _AssembleName = "AssembleName";
        private IWelmeTecController _Controller;
        private HoopsViewControl hoopsViewControl1;
        private bool _MultipleeTakeoffTypesSelected = false;
        /// <summary>
        /// Ids the controller reported for the last unused-object search. While this is set, each
        /// tree selection change also sends these ids to the viewer as its second id set. It is
        /// cleared when the user clicks the tree or picks in the viewer.
        /// </summary>
        private HashSet<AssembleId> _UsedIDs;
        /// <summary>
        /// Tracks the last login notification; it is handed to the login controller when the
        /// connect dialog opens.
        /// </summary>
        private bool _isLoggedIn = false;
        /// <summary>
        /// Counts the PropertiesChanged calls that came with mapped properties, so only the first
        /// ten of them write a debug line.
        /// </summary>
        private static int propDebugCount = 0;

        /// <summary>
        /// Raised with the clicked Views menu text, which ViewsChanged fills with view names.
        /// </summary>
        public event WelmeTecViewViewHandler _ViewNameChanged;

        /// <summary>
        /// Raised with the clicked Projects menu text, which ProjectsChanged fills with project
        /// names.
        /// </summary>
        public event WelmeTecViewProjectHandler _ProjectNameChanged;

        /// <summary>
        /// Builds the designer controls, adds the viewer control in code, and installs the
        /// delegates the two tree list views need to walk their hierarchies.
        /// </summary>
        public FormWelmeTec()
        {
            InitializeComponent();
            // The viewer is created here rather than in the designer. It fills Panel2 of the
            // horizontally split container, so it sits below the data tree in Panel1.
            hoopsViewControl1 = new HoopsViewControl(DesignMode);
            hoopsViewControl1.BackColor = Color.Blue;
            hoopsViewControl1.Dock = DockStyle.Fill;
            hoopsViewControl1.Location = new Point(0, 0);
            hoopsViewControl1.Name = "hoopsViewControl1";
            hoopsViewControl1.Size = new Size(406, 251);
            hoopsViewControl1.TabIndex = 1;
            // Viewer picks drive tree selection through this handler.
            hoopsViewControl1.ViewerSelectionChanged += hoopsViewControl_ViewerSelectionChanged;
            splitContainerViewer.Panel2.Controls.Add(hoopsViewControl1);

            // Only TreeNode rows can expand. TreeData rows are leaves, while their ParentGetter
            // lets Reveal walk back up to their TreeNode ancestors.
            treeListViewData.CanExpandGetter = (object o) => { return o is TreeNode; };

            treeListViewData.ChildrenGetter = (object o) =>
            {
                TreeNode tn = (TreeNode)o;
                return tn.Children;
            };

            // This cast assumes Reveal is only ever asked about TreeData rows. Every Reveal call
            // in this form passes a TreeData.
            treeListViewData.ParentGetter = (object o) =>
            {
                TreeData td = (TreeData)o;
                return td.Parent;
            };

            // The property tree uses the same pattern: PropertyNameGroup rows expand, and every
            // other row is a PropertyNameValue leaf.
            treeListViewProperties.CanExpandGetter = (object o) => { return o is PropertyNameGroup; };
            treeListViewProperties.ChildrenGetter = (object o) =>
            {
                PropertyNameGroup tn = (PropertyNameGroup)o;
                return tn.Children;
            };
        }

        /// <summary>
        /// Jumps to one item by its guid. It clears the property pane and the tree selection,
        /// selects the guid in the viewer (zooming if that menu option is checked), then reveals
        /// and selects the matching tree row. Any failure is shown in a message box and logged, and
        /// the cursor is always restored.
        /// </summary>
        internal void DrillDown(string guid)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                treeListViewProperties.Objects = null;
                treeListViewData.SelectedObjects = null;
                AssembleId aid = new AssembleId(guid);
                HashSet<string> selectionIds = new HashSet<string>();
                selectionIds.Add(guid);
                // The guid string is passed to the viewer as-is, with an empty second id set.
                hoopsViewControl1.SelectIDs(selectionIds, new HashSet<string>(), toolStripMenuItemZoomToSelectedItem.Checked);
                List<TreeData> instances = new List<TreeData>();
                TreeData tdd = _Controller.GetTreeData(aid);
                instances.Add(tdd);
                // Reveal expands the row's ancestors and selects it. The selected-objects
                // assignment that follows then replaces the selection with a list holding this
                // single row.
                Invoke(new Action(() =>
                {
                    treeListViewData.Reveal(tdd, true);
                }));
                treeListViewData.SelectedObjects = instances;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Finds takeoff objects that are not yet used and selects them in the tree. It first asks
        /// the controller which of the given takeoff ids are valid and stores them in _UsedIDs. It
        /// then requests the unused objects, turns their ids into a set, reveals each one and
        /// selects them all. The stored _UsedIDs stays set so that the selection change this
        /// triggers also passes those ids to the viewer. The two hash sets passed in are handed to
        /// the controller together with the other arguments and are not read here.
        /// </summary>
        internal List<AssembleTakeoffObject> GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection, List<string> tkoIdCollection, string tkoProjectId, HashSet<string> unmappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            _UsedIDs = _Controller.GetValidUnusedIDs(tkoIdCollection);
            List<AssembleTakeoffObject> unused = _Controller.GetAllUnusedTakeoffObjects(tkoTypeIdCollection, _UsedIDs, tkoProjectId, unmappedeTakeoffTypes, invalidProperties);
            HashSet<AssembleId> overallhilite = new HashSet<AssembleId>();
            overallhilite.UnionWith(unused.Select(atoo => new AssembleId(atoo.Id)));
            // When nothing is unused and the tree has no selection, the viewer is still updated.
            // It gets an empty primary set and the used ids as the second set, so the used items
            // are shown even though nothing is selected.
            if (overallhilite.Count() == 0)
            {
                if ((treeListViewData.SelectedObjects?.Count ?? 0) == 0)
                {
                    hoopsViewControl1.SelectIDs(new HashSet<string>(overallhilite.Select(id => id.HoopViewerId)), new HashSet<string>(_UsedIDs.Select(id => id.HoopViewerId)), toolStripMenuItemZoomToSelectedItem.Checked);
                }
            }
            List<TreeData> instances = new List<TreeData>();
            // Each unused id is looked up twice: once to build the selection list and once inside
            // the Invoke that reveals it.
            foreach (AssembleId sid in overallhilite)
            {
                TreeData tdd = _Controller.GetTreeData(sid);
                instances.Add(tdd);
                Invoke(new Action(() =>
                     {
                         treeListViewData.Reveal(_Controller.GetTreeData(sid), true);
                     }));
            }
            // Assigning the selection raises SelectionChanged. That handler reads _UsedIDs, which
            // is why _UsedIDs was set at the top of this method.
            treeListViewData.SelectedObjects = instances;
            return unused;
        }

        /// <summary>
        /// Any change in login state clears both trees and the viewer. Logging out also resets the
        /// controller and empties the project and view menus and status labels. Logging in only
        /// records the state and asks the controller to set up its client; projects arrive later
        /// through ProjectsChanged.
        /// </summary>
        public void LoginStatusChanged(ILoginModel loginModel, LoginEventArgs e)
        {
            projectsToolStripMenuItem.Enabled = e.LoggedIn;
            viewsToolStripMenuItem.Enabled = e.LoggedIn;
            treeListViewProperties.ClearObjects();
            treeListViewData.ClearObjects();
            hoopsViewControl1.Clear();
            if (!e.LoggedIn)
            {
                _isLoggedIn = false;
                _Controller.Reset();
                projectsToolStripMenuItem.DropDownItems.Clear();
                toolStripStatusLabelProject.Text = "Project:";
                viewsToolStripMenuItem.DropDownItems.Clear();
                toolStripStatusLabelView.Text = "View:";
            }
            else
            {
                _isLoggedIn = true;
                _Controller.SetClient();
            }
        }

        /// <summary>
        /// A new (or null) project clears the views menu, both trees and the viewer, and disables
        /// Refresh until a view is loaded. The projects menu keeps its items so another project can
        /// be picked.
        /// </summary>
        public void ProjectChanged(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e)
        {
            projectsToolStripMenuItem.Enabled = e.Project != null;
            viewsToolStripMenuItem.Enabled = e.Project != null;
            viewsToolStripMenuItem.DropDownItems.Clear();
            // With a null project the null-conditional leaves the label as plain "Project:".
            toolStripStatusLabelProject.Text = "Project:" + e.Project?.ProjectName;
            treeListViewData.ClearObjects();
            treeListViewProperties.ClearObjects();
            toolStripStatusLabelView.Text = "View:";
            hoopsViewControl1.Clear();
            refreshToolStripMenuItem.Enabled = false;
        }

        public void SetController(IWelmeTecController cont)
        {
            _Controller = cont;
        }

        /// <summary>
        /// Loading a view goes through the controller, which is given the viewer control. Refresh
        /// is enabled only after this point because it repeats the same load.
        /// </summary>
        public void ViewChanged(IWelmeTecModel model, WelmeTecModelViewsEventArgs e)
        {
            toolStripStatusLabelView.Text = "View: " + e.View.Name;
            hoopsViewControl1.Focus();
            treeListViewProperties.ClearObjects();
            _Controller.LoadView(hoopsViewControl1);
            refreshToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Opens the login dialog modally. The login controller is built around that dialog, the
        /// shared login model and the current login state before the dialog is shown, and the
        /// dialog is disposed when it closes.
        /// </summary>
        private void connectToAssembleSiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormLogin vl = new FormLogin())
            {
                LoginController vc = new LoginController(vl, vl, Program._TheLoginModel, _isLoggedIn);
                vl.ShowDialog();
            }
        }

        /// <summary>
        /// Forwards the chosen view name to whoever listens on _ViewNameChanged, showing a wait
        /// cursor meanwhile. Errors are shown in a message box and logged.
        /// </summary>
        private void viewsToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _ViewNameChanged.Invoke(this, new WelmeTecViewViewEventArgs(e.ClickedItem.Text));
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces all data rows. Columns are then auto-sized in two passes: first to fit the
        /// content, then to fit the headers.
        /// </summary>
        public void GridDataChanged(IWelmeTecModel model, WelmeTecModelGridEventArgs e)
        {
            treeListViewData.SetObjects(e.TreeGridData);
            treeListViewData.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            treeListViewData.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        /// <summary>
        /// Rebuilds the data columns from scratch. Mapping saves are disabled because the rows are
        /// cleared. Four fixed columns come first (name, takeoff type, quantity, unit), followed by
        /// one column for each entry of e.Columns whose id is a key in e.Properties. RebuildColumns
        /// makes the new set visible.
        /// </summary>
        public void ColumnsChanged(IWelmeTecModel model, WelmeTecModelColumnEventArgs e)
        {
            treeListViewData.AllColumns = null;
            treeListViewData.ClearObjects();
            toolStripMenuItemSaveeTakeoffMappings.Enabled = false;
            // Except for the unit key, AddTreeListDataCol looks up each fixed key in e.Properties
            // for its header text, so those keys must be present there.
            var assembleNameCol = AddTreeListDataCol(_AssembleName, e.Properties);
            assembleNameCol.ImageGetter = (object row) => { return GetAssignedImage(row); };
            AddTreeListDataCol("TakeoffType", e.Properties);
            AddTreeListDataCol(_TakeOffQuantity, e.Properties);
            AddTreeListDataCol(_TakeOffUnitAbbreviation, e.Properties);
            foreach (var col in e.Columns)
            {
                Property p;
                if (e.Properties.TryGetValue(col.Id, out p))
                {
                    AddTreeListDataCol(col.Id, e.Properties);
                }
            }
            treeListViewData.RebuildColumns();
        }

        /// <summary>
        /// Returns the "assigned" icon for TreeData rows whose Assigned flag is set, and null
        /// otherwise so that no icon is drawn.
        /// </summary>
        private Image GetAssignedImage(object row)
        {
            TreeData td = row as TreeData;
            if (td.Assigned)
            {
                return imageList1.Images["assigned"];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a column whose aspect name is the row-dictionary key. The header is "Unit" for
        /// the unit key and the property's Name for every other key. The new column is appended to
        /// AllColumns but is not shown until RebuildColumns runs.
        /// </summary>
        private BrightIdeasSoftware.OLVColumn AddTreeListDataCol(string colName, Dictionary<string, Property> props)
        {
            var col = new BrightIdeasSoftware.OLVColumn();
            col.AspectName = colName;
            if (colName == _TakeOffUnitAbbreviation)
            {
                col.Text = "Unit";
            }
            else
            {
                col.Text = props[colName].Name;
            }
            // The getter captures this column so it can read its own AspectName, so each column
            // reads its value out of the row dictionary by its own key.
            col.AspectGetter = delegate (object row) {
                return GetRowValue(col, row);
            };
            treeListViewData.AllColumns.Add(col);
            return col;
        }

        /// <summary>
        /// Reads a cell by indexing the TreeData row dictionary with the column's aspect name.
        /// TreeNode rows must not reach this cast.
        /// </summary>
        private object GetRowValue(BrightIdeasSoftware.OLVColumn c, object x)
        {
            TreeData sd = (TreeData)x;
            return sd.Row[c.AspectName];
        }

        /// <summary>
        /// Mirrors a pick in the viewer into the tree. It drops _UsedIDs and clears the tree
        /// selection, and stops there if nothing is picked. Otherwise it reveals each picked id and
        /// then selects all of them at once. Tree updates go through Invoke so they run on the
        /// thread that owns the form.
        /// </summary>
        private void hoopsViewControl_ViewerSelectionChanged(object sender, EventArgs e)
        {
            _UsedIDs = null;
            Invoke(new Action(() =>
            {
                treeListViewData.SelectedObjects = null;
            }));
            if (hoopsViewControl1.PickSet.Count() == 0)
            {
                return;
            }
            List<TreeData> selectedInstances = new List<TreeData>();
            foreach (string sid in hoopsViewControl1.PickSet)
            {
                TreeData tdd = _Controller.GetTreeData(sid);
                selectedInstances.Add(tdd);
                Invoke(new Action(() =>
                {
                    treeListViewData.Reveal(_Controller.GetTreeData(sid), true);
                }));
            }
            Invoke(new Action(() =>
            {
                treeListViewData.SelectedObjects = selectedInstances;
            }));
        }

        /// <summary>
        /// Property group header rows get a gray background, while value rows keep the default
        /// look.
        /// </summary>
        private void treeListViewProperties_FormatRow(object sender, BrightIdeasSoftware.FormatRowEventArgs e)
        {
            if (e.Model is PropertyNameGroup)
            {
                e.Item.BackColor = Color.LightGray;
            }
        }

        /// <summary>
        /// Tree node rows are gray. TreeData rows that were hidden in the viewer are drawn in
        /// italics, which is why the hide and show handlers call Refresh after changing Visible.
        /// </summary>
        private void treeListViewData_FormatRow(object sender, BrightIdeasSoftware.FormatRowEventArgs e)
        {
            if (e.Model is TreeNode)
            {
                e.Item.BackColor = Color.LightGray;
            }
            else
            {
                TreeData td = e.Model as TreeData;
                if (!td.Visible)
                {
                    // A new Font is built from the row's current font with only the italic style.
                    e.Item.Font = new Font(e.Item.Font, FontStyle.Italic);
                }
            }
        }

        /// <summary>
        /// Enables property-pane actions when the menu opens. Show Properties needs exactly one
        /// selected data row that is a TreeData. Save Mappings needs the last loaded properties to
        /// have a single takeoff type and at least one selected row whose exact type is
        /// PropertyNameValue. The exact-type test leaves out PropertyNameGroup header rows even
        /// though they are PropertyNameValue subclasses.
        /// </summary>
        private void contextMenuStripProperties_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            toolStripMenuItemShowProperties.Enabled = treeListViewData.SelectedObjects?.Count == 1 && TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemSaveeTakeoffMappings.Enabled = false;
            if (!_MultipleeTakeoffTypesSelected)
            {
                foreach (object x in treeListViewProperties.SelectedObjects)
                {
                    if (x.GetType() == typeof(PropertyNameValue))
                    {
                        toolStripMenuItemSaveeTakeoffMappings.Enabled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the list has at least one item whose exact runtime type is TreeData. A
        /// null list counts as false.
        /// </summary>
        private bool TreeListObjectsContainTreeData(IList selectedObjects)
        {
            if (selectedObjects == null)
            {
                return false;
            }
            foreach (object x in selectedObjects)
            {
                if (x.GetType() == typeof(TreeData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the controller to show properties for every selected data row. The result comes
        /// back through PropertiesChanged, after which the property columns are auto-sized. The
        /// menu is only enabled for a single TreeData selection, which the cast relies on.
        /// </summary>
        private void toolStripMenuItemShowProperties_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                var selectionIds = new HashSet<AssembleId>();
                foreach (object x in treeListViewData.SelectedObjects)
                {
                    selectionIds.Add(((TreeData)x).AssembleId);
                }
                _Controller.ShowProperties(selectionIds);
                treeListViewProperties.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                treeListViewProperties.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Fills the property pane under four roots. Model and custom-source properties are nested
        /// by parameter group under one root, type properties sit flat under another, BIM-source
        /// properties are nested by parameter group under a third, and everything else sits flat
        /// under a miscellaneous root. When the model also reports mapped property ids, the
        /// matching value rows are collected and selected after the tree is expanded.
        /// </summary>
        public void PropertiesChanged(IWelmeTecModel model, WelmeTecModelPropertyEventArgs e)
        {
            PropertyNameGroup paroot = new PropertyNameGroup(PropertyNameGroup._AssemblePropertyGroup);
            PropertyNameGroup ptroot = new PropertyNameGroup(PropertyNameGroup._TypePropertyGroup);
            PropertyNameGroup proot = new PropertyNameGroup(PropertyNameGroup._ModelPropertyGroup);
            PropertyNameGroup moroot = new PropertyNameGroup(PropertyNameGroup._MiscPropertyGroup);
            Dictionary<string, PropertyNameGroup> prootdict = new Dictionary<string, PropertyNameGroup>();
            Dictionary<string, PropertyNameGroup> parootdict = new Dictionary<string, PropertyNameGroup>();
            // The mapped list exists only when e.MappedProps is non-null, and AddProperty only
            // adds to it under that same condition.
            List<PropertyNameValue> mapped = null;
            if (e.MappedProps != null)
            {
                mapped = new List<PropertyNameValue>();
            }
            foreach (DetailsProperty pr in e.Details.Properties)
            {
                Property p = null;
                e.PropIdToPropDict.TryGetValue(pr.Name, out p);
                // Custom-source properties share the first root with the model's own properties
                // and are grouped by ParameterGroup in the same way.
                if (pr.IsAssemble || pr.Source == DetailsProperty.DetailsPropertySources.Custom)
                {
                    AddPropToGroup(e, paroot, parootdict, mapped, pr);
                }
                else if (pr.IsTypeProperty)
                {
                    AddProperty(e, ptroot, mapped, pr);
                }
                else if (pr.Source == DetailsProperty.DetailsPropertySources.BIM)
                {
                    AddPropToGroup(e, proot, prootdict, mapped, pr);
                }
                else
                {
                    AddProperty(e, moroot, mapped, pr);
                }
            }
            // The used-only filter is applied when its menu item is checked. When the item is
            // unchecked the filter is left as the toggle handler last set it.
            if (toolStripMenuItemShowUserPropertiesOnly.Checked)
            {
                treeListViewProperties.ModelFilter = new PropertyUsedFilter();
            }
            // The roots are shown in this order, which differs from the order in which they were
            // built: the BIM group comes before the type group.
            treeListViewProperties.Objects = new List<PropertyNameGroup>()
            {
                paroot,
                proot,
                ptroot,
                moroot
            };
            treeListViewProperties.ExpandAll();
            if (e.MappedProps != null)
            {
                if (propDebugCount++ < 10)
                {
                    _logger.Debug(string.Format("Selected {0} mapped properties ", mapped.Count));
                }
                // Selecting the mapped rows here is what the Save Mappings enablement in the
                // context menu later looks at.
                treeListViewProperties.SelectedObjects = mapped;
            }
            // Single throws unless exactly one property is named TakeoffType. Its MultipleValues
            // flag decides whether Save Mappings may be enabled.
            _MultipleeTakeoffTypesSelected = e.Details.Properties.Single(pr => pr.Name == "TakeoffType").MultipleValues;
        }

        /// <summary>
        /// Adds a property under a sub-group named after its ParameterGroup. The dictionary makes
        /// sure each parameter group gets only one sub-group per root: the first property with a
        /// new ParameterGroup creates the group and attaches it to the root, and later ones reuse
        /// it.
        /// </summary>
        private static void AddPropToGroup(WelmeTecModelPropertyEventArgs e, PropertyNameGroup propertyGroup, Dictionary<string, PropertyNameGroup> propertyParameterGroupToPropertyGroupDict, List<PropertyNameValue> mappedProps, DetailsProperty pr)
        {
            if(propertyParameterGroupToPropertyGroupDict.ContainsKey(pr.ParameterGroup))
            {
                AddProperty(e, propertyParameterGroupToPropertyGroupDict[pr.ParameterGroup], mappedProps, pr);
            }
            else
            {
                PropertyNameGroup pg = new PropertyNameGroup(pr.ParameterGroup);
                AddProperty(e, pg, mappedProps, pr);
                propertyParameterGroupToPropertyGroupDict[pr.ParameterGroup] = pg;
                propertyGroup.Children.Add(pg);
            }
        }

        /// <summary>
        /// Wraps a property as a name/label/value row, with the value turned into a string or left
        /// null. The row is recorded as mapped when its id appears in the model's mapped id list,
        /// then appended to the given group.
        /// </summary>
        private static void AddProperty(WelmeTecModelPropertyEventArgs e, PropertyNameGroup propertyGroup, List<PropertyNameValue> mappedProps, DetailsProperty pr)
        {
            PropertyNameValue pnv = new PropertyNameValue(pr.Name, pr.Label, pr.Value?.ToString());
            if (e.MappedProps != null && e.MappedProps.Exists(mp => pnv.PropertyId == mp))
            {
                mappedProps.Add(pnv);
            }
            propertyGroup.Children.Add(pnv);
        }

        /// <summary>
        /// Flips the check mark and swaps the filter to match. Unchecking removes the filter so
        /// that every property row shows.
        /// </summary>
        private void toolStripMenuItemShowUserPropertiesOnly_Click(object sender, EventArgs e)
        {
            toolStripMenuItemShowUserPropertiesOnly.Checked = !toolStripMenuItemShowUserPropertiesOnly.Checked;

            treeListViewProperties.ModelFilter = toolStripMenuItemShowUserPropertiesOnly.Checked ? new PropertyUsedFilter() : null;
        }

        /// <summary>
        /// Only flips the check mark. Every SelectIDs call reads it to decide whether the viewer
        /// zooms to the items it selects.
        /// </summary>
        private void toolStripMenuItemZoomToSelectedItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItemZoomToSelectedItem.Checked = !toolStripMenuItemZoomToSelectedItem.Checked;
        }

        /// <summary>
        /// Saves the selected property rows as the mapping for the takeoff type found in the
        /// property pane. If no takeoff type is found, or the controller fails, the error is shown
        /// and logged.
        /// </summary>
        private void toolStripMenuItemSaveeTakeoffMappings_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                string takeoffType = GetTakeoffType();
                _Controller.SetTakeoffMapping(takeoffType, treeListViewProperties.SelectedObjects.Cast<PropertyNameValue>().ToList());
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Depth-first search for the TakeoffType value. A group's children are searched first, and
        /// the first non-null result wins. After that the row's own id is compared, so a group
        /// whose children hold no match is itself tested against "TakeoffType".
        /// </summary>
        private string GeteTakeoffType(PropertyNameValue pnv)
        {
            if (pnv is PropertyNameGroup)
            {
                PropertyNameGroup pg = pnv as PropertyNameGroup;
                foreach (PropertyNameValue pn in pg.Children)
                {
                    string takeoffType = GeteTakeoffType(pn);
                    if (takeoffType != null)
                    {
                        return takeoffType;
                    }
                }
            }
            if (pnv.PropertyId == "TakeoffType")
            {
                return pnv.PropertyValue;
            }
            return null;
        }

        /// <summary>
        /// Tries each root in display order and returns the first takeoff type found. It throws a
        /// WelmeTecException when none of them contains one.
        /// </summary>
        private string GetTakeoffType()
        {
            foreach(object x in treeListViewProperties.Objects)
            {
                string takeoffType;
                if ((takeoffType = GeteTakeoffType(x as PropertyNameValue)) != null)
                {
                    return takeoffType;
                }
            }
            throw new WelmeTecException("Unable to find eTakeoff Type in Properties.");
        }

        /// <summary>
        /// Rebuilds the projects menu in name order. The item text is the project name that the
        /// click handler later forwards.
        /// </summary>
        public void ProjectsChanged(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e)
        {
            projectsToolStripMenuItem.DropDownItems.Clear();
            foreach (var v in e.Projects.OrderBy(p => p.ProjectName).ToList())
            {
                projectsToolStripMenuItem.DropDownItems.Add(v.ProjectName);
            }
        }

        /// <summary>
        /// Rebuilds the views menu in name order. An empty list throws a WelmeTecException to
        /// whatever raised this notification, and the menu has already been emptied by then.
        /// </summary>
        public void ViewsChanged(IWelmeTecModel model, WelmeTecModelViewsEventArgs e)
        {
            viewsToolStripMenuItem.DropDownItems.Clear();
            if (e.Views?.Count() == 0)
            {
                throw new WelmeTecException("No views found for project. Please create an Assemble view to proceed.");
            }

            foreach (var v in e.Views.OrderBy(v => v.Name).ToList())
            {
                viewsToolStripMenuItem.DropDownItems.Add(v.Name);
            }
        }

        /// <summary>
        /// Forwards the chosen project name through _ProjectNameChanged with a wait cursor; errors
        /// are shown and logged.
        /// </summary>
        private void projectsToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _ProjectNameChanged.Invoke(this, new WelmeTecViewProjectEventArgs(e.ClickedItem.Text));
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets which tree actions are enabled when the menu opens. Checked objects are first
        /// flattened to their TreeData leaves for the copy test. Copy actions need every involved
        /// takeoff type to have a mapping. Selection-based actions need at least one selected
        /// TreeData. Checked-based actions need any checked object, and the assigned actions need
        /// at least one assigned item anywhere in the tree.
        /// </summary>
        private void contextMenuStripTreeListView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<object> checkedItems = new List<object>();
            foreach (object x in treeListViewData.CheckedObjects)
            {
                AddSubCheckItems(checkedItems, x);
            }
            toolStripMenuItemCopyToeTakeoffBridgeChecked.Enabled = AreCheckedOrSelectedItemsMapped(checkedItems);
            toolStripMenuItemCopyToeTakeoffBridgeSelected.Enabled = AreCheckedOrSelectedItemsMapped(treeListViewData.SelectedObjects);
            toolStripMenuItemHiliteItemsChecked.Enabled = treeListViewData.CheckedObjects?.Count > 0;
            toolStripMenuItemHiliteItemsSelected.Enabled = TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemCheckSelected.Enabled = TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemUnCheckSelected.Enabled = TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemHideSelected.Enabled = TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemShowSelected.Enabled = TreeListObjectsContainTreeData(treeListViewData.SelectedObjects);
            toolStripMenuItemHideChecked.Enabled = treeListViewData.CheckedObjects?.Count > 0;
            toolStripMenuItemShowChecked.Enabled = treeListViewData.CheckedObjects?.Count > 0;
            toolStripMenuItemHideAssignedToSage.Enabled = AnyItemsAssgined(treeListViewData.Objects);
            toolStripMenuItemShowAssignedToSage.Enabled = AnyItemsAssgined(treeListViewData.Objects);
        }

        /// <summary>
        /// Recursively looks for an assigned item. Node rows are searched through their children
        /// first and then cast to TreeData as well. It returns true at the first assigned item it
        /// finds.
        /// </summary>
        private bool AnyItemsAssgined(IEnumerable objects)
        {
            foreach (object x in objects)
            {
                TreeNode tn = x as TreeNode;
                if (tn != null)
                {
                    if (AnyItemsAssgined(tn.Children))
                    {
                        return true;
                    }
                }
                TreeData td = x as TreeData;
                if (td.Assigned)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the list contains TreeData and the controller has mappings covering every
        /// takeoff type among them. For example, selected types {A, B} with mapping keys {A, B, C}
        /// give true, while {A, D} gives false. A null mapping dictionary gives false.
        /// </summary>
        private bool AreCheckedOrSelectedItemsMapped(IList objects)
        {
            if (!TreeListObjectsContainTreeData(objects))
            {
                return false;
            }
            Dictionary<string, List<string>> mappings = _Controller.GetTakeoffTypeMappings();
            if (mappings == null)
            {
                return false;
            }
            HashSet<string> tkoTypeIds = new HashSet<string>();
            foreach (object x in objects)
            {
                if (x.GetType() == typeof(TreeData))
                {
                    // The row dictionary's TakeoffType entry is the key looked up in the mappings.
                    tkoTypeIds.Add((x as TreeData).Row["TakeoffType"]);
                }
            }
            return tkoTypeIds.IsSubsetOf(mappings.Keys);
        }

        /// <summary>
        /// Copies the selected rows through the controller's clipboard export. The menu is only
        /// enabled when every selected takeoff type is mapped.
        /// </summary>
        private void toolStripMenuItemCopyToeTakeoffBridgeSelected_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _Controller.CopyToClipBoard(treeListViewData.SelectedObjects);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Rebuilds the recent-settings submenu each time File opens. Handlers are detached from
        /// the old items before they are cleared, and each new item keeps its setting in Tag. When
        /// there are no saved settings the method returns early and the old items stay.
        /// </summary>
        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                List<Assemble.Desktop.Login.Models.ProjectSetting> projectSettings = WelmeTec.Models.ProjectSettings.GetProjectSettings();
                if (projectSettings == null) return;

                foreach (var item in recentSiteProjectViewToolStripMenuItem.DropDownItems)
                {
                    (item as ToolStripMenuItem).Click -= recentSiteProjectViewToolStringMenuItem_Click;
                }
                recentSiteProjectViewToolStripMenuItem.DropDownItems.Clear();
                foreach (var ps in projectSettings)
                {
                    ToolStripMenuItem tsmi = new ToolStripMenuItem(ps.ToString());
                    tsmi.Tag = ps;
                    tsmi.Click += recentSiteProjectViewToolStringMenuItem_Click;
                    recentSiteProjectViewToolStripMenuItem.DropDownItems.Add(tsmi);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads the setting stored in the clicked item's Tag and hands it to the controller.
        /// Failures are shown and logged.
        /// </summary>
        private void recentSiteProjectViewToolStringMenuItem_Click(object sender, EventArgs e)
        {
            Assemble.Desktop.Login.Models.ProjectSetting ps = null;
            try
            {
                Cursor = Cursors.WaitCursor;
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                ps = tsmi.Tag as Assemble.Desktop.Login.Models.ProjectSetting;
                _Controller.SetProjectSetting(ps);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Starts the timer instead of updating the viewer at once, so the burst of check events
        /// from one click is handled by a single tick. The timer's interval is not set, so the
        /// Windows Forms default of 100 ms applies.
        /// </summary>
        private void treeListViewData_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            timerTreeListviewDataChecked.Enabled = true;
            timerTreeListviewDataChecked.Start(); // needed because this event fires a lot during parent/child checkbox setting update    
        }

        /// <summary>
        /// Runs once per burst: it stops the timer, flattens all checked objects to unique TreeData
        /// ids and selects them in the viewer with an empty second set. The Hilite Checked menu
        /// item also calls this directly.
        /// </summary>
        private void timerTreeListviewDataChecked_Tick(object sender, EventArgs e)
        {
            timerTreeListviewDataChecked.Enabled = false;
            var selectionIds = new HashSet<AssembleId>();
            foreach (object x in this.treeListViewData.CheckedObjects)
            {
                AddSubCheckItems(selectionIds, x);
            }

            hoopsViewControl1.SelectIDs(new HashSet<string>(selectionIds.Select(o => o.HoopViewerId)), new HashSet<string>(), toolStripMenuItemZoomToSelectedItem.Checked);
        }

        /// <summary>
        /// Flattens one checked object into ids. A TreeNode recurses into its children, a TreeData
        /// adds its id, and anything else is ignored. Being a set, the result holds each id once
        /// even if a row is reached twice.
        /// </summary>
        private void AddSubCheckItems(HashSet<AssembleId> selectionIds, object s)
        {
            TreeNode tn = s as TreeNode;
            if (tn != null)
            {
                tn.Children.ForEach((c) => { AddSubCheckItems(selectionIds, c); });
                return;
            }
            TreeData td = s as TreeData;
            if (td != null)
            {
                selectionIds.Add(td.AssembleId);
            }
        }

        /// <summary>
        /// Same walk as the id overload but collects the TreeData rows themselves. A list keeps
        /// duplicates, so a row reached through two checked objects appears twice.
        /// </summary>
        private void AddSubCheckItems(List<object> checkedItems, object s)
        {
            TreeNode tn = s as TreeNode;
            if (tn != null)
            {
                tn.Children.ForEach((c) => { AddSubCheckItems(checkedItems, c); });
                return;
            }
            TreeData td = s as TreeData;
            if (td != null)
            {
                checkedItems.Add(td);
            }
            return;
        }

        /// <summary>
        /// Sends the tree selection to the viewer. Properties are cleared, the viewer ids of the
        /// selected TreeData rows become the primary set, and any stored _UsedIDs are turned into
        /// viewer ids for the second set. Hilite Selected calls this directly with null arguments,
        /// which it never reads.
        /// </summary>
        private void treeListViewData_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                Invoke(new Action(() => { treeListViewProperties.Objects = null; }));
                HashSet<string> hoopsIds = new HashSet<string>();
                foreach (object x in treeListViewData.SelectedObjects)
                {
                    if (x.GetType() == typeof(TreeData))
                    {
                        hoopsIds.Add((x as TreeData).AssembleId.HoopViewerId);
                    }
                }
                HashSet<string> usedIDs = new HashSet<string>();
                if (_UsedIDs != null)
                {
                    _UsedIDs.ToList().ForEach((uid) =>
                   {
                       // Each stored id is mapped back through its TreeData to get the viewer id.
                       usedIDs.Add(_Controller.GetTreeData(uid).AssembleId.HoopViewerId);
                   });
                }
                hoopsViewControl1.SelectIDs(hoopsIds, usedIDs, toolStripMenuItemZoomToSelectedItem.Checked);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Re-sends the current tree selection to the viewer.
        /// </summary>
        private void toolStripMenuItemHiliteItemsSelected_Click(object sender, EventArgs e)
        {
            treeListViewData_SelectionChanged(null, null);
        }

        /// <summary>
        /// Re-sends the checked items to the viewer without waiting for the timer.
        /// </summary>
        private void toolStripMenuItemHiliteItemsChecked_Click(object sender, EventArgs e)
        {
            timerTreeListviewDataChecked_Tick(null, null);
        }

        /// <summary>
        /// Each CheckObject call raises ItemChecked, which restarts the debounce timer, so the
        /// viewer is updated once afterwards.
        /// </summary>
        private void toolStripMenuItemCheckSelected_Click(object sender, EventArgs e)
        {
            foreach (object x in treeListViewData.SelectedObjects)
            {
                treeListViewData.CheckObject(x);
            }
        }

        private void toolStripMenuItemUnCheckSelected_Click(object sender, EventArgs e)
        {
            foreach (object x in treeListViewData.SelectedObjects)
            {
                treeListViewData.UncheckObject(x);
            }
        }

        private void toolStripMenuItemCopyToeTakeoffBridgeChecked_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                List<object> checkedItems = new List<object>();
                foreach (object x in treeListViewData.CheckedObjects)
                {
                    AddSubCheckItems(checkedItems, x);
                }
                _Controller.CopyToClipBoard(checkedItems);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Hides the selected TreeData rows. Their Visible flag is cleared so FormatRow italicizes
        /// them, the viewer hides their ids, and Refresh repaints the tree with the new style.
        /// </summary>
        private void toolStripMenuItemHideSelected_Click(object sender, EventArgs e)
        {
            HashSet<string> selectionIds = new HashSet<string>();
            foreach (object x in treeListViewData.SelectedObjects)
            {
                if (x.GetType() == typeof(TreeData))
                {
                    (x as TreeData).Visible = false;
                    selectionIds.Add((x as TreeData).AssembleId.HoopViewerId);
                }
            }
            hoopsViewControl1.SetVisibility(selectionIds, false);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// The reverse of hide: selected rows are marked visible, shown in the viewer and repainted
        /// without italics.
        /// </summary>
        private void toolStripMenuItemShowSelected_Click(object sender, EventArgs e)
        {
            HashSet<string> hoopsIds = new HashSet<string>();
            foreach (object x in treeListViewData.SelectedObjects)
            {
                if (x.GetType() == typeof(TreeData))
                {
                    (x as TreeData).Visible = true;
                    hoopsIds.Add((x as TreeData).AssembleId.HoopViewerId);
                }
            }
            hoopsViewControl1.SetVisibility(hoopsIds, true);
            treeListViewData.Refresh();
        }

        private void toolStripMenuItemHideAll_Click(object sender, EventArgs e)
        {
            ShowAllTreeDataItems(false);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// Sets the Visible flag on every TreeData in the tree and applies the same visibility to
        /// all of their ids in the viewer.
        /// </summary>
        private void ShowAllTreeDataItems(bool showItem)
        {
            HashSet<AssembleId> posAllIds = GetAllTreeDataIds(showItem);
            hoopsViewControl1.SetVisibility(new HashSet<string>(posAllIds.Select(o => o.HoopViewerId)), showItem);
        }

        /// <summary>
        /// Collects the ids of every TreeData reachable from the top-level objects and sets each
        /// one's Visible flag along the way.
        /// </summary>
        private HashSet<AssembleId> GetAllTreeDataIds(bool showItem)
        {
            HashSet<AssembleId> ids = new HashSet<AssembleId>();
            foreach (object x in treeListViewData.Objects)
            {
                GetAllTreeDataIds(x, ids, showItem);
            }
            return ids;
        }

        /// <summary>
        /// Node children are iterated as TreeData, so one level of nodes above leaf rows is what
        /// this walk handles.
        /// </summary>
        private void GetAllTreeDataIds(object s, HashSet<AssembleId> ids, bool showItem)
        {
            TreeNode tn = s as TreeNode;
            if (tn != null)
            {
                foreach (TreeData c in tn.Children)
                {
                    GetAllTreeDataIds(c, ids, showItem);
                }
                return;
            }
            TreeData td = s as TreeData;
            td.Visible = showItem;
            ids.Add(td.AssembleId);
        }

        private void toolStripMenuItemShowAll_Click(object sender, EventArgs e)
        {
            ShowAllTreeDataItems(true);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// Hides every TreeData under the checked objects, both in the viewer and by flag, then
        /// repaints.
        /// </summary>
        private void toolStripMenuItemHideChecked_Click(object sender, EventArgs e)
        {
            HashSet<AssembleId> posAllIds = GetAllCheckedIds(false);
            hoopsViewControl1.SetVisibility(new HashSet<string>(posAllIds.Select(o => o.HoopViewerId)), false);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// Collects unique ids under the checked objects and sets each leaf's Visible flag to the
        /// given value on the way.
        /// </summary>
        private HashSet<AssembleId> GetAllCheckedIds(bool showItems)
        {
            HashSet<AssembleId> ids = new HashSet<AssembleId>();
            foreach (object x in treeListViewData.CheckedObjects)
            {
                GetAllCheckedIds(x, ids, showItems);
            }
            return ids;
        }

        private void GetAllCheckedIds(object s, HashSet<AssembleId> ids, bool showItems)
        {
            TreeNode tn = s as TreeNode;
            if (tn != null)
            {
                tn.Children.ForEach((c) => { GetAllCheckedIds(c, ids, showItems); });
                return;
            }
            TreeData td = s as TreeData;
            if (td != null)
            {
                ids.Add(td.AssembleId);
                td.Visible = showItems;
            }
        }

        private void toolStripMenuItemShowChecked_Click(object sender, EventArgs e)
        {
            HashSet<AssembleId> posAllIds = GetAllCheckedIds(true);
            hoopsViewControl1.SetVisibility(new HashSet<string>(posAllIds.Select(o => o.HoopViewerId)), true);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// Drops _UsedIDs so that later selection changes send only the selection to the viewer.
        /// </summary>
        private void treeListViewData_Click(object sender, EventArgs e)
        {
            _UsedIDs = null; //erase when user clicks on tree list view. Otherwise it will persist till another selection of something in hoops viewer.
        }

        /// <summary>
        /// Starts a copy drag only when every selected takeoff type has a mapping. The drag payload
        /// is built by the controller from the selected rows.
        /// </summary>
        private void treeListViewData_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (!AreCheckedOrSelectedItemsMapped(treeListViewData.SelectedObjects))
            {
                return;
            }
            treeListViewData.DoDragDrop(_Controller.GetDragDropData(treeListViewData.SelectedObjects), DragDropEffects.Copy);
        }

        /// <summary>
        /// Hides assigned items: the walk marks them hidden and collects their ids for the viewer,
        /// and unassigned items are left alone.
        /// </summary>
        private void toolStripMenuItemHideAssignedToSage_Click(object sender, EventArgs e)
        {
            HashSet<AssembleId> posAllIds = GetAllAssignedIds(false);
            hoopsViewControl1.SetVisibility(new HashSet<string>(posAllIds.Select(o => o.HoopViewerId)), false);
            treeListViewData.Refresh();
        }

        private HashSet<AssembleId> GetAllAssignedIds(bool showItems)
        {
            HashSet<AssembleId> ids = new HashSet<AssembleId>();
            foreach (object x in treeListViewData.Objects)
            {
                GetAllAssignedIds(x, ids, showItems);
            }
            return ids;
        }

        /// <summary>
        /// Recurses through nodes. A leaf is only touched when its Assigned flag is set, in which
        /// case its id is collected and its Visible flag updated.
        /// </summary>
        private void GetAllAssignedIds(object s, HashSet<AssembleId> ids, bool showItems)
        {
            TreeNode tn = s as TreeNode;
            if (tn != null)
            {
                tn.Children.ForEach((c) => { GetAllAssignedIds(c, ids, showItems); });
                return;
            }
            TreeData td = s as TreeData;
            if (td.Assigned)
            {
                ids.Add(td.AssembleId);
                td.Visible = showItems;
            }
        }

        private void toolStripMenuItemShowAssignedToSage_Click(object sender, EventArgs e)
        {
            HashSet<AssembleId> posAllIds = GetAllAssignedIds(true);
            hoopsViewControl1.SetVisibility(new HashSet<string>(posAllIds.Select(o => o.HoopViewerId)), true);
            treeListViewData.Refresh();
        }

        /// <summary>
        /// Reloads the current view into the viewer after clearing the property pane. Failures are
        /// shown and logged, and the cursor is always reset.
        /// </summary>
        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                treeListViewProperties.ClearObjects();
                _Controller.LoadView(hoopsViewControl1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Lets the user pick the settings location, starting from the current one. The new
        /// location is saved only when the dialog ends with OK.
        /// </summary>
        private void specifyParametersFileLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormParametersLocationDialog form = new FormParametersLocationDialog())
            {
                form.Location = Program.DataLocation;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Program.SaveParametersLocation(form.Location);
                }
            }
        }
    }
}
