// Stands in for the BelveNex host: the parameters of one step, as the host stores them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelveNex.Utilities.UI.Attributes;

namespace BelveNex.Plugins
{
    /// <summary>
    /// A step's named values (keys case-insensitive) and its objects. Enums are stored as the
    /// Parameter text of their EnumMarkup, booleans as YES or NO.
    /// </summary>
    public class AmlParam
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<object> objects = new List<object>();

        public bool Has(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// A missing key reads as an empty string.
        /// </summary>
        public string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public bool GetBoolean(string key, bool defaultValue = false)
        {
            string value = GetString(key).Trim();
            if (value.Length == 0)
                return defaultValue;
            return value.Equals("yes", StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1";
        }

        /// <summary>
        /// Reads the Parameter text, the member name or the number. A missing or unreadable value
        /// gives the default, or throws when throwOnError is set.
        /// </summary>
        public T GetEnum<T>(string key, T defaultValue, bool throwOnError = false) where T : struct
        {
            string value = GetString(key).Trim();
            if (value.Length == 0)
                return defaultValue;
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (value.Equals(ParameterText(field), StringComparison.OrdinalIgnoreCase))
                    return (T)field.GetValue(null);
            }
            T result;
            if (Enum.TryParse(value, true, out result))
                return result;
            if (throwOnError)
                throw new ArgumentException(string.Format("'{0}' is not a valid value for {1}.", value, key));
            return defaultValue;
        }

        public void Set(string key, string value, bool omitIfEmpty = false)
        {
            if (omitIfEmpty && string.IsNullOrEmpty(value))
                values.Remove(key);
            else
                values[key] = value ?? string.Empty;
        }

        /// <summary>
        /// A value equal to the default is not stored, and reads back as the default.
        /// </summary>
        public void Set(string key, bool value, bool defaultValue = false)
        {
            if (value == defaultValue)
                values.Remove(key);
            else
                Set(key, value ? "YES" : "NO");
        }

        public void Set(string key, Enum value, bool asNumber = false)
        {
            Set(key, asNumber ? Convert.ToInt32(value).ToString() : ParameterText(value.GetType().GetField(value.ToString())));
        }

        public IEnumerable<T> GetObjects<T>()
        {
            return objects.OfType<T>().ToList();
        }

        public void AddObject(object item)
        {
            objects.Add(item);
        }

        public void AddObjects<T>(IEnumerable<T> items)
        {
            foreach (T item in items)
                objects.Add(item);
        }

        public void RemoveObjects()
        {
            objects.Clear();
        }

        public void RemoveObjects(Type type)
        {
            objects.RemoveAll(type.IsInstanceOfType);
        }

        private static string ParameterText(FieldInfo field)
        {
            EnumMarkup markup = field.GetCustomAttribute<EnumMarkup>();
            return markup != null && markup.Parameter != null ? markup.Parameter : field.Name;
        }
    }
}
