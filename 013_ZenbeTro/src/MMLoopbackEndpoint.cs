namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of MMLoopbackEndpointClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("91D5D986-C733-4F57-AEFF-41258119C448")]
    [CoClass(typeof(MMLoopbackEndpointClass))]
    public interface MMLoopbackEndpoint : IMMAudioEndpoint {
    }
}
