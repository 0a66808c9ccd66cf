/*
 * Plain data classes that mirror the JSON of Twitch API replies and of a client configuration
 * request and response. Newtonsoft.Json supplies the JsonProperty attribute used below. Field
 * names are the JSON keys as written, so renaming a field changes the key unless JsonProperty pins
 * it. Many reply wrappers inherit OAuthTwitchError, so one deserialized object carries either its
 * data or the message, status and error fields, and callers must check which was filled. The
 * configuration request nests hardware and preference descriptions, and the response returns
 * encoder, audio and ingest settings, with audio entries tied to encoder configurations by
 * track_id.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.CommonUtils;
using BriviRa.StreamingSdk;
using System.Runtime.CompilerServices;
using static Newtonsoft.Json.Formatting;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using Twitch;

namespace BriviRa.Quamelix.AddIn
{
    /// <summary>
    /// Error fields a reply carries in place of data; status is text rather than a number, so it
    /// must be compared as a string.
    /// </summary>
    public class OAuthTwitchError
    {
        public string message;
        public string status;       // "401"
        public string error;
    }

    /// <summary>
    /// Fields shared by the channel read model and the patch body, so both use the same keys for
    /// these.
    /// </summary>
    public class OAuthTwitchChannelBase : OAuthTwitchError
    {
        public string broadcaster_language;
        public string game_id;
        public string title;
        public string delay;
        public IEnumerable<string> tags;

        public bool is_branded_content;
    }

    public class OAuthTwitchChannel : OAuthTwitchChannelBase
    {
        public string broadcaster_login;
        public string broadcaster_name;
        public string game_name;

        public string broadcaster_id;
        /// <summary>
        /// Labels are plain strings here, while the patch body sends
        /// ContentClassificationLabelPatch objects under the same key, so the read and write shapes
        /// differ.
        /// </summary>
        public IList<string> content_classification_labels;
    }

    public class OAuthTwitchChannelPatch : OAuthTwitchChannelBase
    {
        public List<ContentClassificationLabelPatch> content_classification_labels;
    }

    public class OAuthTwitchChannels : OAuthTwitchError
    {
        /// <summary>
        /// Channels arrive in a data list that stays null when the reply held only error fields.
        /// </summary>
        public List<OAuthTwitchChannel> data;
    }

    public class OAuthTwitchUser
    {
        public string login;
        public string display_name;// Alterable case-sensitive form of name
        public string type;
        public string email;
        public string description;
        public string profile_image_url;   // url path of the profile image
        public string offline_image_url;   // url path of the image used when the user is offline
        public string broadcaster_type;    // "partner" | "affiliate" | "" (normal user)
        public string id;          // unique immutable twitch user id
        #pragma warning disable 649            // 'OAuthTwitchUser.view_count' is never assigned to, and will always have its default value 0
        public Int32 view_count;
        #pragma warning restore 649
        public string create_at;
    }

    public class OAuthTwitchUsers : OAuthTwitchError
    {
        /// <summary>
        /// Users arrive in a data list that stays null when the reply held only error fields.
        /// </summary>
        public List<OAuthTwitchUser> data;
    }

    public class OAuthTwitchToken : OAuthTwitchError
    {
        public string access_token;
        /// <summary>
        /// Nullable, so a missing expires_in stays null instead of 0; the validation result below
        /// uses a plain Int64 and reads 0 in that case.
        /// </summary>
        public Int64? expires_in;
        public string refresh_token;
        /// <summary>
        /// The token reply uses the key scope while the validation result uses scopes; both names
        /// must stay exactly as written.
        /// </summary>
        public List<string> scope;
        public string token_type;
    }

    public class OAuthTwitchTokenValidationResult : OAuthTwitchError {
        public string client_id;
        public string login;

        public List<string> scopes;
        public string user_id;
        public Int64 expires_in;
    }

    public class OAuthTwitchIngests
    {
        public List<OAuthTwitchIngest> ingests;
    }

    public class OAuthTwitchIngest
    {
        #pragma warning disable 0169
        public Int32 _id;
        public float availability;
        #pragma warning restore 0169
        public string name;
        /// <summary>
        /// default is a C# keyword, so the field is named _default and JsonProperty maps it to the
        /// JSON key default.
        /// </summary>
        [JsonProperty("default")]
        public bool _default;
        public string url_template;
        public string url_template_secure;
#pragma warning disable 0169
        #pragma warning disable 0649
        public Int32 priority;
#pragma warning restore 0169
        #pragma warning restore 0649
    }

    public class OAuthTwitchStreamKeys : OAuthTwitchError
    {
        public List<OAuthTwitchStreamKey> data;
    }

    public class OAuthTwitchStreamKey
    {
        public string stream_key;
    }

    public class OAuthTwitchStream
    {
        public string id;               // ID of the stream
        public string user_id;          // ID of the user who is streaming
        public string user_login;       // Login name of the user who is streaming
        public string user_name;        // Display name of the user
        public string game_id;          // Id of the game
        public string game_name;        // Name of the game
        public string type;             // "live" - The only possible value they say
        public string title;            // Title of the stream
        public Int32 viewer_count;      // Number of viewers
        public string started_at;       // UTC Timestamp of when the broadcast began
        public string language;         // Stream lang ID - ISO 639-1 two-letter code
        public string thumbnail_url;    // url path to the preview image of the stream, in ({width}x{height}) format
        public IEnumerable<string> tag_ids; // Other tags lelevant to a stream - depreciated
        public IEnumerable<string> tags;    // Other tags lelevant to a stream - use this instead
        public bool is_mature;              // If content is mature (age-restructed)
    }

    public class OAuthTwitchStreams : OAuthTwitchError
    {
        public List<OAuthTwitchStream> data;
    }

    /// <summary>
    /// The initializers give an unfilled instance no message, a zero length and a zero retry delay.
    /// </summary>
    public class OAuthTwitchAd
    {
        public string Message = null;
        public Int32 Length = 0;
        public int RetryAfter = 0;
    }

    /// <summary>
    /// Request body for the client configuration call. schema_version and service are properties
    /// here, as in OAuthTwitchMetaDescription, the other class implementing
    /// IOAuthTwitchMetaDescription; the remaining members are fields.
    /// </summary>
    public class OAuthTwitchGetClientConfigurationRequestBody : IOAuthTwitchMetaDescription
    {
        public string schema_version { get; set; }
        public string service { get; set; }

        public OAuthTwitchCapabilitiesDescription capabilities;
        public OAuthTwitchPreferencesDescription preferences;
        //only on Windows
        public string authentication { get; set; }  // x-hidden-token-v1
        public string stream_attempt_start_time;
        public OAuthTwitchClientDescription client;
    }

    public class OAuthTwitchCapabilitiesDescription
    {
        public OAuthTwitchCpuDescription cpu;
        /// <summary>
        /// Holds any number of GPU entries, each with its own luid and vendor and device ids.
        /// </summary>
        public IEnumerable<OAuthTwitchGpuDescription> gpu;
        public OAuthTwitchMemoryDescription memory;
        public OAuthTwitchSystemDescription system;
        public OAuthTwitchFeaturesDescription gaming_features;

    }
    public class OAuthTwitchCpuDescription
    {
        public string name;
        //only on windows
        public Int32 physical_cores;
        public Int32 logical_cores;
        public Int32 speed;
    }
    public class OAuthTwitchGpuDescription
    {
        /// <summary>
        /// Memory sizes are ulong, so values above 4 GiB fit without overflow.
        /// </summary>
        public ulong dedicated_video_memory;
        public string driver_version;
        public string model;
        public ulong shared_system_memory;
        public ushort device_id;
        public ushort vendor_id;
        public string luid;
    }

    public class OAuthTwitchMemoryDescription
    {
        public ulong free;
        public ulong total;
    }
    public class OAuthTwitchPreferencesDescription
    {
        /// <summary>
        /// Nullable limits, so an unset limit stays distinct from 0; vod_track_audio is a plain
        /// bool and defaults to false.
        /// </summary>
        public int? maximum_aggregate_bitrate;
        public int? maximum_video_tracks;
        public List<OAuthGCCCanvasDesc> canvases;
        public int? composition_gpu_index;
        public bool vod_track_audio;
    }
    /// <summary>
    /// Frame rate as a fraction: 60/1 is 60 fps, and 30000/1001 is about 29.97 fps.
    /// </summary>
    public class OAuthTwitchFramerate
    {
        public Int32 numerator;
        public Int32 denominator;
    }

    public class OAuthGCCCanvasDesc
    {
        public Int32 canvas_height;

        public Int32 canvas_width;

        public OAuthTwitchFramerate framerate;

        public Int32 height;

        public Int32 width;
    }
    public class OAuthTwitchNetworkDescription
    {
        public Int32 speed_limit;
        public string type;
    }
    public class OAuthTwitchClientDescription
    {
        public string name;
        public string version;
        public string[] supported_codecs;
            
    }
    public class OAuthTwitchSystemDescription
    {
        //native windows only
        public string name;
        //native windows only
        public string version;
        public bool armEmulation;
        public Int32 build;
        public string release;
        public string revision;
        public bool arm;
        public Int32 bits;
    }

    public class OAuthTwitchFeaturesDescription {
        /// <summary>
        /// Nullable, so an unreported setting stays distinct from false; hags_enabled is a plain
        /// bool and reads false when absent.
        /// </summary>
        public bool? game_bar_enabled;
        public bool? game_dvr_allowed;
        public bool? game_dvr_bg_recording;
        public bool? game_dvr_enabled;
        public bool? game_mode_enabled;
        public bool hags_enabled;
    }

    /// <summary>
    /// Response to the configuration request; each list or object stays null when the reply omits
    /// it.
    /// </summary>
    public class OAuthTwitchGetClientConfigurationResponseBody 
    {
        public List<OAuthTwitchGeneralEncoderConfiguration> encoder_configurations;
        public List<OAuthTwitchIngestEndpoint> ingest_endpoints;
        public OAuthTwitchMetaDescription meta;
        public OAuthTwitchAudioEncoderConfigurations audio_configurations;
        public OAuthTwitchStatus status; 
    }

    public class OAuthTwitchMetaDescription : IOAuthTwitchMetaDescription
    {
        public Guid config_id { get; set; } // unique id for the response
        public string schema_version { get; set; }

        public string service { get; set; }
    }

    public class OAuthTwitchGeneralEncoderConfiguration
    {
        public OAuthTwitchFramerate framerate; // if null use canvas framerate
        public int? height;
        public Int32 track_id; //unique within the response
        public string type;
        public int? width;
        public bool source;
        public OAuthTwitchGeneralEncodeSettings settings;
        /// <summary>
        /// Plain Int32, so an omitted index reads 0.
        /// </summary>
        public Int32 canvas_index; //optional for type = video
    }

    public class OAuthTwitchGeneralEncodeSettings
    {
        public Int32 bf;
        /// <summary>
        /// Nullable, so an absent bitrate stays null rather than 0.
        /// </summary>
        public Int32? bitrate; //video encoder only; not for VOD
        public Int32 keyint_sec;
        public string rate_control;
        public string multipass;
        public string preset;
        public string profile;
        public string tune;
        public bool lookahead;
        public bool adaptive_quantization;
    }

    public class OAuthTwitchIngestEndpoint
    {
        public string protocol; //currently only one type: "rtmp" 
        public string url_template;
        public string authentication;
    }

    public class OAuthTwitchAudioEncoderConfigurations
    {
        /// <summary>
        /// Audio settings come in separate live and VOD lists; each entry's track_id ties it to the
        /// encoder configuration with the same track_id.
        /// </summary>
        public List<OAuthTwitchAudioEncoderConfiguration> live;
        public List<OAuthTwitchAudioEncoderConfiguration> vod;
    }
    public class OAuthTwitchAudioEncoderConfiguration
    {
        public string codec;
        public Int32 track_id; //also owned by encoder config
        public Int32 channels;
        public OAuthTwitchAudioEncoderSettings settings;
    }

    public class OAuthTwitchAudioEncoderSettings
    {
        public Int32 bitrate;
    }

    public class OAuthTwitchStatus
    {
        /// <summary>
        /// result holds a status word to compare with the Results constants.
        /// </summary>
        public string html_en_us;
        public string result;
        /// <summary>
        /// Holds the known result values; only error and warning are defined, so any other value
        /// matches neither.
        /// </summary>
        public class Results
        {
            public const string Error = "error";
            public const string Warning = "warning";
        }
    }
}
