namespace WelvaTo
{
    /// <summary>
    /// Message ids of the hub and the layout elements; each has the value of the literal id that
    /// the other view models post or register for the same message.
    /// </summary>
    public static class MediatorMessages
    {
        public const int CHANGESTATE = 101;
        public const int LAYOUTDESIGNLANGUAGECHANGED = 103;
        public const int LAYOUTDESIGNDATACHANGE = 207;
    }

    /// <summary>
    /// Message ids of the state-machine designer.
    /// </summary>
    public static class DCSMediatorMessageDefs
    {
        public const int VIEW_CHANGED_REQ = 101;
        public const int LANGUAGE_CHANGING_RESPONSE = 103;
        public const int ADD_STM_ACTION_REQ = 507;
        public const int ADD_STM_TRIGGER_REQ = 510;
        public const int DELETE_REQ = 513;
        public const int EDIT_STTM_REQ = 514;
        public const int STTM_SELCHANGED = 516;
        public const int STTM_CHANGED = 517;
        public const int ADD_STATE_RESPONSE = 518;
        public const int UPDATE_VIEW = 519;
        public const int PROJECT_SELECTED = 600;
    }
}

namespace WelvaTo.Mediator
{
    /// <summary>
    /// Message ids of the layout properties panel.
    /// </summary>
    public enum MediatorMessageEnum
    {
        CHANGES_OCCURRED = 207,
        UPDATE_SELECTED_ITEM = 800
    }
}
