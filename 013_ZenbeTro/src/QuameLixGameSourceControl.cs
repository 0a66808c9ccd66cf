namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixGameSourceControlClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("25C45E65-23F5-484F-8599-D9B8DB6ADE89")]
    [CoClass(typeof(QuameLixGameSourceControlClass))]
    public interface QuameLixGameSourceControl : IXSplitGameSourceControl {
    }
}
