/*
 * Drives the layout canvas through the view models a start makes. OpenLayout selects a project
 * with one two-element tab, and each test then sets the canvas's CurrentTab, drops tree entries or
 * elements with DropTo, selects elements, or sets Property and LayoutOperationPanel members.
 * Asserts read back the canvas's Items, the tab's models and, where an edit must persist, the
 * project file through ReadProjectFile. Models edited straight on the tab show only after
 * CurrentTab is set again, which rebuilds Items in the tab's order. ApplicationSettings and the
 * language code are static, so tests that change them put them back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ASSystemDataHelper;
using DCSUIComponent;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;
using WelvaTo.Dialogs;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;
using Xunit;

namespace WelvaTo.Tests
{
    public class LayoutCanvasTests
    {
        /// <summary>
        /// The view models of the start with a project selected whose layout has one tab holding a
        /// label at (10, 20) and a text box at (30, 80); the tab is selected as the tab list does
        /// (the strip's tab items hold a WPF picture and can't be made here).
        /// </summary>
        private static MainViewModels OpenLayout(out DCSUITab tab)
        {
            string file;
            // This is for callers that never read the project file back; the path is dropped.
            return OpenLayout(out tab, out file);
        }

        private static MainViewModels OpenLayout(out DCSUITab tab, out string projectFile)
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject project = new DcsProject("Cell");
            // The path is only built here. Tests read it back after an edit to check that the edit
            // reached the project file.
            projectFile = Path.Combine(folder, "Cell.xml");
            start.ProjectPortal.SetSelectedProject(project);
            tab = new DCSUITab("Main");
            // The label takes OriginX/OriginY and the text box takes ItemOriginX/ItemOriginY, but
            // both canvas view models expose OriginX/OriginY, as the first test checks.
            tab.Items.Add(new DCSUILabel { Text = "Title", OriginX = 10, OriginY = 20, TextColor = "#FFFF0000", FontSize = 18, Bold = true });
            // The value "5" is given only through UIData. With that UIData this text box becomes a
            // CTextAndBoxViewModel, whereas a bare text box made by Activator in the element-kind
            // theory becomes a CTextblockViewModel.
            tab.Items.Add(new DCSUIItemTextBox { Name = "Speed", DisplayName = "Speed", UIData = new DCSUIData { Name = "Speed", ItemValue = "5" }, ItemOriginX = 30, ItemOriginY = 80, TextColor = "#FF000000", FontSize = 14, TextDirection = Orientation.Horizontal });
            // The tab goes into the layout before the post, so the saved file holds it as Tabs[0].
            project.Layout.Tabs.Add(tab);
            // After this post CurrentTab is this tab, and Items holds the label at 0 and the text
            // box at 1; every test below indexes on that.
            start.AvailableTabs.PostMediatorMessage(301, tab);
            return start;
        }

        /// <summary>
        /// An entry of the element tree's category, as the tree makes it when the category opens.
        /// </summary>
        private static TreeViewItemViewModel Entry(MainViewModels start, string category, Action<Category> fill)
        {
            // First throws if no category has the name. The names used here are CfgItems,
            // PlcItems, Events and Components.
            CategoryViewModel node = start.LayoutElements.Categories.First(c => c.CategoryName == category);
            // The category is filled before IsExpanded is set, because its entries are made when
            // it opens.
            fill(node.CurrentCategory);
            node.IsExpanded = true;
            // fill must add at least one entry, or this index throws. With several entries, the
            // first one is returned.
            return node.Children[0];
        }

        [Fact]
        public void SelectedTabShowsItsElementsAtTheirPositionsWithTextColourAndFont()
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);

            Assert.Same(tab, start.Canvas.CurrentTab);
            CLabelViewModel label = Assert.IsType<CLabelViewModel>(start.Canvas.Items[0]);
            // The label's Text shows as DisplayName, TextColor as ColorCode and Bold as IsBold.
            Assert.Equal(new object[] { 10, 20, "Title", "#FFFF0000", 18, true }, new object[] { label.OriginX, label.OriginY, label.DisplayName, label.ColorCode, label.FontSize, label.IsBold });
            CTextAndBoxViewModel textBox = Assert.IsType<CTextAndBoxViewModel>(start.Canvas.Items[1]);
            // The ItemValue "5" was given only through UIData.ItemValue, so the view model reads
            // the value from there.
            Assert.Equal(new object[] { 30, 80, "Speed", "5" }, new object[] { textBox.OriginX, textBox.OriginY, textBox.DisplayName, textBox.ItemValue });
        }

        [Theory]
        [InlineData(typeof(DCSUILabel), typeof(CLabelViewModel))]
        [InlineData(typeof(DCSUIImage), typeof(CImageViewModel))]
        [InlineData(typeof(DCSUIItemCheckbox), typeof(CCheckboxViewModel))]
        [InlineData(typeof(DCSUIItemTextBox), typeof(CTextblockViewModel))]
        [InlineData(typeof(DCSUIFrame), typeof(CFrameViewModel))]
        [InlineData(typeof(DCSUILed), typeof(CLedViewModel))]
        [InlineData(typeof(DCSUIConnection), typeof(CConnectionViewModel))]
        public void EachElementKindOfTheTabGetsItsViewModel(Type model, Type viewModel)
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            DCSUITab other = new DCSUITab("Other");
            // Each kind is made with its parameterless constructor, so only the values set next
            // differ from its defaults.
            DCSUIItem item = (DCSUIItem)Activator.CreateInstance(model);
            // Every kind gets the same value here; the next test covers a checkbox with no value
            // at all.
            item.ItemValue = "true";
            if (item is DCSUIConnection)
            {
                ((DCSUIConnection)item).ConnectionState = "Connected";
            }
            other.Items.Add(item);

            // Setting another tab replaces Items instead of adding to them: only the one element
            // of other remains, and the label and text box are gone.
            start.Canvas.CurrentTab = other;

            Assert.IsType(viewModel, Assert.Single(start.Canvas.Items));
        }

        [Fact]
        public void CheckboxWithoutValueAndConnectionWithoutStateLoadUncheckedAndDisconnected()
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            // These are added after the tab is shown, so they appear only once CurrentTab is set
            // again. They land at Items 2 and 3, after the two OpenLayout elements.
            tab.Items.Add(new DCSUIItemCheckbox());
            tab.Items.Add(new DCSUIConnection { ComponentName = "Robot1" });

            start.Canvas.CurrentTab = tab;

            // A checkbox with no ItemValue loads with Status false, and a connection with no
            // ConnectionState loads with IsDisconnected true.
            Assert.False(Assert.IsType<CCheckboxViewModel>(start.Canvas.Items[2]).Status);
            Assert.True(Assert.IsType<CConnectionViewModel>(start.Canvas.Items[3]).IsDisconnected);
        }

        [Fact]
        public void NewImageOfAnImageElementReachesItsModelAndTheProjectFile()
        {
            DCSUITab tab;
            string file;
            MainViewModels start = OpenLayout(out tab, out file);
            // The only change made after this is setting ImageString on the image's view model.
            tab.Items.Add(new DCSUIImage { ImageSource = "iVBORw0KGgo=" });
            start.Canvas.CurrentTab = tab;

            ((CImageViewModel)start.Canvas.Items[2]).ImageString = "R0lGODlh";

            Assert.Equal("R0lGODlh", ((DCSUIImage)tab.Items[2]).ImageSource);
            // The file was never saved explicitly, so setting ImageString alone writes the project
            // to the file.
            Assert.Equal("R0lGODlh", ((DCSUIImage)DCSUIManager.Instance.ReadProjectFile(file).Layout.Tabs[0].Items[2]).ImageSource);
        }

        [Fact]
        public void DroppedTreeEntryBecomesAnElementOfTheTabAndTheProjectFileAndAnElementMovesWhereItIsDropped()
        {
            DCSUITab tab;
            string file;
            MainViewModels start = OpenLayout(out tab, out file);
            // The configuration item's name, DefaultValue and Editable flag reappear below in the
            // dropped element's UIData and IsEditable.
            TreeViewItemViewModel entry = Entry(start, "CfgItems", c => c.CfgItems.Add(new AsCfgItem { Name = "Batch", ValueType = "STRING", DefaultValue = "B1", Editable = true }));
            // The text-box alignment chosen in the settings dialog, as its OK stores it.
            WelvaTo.ApplicationSettings.ApplicationSettings.TextboxAlignType = (int)Orientation.None;
            try
            {
                // DropTo with a tree entry and canvas coordinates adds a new element at that
                // point. The static alignment is read during this call, so it has to be set just
                // before.
                start.Canvas.DropTo(entry, 50, 60);
            }
            finally
            {
                // ApplicationSettings is static, so the alignment is reset to 0 even if the drop
                // throws; otherwise it would carry into later tests.
                WelvaTo.ApplicationSettings.ApplicationSettings.TextboxAlignType = 0;
            }

            DCSUIItemTextBox model = Assert.IsType<DCSUIItemTextBox>(tab.Items[2]);
            // Traced through: DefaultValue B1 becomes ItemValue, Editable true becomes IsEditable,
            // the drop point (50, 60) becomes the text box origin, and the alignment set above
            // becomes TextDirection.
            Assert.Equal(new object[] { "Batch", UIDataType.ConfigurationItem, "B1", true, 50, 60, Orientation.None }, new object[] { model.UIData.Name, model.UIData.SourceType, model.UIData.ItemValue, model.IsEditable, model.ItemOriginX, model.ItemOriginY, model.TextDirection });
            // The new element is appended, and the two OpenLayout elements keep indexes 0 and 1.
            Assert.IsType<CTextAndBoxViewModel>(start.Canvas.Items[2]);
            // The drop is already in the file at Tabs[0].Items[2], so dropping saves the project.
            DCSUIItem saved = DCSUIManager.Instance.ReadProjectFile(file).Layout.Tabs[0].Items[2];
            Assert.Equal("Batch", Assert.IsType<DCSUIItemTextBox>(saved).UIData.Name);

            // DropTo with an element already on the canvas moves that element: the label's model
            // origin becomes (70, 90).
            start.Canvas.DropTo(start.Canvas.Items[0], 70, 90);
            DCSUILabel label = (DCSUILabel)tab.Items[0];
            Assert.Equal(new[] { 70, 90 }, new[] { label.OriginX, label.OriginY });
        }

        /// <summary>
        /// Each row pairs a tree category and value type with the view model a drop must make. For
        /// CfgItems, both the type and Editable decide, so an editable BOOLEAN becomes a checkbox
        /// and a read-only one an LED. PlcItems and event fields go by type alone, and BOOL and
        /// bool each give an LED. An event with no typed field, and a component, make a text block
        /// and a connection.
        /// </summary>
        [Theory]
        [InlineData("CfgItems", "INT", true, typeof(CTextAndBoxViewModel))]
        [InlineData("CfgItems", "BOOLEAN", true, typeof(CCheckboxViewModel))]
        [InlineData("CfgItems", "BOOLEAN", false, typeof(CLedViewModel))]
        [InlineData("PlcItems", "BOOL", false, typeof(CLedViewModel))]
        [InlineData("PlcItems", "STRING", false, typeof(CTextAndBoxViewModel))]
        [InlineData("Events", "bool", false, typeof(CLedViewModel))]
        [InlineData("Events", "int", false, typeof(CTextAndBoxViewModel))]
        [InlineData("Events", null, false, typeof(CTextblockViewModel))]
        [InlineData("Components", null, false, typeof(CConnectionViewModel))]
        public void DroppedEntryGivesTheElementOfItsKind(string category, string valueType, bool editable, Type expected)
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            // The event has one field typed with the row's value type. When that type is set, the
            // field is dropped, not the event.
            AsEvent ev = new AsEvent { EventName = "CycleDone" };
            ev.FieldsList.Add(new AsEventField { FieldName = "Passed", FieldType = valueType });
            // Every category is filled from the same row, so one lambda serves all rows; Entry
            // then opens only the row's category.
            TreeViewItemViewModel entry = Entry(start, category, c =>
            {
                c.CfgItems.Add(new AsCfgItem { Name = "Item", ValueType = valueType, DefaultValue = "true", Editable = editable });
                c.PlcItems.Add(new AsPlcItem { Name = "Item", ValueType = valueType });
                c.Events.Add(ev);
                c.Components.Add("Robot1");
            });
            // An event entry is expanded to reach its field. With a null type the event itself
            // stays the entry, and dropping it makes a CTextblockViewModel.
            if (valueType != null && entry is EventViewModel)
            {
                entry.IsExpanded = true;
                entry = entry.Children[0];
            }

            start.Canvas.DropTo(entry, 5, 5);

            Assert.IsType(expected, start.Canvas.Items.Last());
            // OpenLayout gave two elements, so a count of 3 shows that each drop adds exactly one
            // model to the tab.
            Assert.Equal(3, tab.Items.Count);
        }

        [Fact]
        public void SelectionReachesThePropertiesAndOperationPanels()
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            CanvasViewModel canvas = start.Canvas;

            // Select adds to the current selection when its second argument is true and replaces
            // the selection when it is false.
            canvas.Select(canvas.Items[0], false);
            Assert.True(start.Property.IsLabel);
            Assert.Same(canvas.Items[0], start.Property.SelectedLabel);
            Assert.True(start.LayoutOperationPanel.DeleteControlCommand.CanExecute(null));
            // A single selected label can be deleted but not aligned, because aligning needs a
            // second selected element.
            Assert.False(start.LayoutOperationPanel.AlignTopCommand.CanExecute(null));

            // Adding the text box gives two selected elements, which enables both align commands.
            // Property then shows the text box, the element added last.
            canvas.Select(canvas.Items[1], true);
            Assert.True(start.Property.IsTextAndBox);
            Assert.True(start.LayoutOperationPanel.AlignTopCommand.CanExecute(null));
            Assert.True(start.LayoutOperationPanel.AlignLeftCommand.CanExecute(null));

            // Selecting null clears the selection: delete turns off and Property shows neither
            // kind.
            canvas.Select(null, false);
            Assert.False(start.LayoutOperationPanel.DeleteControlCommand.CanExecute(null));
            Assert.False(start.Property.IsLabel || start.Property.IsTextAndBox);
        }

        [Fact]
        public void PropertyChangesReachTheElementItsModelAndTheProjectFile()
        {
            DCSUITab tab;
            string file;
            MainViewModels start = OpenLayout(out tab, out file);
            CLabelViewModel label = (CLabelViewModel)start.Canvas.Items[0];
            DCSUILabel labelModel = (DCSUILabel)tab.Items[0];
            DCSUIItemTextBox textBoxModel = (DCSUIItemTextBox)tab.Items[1];

            start.Canvas.Select(label, false);
            // The English colour name picks the code #FF0000FF, and that code reaches both the
            // model and the view model's ColorCode.
            start.Property.SelectedColorName = StringsHelper.LoadLocalizedString("DCS_ColorBlue", new CultureInfo("en"));
            // Italic and Bold are chosen as the strings True and False, and they reach the model
            // as booleans.
            start.Property.SelectedItalic = "True";
            start.Property.SelectedBold = "False";
            // Edits made on the element's view model itself, not only edits through Property,
            // reach the model.
            label.DisplayName = "Line 1";
            label.FontSize = 24;
            Assert.Equal(new object[] { "#FF0000FF", true, false, "Line 1", 24 }, new object[] { labelModel.TextColor, labelModel.Italic, labelModel.Bold, labelModel.Text, labelModel.FontSize });
            Assert.Equal("#FF0000FF", label.ColorCode);

            start.Canvas.Select(start.Canvas.Items[1], false);
            // Index 2 of the alignment list gives Orientation.None, as the alignment theory below
            // shows for every index.
            start.Property.SelectedAlign = start.Property.AlignNamesList[2];
            start.Property.SelectedTextAndBox.Width = 150;
            Assert.Equal(new object[] { Orientation.None, 150 }, new object[] { textBoxModel.TextDirection, textBoxModel.Width });
            // The saved tab holds both the label edits and the text-box edits, although no save
            // command ran.
            DCSUITab saved = DCSUIManager.Instance.ReadProjectFile(file).Layout.Tabs[0];
            Assert.Equal(new object[] { "#FF0000FF", "Line 1", 150 }, new object[] { ((DCSUILabel)saved.Items[0]).TextColor, ((DCSUILabel)saved.Items[0]).Text, ((DCSUIItemTextBox)saved.Items[1]).Width });
        }

        [Theory]
        [InlineData(0, Orientation.Vertical)]
        [InlineData(1, Orientation.Horizontal)]
        [InlineData(2, Orientation.None)]
        public void TextBoxAlignmentListGivesTheTextDirection(int index, Orientation expected)
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            start.Canvas.Select(start.Canvas.Items[1], false);

            start.Property.SelectedAlign = start.Property.AlignNamesList[index];

            Assert.Equal(expected, ((DCSUIItemTextBox)tab.Items[1]).TextDirection);
            // Setting the tab again rebuilds the view models from the models, so the reselected
            // text box shows the alignment read back from TextDirection.
            start.Canvas.CurrentTab = tab;
            start.Canvas.Select(start.Canvas.Items[1], false);
            Assert.Equal(start.Property.AlignNamesList[index], start.Property.SelectedAlign);
        }

        [Theory]
        [InlineData("DCS_ColorBlack", "#FF000000")]
        [InlineData("DCS_ColorOrange", "#FFFFA500")]
        public void ColourListsGiveTheColourCodesOfLabelsAndLeds(string key, string code)
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            // The LED starts with on and off codes that no row uses, so the asserts pass only if
            // the chosen colour was written.
            DCSUILed led = new DCSUILed { OnColor = "#FF008000", OffColor = "#FF808080" };
            tab.Items.Add(led);
            start.Canvas.CurrentTab = tab;
            // Names are looked up in English because the lists are matched by the shown name.
            string name = StringsHelper.LoadLocalizedString(key, new CultureInfo("en"));

            start.Canvas.Select(start.Canvas.Items[2], false);
            start.Property.SelectedColorName = name;
            // The LED's on and off list need not hold every text colour, so those two are set and
            // checked only when the name is in it. The text colour is checked for every row.
            if (start.Property.LedColorNamesList.Contains(name))
            {
                start.Property.OnColorName = name;
                start.Property.OffColorName = name;
                Assert.Equal(new[] { code, code }, new[] { led.OnColor, led.OffColor });
            }

            Assert.Equal(code, led.TextColor);
        }

        [Fact]
        public void SelectingElementsKeepsColoursThatTheListsLack()
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            DCSUILabel label = (DCSUILabel)tab.Items[0];
            // No colour row in this class uses this code. Selecting the label and then the LED
            // must leave all three set codes as they are.
            label.TextColor = "#FF123456";
            DCSUILed led = new DCSUILed { TextColor = "#FF000000", OnColor = "#FF0000FF", OffColor = "#FF654321" };
            tab.Items.Add(led);
            start.Canvas.CurrentTab = tab;

            start.Canvas.Select(start.Canvas.Items[0], false);
            start.Canvas.Select(start.Canvas.Items[2], false);

            Assert.Equal(new[] { "#FF123456", "#FF0000FF", "#FF654321" }, new[] { label.TextColor, led.OnColor, led.OffColor });
        }

        [Fact]
        public void OperationPanelDeletesAlignsAndRemovesTheBackground()
        {
            DCSUITab tab;
            string file;
            MainViewModels start = OpenLayout(out tab, out file);
            tab.BackgroundImage = "iVBORw0KGgo=";
            // Worked align: the text box is at (30, 80) and the image at (60, 50). Top takes the
            // smaller Y, 50, and left takes the smaller X, 30, so both end at (30, 50).
            tab.Items.Add(new DCSUIImage { OriginX = 60, OriginY = 50, Width = 10, Height = 10 });
            start.Canvas.CurrentTab = tab;
            LayoutOperationPanelViewModel panel = start.LayoutOperationPanel;
            Assert.True(panel.HasBackgroundImage);

            // Elements 1 and 2 are selected together and the label at 0 is left out, which is why
            // the label alone survives the delete.
            start.Canvas.Select(start.Canvas.Items[1], false);
            start.Canvas.Select(start.Canvas.Items[2], true);
            panel.AlignTopCommand.Execute(null);
            panel.AlignLeftCommand.Execute(null);
            Assert.Equal(new[] { 30, 50 }, new[] { ((DCSUIItemTextBox)tab.Items[1]).ItemOriginX, ((DCSUIItemTextBox)tab.Items[1]).ItemOriginY });
            Assert.Equal(new[] { 30, 50 }, new[] { ((DCSUIImage)tab.Items[2]).OriginX, ((DCSUIImage)tab.Items[2]).OriginY });

            // Delete removes every selected element from both the tab and the canvas, then clears
            // the panel's SelectedItem.
            panel.DeleteControlCommand.Execute(null);
            Assert.IsType<DCSUILabel>(Assert.Single(tab.Items));
            Assert.IsType<CLabelViewModel>(Assert.Single(start.Canvas.Items));
            Assert.Null(panel.SelectedItem);

            // Removing the background nulls it on the tab and saves: the file then has no
            // background and holds the one remaining element.
            panel.RemoveBackgroundCommand.Execute(null);
            Assert.Null(tab.BackgroundImage);
            Assert.False(panel.HasBackgroundImage);
            DCSUITab saved = DCSUIManager.Instance.ReadProjectFile(file).Layout.Tabs[0];
            Assert.Null(saved.BackgroundImage);
            Assert.Single(saved.Items);
        }

        [Fact]
        public void CheckboxSelectionDropsTheImageSelectedBefore()
        {
            DCSUITab tab;
            MainViewModels start = OpenLayout(out tab);
            tab.Items.Add(new DCSUIImage());
            tab.Items.Add(new DCSUIItemCheckbox { ItemValue = "TRUE" });
            start.Canvas.CurrentTab = tab;

            // The image is selected alone, then the checkbox replaces it, so Property must not
            // keep the image as SelectedImage.
            start.Canvas.Select(start.Canvas.Items[2], false);
            start.Canvas.Select(start.Canvas.Items[3], false);

            Assert.True(start.Property.IsCheckbox);
            Assert.Null(start.Property.SelectedImage);
        }

        [Theory]
        [InlineData("en", 0, "#FF000000")]
        [InlineData("de", 1, "#FFFF0000")]
        [InlineData("de", 5, "#FFFFA500")]
        public void LabelDialogColourGivesItsCodeInEveryLanguage(string language, int index, string code)
        {
            // The dialog is built under the row's language, then English is restored at once so
            // other tests don't run in it. The colour is picked afterwards and must still give the
            // code for its index.
            Utility.SetLanguageCode(language);
            DCSLabelViewModel dialog = new DCSLabelViewModel();
            Utility.SetLanguageCode("en");

            // The index and the language together fix the code: 0 in English gives #FF000000,
            // while 1 and 5 in German give #FFFF0000 and #FFFFA500.
            dialog.SelectedColor = dialog.ColorList[index];

            Assert.Equal(code, dialog.TextColor);
        }
    }
}
