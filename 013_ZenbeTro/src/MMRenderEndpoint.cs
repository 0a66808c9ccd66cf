namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of MMRenderEndpointClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("38501CA4-AC56-47F9-8A25-D8645461B017")]
    [CoClass(typeof(MMRenderEndpointClass))]
    public interface MMRenderEndpoint : IMMRenderEndpoint {
    }
}
