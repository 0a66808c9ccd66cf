namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of VHCOMRenderEngineExtSrc2Class: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("F5DB27CF-EF1A-4E2E-8C26-B477AB4C2F11")]
    [CoClass(typeof(VHCOMRenderEngineExtSrc2Class))]
    public interface VHCOMRenderEngineExtSrc2 : IVHCOMRenderEngineExtSrc2 {
    }
}
