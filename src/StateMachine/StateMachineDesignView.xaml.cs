/*
 * Code-behind for the state machine designer user control, whose constructor only loads the
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelvaTo.StateMachine
{
    public partial class StateMachineDesignView : UserControl
    {
        public StateMachineDesignView()
        {
            InitializeComponent();
        }
    }
}
