/*
 * Mutable set of live-broadcast settings passed between the UI and the API code as public fields.
 * String fields start empty, and the lookup dictionaries start as empty instances.
 * GetGameIdFromList maps the chosen game name back to its id through videogameObj. Clone makes a
 * shallow copy, so copies share every dictionary and the selectedLive reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FacebookLive
{
    public class PreBroadcastParams : ICloneable
    {
        /// <summary>
        /// String values a caller may store in the type field.
        /// </summary>
        public const string TYPE_SCHEDULED = "scheduled";
        public const string TYPE_CONTINUOUS = "continuous";
        public const string TYPE_SCHEDULEDCONTINUOUS = "scheduled-continuous";

        public string title = string.Empty;
        public string description = string.Empty;
        public string tags = string.Empty;
        public string checkin = string.Empty;
        public string privacy = string.Empty;
        public string locations = string.Empty;
        public bool isPageWall;
        public bool isUserWall;
        /// <summary>
        /// Nullable, so a missing planned start time can be told apart from zero.
        /// </summary>
        public int? planned_start_time;
        public string id;
        public bool startBroadcast;
        public bool saveLiveVideo;
        public string type;
        public string scheduledDate;
        public string scheduledTime;
        public string customProfileImage;
        public bool isGroupWall;
        public bool isEvent;
        public LiveVideo selectedLive;
        public int timezone;
        public string mode;
        public bool isNew;
        public bool isManualMode;

        public string videogame;
        public string game_id;

        public Dictionary<string, string> tagsObj = new Dictionary<string, string>();
        public Dictionary<string, string> checkinObj = new Dictionary<string, string>();
        public Dictionary<string, string> locationsObj = new Dictionary<string, string>();
        public Dictionary<string, string> livesupportObj = new Dictionary<string, string>();
        public Dictionary<string, string> savedScheduledLive = new Dictionary<string, string>();
        public bool isLiveNow = true;
        public Dictionary<string, string> videogameObj = new Dictionary<string, string>();

        /// <summary>
        /// Reverse lookup by value. With videogameObj {"123":"Chess"} and videogame "Chess" it
        /// returns "123". No match yields the default pair, whose Key is null. An empty videogame
        /// or an empty dictionary also returns null.
        /// </summary>
        public string GetGameIdFromList()
        {
            string gameId = null;
            if (!string.IsNullOrEmpty(videogame) && videogameObj.Count > 0)
            {
                gameId = videogameObj.FirstOrDefault((kvp) => kvp.Value.Equals(videogame)).Key;
            }

            return gameId;
        }
        /// <summary>
        /// MemberwiseClone copies field values only, so adding to a dictionary in the clone also
        /// changes the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
