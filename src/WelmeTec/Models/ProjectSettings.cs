/*
 * Keeps a most-recent-first list of at most ten project settings, saved as JSON in a file under
 * Program.DataLocation. The list is loaded lazily once into a static cache, dropping invalid
 * entries, and every save rewrites the whole file from that cache.
 */
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace WelmeTec.Models
{
    public class ProjectSettings
    {
        static List<ProjectSetting> _ProjSettings;
        
        internal static string GetSettingsFileName()
        {
            var path = Program.DataLocation;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path + "\\welmeTec.set";
        }

        internal static List<ProjectSetting> GetProjectSettings()
        {
            if (_ProjSettings != null)
                return _ProjSettings;
            var settingsFile = GetSettingsFileName();
            if (settingsFile == null || !File.Exists(settingsFile))
            {
                return _ProjSettings = new List<ProjectSetting>();
            }
            var ser = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
            _ProjSettings = ser.Deserialize<List<ProjectSetting>>(File.ReadAllText(settingsFile));
            // Entries failing IsValid(false) are discarded on load, so they are not written back
            // on the next save.
            _ProjSettings.RemoveAll(ps => !ps.IsValid(false));
            return _ProjSettings;
        }


        public static void SetProjectSetting(ProjectSetting projectSetting)
        {
            if (!projectSetting.IsValid(false))
                return;

            // A similar setting is moved to the front rather than duplicated; e.g. saving a new
            // one into a full list of 10 gives 11 entries, and the oldest is then removed.
            GetProjectSettings().RemoveAll(ps => ps.IsSimilar(projectSetting));
            GetProjectSettings().Insert(0, projectSetting);
            while (GetProjectSettings().Count > 10)
                GetProjectSettings().RemoveAt(_ProjSettings.Count - 1);
            var ser = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
            File.WriteAllText(GetSettingsFileName(), ser.Serialize(GetProjectSettings().ToList()));
        }
    }
}
