/*
 * Code-behind for the state machine canvas view; it only loads the view's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace WelvaTo.StateMachine
{
    /// <summary>
    /// Interaction logic for StateMachineCanvasView.xaml
    /// </summary>
    public partial class StateMachineCanvasView : UserControl
    {
        public StateMachineCanvasView()
        {
            InitializeComponent();
        }
    }
}
