// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): named values sent as a query string or
// as a form body (application/x-www-form-urlencoded).
using System;
using System.Collections.Generic;
using System.Linq;

namespace VimeoDotNet.Parameters
{
    public class ParameterDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// "name=value&amp;..." with both escaped; entries with a null value are left out.
        /// </summary>
        public string ToQueryString()
        {
            return string.Join("&", this.Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
