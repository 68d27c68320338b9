/*
 * Holds a field name and its string value, both set at construction and writable later.
 */
namespace WelvaTo.StateMachine
{
    public class EventField
    {
        public EventField(string name, string data)
        {
            FieldName = name;
            FieldValue = data;
        }

        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }
}
