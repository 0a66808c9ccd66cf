using FacebookLive.ApiBase;
using System;
using System.Collections.Generic;

namespace FacebookLive
{
	// The rest of the Graph models that the plug-in reads (see FacebookDataModels.cs): each reply
	// type (…Json) is what the API layer parses, and FromJsonToken turns a successful one into
	// the model.

	/// <summary>
	/// A list reply of the Graph API that pages: data holds one page of items, paging.next the
	/// address of the next page (none on the last one).
	/// </summary>
	public interface IHasPaging<T>
	{
		List<T> data { get; set; }
		Paging paging { get; set; }
	}

	public class Paging
	{
		public string next;
	}

	/// <summary>
	/// The error object of a Graph API reply.
	/// </summary>
	public class FacebookMessage
	{
		public string Message;
		public string type;
		public int code;
	}

	/// <summary>
	/// The __debug__ object that a reply carries when the debug flag was sent.
	/// </summary>
	public class FacebookDebug
	{
		public List<FacebookMessage> messages;
	}

	public enum PostOnEnum
	{
		USER_WALL = 0,
		EVENT = 1,
		PAGE_WALL = 2,
		GROUP_WALL = 3,
		UNKNONWN = 4,
	}

	/// <summary>
	/// The privacy values of a live video on the user's own timeline.
	/// </summary>
	public enum PrivacyEnum
	{
		EVERYONE,
		ALL_FRIENDS,
		FRIENDS_OF_FRIENDS,
		SELF,
	}

	public class FacebookGroups : IHasPaging<FacebookGroup>
	{
		public List<FacebookGroup> data { get; set; }
		public Paging paging { get; set; }

		public static FacebookGroups FromJsonToken(FacebookGroupsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookGroups()
			{
				data = json.data ?? new List<FacebookGroup>(),
				paging = json.paging
			};
		}
	}

	public class FacebookGroupsJson : Response, IHasPaging<FacebookGroup>
	{
		public List<FacebookGroup> data { get; set; }
		public Paging paging { get; set; }
	}

	public class FacebookGroup
	{
		public string id;
		public string name;
	}

	public class FacebookEvents : IHasPaging<FacebookEvent>
	{
		public List<FacebookEvent> data { get; set; }
		public Paging paging { get; set; }

		public static FacebookEvents FromJsonToken(FacebookEventsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookEvents()
			{
				data = json.data ?? new List<FacebookEvent>(),
				paging = json.paging
			};
		}
	}

	public class FacebookEventsJson : Response, IHasPaging<FacebookEvent>
	{
		public List<FacebookEvent> data { get; set; }
		public Paging paging { get; set; }
	}

	public class FacebookEvent
	{
		public string id;
		public string name;
		public bool is_page_owned;
		public FacebookGroup parent_group;
	}

	/// <summary>
	/// The ad break state of a live video: its configuration and why a break can't start now
	/// ("NONE" when it can).
	/// </summary>
	public class FacebookAdBreak
	{
		public FacebookAdBreakConfig ad_break_config;
		public string ad_break_failure_reason;

		public static FacebookAdBreak FromJsonToken(FacebookAdBreakJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookAdBreak()
			{
				ad_break_config = json.ad_break_config,
				ad_break_failure_reason = json.ad_break_failure_reason
			};
		}
	}

	public class FacebookAdBreakJson : Response
	{
		public FacebookAdBreakConfig ad_break_config;
		public string ad_break_failure_reason;
	}

	/// <summary>
	/// Durations and intervals in milliseconds, the *_secs values in seconds.
	/// </summary>
	public class FacebookAdBreakConfig
	{
		public bool is_enabled;
		public bool is_eligible_to_onboard;
		public string onboarding_url;
		public string guide_url;
		public int viewer_count_threshold;
		public int time_between_ad_breaks_secs;
		public int first_break_eligible_secs;
		public int preparing_duration;
		public int default_ad_break_duration;
		public int failure_reason_polling_interval;
	}

	public class FacebookSearchResults
	{
		public List<FacebookSearchResult> data;

		public static FacebookSearchResults FromJsonToken(FacebookSearchResultsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookSearchResults()
			{
				data = json.data ?? new List<FacebookSearchResult>()
			};
		}
	}

	public class FacebookSearchResultsJson : Response
	{
		public List<FacebookSearchResult> data;
	}

	public class FacebookSearchResult
	{
		public string id;
		public string name;

		public static FacebookSearchResult FromJsonToken(FacebookSearchResultJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookSearchResult()
			{
				id = json.id,
				name = json.name
			};
		}
	}

	public class FacebookSearchResultJson : Response
	{
		public string id;
		public string name;
	}

	/// <summary>
	/// A place search reply: each result carries its page.
	/// </summary>
	public class FacebookPlaceSearchResults
	{
		public List<FacebookPlaceSearchResult> data;

		public static FacebookPlaceSearchResults FromJsonToken(FacebookPlaceSearchResultsJson json)
		{
			if (json.IsNullOrUnsuccessful())
			{
				throw new ArgumentException();
			}

			return new FacebookPlaceSearchResults()
			{
				data = json.data ?? new List<FacebookPlaceSearchResult>()
			};
		}
	}

	public class FacebookPlaceSearchResultsJson : Response
	{
		public List<FacebookPlaceSearchResult> data;
	}

	public class FacebookPlaceSearchResult
	{
		public FacebookSearchResult page;
	}

	/// <summary>
	/// The video of a live video, with the fields that the live video reads ask for.
	/// </summary>
	public class Video
	{
		public string id;
		public Place place;
		public VideoPrivacy privacy;
		public List<string> content_tags;
	}

	public class Place
	{
		public string id;
		public string name;
	}

	public class VideoPrivacy
	{
		public string value;
	}
}
