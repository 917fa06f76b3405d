/*
 * Builds the running program for one test. A fresh temporary folder holds a generated site file
 * and the data folder, and the environment variables and Program.DataLocation point there. The
 * static caches are emptied, then the login model, main model, main window and controller are
 * joined and the window is shown. Tests drive the program through OpenView, Pick and Click, which
 * call menu handlers and pump the message queue, and they read private window fields by
 * reflection. CloseMessageBoxes stops modal message boxes from blocking a test, and Dispose closes
 * the window under that guard before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using WelmeTec.Controllers;
using WelmeTec.Models;
using Xunit;

// Program's objects are statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelmeTec.Tests
{
    /// <summary>
    /// Joins Program's objects as Program.Main does, on a site and data folder that the test makes in
    /// a folder of its own, and shows the main window.
    /// </summary>
    internal class ProgramSetup : IDisposable
    {
        public const string SiteUri = "https://test-site.test";
        public const string User = "estimator@test-site.test";
        /// <summary>
        /// A new GUID for each instance gives every test its own folder, so saved settings and site
        /// files do not carry over between tests.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "welmetec-tests-" + Guid.NewGuid().ToString("N"));

        public ProgramSetup()
        {
            // The folder must exist before WriteSite writes the site file into it.
            Directory.CreateDirectory(Folder);
            // Both variables and DataLocation are pointed inside the test folder before any model
            // is created.
            Environment.SetEnvironmentVariable("ASSEMBLE_SITES", Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "local"));
            Program.DataLocation = Path.Combine(Folder, "data");
            // The static caches of project settings and logins are emptied so that entries loaded
            // by an earlier test are not reused.
            typeof(ProjectSettings).GetField("_ProjSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Assemble.Desktop.Common.Models.LoginParamsCache).GetField("_loginParamsList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            WriteSite();
            Program._TheLoginModel = new LoginModel();
            Program._TheWelmeTecModel = new WelmeTecModel();
            Program._TheFormWelmeTec = new FormWelmeTec();
            // The controller is not kept here; tests read it back from the window's _Controller
            // field.
            new WelmeTecController(Form, Form, Program._TheWelmeTecModel);
            Program._TheLoginModel.Attach(Form);
            Form.Show();
            // Pumping the queue lets the window finish showing before the test acts.
            Application.DoEvents();
        }

        public FormWelmeTec Form => Program._TheFormWelmeTec;
        public WelmeTecModel Model => (WelmeTecModel)Program._TheWelmeTecModel;

        /// <summary>
        /// A private field of the main window, e.g. one of its menu items or list views.
        /// </summary>
        public T Field<T>(string name) => (T)typeof(FormWelmeTec).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        public void Click(string menuItem)
        {
            // The click handlers run synchronously, and DoEvents then runs anything they queued on
            // the window.
            Field<ToolStripMenuItem>(menuItem).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Picks the entry of the Projects or Views menu with this text, as a click on it does.
        /// </summary>
        public void Pick(string menu, string text)
        {
            // Single throws when no entry, or more than one, has this text, so a missing project
            // or view fails at once.
            var item = Field<ToolStripMenuItem>(menu).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == text);
            // The handler named after the menu is called directly, with event args that name the
            // entry as the clicked item.
            typeof(FormWelmeTec).GetMethod(menu + "_DropDownItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { item, new ToolStripItemClickedEventArgs(item) });
            Application.DoEvents();
        }

        /// <summary>
        /// Signs in to the test site, then opens the project and the view.
        /// </summary>
        public void OpenView(string view = "By Level", string project = "Riverside")
        {
            // The steps keep this order: sign in, then the project, then the view, which is looked
            // up by its text among the Views menu entries.
            Program._TheLoginModel.Login(SiteUri);
            Pick("projectsToolStripMenuItem", project);
            Pick("viewsToolStripMenuItem", view);
        }

        /// <summary>
        /// Runs the action while a timer closes every message box it shows; returns their texts.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action)
        {
            var texts = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and a modal message box keeps pumping
            // messages, so ticks still arrive while the action waits on a box.
            var timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Boxes are found by type name and copied to a list first, because closing a form
                // changes Application.OpenForms during the loop.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    // The box's private string fields that are not empty are taken as its texts.
                    texts.AddRange(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)).Where(t => !string.IsNullOrEmpty(t)));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                // The timer is stopped in finally so it does not go on closing boxes after the
                // action ends, even when the action throws.
                timer.Stop();
            }
            return texts;
        }

        private static Dictionary<string, object> Prop(string id, string type, string source, string group, bool isType = false, bool isAssemble = false)
        {
            // Numeric properties get DataType float and all others string. Only Area gets the unit
            // m2, and underscores in the id become spaces in the name.
            return new Dictionary<string, object>() { { "Id", id }, { "Name", id.Replace('_', ' ') }, { "Type", type }, { "DataType", type == "numeric" ? "float" : "string" },
                { "Unit", id == "Area" ? "m2" : "" }, { "Source", source }, { "ParameterGroup", group }, { "IsTypeProperty", isType }, { "IsAssemble", isAssemble } };
        }

        private static Dictionary<string, string> Element(int sourceId, int documentId, string category, string family, string type, string level, string area)
        {
            // AssembleName joins the family and the id, so an empty family gives ' [1003]' with a
            // leading space. TakeoffQuantity repeats the area, and Type and TypeName start out
            // equal.
            return new Dictionary<string, string>() { { "SourceId", sourceId.ToString() }, { "SourceDocumentId", documentId.ToString() }, { "AssembleName", $"{family} [{sourceId}]" },
                { "CategoryName", category }, { "FamilyName", family }, { "Type", type }, { "TypeName", type }, { "Level", level }, { "Area", area }, { "Comments", "" },
                { "TakeoffQuantity", area }, { "TakeoffUnitAbbreviation", "m2" }, { "Assigned_to_Sage_AssembleProperty", "No" } };
        }

        /// <summary>
        /// Project 1 "Riverside" with a view grouped by level (11) and an ungrouped one (12) that
        /// leaves out level 3; project 2 "Empty" without views; two model versions, 101 and 102.
        /// </summary>
        private void WriteSite()
        {
            // Both model versions share one property list; the numeric ones are TakeoffQuantity,
            // SourceId, SourceDocumentId and Area.
            var properties = new List<object>()
            {
                Prop("AssembleName", "string", "assembleRevitComputed", "Assemble", isAssemble: true),
                Prop("TakeoffQuantity", "numeric", "assembleRevitComputed", "Assemble", isAssemble: true),
                Prop("Assigned_to_Sage_AssembleProperty", "string", "Custom", "Custom"),
                Prop("SourceId", "numeric", "assembleRevitComputed", "Identity"),
                Prop("SourceDocumentId", "numeric", "assembleRevitComputed", "Identity"),
                Prop("CategoryName", "string", "assembleRevitComputed", "Identity"),
                Prop("FamilyName", "string", "BIM", "Identity Data", isType: true),
                Prop("Type", "string", "BIM", "Identity Data", isType: true),
                Prop("TypeName", "string", "BIM", "Identity Data", isType: true),
                Prop("Level", "string", "BIM", "Constraints"),
                Prop("Area", "numeric", "BIM", "Dimensions"),
                Prop("Comments", "string", "BIM", "Identity Data"),
            };
            // Each view selects both models, 21 on active version 101 and 22 on 102. The tests'
            // ids read model:source:document, so 21:1001:1 is element 1001 of model 21.
            var models = new[] { new { ModelId = 21, ActiveVersionId = 101 }, new { ModelId = 22, ActiveVersionId = 102 } };
            var columns = new[] { new { Id = "Level", Type = "string" }, new { Id = "Area", Type = "numeric" } };
            // The By Level view groups by the Level property. The Flat view instead has a rule
            // that excludes Level 3 elements of version 101, which leaves out element 1004.
            var site = new
            {
                User,
                Projects = new[] { new { Id = 1, ProjectName = "Riverside", OrganizationId = 7, IsArchived = false }, new { Id = 2, ProjectName = "Empty", OrganizationId = 7, IsArchived = false } },
                Views = new object[]
                {
                    new { Id = 11, Name = "By Level", ProjectId = 1, SelectedModels = models, Grouping = new { Id = 31, Name = "Level", Properties = new[] { "Level" } }, AdditionalColumns = columns },
                    new { Id = 12, Name = "Flat", ProjectId = 1, SelectedModels = models, AdditionalColumns = columns,
                        VisibilityRules = new { Rules = new[] { new { VersionId = 101, PropertyId = "Level", PropertyType = "Text", IsExcluded = true, Conditions = new[] { new { Operator = "EqualTo", Value = "Level 3" } } } } } },
                },
                ModelVersions = new[]
                {
                    new { Id = 101, Properties = properties, Elements = new[] {
                        Element(1001, 1, "Walls", "Basic Wall", "Generic 200mm", "Level 1", "12.5416666667"),
                        Element(1002, 1, "Walls", "Basic Wall", "Generic 200mm", "Level 2", "9"),
                        Element(1003, 1, "Doors", "", "Single 915", "Level 1", "-2147483648"),
                        Element(1004, 1, "Walls", "Basic Wall", "Generic 200mm", "Level 3", "4.5") } },
                    new { Id = 102, Properties = properties, Elements = new[] {
                        Element(2001, 2, "Walls", "Basic Wall", "Exterior Brick", "Level 1", "20.0333333333") } },
                },
            };
            // JavaScriptSerializer writes the anonymous objects with their property names as JSON
            // keys, which is the text a test edits by string replace.
            File.WriteAllText(Path.Combine(Folder, "test-site.test.json"), new JavaScriptSerializer().Serialize(site));
        }

        /// <summary>
        /// Closing runs inside CloseMessageBoxes so that any box shown while closing is dismissed
        /// instead of blocking. The folder, with the site file and data, is deleted recursively
        /// only after the window is disposed.
        /// </summary>
        public void Dispose()
        {
            // Selection changes still queued run first, while the window can still answer them.
            CloseMessageBoxes(() =>
            {
                Application.DoEvents();
                Form.Close();
                Form.Dispose();
            });
            Directory.Delete(Folder, true);
        }
    }
}
