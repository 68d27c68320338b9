using System.Windows;
using WelvaTo.Utilities;

namespace WelvaTo
{
    public partial class App : Application
    {
        /// <summary>
        /// The saved language is set before any view model exists, since each reads it in its
        /// constructor; the main window is the one every dialog centres on.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Utility.SetLanguageCode(ApplicationSettings.ApplicationSettings.LanguageCode);
            MainWindow = new MainWindow { DataContext = new MainViewModels() };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            WelvaTo.Properties.Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
