/*
 * Holds the login model and the two controllers that sit between the views and the models.
 * LoginModel owns the single AssembleClient: a non-null client means logged in, and logins,
 * logouts and parameter changes are reported to attached observers through one LoginHandler event
 * carrying LoginEventArgs. WelmeTecController forwards view calls to IWelmeTecModel and reads
 * login parameters from the shared Program._TheLoginModel, so applying a ProjectSetting switches
 * login and client first, then the project, then the view. LoginController drives LoginModel from
 * the login view's site string and its field-change event.
 */
using WelmeTec.Controllers;
using WelmeTec.Models;
using WelmeTec.Views;
using pelriNex;
using Assemble;
using Assemble.Api;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using Assemble.Desktop.ViewerControl;
using Assemble.Public.Data;
using Assemble.Public.Data.Projects;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelmeTec.Models
{
    /// <summary>
    /// Status payload for login events: LoggedIn is true only after a successful Login, and
    /// ReadyForLogin tells whether the current parameters are enough to attempt one.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        public bool LoggedIn { get; }
        public bool ReadyForLogin { get; }

        public LoginEventArgs(bool loggedIn, bool readyForLogin)
        {
            ReadyForLogin = readyForLogin;
            LoggedIn = loggedIn;
        }
    }

    internal class LoginModel : ILoginModel
    {
        /// <summary>
        /// Null whenever not logged in; IsLoggedIn and IsLoggedInAs rely on that.
        /// </summary>
        private AssembleClient _Client;
        /// <summary>
        /// One multicast event shared by every observer registered through Attach.
        /// </summary>
        private event LoginHandler _LoginStatusEventHandler;

        public LoginParams LoginParams { get; private set; }
        public AssembleClient Client
        {
            get { return _Client; }
        }

        public void Attach(ILoginObserver observer)
        {
            _LoginStatusEventHandler += observer.LoginStatusChanged;
        }

        public void Logout(string site)
        {
            // Without a site or a known user name there is nothing to log out, and no event is
            // raised.
            if (string.IsNullOrEmpty(site) || LoginParams == null || string.IsNullOrEmpty(LoginParams.UserName))
            {
                return;
            }
            var username = LoginParams.UserName;
            // Task.Run moves each async credential call onto the thread pool and .Result blocks
            // the caller until it finishes; the authority has to be resolved before the logout
            // call can use it.
            var authServer = System.Threading.Tasks.Task.Run(() => AssembleCredentials.GetAuthority(site)).Result;
            var _ = System.Threading.Tasks.Task.Run(() => AssembleCredentials.LogoutAsync(authServer, "eTakeoff", site, username)).Result;
            // The user name is cleared and the client disposed before the event fires, so
            // observers see a logged-out state; ReadyForLogin is reported true here.
            LoginParams.UserName = string.Empty;
            _Client?.Dispose();
            _Client = null;
            _LoginStatusEventHandler(this, new LoginEventArgs(false, true));
        }

        /// <summary>
        /// Returns the new client, or null when authorization yields no e-mail; only the success
        /// path raises the event.
        /// </summary>
        public AssembleClient Login(string site)
        {
            // An empty user name goes to Authorize when no parameters have been set yet.
            var username = string.Empty;
            if (LoginParams != null)
            {
                username = LoginParams.UserName;
            }
            var authServer = System.Threading.Tasks.Task.Run(() => AssembleCredentials.GetAuthority(site)).Result;                
            var uc = System.Threading.Tasks.Task.Run(() => AssembleCredentials.Authorize(authServer, "eTakeoff", site, username, false)).Result;
            // The previous client is disposed before the outcome is checked, so a failed login
            // also ends an existing session.
            _Client?.Dispose();
            // A non-empty Email is taken as the sign that authorization succeeded.
            if (!string.IsNullOrEmpty(uc.Email))
            {
                if (LoginParams == null)
                {
                    // New parameters start with the requested user name, possibly empty; below it
                    // is replaced by the e-mail the server returned.
                    LoginParams = new LoginParams(site, username);
                }
                else
                {
                    LoginParams.URI = site;
                }
                uc.SiteUri = new Uri(LoginParams.URI);
                LoginParams.UserName = uc.Email;
                // The cached entry holds the authorized e-mail as its user name.
                LoginParamsCache.AddEntry(LoginParams);
                _Client = new AssembleClient(uc);
                _LoginStatusEventHandler(this, new LoginEventArgs(true, true));
            }
            else
            {
                _Client = null;
            }
            return _Client;
        }

        /// <summary>
        /// Replacing the parameters always drops the current client, so IsLoggedIn is false until
        /// Login runs again; observers get LoggedIn false and ReadyForLogin from IsValid.
        /// </summary>
        public void SetLoginParams(LoginParams projectLoginParams)
        {
            LoginParams = projectLoginParams;
            if (_Client != null)
            {
                _Client.Dispose();
                _Client = null;
            }
            _LoginStatusEventHandler(this, new LoginEventArgs(false, IsReadyForLogin()));
        }

        private bool IsReadyForLogin()
        {
            return LoginParams?.IsValid() ?? false;
        }

        /// <summary>
        /// True only with a live client and stored parameters equal to the given ones; false when
        /// either is missing.
        /// </summary>
        public bool IsLoggedInAs(LoginParams loginParams)
        {
            if (_Client == null)
            {
                return false;
            }
            return LoginParams?.Equals(loginParams) ?? false;
        }

        public bool IsLoggedIn()
        {
            if (_Client == null)
            {
                return false;
            }
            return true;
        }

        public LoginParams GetLoginParams()
        {
            return LoginParams;
        }
    }
}

namespace WelmeTec.Controllers
{
    /// <summary>
    /// Most members pass their arguments straight to the model; ViewNameChanged and SetClient add
    /// the shared login parameters, and SetProjectSetting has logic of its own.
    /// </summary>
    internal class WelmeTecController : IWelmeTecController
    {
        private WelmeTec.Views.IWelmeTecView _WelmeTecView;
        private WelmeTec.Models.IWelmeTecModel _WelmeTecModel;

        public WelmeTecController(WelmeTec.Views.IWelmeTecView v, WelmeTec.Models.IWelmeTecObserver o, WelmeTec.Models.IWelmeTecModel m)
        {
            _WelmeTecView = v;
            _WelmeTecModel = m;

            // Registers itself with the view, attaches the observer to the model, then subscribes
            // to the view's name-change events so user edits reach the model.
            _WelmeTecView.SetController(this);
            _WelmeTecModel.Attach(o);

            _WelmeTecView._ViewNameChanged += ViewNameChanged;
            _WelmeTecView._ProjectNameChanged += ProjectNameChanged;
        }

        public void ViewNameChanged(WelmeTec.Views.IWelmeTecView sender, WelmeTec.Views.WelmeTecViewViewEventArgs e)
        {
            // The view name is resolved with the current parameters of the shared login model.
            _WelmeTecModel.SetViewName(e.ViewName, Program._TheLoginModel.LoginParams);
        }

        public void LoadView(HoopsViewControl hoopsViewControl)
        {
            _WelmeTecModel.LoadView(hoopsViewControl);
        }

        public TreeData GetTreeData(AssembleId id)
        {
            return _WelmeTecModel.GetTreeData(id);
        }

        public TreeData GetTreeData(string hoopsViewerId)
        {
            return _WelmeTecModel.GetTreeData(hoopsViewerId);
        }

        public void ShowProperties(HashSet<AssembleId> selectedIDs)
        {
            _WelmeTecModel.ShowProperties(selectedIDs);
        }

        public void SetTakeoffMapping(string takeoffType, List<PropertyNameValue> mappings)
        {
            _WelmeTecModel.SetTakeoffMapping(takeoffType, mappings);
        }

        public void ProjectNameChanged(WelmeTec.Views.IWelmeTecView v, WelmeTec.Views.WelmeTecViewProjectEventArgs e)
        {
            _WelmeTecModel.SetProjectName(e.ProjectName);
        }

        public Dictionary<string, List<string>> GetTakeoffTypeMappings()
        {
            return _WelmeTecModel.GetTakeoffTypeMappings();
        }

        public void CopyToClipBoard(System.Collections.IList selectedObjects)
        {
            _WelmeTecModel.CopyToCliboard(selectedObjects);
        }

        public List<AssembleTakeoffObject> GetAllUnusedTakeoffObjects(List<string> tkoTypeIdCollection, HashSet<AssembleId> tkoIdCollection, string tkoProjectId, HashSet<string> unmappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            return _WelmeTecModel.GetAllUnusedTakeoffObjects(tkoTypeIdCollection, tkoIdCollection, tkoProjectId,unmappedeTakeoffTypes,invalidProperties);
        }

        public void Reset()
        {
            _WelmeTecModel.Reset();
        }

        public void SetClient()
        {
            _WelmeTecModel.SetClient(Program._TheLoginModel.LoginParams);
        }

        /// <summary>
        /// Applies a saved setting in the order login, project, view, so SetClient has handed the
        /// new login parameters to the model before any project or view is looked up.
        /// </summary>
        public void SetProjectSetting(ProjectSetting ps)
        {
            // Switching parameters drops the old client, so SetClient must follow to give the
            // model a client for the new site; nothing changes when already logged in with equal
            // parameters.
            if (!Program._TheLoginModel.IsLoggedInAs(ps.LoginParams))
            {
                Program._TheLoginModel.SetLoginParams(ps.LoginParams);
                SetClient();
            }
            // A ProjectID of 0 skips both the project and the view steps.
            if (ps.ProjectID != 0)
            {
                // Project?.Id is null when no project is loaded, which makes the comparison true
                // and sets the project; e.g. ProjectID 5 while project 5 is loaded skips the call.
                if (ps.ProjectID != _WelmeTecModel.Project?.Id)
                {
                    // A project the model cannot find surfaces as InvalidOperationException and is
                    // rethrown as WelmeTecException naming the project, id and site.
                    try
                    {
                        _WelmeTecModel.SetProjectId(ps.ProjectID);
                    }
                    catch (InvalidOperationException)
                    {
                        throw new WelmeTecException($"Project:{ps?.ProjectName} Id:{ps?.ProjectID} not found in Site:{ps?.LoginParams.URI}");
                    }
                }
                // The view is set only for a nonzero ViewID that differs from the loaded view, and
                // a failed lookup is translated the same way.
                if (ps.ViewID != 0 && ps.ViewID != _WelmeTecModel.View?.Id)
                {
                    try
                    {
                        _WelmeTecModel.SetViewId(ps.ViewID, ps.LoginParams);
                    }
                    catch (InvalidOperationException)
                    {
                        throw new WelmeTecException($"View:{ps?.ViewName} Id:{ps?.ViewID} not found in Site:{ps?.LoginParams.URI}");
                    }
                }
            }
        }

        public IDataObject GetDragDropData(System.Collections.IList selectedObjects)
        {
            return _WelmeTecModel.GetDragDropData(selectedObjects);
        }

        public HashSet<AssembleId> GetValidUnusedIDs(List<string> tkoIdCollection)
        {
            return _WelmeTecModel.GetValidUnusedIDs(tkoIdCollection);
        }
    }
}
namespace WelmeTec.Controllers
{
    /// <summary>
    /// Connects the login view to the login model and keeps its own _isLoggedIn flag, which gates
    /// Logout, while IsLoggedIn asks the model instead.
    /// </summary>
    internal class LoginController : ILoginController
    {
        private WelmeTec.Views.ILoginView _LoginView;
        private WelmeTec.Models.ILoginModel _LoginModel;
        /// <summary>
        /// Set from the constructor and by a successful Login; cleared by Logout.
        /// </summary>
        private bool _isLoggedIn;

        public LoginController(WelmeTec.Views.ILoginView v, WelmeTec.Models.ILoginObserver o, WelmeTec.Models.ILoginModel m, bool loggedIn)
        {
            _LoginView = v;
            _LoginModel = m;
            _isLoggedIn = loggedIn;
            _LoginView.SetController(this);
            _LoginModel.Attach(o);
            _LoginView._LoginValuesChanged += ProjectLoginParamsChanged;
        }

        public void ProjectLoginParamsChanged(WelmeTec.Views.ILoginView v, WelmeTec.Views.LoginViewEventArgs e)
        {
            // Any edit of the site or user name builds fresh parameters, which drops the model's
            // current client.
            _LoginModel.SetLoginParams(new LoginParams(e.URI, e.UserName));
        }

        public bool Login()
        {
            // A null client from the model means authorization failed, and the flag is left as it
            // was.
            if (_LoginModel.Login(_LoginView.siteString) == null)
            {
                return false;
            }
            _isLoggedIn = true;
            return true;
        }

        public void Logout()
        {
            // The model is asked to log out only when this controller believes it is logged in;
            // the flag is cleared either way.
            if(_isLoggedIn)
                _LoginModel.Logout(_LoginView.siteString);
            _isLoggedIn = false;
        }

        public bool IsLoggedIn()
        {
            return _LoginModel.IsLoggedIn();
        }

        public LoginParams GetLoginParams()
        {
            return _LoginModel.GetLoginParams();
        }
    }
}
