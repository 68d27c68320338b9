/*
 * Exposes three stored user settings through a static wrapper over the generated settings object,
 * and hosts the settings dialog window. The window creates its view model and gives it a callback
 * that sets DialogResult, then binds to it. Once loaded, it centres itself over the main window,
 * and the user can drag it with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace WelvaTo.ApplicationSettings
{
    /// <summary>
    /// Each property reads and writes the settings object directly, and the setters only assign the
    /// value without saving it.
    /// </summary>
    public static class ApplicationSettings
    {
        public static int TextboxAlignType
        {
            get { return WelvaTo.Properties.Settings.Default.TextboxAlignType; }
            set { WelvaTo.Properties.Settings.Default.TextboxAlignType = value; }
        }

        public static string FilesPath
        {
            get { return WelvaTo.Properties.Settings.Default.FilesPath; }
            set { WelvaTo.Properties.Settings.Default.FilesPath = value; }
        }

        public static string LanguageCode
        {
            get { return WelvaTo.Properties.Settings.Default.LanguageCode; }
            set { WelvaTo.Properties.Settings.Default.LanguageCode = value; }
        }
    }

    /// <summary>
    /// Interaction logic for ApplicationSettingsDialog.xaml
    /// </summary>
    public partial class ApplicationSettingsDialog : Window
    {
        private ApplicationSettingsViewModel _viewModel;

        public ApplicationSettingsDialog()
        {
            InitializeComponent();

            this._viewModel = new ApplicationSettingsViewModel("");
            // The view model's accept and cancel commands call this callback, and setting
            // DialogResult on a window shown with ShowDialog closes it.
            this._viewModel.SetUpResultAction(this.SetDialogResult);
            this.DataContext = this._viewModel;

            this.Loaded += Window_Loaded;

            this.MouseDown += Window_MouseDown;
        }

        private void SetDialogResult(bool dialogResultValue)
        {
            DialogResult = dialogResultValue;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application app = Application.Current;
            Window window = app.MainWindow;

            // ActualWidth and ActualHeight are only known after layout, which is why this runs on
            // Loaded; e.g. a main window at Left 100 and Width 800 with a dialog 400 wide gives
            // Left = 100 + (800 − 400) / 2 = 300.
            this.Left = window.Left + (window.Width - this.ActualWidth) / 2;
            this.Top = window.Top + (window.Height - this.ActualHeight) / 2;
        }

        void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
