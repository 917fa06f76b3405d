/*
 * One row of tree data, stored as a case-insensitive copy of its column dictionary together with a
 * link to its parent row. The AssembleId is built during construction through a virtual hook, so
 * subclasses can change how it is made or whether it exists. Id and TreeLevel read fixed columns
 * from Row.
 */
using Assemble.Desktop.Common.Models;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;
using System;
using NLog;

namespace WelmeTec
{
    public class TreeData
    {
        protected AssembleId _AssembleId;

        public Dictionary<string,string> Row { get; }

        public AssembleId AssembleId => GetAssembleId();

        public TreeData Parent { get; }
        public bool Visible { get; set; }= true;
        public bool Chckd { get; set; }
        public bool Assigned 
        { 
            get; 
            internal set; 
        }

        public string Id => Row["Id"];

        public string TreeLevel => Row["tree_level"];

        public TreeData(Dictionary<string, string> row, TreeData parent, FederatedView view = null)
        {
            // Runs before Row is assigned, so overrides must work from the raw row argument and
            // not from Row.
            SetAssembleId(row, view);
            Row = new Dictionary<string, string>(row, StringComparer.OrdinalIgnoreCase);            
            Parent = parent;
            string isAssignedToSage;
            // Any case of "yes" marks the row as assigned, and a missing column leaves Assigned
            // false.
            if (Row.TryGetValue("Assigned_to_Sage_AssembleProperty", out isAssignedToSage))
            {                
                Assigned = String.Equals(isAssignedToSage, "yes", StringComparison.CurrentCultureIgnoreCase);
            }

        }

        protected virtual AssembleId GetAssembleId() => _AssembleId;

        protected virtual void SetAssembleId(Dictionary<string, string> row, FederatedView view)
        {
            _AssembleId = new AssembleId(row, view);
        }
    }
}
