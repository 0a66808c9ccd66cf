namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixGameSourceBufferClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("106CA39E-AE45-4327-97F6-00CC99BB74C6")]
    [CoClass(typeof(QuameLixGameSourceBufferClass))]
    public interface QuameLixGameSourceBuffer : IXSplitGameSourceBuffer, _IXSplitGameSourceBufferEvents_Event {
    }
}
