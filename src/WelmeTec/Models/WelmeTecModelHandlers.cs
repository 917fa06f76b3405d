/*
 * Event signatures the model uses to notify observers, one per IWelmeTecObserver callback; the
 * views and view handlers share one argument type, as do the projects and project handlers, so
 * each pair differs only by name.
 */
namespace WelmeTec.Models
{
    public delegate void WelmeTecViewsHandler(IWelmeTecModel model, WelmeTecModelViewsEventArgs e);
    public delegate void WelmeTecViewHandler(IWelmeTecModel model, WelmeTecModelViewsEventArgs e);
    public delegate void WelmeTecGridHandler(IWelmeTecModel model, WelmeTecModelGridEventArgs e);
    public delegate void WelmeTecColumnHandler(IWelmeTecModel model, WelmeTecModelColumnEventArgs e);
    public delegate void WelmeTecProjectsHandler(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e);
    public delegate void WelmeTecProjectHandler(IWelmeTecModel model, WelmeTecModelProjectsEventArgs e);
    public delegate void WelmeTecPropertyHandler(IWelmeTecModel model, WelmeTecModelPropertyEventArgs e);
}
