namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of MMRenderEndpoint2Class: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("DF9F9C2D-A7D4-466C-8D97-58A62542C889")]
    [CoClass(typeof(MMRenderEndpoint2Class))]
    public interface MMRenderEndpoint2 : IMMRenderEndpoint2 {
    }
}
