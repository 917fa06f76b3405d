/*
 * Event arguments that carry the site URI and user name reported by the login view on each change.
 */
using System;

namespace WelmeTec.Views
{
    public class LoginViewEventArgs : EventArgs
    {
        public string UserName { get; }
        public string URI { get; }
        public string Password { get; }

        public LoginViewEventArgs(string uri, string userName)
        {
            URI = uri;
            UserName = userName;
        }

    }
}
