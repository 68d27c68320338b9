/*
 * Describes a selectable color by name, display name, color code and index; a new instance
 * defaults to black at index 0.
 */
using System;

namespace WelvaTo
{
    public class DcsColor
    {
        public DcsColor()
        {
            ColorName = "Black";
            ColorDisplayName = "Black";
            ColorCode = "FF000000";
            Index = 0;
        }

        public String ColorName{get; set; }
        public String ColorDisplayName{get; set; }
        public String ColorCode{get; set; }
        public int Index { get; set; }
    }
}
