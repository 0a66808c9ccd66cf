namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixVideoEncoderDSClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("60BA223B-8780-4011-93F5-7926D88CF0E1")]
    [CoClass(typeof(QuameLixVideoEncoderDSClass))]
    public interface QuameLixVideoEncoderDS : IVideoEncoderConfig {
    }
}
