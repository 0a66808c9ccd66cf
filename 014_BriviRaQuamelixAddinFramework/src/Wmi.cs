/*
 * Runs WQL queries against WMI through System.Management and turns the results into XML text,
 * JSON-style text, property dictionaries, a single property string or a device list. Each query
 * method builds a "select ... from wmiKey" query, optionally on a scope. It walks the returned
 * objects and joins string and unsigned-integer array values into space-separated text. Searcher
 * and collection are disposed in finally blocks. Methods implemented here catch query failures and
 * log them, write them into the output or drop them. InitWmiForMethod rethrows only when asked.
 * Some overloads forward to the WMI helper in CommonUtils, and two machine identifiers are cached
 * lazily in static fields.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Management;
using System.Xml;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.CommonUtils;
using System.Linq;
using System.Text.RegularExpressions;

namespace BriviRa.Quamelix.AddinFramework
{
    class Wmi
    {
        public Wmi()
        {

        }

        public static string GetInfo(string wmiKey, string prefix)
        {
            return GetInfo(wmiKey, prefix, null);
        }

        public static string GetInfo(string wmiKey, string prefix, string scope)
        {
            return WMI.GetInfo(wmiKey, prefix, scope, "*", false);
        }

        /// <summary>
        /// Builds a wmiInfo root with one child element per returned object, named by prefix and
        /// carrying a name attribute, with one child element per property that excludeProps does
        /// not remove. An empty or null prefix falls back to wmiKey with "Win32_" removed in any
        /// letter case: "Win32_BIOS" gives elements named "BIOS".
        /// </summary>
        public static string GetInfoXml(string wmiKey, string prefix, string scope, List<string> excludeProps)
        {
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml("<wmiInfo/>");
            try
            {
                searcher = new ManagementObjectSearcher(scope, "select * from " + wmiKey);
                    string prefix2 = string.IsNullOrEmpty(prefix) ? Regex.Replace(wmiKey, "Win32_", "", RegexOptions.IgnoreCase) : prefix;
                
                // Failures while running or enumerating the query are recorded inside the document
                // rather than thrown. The outer catch covers only setup failures, and those are
                // logged, with the bare root still returned.
                try
                {
                    collection = searcher.Get();
                    foreach (ManagementObject managementObj in collection)
                    {
                        string wmiObjName;
                        // A class without a Name property makes the indexer throw, and a null Name
                        // makes ToString throw. Either way the object's own string form is used as
                        // the name.
                        try
                        {
                            wmiObjName = managementObj["Name"].ToString();
                        }
                        catch
                        {
                            wmiObjName = managementObj.ToString();
                        }
                        XmlNode node = xDoc.CreateNode(XmlNodeType.Element, Xml.XmlEncode(prefix2), null);
                        Xml.SetAttribute(xDoc, node, "name", Xml.XmlEncode(wmiObjName));
                        if (managementObj.Properties.Count > 0)
                        {
                            foreach (PropertyData properties in managementObj.Properties)
                            {
                                // Property names are excluded case-insensitively. A null or empty
                                // list excludes nothing.
                                if (excludeProps != null && excludeProps.Count > 0 && excludeProps.Contains(properties.Name, StringComparer.OrdinalIgnoreCase))
                                    continue;
                                object oPropVal = properties.Value;
                                string propVal = oPropVal == null ? null : oPropVal.ToString();
                                XmlNode wciItem = xDoc.CreateNode(XmlNodeType.Element, Xml.XmlEncode(properties.Name), null);
                                // A property whose value is null or empty still gets an empty
                                // element, appended below.
                                if (!string.IsNullOrEmpty(propVal))
                                {
                                    // Array values would ToString to their type name, so they are
                                    // matched by that name and joined with a trailing space:
                                    // {"a","b"} becomes "a b ".
                                    switch (oPropVal.GetType().ToString())
                                    {
                                        case "System.String[]":
                                            string[] arrStr = (string[])properties.Value;
                                            StringBuilder sb = new StringBuilder();
                                            foreach (string v in arrStr) sb.Append(v + " ");
                                            propVal = sb.ToString();
                                            wciItem.InnerText = propVal;
                                            break;
                                        case "System.UInt16[]":
                                        case "System.UInt32[]":
                                        case "System.UInt64[]":
                                            Array arrUint = (Array)properties.Value;
                                            StringBuilder sbu = new StringBuilder();
                                            foreach (object v in arrUint) sbu.Append(v + " ");
                                            propVal = sbu.ToString();
                                            wciItem.InnerText = propVal;
                                            break;
                                        default:
                                            wciItem.InnerText = propVal;
                                            break;
                                    }
                                }
                                XmlNode appendNode = node.AppendChild(wciItem);
                            }
                        }
                        else
                        {
                            // An object with no properties gets placeholder text instead of child
                            // elements.
                            node.InnerText = "No information available";
                        }
                        managementObj.Dispose();
                        XmlNode appendNodeFinal = xDoc.DocumentElement.AppendChild(node);
                    }
                    collection.Dispose();
                }
                catch (Exception ex)
                {
                    // Any elements already appended stay, and a prefix element with a fixed
                    // message plus an Error element holding the exception message follow them.
                    XmlNode node = xDoc.CreateNode(XmlNodeType.Element, Xml.XmlEncode(prefix2), null);
                    node.InnerText = "Unable to get WMI info due to error";
                    xDoc.DocumentElement.AppendChild(node);
                    XmlNode xEx = xDoc.CreateNode(XmlNodeType.Element, "Error", null);
                    xEx.InnerText = ex.Message;
                    xDoc.DocumentElement.AppendChild(xEx);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                if (collection != null) collection.Dispose();
                if (searcher != null) searcher.Dispose();
            }
            // The serialized document is returned on every path, and is "<wmiInfo/>" when nothing
            // was added.
            return xDoc.OuterXml;
        }

        /// <summary>
        /// Selects only the named property and reads it from the first returned object alone. On a
        /// machine with two disks, asking Win32_DiskDrive for SerialNumber returns the first disk's
        /// serial. It returns null when there are no objects, the value is null, or an error
        /// occurs.
        /// </summary>
        public static string GetInfo(string wmiKey, string prefix, string scope, string property)
        {
            string retVal = null;
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            try
            {
                searcher = new ManagementObjectSearcher(scope, string.Format("select {0} from {1}", property, wmiKey));
                collection = searcher.Get();
                if (collection.Count > 0)
                {
                    ManagementObjectCollection.ManagementObjectEnumerator enumerator = collection.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        ManagementBaseObject item = enumerator.Current;
                        if (item.Properties.Count > 0)
                        {
                            // An unknown property name throws here, which the catch below turns
                            // into a null result.
                            PropertyData properties = item.Properties[property];
                            object oPropVal = properties.Value;
                            if (oPropVal != null)
                            {
                                // Scalars are trimmed. Arrays first ToString to a non-empty type
                                // name, which is why the switch still runs, and that text is then
                                // replaced by the joined elements.
                                retVal = oPropVal.ToString().Trim();
                                if (!string.IsNullOrEmpty(retVal))
                                {
                                    switch (oPropVal.GetType().ToString())
                                    {
                                        case "System.String[]":
                                            string[] str = (string[])oPropVal;
                                            StringBuilder sb = new StringBuilder();
                                            foreach (string st in str) sb.Append(st + " ");
                                            retVal = sb.ToString();
                                            break;
                                        case "System.UInt16[]":
                                            ushort[] arrUint = (ushort[])properties.Value;
                                            StringBuilder sbu = new StringBuilder();
                                            foreach (ushort v in arrUint) sbu.Append(v + " ");
                                            retVal = sbu.ToString();
                                            break;
                                    }
                                }
                            }
                        }
                        item.Dispose();
                    }
                }
                collection.Dispose();
            }
            catch (Exception ex)
            {
                // Errors only go to debug output, and the caller sees null.
                Utils.WriteToDebugView(wmiKey + ": Unable to get WMI info due to the following error:\r\n" + ex.Message);
            }
            finally
            {
                if (collection != null) collection.Dispose();
                if (searcher != null) searcher.Dispose();
            }
            return retVal;
        }

        public static string GetInfoJson(string wmiKey, string prefix)
        {
            return GetInfoJson(wmiKey, prefix, null);
        }

        /// <summary>
        /// Hand-builds a JSON-style array with one brace-wrapped entry per object. Each entry
        /// begins with prefix mapped to the object's name, then one key per property whose value is
        /// non-empty. Empty values are left out entirely, unlike in the XML form. Every fragment is
        /// written with a leading comma, and the first character is cut off later: ",{ a },{ b }"
        /// becomes "[{ a },{ b }]".
        /// </summary>
        public static string GetInfoJson(string wmiKey, string prefix, string scope)
        {
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            var sb = new StringBuilder();
            try
            {
                searcher = new ManagementObjectSearcher(scope, "select * from " + wmiKey);
                var prefix2 = !string.IsNullOrEmpty(prefix) ? prefix
                    : Regex.Replace(wmiKey, "Win32_", "", RegexOptions.IgnoreCase);
                
                try
                {
                    collection = searcher.Get();
                    foreach (ManagementObject managementObj in collection)
                    {
                        string wmiObjName;
                        try
                        {
                            wmiObjName = managementObj["Name"].ToString();
                        }
                        catch
                        {
                            wmiObjName = managementObj.ToString();
                        }
                        var sbo = new StringBuilder();
                        sbo.AppendFormat(",{0}:{1}", Json.EncodeJsString(prefix2), Json.EncodeJsString(wmiObjName));
                        if (managementObj.Properties.Count > 0)
                        {
                            foreach (PropertyData properties in managementObj.Properties)
                            {
                                object oPropVal = properties.Value;
                                string propVal = oPropVal == null ? null : oPropVal.ToString();
                                if (!string.IsNullOrEmpty(propVal))
                                {
                                    switch (oPropVal.GetType().ToString())
                                    {
                                        case "System.String[]":
                                            string[] arrStr = (string[])properties.Value;
                                            StringBuilder sbStr = new StringBuilder();
                                            foreach (string v in arrStr) sbStr.Append(v + " ");
                                            propVal = sbStr.ToString();
                                            sbo.AppendFormat(",{0}:{1}", Json.EncodeJsString(properties.Name), Json.EncodeJsString(propVal));
                                            break;
                                        case "System.UInt16[]":
                                        case "System.UInt32[]":
                                        case "System.UInt64[]":
                                            Array arrUint = (Array)properties.Value;
                                            StringBuilder sbUint = new StringBuilder();
                                            foreach (object v in arrUint) sbUint.Append(v + " ");
                                            propVal = sbUint.ToString();
                                            sbo.AppendFormat(",{0}:{1}", Json.EncodeJsString(properties.Name), propVal);
                                            break;
                                        default:
                                            double g;
                                            // Scalar text that parses as a double under the
                                            // current culture is written without quoting, so "42"
                                            // stays 42. Any other text goes through
                                            // Json.EncodeJsString.
                                            sbo.AppendFormat(",{0}:{1}", Json.EncodeJsString(properties.Name), double.TryParse(propVal, out g) ? propVal : Json.EncodeJsString(propVal));
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            sbo.AppendFormat(",{0}:{1}", "NoInfo", "No information available");
                        }
                        // The doubled braces in the format string produce literal braces. The
                        // first comma of the object's fields is dropped before wrapping.
                        sb.AppendFormat(",{{ {0} }}", sbo.Length > 0 ? sbo.ToString(1, sbo.Length - 1) : "");
                        managementObj.Dispose();
                    }
                    collection.Dispose();
                }
                catch (Exception ex)
                {
                    // On a query or enumeration failure, an error entry with the prefix key, a
                    // fixed message and the exception message is appended after any entries
                    // already written.
                    sb.Append(",{{");
                    var jsprops = sb.AppendFormat("{0}:{1}", 
                        Json.EncodeJsString(prefix2), 
                        "Unable to get WMI info due to error");
                    sb.AppendFormat(",{0}:{1}", "Error", ex.Message);
                    sb.Append("}}");
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally 
            { 
                if (collection != null) collection.Dispose();
                if (searcher != null) searcher.Dispose();
            }
            var sbml = new StringBuilder();
            // With no entries the result is "[]".
            sbml.AppendFormat("[{0}]", sb.Length > 0 ? sb.ToString(1, sb.Length - 1) : ""); 
            return sbml.ToString();
        }

        /// <summary>
        /// Asks for at most one object and returns it, or null when nothing matches or the query
        /// fails.
        /// </summary>
        public static Dictionary<string, object> GetInfoObject(string wmiKey, string prefix, string scope, string filter)
        {
            Dictionary<string, object>[] retVal = GetInfoObjects(wmiKey, prefix, scope, filter, 1);
            return retVal.Length > 0 ? retVal[0] : null;
        }

        public static Dictionary<string, object>[] GetInfoObjects(string wmiKey, string prefix, string scope, string filter)
        {
            return GetInfoObjects(wmiKey, prefix, scope, filter, 0);
        }

        /// <summary>
        /// The filter text is appended verbatim as the where clause. Each object becomes a
        /// dictionary of property name to raw value, so arrays stay arrays. A limit of 0 or less
        /// means no limit. Errors are logged, and whatever was gathered is returned.
        /// </summary>
        public static Dictionary<string, object>[] GetInfoObjects(string wmiKey, string prefix, string scope, string filter, int limit)
        {
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            HashSet<Dictionary<string, object>> retVal = new HashSet<Dictionary<string, object>>();

            try
            {
                StringBuilder cond = new StringBuilder();
                cond.AppendFormat("select * from {0}", wmiKey);
                if (!string.IsNullOrEmpty(filter))
                    cond.AppendFormat(" where {0}", filter);

                searcher = new ManagementObjectSearcher(scope, cond.ToString());

                collection = searcher.Get();

                foreach (ManagementObject managementObj in collection)
                {
                    var temp = new Dictionary<string, object>();
                    foreach (PropertyData properties in managementObj.Properties)
                    {
                        temp.Add(properties.Name, properties.Value);
                    }
                    managementObj.Dispose();
                    // The dictionaries compare by reference, so each Add succeeds and Count grows
                    // by one per object. With a limit of 3, the loop stops right after the third
                    // object.
                    bool val = retVal.Add(temp);
                    if (limit > 0 && limit == retVal.Count)
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                if (collection != null) collection.Dispose();
                if (searcher != null) searcher.Dispose();
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Reads Name, PNPDeviceID and Status for every Win32_PnPEntity in the default scope,
        /// mapping null values to "". Any exception is swallowed, and the devices gathered up to
        /// that point are returned, possibly none.
        /// </summary>
        public static List<BCPnPDevice> GetPNPDeviceList()
        {
            List<BCPnPDevice> BCPnPDevicesList2 = new List<BCPnPDevice>();
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            try
            {
                searcher = new ManagementObjectSearcher(string.Format("SELECT Name, PNPDeviceID, Status FROM Win32_PnPEntity"));
                collection = searcher.Get();
                foreach (ManagementObject managementObj in collection)
                {
                    BCPnPDevicesList2.Add(new BCPnPDevice()
                    {
                        Name = managementObj["Name"] != null ? managementObj["Name"].ToString() : "",
                        PNPDeviceID = managementObj["PNPDeviceID"] != null ? managementObj["PNPDeviceID"].ToString() : "",
                        Status = managementObj["Status"] != null ? managementObj["Status"].ToString() : ""
                    });
                }
            }
            catch (Exception) { }
            finally
            {
                if (searcher != null) searcher.Dispose();
                if (collection != null) collection.Dispose();
            }
            return BCPnPDevicesList2;
        }

        public class BCPnPDevice
        {
            public string Name;
            public string PNPDeviceID;
            public string Status;
        }

        public static string GetInfoJson(string wmiKey, string prefix, string scope,
            List<string> excludeProps, List<string> includeProps,
            string condition, bool addHeader, bool formatAsJsonArray, bool valueOnly, out bool hasException)
        {
            return WMI.GetWmiInfoJson(wmiKey, prefix, scope, excludeProps, includeProps, condition, addHeader, formatAsJsonArray, valueOnly, out hasException);
        }

        static string _hardDiskSerialNumber;
        /// <summary>
        /// The WMI lookup runs on first read and its result is cached. A null or empty result is
        /// not cached, so the lookup repeats on every read until it returns text.
        /// </summary>
        internal static string HardDiskSerialNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_hardDiskSerialNumber))
                {
                    _hardDiskSerialNumber = WMI.GetInfo("Win32_DiskDrive", null, null, "SerialNumber", false);
                }
                return _hardDiskSerialNumber;
            }
        }

        static string _processorId;
        internal static string ProcessorId
        {
            get
            {
                if (string.IsNullOrEmpty(_processorId))
                {
                    _processorId = WMI.GetInfo("Win32_Processor", null, null, "ProcessorId", false);
                }
                return _processorId;
            }
        }

        /// <summary>
        /// writeEx chooses whether a failure is logged, and throwEx whether it is rethrown with its
        /// stack intact. With both false, the failure is silently dropped.
        /// </summary>
        internal static void InitWmiForMethod(string query, bool writeEx, bool throwEx, string scope, Action<ManagementObjectCollection> method)
        {
            try
            {
                WMI.InitWmiForMethod(query, true, scope, method);
            }
            catch (Exception ex)
            {
                if (writeEx) Utils.LogException(ex);
                if (throwEx) throw;
            }
        }
    }
}
