// Stand-in for the Google Calendar v3 client (Google.Apis.Calendar.v3), whose package isn't served
// here: a small client on the served Google.Apis with the requests that the callers send.
using System.Collections.Generic;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService : BaseClientService
    {
        public CalendarService(Initializer initializer)
            : base(initializer)
        {
            Events = new EventsResource(this);
            CalendarList = new CalendarListResource(this);
        }

        public EventsResource Events { get; }
        public CalendarListResource CalendarList { get; }

        public override string Name => "calendar";
        public override string BaseUri => "https://www.googleapis.com/calendar/v3/";
        public override string BasePath => "calendar/v3/";
        public override string BatchUri => "https://www.googleapis.com/batch/calendar/v3";
        public override string BatchPath => "batch/calendar/v3";
        public override IList<string> Features => new string[0];
    }

    public abstract class CalendarBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected CalendarBaseServiceRequest(IClientService service)
            : base(service)
        {
        }
    }

    public class EventsResource
    {
        private readonly IClientService _service;

        public EventsResource(IClientService service)
        {
            _service = service;
        }

        public EventRequest Import(Event body, string calendarId)
        {
            return new EventRequest(_service, body, calendarId, "import", "calendars/{calendarId}/events/import");
        }

        public EventRequest Insert(Event body, string calendarId)
        {
            return new EventRequest(_service, body, calendarId, "insert", "calendars/{calendarId}/events");
        }

        public class EventRequest : CalendarBaseServiceRequest<Event>
        {
            private readonly Event _body;

            public EventRequest(IClientService service, Event body, string calendarId, string methodName, string restPath)
                : base(service)
            {
                _body = body;
                CalendarId = calendarId;
                MethodName = methodName;
                RestPath = restPath;
                InitParameters();
            }

            [RequestParameter("calendarId", RequestParameterType.Path)]
            public string CalendarId { get; }

            public override string MethodName { get; }
            public override string RestPath { get; }
            public override string HttpMethod => "POST";

            protected override object GetBody() => _body;

            protected override void InitParameters()
            {
                base.InitParameters();
                // Only calendarId is registered here; the real Calendar v3 insert and import
                // requests also register optional query parameters, such as supportsAttachments.
                RequestParameters.Add("calendarId", new Parameter { Name = "calendarId", IsRequired = true, ParameterType = "path" });
            }
        }
    }

    public class CalendarListResource
    {
        private readonly IClientService _service;

        public CalendarListResource(IClientService service)
        {
            _service = service;
        }

        public ListRequest List()
        {
            return new ListRequest(_service);
        }

        public class ListRequest : CalendarBaseServiceRequest<CalendarList>
        {
            public ListRequest(IClientService service)
                : base(service)
            {
                // No parameters are registered here, while the real list request takes optional
                // ones such as maxResults and pageToken.
                InitParameters();
            }

            public override string MethodName => "list";
            public override string RestPath => "users/me/calendarList";
            public override string HttpMethod => "GET";
        }
    }
}
