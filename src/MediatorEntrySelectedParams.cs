/*
 * Carries a selected entry object and its list position together.
 */
namespace WelvaTo
{
    public class MediatorEntrySelectedParams
    {
        public object Entry;
        public long ListPosition;
    }
}
