/*
 * Tests drive the state machine editor through the view models that Start.New builds. Each test
 * writes a two-state project to a folder and selects it in the project portal. It then reaches
 * tree nodes by slash-separated paths, selects them, and runs panel commands or drops. Node and
 * ModelList link a tree node to the model list its children mirror, so paste and move checks
 * compare count and order on both sides. After each edit the tests read IsDirty from the design
 * view model, and the saving test reads the written file back.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using AS_ApplicationLibrary;
using AS_DynamicCellSUpervisorData;
using WAIASDCSUIManager;
using WelvaTo.Behavior;
using WelvaTo.StateMachine;
using Xunit;

namespace WelvaTo.Tests
{
    public class StateMachineTests
    {
        /// <summary>
        /// Idle: entry actions Count, Total; transitions to Run (triggers Speed=5, Speed=6; actions
        /// A, B) and to Idle (event trigger Stop with the condition Speed=1). Run: an event action Start, a transition to Idle. The project file
        /// holds the machine and one configuration item.
        /// </summary>
        private static DcsProject Project(string folder)
        {
            // FilePath is the folder that Start.New handed out, and Cell.xml below is written
            // inside it, so the saving test can read the same file back.
            DcsProject project = new DcsProject("Cell") { FilePath = folder, StateMachine = new AS_StateMachine("Cell", null, null) };
            // Speed is the only configuration item; every CFG trigger from Trigger compares
            // against it, and the saved file must still hold it.
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Speed", ValueType = "INT", DefaultValue = "0" });
            AS_State idle = NewState("Idle"), run = NewState("Run");
            // StateList order Idle then Run is the order the canvas shows and the order pasted
            // states follow.
            project.StateMachine.StateList.AddRange(new[] { idle, run });
            ((AS_ActionStage)idle.StageList[0]).ActionList.AddRange(new[] { Action("Count"), Action("Total") });
            ((AS_TransitionStage)idle.StageList[2]).TransitionList.Add(new AS_Transition(run,
                new List<AS_Trigger> { Trigger("5"), Trigger("6") }, new List<AS_Data> { Action("A"), Action("B") }));
            ((AS_TransitionStage)idle.StageList[2]).TransitionList.Add(new AS_Transition(idle,
                new List<AS_Trigger> { new AS_EventTrigger("Stop", false, new List<AS_DataTrigger> { (AS_DataTrigger)Trigger("1") }) }, new List<AS_Data>()));
            ((AS_ActionStage)run.StageList[0]).ActionList.Add(new AS_Event("Start", false, new List<AS_Data> { Action("Id") }));
            ((AS_TransitionStage)run.StageList[2]).TransitionList.Add(new AS_Transition(idle, new List<AS_Trigger>(), new List<AS_Data>()));
            // The project is written to disk before it is selected, so Cell.xml exists whatever a
            // test does next.
            DCSUIManager.Instance.WriteProjectToFile(project, Path.Combine(folder, "Cell.xml"));
            return project;
        }

        private static AS_State NewState(string name)
        {
            AS_State state = new AS_State(name, DCS_StateType.NORMAL);
            // Stage order fixes the path indexes: 0 is entry actions, 1 exit actions, 2
            // transitions, as in "Idle/2/0".
            state.StageList.AddRange(new AS_Stage[] { new AS_EntryStage(), new AS_ExitStage(), new AS_TransitionStage() });
            return state;
        }

        private static AS_Data Action(string name)
        {
            // Each action sets a USER data item of the given name to "5" with Equal; only the name
            // differs between actions.
            return new AS_DynamicData(new AS_Data(name, DCS_DataObjectType.USER), new AS_Data("5"), DCS_DataAction.Equal);
        }

        private static AS_Trigger Trigger(string value)
        {
            // The return is an AS_DataTrigger, which the cast inside the event trigger list in
            // Project relies on.
            return new AS_DataTrigger(new AS_Data("Speed", DCS_DataObjectType.CFG), new AS_Data(value), DCS_TriggerCondition.EQ);
        }

        private static MainViewModels Open(out string folder)
        {
            MainViewModels start = Start.New(out folder);
            // Selecting the project is what fills the canvas; before this the view models hold no
            // states.
            start.ProjectPortal.SetSelectedProject(Project(folder));
            return start;
        }

        /// <summary>
        /// A tree node by path: the state's name, then child indexes, e.g. "Idle/2/0/1".
        /// </summary>
        private static SmTreeViewModelBase Node(MainViewModels start, string path)
        {
            string[] parts = path.Split('/');
            // Single throws when no state, or more than one state, has that name.
            SmTreeViewModelBase node = start.StateMachineCanvas.States.Single(s => s.StateName == parts[0]);
            foreach (string index in parts.Skip(1))
            {
                // Example "Idle/2/0/1": state Idle, child 2 the Transitions stage, child 0 the
                // transition to Run, child 1 its actions node. Child 0 of a transition is its
                // triggers node. A non-numeric part makes int.Parse throw.
                node = node.Children[int.Parse(index)];
            }
            return node;
        }

        /// <summary>
        /// The model list that a node's children stand for.
        /// </summary>
        private static IList ModelList(SmTreeViewModelBase node)
        {
            if (node is StageViewModel stage)
            {
                // A stage node maps to TransitionList for the transition stage and to ActionList
                // for the two action stages.
                return stage.CurrentStage is AS_TransitionStage ts ? (IList)ts.TransitionList : ((AS_ActionStage)stage.CurrentStage).ActionList;
            }
            // Any other node must be an actions or triggers node of a transition; a state or leaf
            // node fails the cast to TriggersViewModel.
            return node is ActionsViewModel actions ? (IList)actions.CurrentTransition.actionList : ((TriggersViewModel)node).CurrentTransition.triggerList;
        }

        [Fact]
        public void SelectingAProjectShowsItsMachineAndAMachinelessProjectGetsAnEmptyOne()
        {
            string folder;
            MainViewModels start = Open(out folder);

            Assert.Equal(new[] { "Idle", "Run" }, start.StateMachineCanvas.States.Select(s => s.StateName));
            Assert.Equal(new[] { "Entry Actions", "Exit Actions", "Transitions" }, Node(start, "Idle").Children.Select(c => ((StageViewModel)c).StageName));
            // A transition node takes the name of its target state.
            Assert.Equal("Run", ((TransitionViewModel)Node(start, "Idle/2/0")).Name);
            // The triggers node holds the two Speed triggers, 5 and 6.
            Assert.Equal(2, Node(start, "Idle/2/0/0").Children.Count);
            // The actions node holds actions A and B.
            Assert.Equal(2, Node(start, "Idle/2/0/1").Children.Count);
            // The event trigger Stop shows its one data trigger on Speed as its only child.
            Assert.Equal("Speed", ((TriggerViewModel)Assert.Single(Node(start, "Idle/2/1/0/0").Children)).Name);
            Assert.Equal("Cell", start.StateMachineDesign.StateMachineName);

            DcsProject empty = new DcsProject("Empty");
            // A project built without a machine gets one on selection.
            start.ProjectPortal.SetSelectedProject(empty);
            Assert.Empty(start.StateMachineCanvas.States);
            Assert.Equal("Empty", empty.StateMachine.Name);
            // The canvas works on the very instance stored in the project, not on a copy.
            Assert.Same(empty.StateMachine, start.StateMachineCanvas.CurrentStateMachine);
        }

        [Fact]
        public void ThePanelShowsTheSelectedItemAndEnablesItsCommands()
        {
            string folder;
            MainViewModels start = Open(out folder);
            StateOperationPanelViewModel panel = start.StateOperationPanel;

            Node(start, "Idle").IsSelected = true;
            // Selecting a state enables Edit but not Disable.
            Assert.True(panel.IsState);
            Assert.Equal("Idle", panel.SelectedState.StateName);
            Assert.True(panel.EditSelectedCommand.CanExecute(null));
            Assert.False(panel.DisableSelectedCommand.CanExecute(null));

            Node(start, "Idle/0/0").IsSelected = true;
            // Selecting a plain action enables Disable, and the panel shows its source.
            Assert.True(panel.IsAction);
            Assert.True(panel.SelectedAction.ShowSource);
            Assert.True(panel.DisableSelectedCommand.CanExecute(null));

            Node(start, "Run/0/0").IsSelected = true;
            // Run/0/0 is the event action Start; its field list comes from its one data item, Id.
            Assert.True(panel.IsEventAction);
            Assert.Equal("Id", Assert.Single(panel.FieldList).FieldName);

            Node(start, "Idle/1").IsSelected = true;
            // Idle/1 is a stage node, which Edit refuses.
            Assert.False(panel.EditSelectedCommand.CanExecute(null));
        }

        [Fact]
        public void DisablingTheSelectedTransitionMarksItAndTheMachineChanged()
        {
            string folder;
            MainViewModels start = Open(out folder);
            TransitionViewModel transition = (TransitionViewModel)Node(start, "Idle/2/0");
            // A freshly selected project starts clean.
            Assert.False(start.StateMachineDesign.IsDirty);

            transition.IsSelected = true;
            start.StateOperationPanel.DisableSelectedCommand.Execute(null);

            Assert.True(transition.CurrentTransition.IsDisabled);
            Assert.True(start.StateMachineDesign.IsDirty);
            // Once the item is disabled, the command title switches to Enable.
            Assert.Equal("Enable", start.StateOperationPanel.DisableTitle);

            // Posting StateMachineSelected again with the same project reloads it and clears the
            // dirty flag.
            start.StateMachineDesign.PostMediatorMessage(MessageType.StateMachineSelected, start.ProjectPortal.CurrentProject);
            Assert.False(start.StateMachineDesign.IsDirty);
        }

        [Fact]
        public void APastedStateIsAddedWithItsStagesUnderAFreeName()
        {
            string folder;
            MainViewModels start = Open(out folder);

            Node(start, "Idle").IsSelected = true;
            start.StateOperationPanel.CopyCommand.Execute(null);
            start.StateOperationPanel.PasteCommand.Execute(null);

            // The pasted state is appended at the end of StateList.
            AS_State pasted = start.StateMachineCanvas.CurrentStateMachine.StateList.Last();
            // The copy of Idle gets the name "New State1" rather than a duplicate name.
            Assert.Equal("New State1", pasted.Name);
            Assert.Equal(2, ((AS_ActionStage)pasted.StageList[0]).ActionList.Count);
            // The pasted state's tree node gets all three stage nodes, and its transition stage
            // keeps both transitions.
            Assert.Equal(3, Node(start, "New State1").Children.Count);
            Assert.Equal(2, Node(start, "New State1/2").Children.Count);
            Assert.True(start.StateMachineDesign.IsDirty);
        }

        [Theory]
        [InlineData("Idle/0/0", "Run/1", 1)]
        [InlineData("Idle/2/0/1/0", "Run/2/0/1", 1)]
        [InlineData("Idle/2/0/0/0", "Run/2/0/0", 1)]
        [InlineData("Idle/2/0", "Run/2", 1)]
        [InlineData("Idle/2/0/1", "Run/2/0/1", 2)]
        [InlineData("Idle/2/0/0", "Run/2/0/0", 2)]
        [InlineData("Idle/0", "Run/1", 2)]
        [InlineData("Idle/2", "Run/2", 2)]
        public void PasteAddsCopiesToTheTargetsListAndTree(string source, string target, int added)
        {
            string folder;
            MainViewModels start = Open(out folder);
            SmTreeViewModelBase targetNode = Node(start, target);
            // The count is taken before the copy, so the check measures only what Paste added.
            int before = targetNode.Children.Count;

            Node(start, source).IsSelected = true;
            start.StateOperationPanel.CopyCommand.Execute(null);
            targetNode.IsSelected = true;
            Assert.True(start.StateOperationPanel.PasteCommand.CanExecute(null));
            start.StateOperationPanel.PasteCommand.Execute(null);

            Assert.Equal(before + added, targetNode.Children.Count);
            // Tree and model list must grow together, so their lengths stay equal.
            Assert.Equal(targetNode.Children.Count, ModelList(targetNode).Count);
            Assert.True(start.StateMachineDesign.IsDirty);
        }

        [Theory]
        [InlineData("Idle/2/0/0/0", "Run/1")]
        [InlineData("Idle/2/0/1", "Run/2")]
        public void PasteIsRefusedOnATargetOfAnotherKind(string source, string target)
        {
            string folder;
            MainViewModels start = Open(out folder);

            Node(start, source).IsSelected = true;
            start.StateOperationPanel.CopyCommand.Execute(null);
            Node(start, target).IsSelected = true;

            Assert.False(start.StateOperationPanel.PasteCommand.CanExecute(null));
        }

        [Theory]
        [InlineData("Idle/0/1", "Idle/0/0", true)]
        [InlineData("Idle/2/0/1/1", "Idle/2/0/1/0", true)]
        [InlineData("Idle/2/0/0/1", "Idle/2/0/0/0", true)]
        [InlineData("Idle/2/1", "Idle/2/0", true)]
        [InlineData("Run/2/0", "Idle/2/0", false)]
        public void DroppingAnItemOnASiblingMovesItThereInListAndTree(string source, string target, bool moves)
        {
            string folder;
            MainViewModels start = Open(out folder);
            SmTreeViewModelBase dragged = Node(start, source), onto = Node(start, target);
            // The model item is taken at the dragged node's tree index before the drop; this works
            // because tree and list share one order.
            object draggedModel = ModelList(dragged.Parent).Cast<object>().ElementAt(dragged.Parent.Children.IndexOf(dragged));

            ((IDropable)onto).Drop(dragged, -1);

            // Reference comparison checks that the same node moved, not an equal copy.
            Assert.Equal(moves, onto.Parent.Children[0] == dragged);
            Assert.Equal(moves, ModelList(onto.Parent)[0] == draggedModel);
            Assert.Equal(moves, start.StateMachineDesign.IsDirty);
        }

        [Fact]
        public void SavingWritesTheEditedMachineWithTheProjectsConfigurationItems()
        {
            string folder;
            MainViewModels start = Open(out folder);
            Node(start, "Idle").IsSelected = true;
            start.StateOperationPanel.CopyCommand.Execute(null);
            start.StateOperationPanel.PasteCommand.Execute(null);

            // FileSave carries no payload; the project to write comes from the design view model.
            start.StateMachineDesign.PostMediatorMessage(MessageType.FileSave, null);

            DcsProject saved = DCSUIManager.Instance.ReadProjectFile(Path.Combine(folder, "Cell.xml"));
            // The state pasted before saving is written last, after the two originals.
            Assert.Equal(new[] { "Idle", "Run", "New State1" }, saved.StateMachine.StateList.Select(s => s.Name));
            Assert.Equal("Speed", Assert.Single(saved.ConfigurationItems).Name);
        }

        [Fact]
        public void BackWithoutChangesShowsTheHub()
        {
            string folder;
            MainViewModels start = Open(out folder);
            // StateMachineCommand opens the design view so that GoBack has somewhere to return
            // from.
            start.Hub.StateMachineCommand.Execute(null);

            start.StateMachineDesign.GoBackCommand.Execute(null);

            // With no edits, GoBack leaves nothing to confirm and lands on the hub's visual state.
            Assert.Equal("HubViewState", start.Hub.VisualStateName);
        }

        [Fact]
        public void ALanguageChangeRenamesEveryPanelLabel()
        {
            string folder;
            MainViewModels start = Open(out folder);
            List<string> raised = new List<string>();
            ((INotifyPropertyChanged)start.StateOperationPanel).PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // Message 103 is posted twice, first with German and then with English, so the labels
            // change twice.
            start.Hub.PostMediatorMessage(103, new CultureInfo("de"));
            start.Hub.PostMediatorMessage(103, new CultureInfo("en"));

            // The panel must raise PropertyChanged for its label properties, here checked on
            // Comments and Disabled.
            Assert.Contains("Comments", raised);
            Assert.Contains("Disabled", raised);
        }
    }
}
