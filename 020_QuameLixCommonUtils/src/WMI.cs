using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// WMI queries (select … from wmiKey) turned into text, XML or JSON. A failing query (or a
    /// platform without WMI) gives null, or an empty result with hasException set.
    /// </summary>
    public static class WMI
    {
        /// <summary>
        /// properties is "*" or a comma-separated list. One named property gives that property of the
        /// first object, trimmed. Otherwise every object is listed: as plain text ("prefix: name" then
        /// "  property: value" lines), or with asXml as &lt;wmiInfo&gt;&lt;prefix name=".."&gt;&lt;property&gt;value…
        /// prefix defaults to wmiKey without "Win32_".
        /// </summary>
        public static string GetInfo(string wmiKey, string prefix, string scope, string properties, bool asXml)
        {
            // Empty or null properties mean all properties.
            if (string.IsNullOrEmpty(properties)) properties = "*";
            // "Win32_" is removed anywhere, ignoring case: "win32_DiskDrive" gives "DiskDrive". A
            // null wmiKey gives an empty prefix.
            var prefix2 = string.IsNullOrEmpty(prefix) ? Regex.Replace(wmiKey ?? "", "Win32_", "", RegexOptions.IgnoreCase) : prefix;
            // "Name " with spaces still counts as single; it is trimmed at lookup. asXml lists
            // everything even for one property.
            bool single = properties != "*" && properties.IndexOf(',') < 0;
            try
            {
                // properties and wmiKey go into the WQL text as given.
                var objects = Query(string.Format("select {0} from {1}", properties, wmiKey), scope);
                if (single && !asXml)
                {
                    // No objects gives null here, while the list forms give an empty string or an
                    // empty <wmiInfo/>.
                    if (objects.Count == 0) return null;
                    object value;
                    return objects[0].TryGetValue(properties.Trim(), out value) && value != null ? ValueToText(value).Trim() : null;
                }
                if (asXml)
                {
                    var doc = new XmlDocument();
                    doc.LoadXml("<wmiInfo/>");
                    foreach (var obj in objects)
                    {
                        // Encoding keeps the element name valid XML when the prefix or a property
                        // name holds characters XML forbids, such as a space.
                        var node = doc.CreateElement(XmlConvert.EncodeLocalName(prefix2));
                        node.SetAttribute("name", NameOf(obj));
                        foreach (var kvp in obj)
                        {
                            var item = doc.CreateElement(XmlConvert.EncodeLocalName(kvp.Key));
                            item.InnerText = ValueToText(kvp.Value);
                            node.AppendChild(item);
                        }
                        doc.DocumentElement.AppendChild(node);
                    }
                    return doc.OuterXml;
                }
                var sb = new StringBuilder();
                foreach (var obj in objects)
                {
                    // Objects without a Name property are listed with an empty name.
                    sb.AppendFormat("{0}: {1}", prefix2, NameOf(obj)).AppendLine();
                    foreach (var kvp in obj)
                        sb.AppendFormat("  {0}: {1}", kvp.Key, ValueToText(kvp.Value)).AppendLine();
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(wmiKey + ": Unable to get WMI info: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The objects as JSON: each an object of its properties (only includeProps when given, never
        /// excludeProps, names ignoring case), or with valueOnly the value of its first such property.
        /// formatAsJsonArray gives an array; otherwise one object gives that object and several an
        /// object keyed by their names. addHeader wraps the result as {"prefix": …}. condition is a WQL
        /// where clause.
        /// </summary>
        public static string GetWmiInfoJson(string wmiKey, string prefix, string scope,
            List<string> excludeProps, List<string> includeProps,
            string condition, bool addHeader, bool formatAsJsonArray, bool valueOnly, out bool hasException)
        {
            hasException = false;
            var prefix2 = string.IsNullOrEmpty(prefix) ? Regex.Replace(wmiKey ?? "", "Win32_", "", RegexOptions.IgnoreCase) : prefix;
            var items = new List<KeyValuePair<string, JToken>>();
            try
            {
                var query = "select * from " + wmiKey + (string.IsNullOrEmpty(condition) ? "" : " where " + condition);
                foreach (var obj in Query(query, scope))
                {
                    var jo = new JObject();
                    foreach (var kvp in obj)
                    {
                        // Exclusion is checked first, so a name in both lists is left out. A null
                        // or empty includeProps keeps everything.
                        if (excludeProps != null && excludeProps.Contains(kvp.Key, StringComparer.OrdinalIgnoreCase)) continue;
                        if (includeProps != null && includeProps.Count > 0 && !includeProps.Contains(kvp.Key, StringComparer.OrdinalIgnoreCase)) continue;
                        jo[kvp.Key] = ValueToToken(kvp.Value);
                    }
                    JToken item = jo;
                    if (valueOnly)
                    {
                        // This is the first property to survive the filters, in WMI's order. An
                        // object with none left gives JSON null.
                        var first = jo.Properties().FirstOrDefault();
                        item = first == null ? JValue.CreateNull() : first.Value;
                    }
                    items.Add(new KeyValuePair<string, JToken>(NameOf(obj), item));
                }
            }
            catch (Exception ex)
            {
                // Items gathered before the failure are still formatted below. A failure inside
                // Query leaves none, giving "[]" or "{}".
                hasException = true;
                System.Diagnostics.Trace.WriteLine(wmiKey + ": Unable to get WMI info: " + ex.Message);
            }

            JToken result;
            // Without an array, the shape depends on the count. One object is returned bare, while
            // two or more are keyed by Name. Equal or missing names overwrite each other, so later
            // objects win.
            if (formatAsJsonArray)
            {
                result = new JArray(items.Select(i => i.Value));
            }
            else if (items.Count == 1)
            {
                result = items[0].Value;
            }
            else
            {
                var keyed = new JObject();
                foreach (var item in items)
                    keyed[item.Key] = item.Value;
                result = keyed;
            }
            if (addHeader)
                result = new JObject { { prefix2, result } };
            return result.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Runs the query and hands the result to method; failures are thrown when throwEx is set,
        /// else dropped.
        /// </summary>
        public static void InitWmiForMethod(string query, bool throwEx, string scope, Action<ManagementObjectCollection> method)
        {
            // The collection is disposed as soon as method returns, so method must not keep it.
            // Exceptions thrown by method are also swallowed unless throwEx is set.
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            try
            {
                searcher = new ManagementObjectSearcher(scope, query);
                collection = searcher.Get();
                if (method != null) method(collection);
            }
            catch (Exception)
            {
                if (throwEx) throw;
            }
            finally
            {
                if (collection != null) collection.Dispose();
                if (searcher != null) searcher.Dispose();
            }
        }

        private static List<Dictionary<string, object>> Query(string query, string scope)
        {
            var result = new List<Dictionary<string, object>>();
            using (var searcher = new ManagementObjectSearcher(scope, query))
            using (var collection = searcher.Get())
            {
                foreach (ManagementBaseObject obj in collection)
                {
                    // Case-insensitive keys let "Name" and the include/exclude lists match
                    // whatever casing WMI reports.
                    var props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (PropertyData pd in obj.Properties)
                        props[pd.Name] = pd.Value;
                    result.Add(props);
                    // Values are copied out first, so the dictionaries stay usable after each
                    // object is disposed.
                    obj.Dispose();
                }
            }
            return result;
        }

        private static string NameOf(Dictionary<string, object> obj)
        {
            object name;
            return obj.TryGetValue("Name", out name) && name != null ? name.ToString() : "";
        }

        private static string ValueToText(object value)
        {
            if (value == null) return "";
            var array = value as Array;
            if (array != null && !(value is string))
            {
                var parts = new List<string>();
                foreach (var v in array) parts.Add(Convert.ToString(v));
                // Array values are joined with spaces: {1, 2, 3} gives "1 2 3". Null elements
                // become empty strings.
                return string.Join(" ", parts);
            }
            return value.ToString();
        }

        private static JToken ValueToToken(object value)
        {
            if (value == null) return JValue.CreateNull();
            var array = value as Array;
            if (array != null && !(value is string))
            {
                var ja = new JArray();
                foreach (var v in array) ja.Add(v == null ? JValue.CreateNull() : JToken.FromObject(v));
                return ja;
            }
            return JToken.FromObject(value);
        }
    }
}
