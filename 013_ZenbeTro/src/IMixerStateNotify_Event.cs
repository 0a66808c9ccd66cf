namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed event interface for the IMixerStateNotify source of AudioProxyMixerClass. It
    /// declares no events: IMixerStateNotify_EventProvider adds and removes handlers by method.
    /// </summary>
    [ComEventInterface(typeof(IMixerStateNotify), typeof(IMixerStateNotify_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface IMixerStateNotify_Event {
    }
}
