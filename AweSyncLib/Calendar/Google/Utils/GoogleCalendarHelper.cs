using System;
using System.Globalization;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Util;

namespace AweSyncLib.Calendar.Google.Utils
{
    public static class GoogleCalendarHelper
    {
        public enum EventStatus
        {
            [StringValue("confirmed")] Confirmed,
            [StringValue("cancelled")] Cancelled,
        }

        public enum EventAttendeeStatus
        {
            [StringValue("accepted")] Accepted,
        }

        public enum EventUserReleation
        {
            [StringValue("organizer")] Organizer,
        }

        /// <summary>
        /// The time of a timed event, else the date of an all-day one.
        /// </summary>
        public static DateTime GetEventTime(EventDateTime time)
        {
            return time.DateTime ?? DateTime.ParseExact(time.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The private extended property of that name, else the shared one; null when neither is set.
        /// </summary>
        public static string GetExtendedProperty(Event entry, string name)
        {
            var properties = entry.ExtendedProperties;
            string value = null;
            if (properties?.Private__ != null && properties.Private__.TryGetValue(name, out value))
                return value;
            if (properties?.Shared != null && properties.Shared.TryGetValue(name, out value))
                return value;
            return null;
        }

        public static void SetEventRelation(EventAttendee attendee, EventUserReleation relation)
        {
            attendee.Organizer = relation == EventUserReleation.Organizer;
        }
    }
}
