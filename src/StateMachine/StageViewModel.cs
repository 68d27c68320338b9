using System;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Behavior;

namespace WelvaTo.StateMachine
{
    /// <summary>
    /// Tree node for one stage under a state. ActionViewModel.Drop reorders child actions only when
    /// the stage is an AS_ActionStage.
    /// </summary>
    public class StageViewModel : SmTreeViewModelBase
    {
        public StageViewModel(AS_Stage st, StateViewModel parent)
            : base(parent)
        {
            CurrentStage = st;
        }

        public AS_Stage CurrentStage
        {
            get;
            private set;
        }

        public string StageName
        {
            get 
            { 
                return this.GetDisplayName();
            }
        }

        public string ImageString
        {
            get
            {
                string iconType = @"/Resources/IconStage.png";
                return iconType;
            }
        }

        /// <summary>
        /// Maps the stage type to its heading. A null stage, or any type other than entry, exit or
        /// transition, shows "UNKNOWN".
        /// </summary>
        private string GetDisplayName()
        {
            string stateType = "UNKNOWN";
            if (CurrentStage == null)
            {
                return stateType;
            }

            DCS_StageType backend_stageType = CurrentStage.Type;
            switch (backend_stageType)
            {
                case DCS_StageType.DcsEntryStage:
                    stateType = "Entry Actions";
                    break;
                case DCS_StageType.DcsExitStage:
                    stateType = "Exit Actions";
                    break;
                case DCS_StageType.DcsTransitionStage:
                    stateType = "Transitions";
                    break;
            }

            return stateType;
        }

        
    }
}
