/*
 * Signature of the login status event LoginModel raises to its observers.
 */
using Assemble.Desktop.Login.Models;
using Assemble.Api;
using Assemble;
using NLog;
using WelmeTec.Views;
using Assemble.Desktop.Common.Models;

namespace WelmeTec.Models
{
    public delegate void LoginHandler(ILoginModel loginModel, LoginEventArgs e);
}
