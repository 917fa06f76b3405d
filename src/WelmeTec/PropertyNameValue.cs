/*
 * Immutable id, name and value for one property, set once in the constructor.
 */
namespace WelmeTec
{
    public class PropertyNameValue
    {
        public string PropertyId { get; }
        public string PropertyName { get; }
        public string PropertyValue { get; }

        public PropertyNameValue(string id, string name, string value)
        {
            PropertyId = id;
            PropertyName = name;
            PropertyValue = value;
        }

    }
}
