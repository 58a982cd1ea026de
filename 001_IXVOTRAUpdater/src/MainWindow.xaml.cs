/*
 * Runs the updates on a worker thread once the window has loaded and sends each text and progress
 * value back through the Dispatcher. When all items are done it starts the host program from the
 * deploy root and shuts the application down.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Obdalio.Log;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Runs each item that needs an update with its texts and progress, then starts the host program
    /// again and closes.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly UpdaterEnvironment _Environment;

        public MainWindow(UpdaterEnvironment environment)
        {
            _Environment = environment;
            InitializeComponent();
            ItemList.ItemsSource = environment.Items;
            Loaded += (s, e) => Task.Run(Run);
        }

        private void Run()
        {
            foreach (UpdateItem item in _Environment.Items)
            {
                if (!item.IsNeedUpgrade) continue;
                bool ok = item.Updater.Execute(
                    info => Dispatcher.Invoke(() => InfoText.Text = info),
                    (total, current) =>
                    {
                        // Example: total 2048 and current 512 give 25; a total of 0 shows 0
                        // instead of dividing by zero.
                        double percent = total > 0 ? current * 100 / total : 0;
                        Dispatcher.Invoke(() => Progress.Value = percent);
                        return percent;
                    });
                // A failed item is only logged; the loop goes on and the host program is still
                // started.
                LogHelper.Info($"{item.Title}: {(ok ? "updated" : "failed")}");
            }
            Process.Start(Path.Combine(_Environment.DeployDirectoryRootPath, UpdaterEnvironment.NewHostAppFilePath));
            Dispatcher.Invoke(() => Application.Current.Shutdown());
        }
    }
}
