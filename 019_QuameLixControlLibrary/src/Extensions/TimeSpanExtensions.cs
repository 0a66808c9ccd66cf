using System;
using System.Collections.Generic;
using System.Globalization;
using QuameLix.Localization.Localize;

namespace QuameLix.ControlLibrary.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The length of the span in the user's language, largest unit first, e.g. "1 day 2 hours 5
        /// minutes" (seconds only with includeSeconds, or when the span is under a minute). The sign
        /// is dropped. The unit names are the "day"/"days", "hour"/"hours", "minute"/"minutes",
        /// "second"/"seconds" texts of the language files, English when they have none.
        /// </summary>
        public static string ToLocalizedString(this TimeSpan span, bool includeSeconds)
        {
            span = span.Duration();
            var parts = new List<string>();
            add(parts, span.Days, "day", "days");
            add(parts, span.Hours, "hour", "hours");
            add(parts, span.Minutes, "minute", "minutes");
            if (includeSeconds || parts.Count == 0)
                add(parts, span.Seconds, "second", "seconds", parts.Count == 0);
            return string.Join(" ", parts.ToArray());
        }

        private static void add(List<string> parts, int value, string one, string many, bool evenZero = false)
        {
            if (value == 0 && !evenZero)
                return;
            string unit = value == 1 ? one : many;
            parts.Add(value.ToString(CultureInfo.CurrentCulture) + " " + Localizer.GetLocalizedText(unit, unit));
        }
    }
}
