namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed event interface for the _IXSplitGameSourceBufferEvents source of
    /// QuameLixGameSourceBufferClass. It declares no events:
    /// _IXSplitGameSourceBufferEvents_EventProvider adds and removes handlers by method.
    /// </summary>
    [ComEventInterface(typeof(_IXSplitGameSourceBufferEvents), typeof(_IXSplitGameSourceBufferEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IXSplitGameSourceBufferEvents_Event {
    }
}
