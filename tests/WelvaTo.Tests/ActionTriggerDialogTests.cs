/*
 * Tests the action, trigger and custom-fields dialog view models against a small in-memory
 * project. The constructor builds a snapshot with five PLC items, one component and one event with
 * an int, an enum and a table field. It adds three configuration items and a state Run with entry,
 * exit and transition stages, then posts the project to the hub so the canvas builds its tree.
 * Each test selects a node through Node, opens a dialog through ActionDialog or TriggerDialog,
 * sets fields as a user would, runs OK or Cancel, and then reads the model and the tree. Reload
 * must follow any direct change to the model so that Node can reach the new nodes.
 */
using System.Collections.Generic;
using System.Linq;
using ASSystemDataHelper;
using AS_DynamicCellSUpervisorData;
using WAIASDCSUIManager;
using WelvaTo.StateMachine;
using WelvaTo.StateMachineDialogs;
using Xunit;

namespace WelvaTo.Tests
{
    /// <summary>
    /// The action, trigger and custom-fields dialogs' view models, made and filled as the canvas
    /// (ShowActionDialog, ShowTriggerDialog) and the action dialog (OnAddEntry, OnEditEntry) do
    /// before ShowDialog, on a project selected through message 600. Their windows' result
    /// callback is the test's.
    /// </summary>
    public class ActionTriggerDialogTests
    {
        private readonly MainViewModels start;
        private readonly StateMachineCanvasViewModel canvas;
        /// <summary>
        /// Kept so that EntryStage and Transition read the model objects the dialogs write into,
        /// rather than the tree's view models.
        /// </summary>
        private readonly AS_State state;
        // Static, so the dialog view models' static instance, which keeps the callback, does not
        // keep this test's view models alive to hear the mediator in later tests.
        private static bool? closed;

        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a fresh start, folder and
        /// project.
        /// </summary>
        public ActionTriggerDialogTests()
        {
            string folder;
            // Reset for every test, so a result left by an earlier test's dialog cannot satisfy
            // Assert.True(closed) or Assert.Null(closed).
            closed = null;
            start = Start.New(out folder);
            canvas = start.StateMachineCanvas;

            var snapshot = new AsSystemSnapshot();
            // The PLC item order matters: tests that pick no destination expect Speed, the first
            // item; index 2 is Label, the only STRING item; and indexes 1, 3 and 4 drive the text
            // conversion theory.
            snapshot.PlcItems.Add(new AsPlcItem { Name = "Speed", ValueType = "INTEGER" });
            snapshot.PlcItems.Add(new AsPlcItem { Name = "Door", ValueType = "BOOLEAN" });
            snapshot.PlcItems.Add(new AsPlcItem { Name = "Label", ValueType = "STRING" });
            snapshot.PlcItems.Add(new AsPlcItem { Name = "Ratio", ValueType = "DOUBLE" });
            snapshot.PlcItems.Add(new AsPlcItem { Name = "Code", ValueType = "CHAR" });
            snapshot.Components.Add("Robot1");
            // The event's three fields cover the kinds the dialogs handle differently: a plain int
            // (Count), an enum whose values are OK then NOK, and a table whose subfields are
            // filled through the custom-fields dialog.
            var ev = new AsEvent { EventName = "PartArrived" };
            ev.FieldsList.Add(new AsEventField { FieldName = "Count", FieldType = "int" });
            var result = new AsEventField { FieldName = "Result", FieldType = "enum" };
            result.Enums.AddRange(new[] { "OK", "NOK" });
            ev.FieldsList.Add(result);
            var table = new AsEventField { FieldName = "Measures", FieldType = "table" };
            // Subfields point back to their table through ParentObject.
            table.Fields.Add(new AsEventField { FieldName = "Position", FieldType = "int", ParentObject = table });
            table.Fields.Add(new AsEventField { FieldName = "Value", FieldType = "double", ParentObject = table });
            ev.FieldsList.Add(table);
            snapshot.Events.Add(ev);

            var project = new DcsProject("Cell") { SystemSnapshot = snapshot };
            project.ConfigurationItems.Add(new AsCfgItem { Name = "MaxSpeed", ValueType = "INTEGER", DefaultValue = "10" });
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Greeting", ValueType = "STRING", DefaultValue = "hi" });
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Gain", ValueType = "DOUBLE", DefaultValue = "1.5" });
            // Stage order is entry at 0, exit at 1 and transition at 2; EntryStage, Transition and
            // every Node path rely on it.
            state = new AS_State("Run", DCS_StateType.NORMAL);
            state.StageList.Add(new AS_EntryStage());
            state.StageList.Add(new AS_ExitStage());
            // One transition to Run, created with no triggers or actions passed; the tests add
            // both later.
            state.StageList.Add(new AS_TransitionStage(new List<AS_Transition> { new AS_Transition("Run", null, null) }));
            project.StateMachine = new AS_StateMachine("Cell");
            project.StateMachine.StateList.Add(state);

            // Posting the project as message 600 selects it and fills canvas.States, which Node
            // walks.
            start.Hub.PostMediatorMessage(600, project);
            // As SetSystemAndConfigData takes them from the project's file.
            canvas.ConfigItems = project.ConfigurationItems;
        }

        /// <summary>
        /// Reads the model stage rather than a tree node, so the asserts see what OK wrote.
        /// </summary>
        private AS_EntryStage EntryStage { get { return (AS_EntryStage)state.StageList[0]; } }

        /// <summary>
        /// The first transition of the transition stage at index 2.
        /// </summary>
        private AS_Transition Transition { get { return ((AS_TransitionStage)state.StageList[2]).TransitionList[0]; } }

        /// <summary>
        /// Walks child indexes from the first state node and throws if an index is out of range.
        /// For example, Node(2, 0, 1) is Run's third child (the transition stage), then that
        /// stage's first transition, then the transition's second child, which the tests use as the
        /// actions node. Node(2, 0, 0) is the triggers node.
        /// </summary>
        private SmTreeViewModelBase Node(params int[] path)
        {
            SmTreeViewModelBase node = canvas.States[0];
            foreach (int i in path)
            {
                node = node.Children[i];
            }
            return node;
        }

        /// <summary>Reloads the tree after the test put objects in the model.</summary>
        private void Reload()
        {
            // Re-posts the current project so the canvas rebuilds its nodes. Without this, Node
            // finds no child for an object added straight to the model.
            start.Hub.PostMediatorMessage(600, canvas.CurrentProject);
        }

        /// <summary>
        /// Repeats the canvas's setup before a dialog is shown: the result callback, create or edit
        /// mode, the snapshot and configuration items, and, when editing, the stored action and the
        /// node it will update.
        /// </summary>
        private DCSActionViewModel ActionDialog(ActionViewModel edit = null)
        {
            var vm = new DCSActionViewModel();
            // The callback stores the dialog result in closed. The asserts expect true after OK
            // and false after Cancel.
            vm.SetUpResultAction(r => closed = r);
            vm.IsCreate = edit == null;
            vm.Initialize(canvas.CurrentProject.SystemSnapshot, canvas.ConfigItems);
            if (edit != null)
            {
                // Edit mode loads the action only after Initialize has filled the item lists, then
                // ties the dialog to its tree node.
                vm.LoadAction(edit.CurrentAction);
                vm.CurrentTreeItem = edit;
            }
            return vm;
        }

        private DCSTriggerViewModel TriggerDialog(AS_Trigger edit = null, AS_Trigger parent = null)
        {
            var vm = new DCSTriggerViewModel();
            vm.SetUpResultAction(r => closed = r);
            vm.IsCreate = edit == null;
            // Set only when the parent is an event trigger; otherwise it is null and the dialog
            // works on a transition's own trigger.
            vm.ParentTrigger = parent as AS_EventTrigger;
            vm.Initialize(canvas.CurrentProject.SystemSnapshot, canvas.ConfigItems);
            if (edit != null)
            {
                // Edit mode loads the trigger after Initialize, as for actions.
                vm.LoadTrigger(edit);
            }
            return vm;
        }

        /// <summary>
        /// Takes the first event of a dialog's event tree, expands it and returns its direct field
        /// node with the given name. Throws if no field has that name.
        /// </summary>
        private static SmEventFieldViewModel Field(IEnumerable<SmEventViewModel> tree, string name)
        {
            SmEventViewModel ev = tree.First();
            ev.IsExpanded = true;
            return ev.Children.OfType<SmEventFieldViewModel>().First(f => f.FieldName == name);
        }

        [Fact]
        public void AddActionPutsTheNewPlcActionOnTheSelectedStage()
        {
            // Node(0) is the entry stage, so OK adds the action to EntryStage.ActionList.
            Node(0).IsSelected = true;
            var vm = ActionDialog();
            // With a configuration-item source and no item picked, OK stays disabled; switching to
            // static text with a value enables it.
            vm.IsCfgItem = true;
            Assert.False(vm.OkCommand.CanExecute(null));
            vm.IsStaticText = true;
            // The text "5" is stored as the long 5 because the destination Speed is INTEGER.
            vm.SourceValue = "5";
            vm.IsActionPlusEq = true;
            vm.Comments = "note";

            vm.OkCommand.Execute(null);

            Assert.True(closed);
            var action = Assert.IsType<AS_DynamicData>(Assert.Single(EntryStage.ActionList));
            Assert.Equal("Speed", action.Name);
            Assert.Equal(DCS_DataAction.PlusEqual, action.Action);
            Assert.Equal(5L, action.sourceData.IntData);
            Assert.Equal("note", action.Comments);
            // The new action also appears as the selected stage node's only child, wrapping the
            // same model object.
            Assert.Same(action, ((ActionViewModel)Assert.Single(Node(0).Children)).CurrentAction);
        }

        [Fact]
        public void AddEventActionStoresEachVisitedFieldOnTheTransition()
        {
            // Node(2, 0, 1) is the transition's actions node, so the action goes to
            // Transition.actionList.
            Node(2, 0, 1).IsSelected = true;
            var vm = ActionDialog();
            vm.IsEvent = true;
            // Each field keeps the values set while it was selected: Count gets 3 with +=, then
            // Result gets enum index 1.
            Field(vm.EventItemsList, "Count").IsSelected = true;
            vm.SourceValue = "3";
            vm.IsActionPlusEq = true;
            Field(vm.EventItemsList, "Result").IsSelected = true;
            // Index 1 of OK, NOK is stored as the string NOK.
            vm.SelectedEnum = 1;

            vm.OkCommand.Execute(null);

            var ev = Assert.IsType<AS_Event>(Assert.Single(Transition.actionList));
            Assert.Equal("PartArrived", ev.Name);
            var count = Assert.IsType<AS_DynamicData>(ev.EventDataList.Single(d => d.Name == "Count"));
            Assert.Equal(3L, count.sourceData.IntData);
            Assert.Equal(DCS_DataAction.PlusEqual, count.Action);
            Assert.Equal("NOK", ((AS_DynamicData)ev.EventDataList.Single(d => d.Name == "Result")).sourceData.StrData);
            // The event action gives one node, not one node per field.
            Assert.Single(Node(2, 0, 1).Children);
        }

        [Fact]
        public void CustomFieldsDialogBuildsATableRowAndEditsItInPlace()
        {
            var action = ActionDialog();
            action.IsEvent = true;
            SmEventFieldViewModel measures = Field(action.EventItemsList, "Measures");
            var add = new DCSCustomFieldsViewModel();
            add.SetUpResultAction(r => closed = r);
            add.IsCreate = true;
            // Parent is the Measures table field; its subfields Position and Value become the
            // row's DataList entries in that order.
            add.Parent = measures;
            // Receives the snapshot and configuration the action dialog holds, as the action
            // dialog passes them on.
            add.Initialize(action.SystemData, action.Configuration);
            add.SourceValue = "4";
            add.IsPlusEq = true;
            // SelectedItemIndex switches the subfield being filled: values set before it go to
            // Position (index 0), and values set after it go to Value (index 1).
            add.SelectedItemIndex = 1;
            add.IsCfgItem = true;
            // The assert below expects this index 0 to give Gain as Value's source.
            add.SelectedSourceIndex = 0;
            add.OkCommand.Execute(null);

            // CurrentEntry is read only after OK has built the row.
            AS_Data row = add.CurrentEntry;
            Assert.True(closed);
            var position = (AS_DynamicData)row.DataList[0];
            Assert.Equal(DCS_DataAction.PlusEqual, position.Action);
            Assert.Equal(4L, position.sourceData.IntData);
            Assert.Equal("Gain", ((AS_DynamicData)row.DataList[1]).sourceData.Name);

            var edit = new DCSCustomFieldsViewModel();
            edit.SetUpResultAction(r => closed = r);
            edit.IsCreate = false;
            // In edit mode the row is loaded before Initialize. Selecting index 0 then shows
            // Position's stored += and 4.
            edit.LoadEntry(row);
            edit.Parent = measures;
            edit.Initialize(action.SystemData, action.Configuration);
            edit.SelectedItemIndex = 0;
            Assert.True(edit.IsPlusEq);
            Assert.Equal("4", edit.SourceValue);
            edit.SourceValue = "6";
            edit.OkCommand.Execute(null);

            // The edit changes the same row object in place and keeps both entries.
            Assert.Same(row, edit.CurrentEntry);
            Assert.Equal(2, row.DataList.Count);
            Assert.Equal(6L, ((AS_DynamicData)row.DataList[0]).sourceData.IntData);
        }

        [Fact]
        public void EditActionOpensOnItsValuesAndTellsThePanel()
        {
            // The stored action is PLC Speed += 5, so the dialog should open on Speed, += and 5.
            var stored = new AS_DynamicData(new AS_Data("Speed", 0L, DCS_DataObjectType.PLC), new AS_Data(5L), DCS_DataAction.PlusEqual);
            EntryStage.ActionList.Add(stored);
            Reload();
            var node = (ActionViewModel)Node(0, 0);
            node.IsSelected = true;
            bool panelTold = false;
            // Records whether the state operation panel raised SelectedAction, which the test
            // expects OK on an edit to cause.
            start.StateOperationPanel.PropertyChanged += (s, e) => panelTold |= e.PropertyName == "SelectedAction";

            var vm = ActionDialog(node);
            Assert.Equal("Speed", ((AsPlcItem)vm.SelectedItem).Name);
            Assert.True(vm.IsActionPlusEq);
            Assert.Equal("5", vm.SourceValue);
            vm.SourceValue = "7";
            vm.IsActionMinusEq = true;
            vm.OkCommand.Execute(null);

            Assert.True(panelTold);
            // The stored object itself is updated to 7 with -=.
            Assert.Equal(7L, stored.sourceData.IntData);
            Assert.Equal(DCS_DataAction.MinusEqual, stored.Action);
        }

        [Fact]
        public void EditedStaticTransitionActionIsReplacedInTheModelWithItsComment()
        {
            // A static AS_Data with an old comment and a disabled flag. Choosing a configuration
            // source below replaces it in the list with an AS_DynamicData.
            var stored = new AS_Data("Speed", 5L, DCS_DataObjectType.PLC) { Comments = "old", IsDisabled = true };
            Transition.actionList.Add(stored);
            Reload();
            // The first action under the transition's actions node.
            var node = (ActionViewModel)Node(2, 0, 1, 0);

            var vm = ActionDialog(node);
            vm.IsCfgItem = true;
            // Index 0 gives MaxSpeed, the first configuration item, as the assert shows.
            vm.SelectedSourceIndex = 0;
            vm.Comments = "new";
            vm.OkCommand.Execute(null);

            var replaced = Assert.IsType<AS_DynamicData>(Assert.Single(Transition.actionList));
            // The replacement keeps the old db_ID and IsDisabled, takes the new comment, and
            // becomes the node's CurrentAction.
            Assert.Equal(stored.db_ID, replaced.db_ID);
            Assert.Equal("MaxSpeed", replaced.sourceData.Name);
            Assert.Equal("new", replaced.Comments);
            Assert.True(replaced.IsDisabled);
            Assert.Same(replaced, node.CurrentAction);
        }

        [Fact]
        public void EditEventActionShowsItsFieldsAndSkipsAnEnumLeftWithoutAValue()
        {
            // The stored event holds only Count = 3.
            var count = new AS_DynamicData(new AS_Data("Count", "int", DCS_DataObjectType.STRING), new AS_Data(3L), DCS_DataAction.Equal);
            Transition.actionList.Add(new AS_Event("PartArrived", count));
            Reload();

            var vm = ActionDialog((ActionViewModel)Node(2, 0, 1, 0));
            Field(vm.EventItemsList, "Count").IsSelected = true;
            Assert.Equal("3", vm.SourceValue);
            vm.SourceValue = "8";
            // Result is visited but no enum value is chosen, so OK stores Count alone.
            Field(vm.EventItemsList, "Result").IsSelected = true;
            vm.OkCommand.Execute(null);

            Assert.True(closed);
            var stored = Assert.IsType<AS_DynamicData>(Assert.Single(((AS_Event)Transition.actionList[0]).EventDataList));
            Assert.Equal("Count", stored.Name);
            Assert.Equal(8L, stored.sourceData.IntData);
        }

        [Theory]
        [InlineData("Text", DCS_DataObjectType.STRING, "abc")]
        [InlineData("Plc", DCS_DataObjectType.PLC, "Label")]
        [InlineData("Cfg", DCS_DataObjectType.CFG, "Greeting")]
        [InlineData("Event", DCS_DataObjectType.EVENT, "PartArrived")]
        [InlineData("System", DCS_DataObjectType.SYSTEM, "Guid")]
        public void EachSourceKindIsStoredAsItsDataAndReadBackOnEdit(string kind, DCS_DataObjectType type, string name)
        {
            Node(0).IsSelected = true;
            var vm = ActionDialog();
            // For every row the destination is index 2, the STRING item Label.
            vm.SelectedItemIndex = 2;
            SetSource(vm, kind);
            vm.OkCommand.Execute(null);

            var action = (AS_DynamicData)EntryStage.ActionList.Single();
            Assert.Equal(type, action.sourceData.ObjectType);
            // Static text is kept in StrData; the other kinds are identified by Name, for example
            // Guid for the system source.
            Assert.Equal(name, kind == "Text" ? action.sourceData.StrData : action.sourceData.Name);

            // Reopens the stored action from its node to check that the dialog reads every kind
            // back.
            var edit = ActionDialog((ActionViewModel)Node(0, 0));
            Assert.Equal("Label", ((AsPlcItem)edit.SelectedItem).Name);
            Assert.Equal(kind, SourceKind(edit));
            switch (kind)
            {
                case "Event":
                    Assert.Equal("Count", ((SmEventFieldViewModel)edit.SelectedSource).FieldName);
                    // An event source stores the chosen field as the event's first data entry.
                    Assert.Equal("Count", ((AS_Event)action.sourceData).EventDataList[0].Name);
                    break;
                case "System":
                    Assert.True(edit.IsGuid);
                    Assert.Equal("N", edit.Format);
                    break;
                case "Text":
                    Assert.Equal("abc", edit.SourceValue);
                    break;
                default:
                    Assert.Equal(name, edit.SelectedSource is AsPlcItem ? ((AsPlcItem)edit.SelectedSource).Name : ((AsCfgItem)edit.SelectedSource).Name);
                    break;
            }
        }

        /// <summary>
        /// Each case performs the clicks for one source kind. Text sets only the value and keeps
        /// the dialog's starting kind, which the round trip reads back as static text.
        /// </summary>
        private static void SetSource(DCSActionViewModel vm, string kind)
        {
            switch (kind)
            {
                case "Text":
                    vm.SourceValue = "abc";
                    break;
                case "Plc":
                    vm.IsPlcItem = true;
                    // Index 0 gives Label here, not Speed, the first PLC item, as the theory's
                    // data expect.
                    vm.SelectedSourceIndex = 0;
                    break;
                case "Cfg":
                    vm.IsCfgItem = true;
                    // Index 0 gives Greeting here, as the theory's data expect.
                    vm.SelectedSourceIndex = 0;
                    break;
                case "Event":
                    vm.IsEventData = true;
                    Field(vm.EventSourceList, "Count").IsSelected = true;
                    break;
                case "System":
                    // System data must be enabled for this destination before it can be chosen.
                    Assert.True(vm.EnableSystemData);
                    vm.IsSystemData = true;
                    vm.IsGuid = true;
                    vm.Format = "N";
                    break;
            }
        }

        /// <summary>
        /// Maps the dialog's source flags back to the theory's kind names; the first flag set wins,
        /// and the result is empty when none is set.
        /// </summary>
        private static string SourceKind(DCSActionViewModel vm)
        {
            return vm.IsStaticText ? "Text" : vm.IsPlcItem ? "Plc" : vm.IsCfgItem ? "Cfg" : vm.IsEventData ? "Event" : vm.IsSystemData ? "System" : "";
        }

        [Theory]
        [InlineData("=", DCS_DataAction.Equal, true)]
        [InlineData("+=", DCS_DataAction.PlusEqual, true)]
        [InlineData("-=", DCS_DataAction.MinusEqual, true)]
        [InlineData("++", DCS_DataAction.Increment, false)]
        [InlineData("--", DCS_DataAction.Decrement, false)]
        public void EachOperatorOfAnEventFieldIsStored(string op, DCS_DataAction expected, bool showSource)
        {
            Node(0).IsSelected = true;
            var vm = ActionDialog();
            vm.IsEvent = true;
            Field(vm.EventItemsList, "Count").IsSelected = true;
            // All five flags are written and only the matching one ends true. ++ and -- take no
            // source, so ShowSource is false for them.
            vm.IsActionEq = op == "=";
            vm.IsActionPlusEq = op == "+=";
            vm.IsActionMinusEq = op == "-=";
            vm.IsActionIncrement = op == "++";
            vm.IsActionDecrement = op == "--";
            Assert.Equal(showSource, vm.ShowSource);
            vm.OkCommand.Execute(null);

            // The selected node is the entry stage, so the event lands in EntryStage's list with
            // Count as its only data.
            var count = (AS_DynamicData)((AS_Event)EntryStage.ActionList.Single()).EventDataList.Single();
            Assert.Equal(expected, count.Action);
        }

        [Theory]
        [InlineData(0, "abc", DCS_DataType.STRING, "")]
        [InlineData(1, "", DCS_DataType.BOOL, "True")]
        [InlineData(3, "2", DCS_DataType.DOUBLE, "2")]
        [InlineData(4, "xyz", DCS_DataType.CHAR, "x")]
        public void TextIsConvertedToTheTypeOfTheDestination(int plcItem, string text, DCS_DataType type, string stored)
        {
            Node(0).IsSelected = true;
            var vm = ActionDialog();
            // Indexes follow the snapshot's PLC order: 1 is Door (BOOLEAN), 3 is Ratio (DOUBLE)
            // and 4 is Code (CHAR). For example, xyz written into Code keeps only x, and empty
            // text into Door stores True.
            vm.SelectedItemIndex = plcItem;
            vm.SourceValue = text;
            vm.OkCommand.Execute(null);

            AS_Data source = ((AS_DynamicData)EntryStage.ActionList.Single()).sourceData;
            Assert.Equal(type, source.Type);
            Assert.Equal(stored, source.StrData);
        }

        [Theory]
        [InlineData("==", DCS_TriggerCondition.EQ)]
        [InlineData("!=", DCS_TriggerCondition.NOT_EQ)]
        [InlineData(">", DCS_TriggerCondition.GREATER)]
        [InlineData("<", DCS_TriggerCondition.LESS)]
        [InlineData(">=", DCS_TriggerCondition.GREATER_EQ)]
        [InlineData("<=", DCS_TriggerCondition.LESS_EQ)]
        public void AddTriggerPutsThePlcTriggerWithItsConditionOnTheTransition(string condition, DCS_TriggerCondition expected)
        {
            // Node(2, 0, 0) is the transition's triggers node.
            Node(2, 0, 0).IsSelected = true;
            var vm = TriggerDialog();
            // Every condition flag is written, and only the one matching the row ends true.
            vm.IsNOTEQ = condition == "!=";
            vm.IsGT = condition == ">";
            vm.IsLT = condition == "<";
            vm.IsGTE = condition == ">=";
            vm.IsLTE = condition == "<=";
            vm.IsEQ = condition == "==";
            vm.SourceValue = "3";
            vm.OkCommand.Execute(null);

            Assert.True(closed);
            var trigger = Assert.IsType<AS_DataTrigger>(Assert.Single(Transition.triggerList));
            // No item was picked, so the destination is Speed, the first PLC item.
            Assert.Equal("Speed", trigger.DestData.Name);
            Assert.Equal(expected, trigger.Condition);
            Assert.Equal(3L, trigger.SrcData.IntData);
            Assert.Single(Node(2, 0, 0).Children);
        }

        [Theory]
        [InlineData(DCS_ConnectionState.Connected)]
        [InlineData(DCS_ConnectionState.Initialized)]
        [InlineData(DCS_ConnectionState.Error)]
        public void ConnectionTriggerWaitsForAComponentAndKeepsItsState(DCS_ConnectionState state)
        {
            Node(2, 0, 0).IsSelected = true;
            var vm = TriggerDialog();
            vm.IsConnectionTrigger = true;
            // A connection trigger cannot be confirmed until a component is picked; index 0 is
            // Robot1, the only one.
            Assert.False(vm.OkCommand.CanExecute(null));
            vm.SelectedItemIndex = 0;
            // With neither flag set, the trigger keeps Connected, the first row.
            vm.ConnectionInitialized = state == DCS_ConnectionState.Initialized;
            vm.ConnectionError = state == DCS_ConnectionState.Error;
            Assert.True(vm.OkCommand.CanExecute(null));
            vm.OkCommand.Execute(null);

            var trigger = Assert.IsType<AS_ConnectionTrigger>(Assert.Single(Transition.triggerList));
            Assert.Equal("Robot1", trigger.ConnectionName);
            Assert.Equal(state, trigger.RequiredState);
        }

        [Fact]
        public void EventDataConditionGoesUnderTheEventTriggerAndIsEditedThere()
        {
            // The event trigger starts with no data conditions; passing it as the parent makes a
            // new condition go into its DataList.
            var eventTrigger = new AS_EventTrigger("PartArrived", true, new List<AS_DataTrigger>());
            Transition.triggerList.Add(eventTrigger);
            Reload();
            // The event trigger's node under the triggers node.
            var parentNode = Node(2, 0, 0, 0);
            parentNode.IsSelected = true;
            var vm = TriggerDialog(null, eventTrigger);
            Field(vm.EventDataItemsList, "Count").IsSelected = true;
            vm.IsGTE = true;
            vm.SourceValue = "2";
            vm.OkCommand.Execute(null);

            var condition = Assert.Single(eventTrigger.DataList);
            Assert.Equal("Count", condition.DestData.Name);
            Assert.Equal(DCS_TriggerCondition.GREATER_EQ, condition.Condition);
            var conditionNode = (TriggerViewModel)Assert.Single(parentNode.Children);

            conditionNode.IsSelected = true;
            // Editing passes the same parent. OK updates the condition object in place, and the
            // panel's selected trigger wraps it.
            var edit = TriggerDialog(condition, eventTrigger);
            Assert.True(edit.IsGTE);
            Assert.Equal("2", edit.SourceValue);
            edit.SourceValue = "9";
            edit.OkCommand.Execute(null);

            Assert.Equal(9L, condition.SrcData.IntData);
            Assert.Same(condition, start.StateOperationPanel.SelectedTrigger.CurrentTrigger);
        }

        [Fact]
        public void AddAnotherEventDataConditionOnAnEnumFieldLeftWithoutAValueAddsNothing()
        {
            var eventTrigger = new AS_EventTrigger("PartArrived", true, new List<AS_DataTrigger>());
            Transition.triggerList.Add(eventTrigger);
            Reload();
            Node(2, 0, 0, 0).IsSelected = true;
            var vm = TriggerDialog(null, eventTrigger);
            // With AddAnother the dialog stays open after OK, so closed stays null.
            vm.AddAnother = true;
            Field(vm.EventDataItemsList, "Result").IsSelected = true;
            // Result with no value picked stores its first enum value, OK.
            vm.OkCommand.Execute(null);
            Assert.Equal("OK", Assert.Single(eventTrigger.DataList).SrcData.StrData);

            // A second OK on the same unset enum field adds no further condition.
            vm.OkCommand.Execute(null);

            Assert.Single(eventTrigger.DataList);
            Assert.Null(closed);
        }

        [Fact]
        public void EditTriggerOpensOnItsValuesKeepsAnEventSourceAndCancelChangesNothing()
        {
            // The source is the event PartArrived with data Count; the asserts expect its field
            // and RemoveFromQueue to survive the edit.
            var source = new AS_Event("PartArrived", true, new AS_Data { Name = "Count" });
            var trigger = new AS_DataTrigger(new AS_Data("Speed", 0L, DCS_DataObjectType.PLC), source, DCS_TriggerCondition.GREATER);
            Transition.triggerList.Add(trigger);
            Reload();
            Node(2, 0, 0, 0).IsSelected = true;

            // Cancel follows changes to both the condition and the source kind. The model must
            // stay as it was, and closed must be false.
            var cancelled = TriggerDialog(trigger);
            cancelled.IsLT = true;
            cancelled.IsStaticText = true;
            cancelled.CancelCommand.Execute(null);
            Assert.False(closed);
            Assert.Equal(DCS_TriggerCondition.GREATER, trigger.Condition);
            Assert.Same(source, trigger.SrcData);

            var vm = TriggerDialog(trigger);
            Assert.True(vm.IsPlcTrigger);
            Assert.True(vm.IsGT);
            // An event source is shown as the selected field of the event tree.
            Assert.Equal("Count", ((SmEventFieldViewModel)vm.SelectedSource).FieldName);
            vm.IsLT = true;
            // Only the condition changes; OK keeps the existing event source object's field and
            // queue flag.
            vm.OkCommand.Execute(null);

            Assert.True(closed);
            Assert.Equal(DCS_TriggerCondition.LESS, trigger.Condition);
            var kept = Assert.IsType<AS_Event>(trigger.SrcData);
            Assert.Equal("Count", kept.EventDataList[0].Name);
            Assert.True(kept.RemoveFromQueue);
            Assert.Same(trigger, start.StateOperationPanel.SelectedTrigger.CurrentTrigger);
        }
    }
}
