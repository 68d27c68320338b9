using System.Globalization;
using WelvaTo.ViewModels;
using Xunit;

namespace WelvaTo.Tests
{
    public class HubTests
    {
        [Fact]
        public void HubButtonsSwitchTheViewStateThroughTheMediator()
        {
            MainViewModels start = new MainViewModels();

            start.Hub.GoToHubStateCommand.Execute("ProjectViewState");
            Assert.Equal("ProjectViewState", start.Hub.VisualStateName);

            start.Hub.OnStateMachineCommand();
            Assert.Equal("StateMachineDesignViewState", start.Hub.VisualStateName);

            start.Hub.OnLayoutCommand();
            Assert.Equal("LayoutDesignViewState", start.Hub.VisualStateName);
        }
    }
}
