/*
 * Gives object-keyed dictionaries a lookup that returns default(T) for a missing key instead of
 * throwing.
 */
using System.Collections.Generic;

namespace DorvaLix.Core
{
    /// <summary>
    /// Helper methods for dictionary
    /// </summary>
    public static class DictionaryExtensions
    {
        public static T GetValue<T>(this Dictionary<object, T> dict, object key)
        {
            // A missing key and a stored default value look the same to the caller.
            if (!dict.ContainsKey(key))
                return default(T);

            return dict[key];
        } 
    }
}
