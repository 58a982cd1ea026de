using IXVOTRA.BLL.Controller.Gas;

namespace IXVOTRA.BLL.Gas
{
    /// <summary>Engineering window of the service for a gas controller.</summary>
    public class GasControllerMainForm : MainForm
    {
        public GasControllerMainForm(GasController controller)
        {
            Text = $"IXVOTRA.BLL - {controller.Feature.BoardCategory}";
        }
    }
}
