using DCSUIComponent;

namespace WelvaTo
{
    /// <summary>
    /// One choice of text box alignment; a new instance starts out vertical.
    /// </summary>
    public class DcsTextboxAlignment
    {
        public DcsTextboxAlignment()
        {
            AlignmentName = "Vertical";
            AlignmentDisplayName = "Vertical";
            // Vertial is the name as the enum spells it.
            TextAlignment = Orientation.Vertial;
        }

        /// <summary>
        /// name of the alignment - used for AT mode
        /// </summary>
        public string AlignmentName { get; set; }

        /// <summary>
        /// display name of the alignment
        /// </summary>
        public string AlignmentDisplayName { get; set; }

        /// <summary>
        /// ref to the Orientation of the alignment
        /// </summary>
        public Orientation TextAlignment { get; set; }
    }
}
