/*
 * Main data model contract and the observer that listens to it. Callers select a project and a
 * view by name or id, with view lookups taking LoginParams, then load the view into a
 * HoopsViewControl and query tree data, properties, takeoff mappings, clipboard and drag-drop data
 * and unused takeoff objects. Project, View and Projects expose the current selection.
 * IWelmeTecObserver receives seven callbacks; ViewChanged and ViewsChanged share
 * WelmeTecModelViewsEventArgs, and ProjectChanged and ProjectsChanged share
 * WelmeTecModelProjectsEventArgs.
 */
using pelriNex;
using Assemble.Desktop.Common.Models;
using Assemble.Public.Data;
using Assemble.Public.Data.Projects;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Assemble.Desktop.ViewerControl;
using Assemble.Desktop.Login.Models;

namespace WelmeTec.Models
{
    public interface IWelmeTecModel
    {
        void Attach(IWelmeTecObserver observer);
        void SetViewName(string viewName, LoginParams loginParams);
        /// <summary>
        /// WelmeTecController calls this only for a nonzero view id and treats
        /// InvalidOperationException as a view not found on the site.
        /// </summary>
        void SetViewId(int viewId, LoginParams loginParams);
        void LoadView(HoopsViewControl hoopsViewControl);
        TreeData GetTreeData(AssembleId id);
        TreeData GetTreeData(string hoopsViewerId);
        void ShowProperties(HashSet<AssembleId> selectedIDs);
        void SetTakeoffMapping(string takeoffType, List<PropertyNameValue> mappings);
        void SetProjectName(string projectName);
        IDataObject GetDragDropData(IList selectedObjects);
        /// <summary>
        /// WelmeTecController never passes 0 here and maps InvalidOperationException to a project
        /// not found on the site.
        /// </summary>
        void SetProjectId(int projectId);
        Dictionary<string, List<string>> GetTakeoffTypeMappings();
        void CopyToCliboard(IList selectedObjects);
        List<AssembleTakeoffObject> GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection, HashSet<AssembleId> tkoIdCollection, string tkoProjectId, HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties);
        HashSet<AssembleId> GetValidUnusedIDs(List<string> tkoIdCollection);
        void Reset();
        void SetClient(LoginParams loginParams);
        Project Project { get; }
        FederatedView View { get; }
        IEnumerable<Project> Projects { get; }
        void UpdateUsedComplete(HashSet<AssembleId> _UsedObjects, HashSet<AssembleId> _UnusedObjects);
        void ClearAssignmentToSageStatus();
    }

    public interface IWelmeTecObserver
    {
        void PropertiesChanged(IWelmeTecModel model, WelmeTecModelPropertyEventArgs e);
        void ViewChanged(IWelmeTecModel model, WelmeTecModelViewsEventArgs e);
        void ViewsChanged(IWelmeTecModel model, WelmeTecModelViewsEventArgs e);
        void GridDataChanged(IWelmeTecModel model, WelmeTecModelGridEventArgs e);
        void ColumnsChanged(IWelmeTecModel model, WelmeTecModelColumnEventArgs e);
        void ProjectChanged(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e);
        void ProjectsChanged(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e);
    }
}
