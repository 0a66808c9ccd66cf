namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of DecklinkSourceFilterClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("C620A4A6-E074-4E09-B938-A7BF14442C5B")]
    [CoClass(typeof(DecklinkSourceFilterClass))]
    public interface DecklinkSourceFilter : IDecklinkFilterConfig {
    }
}
