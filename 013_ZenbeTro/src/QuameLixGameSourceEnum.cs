namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixGameSourceEnumClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("616D78EC-6DC5-4014-B756-5E256A0C741A")]
    [CoClass(typeof(QuameLixGameSourceEnumClass))]
    public interface QuameLixGameSourceEnum : IXSplitGameSourceEnum {
    }
}
