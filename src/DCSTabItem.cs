/*
 * Holds the display settings of one tab: its name, content view model, tag, icon and sizes. The
 * constructor sets fixed default sizes and loads the same resource icon into each new instance,
 * which callers may overwrite.
 */
using System.Windows.Media.Imaging;
using ASWpfAppNavigator;
using WelvaTo.Utilities;

namespace WelvaTo
{
    public sealed class DCSTabItem
    {

        public string TabName { get; set; }

        public ViewModelBase TabContent { get; set; }

        public string Tag { get; set; }
        public BitmapImage Image { get; set; }
        public int TabWidth { get; set; }
        public int TabHeight { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int Margin { get; set; }

        public DCSTabItem()
        {
            TabWidth = 60;
            TabHeight = 23;
            ImageWidth = 12;
            ImageHeight = 12;
            Margin = 0;
            Image = Utility.LoadImageFromResourceBrush("IconTealRemove_xaml", 96, 32);
        }

    }
}
