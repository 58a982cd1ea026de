using System.Windows.Forms;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Test;

namespace IXVOTRA.BLL.Liquid
{
    /// <summary>Engineering window of the service for a liquid controller; opens the exhaust/vent timing test.</summary>
    public class LiquidControllerMainForm : MainForm
    {
        public LiquidControllerMainForm(LiquidController controller)
        {
            Text = $"IXVOTRA.BLL - {controller.Feature.BoardCategory}";
            var button = new Button { Text = "AC Test", Dock = DockStyle.Top };
            button.Click += (s, e) => new ACTestForm(controller).Show();
            Controls.Add(button);
        }
    }
}
