/*
 * Signatures of the main view's view-name and project-name change events.
 */
using WelmeTec.Controllers;


namespace WelmeTec.Views
{
    public delegate void WelmeTecViewViewHandler(IWelmeTecView sender, WelmeTecViewViewEventArgs e);
    public delegate void WelmeTecViewProjectHandler(IWelmeTecView sender, WelmeTecViewProjectEventArgs e);
}
