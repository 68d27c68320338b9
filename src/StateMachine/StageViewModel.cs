/*
 * Presents one stage of a state under its state node, titled by the kind of stage and shown with a
 * fixed stage icon. CurrentStage cannot be changed after construction, and ActionViewModel.Drop
 * reads it to reach the stage's ActionList when reordering.
 */
using System;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Behavior;

namespace WelvaTo.StateMachine
{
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
                return @"/Resources/IconStage.png";
            }
        }

        /// <summary>
        /// Maps entry, exit and transition stages to their headings. A missing stage, or any other
        /// Type, keeps "UNKNOWN".
        /// </summary>
        private string GetDisplayName()
        {
            string displayName = "UNKNOWN";
            if (CurrentStage == null)
            {
                return displayName;
            }

            switch (CurrentStage.Type)
            {
                case DCS_StageType.DcsEntryStage:
                    displayName = "Entry Actions";
                    break;
                case DCS_StageType.DcsExitStage:
                    displayName = "Exit Actions";
                    break;
                case DCS_StageType.DcsTransitionStage:
                    displayName = "Transitions";
                    break;
            }

            return displayName;
        }

        
    }
}
