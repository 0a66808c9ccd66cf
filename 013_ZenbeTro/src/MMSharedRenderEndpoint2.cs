namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of MMSharedRenderEndpoint2Class: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("A32B0DB6-06BD-4A10-A56A-C7E4A66CEF69")]
    [CoClass(typeof(MMSharedRenderEndpoint2Class))]
    public interface MMSharedRenderEndpoint2 : ISharedAudio {
    }
}
