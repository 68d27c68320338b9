/*
 * Builds the main window's view models in one fixed order and exposes each one as a read-only
 * property for binding.
 */
using WelvaTo.StateMachine;
using WelvaTo.ViewModels;

namespace WelvaTo
{
    /// <summary>
    /// The view models of the main window. Those that listen to the mediator register in their
    /// constructors, so all are created here once, before anything is posted, and the views take
    /// them from here.
    /// </summary>
    public class MainViewModels
    {
        public MainViewModels()
        {
            Hub = new HubViewModel();
            // The two canvas view models come from static Instance methods instead of new.
            StateMachineCanvas = StateMachineCanvasViewModel.Instance();
            StateOperationPanel = new StateOperationPanelViewModel();
            StateMachineDesign = new StateMachineDesignViewModel();
            ConfigurationPortal = new ConfigurationPortalViewModel();
            CanvasContainer = new CanvasContainerViewModel();
            // Instance returns CanvasContainerViewModel.Canvas, so it is taken after
            // CanvasContainer has been created above.
            Canvas = CanvasViewModel.Instance();
            AvailableTabs = new AvailableTabsViewModel();
            LayoutElements = new LayoutElementsViewModel();
            LayoutOperationPanel = new LayoutOperationPanelViewModel();
            Property = new PropertyViewModel();
            // Created after Canvas, so the canvas's mediator registrations come before theirs.
            ProjectDetails = new ProjectDetailsViewModel();
            ProjectPortal = new ProjectPortalViewModel();
        }

        public HubViewModel Hub { get; private set; }

        public ProjectPortalViewModel ProjectPortal { get; private set; }

        public ProjectDetailsViewModel ProjectDetails { get; private set; }

        public StateMachineDesignViewModel StateMachineDesign { get; private set; }

        public StateMachineCanvasViewModel StateMachineCanvas { get; private set; }

        public StateOperationPanelViewModel StateOperationPanel { get; private set; }

        public ConfigurationPortalViewModel ConfigurationPortal { get; private set; }

        public CanvasContainerViewModel CanvasContainer { get; private set; }

        public CanvasViewModel Canvas { get; private set; }

        public AvailableTabsViewModel AvailableTabs { get; private set; }

        public LayoutElementsViewModel LayoutElements { get; private set; }

        public LayoutOperationPanelViewModel LayoutOperationPanel { get; private set; }

        public PropertyViewModel Property { get; private set; }
    }
}
