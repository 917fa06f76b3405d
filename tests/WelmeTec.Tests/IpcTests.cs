/*
 * Drives the object the IPC channel serves through the calls the takeoff program makes, each test
 * inside a ProgramSetup that is disposed when the test ends. Results come back as JSON strings,
 * which the tests read with JavaScriptSerializer. Message boxes the calls show are captured by
 * ProgramSetup.CloseMessageBoxes, which returns their texts so they can be asserted. Most tests
 * call OpenView first and then set a takeoff mapping for the one wall type before asking for
 * takeoff objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using BrightIdeasSoftware;
using pelriNex;
using Xunit;

namespace WelmeTec.Tests
{
    /// <summary>
    /// The calls the takeoff program makes, on the object the IPC channel serves.
    /// </summary>
    public class IpcTests
    {
        private const string Walls = "Walls:::Basic Wall:::Generic 200mm";
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own interface
        /// object; login state lives in the static Program._TheLoginModel instead.
        /// </summary>
        private readonly RalritraTakeoffIPCInterface _Ipc = new RalritraTakeoffIPCInterface();

        private static string Json(object o) => new JavaScriptSerializer().Serialize(o);

        /// <summary>
        /// Names are built from the ids, so (9, 0) gives "P9" and "V0", which the not-found
        /// messages below quote.
        /// </summary>
        private static string ProjectSettingJson(int projectId, int viewId) =>
            Json(new ProjectSetting(new LoginParams(ProgramSetup.SiteUri, ProgramSetup.User), projectId, "P" + projectId, viewId, "V" + viewId));

        /// <summary>
        /// Replaces the wall type's mapping with one entry per id. An id the elements don't have,
        /// such as "Bogus", is what later brings up the missing-mapping message.
        /// </summary>
        private static void Map(ProgramSetup p, params string[] propertyIds) =>
            p.Model.SetTakeoffMapping(Walls, propertyIds.Select(id => new PropertyNameValue(id, id, "")).ToList());

        /// <summary>
        /// Sorted, so the assertions don't depend on the order of the selection.
        /// </summary>
        private static List<long> SelectedSourceIds(ProgramSetup p) =>
            p.Field<TreeListView>("treeListViewData").SelectedObjects.Cast<TreeData>().Select(t => t.AssembleId.SourceId).OrderBy(i => i).ToList();

        [Fact]
        public void GetAllProjectsAndIsProjectExisting()
        {
            using (var p = new ProgramSetup())
            {
                string projects = null;
                // Before login the call shows one box and still returns an empty JSON array.
                Assert.Equal(new[] { "Login before using eTakeoff Bridge" }, ProgramSetup.CloseMessageBoxes(() => projects = _Ipc.GetAllProjects()));
                Assert.Equal("[]", projects);
                Program._TheLoginModel.Login(ProgramSetup.SiteUri);
                // The Id is serialized as a string.
                Assert.Equal("[{\"Id\":\"1\",\"Name\":\"Riverside\"},{\"Id\":\"2\",\"Name\":\"Empty\"}]", _Ipc.GetAllProjects());
                Assert.False(_Ipc.IsProjectExisting("9"));
                Assert.Null(p.Model.Project);
                // A remote call comes on a thread of its own; the window is changed on its thread.
                Control.CheckForIllegalCrossThreadCalls = true;
                var remote = Task.Run(() => _Ipc.IsProjectExisting("1"));
                // Waiting on Result instead would block the UI thread, so nothing the call hands
                // to that thread could run; DoEvents pumps those messages until the task ends.
                while (!remote.IsCompleted)
                {
                    Application.DoEvents();
                }
                // The flag is static for the whole process, so it is turned off again before the
                // asserts.
                Control.CheckForIllegalCrossThreadCalls = false;
                // The first call for project 1 returns false but still loads the project; the
                // repeat call, with the project loaded, returns true.
                Assert.False(remote.Result);
                Assert.Equal("Riverside", p.Model.Project.ProjectName);
                Assert.True(_Ipc.IsProjectExisting("1"));
            }
        }

        [Fact]
        public void SetAndGetActiveProjectSettings()
        {
            using (var p = new ProgramSetup())
            {
                _Ipc.SetActiveProjectSettings(ProjectSettingJson(1, 12));
                // The settings read back carry the names looked up on the site ("Riverside",
                // "Flat"), not the "P1" and "V12" that were sent.
                var active = new JavaScriptSerializer().Deserialize<ProjectSetting>(_Ipc.GetActiveProjectSettings());
                Assert.Equal(new object[] { ProgramSetup.SiteUri, ProgramSetup.User, 1, "Riverside", 12, "Flat" },
                    new object[] { active.LoginParams.URI, active.LoginParams.UserName, active.ProjectID, active.ProjectName, active.ViewID, active.ViewName });
                Assert.NotEmpty(p.Field<TreeListView>("treeListViewData").Objects.Cast<object>());

                Exception refused = null;
                // Record.Exception catches the throw inside CloseMessageBoxes, so the box texts
                // are still returned and hold the same message.
                var boxes = ProgramSetup.CloseMessageBoxes(() => refused = Record.Exception(() => _Ipc.SetActiveProjectSettings(ProjectSettingJson(9, 0))));
                Assert.Equal("Project:P9 Id:9 not found in Site:" + ProgramSetup.SiteUri, refused?.Message);
                Assert.Contains(refused.Message, boxes);

                // An unknown view in a known project only shows a box; any throw here would fail
                // the test.
                boxes = ProgramSetup.CloseMessageBoxes(() => _Ipc.SetActiveProjectSettings(ProjectSettingJson(1, 99)));
                Assert.Equal(new[] { "View:V99 Id:99 not found in Site:" + ProgramSetup.SiteUri }, boxes);
            }
        }

        [Fact]
        public void CachedTakeoffObjectIsGivenAsJson()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView();
                Map(p, "Area", "Level");
                // The tests pair an id such as 21:1002:1 with the tree element whose source id is
                // 1002.
                _Ipc.CacheTakeoffObjects(new List<string>() { "21:1001:1", "21:1002:1" });
                string json = _Ipc.GetAssembleTakeOffObject("21:1001:1");
                var taken = new JavaScriptSerializer().Deserialize<AssembleTakeoffObject>(json);
                Assert.Equal(new[] { "21:1001:1", "1", "Riverside", Walls }, new[] { taken.Id, taken.ProjectId, taken.ProjectName, taken.TypeId });
                // Variables follow the mapping's order. Level has an empty unit, so its text ends
                // in a space.
                Assert.Equal(new[] { "Area=12.5417 m2", "Level=Level 1 " }, taken.TakeoffVariableCollection.Select(v => $"{v.Name}={v.Quantity} {v.UnitOfMeasurement}"));
                // Serializing again gives the same string, so the JSON has exactly
                // AssembleTakeoffObject's members, in the same order.
                Assert.Equal(json, Json(taken));
                // An id that was never cached gives an empty string, not JSON.
                Assert.Equal("", _Ipc.GetAssembleTakeOffObject("21:9999:1"));
            }
        }

        [Fact]
        public void UnusedTakeoffObjectsAreSelected()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView();
                Map(p, "Area");
                var unused = new JavaScriptSerializer().Deserialize<List<AssembleTakeoffObject>>(
                    _Ipc.GetAllUnusedTakeoffObjects(new List<string>() { Walls }, new List<string>() { "21:1001:1" }, "1"));
                // 21:1001:1 was passed as used, so it is left out; the unused objects are also
                // selected in the tree.
                Assert.Equal(new[] { "21:1002:1", "21:1004:1" }, unused.Select(a => a.Id).OrderBy(i => i));
                Assert.Equal(new long[] { 1002, 1004 }, SelectedSourceIds(p));

                Map(p, "Area", "Bogus");
                // Mapping a property the elements lack lists each missing pair as type->property.
                var boxes = ProgramSetup.CloseMessageBoxes(() => _Ipc.GetAllUnusedTakeoffObjects(new List<string>() { Walls }, new List<string>(), "1"));
                Assert.Contains(boxes, b => b.StartsWith("Unable to find the following eTakeoff type property mappings") && b.Contains(Walls + "->Bogus"));

                string other = null;
                // Project "2" is not the project loaded by OpenView, so the call refuses with a
                // box and returns an empty array.
                boxes = ProgramSetup.CloseMessageBoxes(() => other = _Ipc.GetAllUnusedTakeoffObjects(new List<string>() { Walls }, new List<string>(), "2"));
                Assert.Equal(new[] { "The current eTakeoff Project is not configured for the selected Assemble project." }, boxes);
                Assert.Equal("[]", other);
            }
        }

        [Fact]
        public void UsedObjectsAreAssignedThenCleared()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView();
                _Ipc.UpdateUsedTakeOffObjectCount("21:1001:1", 1, 1);
                _Ipc.UpdateUsedTakeOffObjectCount("22:2001:2", 1, 1);
                _Ipc.UpdateUsedComplete();
                Func<string, TreeData> element = id => p.Model.GetTreeData(new AssembleId(id));
                // Assigned changes at once, but the row's _AssignedToSage column shows "Yes" only
                // after a refresh, for elements of either type.
                Assert.True(element("21:1001:1").Assigned);
                Assert.False(element("21:1002:1").Assigned);
                p.Click("refreshToolStripMenuItem");
                Assert.Equal(new[] { "Yes", "No", "Yes" }, new[] { "21:1001:1", "21:1002:1", "22:2001:2" }.Select(id => element(id).Row[WelmeTec.Models.WelmeTecModel._AssignedToSage]));

                // Clears the flags for project 1; the column again changes only after the refresh.
                _Ipc.ClearAssignmentCount("1");
                Assert.False(element("21:1001:1").Assigned);
                p.Click("refreshToolStripMenuItem");
                Assert.Equal("No", element("22:2001:2").Row[WelmeTec.Models.WelmeTecModel._AssignedToSage]);
            }
        }

        [Fact]
        public void AssignmentUpdatesAreRefused()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView();
                // With no counts reported first, completion throws; Assert.Throws needs exactly
                // Exception, so a derived type would fail.
                Assert.Throws<Exception>(() => _Ipc.UpdateUsedComplete());
                // A used count of 2 or 0 is refused here; 1 is the value the earlier test accepts.
                Assert.Throws<WelmeTecException>(() => _Ipc.UpdateUsedTakeOffObjectCount("21:1001:1", 2, 1));
                Assert.Throws<WelmeTecException>(() => _Ipc.UpdateUsedTakeOffObjectCount("21:1001:1", 0, 1));
            }
        }

        [Fact]
        public void DrillDownSelectsOneElement()
        {
            using (var p = new ProgramSetup())
            {
                p.OpenView();
                // Drilling down replaces the selection with only that element.
                _Ipc.DrillDown("21:1004:1");
                Assert.Equal(new long[] { 1004 }, SelectedSourceIds(p));
            }
        }

        [Fact]
        public void ProtectedTextIsGivenBackOnlyWithItsEntropy()
        {
            string pelriNexProtected = pelriNex.DataProtectionExtensions.Protect("s3cret!pw", "entropy");
            Assert.Equal("s3cret!pw", pelriNex.DataProtectionExtensions.Unprotect(pelriNexProtected, "entropy"));
            // Assert.Throws requires the plain Exception type here, while the login class's check
            // below uses ThrowsAny, which also accepts derived types.
            Assert.StartsWith("Unable to decrypt", Assert.Throws<Exception>(() => pelriNex.DataProtectionExtensions.Unprotect(pelriNexProtected, "other")).Message);

            // The login models have their own DataProtectionExtensions, which is checked with the
            // same text and entropy.
            string loginProtected = Assemble.Desktop.Login.Models.DataProtectionExtensions.Protect("s3cret!pw", "entropy");
            Assert.Equal("s3cret!pw", Assemble.Desktop.Login.Models.DataProtectionExtensions.Unprotect(loginProtected, "entropy"));
            Assert.StartsWith("Unable to decrypt", Assert.ThrowsAny<Exception>(() => Assemble.Desktop.Login.Models.DataProtectionExtensions.Unprotect(loginProtected, "other")).Message);
        }
    }
}
