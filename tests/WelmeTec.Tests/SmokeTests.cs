using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WelmeTec.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void OpensGroupedView()
        {
            using (var p = new ProgramSetup())
            {
                var boxes = ProgramSetup.CloseMessageBoxes(() => { Program._TheLoginModel.Login(ProgramSetup.SiteUri); p.Pick("projectsToolStripMenuItem", "Empty"); });
                Assert.Contains(boxes, b => b.StartsWith("No views found for project"));
                p.Pick("projectsToolStripMenuItem", "Riverside");
                p.Pick("viewsToolStripMenuItem", "By Level");
                var tree = p.Field<BrightIdeasSoftware.TreeListView>("treeListViewData");
                Assert.Equal(new[] { "Level 1", "Level 2", "Level 3" }, tree.Objects.Cast<TreeNode>().Select(n => n.Row["AssembleName"]));
            }
        }
    }
}
