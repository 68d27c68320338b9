namespace WelvaTo.Behavior
{
    /// <summary>
    /// The kinds of input a numeric text box accepts.
    /// </summary>
    public class NumericTextbox
    {
        public enum MaskType
        {
            Any,
            Integer,
            Decimal
        }
    }
}
