/*
 * Checks model rules against the running program that ProgramSetup builds. Row cleansing, takeoff
 * types and valid ids are tested with a view of the test site open, and the private tree load is
 * reached by reflection. Saved settings and the login cache are also covered, as are the equality
 * and hashing of updates, logins and element ids. Tests that need the program build a fresh
 * ProgramSetup in a using block, so each gets its own folder and window, disposed at the end.
 * Where a static cache is cleared by reflection, the next read has to come from storage, which is
 * how saving is tested.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assemble.Desktop.Common;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using BrightIdeasSoftware;
using WelmeTec.Controllers;
using WelmeTec.Models;
using Xunit;

namespace WelmeTec.Tests
{
    /// <summary>
    /// The rules the program's jobs rest on: row cleansing, takeoff types, the tree load, saved
    /// settings, the site cache and element ids.
    /// </summary>
    public class ModelRuleTests
    {
        [Fact]
        public void CleanseRowDataStripsKeySuffixesAndCleansesNumericValues()
        {
            using (var p = new ProgramSetup())
            {
                // The call runs with the By Level view of the test site open, where Area and
                // TakeoffQuantity are numeric properties and Level is a string one.
                p.OpenView();
                var row = p.Model.CleanseRowData(new Dictionary<string, string>()
                {
                    { "Area:::101", "3.14159265" }, { "TakeoffQuantity", "0.000123456789" }, { "SourceId", "-2147483648.0" },
                    { "SourceDocumentId", "9.0" }, { "Level", "1.23456789" }, { "Unknown-1", "2.718281828" }, { "Comments:12", null },
                });
                // A ':::' or ':' suffix is stripped from each key. Numbers keep six significant
                // digits: 3.14159265 becomes 3.14159 and 0.000123456789 rounds to 0.000123457.
                // SourceId -2147483648.0 becomes the marker <MV>, SourceDocumentId, Level and
                // Unknown-1 come back unchanged, and a null value stays null.
                Assert.Equal(new Dictionary<string, string>()
                {
                    { "Area", "3.14159" }, { "TakeoffQuantity", "0.000123457" }, { "SourceId", "<MV>" },
                    { "SourceDocumentId", "9.0" }, { "Level", "1.23456789" }, { "Unknown-1", "2.718281828" }, { "Comments", null },
                }, row);
                // A sign or a decimal comma is not a digit.
                Assert.Equal("-2.50000", p.Model.CleanseRowData(new Dictionary<string, string>() { { "Area", "-2.5" } })["Area"]);
                // The current culture is saved and restored in finally, because tests share one
                // process and a left-over de-DE culture would change how later tests parse
                // numbers.
                var culture = CultureInfo.CurrentCulture;
                try
                {
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    // Under de-DE the comma is the decimal separator, so -1234567,5 is read as
                    // -1234567.5 and rounded to six significant digits, giving -1234570 with no
                    // group separator.
                    Assert.Equal("-1234570", p.Model.CleanseRowData(new Dictionary<string, string>() { { "Area", "-1234567,5" } })["Area"]);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // Keys with four colons, or with other punctuation such as a space and
                // parentheses, are refused rather than passed through.
                Assert.Throws<WelmeTecException>(() => p.Model.CleanseRowData(new Dictionary<string, string>() { { "Area::::101", "1" } }));
                Assert.Throws<WelmeTecException>(() => p.Model.CleanseRowData(new Dictionary<string, string>() { { "Area (m2)", "1" } }));
            }
        }

        [Fact]
        public void TakeoffTypeLeavesOutBlankFamilyAndTakesTypeAsThePropertyPane()
        {
            using (var p = new ProgramSetup())
            {
                string site = Path.Combine(p.Folder, "test-site.test.json");
                // Before the view opens, the site file is edited so that element 2001's TypeName
                // differs from its Type and the door's Type is empty. Each pattern includes its
                // quoted key, so it matches only that key and not TypeName or a property entry.
                File.WriteAllText(site, File.ReadAllText(site).Replace("\"TypeName\":\"Exterior Brick\"", "\"TypeName\":\"Brick 300\"").Replace("\"Type\":\"Single 915\"", "\"Type\":\"\""));
                p.OpenView();
                // The door has an empty family and an empty Type, so its takeoff type is the
                // category plus its TypeName. Its name starts with a space because Element joins
                // the empty family with ' [1003]'.
                Assert.Equal("Doors:::Single 915", ProgramJobTests.Element(p, " [1003]").Row["TakeoffType"]);
                // When both are present, Type wins over TypeName: the wall shows Exterior Brick,
                // not Brick 300.
                Assert.Equal("Walls:::Basic Wall:::Exterior Brick", ProgramJobTests.Element(p, "[2001]").Row["TakeoffType"]);
                ProgramJobTests.ShowProperties(p, "[2001]");
                // The property pane must show the same TakeoffType as the row.
                Assert.Equal("Walls:::Basic Wall:::Exterior Brick", ProgramJobTests.Properties(p.Field<TreeListView>("treeListViewProperties").Objects).Single(v => v.PropertyId == "TakeoffType").PropertyValue);
            }
        }

        [Fact]
        public void TreeLoadStopsAtUnknownRowType()
        {
            // GetTreeGrid is private, so it is called by reflection on a bare model with empty
            // lists and an empty set.
            var getTreeGrid = typeof(WelmeTecModel).GetMethod("GetTreeGrid", BindingFlags.NonPublic | BindingFlags.Instance);
            var row = new Dictionary<string, string>() { { "tree_level", "0" }, { "RowType", "total" }, { "CategoryName", "Walls" }, { "FamilyName", "" }, { "Type", "Generic" } };
            // MethodInfo.Invoke wraps whatever the method throws in a TargetInvocationException,
            // so the WelmeTecException for the unknown RowType 'total' is checked as the inner
            // exception.
            var error = Assert.Throws<TargetInvocationException>(() => getTreeGrid.Invoke(new WelmeTecModel(), new object[] { new List<TreeData>(), new List<TreeNode>(), new HashSet<string>(), row }));
            Assert.IsType<WelmeTecException>(error.InnerException);
        }

        [Fact]
        public void ProjectSettingsIgnoreInvalidReplaceSimilarAndKeepTenNewestFirst()
        {
            using (new ProgramSetup())
            {
                var login = new LoginParams(ProgramSetup.SiteUri, ProgramSetup.User);
                // A project name of only whitespace is not saved at all.
                ProjectSettings.SetProjectSetting(new ProjectSetting(login, 1, " ", 11, "View"));
                Assert.Empty(ProjectSettings.GetProjectSettings());
                for (int i = 1; i <= 12; i++)
                {
                    ProjectSettings.SetProjectSetting(new ProjectSetting(login, i, "Project " + i, 10 + i, "View"));
                }
                // Project 5 under the upper-cased site URI counts as the same entry, so it
                // replaces the old one and moves to the front. The loop leaves 12 down to 3, which
                // is ten entries with 1 and 2 dropped; moving 5 to the front gives the expected
                // order.
                ProjectSettings.SetProjectSetting(new ProjectSetting(new LoginParams(ProgramSetup.SiteUri.ToUpper(), ProgramSetup.User), 5, "Renamed", 15, "View"));
                var expected = new[] { 5, 12, 11, 10, 9, 8, 7, 6, 4, 3 };
                Assert.Equal(expected, ProjectSettings.GetProjectSettings().Select(s => s.ProjectID));
                Assert.Equal("Renamed", ProjectSettings.GetProjectSettings()[0].ProjectName);
                // Clearing the static cache makes the next read load from storage, which shows the
                // list was saved in this order.
                typeof(ProjectSettings).GetField("_ProjSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                Assert.Equal(expected, ProjectSettings.GetProjectSettings().Select(s => s.ProjectID));
            }
        }

        [Fact]
        public void LoginParamsCacheKeepsOneEntryPerSiteNewestFirst()
        {
            using (new ProgramSetup())
            {
                LoginParamsCache.AddEntry(new LoginParams("https://a.test/", "one@a.test"));
                LoginParamsCache.AddEntry(new LoginParams("https://b.test", "two@b.test"));
                // This URI differs from the first only in case and trailing slash, so it replaces
                // that entry and takes the front, with the newer user name.
                LoginParamsCache.AddEntry(new LoginParams("https://A.test", "three@a.test"));
                // The cache is cleared so the list is read back from storage.
                typeof(LoginParamsCache).GetField("_loginParamsList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                Assert.Equal(new[] { "https://A.test three@a.test", "https://b.test two@b.test" }, LoginParamsCache.GetLoginParams().Select(l => l.URI + " " + l.UserName));
            }
        }

        [Fact]
        public void EqualUpdatesAndLoginsHashAlike()
        {
            var update = new AssembleUpdate();
            update.Add("Area", "1");
            update.Add("Level", "Level 1");
            var other = new AssembleUpdate();
            other.Add("LEVEL", "Level 1");
            other.Add("area", "1");
            var changed = new AssembleUpdate();
            changed.Add("Area", "2");
            // Equality ignores both key case and the order in which keys were added.
            Assert.Equal(update, other);
            Assert.Equal(update.GetHashCode(), other.GetHashCode());
            // A changed value gives a different hash for these two updates.
            Assert.NotEqual(update.GetHashCode(), changed.GetHashCode());
            // Login hashes ignore the case of both the URI and the user name.
            Assert.Equal(new LoginParams("https://a.test", "One@a.test").GetHashCode(), new LoginParams("https://A.test", "one@a.test").GetHashCode());
        }

        [Fact]
        public void AssembleIdParsesAndIgnoresVersionInEquality()
        {
            // A text id reads as model:source:document, and the version is 0 when the id is
            // parsed.
            var id = new AssembleId("3:-12:7");
            Assert.Equal((3L, -12L, 7L, 0L), (id.ModelId, id.SourceId, id.SourceDocumentId, id.ModelVersionId));
            // The constructor takes version, model, document and source in that order, as the
            // ToString and equality checks show: 5 is the version and -12 the source.
            var versioned = new AssembleId(5, 3, 7, -12);
            // These are equal despite version 5 against 0, because equality and the hash leave the
            // version out.
            Assert.Equal(id, versioned);
            Assert.Equal(id.GetHashCode(), versioned.GetHashCode());
            Assert.NotEqual(id, new AssembleId(5, 3, 8, -12));
            Assert.Equal("3:-12:7", versioned.ToString());
            // Text with only two parts, or with a part that is not a number, is refused.
            Assert.Throws<AssembleDesktopException>(() => new AssembleId("3:12"));
            Assert.Throws<AssembleDesktopException>(() => new AssembleId("3:x:7"));
        }

        [Fact]
        public void ValidUnusedIdsAreThoseOfTheLoadedView()
        {
            using (var p = new ProgramSetup())
            {
                // The Flat view excludes Level 3 of version 101, which is element 1004.
                p.OpenView("Flat");
                // Element 1004 is hidden in this view and 2001 belongs to model 22, not 21, so
                // only two of the four ids stay valid. The result is sorted so the check does not
                // depend on its order.
                var ids = p.Field<IWelmeTecController>("_Controller").GetValidUnusedIDs(new List<string>() { "21:1001:1", "21:1004:1", "22:2001:2", "21:2001:2" });
                Assert.Equal(new[] { "21:1001:1", "22:2001:2" }, ids.Select(i => i.ToString()).OrderBy(s => s));
            }
        }
    }
}
