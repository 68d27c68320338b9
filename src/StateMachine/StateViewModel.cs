/*
 * Exposes one state from the supervisor data as read-only display strings for a tree node, passing
 * no parent node to the base.
 */
using System;

namespace WelvaTo.StateMachine
{
    public class StateViewModel : SmTreeViewModelBase
    {  
        public StateViewModel(AS_DynamicCellSUpervisorData.AS_State state)
            :base(null)
        {
            CurrentState = state;
        }

        public AS_DynamicCellSUpervisorData.AS_State CurrentState { get; private set; }

        public string StateName { get { return CurrentState.Name; } }

        public string ImageString { get { return "/Resources/IconState.png"; } }

        public string StateType { get { return CurrentState.Type.ToString(); } }

        /// <summary>
        /// Turns the boolean flag into the upper-case text "TRUE" or "FALSE" for display.
        /// </summary>
        public string RemoveEvents { get { return CurrentState.RemoveEvents ? "TRUE" : "FALSE"; } }

        public string Comments { get { return CurrentState.Comments; } }
    }
}
