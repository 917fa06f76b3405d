/*
 * Signature of the event a login view raises when its fields change.
 */
using WelmeTec.Controllers;

namespace WelmeTec.Views
{
    public delegate void LoginViewHandler(ILoginView sender, LoginViewEventArgs e);
}
