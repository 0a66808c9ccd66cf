/*
 * Holds the data models for Graph API responses. Each *Json class is deserialized by the API layer
 * and checked with IsNullOrUnsuccessful, and FromJsonToken copies it into a plain model or throws
 * ArgumentException. FacebookUser keeps the loaded groups, events and page accounts, and its Get*
 * lookups walk paged results by following paging.next through Api, appending each fetched page to
 * the stored lists. StreamDetails.Fill creates a live video through Api and splits its stream URL
 * into the server part and the stream key for the encoder. LiveVideo parses its time strings
 * lazily and caches the results.
 */
using FacebookLive.ApiBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FacebookLive
{
	#region ResponseClasses - Classes for handling and cleaning up json from FB Api calls

	public class AuthToken
	{
		public string access_token;

		public int expires_in;

		/// <summary>
		/// Copies the token and its lifetime in seconds; it throws ArgumentException when the
		/// response carried an error object, an error string or an error description.
		/// </summary>
		public static AuthToken FromJsonToken(AuthTokenJson jsonToken)
		{
			if (jsonToken.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			AuthToken instance = new AuthToken()
			{
				access_token = jsonToken.access_token,
				expires_in = jsonToken.expires_in
			};

			return instance;
		}
	}


	public class AuthTokenJson : Response
	{
		public override bool IsSuccessful
		{
			// Success needs all three error channels empty: the base error object, the error
			// string and the error description.
			get { return base.IsSuccessful && string.IsNullOrEmpty(error) && string.IsNullOrEmpty(error_description); }
		}
		public override string ErrorMessage
		{
			get
			{
				if (!IsSuccessful)
				{
					if (!string.IsNullOrEmpty(error_description)) { return error_description; }
					// Falls back to the error string, then to the base error object, when no
					// description string came back.
					if (!string.IsNullOrEmpty(error)) { return error; }
					return base.error != null ? base.error.Message : null;
				}
				return null;
			}
		}

		public string access_token, token_type;
		public int expires_in;
		public string scope;
		public int created_at;
		public new string error;
		public string error_description;
	}

	public class StreamDetails
	{
		internal string RtmpUrl, StreamName, ShareLink;
		/// <summary>in seconds.</summary>
		internal int TimeLimit;

		public StreamDetails()
		{
			RtmpUrl = StreamName = ShareLink = null;
			TimeLimit = 0;
		}

		/// <summary>
		/// Returns false without calling Api when accessToken or userId is empty; otherwise it
		/// creates the live video, fills RtmpUrl, StreamName, ShareLink and TimeLimit, applies
		/// place, and returns true with the final video in liveVideo.
		/// </summary>
		public bool Fill(string accessToken, string userId,
			bool isPublish, string title, string description, string privacy, string streamType,
			string minAge, string maxAge, string gender, string location, string contentTags,
			string place, bool useRtmps,
			string game_specs, string game_id, out LiveVideo liveVideo,
			int? planned_start_time = null, string customProfileImage = null)
		{
			liveVideo = null;
			bool done = false;
			if (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(userId))
			{
				try
				{
					liveVideo = Api.CreateLiveVideo(accessToken, userId,
						isPublish, title, description, privacy, streamType,
						minAge, maxAge, gender, location, contentTags,
						game_specs, game_id, planned_start_time, customProfileImage
					);

					string separator = "/rtmp/";
					// Splitting "x/rtmp/KEY" on the separator gives ["x", "KEY"], so RtmpUrl
					// becomes "x/rtmp/" and StreamName "KEY"; useRtmps selects the secure URL
					// instead of the plain one.
					string[] parts = (useRtmps ? liveVideo.secure_stream_url : liveVideo.stream_url).Split(new string[] { separator }, StringSplitOptions.None);
					// With any other number of parts the stream fields stay null and liveVideo
					// remains the creation result, yet the method still reports success.
					if (parts.Length == 2)
					{
						this.RtmpUrl = parts[0] + separator;
						this.StreamName = parts[1];
						// The video is fetched again because the permalink and timing fields are
						// read from this second response rather than from the creation response.
						liveVideo = Api.GetLiveVideo(accessToken, liveVideo.id);
						this.ShareLink = "https://www.facebook.com" + liveVideo.permalink_url;

						// Manual-mode streams get int.MaxValue as an effectively unlimited limit;
						// otherwise the server's remaining seconds are used.
						TimeLimit = liveVideo.is_manual_mode ? int.MaxValue : liveVideo.seconds_left;
					}
					Utility.WriteToDebugView(String.Format("liveVideo.id={0}, seconds_left={1}", liveVideo.id, liveVideo.seconds_left));
					if (!String.IsNullOrEmpty(place))
					{
						// The place is sent as a separate update after creation, with the value
						// passed as an "&place=" fragment.
						Api.UpdateFacebookObject(accessToken, liveVideo.id, "&place=" + place);
					}

					done = true;
				}
				catch (ApiException e)
				{
					// Every ApiException from the Api calls propagates to the caller, so a failed
					// call never returns false.
					throw e;
				}
			}
			return done;
		}
	}

	public class FacebookCountries
	{
		public List<FacebookCountry> data { get; set; }

		public static FacebookCountries FromJsonToken(FacebookCountriesJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			// A missing data list becomes an empty list so callers can enumerate without a null
			// check.
			FacebookCountries instance = new FacebookCountries()
			{
				data = json.data ?? new List<FacebookCountry>()
			};

			return instance;
		}
	}

	public class FacebookCountriesJson : IResponse
	{
		public Boolean IsSuccessful
		{
			// Unlike Response, success here depends only on the error string.
			get { return string.IsNullOrEmpty(error); }
		}
		public string ErrorMessage
		{
			get
			{
				if (!IsSuccessful) { return error_description; }
				return null;
			}
		}

		public List<FacebookCountry> data;
		public string error, error_description;
	}

	public class FacebookCountry : IComparable<FacebookCountry>
	{
		public string country_code;
		public string name;
		public string supports_region;
		public string supports_city;

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Orders by name with the ordinal-free default string comparison; a null argument sorts
		/// before this country.
		/// </summary>
		public int CompareTo(FacebookCountry compCountry)
		{
			// A null value means that this object is greater.  
			if (compCountry == null)
				return 1;

			else
				return this.name.CompareTo(compCountry.name);
		}
	}

	#endregion

	/// <summary>
	/// Simplified version of the json from new Action("get_user_and_pages")
	/// https://developers.facebook.com/docs/graph-api/reference/user/groups/#Reading
	/// </summary>
	public class FacebookUser
	{
		public string id;
		public string name;
		public decimal timezone;
		public FacebookGroups groups;
		public FacebookEvents events;
		public FacebookAccounts accounts;
		public FacebookFriends friends;
		public FacebookPermissions permissions;
		/// <summary>
		/// Copies the loaded collections by reference, so later paging through FacebookUser also
		/// extends the lists held in json.
		/// </summary>
		public static FacebookUser FromJsonToken(FacebookUserJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookUser user = new FacebookUser()
			{
				id = json.id,
				name = json.name,
				timezone = json.timezone,
				groups = json.groups,
				events = json.events,
				accounts = json.accounts,
				permissions = json.permissions,
			};

			return user;
		}

		/// <summary>
		/// Returns null when the page is not found after paging, or when the page has no token.
		/// </summary>
		public string GetTokenFromPageId(string pageId)
		{
			string myToken = null;
			FacebookAccount page = GetPage(pageId);
			if (page != null)
			{
				myToken = page.access_token;
			}
			return myToken;
		}
		/// <summary>
		/// Searches only the newest fetched page on each pass, but FetchNextAccounts has already
		/// appended that page to accounts.data, so the stored list keeps growing as the search goes
		/// on.
		/// </summary>
		public FacebookAccount GetPage(string id)
		{
			if (accounts == null) { return null; }
			FacebookAccount obj = null;
			List<FacebookAccount> accountList = accounts.data;
			while (accountList != null && accountList.Count > 0)
			{
				obj = accountList.Find(x => { return x.id == id; });
				if (obj != null) { break; }
				Paging paging = accounts.paging;
				if (paging == null || String.IsNullOrEmpty(paging.next)) { break; }
				FacebookAccounts fbacc = FetchNextAccounts(paging.next);
				// A failed fetch clears paging so later lookups stop at the already loaded data
				// instead of retrying the same URL.
				if (fbacc == null) { accountList = null; accounts.paging = null; break; }
				accountList = fbacc.data;
				accounts.paging = fbacc.paging;
			}
			return obj;
		}
		/// <summary>
		/// With no nextUrl argument, it follows the stored paging.next; any exception from Api is
		/// swallowed and reported as null.
		/// </summary>
		public FacebookAccounts FetchNextAccounts(string nextUrl = null)
		{
			if (accounts == null) { return null; }
			Paging paging = accounts.paging;
			if (String.IsNullOrEmpty(nextUrl) && paging != null)
			{
				nextUrl = paging.next;
			}
			if (String.IsNullOrEmpty(nextUrl)) { return null; }
			FacebookAccounts fbs = null;
			try
			{
				fbs = Api.FetchNextAccounts(nextUrl);
			}
			catch { }
			if (fbs != null)
			{
				// Appends the fetched items to the stored list and moves the stored cursor
				// forward, so a repeated call continues from the following page.
				accounts.data.AddRange(fbs.data);
				accounts.paging.next = fbs.paging.next;
			}
			return fbs;
		}
		/// <summary>
		/// Like FetchNextAccounts, but nextUrl is passed straight to Api without falling back to
		/// the stored cursor.
		/// </summary>
		public FacebookGroups FetchNextGroups(string nextUrl = null)
		{
			FacebookGroups fbGroup = null;
			try
			{
				fbGroup = Api.FetchNextGroups(nextUrl);
			}
			catch { }
			if (fbGroup != null)
			{
				groups.data.AddRange(fbGroup.data);
				groups.paging.next = fbGroup.paging.next;
			}
			return fbGroup;
		}
		public FacebookEvents FetchNextUserEvents(string nextUrl)
		{
			FacebookEvents fbEvents = null;
			try
			{
				fbEvents = Api.FetchNextEvents(nextUrl);
			}
			catch { }
			if (fbEvents != null)
			{
				this.events.data.AddRange(fbEvents.data);
				this.events.paging.next = fbEvents.paging.next;
			}
			return fbEvents;
		}
		public FacebookEvents FetchNextPageEvents(string accountId, string nextUrl)
		{
			// The account is looked up only in the accounts already loaded; no further pages are
			// fetched to find it.
			FacebookAccount fbAccount = this.accounts.data.Find(m => { return m.id == accountId; });
			return FetchNextPageEvents(fbAccount, nextUrl);
		}
		public FacebookEvents FetchNextPageEvents(FacebookAccount account, string nextUrl)
		{
			FacebookEvents fbEvents = null;
			try
			{
				fbEvents = Api.FetchNextEvents(nextUrl);
			}
			catch { }
			if (fbEvents != null)
			{
				account.events.data.AddRange(fbEvents.data);
				account.events.paging.next = fbEvents.paging.next;
			}
			return fbEvents;
		}
		/// <summary>
		/// Uses the same page-by-page search as GetPage, over groups and FetchNextGroups.
		/// </summary>
		internal FacebookGroup GetGroup(string id)
		{
			if (groups == null) { return null; }
			FacebookGroup obj = null;
			List<FacebookGroup> list = groups.data;
			while (list != null && list.Count > 0)
			{
				obj = list.Find(x => { return x.id == id; });
				if (obj != null) break;
				Paging paging = groups.paging;
				if (paging == null || String.IsNullOrEmpty(paging.next)) { break; }
				FacebookGroups fbgrp = FetchNextGroups(paging.next);
				if (fbgrp == null) { list = null; groups.paging = null; break; }
				list = fbgrp.data;
				groups.paging = fbgrp.paging;
			}
			return obj;
		}
		public FacebookEvent GetUserEvent(string id, bool fetchNext = true)
		{
			if (this.events == null) { return null; }
			FacebookEvent obj = null;
			List<FacebookEvent> evtList = this.events.data;
			while (evtList != null && evtList.Count > 0)
			{
				obj = evtList.Find(x => { return x.id == id; });
				// With fetchNext false, only the events already loaded are searched.
				if (obj != null || !fetchNext) break;
				Paging paging = this.events.paging;
				if (paging == null || String.IsNullOrEmpty(paging.next)) break;
				FacebookEvents fbevts = FetchNextUserEvents(paging.next);
				if (fbevts == null) { evtList = null; events.paging = null; break; }
				evtList = fbevts.data;
				events.paging = fbevts.paging;
			}
			return obj;
		}
		/// <summary>
		/// Pages are searched in order, each through its own event paging, and the search stops at
		/// the first page that holds the event.
		/// </summary>
		public FacebookEvent GetPageEvent(string id, bool fetchNext = true)
		{
			if (accounts == null || accounts.data == null || accounts.data.Count == 0) { return null; }
			FacebookEvent obj = null;
			foreach (var page in accounts.data)
			{
				List<FacebookEvent> evtList = page.events == null ? null : page.events.data;
				while (evtList != null && evtList.Count > 0)
				{
					obj = evtList.Find(x => { return x.id == id; });
					if (obj != null || !fetchNext) { break; }
					Paging paging = page.events.paging;
					if (paging == null || String.IsNullOrEmpty(paging.next)) { break; }
					FacebookEvents fbevts = FetchNextPageEvents(page.id, paging.next);
					if (fbevts == null) { evtList = null; page.events.paging = null; break; }
					evtList = fbevts.data;
					page.events.paging = fbevts.paging;
				}
				if (obj != null) { break; }
			}
			return obj;
		}
	}


	public class FacebookUserJson : Response
	{
		public string id;
		public string name;
		public decimal timezone;
		public FacebookGroups groups;
		public FacebookEvents events;
		public FacebookAccounts accounts;
		public FacebookPermissions permissions;
	}

	public class FacebookFriends
	{
		public int total_count;

		public static FacebookFriends FromJsonToken(FacebookFriendsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookFriends instance = new FacebookFriends();
			if (json.summary != null)
			{
				instance.total_count = json.summary.total_count;
			}

			return instance;
		}
	}

	public class FacebookFriendsJson : Response
	{
		public Dictionary<string, object>[] data;
		public FacebookFriendsSummaryJson summary;
	}

	public class FacebookFriendsSummaryJson
	{
		public int total_count;
	}

	public class FacebookPermissions
	{
		public List<FacebookPermissionJson> data;
		public static FacebookPermissions FromJsonToken(FacebookPermissionsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookPermissions instance = new FacebookPermissions()
			{
				data = json.data,
			};

			return instance;
		}
		/// <summary>
		/// An empty permission name counts as held; otherwise it needs an entry with that exact
		/// name and status "granted".
		/// </summary>
		public bool HasPermission(string permission)
		{
			return (String.IsNullOrEmpty(permission) ||
				(data != null &&
				data.Exists(p => { return (p != null && p.permission == permission && p.status == "granted"); })));
		}
		public bool HasPermissions(string permissions)
		{
			if (String.IsNullOrEmpty(permissions)) { return true; }
			// Names are split on commas without trimming, so "a, b" checks " b" with its leading
			// space.
			string[] perms = permissions.Split(',');
			return HasPermissions(perms);
		}
		public bool HasPermissions(IEnumerable<string> permissions)
		{
			return (permissions == null || HasPermissions(permissions.ToArray()));
		}
		/// <summary>
		/// Stops at the first missing permission; an empty array returns true.
		/// </summary>
		public bool HasPermissions(params string[] permissions)
		{
			bool allFound = true;
			foreach (string perm in permissions)
			{
				allFound = HasPermission(perm);
				if (!allFound) { break; }
			}
			return allFound;
		}
		private bool IsPermissionRequested(string scope)
		{
			return Api.FacebookOutputScopeList.Exists(s => { return s.Equals(scope, StringComparison.InvariantCultureIgnoreCase); });
		}
	}
	public class FacebookPermissionsJson : Response
	{
		public List<FacebookPermissionJson> data;
	}
	public class FacebookPermissionJson
	{
		public string permission;
		public string status;
	}

	/// <summary>
	/// https://developers.facebook.com/docs/graph-api/reference/user/accounts/
	/// </summary>
	public class FacebookAccounts : IHasPaging<FacebookAccount>
	{
		public List<FacebookAccount> data { get; set; }
		public Paging paging { get; set; }
		public static FacebookAccounts FromJsonToken(FacebookAccountsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			FacebookAccounts instance = new FacebookAccounts()
			{
				data = json.data ?? new List<FacebookAccount>(),
				paging = json.paging
			};

			return instance;
		}
	}
	public class FacebookAccountsJson : IResponse, IHasPaging<FacebookAccount>
	{
		public string error, error_description;

		public List<FacebookAccount> data { get; set; }
		public Paging paging { get; set; }

		public bool IsSuccessful
		{
			get { return string.IsNullOrEmpty(error); }
		}
		public string ErrorMessage
		{
			get
			{
				if (!IsSuccessful) { return error_description; }
				return null;
			}
		}
	}

	public class FacebookAccount
	{
		public string id;
		public string name;
		public string access_token;
		public FacebookEvents events;
	}

	public class LiveVideos
	{
		public List<LiveVideo> data;
		public static LiveVideos FromJsonToken(LiveVideosJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			LiveVideos instance = new LiveVideos()
			{
				data = json.data ?? new List<LiveVideo>()
			};

			return instance;
		}
	}
	public class LiveVideosJson : Response
	{
		public List<LiveVideo> data;
	}

	public class LiveVideo
	{
		public string id;
		public string title;
		public string description;
		public int seconds_left;
		public string status;
		public int live_views;
		public string permalink_url;
		public string stream_url;
		public string secure_stream_url;
		public string creation_time;
		private string _planned_start_time;
		public string broadcast_start_time;
		public bool is_manual_mode;
		public Video video;
		/// <summary>
		/// Assigning a different string drops the cached PlannedStartDateTime so it is parsed again
		/// on the next read.
		/// </summary>
		public string planned_start_time
		{
			get { return _planned_start_time; }
			set
			{
				if (_planned_start_time != value)
				{
					plannedStartDateTime = null;
				}
				_planned_start_time = value;
			}
		}

		private DateTime? creationDateTime = null;
		/// <summary>
		/// Parsed on first read and then cached; a missing or unparsable creation_time yields
		/// DateTime.MinValue, because TryParse sets its output to that value on failure.
		/// </summary>
		public DateTime CreationDateTime
		{
			get
			{
				if (creationDateTime == null)
				{
					DateTime dt;
					DateTime.TryParse(creation_time, out dt);
					creationDateTime = dt;
				}
				return creationDateTime.Value;
			}
		}
		private DateTime? plannedStartDateTime = null;
		public DateTime PlannedStartDateTime
		{
			get
			{
				if (plannedStartDateTime == null)
				{
					DateTime dt;
					DateTime.TryParse(planned_start_time, out dt);
					plannedStartDateTime = dt;
				}
				return plannedStartDateTime.Value;
			}
		}

		/// <summary>
		/// True for a status ending in "LIVE" that is not in manual mode and has a planned start
		/// time.
		/// </summary>
		public bool IsLiveButWaiting { get { return (status ?? "").EndsWith("LIVE") && !is_manual_mode && !String.IsNullOrEmpty(planned_start_time); } }
		public static LiveVideo FromJsonToken(LiveVideoJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			// A null title or description becomes an empty string, while the other fields are
			// copied as they arrive.
			LiveVideo liveVideo = new LiveVideo()
			{
				id = json.id,
				title = (json.title ?? String.Empty),
				description = (json.description ?? String.Empty),
				seconds_left = json.seconds_left,
				status = json.status,
				live_views = json.live_views,
				permalink_url = json.permalink_url,
				stream_url = json.stream_url,
				secure_stream_url = json.secure_stream_url,
				creation_time = json.creation_time,
				planned_start_time = json.planned_start_time,
				video = json.video,
				is_manual_mode = json.is_manual_mode
			};

			return liveVideo;
		}

		public bool IsScheduled
		{
			get
			{
				// A video counts as scheduled only while its status is exactly "UNPUBLISHED" and a
				// planned start time is set.
				return (this.status == "UNPUBLISHED" && !String.IsNullOrEmpty(this.planned_start_time));
			}
		}
		/// <summary>
		/// Creates the video holder when needed but never replaces a place that is already set.
		/// </summary>
		internal void SetPlace(string placeId)
		{
			if (video == null)
			{
				video = new Video();
			}
			if (video.place == null)
			{
				video.place = new Place() { id = placeId };
			}
		}
		/// <summary>
		/// Negative once the planned start has passed; with no parsable planned time the base is
		/// DateTime.MinValue, so the result is a very large negative number.
		/// </summary>
		public double MinutesBeforeStart
		{
			get { return this.PlannedStartFromNow.TotalMinutes; }
		}
		public TimeSpan PlannedStartFromNow
		{
			// Subtracts local DateTime.Now from the parsed planned time, so the result depends on
			// the time zone TryParse produced for the string.
			get { return this.PlannedStartDateTime - DateTime.Now; }
		}
	}
	public class LiveVideoJson : Response
	{
		public string id;
		public string title;
		public string description;
		public int seconds_left;
		public string status;
		public int live_views;
		public string permalink_url;
		public string stream_url;
		public string secure_stream_url;
		public string creation_time;
		public string planned_start_time;
		public string broadcast_start_time;
		public bool is_manual_mode;
		public Video video;
	}
}
