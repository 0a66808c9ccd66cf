namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of NdiSourceClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("C6B0E939-487D-4A1E-8BD2-A7BBFF1E9FD9")]
    [CoClass(typeof(NdiSourceClass))]
    public interface NdiSource : INdiEnum {
    }
}
