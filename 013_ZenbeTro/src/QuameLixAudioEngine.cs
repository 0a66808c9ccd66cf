namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixAudioEngineClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("F5601BCB-D5D7-4922-ABB0-EBE9D823173E")]
    [CoClass(typeof(QuameLixAudioEngineClass))]
    public interface QuameLixAudioEngine : IXSplitAudioEngine {
    }
}
