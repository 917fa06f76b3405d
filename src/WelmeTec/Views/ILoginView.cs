/*
 * Login view contract: raises a change event and exposes the site string.
 */
using WelmeTec.Controllers;

namespace WelmeTec.Views
{
    public interface ILoginView
    {
        event LoginViewHandler _LoginValuesChanged;
        void SetController(ILoginController cont);
        string siteString { get; set; }
    }
}
