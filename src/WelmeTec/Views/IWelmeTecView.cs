/*
 * Main view contract: raises view-name and project-name change events and accepts its controller.
 */
using WelmeTec.Controllers;

namespace WelmeTec.Views
{
    public interface IWelmeTecView
    {
        event WelmeTecViewViewHandler _ViewNameChanged;
        event WelmeTecViewProjectHandler _ProjectNameChanged;
        void SetController(IWelmeTecController cont);
    }
}
