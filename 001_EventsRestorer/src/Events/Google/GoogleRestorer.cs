/*
 * Restores deleted Google Calendar events from JSON backups. InitService must run first. It
 * authorizes the CalendarService, reads the GoogleJson folder of each backup root into GridEvents,
 * and builds the calendar list used to pick a target. RestoreEvent finds the parent row by file
 * path and reloads the parent and its exception occurrences from disk. It gives them one fresh
 * iCalUID and the target calendar as organizer, imports the parent, then sends the children in one
 * batch linked to the new parent's Id. Errors are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AweSyncLib;
using AweSyncLib.Calendar.Google.Utils;
using AweSyncLib.Google.Service;
using AweSyncLib.Utils;
using EventsRestorer.Events.Common;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Json;
using Google.Apis.Requests;
using Google.Apis.Services;
using log4net;
using EventAttendee = Google.Apis.Calendar.v3.Data.EventAttendee;

namespace EventsRestorer.Events.Google
{
  class GoogleRestorer : CommonRestorer
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    private CalendarService _service;
    private readonly MainEventsRestForm _parentForm;
    private GoogleCalendars _cals;
    private Random _rnd = new Random();

    internal GoogleRestorer(Settings settings, MainEventsRestForm parentForm)
      : base(settings)
    {
      _parentForm = parentForm;
    }

    /// <summary>
    /// The window is refocused even if authorization throws. The exception then propagates, and no
    /// backups are read. _service must exist before GoogleCalendars is created from it.
    /// </summary>
    internal void InitService()
    {
      try
      {
        var initializer = GoogleAuthHelper.CreateServiceInitiator(_settings, false, false, CancellationToken.None, _parentForm, null, _parentForm);
        _service = new CalendarService(initializer);
      }
      finally
      {
        FocusCurrentWindow(_parentForm);
      }

      foreach (var root in _rootPaths)
      {
        ReadEvents(Path.Combine(root, "GoogleJson"));
      }

      _cals = new GoogleCalendars(_service, _settings);
    }

    /// <summary>
    /// Setting TopMost on and then off brings the form to the front without keeping it above other
    /// windows.
    /// </summary>
    public static void FocusCurrentWindow(Form form)
    {
      form.TopMost = true;
      form.TopMost = false;
      form.Activate();
    }

    /// <summary>
    /// Files with other extensions are ignored. A file that fails to parse throws out of this
    /// method and out of InitService.
    /// </summary>
    protected override void ReadEventsToView(string[] files)
    {
      var items = new List<GridEvent>();
      foreach (var file in files)
      {
        var ext = Path.GetExtension(file);
        if (string.Compare(ext, ".json", StringComparison.OrdinalIgnoreCase) == 0)
        {
          items.Add(new GoogleGridEventJson(file, false));
        }
        else if (string.Compare(ext, ".jsonx", StringComparison.OrdinalIgnoreCase) == 0)
        {
          items.Add(new GoogleGridEventJson(file, true));
        }
      }
      BuildTree(items);
    }

    /// <summary>
    /// Only rows left in GridEvents are searched, and the first matching path wins. A path not
    /// found there throws, is caught below, and returns false.
    /// </summary>
    public override bool RestoreEvent(string filePath)
    {
      try
      {
        GridEvent selectedEvent = null;
        foreach (var eve in GridEvents)
        {
          if (eve.FilePath == filePath)
          {
            selectedEvent = eve;
            break;
          }
        }
        if (selectedEvent == null)
        {
          throw new Exception("Can't find an event for the path: " + filePath);
        }

        var entry = GoogleGridEventJson.ParseEvent(selectedEvent.FilePath, selectedEvent.IsFileEnrcypted);
        if (entry == null)
        {
          return false;
        }
        // A cancelled backup is switched to confirmed, so the imported copy is active.
        if (entry.Status == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventStatus.Cancelled))
        {
          entry.Status = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventStatus.Confirmed);
        }
        var targetCal = GetTargetCal(entry);

        // newUid is shared by reference. The first FixParticipants call generates it, and the
        // children reuse it, so the parent and its occurrences get one iCalUID.
        string newUid = null;
        FixParticipants(entry, ref newUid, targetCal);
        // Id and ETag are cleared so the server assigns new ones.
        entry.Id = null;
        entry.ETag = null;

        var childEvents = new List<KeyValuePair<Event, KeyValuePair<DateTime, bool>>>();
        foreach (var childEvent in selectedEvent.ChildEvents)
        {
          var chEvent = GoogleGridEventJson.ParseEvent(childEvent.FilePath, childEvent.IsFileEnrcypted);
          if (chEvent == null)
          {
            continue;
          }
          // Children without RecurringEventId are skipped. Each kept child is paired with its
          // original start and whether that start is date-only.
          if (chEvent.RecurringEventId != null)
          {
            childEvents.Add(new KeyValuePair<Event, KeyValuePair<DateTime, bool>>(chEvent, new KeyValuePair<DateTime, bool>(GoogleCalendarHelper.GetEventTime(chEvent.OriginalStartTime), !string.IsNullOrEmpty(chEvent.OriginalStartTime.Date))));

            FixParticipants(chEvent, ref newUid, targetCal);

            chEvent.Id = null;
          }
        }
        // The parent is imported synchronously first because the children need its new Id.
        var parentEvent = _service.Events.Import(entry, targetCal).Execute();

        var batchReq = new BatchRequest(_service);
        foreach (var childEvent in childEvents)
        {
          var evKey = childEvent.Key;
          evKey.RecurringEventId = parentEvent.Id;
          evKey.ETag = null;
          CalendarBaseServiceRequest<Event> req;
          // Children with attendees go through Import, and the others go through Insert.
          if (evKey.Attendees != null && evKey.Attendees.Count > 0)
          {
            req = _service.Events.Import(childEvent.Key, targetCal);
          }
          else
          {
            req = _service.Events.Insert(childEvent.Key, targetCal);
          }
          // The callback only logs per-item errors, so a failed child still leaves the method
          // returning true. The SYNC extended property is read only for the log text.
          batchReq.Queue<Event>(req, (respEvent, error, i, message) =>
            {
              var unid = GoogleCalendarHelper.GetExtendedProperty(childEvent.Key, "SYNC");
              if (error != null)
              {
                _log.WarnFormat("Can't restore event (BatchID: {0}, Unid: {1}): {2} ({3})", i, unid, error.Message, error.Code);
              }
            });
        }
        batchReq.ExecuteAsync().Wait();
        return true;
      }
      catch (Exception exc)
      {
        _log.ErrorFormat("Can't restore Google event: {0}", exc.Message);
        return false;
      }
    }

    /// <summary>
    /// Applied only when the event has an attendee list. Group-calendar attendees are collected
    /// first and removed after the loop, because removing during foreach would throw. The target
    /// calendar is then added as an accepted organizer attendee. newUid takes a form like
    /// "12345_67890_AweSync".
    /// </summary>
    private void FixParticipants(Event entry, ref string newUid, string calId)
    {
      // fixing participants
      if (entry.Attendees != null)
      {
        var listForRemove = new List<EventAttendee>();
        foreach (var entryAttendee in entry.Attendees)
        {
          // delete group collaborators
          if (entryAttendee.Email != null && entryAttendee.Email.EndsWith("@group.calendar.google.com", StringComparison.CurrentCultureIgnoreCase))
          {
            listForRemove.Add(entryAttendee);
          }
        }
        foreach (var item in listForRemove)
        {
          entry.Attendees.Remove(item);
        }

        entry.ICalUID = null;

        var attendee = new EventAttendee
        {
          Email = calId,
          ResponseStatus = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventAttendeeStatus.Accepted),
        };
        GoogleCalendarHelper.SetEventRelation(attendee, GoogleCalendarHelper.EventUserReleation.Organizer);
        entry.Attendees.Add(attendee);
      }

      if (string.IsNullOrEmpty(newUid))
      {
        newUid = _rnd.Next() + "_" + _rnd.Next() + "_AweSync";
      }

      // setting new UID -> changing even owner
      entry.ICalUID = newUid;
      entry.PrivateCopy = true;
      entry.Organizer = new Event.OrganizerData
      {
        Email = calId,
      };
    }

    /// <summary>
    /// Uses the calendar stored in the CalID extended property while it is still in the loaded
    /// list. Otherwise it uses the default calendar, and throws if none is set.
    /// </summary>
    private string GetTargetCal(Event entry)
    {
      // Get instance calendar
      var calId = GoogleCalendarHelper.GetExtendedProperty(entry, "CalID");
      if (string.IsNullOrEmpty(calId) || !_cals.ContainsCalendar(calId))
      {
        var defCal = _cals.GetDefaultCal();
        if (defCal == null)
        {
          throw new AweSyncLib.AwesyncException("Default calendar is not set", "");
        }
        calId = defCal.CalId;
      }
      return calId;
    }
  }
}
