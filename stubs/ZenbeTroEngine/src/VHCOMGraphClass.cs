// Stand-in for the media engine's graph coclass. The engine is a native Windows program that
// can't be had here, so this plain managed object only keeps what it is given: the pipe name that
// Init receives and the string properties that are set on it. It builds no graph and opens no pipe.
namespace ZenbeTro {
    using System.Collections.Generic;

    public class VHCOMGraphClass {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// The value Init was given (the pipe name the graph captures through); null before Init.
        /// </summary>
        public string PipeName { get; private set; }

        public void Init(string bstrXML) {
            this.PipeName = bstrXML;
        }

        public void set_PropertyStr(string Prop, string pVal) {
            this.properties[Prop] = pVal;
        }

        /// <summary>
        /// The last value set for Prop, or null when none was set.
        /// </summary>
        public string get_PropertyStr(string Prop) {
            string value;
            return this.properties.TryGetValue(Prop, out value) ? value : null;
        }
    }
}
