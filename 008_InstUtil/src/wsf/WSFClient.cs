/*
 * Authenticates an account against a remote service and unpacks its reply, which arrives as a
 * base64 string that is gunzipped, Triple DES decrypted and gunzipped again before being read as
 * JSON into AuthenticateResponse. The static Authenticate call blocks with a five-second timeout
 * and turns failures into negative result codes. AuthenticateAsync instead packs hash, version and
 * callback into a wsfUserState so the completion handler can decode the reply and pass it on in a
 * wsfEventArgs. On both paths the hash and version strings supply the decryption key and IV, and a
 * separate call forwards system information, mapping any exception to -1.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

using InstUtil.com.quamelix.api;

namespace InstUtil.wsf {
#region webservice1 structs

/// <summary>
/// JSON shape with a success flag, error text and a date kept as a plain string.
/// </summary>
[DataContract]
internal sealed class WebServiceResult1 {
  [DataMember]
  public bool success;
  [DataMember]
  public string error;
  [DataMember]
  public string lastmodifieddate;
}

/// <summary>
/// Top-level reply decoded by wsfDecode. The data contract serializer builds objects without
/// running constructors or field initializers, so members missing from the JSON come back null
/// instead of the defaults written here; those defaults only apply to instances made with new, as
/// in the error paths of Authenticate.
/// </summary>
[DataContract]
internal sealed class AuthenticateResponse {
  #region members
  [DataMember]
  public QuamelixUserInfo4 userinfo;

  /// <summary>
  /// Nullable so a reply without a result still deserializes; Authenticate itself sets -1 when the
  /// service call throws and -2 when the reply is empty or cannot be decoded.
  /// </summary>
  [DataMember]
  public int? result          = 0;
  [DataMember]
  public string description   = "";
  [DataMember]
  public string expirydate    = "";
  [DataMember]
  public string ip            = "";
  [DataMember]
  public string resourcestamp = "";
  #endregion
}

[DataContract]
internal sealed class QuamelixUserInfo4 {
  #region members
  [DataMember]
  public bool hasdata;
  [DataMember]
  public int id;
  [DataMember]
  public int countryid;
  [DataMember]
  public bool gender;
  [DataMember]
  public int languageid;
  [DataMember]
  public int failed_logins;
  [DataMember]
  public bool accountapproved;
  [DataMember]
  public int parentid;
  [DataMember]
  public int rtmpaction;

  /// <summary>
  /// Pairs of service name and expiry; null when the JSON has no such member.
  /// </summary>
  [DataMember]
  public Subscription[] subscription;

  [DataMember]
  public string username              = "";
  [DataMember]
  public string password              = "";
  [DataMember]
  public string usertype              = "";
  [DataMember]
  public string paidtoken             = "";
  [DataMember]
  public string fullname              = "";
  [DataMember]
  public string email                 = "";
  [DataMember]
  public string dateofbirth           = "";
  [DataMember]
  public string createdate            = "";
  [DataMember]
  public string passworddate          = "";
  [DataMember]
  public string lastmodifieddate      = "";
  [DataMember]
  public string authtoken             = "";
  [DataMember]
  public string settings              = "";
  [DataMember]
  public string avatarimage           = "";
  [DataMember]
  public string bucketname            = "";
  [DataMember]
  public string rootfolder            = "";
  [DataMember]
  public string approveddatetime      = "";
  [DataMember]
  public string authkey               = "";
  [DataMember]
  public string accounttype           = "";
  [DataMember]
  public string rtmpmain              = "";
  [DataMember]
  public string rtmpsecondary         = "";
  [DataMember]
  public string expiry                = "";
  [DataMember]
  public string badge                 = "";

  [DataMember]
  public string upd_res                = "";
  [DataMember]
  public string upd_fps                = "";
  [DataMember]
  public string upd_cast              = "";
  [DataMember]
  public string upd_maxpreset         = "";

  #endregion
}

[DataContract]
internal sealed class Subscription {
  #region members
  [DataMember]
  public string servicename = "";
  [DataMember]
  public string expiry = "";
  #endregion
}

#endregion

internal sealed class wsf {
  /// <summary>
  /// Created once per instance and reused by every AuthenticateAsync call, with the completion
  /// handler subscribed in the constructor so each reply reaches it.
  /// </summary>
  internal XbsControllerService wsfservice;
  internal wsf() {
    wsfservice = new XbsControllerService();
    wsfservice.EC492444A7AB44f9B404A91314EB0E17Completed +=new EC492444A7AB44f9B404A91314EB0E17CompletedEventHandler(wsfservice_EC492444A7AB44f9B404A91314EB0E17Completed);
  }

  /// <summary>
  /// The handler has no other access to the hash and version, so it reads them from the user state
  /// to decrypt; a cancelled call returns without invoking the callback at all.
  /// </summary>
  private void wsfservice_EC492444A7AB44f9B404A91314EB0E17Completed(object sender, EC492444A7AB44f9B404A91314EB0E17CompletedEventArgs e) {
    if (e.Cancelled) {
      return;
    }
    wsfUserState us = (wsfUserState)e.UserState;

    using (MemoryStream ms = new MemoryStream(wsfDecode(e.Result, us.h, us.v))) {
      AuthenticateResponse ar = null;
      DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(AuthenticateResponse));
      ar = (AuthenticateResponse)json.ReadObject(ms);
      us.handler(this, new wsfEventArgs(ar));
    }
  }
  /// <summary>
  /// Releases the shared service client when the instance is collected.
  /// </summary>
  ~wsf() {
    if (wsfservice != null) {
      wsfservice.Dispose();
      ((IDisposable)wsfservice).Dispose();
    }
  }

  /// <summary>
  /// Returns -1 if the call throws (including the timeout), -2 if the reply is empty or decoding or
  /// parsing throws, and otherwise the server's decoded response. After an exception r stays null,
  /// so the decode block is skipped and the -1 result survives.
  /// </summary>
  internal static AuthenticateResponse Authenticate(string email, string hash, string version) {
    AuthenticateResponse ar = null;

    using (XbsControllerService wsfservice = new XbsControllerService()) {
      string r = null;
      try {
        // Milliseconds, so the call gives up after five seconds.
        wsfservice.Timeout = 5000;
        r = wsfservice.EC492444A7AB44f9B404A91314EB0E17(email, hash, version);

        if (string.IsNullOrEmpty(r)) {
          ar = new AuthenticateResponse();
          ar.result = -2;
          ar.description = "Server returned an empty result.";
        }
      } 
      catch (Exception e) {
        ar = new AuthenticateResponse();
        ar.result = -1;
        ar.description = e.Message;
      }

      if (!string.IsNullOrEmpty(r)) {
        try {
          using (MemoryStream ms = new MemoryStream(wsfDecode(r, hash, version))) {
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(AuthenticateResponse));
            ar = (AuthenticateResponse)json.ReadObject(ms);
          }
        }
        catch (Exception e) {
          ar = new AuthenticateResponse();
          ar.result = -2;
          ar.description = e.Message;
        }
      }
    }

    return ar;
  }

  internal void AuthenticateAsync(string email, string hash, string version, wsfEventHandler handler) {
    wsfservice.EC492444A7AB44f9B404A91314EB0E17Async(email, hash, version, new wsfUserState(hash, version, handler));
  }

  #region webservice2

  /// <summary>
  /// Key is the first 24 ASCII characters of hash (24 bytes, three DES keys) and IV the first 8 of
  /// version (one 8-byte block); for a 40-character hash only characters 0 to 23 count, and a hash
  /// shorter than 24 or version shorter than 8 makes Substring throw.
  /// </summary>
  static byte[] wsfDecode(string input, string hash, string version) {
    byte[] r = Decompress(Convert.FromBase64String(input));

    byte[] key = System.Text.Encoding.ASCII.GetBytes(hash.Substring(0, 24));
    byte[] iv  = System.Text.Encoding.ASCII.GetBytes(version.Substring(0, 8));

    TripleDES tdes = TripleDES.Create();
    tdes.IV = iv;
    tdes.Key = key;
    tdes.Mode = CipherMode.CBC;
    tdes.Padding = PaddingMode.Zeros;
    r = Decompress(tdes.CreateDecryptor().TransformFinalBlock(r, 0, r.Length));

    return r;
  }

  /// <summary>
  /// Mirror of wsfDecode: gzip, encrypt with the same key and IV derivation, gzip again, then
  /// base64.
  /// </summary>
  static string wsfEncode(byte[] input, string hash, string version) {
    byte[] r = Compress(input);

    byte[] key = System.Text.Encoding.ASCII.GetBytes(hash.Substring(0, 24));
    byte[] iv = System.Text.Encoding.ASCII.GetBytes(version.Substring(0, 8));

    TripleDES tdes = TripleDES.Create();
    tdes.IV = iv;
    tdes.Key = key;
    tdes.Mode = CipherMode.CBC;
    tdes.Padding = PaddingMode.Zeros;
    r = Compress(tdes.CreateEncryptor().TransformFinalBlock(r, 0, r.Length));

    return Convert.ToBase64String(r);
  }

  /// <summary>
  /// Reads decompressed output in 4096-byte chunks until Read returns 0, gathering it in a growing
  /// memory stream.
  /// </summary>
  static private byte[] Decompress(byte[] gzip) {
    using (GZipStream stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress)) {
      const int size = 4096;
      byte[] buffer = new byte[size];
      using (MemoryStream memory = new MemoryStream()) {
        int count = 0;
        do {
          count = stream.Read(buffer, 0, size);

          if (count > 0) {
            memory.Write(buffer, 0, count);
          }
        }
        while (count > 0);

        return memory.ToArray();
      }
    }
  }

  /// <summary>
  /// Compress using GZip.
  /// </summary>
  internal static byte[] Compress(byte[] raw) {
    byte[] r = null;
    using (MemoryStream memory = new MemoryStream()) {
      using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress)) {
        gzip.Write(raw, 0, raw.Length);
        // Closing the gzip stream before ToArray writes the final compressed block and the gzip
        // footer; ToArray still works on the MemoryStream after it has been closed.
        gzip.Close();
        r = memory.ToArray();
      }
    }
    return r;
  }

  #endregion

  #region webservice3

  /// <summary>
  /// Returns the service's own value, or -1 when the call throws.
  /// </summary>
  internal static int logsysinfo(int id, string hash, string data, string checksum) {
    using (XbsControllerService wsfservice = new XbsControllerService()) {
      try {
        return wsfservice.logsysinfo(id, hash, data, checksum);
      }
      catch (Exception) {
        return -1;
      }
    }
  }

  #endregion
}

/// <summary>
/// Carries through the async call the hash and version needed to decrypt the reply and the callback
/// to invoke once it is decoded.
/// </summary>
internal sealed class wsfUserState {
  internal wsfEventHandler handler;
  internal string h;
  internal string v;
  internal wsfUserState(string ph, string pv, wsfEventHandler e) {
    h = ph;
    v = pv;
    handler = e;
  }
}

/// <summary>
/// Raised by the completion handler with the decoded AuthenticateResponse; the field is typed
/// object, so receivers must cast it.
/// </summary>
internal sealed class wsfEventArgs : EventArgs {
  internal object result;
  internal wsfEventArgs(object o) {
    result = o;
  }
}
}
