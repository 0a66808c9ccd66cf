namespace QuameLix.CommonUtils.GPU
{
    /// <summary>
    /// One graphics adapter as the host enumerates it ("getgpulist"): its description, driver,
    /// memory sizes, PCI ids, LUID, device path (empty for the basic render driver) and whether
    /// hardware-accelerated GPU scheduling is on.
    /// </summary>
    public class GraphicsAdapterEnumItem
    {
        public string Description { get; set; }
        public string DriverVersion { get; set; }
        public ulong DedicatedVideoMemory { get; set; }
        public ulong SharedSystemMemory { get; set; }
        public ushort DeviceId { get; set; }
        public ushort VendorId { get; set; }
        public ulong AdapterLuid { get; set; }
        public string DevicePath { get; set; }
        public int HwSchEnabled { get; set; }
    }
}
