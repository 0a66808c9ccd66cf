namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of QuameLixStreamScheduleClass: its default interface under the coclass's name, so
    /// callers can hold the object without naming the class.
    /// </summary>
    [ComImport()]
    [Guid("1772CE4B-3075-42E3-9582-B5CA4339B127")]
    [CoClass(typeof(QuameLixStreamScheduleClass))]
    public interface QuameLixStreamSchedule : IVHCOMConfigMap {
    }
}
