/*
 * Groups a transition's actions under a fixed "Actions" node in the state machine tree. It
 * captures the parent TransitionViewModel's CurrentTransition once, at construction, so that
 * ActionViewModel.Drop can reorder that transition's actionList. A null parent leaves the
 * transition null, and drops under such a node do nothing.
 */
using System.Windows;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Behavior;


namespace WelvaTo.StateMachine
{
    public class ActionsViewModel : SmTreeViewModelBase
    {
        private readonly string _name;
        private readonly AS_Transition _transition;
        
        public ActionsViewModel(TransitionViewModel parent)
            : base(parent)
        {
            _name = "Actions";
            _transition = parent == null ? null : parent.CurrentTransition;
        }

        public AS_Transition CurrentTransition
        {
            get
            {
                return _transition;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public string ImageString
        {
            get
            {
                return @"/Resources/IconAction.png";
            }
        }
    }
}
