namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of DecklinkSinkFilterClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("C277BBC3-2F1F-4BB2-9D70-05C605700897")]
    [CoClass(typeof(DecklinkSinkFilterClass))]
    public interface DecklinkSinkFilter : IDecklinkSinkConfig {
    }
}
