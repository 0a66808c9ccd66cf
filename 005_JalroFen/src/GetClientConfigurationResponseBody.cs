/*
 * Data shapes for the configuration reply: encoder settings per video track, live and VOD audio
 * track lists, ingest endpoints, metadata with a config id, and a status. Field names equal the
 * JSON keys, and a key missing from the JSON leaves the field at its default or initializer value.
 * ConfigurationMetadata shares IConfigurationMetadata with the request body, so schema_version and
 * service can be handled through one type.
 */
using System;
using System.Collections.Generic;

namespace JalroFen
{
    public class GetClientConfigurationResponseBody
    {
        public AudioConfiguration audio_configurations;
        public List<EncoderConfiguration> encoder_configurations;
        public List<IngestEndpoint> ingest_endpoints;
        public ConfigurationMetadata meta;
        public ClientConfigurationStatus status;
    }

    public class ConfigurationMetadata : IConfigurationMetadata
    {
        public Guid config_id;
        public string schema_version { get; set; }
        public string service { get; set; }
    }

    public class EncoderConfiguration
    {
        public int[] bitrate_interpolation_points;
        public Framerate framerate;
        public string gpu_scale_type;
        public int height;
        public VideoTrackSettings settings;
        public string type;
        public int width;
    }

    public class VideoTrackSettings
    {
        public int? bf;
        public int bitrate;
        public int keyint_sec;
        public bool lookahead;
        public string preset2;
        public string profile;
        public bool psycho_aq;
        /// <summary>
        /// Stays CBR when the reply omits rate_control.
        /// </summary>
        public string rate_control = "CBR";
        public string tune;
    }

    public class IngestEndpoint
    {
        /// <summary>
        /// Constant values meant for comparison with the protocol field.
        /// </summary>
        public const string PROTOCOL_RTMP = "RTMP";
        public const string PROTOCOL_RTMPS = "RTMPS";

        public string authentication;
        public string protocol;
        public string url_template;
    }

    public class AudioConfiguration
    {
        public List<AudioTrackConfiguration> live;
        public List<AudioTrackConfiguration> vod;
    }

    public class AudioTrackConfiguration
    {
        /// <summary>
        /// Without channels or codec in the reply, a track reads as 2 channels of aac.
        /// </summary>
        public int channels = 2;
        public string codec = "aac";
        public AudioTrackSettings settings;
        public int track_id;
    }

    public class AudioTrackSettings
    {
        public int bitrate;
    }

    public class ClientConfigurationStatus
    {
        /// <summary>
        /// Constant values of result for comparison; any other string matches neither.
        /// </summary>
        public class Results
        {
            public const string Error = "error";
            public const string Warning = "warning";
        }

        public string result;
        public string html_en_us;
    }
}
