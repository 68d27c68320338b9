/*
 * Holds the state machine editor's copy state in static properties shared across the process.
 * Nothing here ties HasContent to the source references or resets them.
 */
using AS_DynamicCellSUpervisorData;


namespace WelvaTo.StateMachine
{
    public static class DcsSmClipboard
    {
        public static bool HasContent { get; set; }
        public static DCS_Object Source { get; set; }
        public static SmTreeViewModelBase SourceItem { get; set; }
        public static AS_State SourceState { get; set; }
        public static AS_Stage SourceStage { get; set; }
        public static AS_Transition SourceTransition { get; set; }
    }
}
