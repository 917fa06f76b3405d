/*
 * Exposes operations over remoting (it derives from MarshalByRefObject) to a remote caller:
 * listing projects, syncing the active login, project and view, caching takeoff objects and
 * reporting which ones are used. Each operation that needs an active project and view checks it
 * first through IsProjectAndViewSet. All model and form work runs on the UI thread through the
 * synchronous Control.Invoke. Results go back as JSON strings. Static state is shared across
 * calls, so call order matters. CacheTakeoffObjects must run before GetAssembleTakeOffObject can
 * find anything. A run of UpdateUsedTakeOffObjectCount calls fills the used and unused sets, and
 * UpdateUsedComplete then hands them to the model and clears them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using WelmeTec.Models;
using pelriNex;
using NLog;

namespace WelmeTec
{
  class RalritraTakeoffIPCInterface : MarshalByRefObject, IRalritraTakeoffIPCInterface
  {
                                                           
    /// <summary>
    /// Keyed by takeoff object id and replaced as a whole by each CacheTakeoffObjects call;
    /// GetAssembleTakeOffObject only reads it.
    /// </summary>
    private static Dictionary<string, AssembleTakeoffObject> _AssembleTakeoffObjectCache = new Dictionary<string, AssembleTakeoffObject>();
    /// <summary>
    /// Stay null until the first count of their kind arrives, and are set back to null by
    /// UpdateUsedComplete and ClearAssignmentCount.
    /// </summary>
    private static HashSet<AssembleId> _UsedObjects = null, _UnusedObjects = null;
    private static Logger _logger = LogManager.GetCurrentClassLogger();

    public string GetAllProjects()
    {
      try
      {
        var projs = new List<AssembleTakeoffProject>();

        if (Program._TheLoginModel.Client == null)
        {
          // When not logged in, the user gets a warning and the method still returns an empty JSON
          // list, "[]".
          Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec, "Login before using eTakeoff Bridge",
            "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand)));

        }
        else
          Program._TheWelmeTecModel.Projects?.ToList().ForEach(p => projs.Add(new AssembleTakeoffProject(p.Id.ToString(), p.ProjectName)));
        // MaxJsonLength is raised to Int32.MaxValue so a large result does not exceed the
        // serializer's default length limit and throw.
        return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(projs);
      }
      catch (Exception x)
      {
        _logger.Error(x);
        // Rethrows only the message as a plain Exception, so the caller gets the text but not the
        // original type or stack trace; the full exception is in the log.
        throw new Exception(x.Message);
      }
    }

    public bool IsProjectExisting(string tkoProjectId)
    {
      // With no active project the left side is null, which never equals an int, so lookup falls
      // through. A non-numeric id makes Int32.Parse throw here.
      if (Program._TheWelmeTecModel.Project?.Id == Int32.Parse(tkoProjectId))
      {
        return true;
      }

      // SingleOrDefault throws if more than one project has the same id string.
      var project = Program._TheWelmeTecModel.Projects?.SingleOrDefault(pr => pr.Id.ToString() == tkoProjectId);

      if (project == null)
      {
        return false;
      }

      // A known but inactive project becomes the active one, on the UI thread. This path still
      // returns false.
      Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheWelmeTecModel.SetProjectId(project.Id)));

      return false;
    }

    public string GetAssembleTakeOffObject(string id)
    {
      AssembleTakeoffObject assembleTakeoffObject;

      // Returns an empty string, not JSON, for an id that is not cached, including every id before
      // the first CacheTakeoffObjects call.
      if(!_AssembleTakeoffObjectCache.TryGetValue(id, out assembleTakeoffObject))
        return "";

      return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(assembleTakeoffObject);
    }


    public void DrillDown(string guid)
    {
      if (!IsProjectAndViewSet())
      {
        return;
      };

      Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheFormWelmeTec.DrillDown(guid)));
    }

    /// <summary>
    /// Shows a warning box as a side effect when it returns false; every caller returns right away
    /// in that case.
    /// </summary>
    private bool IsProjectAndViewSet()
    {
      if (Program._TheWelmeTecModel.Project == null || Program._TheWelmeTecModel.View == null)
      {
        Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec, "Set project/view before using eTakeoff Bridge",
          "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand)));

        return false;
      }
      return true;
    }

    public string GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection,
                                             List<string> tkoIdCollection,
                                             string       tkoProjectId)
    {
      try
      {
        var atoos = new List<AssembleTakeoffObject>();

        // Without a project and view, the result is an empty list, "[]".
        if (!IsProjectAndViewSet()) { return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(atoos); }

        // Compares the id in string form. An active id of 42 matches "42" but not "042".
        if (tkoProjectId != Program._TheWelmeTecModel.Project.Id.ToString())
        {
          Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec,
            "The current eTakeoff Project is not configured for the selected Assemble project.",
            "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
          return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(atoos);
        }

        var unMappedeTakeoffTypes = new HashSet<string>();
        var invalidProperties     = new HashSet<string>();

        // The lambda assigns the captured atoos and fills both sets. Invoke waits for it, so they
        // are complete before AlertMappingIssues and serialization run.
        Action<FormWelmeTec> unusedTakeoffObjectAction = f =>
        {
          atoos = f.GetAllUnusedTakeoffObjects(tkoTypeIdCollection, tkoIdCollection, tkoProjectId, unMappedeTakeoffTypes, invalidProperties);
        };

        Program._TheFormWelmeTec.Invoke(unusedTakeoffObjectAction, Program._TheFormWelmeTec);

        AlertMappingIssues(unMappedeTakeoffTypes, invalidProperties);

        return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(atoos);
      }
      catch (Exception x)
      {
        _logger.Error(x);
        throw new Exception(x.Message);
      }
    }

    public void CacheTakeoffObjects(ICollection<string> tkoTypeIdCollection)
    {
      try
      {
        if (!IsProjectAndViewSet()) { return; };
                                                                            
        var unMappedeTakeoffTypes = new HashSet<string>();
        var invalidProperties     = new HashSet<string>();

        Action<WelmeTecModel> cacheTakeoffObjectAction = m =>
        {
          // Replaces the whole cache, so objects from an earlier call that are not in this result
          // are no longer found.
          _AssembleTakeoffObjectCache = m.CacheTakeoffObjects(tkoTypeIdCollection, unMappedeTakeoffTypes, invalidProperties);
        };

        Program._TheFormWelmeTec.Invoke(cacheTakeoffObjectAction, Program._TheWelmeTecModel);

        AlertMappingIssues(unMappedeTakeoffTypes, invalidProperties);
      }
      catch (Exception x)
      {
        _logger.Error(x);
        throw new Exception(x.Message);
      }
    }

    /// <summary>
    /// Builds one combined warning from both sets, logs it and shows it in a single message box;
    /// nothing happens when both sets are empty.
    /// </summary>
    static private void AlertMappingIssues(HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties)
    {
      // Warn some things were not as expected in the project.

      StringWriter sw = null;

      if (unMappedeTakeoffTypes.Count() > 0)
      {
        // The writer is created only when there is something to report, so sw stays null when both
        // sets are empty. For example, one unmapped type and no invalid properties gives one
        // header line plus one type line.
        sw = sw ?? new StringWriter();
        sw.WriteLine("Unable to find the following eTakeoff type mappings in the project.");
        unMappedeTakeoffTypes.ToList().ForEach(t => sw.WriteLine(t));
      }

      if (invalidProperties.Count() > 0)
      {
        sw = sw ?? new StringWriter();
        sw.WriteLine("Unable to find the following eTakeoff type property mappings in the project.");
        invalidProperties.ToList().ForEach(p => sw.WriteLine(p));
      }

      if (sw != null)
      {
        _logger.Warn(sw);
        Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec, sw.ToString(),
          "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation)));
      }
    }

    public string GetActiveProjectSettings()
    {
      // With no active project or view, the ids go out as 0 and the names as null.
      return new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(
        new ProjectSetting(Program._TheLoginModel.LoginParams,
          Program._TheWelmeTecModel.Project?.Id ?? 0,
          Program._TheWelmeTecModel.Project?.ProjectName,
          Program._TheWelmeTecModel.View?.Id    ?? 0,
          Program._TheWelmeTecModel.View?.Name));
    }

    public void SetActiveProjectSettings(string projectSettings)
    {

      try
      {
        Program._TheFormWelmeTec.Invoke(new Action(() =>
        {
          Program._TheFormWelmeTec.Cursor = Cursors.WaitCursor;
        }));
        // The wait cursor is set before parsing, and the finally block restores it on every path,
        // including the early return for a null result.
        var ps = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Deserialize<ProjectSetting>(projectSettings);

        if (ps == null)
          return;

        // Switches the login and rebuilds the model's client only when the settings name a
        // different login than the current one.
        if (!Program._TheLoginModel.IsLoggedInAs(ps.LoginParams))
        {
          Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheLoginModel.SetLoginParams(ps.LoginParams)));
          Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheWelmeTecModel.SetClient(Program._TheLoginModel.LoginParams)));
        }

        // A ProjectID of 0 leaves the current project as it is and also skips the view step.
        if (ps.ProjectID != 0)
        {
          if (ps.ProjectID != (Program._TheWelmeTecModel.Project?.Id ?? 0))
          {
            try
            {
              Program._TheFormWelmeTec.Invoke(new Action(() =>Program._TheWelmeTecModel.SetProjectId(ps.ProjectID)));
            }
            // Mono's Control.Invoke wraps the delegate's exception in a TargetInvocationException.
            catch (Exception x) when (x is InvalidOperationException || x.InnerException is InvalidOperationException)
            {
              // This exception falls into the outer catch, which shows it to the user, logs it and
              // rethrows its message.
              throw new WelmeTecException(string.Format("Project:{0} Id:{1} not found in Site:{2}",
                                                        ps?.ProjectName, ps?.ProjectID, ps?.LoginParams.URI));
            }
          }

          if (ps.ViewID != 0 && ps.ViewID != (Program._TheWelmeTecModel.View?.Id ?? 0))
          {
            try
            {
              Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheWelmeTecModel.SetViewId(ps.ViewID, ps.LoginParams)));
            }
            catch (Exception x) when (x is InvalidOperationException || x.InnerException is InvalidOperationException)
            {
              // A missing view only produces a warning and a log entry; the method then completes
              // normally with the project already switched.
              var mess = string.Format("View:{0} Id:{1} not found in Site:{2}",
                                      ps?.ViewName, ps?.ViewID, ps?.LoginParams.URI);
              Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec, mess,
                "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation)));
              _logger.Warn(mess);
            }
          }
        }
        
      }
      catch (Exception ex)
      {
        // Utilites.GetExceptionMessage gives the text shown to the user; the caller still receives
        // the rethrown message.
        Program._TheFormWelmeTec.Invoke(new Action(() => MessageBox.Show(Program._TheFormWelmeTec, Utilites.GetExceptionMessage(ex),
          "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
        _logger.Error(ex);
        throw new Exception(ex.Message);
      }
      finally
      {
        Program._TheFormWelmeTec.Invoke(new Action(() =>
        {
          Program._TheFormWelmeTec.Cursor = Cursors.Default;
        }));
      }
    }

    public void UpdateUsedTakeOffObjectCount(string tkoId, short count, short absolute)
    {
      if (!IsProjectAndViewSet()) { return; }

      // The count picks the set: -1 adds to the unused set, 1 to the used set, and any other value
      // throws WelmeTecException. Each set is created on first use.
      var hashSet = count == -1 ? _UnusedObjects ?? (_UnusedObjects = new HashSet<AssembleId>())
                  : count ==  1 ? _UsedObjects   ?? (_UsedObjects   = new HashSet<AssembleId>())
                  : throw new WelmeTecException($"Unexepected value for Absolute {absolute} in UpdateUsedTakeOffObjectCount");

      hashSet.Add(new AssembleId(tkoId));
    }

    public void UpdateUsedComplete()
    {
      try
      {
        if (!IsProjectAndViewSet())
        {
          return;
        }

        // A set that received no counts is passed as null.
        Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheWelmeTecModel.UpdateUsedComplete(_UsedObjects, _UnusedObjects)));
        // Clearing only after the model update means the next batch starts empty. If Invoke
        // throws, the sets are kept.
        _UnusedObjects = null;
        _UsedObjects = null;
      }
      catch (Exception x)
      {
        _logger.Error(x);
        throw new Exception(x.Message);
      }
    }

    public void ClearAssignmentCount(string projectId)
    {
      if (!IsProjectAndViewSet())
      {
        return;
      };

      // Resets the assignment status in the model and drops any pending used and unused counts.
      Program._TheFormWelmeTec.Invoke(new Action(() => Program._TheWelmeTecModel.ClearAssignmentToSageStatus()));
      _UnusedObjects = null;
      _UsedObjects = null;
    }

    public void Ping(string testString)
    {
      // This method is a placeholder to test IPC connection to the eTakeoff Bridge instance
    }
  }
}
