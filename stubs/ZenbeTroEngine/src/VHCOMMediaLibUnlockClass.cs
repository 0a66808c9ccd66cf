// Stand-in for the media engine's library-unlock coclass. The unlock is the engine's licence
// check, so this stand-in always refuses it, whatever key and licensee it is given, failing the
// call the way a COM method reports a refusal (a COMException carrying E_ACCESSDENIED).
namespace ZenbeTro {
    using System.Runtime.InteropServices;

    public class VHCOMMediaLibUnlockClass {
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);

        public void special_unlock(string bstrKey, string bstrLicensee) {
            throw new COMException("The media library unlock is refused.", E_ACCESSDENIED);
        }
    }
}
