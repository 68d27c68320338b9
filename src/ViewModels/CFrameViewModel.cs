namespace WelvaTo.ViewModels
{
    /// <summary>
    /// A frame on the layout canvas.
    /// </summary>
    public class CFrameViewModel : CItemViewModel
    {
        public object CurrentFrame { get; set; }

        public string ColorCode { get; set; }
    }

    /// <summary>
    /// An LED on the layout canvas.
    /// </summary>
    public class CLedViewModel : CItemViewModel
    {
        public object CurrentItem { get; set; }

        public string ColorCode { get; set; }

        public string OnColorCode { get; set; }

        public string OffColorCode { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderline { get; set; }
    }
}
