/*
 * Controller contract for logging in and out, checking login state and reading the current login
 * parameters.
 */
using Assemble.Desktop.Login.Models;
using WelmeTec.Models;
using WelmeTec.Views;

namespace WelmeTec.Controllers
{
    public interface ILoginController
    {
        bool Login();
        void Logout();
        bool IsLoggedIn();
        LoginParams GetLoginParams();
    }
}
