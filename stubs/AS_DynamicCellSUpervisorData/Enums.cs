// Stand-in for the maker's AS_DynamicCellSUpervisorData library (the state-machine model),
// written from its callers in src/. Names that src/ spells in several ways are aliases of one
// value, so a value stored by one file is recognised by another.
namespace AS_DynamicCellSUpervisorData
{
    public enum DCS_StateType
    {
        NORMAL,
        STARTUP,
        EXIT,
        BACKGROUND,
        ASFAULT,
        ASINPUT
    }

    public enum DCS_StageType
    {
        ENTRY,
        ENTRYSTAGE = ENTRY,
        DcsEntryStage = ENTRY,
        EXIT,
        EXITSTAGE = EXIT,
        DcsExitStage = EXIT,
        TRANSITION,
        TRANSITIONSTAGE = TRANSITION,
        DcsTransitionStage = TRANSITION
    }

    public enum DCS_DataType
    {
        BOOL,
        BOOLEAN = BOOL,
        Boolean = BOOL,
        CHAR,
        Char = CHAR,
        Character = CHAR,
        DOUBLE,
        Double = DOUBLE,
        FLOAT_DOUBLE = DOUBLE,
        Decimal = DOUBLE,
        INT,
        INT_LONG = INT,
        Integer = INT,
        STRING,
        String = STRING,
        LIST,
        Structure
    }

    public enum DCS_DataObjectType
    {
        CFG,
        CfgItem = CFG,
        Config = CFG,
        ConfigurationItem = CFG,
        EVENT,
        Event = EVENT,
        DcsEvent = EVENT,
        EventData = EVENT,
        PLC,
        Plc = PLC,
        PlcItem = PLC,
        SYSTEM,
        System = SYSTEM,
        SystemData = SYSTEM,
        CONSTANT,
        DcsConstant = CONSTANT,
        DcsConstantValue = CONSTANT,
        PARAMETER,
        DcsParameter = PARAMETER,
        DcsParameterValue = PARAMETER,
        STRING,
        Text = STRING,
        StaticText = STRING,
        ENUM,
        BOOL,
        USER,
        AUTOSTORE,
        DIGITALIO
    }

    public enum DCS_TriggerCondition
    {
        NONE,
        ASSIGN,
        EQ,
        Equal = EQ,
        NOT_EQ,
        NotEqual = NOT_EQ,
        GREATER,
        GreaterThan = GREATER,
        GREATER_EQ,
        GreaterThanOrEqual = GREATER_EQ,
        LESS,
        LessThan = LESS,
        LESS_EQ,
        LessThanOrEqual = LESS_EQ
    }

    public enum DCS_TriggerType
    {
        DATA,
        EVENT,
        Event = EVENT,
        CONNECTION,
        Connection = CONNECTION,
        PLC
    }

    public enum DCS_DataAction
    {
        NOACTION,
        ASSIGN,
        Equal = ASSIGN,
        Equals = ASSIGN,
        PlusEqual,
        PlusEquals = PlusEqual,
        MinusEqual,
        MinusEquals = MinusEqual,
        Increment,
        Decrement
    }

    public enum DCS_ConnectionState
    {
        Initialized,
        Connected,
        Error
    }

    public enum AS_SystemDataType
    {
        Date,
        Time,
        DateTime,
        Guid
    }
}
