/*
 * Wraps one transition as a draggable tree node under a stage. It derives display text and trigger
 * and action counts from the transition, and treats a null transition as empty. Dropping one
 * transition node onto a sibling reorders both the stage's TransitionList and the parent's
 * Children at the same positions. It then flags the state machine as modified through the shared
 * canvas view model singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DCS_Common;
using WelvaTo.Behavior;

namespace WelvaTo.StateMachine
{
    public class TransitionViewModel : SmTreeViewModelBase, IDropable, IDragable
    {
        string _num;
      
        public TransitionViewModel(AS_DynamicCellSUpervisorData.AS_Transition tr, StageViewModel parent, int num)
            : base(parent)
        {
            CurrentTransition = tr;
            // A num of 0 means no suffix, so 0 gives an empty string and 3 gives "3".
            _num = num == 0 ? string.Empty : num.ToString();
        }

        public AS_DynamicCellSUpervisorData.AS_Transition CurrentTransition { get; private set; }

        public string Name { get { return GetDisplayName(); } }

        public string ImageString { get { return "/Resources/IconTransition.png"; } }

        public String DestinationState { get { return CurrentTransition == null ? string.Empty : CurrentTransition.destinationName; } }

        public string Comments { get { return CurrentTransition == null ? String.Empty : CurrentTransition.Comments; } }

        public bool IsDisabled { get { return CurrentTransition != null && CurrentTransition.IsDisabled; } }

        public string StrIsDisabled { get { return this.IsDisabled.ToString(); } }

        /// <summary>
        /// Counts as 0 when either the transition or its trigger list is null; NumOfActions does
        /// the same for the action list.
        /// </summary>
        public int NumOfTriggers { get { return CurrentTransition == null ? 0 : (CurrentTransition.triggerList == null ? 0 : CurrentTransition.triggerList.Count); } }

        public int NumOfActions { get { return CurrentTransition == null ? 0 : (CurrentTransition.actionList == null ? 0 : CurrentTransition.actionList.Count); } }

        private String GetDisplayName()
        {
            if (CurrentTransition == null) return String.Empty;

            // Prefers the linked state's Name and falls back to the stored destinationName when no
            // state object is attached; e.g. destination "Idle" with _num "2" yields "Idle-2".
            String displayName = CurrentTransition.destinationState == null ? CurrentTransition.destinationName : CurrentTransition.destinationState.Name;
            if (string.IsNullOrEmpty(_num))
                return displayName;

            return displayName + "-" + _num;
        }

        #region IDropable

        Type IDropable.DataType
        {
          get { return typeof(TransitionViewModel); }
        }

        void IDropable.Drop(object data, int index)
        {
            TransitionViewModel srcTran = data as TransitionViewModel;

            if (srcTran == null || srcTran.CurrentTransition == null || CurrentTransition == null)
                return;

            // Dropping a transition onto itself, judged by matching db_ID, changes nothing.
            if (srcTran.CurrentTransition.db_ID == CurrentTransition.db_ID)
                return;

            //different parent... can't drag & drop
            if (this.Parent != srcTran.Parent)
                return;

            // Positions come from Children and are reused on TransitionList, so both lists must
            // hold the transitions in the same order.
            int destIndex = this.Parent.Children.IndexOf(this);
            int srcIndex = srcTran.Parent.Children.IndexOf(srcTran);

            if (destIndex == -1 || srcIndex == -1)
                return;

            if (Parent is StageViewModel)
            {
                StageViewModel stageVM = Parent as StageViewModel;
                if (stageVM.CurrentStage is AS_DynamicCellSUpervisorData.AS_TransitionStage)
                {
                    AS_DynamicCellSUpervisorData.AS_TransitionStage transitionStage = stageVM.CurrentStage as AS_DynamicCellSUpervisorData.AS_TransitionStage;
                    // Remove-then-insert moves the source to the target's old slot: with [A,B,C],
                    // dropping A on C gives srcIndex 0, destIndex 2 and [B,C,A]; dropping C on A
                    // gives [C,A,B].
                    transitionStage.TransitionList.RemoveAt(srcIndex);
                    transitionStage.TransitionList.Insert(destIndex, srcTran.CurrentTransition);

                    Parent.Children.RemoveAt(srcIndex);
                    Parent.Children.Insert(destIndex, srcTran);

                    StateMachineCanvasViewModel.Instance().SetStateMachineModified(srcTran);
                }
            }
        }
        
        void IDropable.DropTo(object i_Data, Point i_Position)
        {
           
        }

        #endregion //IDropable
        
        #region IDragable

        Type IDragable.DataType
        {
            get { return typeof(TransitionViewModel); }
        }

        void IDragable.Remove(object data)
        {
          
        }

        #endregion //IDragable
    }
}
