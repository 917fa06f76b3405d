/*
 * Takeoff data contract in which projects, takeoff objects and project settings travel as strings,
 * and ids as strings or string lists. Besides queries it covers drill-down by guid, caching by
 * type id, used-count updates, clearing assignment counts per project, and Ping with a test
 * string.
 */
using System.Collections.Generic;
namespace pelriNex
{
    public interface IRalritraTakeoffIPCInterface
    {
        string GetAllProjects();
        bool IsProjectExisting(string tkoProjectId);
        string GetAssembleTakeOffObject(string id);
        void DrillDown(string guid);
        string GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection, List<string> tkoIdCollection, string tkoProjectId);
        void CacheTakeoffObjects(ICollection<string> tkoTypeIdCollection);

        string GetActiveProjectSettings();
        void SetActiveProjectSettings(string projectSettings);
        void UpdateUsedTakeOffObjectCount(string tkoId, short count, short absolute);
        void UpdateUsedComplete();
        void ClearAssignmentCount(string projectId);
        void Ping(string testString);
    }
}
