/*
 * Keeps a most-recent-first list of login entries, loaded once from a JSON file under the user's
 * local application data folder and rewritten in full on each addition. AddEntry and
 * GetLoginParams share one static list, so the first call to either reads the file and later calls
 * work on that same in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Assemble.Desktop.Common;
using Assemble.Desktop.Login.Models;
using NLog;

namespace Assemble.Desktop.Common.Models
{
    /// <summary>
    /// Caches and maintains a history of Assemble Login Params
    /// </summary>
    internal class LoginParamsCache
    {
        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private static List<LoginParams>_loginParamsList = null;
        internal static void AddEntry(LoginParams loginParams)
        {
            loginParams.URI = loginParams.URI.TrimEnd('/');

            GetLoginParams().RemoveAll((lp) => string.Equals(lp.URI, loginParams.URI, StringComparison.OrdinalIgnoreCase));

            GetLoginParams().Insert(0, loginParams);

            System.IO.File.WriteAllText(GetCacheFileName(), new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Serialize(GetLoginParams()));
        }

        internal static List<LoginParams> GetLoginParams()
        {
            if (_loginParamsList != null)
            {
                return _loginParamsList;
            }
            string filename = GetCacheFileName();
            if(filename == null || !System.IO.File.Exists(filename))
            {
                return _loginParamsList = new List<LoginParams>();
            }
            try
            {
                _loginParamsList = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Deserialize<List<LoginParams>>(System.IO.File.ReadAllText(filename));
                // AddEntry never stores a trailing slash, so entries ending in one are discarded;
                // an entry with a null URI throws here, and the catch resets the whole list to
                // empty.
                _loginParamsList.RemoveAll((lp) => lp.URI.EndsWith("/"));
            }
            catch (Exception e)
            {
                _loginParamsList = new List<LoginParams>();
                // Don't both the user with exceptions but log it.
                _logger.Error(e);
            }
            return _loginParamsList;
        }

        private static string GetCacheFileName()
        {
            string localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Assemble";
            if (!System.IO.Directory.Exists(localAppData))
            {
                System.IO.Directory.CreateDirectory(localAppData);
            }
            return localAppData + "\\LoginParamsList";
        }
    }
}
