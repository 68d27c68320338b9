/*
 * Base window with the same behaviour as the settings dialog: once it is loaded it centres itself
 * over the application's main window, and it can be dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace WelvaTo
{
    public class AsWindow : Window
    {    
        public AsWindow()
        {
            this.Loaded += Window_Loaded;
            this.MouseDown += Window_MouseDown;
        }

        /// <summary>
        /// Public so it can be passed as an Action&lt;bool&gt; result callback; setting
        /// DialogResult closes a window opened with ShowDialog.
        /// </summary>
        public void SetDialogResult(bool dialogResultValue)
        {
            DialogResult = dialogResultValue;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application app = Application.Current;
            Window window = app.MainWindow;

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
