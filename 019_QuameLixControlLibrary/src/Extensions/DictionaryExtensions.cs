using System.Collections.Generic;
using System.Text;

namespace QuameLix.ControlLibrary.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The entries as text, each "key" + keyValueSeparator + "value", joined by itemSeparator in
        /// the dictionary's order: { ex:a → 1, ex:b → 2 }.ToString("&amp;", ":") is "ex:a:1&amp;ex:b:2".
        /// </summary>
        public static string ToString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, string itemSeparator, string keyValueSeparator)
        {
            if (dictionary == null)
                return string.Empty;
            var sb = new StringBuilder();
            var first = true;
            foreach (var kvp in dictionary)
            {
                if (!first)
                    sb.Append(itemSeparator);
                first = false;
                sb.Append(kvp.Key).Append(keyValueSeparator).Append(kvp.Value);
            }
            return sb.ToString();
        }
    }
}
