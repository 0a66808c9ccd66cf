/*
 * Serializable request body in which a client describes itself when asking for configuration. It
 * covers machine capabilities (CPU, GPUs, memory, OS, gaming features), client name, version and
 * codecs, and output preferences. The top-level body holds these nested objects. It uses
 * properties only for authentication, schema_version and service; the latter two are properties
 * because IConfigurationMetadata requires them.
 */
using System.Collections.Generic;

namespace JalroFen
{
    public class GetClientConfigurationRequestBody : IConfigurationMetadata
    {
        public string authentication { get; set; }
        public CapabilitiesDescription capabilities;
        public ClientDescription client;
        public PreferencesDescription preferences;
        public string schema_version { get; set; }
        public string service { get; set; }
        /// <summary>
        /// Kept as a string, so whoever fills the body chooses the time format.
        /// </summary>
        public string stream_attempt_start_time;
    }

    public class CapabilitiesDescription
    {
        public CpuDescription cpu;
        public GamingFeaturesDescription gaming_features;
        /// <summary>
        /// Any sequence is accepted here and is written out as a JSON array.
        /// </summary>
        public IEnumerable<GpuDescription> gpu;
        public MemoryDescription memory;
        public SystemDescription system;
    }

    public class CpuDescription
    {
        public string name;
        /// <summary>
        /// Nullable members like this let a value stay absent (null) instead of reading as zero or
        /// false.
        /// </summary>
        public int? logical_cores;
        public int? physical_cores;
        public int? speed;
    }

    public class GpuDescription
    {
        public ulong? dedicated_video_memory;
        public ushort device_id;
        public string driver_version;
        public string luid;
        public string model;
        public ulong? shared_system_memory;
        public ushort vendor_id;
    }

    public class MemoryDescription
    {
        public ulong free;
        public ulong total;
    }

    public class PreferencesDescription
    {
        public int canvas_height;
        public int canvas_width;
        public int? composition_gpu_index;
        public Framerate framerate;
        public int height;
        public int? maximum_streaming_bandwidth;
        public string maximum_resolution;
        public int? maximum_video_tracks;
        public bool? vod_track_audio;
        public int width;
    }

    public class Framerate
    {
        /// <summary>
        /// Starts at 1, so setting only the numerator gives a whole rate: numerator 60 reads as
        /// 60/1.
        /// </summary>
        public int denominator = 1;
        public int numerator;
    }

    public class NetworkDescription
    {
        public int speed_limit;
        public string type;
    }

    public class ClientDescription
    {
        public string name;
        public string version;
        /// <summary>
        /// Each new instance starts with the single entry h264 unless the caller replaces the
        /// array.
        /// </summary>
        public string[] supported_codecs = new [] { "h264" };
    }

    public class SystemDescription
    {
        public bool? arm;
        public bool? arm_emulation;
        public byte? bits;
        public int build;
        public string name;
        public string release;
        public int revision;
        public string version;
    }

    public class GamingFeaturesDescription
    {
        public bool? game_dvr_allowed;
        public bool? hags_enabled;
    }
}
