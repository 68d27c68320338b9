// Stand-in for the maker's AS_DynamicCellSUpervisorData library (the state-machine model),
// written from its callers in src/. Every new object gets a new db_ID; lists start empty.
// References between states are not written to a file: a transition keeps its destination's
// name, and DCSUIManager restores the references by name when it reads a project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace AS_DynamicCellSUpervisorData
{
    [XmlInclude(typeof(AS_Data)), XmlInclude(typeof(AS_Trigger)), XmlInclude(typeof(AS_State)), XmlInclude(typeof(AS_Stage)), XmlInclude(typeof(AS_Transition))]
    public class DCS_Object
    {
        public DCS_Object()
        {
            db_ID = Guid.NewGuid();
        }

        public Guid db_ID { get; set; }
    }

    public class AS_StateMachine
    {
        public AS_StateMachine()
        {
            StateList = new List<AS_State>();
        }

        public AS_StateMachine(string name)
            : this()
        {
            Name = name;
        }

        public AS_StateMachine(string name, string cellId, string comments)
            : this(name)
        {
            CellID = cellId;
            Description = comments;
        }

        public string Name { get; set; }

        public string CellID { get; set; }

        public string Description { get; set; }

        public List<AS_State> StateList { get; set; }
    }

    public class AS_State : DCS_Object
    {
        public AS_State()
        {
            StageList = new List<AS_Stage>();
        }

        public AS_State(string name, DCS_StateType type)
            : this()
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public DCS_StateType Type { get; set; }

        public bool RemoveEvents { get; set; }

        public string Comments { get; set; }

        public List<AS_Stage> StageList { get; set; }
    }

    [XmlInclude(typeof(AS_ActionStage)), XmlInclude(typeof(AS_EntryStage)), XmlInclude(typeof(AS_ExitStage)), XmlInclude(typeof(AS_TransitionStage))]
    public class AS_Stage : DCS_Object
    {
        public DCS_StageType Type { get; set; }
    }

    public class AS_ActionStage : AS_Stage
    {
        public AS_ActionStage()
        {
            ActionList = new List<AS_Data>();
        }

        public List<AS_Data> ActionList { get; set; }
    }

    public class AS_EntryStage : AS_ActionStage
    {
        public AS_EntryStage()
        {
            Type = DCS_StageType.ENTRY;
        }

        public AS_EntryStage(List<AS_Data> actions)
            : this()
        {
            ActionList = actions ?? new List<AS_Data>();
        }
    }

    public class AS_ExitStage : AS_ActionStage
    {
        public AS_ExitStage()
        {
            Type = DCS_StageType.EXIT;
        }

        public AS_ExitStage(List<AS_Data> actions)
            : this()
        {
            ActionList = actions ?? new List<AS_Data>();
        }
    }

    public class AS_TransitionStage : AS_Stage
    {
        public AS_TransitionStage()
        {
            Type = DCS_StageType.TRANSITION;
            TransitionList = new List<AS_Transition>();
        }

        public AS_TransitionStage(List<AS_Transition> transitions)
            : this()
        {
            TransitionList = transitions ?? new List<AS_Transition>();
        }

        public List<AS_Transition> TransitionList { get; set; }

        [XmlIgnore]
        public AS_State destinationState { get; set; }
    }

    public class AS_Transition : DCS_Object
    {
        private AS_State _destinationState;

        public AS_Transition()
        {
            triggerList = new List<AS_Trigger>();
            actionList = new List<AS_Data>();
        }

        public AS_Transition(string destinationName, List<AS_Trigger> triggers, List<AS_Data> actions)
        {
            this.destinationName = destinationName;
            triggerList = triggers ?? new List<AS_Trigger>();
            actionList = actions ?? new List<AS_Data>();
        }

        public AS_Transition(AS_State destinationState, List<AS_Trigger> triggers, List<AS_Data> actions)
            : this(destinationState == null ? null : destinationState.Name, triggers, actions)
        {
            _destinationState = destinationState;
        }

        public string destinationName { get; set; }

        /// <summary>
        /// Setting the destination state also takes its name.
        /// </summary>
        [XmlIgnore]
        public AS_State destinationState
        {
            get
            {
                return _destinationState;
            }
            set
            {
                _destinationState = value;
                if (value != null)
                {
                    destinationName = value.Name;
                }
            }
        }

        public List<AS_Trigger> triggerList { get; set; }

        public List<AS_Data> actionList { get; set; }

        public string Comments { get; set; }

        public bool IsDisabled { get; set; }
    }

    /// <summary>
    /// A value or a reference to one (configuration item, PLC item, event field, system data, text).
    /// The typed constructors keep the value in its typed field and in StrData as text.
    /// </summary>
    [XmlInclude(typeof(AS_Event)), XmlInclude(typeof(AS_DynamicData)), XmlInclude(typeof(AS_SystemData))]
    public class AS_Data : DCS_Object
    {
        public AS_Data()
        {
            DataList = new List<AS_Data>();
            Type = DCS_DataType.STRING;
            ObjectType = DCS_DataObjectType.STRING;
        }

        /// <summary>
        /// A text value; it names the data too.
        /// </summary>
        public AS_Data(string value)
            : this()
        {
            Name = value;
            StrData = value;
        }

        public AS_Data(bool value)
            : this()
        {
            SetValue(value);
        }

        public AS_Data(char value)
            : this()
        {
            SetValue(value);
        }

        public AS_Data(double value)
            : this()
        {
            SetValue(value);
        }

        public AS_Data(long value)
            : this()
        {
            SetValue(value);
        }

        public AS_Data(AS_Data source)
            : this()
        {
            if (source == null)
            {
                return;
            }
            Name = source.Name;
            Type = source.Type;
            ObjectType = source.ObjectType;
            BoolData = source.BoolData;
            CharData = source.CharData;
            DoubleData = source.DoubleData;
            IntData = source.IntData;
            StrData = source.StrData;
            Comments = source.Comments;
            IsDisabled = source.IsDisabled;
            IsEditable = source.IsEditable;
            foreach (AS_Data item in source.DataList)
            {
                DataList.Add(new AS_Data(item));
            }
        }

        public AS_Data(string name, DCS_DataObjectType objectType)
            : this()
        {
            Name = name;
            ObjectType = objectType;
        }

        public AS_Data(string name, List<AS_Data> dataList)
            : this()
        {
            Name = name;
            Type = DCS_DataType.LIST;
            DataList = dataList ?? new List<AS_Data>();
        }

        public AS_Data(string name, DCS_DataType type, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            Type = type;
        }

        public AS_Data(string name, bool value, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            SetValue(value);
        }

        public AS_Data(string name, char value, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            SetValue(value);
        }

        public AS_Data(string name, double value, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            SetValue(value);
        }

        public AS_Data(string name, long value, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            SetValue(value);
        }

        public AS_Data(string name, string value, DCS_DataObjectType objectType)
            : this(name, objectType)
        {
            StrData = value;
        }

        private void SetValue(bool value)
        {
            Type = DCS_DataType.BOOL;
            BoolData = value;
            StrData = value.ToString();
        }

        private void SetValue(char value)
        {
            Type = DCS_DataType.CHAR;
            CharData = value;
            StrData = value.ToString();
        }

        private void SetValue(double value)
        {
            Type = DCS_DataType.DOUBLE;
            DoubleData = value;
            StrData = value.ToString(CultureInfo.InvariantCulture);
        }

        private void SetValue(long value)
        {
            Type = DCS_DataType.INT;
            IntData = value;
            StrData = value.ToString(CultureInfo.InvariantCulture);
        }

        public string Name { get; set; }

        public DCS_DataType Type { get; set; }

        public DCS_DataObjectType ObjectType { get; set; }

        public bool BoolData { get; set; }

        public char CharData { get; set; }

        public double DoubleData { get; set; }

        public long IntData { get; set; }

        public string StrData { get; set; }

        public List<AS_Data> DataList { get; set; }

        public string Comments { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsEditable { get; set; }
    }

    /// <summary>
    /// An event; its fields are in EventDataList, which is the same list as DataList.
    /// </summary>
    public class AS_Event : AS_Data
    {
        public AS_Event()
        {
            ObjectType = DCS_DataObjectType.EVENT;
        }

        public AS_Event(string name, List<AS_Data> dataList)
            : this()
        {
            Name = name;
            DataList = dataList ?? new List<AS_Data>();
        }

        public AS_Event(string name, AS_Data data)
            : this(name, new List<AS_Data>())
        {
            if (data != null)
            {
                DataList.Add(data);
            }
        }

        public AS_Event(string name, bool removeFromQueue, AS_Data data)
            : this(name, data)
        {
            RemoveFromQueue = removeFromQueue;
        }

        public AS_Event(string name, bool removeFromQueue, List<AS_Data> dataList)
            : this(name, dataList)
        {
            RemoveFromQueue = removeFromQueue;
        }

        [XmlIgnore]
        public List<AS_Data> EventDataList
        {
            get { return DataList; }
            set { DataList = value; }
        }

        public bool RemoveFromQueue { get; set; }
    }

    /// <summary>
    /// An action: the destination data takes the source data through the operator.
    /// </summary>
    public class AS_DynamicData : AS_Data
    {
        public AS_DynamicData()
        {
        }

        public AS_DynamicData(AS_Data dest, AS_Data source)
            : this(dest, source, DCS_DataAction.Equal)
        {
        }

        public AS_DynamicData(AS_Data dest, AS_Data source, DCS_DataAction action)
            : base(dest)
        {
            sourceData = source;
            Action = action;
        }

        public AS_Data sourceData { get; set; }

        public DCS_DataAction Action { get; set; }
    }

    public class AS_SystemData : AS_Data
    {
        public AS_SystemData()
        {
            ObjectType = DCS_DataObjectType.SYSTEM;
        }

        public AS_SystemData(AS_SystemDataType systemType, string format)
            : this()
        {
            Name = systemType.ToString();
            SystemType = systemType;
            Format = format;
        }

        public AS_SystemDataType SystemType { get; set; }

        public string Format { get; set; }
    }

    [XmlInclude(typeof(AS_DataTrigger)), XmlInclude(typeof(AS_EventTrigger)), XmlInclude(typeof(AS_ConnectionTrigger))]
    public class AS_Trigger : DCS_Object
    {
        public DCS_TriggerType TriggerType { get; set; }

        public DCS_TriggerCondition Condition { get; set; }

        public AS_Data DestData { get; set; }

        public AS_Data SrcData { get; set; }

        public string Comments { get; set; }

        public bool IsDisabled { get; set; }
    }

    /// <summary>
    /// Fires when the destination data meets the condition against the source data.
    /// </summary>
    public class AS_DataTrigger : AS_Trigger
    {
        public AS_DataTrigger()
        {
            TriggerType = DCS_TriggerType.DATA;
        }

        public AS_DataTrigger(AS_Data dest, AS_Data src, DCS_TriggerCondition condition)
            : this()
        {
            DestData = dest;
            SrcData = src;
            Condition = condition;
        }
    }

    /// <summary>
    /// Fires when the event arrives and its data triggers hold.
    /// </summary>
    public class AS_EventTrigger : AS_Trigger
    {
        public AS_EventTrigger()
        {
            TriggerType = DCS_TriggerType.EVENT;
            DataList = new List<AS_DataTrigger>();
            Event = new AS_Event();
        }

        public AS_EventTrigger(string eventName, bool removeFromQueue, List<AS_DataTrigger> dataList)
            : this(eventName, null, removeFromQueue, dataList)
        {
        }

        public AS_EventTrigger(string eventName, string sourceComponent, bool removeFromQueue, List<AS_DataTrigger> dataList)
            : this()
        {
            SourceComponent = sourceComponent;
            DataList = dataList ?? new List<AS_DataTrigger>();
            Event = new AS_Event(eventName, removeFromQueue, new List<AS_Data>());
        }

        [XmlIgnore]
        public string EventName
        {
            get { return Event.Name; }
            set { Event.Name = value; }
        }

        [XmlIgnore]
        public bool RemoveFromQueue
        {
            get { return Event.RemoveFromQueue; }
            set { Event.RemoveFromQueue = value; }
        }

        public string SourceComponent { get; set; }

        public List<AS_DataTrigger> DataList { get; set; }

        public AS_Event Event { get; set; }
    }

    /// <summary>
    /// Fires when the named connection reaches the required state.
    /// </summary>
    public class AS_ConnectionTrigger : AS_Trigger
    {
        public AS_ConnectionTrigger()
        {
            TriggerType = DCS_TriggerType.CONNECTION;
        }

        public AS_ConnectionTrigger(string connectionName, DCS_ConnectionState requiredState)
            : this()
        {
            ConnectionName = connectionName;
            RequiredState = requiredState;
        }

        public string ConnectionName { get; set; }

        public DCS_ConnectionState RequiredState { get; set; }
    }
}
