/*
 * Login dialog that lets the user pick a site URI from cached login parameters, then connect or
 * sign out through an injected ILoginController. On load it binds the cached LoginParams list to
 * the combo box and, if a session is already active, shows that session's URI. Changes to the
 * combo box raise _LoginValuesChanged with the text and the selected entry's user name. The model
 * answers through LoginStatusChanged, which enables or disables Connect. SetController must be
 * called before the form loads, because Load and both buttons use the controller.
 */
using WelmeTec.Controllers;
using WelmeTec.Models;
using WelmeTec.Views;
using System;
using System.Windows.Forms;
using NLog;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using System.Collections.Generic;

namespace WelmeTec
{
    public partial class FormLogin : Form, ILoginView, ILoginObserver
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private ILoginController _Controller;
        private bool _loading;
        /// <summary>
        /// Carries the current URI text and the user name of the selected LoginParams entry.
        /// </summary>
        public event LoginViewHandler _LoginValuesChanged;

        public string siteString { get; set; }

        public FormLogin()
        {
            _logger.Trace("Begin method:FormLogin");
            InitializeComponent();
            _logger.Trace("End method:FormLogin");
        }

        /// <summary>
        /// Observer callback in which the login model decides readiness and this view only mirrors
        /// it on the Connect button.
        /// </summary>
        public void LoginStatusChanged(ILoginModel loginModel, LoginEventArgs e)
        {
            _logger.Trace("Begin method:LoginStatusChanged");
            buttonLogin.Enabled = e.ReadyForLogin;
            _logger.Trace("End method:LoginStatusChanged");
        }

        public void SetController(ILoginController c)
        {
            _Controller = c;
        }

        /// <summary>
        /// ValidateChildren runs comboBoxURI_Validating first, and a rejected URI stops here. OK
        /// closes the modal dialog, while None keeps it open after a failed login.
        /// </summary>
        private void buttonLogin_Click(object sender, EventArgs e)
        {
            if (!ValidateChildren())
                return;

            try
            {
                Cursor = Cursors.WaitCursor;
                if (_Controller.Login())
                    DialogResult = DialogResult.OK;
                else
                    DialogResult = DialogResult.None;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs even when Login throws, so the wait cursor never stays on.
                Cursor = Cursors.Default;
            }
        }

        private void FormProjectConfig_Load(object sender, EventArgs e)
        {
            _logger.Trace("Begin method:FormProjectConfig_Load");
            // Overrides the disabled state set in the designer, so Connect is usable as soon as
            // the form shows.
            buttonLogin.Enabled = true;
            
            try
            {
                List<LoginParams> loginParams = LoginParamsCache.GetLoginParams();

                comboBoxURI.DataSource = loginParams;
                // Each LoginParams entry is shown by its URI property.
                comboBoxURI.DisplayMember = "URI";


                if (loginParams.Count > 0)
                {
                    comboBoxURI.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                // A failing cache read is only logged, and the early return also skips showing the
                // logged-in URI below.
                _logger.Error(ex);
                return;
            }



            // Replaces the combo text with the active session's URI, which may differ from the
            // first cached entry selected above.
            if (_Controller.IsLoggedIn())
            {
                LoginParams loginParams = _Controller.GetLoginParams();
                comboBoxURI.Text = loginParams.URI;
            }

            _logger.Trace("End method:FormProjectConfig_Load");
        }

        private void comboBoxURI_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            errorProviderURI.Clear();

                // Cancelling marks the combo box invalid, but the steps below run whether or not
                // the URI passed.
                if (!LoginParams.ValidateURI(comboBoxURI.Text))
                {
                    errorProviderURI.SetError(comboBoxURI, "Invalid URL.");
                    e.Cancel = true;
                }


            siteString = comboBoxURI.Text;
            // The event needs a bound LoginParams entry for the user name, so nothing is raised
            // when no item is selected.
            var loginParams = comboBoxURI.SelectedItem as LoginParams;
            if (loginParams != null)
            {

                _LoginValuesChanged(this, new LoginViewEventArgs(comboBoxURI.Text, loginParams.UserName));
            }
        }

        private void comboBoxURI_TextChanged(object sender, EventArgs e)
        {
            if (_loading)
                return;
            var loginParams = comboBoxURI.SelectedItem as LoginParams;
            if (loginParams != null)
            {

                _LoginValuesChanged(this, new LoginViewEventArgs(comboBoxURI.Text, loginParams.UserName));
            }
        }
        private void comboBoxURI_SelectedValueChanged(object sender, EventArgs e)
        {
            var loginParams = comboBoxURI.SelectedItem as LoginParams;
            if (loginParams != null)
            {

                _LoginValuesChanged(this, new LoginViewEventArgs(comboBoxURI.Text, loginParams.UserName));
            }
        }
        private void Signout_Click(object sender, EventArgs e)
        {
            // Checks the URI the same way Connect does. DialogResult is not set, so the dialog
            // stays open after Logout.
            if (!ValidateChildren())
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                _Controller.Logout();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Utilites.GetExceptionMessage(ex), "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
