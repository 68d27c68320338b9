// Stand-in for the maker's DCSUIComponent library (the layout model), written from its callers
// in src/. Names that src/ spells in several ways are aliases of one value.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DCSUIComponent
{
    public enum Orientation
    {
        Vertial,
        Vertical = Vertial,
        vertical = Vertial,
        Horizontal,
        horizontal = Horizontal,
        None,
        none = None
    }

    public enum UIDataType
    {
        ConfigurationItem,
        PlcItem,
        EventField
    }

    public class DCSUILayout
    {
        public DCSUILayout()
        {
            Id = Guid.NewGuid();
            Tabs = new List<DCSUITab>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The layout's picture as Base64 PNG.
        /// </summary>
        public string ImageString { get; set; }

        public string Comments { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        public List<DCSUITab> Tabs { get; set; }
    }

    public class DCSUITab
    {
        public DCSUITab()
        {
            Id = Guid.NewGuid();
            Items = new List<DCSUIItem>();
        }

        /// <summary>
        /// A new tab shown under the name. Its key, Name, is its own Id, so it stays unique
        /// whatever the tabs are renamed to.
        /// </summary>
        public DCSUITab(string name)
            : this()
        {
            Name = Id.ToString();
            DisplayName = name;
        }

        /// <summary>
        /// A copy with the same identity and the same elements.
        /// </summary>
        public DCSUITab(DCSUITab source)
        {
            Id = source.Id;
            Name = source.Name;
            DisplayName = source.DisplayName;
            TabIndex = source.TabIndex;
            LayoutId = source.LayoutId;
            LayoutName = source.LayoutName;
            BackgroundImage = source.BackgroundImage;
            Items = new List<DCSUIItem>(source.Items);
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public int TabIndex { get; set; }

        public Guid LayoutId { get; set; }

        public string LayoutName { get; set; }

        /// <summary>
        /// The tab's background picture as Base64, or null.
        /// </summary>
        public string BackgroundImage { get; set; }

        public List<DCSUIItem> Items { get; set; }
    }

    /// <summary>
    /// The data an element shows: a configuration item, PLC item or event field.
    /// </summary>
    public class DCSUIData
    {
        public string Name { get; set; }

        public UIDataType SourceType { get; set; }

        public string ItemValue { get; set; }

        public bool IsEditable { get; set; }
    }

    /// <summary>
    /// An element of a tab.
    /// </summary>
    [XmlInclude(typeof(DCSUIItemTextBox)), XmlInclude(typeof(DCSUIItemCheckbox)), XmlInclude(typeof(DCSUILabel)), XmlInclude(typeof(DCSUIImage)), XmlInclude(typeof(DCSUIConnection)), XmlInclude(typeof(DCSUIFrame)), XmlInclude(typeof(DCSUILed))]
    public class DCSUIItem
    {
        public string Name { get; set; }

        public DCSUIData UIData { get; set; }

        public string ItemValue { get; set; }

        public bool IsEditable { get; set; }
    }

    /// <summary>
    /// An element that shows text, in its colour and font.
    /// </summary>
    public class DCSUITextItem : DCSUIItem
    {
        public string TextColor { get; set; }

        public int FontSize { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }
    }

    public class DCSUIItemTextBox : DCSUITextItem
    {
        public string DisplayName { get; set; }

        public int ItemOriginX { get; set; }

        public int ItemOriginY { get; set; }

        [XmlIgnore]
        public int OriginX
        {
            get { return ItemOriginX; }
            set { ItemOriginX = value; }
        }

        [XmlIgnore]
        public int OriginY
        {
            get { return ItemOriginY; }
            set { ItemOriginY = value; }
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public Orientation TextDirection { get; set; }
    }

    public class DCSUIItemCheckbox : DCSUITextItem
    {
        public string DisplayName { get; set; }

        public int ItemOriginX { get; set; }

        public int ItemOriginY { get; set; }
    }

    public class DCSUILabel : DCSUITextItem
    {
        public string Text { get; set; }

        public int OriginX { get; set; }

        public int OriginY { get; set; }
    }

    public class DCSUIImage : DCSUIItem
    {
        public int OriginX { get; set; }

        public int OriginY { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// The picture as Base64.
        /// </summary>
        public string ImageSource { get; set; }
    }

    /// <summary>
    /// A connection mark: shows the state of a component's connection.
    /// </summary>
    public class DCSUIConnection : DCSUITextItem
    {
        public string ComponentName { get; set; }

        public string ConnectionState { get; set; }

        public int OriginX { get; set; }

        public int OriginY { get; set; }
    }

    /// <summary>
    /// A frame: a coloured rectangle that groups elements.
    /// </summary>
    public class DCSUIFrame : DCSUIItem
    {
        public int OriginX { get; set; }

        public int OriginY { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public string Color { get; set; }
    }

    /// <summary>
    /// An LED: shows a yes/no value in its on or off colour, with its name as text.
    /// </summary>
    public class DCSUILed : DCSUITextItem
    {
        public string DisplayName { get; set; }

        public int OriginX { get; set; }

        public int OriginY { get; set; }

        public string OnColor { get; set; }

        public string OffColor { get; set; }
    }
}
