// Stand-in for the maker's DCS_Common library: the message ids of the projects and the layout
// designer, valued so that every poster meets its handler.
namespace DCS_Common.UIManager
{
    public enum DCSMessageID
    {
        ViewStateChange = 101,
        LanguageChanged = 103,
        NewLayout = 201,
        UILayoutReady = 202,
        ProjectSelection = 600,
        SaveProject = 610,
        SyncProject = 611,
        LayoutChanged = 612,
        ProjectDelete = 613,
        SetAppInformationSelectedProject = 614
    }
}

namespace DCS_Common
{
    public enum DCSMessageIdEnum
    {
        DCS_IDENTIFICATION = 103,
        DCS_OPEN_PROJECT = 600,
        DCS_POPULATE_TREE = 700,
        DCS_SELECTION_FIRED = 800,
        DCS_BACKGROUNDIMAGE_CHANGED = 801,
        DCS_DELETE_CONTROLF = 802,
        DCS_ALIGN_TOP = 803,
        DCS_ALIGN_LEFT = 804,
        DCS_BACKGROUND = 805,
        DCS_REMOVE_BACKGROUND = 806
    }
}
