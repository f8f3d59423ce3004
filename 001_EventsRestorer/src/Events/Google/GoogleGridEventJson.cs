/*
 * Builds a grid event from a backed-up Calendar API v3 event stored as JSON, either plain or
 * encrypted and gzipped. Summary, Id and Start map directly, and RecurringEventId marks an
 * exception occurrence through ParentId. Only an RRULE UNTIL sets DateLast. Otherwise DateLast is
 * the event's end, or its start when there is no end. GoogleRestorer reuses ParseEvent to reload
 * the full event for import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using AweSyncLib;
using AweSyncLib.Calendar.Google.Utils;
using AweSyncLib.Utils;
using EventsRestorer.Events.Common;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Json;
using log4net;

namespace EventsRestorer.Events.Google
{
  internal class GoogleGridEventJson : GridEvent
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    private static readonly string[] _dateTimeFormats =
      new[]
      {
        "yyyyMMdd",
        "yyyyMMddTHHmmss",
        "yyyyMMddTHHmmssZ",
        "yyyyMMddTHH",
      };

    public GoogleGridEventJson(string filePath, bool isFileEncrypted)
    {
      FilePath = filePath;
      IsFileEnrcypted = isFileEncrypted;
      // The backup file's creation time stands in for the deletion time.
      DateDeleted = File.GetCreationTime(filePath);
      var gevent = ParseEvent(filePath, isFileEncrypted);

      Title = gevent.Summary;
      Id = gevent.Id;
      if (!string.IsNullOrEmpty(gevent.RecurringEventId))
      {
        ParentId = gevent.RecurringEventId;
      }
      if (gevent.Start != null)
      {
        DateStart = GoogleCalendarHelper.GetEventTime(gevent.Start);
      }
      ParseRrule(gevent.Recurrence);

      if (DateLast == DateTime.MinValue || DateLast == DateTime.MaxValue)
      {
        DateLast = gevent.End != null ? GoogleCalendarHelper.GetEventTime(gevent.End) : DateStart;
      }
    }

    /// <summary>
    /// Encrypted files are decrypted whole into memory, rewound so decompression starts at the
    /// first decrypted byte, then gunzipped. Disposing the GZipStream also disposes the memory
    /// stream.
    /// </summary>
    public static Event ParseEvent(string filePath, bool isFileEncrypted)
    {
      var js = new NewtonsoftJsonSerializer();
      // Opened for reading only, so read-only backups open too. Without a FileShare argument
      // others may only read the file while it is open.
      using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
      {
        if (isFileEncrypted)
        {
          var nonencrypted = new MemoryStream();
          RijndaelReHelper.Decrypt(stream, nonencrypted);
          nonencrypted.Position = 0;
          using (var ungzipStream = new GZipStream(nonencrypted, CompressionMode.Decompress))
          {
            return js.Deserialize<Event>(ungzipStream);
          }
        }
        return js.Deserialize<Event>(stream);
      }
    }

    /// <summary>
    /// Only lines starting with RRULE are read, and only their UNTIL part is used. For
    /// "RRULE:FREQ=WEEKLY;UNTIL=v", the value v is parsed into DateLast.
    /// </summary>
    private void ParseRrule(IList<string> rrules)
    {
      if (rrules == null)
      {
        return;
      }

      foreach (var str in rrules)
      {
        if (str.StartsWith("RRULE", StringComparison.CurrentCultureIgnoreCase))
        {
          string[] attrs;
          var rruleAr = GetValue(str, out attrs).Split(new [] {';'});
          foreach (var rrule in rruleAr)
          {
            if (rrule.StartsWith("UNTIL=", StringComparison.CurrentCultureIgnoreCase))
            {
              var eqIndex = rrule.IndexOf("=");
              var untilStr = rrule.Substring(eqIndex + 1);
              DateLast = ParseDateTime(untilStr);
            }
          }
        }
      }
    }

    /// <summary>
    /// Same rules as the XML event's parser. A rethrown failure propagates out of the constructor
    /// and out of ReadEventsToView.
    /// </summary>
    private static DateTime ParseDateTime(string s)
    {
      s = s.Trim();
      DateTimeStyles styles = (s.EndsWith("Z", StringComparison.InvariantCultureIgnoreCase) ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal);
      try
      {
        return DateTime.ParseExact(s, _dateTimeFormats, null, styles);
      }
      catch (Exception)
      {
        _log.WarnFormat(Lang.Log_GoogleDocRerurrCantParseDt, s);
        throw;
      }
    }

    /// <summary>
    /// Same splitting as the XML event's GetValue: the value is the text after the last colon, and
    /// attrs is the semicolon-led span before it.
    /// </summary>
    private static string GetValue(string str, out string[] attrs)
    {
      attrs = new string[0];
      var firstIdx = str.IndexOf(";");
      var lstIdx = str.LastIndexOf(":");
      if (lstIdx <= 0)
      {
        return "";
      }
      var res = str.Substring(lstIdx + 1);
      if (firstIdx > 0 && firstIdx < lstIdx)
      {
        var attrsStr = str.Substring(firstIdx, lstIdx - firstIdx);
        attrs = attrsStr.Split(new[] { ',' });
      }
      return res;
    }
  }
}
