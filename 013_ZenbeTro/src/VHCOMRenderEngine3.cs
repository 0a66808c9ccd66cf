namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the render engine that IVHCOMRenderEngine.AddRenderContext hands out:
    /// its default interface under the coclass's name. No class of this name is declared here, so
    /// the object is only ever received from the engine, never created.
    /// </summary>
    [ComImport()]
    [Guid("2A6A1E16-2E87-464A-A1EF-ECFC9ACFEFFB")]
    public interface VHCOMRenderEngine3 : IVHCOMRenderEngine {
    }
}
