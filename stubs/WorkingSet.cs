// Stand-in for the host framework's Sage.AOF namespace: the application-wide working set.
using System.Collections.Generic;

namespace Sage.AOF
{
    public static class Constants
    {
        public const string Session = "Session";
    }

    public enum WorkingSetScope
    {
        Application
    }

    /// <summary>
    /// The host's application-wide store of named values, shared by every instance.
    /// </summary>
    public class WorkingSet
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public object GetValue(string key, WorkingSetScope scope)
        {
            lock (_values)
            {
                object value = null;
                _values.TryGetValue(key, out value);
                return value;
            }
        }

        /// <summary>
        /// Stores a value under its key; a null value removes the key.
        /// </summary>
        public void SetValue(string key, object value, WorkingSetScope scope)
        {
            lock (_values)
            {
                if (value == null)
                {
                    _values.Remove(key);
                }
                else
                {
                    _values[key] = value;
                }
            }
        }
    }
}
