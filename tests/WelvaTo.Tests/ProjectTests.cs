/*
 * Checks the project portal from start to save. WriteProject puts a project file and a non-project
 * XML file in the folder Start.New gives, and StartOnProject builds new view models whose list
 * comes from that folder. Tests select the one listed project and check the current project, the
 * details and the designers. They also check that a save survives a restart, and cover the
 * double-click, the delete and the accept rules of the project and user-input dialogs.
 */
using System;
using System.IO;
using System.Linq;
using AS_DynamicCellSUpervisorData;
using AS_ApplicationLibrary;
using DCS_Common.UIManager;
using DCSUIComponent;
using WAIASDCSUIManager;
using WelvaTo.Dialogs;
using WelvaTo.StateMachineDialogs;
using Xunit;

namespace WelvaTo.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// The view models as a start (a restart) makes them on a fresh folder holding the project
        /// "Cell" with a state machine, layout, configuration items and system snapshot, and a file
        /// that is no project. The view models of Start.New end with WriteProject's frame.
        /// </summary>
        private static MainViewModels StartOnProject(out string folder)
        {
            folder = WriteProject();
            GC.Collect();
            // The first set of view models from Start.New is dropped, so it is collected and its
            // finalizers run before the second set is built.
            GC.WaitForPendingFinalizers();
            return new MainViewModels();
        }

        private static string WriteProject()
        {
            string folder;
            // Only the folder is kept; the view models Start.New makes here are discarded.
            Start.New(out folder);
            DcsProject project = new DcsProject("Cell", "C1") { FilePath = folder };
            project.StateMachine = new AS_StateMachine("Cell");
            project.StateMachine.StateList.Add(new AS_State("Idle", DCS_StateType.STARTUP));
            project.Layout.Comments = "Line 1";
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Speed", ValueType = "INT_LONG", DefaultValue = "5" });
            project.SystemSnapshot.Components.Add("Robot");
            // The file is Cell.xml in that folder, which later tests read back or expect to be
            // deleted.
            DCSUIManager.Instance.WriteProjectToFile(project, Path.Combine(folder, "Cell.xml"));
            // This is well-formed XML but no project, so the listing must leave it out.
            File.WriteAllText(Path.Combine(folder, "Notes.xml"), "<Notes><Note>no project</Note></Notes>");
            return folder;
        }

        [Fact]
        public void AtStartEveryProjectFileIsListedAndAFileThatIsNoProjectIsSkipped()
        {
            string folder;
            MainViewModels start = StartOnProject(out folder);

            Assert.Equal(new[] { "Cell" }, start.ProjectPortal.ViewModelList.Select(vm => vm.ProjectName));
        }

        [Fact]
        public void SelectingAProjectMakesItCurrentFillsTheDetailsAndSendsItWholeToTheDesigners()
        {
            string folder;
            MainViewModels start = StartOnProject(out folder);

            // Setting Selected alone makes the project current on DCSUIManager and sends all of it
            // to the details, state machine and layout designers.
            start.ProjectPortal.Selected = start.ProjectPortal.ViewModelList.Single();

            DcsProject current = DCSUIManager.Instance.GetCurrentProject();
            Assert.Equal("Cell", current.ProjectName);
            // The details hold the current project object itself, as Assert.Same shows.
            Assert.Same(current, start.ProjectDetails.SelectedProject);
            Assert.Equal("C1", start.ProjectDetails.SelectedProject.CellId);
            Assert.Equal("Idle", start.StateMachineCanvas.CurrentStateMachine.StateList.Single().Name);
            Assert.Equal("Line 1", start.CanvasContainer.CurrentLayout.Comments);
            Assert.Equal("Speed", current.ConfigurationItems.Single().Name);
            Assert.Equal("Robot", current.SystemSnapshot.Components.Single());
        }

        [Fact]
        public void TheDesignersSaveWritesTheProjectFileThatTheNextStartReads()
        {
            string folder;
            MainViewModels start = StartOnProject(out folder);
            start.ProjectPortal.Selected = start.ProjectPortal.ViewModelList.Single();
            start.StateMachineCanvas.CurrentStateMachine.StateList.Add(new AS_State("Run", DCS_StateType.NORMAL));

            // The save comes through the state machine designer's FileSave message, and the state
            // added only in memory must reach the file.
            start.StateMachineDesign.PostMediatorMessage(MessageType.FileSave, null);
            // New view models reload the folder, so the two states are read from the file.
            start = new MainViewModels();

            Assert.Equal(new[] { "Idle", "Run" }, start.ProjectPortal.ViewModelList.Single().CurrentProject.StateMachine.StateList.Select(s => s.Name));
        }

        [Fact]
        public void DoubleClickOpensTheStateMachineDesignerOnlyOnceAProjectIsSelected()
        {
            string folder;
            MainViewModels start = StartOnProject(out folder);
            start.Hub.GoToHubStateCommand.Execute("ProjectViewState");

            // With no project selected, the double-click does nothing and the hub stays on the
            // project view.
            start.ProjectPortal.ViewDblClickCommand.Execute(null);
            Assert.Equal("ProjectViewState", start.Hub.VisualStateName);

            start.ProjectPortal.Selected = start.ProjectPortal.ViewModelList.Single();
            start.ProjectPortal.ViewDblClickCommand.Execute(null);
            Assert.Equal("StateMachineDesignViewState", start.Hub.VisualStateName);
            // Once a project is selected, Save As is enabled as well.
            Assert.True(start.ProjectPortal.SaveAsCommand.CanExecute(null));
        }

        [Fact]
        public void ConfirmedDeleteRemovesTheFileAndTheListEntry()
        {
            string folder;
            MainViewModels start = StartOnProject(out folder);
            DcsProject project = start.ProjectPortal.ViewModelList.Single().CurrentProject;

            // Posting ProjectDelete with the project deletes Cell.xml and removes its list entry.
            start.ProjectDetails.PostMediatorMessage((int)DCSMessageID.ProjectDelete, project);

            Assert.False(File.Exists(Path.Combine(folder, "Cell.xml")));
            Assert.Empty(start.ProjectPortal.ViewModelList);
        }

        [Fact]
        public void TheProjectDialogAcceptsNoEmptyNameAndANewProjectNeedsAnExtractFile()
        {
            DCSProjectViewModel dialog = new DCSProjectViewModel { NewProject = true };
            Assert.False(dialog.AcceptCommand.CanExecute(null));

            dialog.FieldValue1 = "Cell";
            // Accept passes with only a name set, which shows a new-project dialog starts with an
            // extract path. Clearing that path blocks Accept again.
            Assert.True(dialog.AcceptCommand.CanExecute(null));

            dialog.SystemExtractFilePath = string.Empty;
            Assert.False(dialog.AcceptCommand.CanExecute(null));
        }

        [Theory]
        [InlineData(false, "Tab", "", "", false)]
        [InlineData(false, "Tab", "Main", "", true)]
        [InlineData(true, "Tab", "Main", "", false)]
        [InlineData(true, "Tab", "Main", "Second", true)]
        public void UserInputIsAcceptedOnlyWithTheTypedValues(bool secondRow, string caption, string value1, string value2, bool accepted)
        {
            // Visible shows the second row. Both captions are set, so only the typed values decide
            // the result.
            UserInputViewModel input = new UserInputViewModel { Visible = secondRow, FieldKey1 = caption, FieldKey2 = caption };
            input.FieldValue1 = value1;
            input.FieldValue2 = value2;

            // With one row, value 1 must be non-empty; with both rows shown, value 2 must be
            // non-empty too.
            Assert.Equal(accepted, input.AcceptCommand.CanExecute(null));
        }
    }
}
