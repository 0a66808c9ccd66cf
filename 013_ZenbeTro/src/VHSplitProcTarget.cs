namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of VHSplitProcTargetClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("03BF8FA5-2594-44BF-A35F-EB66DD423403")]
    [CoClass(typeof(VHSplitProcTargetClass))]
    public interface VHSplitProcTarget : IVHSplitProcTarget {
    }
}
