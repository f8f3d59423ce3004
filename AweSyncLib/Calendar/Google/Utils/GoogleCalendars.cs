using System.Collections.Generic;
using Google.Apis.Calendar.v3;

namespace AweSyncLib.Calendar.Google.Utils
{
    /// <summary>
    /// The account's calendars, read once from its calendar list.
    /// </summary>
    public class GoogleCalendars
    {
        private readonly List<GoogleCalendar> _calendars = new List<GoogleCalendar>();

        public GoogleCalendars(CalendarService service, Settings settings)
        {
            foreach (var entry in service.CalendarList.List().Execute().Items)
                _calendars.Add(new GoogleCalendar { CalId = entry.Id, Primary = entry.Primary == true });
        }

        public bool ContainsCalendar(string calId)
        {
            return _calendars.Exists(cal => cal.CalId == calId);
        }

        /// <summary>
        /// The primary calendar, or null when the account has none.
        /// </summary>
        public GoogleCalendar GetDefaultCal()
        {
            return _calendars.Find(cal => cal.Primary);
        }
    }

    public class GoogleCalendar
    {
        public string CalId { get; set; }
        public bool Primary { get; set; }
    }
}
