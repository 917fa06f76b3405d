/*
 * Login model contract plus its observer: Login returns the client or null, Client exposes it, and
 * observers registered with Attach receive LoginStatusChanged on login, logout and parameter
 * changes.
 */
using Assemble.Desktop.Login.Models;
using Assemble.Public.Data;
using Assemble.Api;

namespace WelmeTec.Models
{
    public interface ILoginModel
    {
        LoginParams LoginParams { get; }
        void Attach(ILoginObserver observer);
        void Logout(string site);
        AssembleClient Login(string site);
        void SetLoginParams(LoginParams projectLoginParams);
        AssembleClient Client { get; }
        bool IsLoggedInAs(LoginParams loginParams);
        bool IsLoggedIn();
        LoginParams GetLoginParams();
    }

    public interface ILoginObserver
    {
        void LoginStatusChanged(ILoginModel loginModel, LoginEventArgs e);
    }
}
