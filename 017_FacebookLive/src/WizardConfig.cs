using System.Collections.Generic;

namespace FacebookLive
{
	/// <summary>
	/// The state of the settings wizard (the HTML page in cefWizard), sent to it as JSON with
	/// "set-config" and partly read back from its calls: the page state, the signed-in user, the
	/// destination (post_to, post_as: the target id), the lists of pages, groups and events with
	/// their permissions (0 granted, 1 missing), the encoding choices and the last test's values.
	/// </summary>
	public class WizardConfig
	{
		public const string POST_TO_USER = "user";
		public const string POST_TO_PAGE = "page";
		public const string POST_TO_GROUP = "group";
		public const string POST_TO_EVENT = "event";

		public string state;
		public string fullname;
		public string social;
		public string post_to;
		public string post_as;
		public Dictionary<string, string> pagelist;
		public Dictionary<string, string> grouplist;
		public Dictionary<string, string> eventlist;
		public int page_permission;
		public int group_permission;
		public int event_permission;

		public int bitrate;
		public int min_bitrate;
		public int max_bitrate;
		public Dictionary<string, string> encoderlist;
		public string encoder;
		public string format;
		public Dictionary<string, string> formatlist;
		public bool save_video;
		public int isStreaming;
		public int progress;

		public int bitrate_threshold;
		public int recommended_bitrate;
		public string format_threshold;
		/// <summary>Unix milliseconds.</summary>
		public long test_timestamp;

		public void SetPostToString(PostOnEnum postOn)
		{
			switch (postOn)
			{
				case PostOnEnum.PAGE_WALL:
					post_to = POST_TO_PAGE;
					break;
				case PostOnEnum.GROUP_WALL:
					post_to = POST_TO_GROUP;
					break;
				case PostOnEnum.EVENT:
					post_to = POST_TO_EVENT;
					break;
				default:
					post_to = POST_TO_USER;
					break;
			}
		}

		public PostOnEnum GetPostOnValue()
		{
			switch (post_to)
			{
				case POST_TO_PAGE:
					return PostOnEnum.PAGE_WALL;
				case POST_TO_GROUP:
					return PostOnEnum.GROUP_WALL;
				case POST_TO_EVENT:
					return PostOnEnum.EVENT;
				default:
					return PostOnEnum.USER_WALL;
			}
		}

		/// <summary>
		/// The destination as the dialog's destination list keys it, "&lt;poster&gt;|&lt;target&gt;":
		/// a page posts as itself, the user's own timeline, groups and events as the user.
		/// </summary>
		public string GetPostAsValue(string userId, PostOnEnum postOn)
		{
			switch (postOn)
			{
				case PostOnEnum.USER_WALL:
					return userId + "|" + userId;
				case PostOnEnum.PAGE_WALL:
					return post_as + "|" + post_as;
				default:
					return userId + "|" + post_as;
			}
		}
	}
}
