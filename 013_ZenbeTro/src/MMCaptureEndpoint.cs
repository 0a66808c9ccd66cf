namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of MMCaptureEndpointClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("A5B47032-EBF4-4E00-A7F5-92ADF6A27BC5")]
    [CoClass(typeof(MMCaptureEndpointClass))]
    public interface MMCaptureEndpoint : IMMCaptureEndpoint {
    }
}
