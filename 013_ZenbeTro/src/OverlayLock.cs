namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of OverlayLockClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("6210F9A4-57F8-4291-890B-27E0D74E8FCB")]
    [CoClass(typeof(OverlayLockClass))]
    public interface OverlayLock : IOverlayLock {
    }
}
