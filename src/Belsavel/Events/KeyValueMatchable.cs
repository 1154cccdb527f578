/*
 * Immutable key and value pair that is tested against a candidate pair.
 */
namespace Belsavel.Events
{
    public class KeyValueMatchable
    {
        public string Key { get; private set; }
        public object Value { get; private set; }

        public KeyValueMatchable(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public bool Matches(string key, object value)
        {
            // object.Equals compares boxed values, so int 5 matches int 5 but not long 5.
            return Key == key && object.Equals(Value, value);
        }
    }
}
