/*
 * Event arguments that carry a view name or a project name, both fixed in the constructor.
 */
using System;

namespace WelmeTec.Views
{
    public class WelmeTecViewViewEventArgs : EventArgs
    {
        public string ViewName { get; }

        public WelmeTecViewViewEventArgs(string viewName)
        {
            ViewName = viewName;
        }
    }

    public class WelmeTecViewProjectEventArgs : EventArgs
    {
        public string ProjectName { get; }

        public WelmeTecViewProjectEventArgs(string projectName)
        {
            ProjectName = projectName;
        }
    }
}
