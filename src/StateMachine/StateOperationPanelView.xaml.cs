/*
 * Code-behind for the state operation panel user control, whose constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace WelvaTo.StateMachine
{
    public partial class StateOperationPanelView : UserControl
    {
        public StateOperationPanelView()
        {
            InitializeComponent();
        }
    }
}
