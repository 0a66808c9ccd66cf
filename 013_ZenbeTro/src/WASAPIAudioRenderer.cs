namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of WASAPIAudioRendererClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("73E93D2D-B9E9-410E-A1A5-E132F241012A")]
    [CoClass(typeof(WASAPIAudioRendererClass))]
    public interface WASAPIAudioRenderer : IWASAPIAudioRenderer {
    }
}
