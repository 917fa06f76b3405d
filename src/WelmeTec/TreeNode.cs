/*
 * Branch node in the tree that holds child rows and has no AssembleId: the id is cleared during
 * construction, and reading AssembleId throws.
 */
namespace WelmeTec
{
    using Assemble.Desktop.Common.Models;
    using System.Collections.Generic;

    internal class TreeNode : TreeData
    {
        public List<TreeData> Children { get; }
        /// <summary>
        /// Hides TreeData.Chckd, so code that holds the node as a TreeData reads the base bool
        /// instead.
        /// </summary>
        public bool? Chckd { get; set; }

        public TreeNode(Dictionary<string, string> row, TreeData parent) : base(row, parent, null)
        {
            Children = new List<TreeData>();
            Chckd = false;
        }

        internal void AddChild(TreeData tn)
        {
            Children.Add(tn);
        }
        protected override AssembleId GetAssembleId()
        {
            throw new WelmeTecException("Request for ID for TreeNode invalid");
        }

        protected override void SetAssembleId(Dictionary<string, string> row, Assemble.Public.Data.Projects.FederatedView view)
        {
            _AssembleId = null;
        }
    }
}
