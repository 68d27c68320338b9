/*
 * Main window code-behind; it only loads the content defined in XAML.
 */
using System.Windows;

namespace WelvaTo
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
