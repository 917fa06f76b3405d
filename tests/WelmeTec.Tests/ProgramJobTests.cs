/*
 * Exercises the main window end to end through one ProgramSetup per test, disposed at the end.
 * Tests click menu items by field name, call private event handlers by reflection, and read the
 * form's private controls through Field and Get. Modal dialogs are driven by WithDialog, whose
 * timer finds the open dialog while the click that showed it is still blocked in the dialog's
 * loop. Sign-in state lives in Program's static login model, so tests sign in through it or
 * through the login dialog. Elements, Properties and Element flatten the grouped trees so rows can
 * be found by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.ViewerControl;
using BrightIdeasSoftware;
using WelmeTec.Controllers;
using WelmeTec.Models;
using Xunit;

namespace WelmeTec.Tests
{
    /// <summary>
    /// The program's menus, tree and property pane on the test site, from the main window as Program joins it.
    /// </summary>
    public class ProgramJobTests
    {
        /// <summary>
        /// A takeoff type key made of category, family and type joined by ':::'; the property pane
        /// shows TakeoffType in this form, and mappings are set under it.
        /// </summary>
        private const string Walls200 = "Walls:::Basic Wall:::Generic 200mm";

        [Fact]
        public void ConnectRefusesHttpAndUnknownSiteThenSignsInAndOut()
        {
            using (var p = new ProgramSetup())
            {
                string error = null;
                bool unknownSignedIn = true;
                // All three attempts run in one visit of the dialog: the http address is refused
                // by the form's own check, the unknown https site leaves the login model signed
                // out, and only the test site signs in.
                WithDialog<FormLogin>(() => p.Click("connectToAssembleSiteToolStripMenuItem"), f =>
                {
                    Login(f, "http://test-site.test");
                    error = Get<ErrorProvider>(f, "errorProviderURI").GetError(Get<ComboBox>(f, "comboBoxURI"));
                    Login(f, "https://no-site.test");
                    unknownSignedIn = Program._TheLoginModel.IsLoggedIn();
                    Login(f, ProgramSetup.SiteUri);
                });
                Assert.Equal("Invalid URL.", error);
                Assert.False(unknownSignedIn);
                Assert.True(Program._TheLoginModel.IsLoggedIn());
                // Only the site that signed in is kept in the login cache; the refused and unknown
                // sites are not.
                Assert.Equal(new[] { ProgramSetup.SiteUri }, LoginParamsCache.GetLoginParams().Select(l => l.URI));
                // Signing in fills the projects menu with the site's projects.
                Assert.Equal(new[] { "Empty", "Riverside" }, Texts(p.Field<ToolStripMenuItem>("projectsToolStripMenuItem")));

                // The second visit signs out and then cancels; signing out clears the user name
                // and empties the projects menu.
                WithDialog<FormLogin>(() => p.Click("connectToAssembleSiteToolStripMenuItem"), f =>
                {
                    Get<Button>(f, "Signout").PerformClick();
                    Get<Button>(f, "buttonCancel").PerformClick();
                });
                Assert.False(Program._TheLoginModel.IsLoggedIn());
                Assert.Equal("", Program._TheLoginModel.LoginParams.UserName);
                Assert.Empty(Texts(p.Field<ToolStripMenuItem>("projectsToolStripMenuItem")));
            }
        }

        [Fact]
        public void ProjectPickShowsProjectAndItsViews()
        {
            using (var p = new ProgramSetup())
            {
                // Signs in through the model directly, without the dialog.
                Program._TheLoginModel.Login(ProgramSetup.SiteUri);
                // Picking a project with no views shows a message box; CloseMessageBoxes closes it
                // so Pick can return, and hands back its text for the check below.
                var boxes = ProgramSetup.CloseMessageBoxes(() => p.Pick("projectsToolStripMenuItem", "Empty"));
                Assert.Contains(boxes, b => b.StartsWith("No views found for project"));
                Assert.Empty(Texts(p.Field<ToolStripMenuItem>("viewsToolStripMenuItem")));

                p.Pick("projectsToolStripMenuItem", "Riverside");
                // The project label has no space after the colon, unlike the view label.
                Assert.Equal("Project:Riverside", p.Field<ToolStripStatusLabel>("toolStripStatusLabelProject").Text);
                Assert.Equal(new[] { "By Level", "Flat" }, Texts(p.Field<ToolStripMenuItem>("viewsToolStripMenuItem")));
            }
        }

        [Fact]
        public void ViewPickLoadsColumnsAndTreeAndSavesSetting()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                var tree = p.Field<TreeListView>("treeListViewData");
                Assert.Equal(new[] { "AssembleName", "eTakeoff Type", "TakeoffQuantity", "Unit", "Level", "Area" }, tree.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                var wall = Element(p, "Basic Wall [1001]");
                // The grouped view nests elements under types under levels: the wall's parent row
                // is its type and its grandparent is its level.
                Assert.Equal(new[] { "Generic 200mm", "Level 1" }, new[] { wall.Parent.Row["AssembleName"], wall.Parent.Parent.Row["AssembleName"] });
                Assert.Equal("12.5417", wall.Row["Area"]);
                // Element 1003 has nothing before its id in the name, so it is found by the suffix
                // ' [1003]'; its Area cell shows the text '<MV>'.
                Assert.Equal("<MV>", Element(p, " [1003]").Row["Area"]);

                p.Pick("viewsToolStripMenuItem", "Flat");
                Assert.Equal("View: Flat", p.Field<ToolStripStatusLabel>("toolStripStatusLabelView").Text);
                // In the Flat view every top-level row is still a TreeNode, so elements are
                // reached through Elements, which yields all four: 1001, 1002, 1003 and 2001.
                Assert.All(tree.Objects.Cast<TreeData>(), r => Assert.IsType<TreeNode>(r));
                Assert.Equal(new[] { "1001", "1002", "1003", "2001" }, Elements(tree.Objects).Select(e => e.Row["SourceId"]).OrderBy(s => s));
                // Opening a view records the site, project and view, newest first, and writes the
                // settings file as JSON.
                Assert.Equal("https://test-site.test->Riverside->Flat", ProjectSettings.GetProjectSettings().First().ToString());
                Assert.Contains("\"ViewName\":\"Flat\"", File.ReadAllText(ProjectSettings.GetSettingsFileName()));
            }
        }

        [Fact]
        public void RecentSettingRestoresSiteProjectAndView()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                p.Pick("viewsToolStripMenuItem", "Flat");
                // Signs out first, so the recent item has to bring back the site as well as the
                // project and view.
                Program._TheLoginModel.Logout(ProgramSetup.SiteUri);
                // The recent menu is built when the File menu opens, so that handler is called by
                // reflection; entries run newest first.
                Handler(p, "fileToolStripMenuItem_DropDownOpening", EventArgs.Empty);
                var recent = p.Field<ToolStripMenuItem>("recentSiteProjectViewToolStripMenuItem");
                Assert.Equal(new[] { "https://test-site.test->Riverside->Flat", "https://test-site.test->Riverside->By Level" }, Texts(recent));

                // Index 1 is the older By Level entry.
                recent.DropDownItems[1].PerformClick();
                // Lets the work queued by the click finish before the labels and tree are read.
                Application.DoEvents();
                Assert.Equal("Project:Riverside", p.Field<ToolStripStatusLabel>("toolStripStatusLabelProject").Text);
                Assert.Equal("View: By Level", p.Field<ToolStripStatusLabel>("toolStripStatusLabelView").Text);
                Assert.Equal(new[] { "Level 1", "Level 2", "Level 3" }, p.Field<TreeListView>("treeListViewData").Objects.Cast<TreeData>().Select(n => n.Row["AssembleName"]));
            }
        }

        [Fact]
        public void ParametersLocationDialogSavesFolderForNextStart()
        {
            using (var p = new ProgramSetup())
            {
                // SaveParametersLocation writes the configuration of the executable running these
                // tests, so the file's text, or its absence, is kept here and put back in the
                // finally block.
                string config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
                string before = File.Exists(config) ? File.ReadAllText(config) : null;
                string folder = Path.Combine(p.Folder, "parameters");
                try
                {
                    WithDialog<FormParametersLocationDialog>(() => p.Click("specifyParametersFileLocationToolStripMenuItem"), f =>
                    {
                        Get<TextBox>(f, "locationtext").Text = folder;
                        Get<Button>(f, "btnSave").PerformClick();
                    });
                    Assert.Equal(folder, Program.ReadParametersLocation());
                }
                finally
                {
                    if (before == null)
                    {
                        File.Delete(config);
                    }
                    else
                    {
                        File.WriteAllText(config, before);
                    }
                    // Drops the cached appSettings section so later reads see the restored file.
                    ConfigurationManager.RefreshSection("appSettings");
                }
            }
        }

        [Fact]
        public void RefreshReloadsView()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                string site = Path.Combine(p.Folder, "test-site.test.json");
                // Renames Level 2 to Level 5 in the site's data file under the setup's folder; the
                // refresh has to read the file again to show it.
                File.WriteAllText(site, File.ReadAllText(site).Replace("Level 2", "Level 5"));
                p.Click("refreshToolStripMenuItem");
                Assert.Equal(new[] { "Level 1", "Level 3", "Level 5" }, p.Field<TreeListView>("treeListViewData").Objects.Cast<TreeData>().Select(n => n.Row["AssembleName"]));
            }
        }

        [Fact]
        public void ShowPropertiesGroupsThemAndUsedOnlyHidesEmptyOnes()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                ShowProperties(p, "Basic Wall [1001]");
                var pane = p.Field<TreeListView>("treeListViewProperties");
                var roots = pane.Objects.Cast<PropertyNameGroup>().ToList();
                // Top-level groups appear in this order; the second group holds parameter groups
                // by name, and the third holds its properties by id.
                Assert.Equal(new[] { "Assemble", "Model", "Type", "Misc." }, roots.Select(r => r.PropertyName));
                Assert.Equal(new[] { "Constraints", "Dimensions", "Identity Data" }, roots[1].Children.Select(c => c.PropertyName));
                Assert.Equal(new[] { "FamilyName", "Type", "TypeName" }, roots[2].Children.Select(c => c.PropertyId));
                // TakeoffType sits two levels down, inside a subgroup of the first group, with the
                // Walls200 key as its value.
                Assert.Contains(roots[0].Children.Cast<PropertyNameGroup>().SelectMany(g => g.Children), c => c.PropertyId == "TakeoffType" && c.PropertyValue == Walls200);

                // Reads the rows the pane shows rather than its objects, so hidden properties drop
                // out.
                Func<IEnumerable<string>> shown = () => pane.Items.Cast<ListViewItem>().Select(i => ((PropertyNameValue)i.Tag).PropertyId);
                Assert.DoesNotContain("Comments", shown());
                Assert.Contains("Area", shown());
                // As the pane starts, empty properties such as Comments are hidden; this click
                // turns that filter off so they are listed.
                p.Click("toolStripMenuItemShowUserPropertiesOnly");
                Assert.Contains("Comments", shown());
            }
        }

        [Fact]
        public void SavedMappingIsSelectedAgainAfterRestart()
        {
            // Not in a using block because p is replaced by a second setup; the finally block
            // disposes whichever setup is current.
            var p = new ProgramSetup();
            // Temporary folder that carries the first setup's files over to the second, since each
            // setup works in its own folder.
            string data = Path.Combine(Path.GetTempPath(), "welmetec-restart-" + Guid.NewGuid().ToString("N"));
            try
            {
                p.OpenView("By Level");
                ShowProperties(p, "Basic Wall [1001]");
                var pane = p.Field<TreeListView>("treeListViewProperties");
                // Selects Area and Level among the pane's flattened properties, then runs the
                // menu's Opening handler as a right-click would, before the save item is clicked.
                pane.SelectedObjects = Properties(pane.Objects).Where(v => v.PropertyId == "Area" || v.PropertyId == "Level").ToList();
                Handler(p, "contextMenuStripProperties_Opening", new CancelEventArgs());
                p.Click("toolStripMenuItemSaveeTakeoffMappings");
                Copy(p.Folder, data);
                p.Dispose();

                p = new ProgramSetup();
                // The second setup starts from the first one's files, as a restarted program
                // would.
                Copy(data, p.Folder);
                p.OpenView("By Level");
                // Another type's mapping, saved before the mappings are read again, keeps this one.
                p.Model.SetTakeoffMapping("Walls:::Basic Wall:::Exterior Brick", new List<PropertyNameValue>() { new PropertyNameValue("Area", "Area", null) });
                // Element 1002 shows Area and Level selected again, from the mapping saved while
                // 1001's properties were shown.
                ShowProperties(p, "Basic Wall [1002]");
                Assert.Equal(new[] { "Area", "Level" }, p.Field<TreeListView>("treeListViewProperties").SelectedObjects.Cast<PropertyNameValue>().Select(v => v.PropertyId).OrderBy(s => s));
            }
            finally
            {
                p.Dispose();
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void CopyGivesTakeoffJsonOnlyWhenEveryTypeIsMapped()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                var tree = p.Field<TreeListView>("treeListViewData");
                var copy = p.Field<ToolStripMenuItem>("toolStripMenuItemCopyToeTakeoffBridgeSelected");
                // Runs the tree menu's Opening handler on every call, since the Enabled state is
                // decided there, and then reads it.
                Func<bool> enabled = () => { Handler(p, "contextMenuStripTreeListView_Opening", new CancelEventArgs()); return copy.Enabled; };
                var wall = Element(p, "Basic Wall [1001]");
                var brick = Element(p, "Basic Wall [2001]");
                // Revealing puts the rows into the list so they can be selected.
                tree.Reveal(wall, false);
                tree.Reveal(brick, false);
                tree.SelectedObjects = new[] { wall };
                // No mapping exists yet for the wall's type, so copy is off.
                Assert.False(enabled());

                // A mapped property that the view no longer knows is left out.
                p.Model.SetTakeoffMapping(Walls200, new List<PropertyNameValue>() { new PropertyNameValue("Area", "Area", null), new PropertyNameValue("Gone", "Gone", null) });
                tree.SelectedObjects = new[] { wall, brick };
                // The brick's type still has no mapping, so any selection that includes it keeps
                // copy off.
                Assert.False(enabled());
                tree.SelectedObjects = new[] { wall };
                Assert.True(enabled());

                // A successful copy shows no message box.
                Assert.Empty(ProgramSetup.CloseMessageBoxes(copy.PerformClick));
                string json = (string)Clipboard.GetDataObject().GetData("InsightTakeoffData");
                var objects = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(json);
                // One object for the one selected wall, carrying Area as the string "12.5417" and
                // nothing for the unknown Gone property.
                Assert.Equal("21:1001:1", Assert.Single(objects)["Id"]);
                Assert.Contains("\"12.5417\"", json);
                Assert.DoesNotContain("Gone", json);
                // Drag and drop hands out the same JSON as the copy.
                Assert.Equal(json, p.Field<IWelmeTecController>("_Controller").GetDragDropData(new[] { wall }).GetData("InsightTakeoffData"));
            }
        }

        [Fact]
        public void CheckSelectedGroupChecksItsElementsForTheViewer()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                var hoops = LoadViewer(p);
                var tree = p.Field<TreeListView>("treeListViewData");
                var level1 = tree.Objects.Cast<TreeData>().First();
                tree.SelectedObjects = new[] { level1 };
                p.Click("toolStripMenuItemCheckSelected");
                // Checking is finished by a timer, so the test pumps messages every 25 ms, up to
                // 40 times (about one second), until the timer stops.
                for (int i = 0; i < 40 && p.Field<Timer>("timerTreeListviewDataChecked").Enabled; i++)
                {
                    System.Threading.Thread.Sleep(25);
                    Application.DoEvents();
                }
                // Checking the level checks every element under it (1001, 1003 and 2001); group
                // rows are left out of the comparison.
                Assert.Equal(new[] { "1001", "1003", "2001" }, tree.CheckedObjects.Cast<TreeData>().Where(t => !(t is TreeNode)).Select(e => e.Row["SourceId"]).OrderBy(s => s));
                // The viewer highlights the segments of exactly those three elements.
                Assert.Equal(new[] { "101-1001-1", "101-1003-1", "102-2001-2" }, hoops._segments.Where(s => s.Value.ShowHighlight(out string style)).Select(s => s.Key).OrderBy(s => s));
            }
        }

        [Fact]
        public void HideSelectedItalicisesRowAndHidesItInViewer()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView("By Level");
                var hoops = LoadViewer(p);
                var tree = p.Field<TreeListView>("treeListViewData");
                var wall = Element(p, "Basic Wall [1001]");
                // Reveals and selects the wall so Hide Selected acts on it.
                tree.Reveal(wall, true);
                Func<bool> italic = () => tree.Items.Cast<ListViewItem>().Single(i => i.Tag == wall).Font.Italic;
                Func<bool> visible = () => { hoops._segments["101-1001-1"].ShowVisibility(out bool v); return v; };
                p.Click("toolStripMenuItemHideSelected");
                Assert.True(italic());
                Assert.False(visible());
                // Every other segment stays visible.
                Assert.True(hoops._segments.Where(s => s.Key != "101-1001-1").All(s => s.Value.ShowVisibility(out bool v) && v));

                // Show All undoes the italic and makes the segment visible again.
                p.Click("toolStripMenuItemShowAll");
                Assert.False(italic());
                Assert.True(visible());
            }
        }

        private static void Login(FormLogin f, string site)
        {
            // Types the address into the dialog's combo box and presses Login.
            Get<ComboBox>(f, "comboBoxURI").Text = site;
            Get<Button>(f, "buttonLogin").PerformClick();
        }

        /// <summary>
        /// Runs open, which shows a dialog of type T, and uses the dialog from a timer; closes it
        /// unless use gave it a result.
        /// </summary>
        private static void WithDialog<T>(Action open, Action<T> use) where T : Form
        {
            // A failure inside use is kept here and asserted after open returns, instead of being
            // thrown from a timer tick inside the dialog's message loop.
            Exception error = null;
            // The WinForms timer ticks on the UI thread, so it keeps firing while open is blocked
            // showing the modal dialog.
            var timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form == null)
                {
                    return;
                }
                // Stopped before use, so use runs only once even if it is slow or opens more
                // dialogs.
                timer.Stop();
                try
                {
                    use(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Closing only a dialog that has no result lets open return; a button that already
                // set a result closes the dialog itself.
                if (form.DialogResult == DialogResult.None)
                {
                    form.Close();
                }
            };
            timer.Start();
            open();
            // Stops the timer in case the dialog never appeared.
            timer.Stop();
            Assert.Null(error);
        }

        /// <summary>
        /// Copies a folder with all it holds, as the files outlive the program between two starts.
        /// </summary>
        private static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path below the source folder, e.g. from\a\b.set goes to
                // to\a\b.set; existing files are overwritten.
                string target = to + file.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// Reads a private instance field declared on the object's own type, such as a control made
        /// by the designer; an unknown name gives a null field and then a NullReferenceException.
        /// </summary>
        private static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static void Handler(ProgramSetup p, string name, EventArgs e)
        {
            // Calls a private handler of the main form with a null sender, then pumps messages so
            // its effects settle.
            typeof(FormWelmeTec).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p.Form, new object[] { null, e });
            Application.DoEvents();
        }

        private static string[] Texts(ToolStripMenuItem menu) => menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// The element rows under the given rows.
        /// </summary>
        internal static IEnumerable<TreeData> Elements(IEnumerable rows) =>
            rows.Cast<TreeData>().SelectMany(r => r is TreeNode n ? Elements(n.Children) : new[] { r });

        /// <summary>
        /// Matches on the end of the name so an id is enough; Single throws if no element, or more
        /// than one, ends that way.
        /// </summary>
        internal static TreeData Element(ProgramSetup p, string name) =>
            Elements(p.Field<TreeListView>("treeListViewData").Objects).Single(e => e.Row["AssembleName"].EndsWith(name));

        /// <summary>
        /// Flattens property groups the same way, down to plain name-value entries.
        /// </summary>
        internal static IEnumerable<PropertyNameValue> Properties(IEnumerable values) =>
            values.Cast<PropertyNameValue>().SelectMany(v => v is PropertyNameGroup g ? Properties(g.Children) : new[] { v });

        internal static void ShowProperties(ProgramSetup p, string element)
        {
            // Reveal with true also selects the row; pumping lets the selection reach the form
            // before Show Properties is clicked.
            p.Field<TreeListView>("treeListViewData").Reveal(Element(p, element), true);
            Application.DoEvents();
            p.Click("toolStripMenuItemShowProperties");
        }

        /// <summary>
        /// The viewer's renderer refuses every licence, so its elements are loaded as the viewer does
        /// once the renderer runs.
        /// </summary>
        private static HoopsViewControl LoadViewer(ProgramSetup p)
        {
            var hoops = p.Field<HoopsViewControl>("hoopsViewControl1");
            // The viewer ids of every element row in the tree, passed as the set to load.
            var ids = new HashSet<string>(Elements(p.Field<TreeListView>("treeListViewData").Objects).Select(e => e.AssembleId.HoopViewerId));
            hoops.LoadModels(Program._TheLoginModel.Client, p.Model.View, ids);
            return hoops;
        }
    }
}
