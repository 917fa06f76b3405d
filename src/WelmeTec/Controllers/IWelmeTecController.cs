/*
 * Controller contract between the main view and its model: loading a viewer control, fetching tree
 * data by Assemble id or by viewer id string, showing properties, takeoff mappings, clipboard and
 * drag-drop data, unused takeoff object queries, and applying a saved project setting.
 * WelmeTecController implements it, mostly by passing the arguments straight on to IWelmeTecModel.
 */
using WelmeTec.Models;
using WelmeTec.Views;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using Assemble.Desktop.ViewerControl;
using Assemble.Public.Data;
using Assemble.Public.Data.Projects;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace WelmeTec.Controllers
{
    public interface IWelmeTecController
    {
        void LoadView(HoopsViewControl hoopsViewControl);
        TreeData GetTreeData(AssembleId id);
        TreeData GetTreeData(string hoopsViewId);
        void ShowProperties(HashSet<AssembleId> selectedIDs);
        void SetTakeoffMapping(string takeoffType, List<PropertyNameValue> mappings);
        Dictionary<string, List<string>> GetTakeoffTypeMappings();
        void CopyToClipBoard(IList selectedObjects);
        List<pelriNex.AssembleTakeoffObject> GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection, HashSet<AssembleId> tkoIdCollection, string tkoProjectId, HashSet<string> unmappedeTakeoffTypes, HashSet<string> invalidProperties);
        void Reset();
        void SetClient();
        void SetProjectSetting(ProjectSetting ps);
        IDataObject GetDragDropData(IList selectedObjects);
        HashSet<AssembleId> GetValidUnusedIDs(List<string> tkoIdCollection);
    }
}
