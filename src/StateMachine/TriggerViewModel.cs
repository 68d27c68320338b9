/*
 * Wraps one trigger as a draggable tree node and turns its data into display strings for the tree
 * and detail columns: name, icons, source type and value, connection state and data type. Each
 * getter recomputes from CurrentTrigger on every read and yields an empty string when the trigger,
 * or the piece it needs, is absent. Dropping one trigger node on a sibling under a Triggers group
 * reorders the owning transition's triggerList and the group's Children at the same positions. It
 * then marks the state machine modified through the canvas view model singleton.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WelvaTo.Behavior;
using DCS_Common;

namespace WelvaTo.StateMachine
{
    public class TriggerViewModel : SmTreeViewModelBase, IDropable, IDragable
    {
        public TriggerViewModel(AS_DynamicCellSUpervisorData.AS_Trigger tgr, SmTreeViewModelBase parent)
            :base(parent)
        {
            CurrentTrigger = tgr;
        }

        public AS_DynamicCellSUpervisorData.AS_Trigger CurrentTrigger { get; set; }

        public String Name { get { return GetDisplayName(); } }

        public string ImageString { get { return GetImageString(); } }

        public string ImageTypeString { get { return GetImageTypeString(); } }

        public string TriggerType { get { return CurrentTrigger == null ? String.Empty : CurrentTrigger.TriggerType.ToString(); } }

        /// <summary>
        /// Maps the NONE condition to an empty string so only real conditions are shown; any other
        /// value prints its enum name.
        /// </summary>
        public string Condition { get { return CurrentTrigger == null ? String.Empty : (CurrentTrigger.Condition == AS_DynamicCellSUpervisorData.DCS_TriggerCondition.NONE  ? String.Empty : CurrentTrigger.Condition.ToString()); } }

        public string SourceType { get { return GetSourceType(); } }

        public string SourceData { get { return GetSourceData(); } }

        public string ConnectionState { get { return GetConnectionState(); } }

        public string DataType { get { return GetDataType(); } }

        public string Comments { get { return CurrentTrigger == null ? String.Empty : CurrentTrigger.Comments; } }

        /// <summary>
        /// False for a null trigger; StrIsDisabled renders this as the bool's text, "True" or
        /// "False".
        /// </summary>
        public bool IsDisabled { get { return CurrentTrigger != null && CurrentTrigger.IsDisabled; } }

        public string StrIsDisabled { get { return this.IsDisabled.ToString(); } }

        private string GetDisplayName()
        {
            if (CurrentTrigger == null) return String.Empty;

            string displayName;
            // The name comes from a different member per trigger kind: the destination data's name
            // for DATA, the event's name for EVENT, the connection name for CONNECTION; any other
            // kind gives an empty string.
            switch (CurrentTrigger.TriggerType)
            {
                case AS_DynamicCellSUpervisorData.DCS_TriggerType.DATA:
                    // If the object's class does not match its TriggerType, the as-cast yields
                    // null and the name falls back to empty instead of throwing.
                    AS_DynamicCellSUpervisorData.AS_DataTrigger dataTrigger = CurrentTrigger as AS_DynamicCellSUpervisorData.AS_DataTrigger;

                    displayName = dataTrigger == null ? String.Empty : dataTrigger.DestData.Name;
                    break;
                case AS_DynamicCellSUpervisorData.DCS_TriggerType.EVENT:
                    AS_DynamicCellSUpervisorData.AS_EventTrigger evtTrigger = CurrentTrigger as AS_DynamicCellSUpervisorData.AS_EventTrigger;

                    displayName = evtTrigger == null ? String.Empty : evtTrigger.Event.Name;
                    break;
                case AS_DynamicCellSUpervisorData.DCS_TriggerType.CONNECTION:
                    AS_DynamicCellSUpervisorData.AS_ConnectionTrigger conTrigger = CurrentTrigger as AS_DynamicCellSUpervisorData.AS_ConnectionTrigger;

                    displayName = conTrigger == null ? String.Empty : conTrigger.ConnectionName;
                    break;
                default:
                    displayName = String.Empty;
                    break;
            }//end of switch

            return displayName;
        }

        private String GetImageString()
        {
            return "/Resources/IconTrigger.png";
        }

        private string GetImageTypeString()
        {
            if (CurrentTrigger == null) return String.Empty;

            string imageString;
            // EVENT triggers always get the E icon without looking at DestData; the others pick P
            // or C from the destination's ObjectType and get an empty string for any other object
            // type or a null DestData.
            if (CurrentTrigger.TriggerType == AS_DynamicCellSUpervisorData.DCS_TriggerType.EVENT)
            {
                imageString = "/Resources/IconE.png";
            }
            else
            {
                if (CurrentTrigger.DestData == null) return String.Empty;

                switch (CurrentTrigger.DestData.ObjectType)
                {
                    case AS_DynamicCellSUpervisorData.DCS_DataObjectType.PARAMETER:
                        imageString = "/Resources/IconP.png";
                        break;
                    case AS_DynamicCellSUpervisorData.DCS_DataObjectType.CONSTANT:
                        imageString = "/Resources/IconC.png";
                        break;
                    default:
                        imageString = String.Empty;
                        break;
                }//end of switch
            }//end of else if

            return imageString;
        }

        private String GetSourceData()
        {
            if(CurrentTrigger == null || CurrentTrigger.SrcData == null)
                return String.Empty;

            AS_DynamicCellSUpervisorData.AS_Data srcData = CurrentTrigger.SrcData;
            string dataString;

            // Picks what to show by source ObjectType: BOOL and STRING show the raw StrData,
            // CONSTANT and PARAMETER show the object's Name, and anything else falls to StrData.
            switch (CurrentTrigger.SrcData.ObjectType)
            {
                case AS_DynamicCellSUpervisorData.DCS_DataObjectType.BOOL:
                case AS_DynamicCellSUpervisorData.DCS_DataObjectType.STRING:
                    dataString = srcData.StrData;
                    break;
                case AS_DynamicCellSUpervisorData.DCS_DataObjectType.CONSTANT:
                case AS_DynamicCellSUpervisorData.DCS_DataObjectType.PARAMETER:
                    dataString = srcData.Name;
                    break;
                case AS_DynamicCellSUpervisorData.DCS_DataObjectType.EVENT:
                    AS_DynamicCellSUpervisorData.AS_Event evt = srcData as AS_DynamicCellSUpervisorData.AS_Event;

                    // An event with data items shows its name and its first item's name joined by
                    // a dot, e.g. event "Start" with first item "Id" gives "Start.Id"; an event
                    // with no items, or an EVENT-typed source that is not an AS_Event, shows only
                    // the name.
                    if (evt != null && evt.EventDataList.Count > 0)
                    {
                        dataString = srcData.Name + "." + evt.EventDataList[0].Name;
                    }
                    else
                    {
                        dataString = srcData.Name;
                    }
                    
                    break;
                default:
                    dataString = CurrentTrigger.SrcData.StrData;
                    break;
            }//end of switch

            return dataString;
        }

        private String GetSourceType()
        {
            if (CurrentTrigger == null || CurrentTrigger.SrcData == null)
            {
                return String.Empty;
            }

            AS_DynamicCellSUpervisorData.AS_Data srcData = CurrentTrigger.SrcData;
            // Decides by runtime class rather than ObjectType: any AS_Event reports EVENT, an
            // AS_DynamicData reports the ObjectType of the sourceData it wraps, and other data
            // report their own ObjectType.
            if (srcData is AS_DynamicCellSUpervisorData.AS_Event)
            {
                return AS_DynamicCellSUpervisorData.DCS_DataObjectType.EVENT.ToString();
            }
            else if (srcData is AS_DynamicCellSUpervisorData.AS_DynamicData)
            {
                AS_DynamicCellSUpervisorData.AS_DynamicData dynData = srcData as AS_DynamicCellSUpervisorData.AS_DynamicData;
                return dynData.sourceData.ObjectType.ToString();
            }
            else
            {
                return srcData.ObjectType.ToString();
            }            
        }

        private String GetConnectionState()
        {
            if (CurrentTrigger == null)
            {
                return String.Empty;
            }

            // Only connection triggers have a required state; all other trigger classes show an
            // empty string.
            if (CurrentTrigger is AS_DynamicCellSUpervisorData.AS_ConnectionTrigger)
            {
                AS_DynamicCellSUpervisorData.AS_ConnectionTrigger conTrigger = CurrentTrigger as AS_DynamicCellSUpervisorData.AS_ConnectionTrigger;
                return conTrigger.RequiredState.ToString();
            }
            else
            {
                return String.Empty;
            }

        }

        private String GetDataType()
        {
            if (CurrentTrigger == null)
            {
                return String.Empty;
            }

            // Only AS_DataTrigger instances report a type, and it is the destination data's Type;
            // a data trigger without DestData gives an empty string.
            if (CurrentTrigger is AS_DynamicCellSUpervisorData.AS_DataTrigger)
            {
                AS_DynamicCellSUpervisorData.AS_Data data = CurrentTrigger.DestData;
                if (data != null)
                {
                    return data.Type.ToString();
                }
            }

            return String.Empty;
        }

        #region IDropable

        Type IDropable.DataType
        {
            get { return typeof(TriggerViewModel); }
        }

        void IDropable.Drop(object data, int index)
        {
            TriggerViewModel srcTrig = data as TriggerViewModel;

            if (srcTrig == null || srcTrig.CurrentTrigger == null || CurrentTrigger == null)
                return;

            // A drop onto the same trigger, matched by db_ID, is ignored; a data trigger counts as
            // inside a data group when its parent node is a TriggerViewModel.
            if (srcTrig.CurrentTrigger.db_ID == CurrentTrigger.db_ID)
                return;

            //can't move a data trigger to a data group
            if (srcTrig.CurrentTrigger is AS_DynamicCellSUpervisorData.AS_DataTrigger && srcTrig.Parent is TriggerViewModel)
                return;

            //different parent... can't drag & drop
            if (this.Parent != srcTrig.Parent)
                return;

            // Indexes are taken from Children and applied unchanged to triggerList, so the two
            // must list the triggers in the same order.
            int destIndex = this.Parent.Children.IndexOf(this);
            int srcIndex = srcTrig.Parent.Children.IndexOf(srcTrig);

            if (destIndex == -1 || srcIndex == -1)
                return;

            // Only siblings directly under a Triggers node with a transition are reordered; under
            // any other parent the drop does nothing.
            if (this.Parent is TriggersViewModel)
            {
                TriggersViewModel triggers = this.Parent as TriggersViewModel;

                AS_DynamicCellSUpervisorData.AS_Transition transition = triggers.CurrentTransition;
                if (transition != null)
                {
                    // Remove then insert puts the source at the target's former index: in
                    // [T1,T2,T3], dropping T3 on T1 gives srcIndex 2, destIndex 0 and [T3,T1,T2].
                    transition.triggerList.RemoveAt(srcIndex);
                    transition.triggerList.Insert(destIndex, srcTrig.CurrentTrigger);

                    this.Parent.Children.RemoveAt(srcIndex);
                    this.Parent.Children.Insert(destIndex, srcTrig);

                    StateMachineCanvasViewModel.Instance().SetStateMachineModified(srcTrig);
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
            get { return typeof(TriggerViewModel); }
        }

        void IDragable.Remove(object data)
        {
        }

        #endregion //IDragable
    }
}
