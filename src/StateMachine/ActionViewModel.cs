/*
 * Presents one action record of the state machine as a tree node, turning the AS_Data it wraps
 * into strings for binding: name, icons, action kind, source, data type, comments and disabled
 * flag. Each string property delegates to a private Get method, which returns an empty or
 * "UNKNOWN" value first when CurrentAction is null. The node is both a drag source and a drop
 * target, so a user can reorder actions among siblings. A drop moves the dragged action in the
 * underlying action list and in the parent's Children together, then flags the state machine as
 * modified.
 */
using System;
using System.Windows;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Behavior;


namespace WelvaTo.StateMachine
{
    public class ActionViewModel : SmTreeViewModelBase, IDropable, IDragable
    {
        public ActionViewModel(AS_Data ac, SmTreeViewModelBase parent)
            : base(parent)
        {
            CurrentAction = ac;
        }

        /// <summary>
        /// Can be set after construction, and the derived properties read it on every get, but no
        /// change notification is raised here when it is replaced.
        /// </summary>
        public AS_Data CurrentAction
        {
            get;
            set;
        }

        public string Name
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
                return this.GetImageString();
            }
        }

        public string ImageTypeString
        {
            get
            {
                return this.GetImageTypeString();
            }
        }

        public string ActionType
        {
            get
            {
                if (CurrentAction != null)
                {
                    return CurrentAction.ObjectType.ToString();
                }

                return "UNKNOWN";
            }
        }

        public string ActionAction
        {
            get
            {
                return this.GetActionAction();
            }
        }

        public string SourceType
        {
            get
            {
                return this.GetSourceType();
            }
        }

        public string SourceData
        {
            get
            {
                return this.GetSourceData();
            }
        }

        public string DataType
        {
            get
            {
                return this.GetDataType();
            }
        }

        /// <summary>
        /// True only when the dynamic action's Action enum renders as "ASSIGN". Records that are
        /// not AS_DynamicData get "NOACTION" from GetActionAction, so they never show a source.
        /// </summary>
        public bool ShowSource
        {
            get
            {
                string action = ActionAction;
                if (action == "ASSIGN")
                {
                    return true;
                }

                return false;
            }
        }

        public string Comments
        {
            get
            {
                if (CurrentAction != null)
                {
                    return CurrentAction.Comments;
                }

                return string.Empty;
            }
        }

        public bool IsDisabled
        {
            get
            {
                return (CurrentAction != null ? CurrentAction.IsDisabled : false);
            }
        }

        public string StrIsDisabled
        {
            get
            {
                return IsDisabled.ToString();
            }
        }

        private string GetDisplayName()
        {
            if (CurrentAction == null)
            {
                return string.Empty;
            }

            return CurrentAction.Name;
        }

        /// <summary>
        /// Every non-null action gets this same icon; the icon that varies by kind comes from
        /// GetImageTypeString.
        /// </summary>
        private string GetImageString()
        {
            if (CurrentAction == null)
            {
                return string.Empty;
            }

            return @"/Resources/IconAction.png";
        }

        /// <summary>
        /// Picks a badge for parameters, constants and events; any other ObjectType gets an empty
        /// path.
        /// </summary>
        private string GetImageTypeString()
        {
            if (CurrentAction == null)
            {
                return string.Empty;
            }

            switch (CurrentAction.ObjectType)
            {
                case DCS_DataObjectType.DcsParameter:
                    return @"/Resources/IconP.png";
                case DCS_DataObjectType.DcsConstant:
                    return @"/Resources/IconC.png";
                case DCS_DataObjectType.DcsEvent:
                    return @"/Resources/IconE.png";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Text for the source column. For dynamic data with a source, constant and parameter
        /// values show their StrData, and an event with at least one data field shows
        /// "EventName.FirstFieldName". Anything else, including an event with no fields, shows the
        /// source's Name. For example, a source event named Start whose first field is Id gives
        /// "Start.Id". A non-dynamic record, or a dynamic one with no source, falls through to its
        /// own StrData.
        /// </summary>
        private string GetSourceData()
        {
            if (CurrentAction == null)
            {
                return string.Empty;
            }

            if (CurrentAction is AS_DynamicData)
            {
                AS_DynamicData dynaFunc = CurrentAction as AS_DynamicData;
                AS_Data sourceData = dynaFunc.sourceData;
                if (sourceData != null)
                {
                    if (sourceData.ObjectType == DCS_DataObjectType.DcsConstantValue ||
                             sourceData.ObjectType == DCS_DataObjectType.DcsParameterValue)
                    {
                        return sourceData.StrData;
                    }
                    else if (sourceData.ObjectType == DCS_DataObjectType.DcsEvent)
                    {
                        AS_Event asEvent = sourceData as AS_Event;
                        if (asEvent != null && asEvent.EventDataList.Count > 0)
                        {
                            return sourceData.Name + "." + asEvent.EventDataList[0].Name;
                        }
                    }

                    return sourceData.Name;
                }
            }

            {
                return CurrentAction.StrData;
            }
        }

        /// <summary>
        /// Non-dynamic records report NOACTION; "UNKNOWN" is kept for a missing record.
        /// </summary>
        private string GetActionAction()
        {
            if (CurrentAction == null)
            {
                return "UNKNOWN";
            }

            if (CurrentAction is AS_DynamicData)
            {
                AS_DynamicData dynaFunc = CurrentAction as AS_DynamicData;
                return dynaFunc.Action.ToString();
            }

            return DCS_DataAction.NOACTION.ToString();
        }

        /// <summary>
        /// The AS_Event test runs before the AS_DynamicData test, so an event reports DcsEvent
        /// whatever its source. A dynamic record reports its source's ObjectType, and every other
        /// record is reported as DcsConstantValue.
        /// </summary>
        private string GetSourceType()
        {
            if (CurrentAction == null)
            {
                return "UNKNOWN";
            }

            if (CurrentAction is AS_Event)
            {
                return DCS_DataObjectType.DcsEvent.ToString();
            }
            else if (CurrentAction is AS_DynamicData)
            {
                AS_DynamicData dynaFunc = CurrentAction as AS_DynamicData;
                if (dynaFunc.sourceData == null)
                {
                    return "UNKNOWN";
                }

                return dynaFunc.sourceData.ObjectType.ToString();
            }

            return DCS_DataObjectType.DcsConstantValue.ToString();
        }

        /// <summary>
        /// Events show no data type; other records report the name of their Type enum.
        /// </summary>
        private string GetDataType()
        {
            if (CurrentAction == null)
            {
                return string.Empty;
            }

            if (CurrentAction is AS_Event)
            {
                return string.Empty;
            }
            else
            { 
                return CurrentAction.Type.ToString();
            }               
        }

        #region IDropable Members

        /// <summary>
        /// Only ActionViewModel payloads are accepted as drops.
        /// </summary>
        Type IDropable.DataType
        {
            get { return typeof(ActionViewModel); }
        }

        /// <summary>
        /// Reorders by dropping one action onto another. Nothing happens when either side has no
        /// record, when both carry the same db_ID, or when they have different parents, so actions
        /// never move between stages or transitions.
        /// </summary>
        void IDropable.Drop(object data, int index)
        {
            var item = data as ActionViewModel;
            if (item == null || item.CurrentAction == null || this.CurrentAction == null)
            {
                return;
            }

            if (item.CurrentAction.db_ID == this.CurrentAction.db_ID)
            {
                return;
            }

            if(this.Parent != item.Parent)
            {
                return;
            }

            SmTreeViewModelBase parent = this.Parent;
            // Both indexes come from Children and are then applied to the data list as well, so
            // Children must hold the same order as the stage's ActionList or the transition's
            // actionList.
            int currentIndex = parent.Children.IndexOf(this);
            int itemIndex = item.Parent.Children.IndexOf(item);
            if (currentIndex == -1 || itemIndex == -1)
            {
                return;
            }

            // Only an action stage has an action list to reorder; a StageViewModel over any other
            // stage kind ignores the drop.
            if (parent is StageViewModel)
            {
                StageViewModel stageVm = parent as StageViewModel;
                if (stageVm.CurrentStage is AS_ActionStage)
                {
                    AS_ActionStage actionStage = stageVm.CurrentStage as AS_ActionStage;

                    // Removes the dragged item, then inserts it at the target's old index. With
                    // [A,B,C], dropping A on C gives indexes 0 and 2 and the result [B,C,A];
                    // dropping C on A gives 2 and 0 and the result [C,A,B].
                    actionStage.ActionList.RemoveAt(itemIndex);
                    actionStage.ActionList.Insert(currentIndex, item.CurrentAction);
                    // The view list is changed with the same indexes straight after the data list
                    // so the two stay in step.
                    parent.Children.RemoveAt(itemIndex);
                    parent.Children.Insert(currentIndex, item);

                    StateMachineCanvasViewModel.Instance().SetStateMachineModified(item);
                }
            }
            else if (parent is ActionsViewModel)
            {
                ActionsViewModel actionsVm = parent as ActionsViewModel;

                // An Actions group with no transition leaves the order unchanged.
                AS_Transition transition = actionsVm.CurrentTransition;
                if (transition != null)
                {
                    transition.actionList.RemoveAt(itemIndex);
                    transition.actionList.Insert(currentIndex, item.CurrentAction);
                    parent.Children.RemoveAt(itemIndex);
                    parent.Children.Insert(currentIndex, item);

                    StateMachineCanvasViewModel.Instance().SetStateMachineModified(item);
                }
            }
        }

        void IDropable.DropTo(object i_Data, Point i_Position)
        {
        }

        #endregion // IDropable Members

        #region IDragable Members

        Type IDragable.DataType
{
            get { return typeof(ActionViewModel); }
        }

        void IDragable.Remove(object data)
        {
        }

        #endregion // IDragable Members
    }
}
