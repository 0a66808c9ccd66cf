namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixBackgroundRemovalFilterInPlaceClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("58AE2524-E49E-4E26-B7E5-CDC3031CEEB4")]
    [CoClass(typeof(QuameLixBackgroundRemovalFilterInPlaceClass))]
    public interface QuameLixBackgroundRemovalFilterInPlace : IXSplitBackgroundRemovalFilter {
    }
}
