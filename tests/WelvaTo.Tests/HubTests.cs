/*
 * Checks the hub view model through a full start. Its state-machine command stays off until the
 * shared DCSUIManager has a current project. Its commands and GoToHubStateCommand set
 * VisualStateName, and a language-change message posted to it reloads ProjectTitle in the new
 * culture.
 */
using System.Globalization;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;
using Xunit;

namespace WelvaTo.Tests
{
    public class HubTests
    {
        [Fact]
        public void HubButtonsSwitchTheViewStateThroughTheMediator()
        {
            string folder;
            MainViewModels start = Start.New(out folder);

            // Nothing has been set on the manager yet, so the command is off; setting a current
            // project on the singleton turns it on.
            Assert.False(start.Hub.StateMachineCommand.CanExecute(null));
            DCSUIManager.Instance.SetCurrentProject(new DcsProject("Cell"));
            Assert.True(start.Hub.StateMachineCommand.CanExecute(null));

            start.Hub.StateMachineCommand.Execute(null);
            Assert.Equal("StateMachineDesignViewState", start.Hub.VisualStateName);
            start.Hub.LayoutCommand.Execute(null);
            Assert.Equal("LayoutDesignViewState", start.Hub.VisualStateName);
            start.Hub.GoToHubStateCommand.Execute("ProjectViewState");
            Assert.Equal("ProjectViewState", start.Hub.VisualStateName);
        }

        [Fact]
        public void LanguageChangeReloadsTheCaptionsOfListeningViewModels()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            CultureInfo german = new CultureInfo("de");

            start.Hub.PostMediatorMessage(MediatorMessages.LAYOUTDESIGNLANGUAGECHANGED, german);

            Assert.Equal(StringsHelper.LoadLocalizedString("DCS_Project", german), start.Hub.ProjectTitle);
            // This guards the assert above: if the German and English captions were equal, that
            // assert would pass with no reload at all.
            Assert.NotEqual(StringsHelper.LoadLocalizedString("DCS_Project", new CultureInfo("en")), start.Hub.ProjectTitle);
        }
    }
}
