/*
 * Creates one shared HPS World from the license key and points it at a resource directory, and
 * gives each controller its own error and warning event handlers. InitializeHoops must run before
 * any code that needs the world, and calls after the first do nothing because the static field is
 * already set.
 */
using System;
using HPS;

namespace Assemble.Desktop.ViewerControl
{
    public class HoopsModelController
    {
        #region Methods
        public static void InitializeHoops()
        {
            // The null check keeps one World for every controller, so later calls keep the first
            // key and directory.
            if (_hpsWorld == null)
            {
                _hpsWorld = new World(HOOPS_LICENSE.KEY);
                _hpsWorld.SetPublishResourceDirectory("C:/Source/TechSoft3D/HPS_EP/bin/resource");
            }
        }

        public HoopsModelController()
        {
            _errorHandler = new MyErrorHandler();
            _warningHandler = new MyWarningHandler();
        }
        #endregion

        #region Member Data
        private static HPS.World _hpsWorld = null;
        public MyErrorHandler _errorHandler = null;
        public MyWarningHandler _warningHandler = null;
        #endregion
    }

    public class MyErrorHandler : HPS.EventHandler
    {
        public override HandleResult Handle(HPS.Event in_event)
        {
            HPS.ErrorEvent e = new HPS.ErrorEvent(in_event);
            // Returning Continue lets event processing go on after the error.
            return HPS.EventHandler.HandleResult.Continue;
        }

        /// <summary>
        /// Calls Shutdown on the handler when the garbage collector finalizes it.
        /// </summary>
        ~MyErrorHandler()
        {
            base.Shutdown();
        }
    }

   public class MyWarningHandler : HPS.EventHandler
   {
        public override HandleResult Handle(HPS.Event in_event)
        {
           HPS.WarningEvent e = new HPS.WarningEvent(in_event); 
            
            return HPS.EventHandler.HandleResult.Continue;
        }

        ~MyWarningHandler()
        {
            base.Shutdown();
        }
    }
}
