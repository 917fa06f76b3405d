namespace WelmeTec.Models
{
    /// <summary>
    /// One handler per model event; each list event has a singular partner using the same event
    /// argument type.
    /// </summary>
    public delegate void WelmeTecViewsHandler(IWelmeTecModel iaebm, WelmeTecModelViewsEventArgs e);
    public delegate void WelmeTecViewHandler(IWelmeTecModel iaebm, WelmeTecModelViewsEventArgs e);
    public delegate void WelmeTecGridHandler(IWelmeTecModel iaebm, WelmeTecModelGridEventArgs e);
    public delegate void WelmeTecColumnHandler(IWelmeTecModel iaebm, WelmeTecModelColumnEventArgs e);
    public delegate void WelmeTecProjectsHandler(IWelmeTecModel iaebm, WelmeTecModelProjectsEventArgs e);
    public delegate void WelmeTecProjectHandler(IWelmeTecModel iaebm, WelmeTecModelProjectsEventArgs e);
    public delegate void WelmeTecPropertyHandler(IWelmeTecModel iaebm, WelmeTecModelPropertyEventArgs e);
}
