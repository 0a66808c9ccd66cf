namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of AudioProxyClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("0A05F13C-2D0C-479E-B0C5-A49CEA5E847C")]
    [CoClass(typeof(AudioProxyClass))]
    public interface AudioProxy : IWASAPIAudioProxy {
    }
}
