namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of AudioProxyMixerClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("D53B5858-D23F-4A68-8C4F-A76C94EF68A9")]
    [CoClass(typeof(AudioProxyMixerClass))]
    public interface AudioProxyMixer : IWASAPIAudioProxyMixer, IMixerStateNotify_Event {
    }
}
