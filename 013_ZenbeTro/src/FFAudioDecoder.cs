namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of FFAudioDecoderClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("0904BE23-6043-4260-AD82-942210ADAA11")]
    [CoClass(typeof(FFAudioDecoderClass))]
    public interface FFAudioDecoder : IFFAudioDecoder {
    }
}
