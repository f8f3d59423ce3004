// Stand-in for the Google Calendar v3 client's data classes (Google.Apis.Calendar.v3.Data), whose
// package isn't served here: the members that the callers use, under the JSON names of the Calendar
// v3 resources, since the backups are that JSON. Members that no caller uses are kept as they came.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Calendar.v3.Data
{
    public class Event
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("etag")] public string ETag { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
        [JsonProperty("summary")] public string Summary { get; set; }
        [JsonProperty("start")] public EventDateTime Start { get; set; }
        [JsonProperty("end")] public EventDateTime End { get; set; }
        [JsonProperty("originalStartTime")] public EventDateTime OriginalStartTime { get; set; }
        [JsonProperty("recurrence")] public IList<string> Recurrence { get; set; }
        [JsonProperty("recurringEventId")] public string RecurringEventId { get; set; }
        [JsonProperty("iCalUID")] public string ICalUID { get; set; }
        [JsonProperty("privateCopy")] public bool? PrivateCopy { get; set; }
        [JsonProperty("attendees")] public IList<EventAttendee> Attendees { get; set; }
        [JsonProperty("organizer")] public OrganizerData Organizer { get; set; }
        [JsonProperty("extendedProperties")] public ExtendedPropertiesData ExtendedProperties { get; set; }
        /// <summary>
        /// The real Event has many more members, such as description and location; here any other
        /// JSON member goes to OtherMembers.
        /// </summary>
        [JsonExtensionData] private IDictionary<string, JToken> OtherMembers { get; set; }

        public class OrganizerData
        {
            [JsonProperty("email")] public string Email { get; set; }
        }

        public class ExtendedPropertiesData
        {
            [JsonProperty("private")] public IDictionary<string, string> Private__ { get; set; }
            [JsonProperty("shared")] public IDictionary<string, string> Shared { get; set; }
        }
    }

    public class EventDateTime
    {
        [JsonProperty("dateTime")] public DateTime? DateTime { get; set; }
        [JsonProperty("date")] public string Date { get; set; }
        [JsonExtensionData] private IDictionary<string, JToken> OtherMembers { get; set; }
    }

    public class EventAttendee
    {
        [JsonProperty("email")] public string Email { get; set; }
        [JsonProperty("responseStatus")] public string ResponseStatus { get; set; }
        [JsonProperty("organizer")] public bool? Organizer { get; set; }
        [JsonExtensionData] private IDictionary<string, JToken> OtherMembers { get; set; }
    }

    public class CalendarList
    {
        /// <summary>
        /// Only items is kept here; the real CalendarList also has nextPageToken and nextSyncToken.
        /// </summary>
        [JsonProperty("items")] public IList<CalendarListEntry> Items { get; set; }
    }

    public class CalendarListEntry
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("primary")] public bool? Primary { get; set; }
    }
}
