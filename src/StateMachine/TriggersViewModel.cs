/*
 * Groups a transition's trigger nodes under a node labelled "Triggers", capturing the parent's
 * transition once at construction so trigger drops can reorder its triggerList; a null parent
 * leaves it null.
 */
using DCS_Common;

namespace WelvaTo.StateMachine
{
    public class TriggersViewModel : SmTreeViewModelBase
    {
        private readonly string _name;
        private readonly AS_DynamicCellSUpervisorData.AS_Transition _transition;

        public TriggersViewModel(TransitionViewModel parent)
            :base(parent)
        {
            _name = "Triggers";
            _transition = parent == null ? null : parent.CurrentTransition;
        }

        public AS_DynamicCellSUpervisorData.AS_Transition CurrentTransition { get { return _transition; } }

        public string Name { get { return _name; } }

        public string ImageString { get { return "/Resources/IconTrigger.png"; } }
    }
}
