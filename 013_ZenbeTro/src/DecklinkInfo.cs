namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of DecklinkInfoClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("3E29CC92-4EDB-459E-AFD6-2CD6BF388738")]
    [CoClass(typeof(DecklinkInfoClass))]
    public interface DecklinkInfo : IDecklinkInfo {
    }
}
