namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixGameSourceWebOverlayClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("5CCC509E-522E-4603-9A26-A11476D2EC3B")]
    [CoClass(typeof(QuameLixGameSourceWebOverlayClass))]
    public interface QuameLixGameSourceWebOverlay : IXSplitGameSourceWebOverlay {
    }
}
