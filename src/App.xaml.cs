/*
 * Defines the WPF application class, whose handler creates a new main window and shows it.
 */
namespace Driver_GALDERO_V40 {
    using System.Windows;
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        private void App_Startup(object sender, StartupEventArgs e) {
            // Show is non-modal, so the handler returns at once while the window stays open.
            new MainWindow().Show();
        }
    }
}
