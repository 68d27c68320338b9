// Stand-in for the maker's AS_ApplicationLibrary: the message ids of the state-machine designer's
// shell, valued so that every poster meets its handler.
namespace AS_ApplicationLibrary
{
    public static class MessageType
    {
        public const int DisplayState = 101;
        public const int LocalizeStrings = 103;
        public const int StateMachineChanged = 519;
        public const int StateMachineSelected = 600;
        public const int FileSave = 610;
        public const int ChangeStateMachineName = 620;
    }
}
