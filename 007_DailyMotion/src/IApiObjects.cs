/*
 * Data shapes read from API JSON, with field names matching the wire keys. AuthTokenJson is the
 * token endpoint reply and judges success only by its error fields. User and Video keep raw status
 * strings and expose enum views through lookup maps that fall back to Unknown. Video also splits a
 * live publish URL into a server URL and a stream name.
 */
namespace DailyMotion {
using System.Collections.Generic;

public class AuthTokenJson : DailyMotion.ApiBase.IResponse
{
    public string access_token;
    public int expires_in;
    public string refresh_token;

    /* error case */
    public string error;
    public string error_description;

    /// <summary>
    /// A reply with both error fields empty counts as successful even when access_token is empty or
    /// missing.
    /// </summary>
    public bool IsSuccessful { get { return string.IsNullOrEmpty(this.error) && string.IsNullOrEmpty(this.error_description); } }

    public string ErrorMessage { get { return this.IsSuccessful ? null : this.error_description; } }
}

/// <summary>
/// One entry of the channels list returned by GetCategoryList.
/// </summary>
public class Category
{
    public string description { get; set; }

    public string id { get; set; }

    public string name { get; set; }
}

/// <summary>
/// Filled by GetVideoStats, which asks only for these two fields.
/// </summary>
public class VideoStats
{
    public int audience;

    public int views_total;
}
public class User
{
    /// <summary>
    /// Lookup is by exact, case-sensitive wire string. Any string not listed here makes Status
    /// return UserStatus.Unknown.
    /// </summary>
    private static readonly IDictionary<string, UserStatus> UserStatusMap = new Dictionary<string, UserStatus>
    {
        {"active", UserStatus.Active},
        {"disabled", UserStatus.Disabled},
        {"pending-activation", UserStatus.PendingActivation},
        {"unknown", UserStatus.Unknown}
    };

    private static readonly IDictionary<string, UserType> UserTypeMap = new Dictionary<string, UserType>
    {
        {"ugc", UserType.UGC},
        {"motionmaker", UserType.MotionMaker},
        {"official", UserType.Official}
    };

    public System.Nullable<bool> can_create_live;

    public string id;

    public Dictionary<string, string> limits;

    public string screenname;

    public string status;

    public string type;

    public string username;

    public bool partner;

    /* Auto-paired properties are decorated with the attribute ScriptIgnore so that they won't be serialized */

    [System.Web.Script.Serialization.ScriptIgnore]
    public DailyMotion.UserStatus Status { get { DailyMotion.UserStatus returnValue; return UserStatusMap.TryGetValue(this.status ?? "", out returnValue) ? returnValue : UserStatus.Unknown; } }

    /// <summary>
    /// Null is replaced by "" before the lookup because dictionary keys cannot be null. Both null
    /// and unlisted strings give UserType.Unknown.
    /// </summary>
    [System.Web.Script.Serialization.ScriptIgnore]
    public DailyMotion.UserType Type { get { DailyMotion.UserType returnValue; return UserTypeMap.TryGetValue(this.type ?? "", out returnValue) ? returnValue : UserType.Unknown; } }
}
public class Video
{
    private static readonly IDictionary<string, VideoStatus> VideoStatusMap = new Dictionary<string, VideoStatus>
    {
        {"waiting", VideoStatus.Waiting},
        {"processing", VideoStatus.Processing},
        {"published", VideoStatus.Published},
        {"rejected", VideoStatus.Rejected},
        {"ready", VideoStatus.Ready},
        {"deleted", VideoStatus.Deleted},
        {"encoding_error", VideoStatus.EncodingError}
    };

    public System.Collections.Generic.Dictionary<string, string> access_error;

    public System.Nullable<long> added_in_playlist_at;

    public string channel;

    public System.Nullable<long> created_time;

    public System.Nullable<short> encoding_progress;

    public string id;

    public Dictionary<string, string> live_ingests;

    public string live_publish_url;

    public string mode;

    public System.Nullable<bool> onair;

    public System.Nullable<bool> @private;

    public System.Nullable<bool> published;

    public Dictionary<string, string> sharing_urls;
    public string status;

    public List<string> tags;

    public string title;

    public string url;

    public System.Nullable<long> live_ad_break_end_time;

    public bool partner;

    public bool live_auto_record;

    /// <summary>
    /// Same fallback rule as User: a null or unlisted status string gives VideoStatus.Unknown.
    /// </summary>
    [System.Web.Script.Serialization.ScriptIgnore]
    public VideoStatus Status { get { VideoStatus returnValue; return VideoStatusMap.TryGetValue(this.status ?? "", out returnValue) ? returnValue : VideoStatus.Unknown; } }

    /// <summary>
    /// Returns null when id or live_publish_url is empty or when the URL has no "/publish-dm/"
    /// segment.
    /// </summary>
    public string GetDefaultRtmpUrl()
    {
        string rtmpUrl, streamName;
        this.SplitPublishUrl(out rtmpUrl, out streamName);
        return rtmpUrl;
    }


    /// <summary>
    /// The capturing group keeps the matched "/publish-dm" as its own piece, and the trailing slash
    /// is dropped. For example, "server/publish-dm/name" splits into "server", "/publish-dm" and
    /// "name", giving rtmpUrl "server/publish-dm" and streamName "name". The match ignores case,
    /// and "a/publish-dm/b/publish-dm/c" gives streamName "b".
    /// </summary>
    public void SplitPublishUrl(out string rtmpUrl, out string streamName)
    {
        rtmpUrl = null;
        streamName = null;

        if (string.IsNullOrEmpty(this.id) || string.IsNullOrEmpty(this.live_publish_url)) return;

        // {rtmpUrl}/publish-dm/{streamName}
        string[] splitted = System.Text.RegularExpressions.Regex.Split(this.live_publish_url, string.Format("({0})" + System.Text.RegularExpressions.Regex.Escape("/"), System.Text.RegularExpressions.Regex.Escape("/publish-dm")), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
        // When nothing matches, Regex.Split returns the whole string alone, leaving both outputs
        // null.
        if (splitted.Length < 3) return;

        rtmpUrl = splitted[0] + splitted[1];
        streamName = splitted[2];
    }
}
public class Game
{

    public decimal audience;

    public string description;

    public string[] genres;

    public string id;

    public string publisher;

    public string title;

    public string uid;
}
}
