using ASWpfAppNavigator;
using DCSUIComponent;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// The canvas of the selected layout tab.
    /// </summary>
    public class CanvasViewModel : ViewModelBase
    {
        public CanvasViewModel()
            : base(DCSMediator.Instance)
        {
        }

        public static CanvasViewModel Instance()
        {
            return CanvasContainerViewModel.Canvas;
        }

        public DCSUITab CurrentTab { get; set; }

        public bool HasBackgroundImage
        {
            get { return CurrentTab != null && CurrentTab.BackgroundImage != null; }
        }

        public bool HasMultipleSelection()
        {
            return false;
        }
    }
}
