namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of VHCOMSplitProcSourceClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("EBCFC426-1C97-4488-81E3-9FCC467D544D")]
    [CoClass(typeof(VHCOMSplitProcSourceClass))]
    public interface VHCOMSplitProcSource : IVHSplitProcSource {
    }
}
