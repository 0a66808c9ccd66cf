namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixBandwidthTesterSrtClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("DE82C24A-7B62-4781-89F6-5CC931570C7A")]
    [CoClass(typeof(QuameLixBandwidthTesterSrtClass))]
    public interface QuameLixBandwidthTesterSrt : IXSplitBandwidthTester {
    }
}
