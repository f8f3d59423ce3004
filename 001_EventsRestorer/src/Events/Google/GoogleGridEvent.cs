/*
 * Builds a grid event from a backed-up Atom XML entry. XPath lookups supply the title, the last
 * segment of the id, a canceled flag, the parent id of an exception occurrence and the start time.
 * The backup file's creation time stands in for the deletion time. Any recurrence text is then
 * scanned as iCalendar lines: DTSTART outside VTIMEZONE blocks replaces the start, and RRULE UNTIL
 * sets DateLast. Without UNTIL, DateLast falls back to the start. A recurrence date that fails to
 * parse throws out of the constructor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Xml;
using AweSyncLib;
using AweSyncLib.Utils;
using EventsRestorer.Events.Common;
using log4net;

namespace EventsRestorer.Events.Google
{
  class GoogleGridEvent : GridEvent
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

    public GoogleGridEvent(string filePath, bool isFileEnrcypted)
    {
      FilePath = filePath;
      IsFileEnrcypted = isFileEnrcypted;
      XmlDocument doc = new XmlDocument();
      doc.Load(filePath);
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
      nsmgr.AddNamespace("atom", "http://www.w3.org/2005/Atom");
      nsmgr.AddNamespace("gd", "http://schemas.google.com/g/2005");


      var xmlTitle = doc.SelectSingleNode("atom:entry/atom:title", nsmgr);
      if (xmlTitle != null)
      {
        Title = xmlTitle.InnerText;
      }

      var xmlId = doc.SelectSingleNode("atom:entry/atom:id", nsmgr);
      if (xmlId != null)
      {
        Id = xmlId.InnerText;
        // For an id ending in "/events/abc123", Id becomes "abc123". The pos > 0 test keeps an id
        // whose only slash is at index 0 unchanged.
        var pos = Id.LastIndexOf("/");
        if (pos > 0)
        {
          Id = Id.Substring(pos + 1);
        }
      }
      // check canceled
      if (doc.SelectSingleNode("atom:entry/gd:eventStatus[@value='http://schemas.google.com/g/2005#event.canceled']", nsmgr) != null)
      {
        IsCanceled = true;
      }

      var xmlParentId = doc.SelectSingleNode("atom:entry/gd:originalEvent/@id", nsmgr);
      var xmlOriginalStart = doc.SelectSingleNode("atom:entry/gd:originalEvent/gd:when/@startTime", nsmgr);
      // ParentId is set only when both the original event id and its start attribute are present.
      if (xmlParentId != null && xmlOriginalStart != null)
      {
        ParentId = xmlParentId.InnerText;
        DateTime.Parse(xmlOriginalStart.Value);
      }

      var xmlDt = doc.SelectSingleNode("atom:entry/gd:when/@startTime", nsmgr);
      if (xmlDt != null)
      {
        // DateTime.Parse uses the current culture and converts a string with an offset to local
        // time.
        DateStart = DateTime.Parse(xmlDt.InnerText);
      }
      var xmlRrule = doc.SelectSingleNode("atom:entry/gd:recurrence", nsmgr);
      if (xmlRrule != null)
      {
        Rrule = xmlRrule.InnerText;
      }
      DateDeleted = File.GetCreationTime(filePath);

      // This runs after gd:when is read, so a DTSTART in the recurrence overrides that start.
      ParseRrule();
      if (DateLast == DateTime.MinValue || DateLast == DateTime.MaxValue)
      {
        DateLast = DateStart;
      }
    }

    private void ParseRrule()
    {
      if (string.IsNullOrEmpty(Rrule))
      {
        return;
      }
      // Lines are split on CRLF only. Empty entries are dropped, so every remaining line has at
      // least one character.
      var lines = Rrule.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      var skipTz = false;
      for (var i = 0; i < lines.Length; i++)
      {
        // Appends any following space-prefixed continuation lines onto lines[i] before it is
        // tested.
        FixArray(i, ref lines);
        if (lines[i].StartsWith("BEGIN:", StringComparison.CurrentCultureIgnoreCase))
        {
          string[] attrs;
          if (string.Compare(GetValue(lines[i], out attrs), "VTIMEZONE") == 0)
          {
            skipTz = true;
          }
        }
        // The END:VTIMEZONE line clears the flag and is then tested below, but matches neither
        // DTSTART nor RRULE.
        if (lines[i].StartsWith("END:", StringComparison.CurrentCultureIgnoreCase))
        {
          string[] attrs;
          if (string.Compare(GetValue(lines[i], out attrs), "VTIMEZONE") == 0)
          {
            skipTz = false;
          }
        }

        // skipp all the TIMEZONE stuff
        if (skipTz)
        {
          continue;
        }

        if (lines[i].StartsWith("DTSTART", StringComparison.CurrentCultureIgnoreCase))
        {
          string[] attrs;
          var startDt = GetValue(lines[i], out attrs);
          DateStart = ParseDateTime(startDt);
        }
        else if (lines[i].StartsWith("RRULE", StringComparison.CurrentCultureIgnoreCase))
        {
          string[] attrs;
          // For "RRULE:FREQ=DAILY;COUNT=5", GetValue returns "FREQ=DAILY;COUNT=5". No part starts
          // with UNTIL=, so DateLast stays MinValue and later falls back to DateStart. If several
          // UNTIL parts appear, the last one wins.
          var rruleAr = GetValue(lines[i], out attrs).Split(new[] { ';' });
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
    /// A trailing Z selects AssumeUniversal, so the parsed UTC value is returned as local time;
    /// otherwise the value is taken as local. A null provider means the current culture is used.
    /// The value must match one of _dateTimeFormats exactly; on a mismatch the failure is logged
    /// and rethrown.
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
    /// Unfolds iCalendar continuation lines. For "RRULE:FREQ=WEEKLY;BY" followed by " DAY=MO",
    /// strs[i] becomes "RRULE:FREQ=WEEKLY;BYDAY=MO". Both parts are trimmed before joining. The
    /// continuation lines stay in the array, but their leading space keeps them from matching the
    /// line prefixes.
    /// </summary>
    private static void FixArray(int i, ref string[] strs)
    {
      for (var j = i; j < strs.Length - 1 && strs[j + 1].Substring(0, 1) == " "; j++)
      {
        strs[i] = strs[i].Trim() + strs[j + 1].Trim();
      }
    }

    /// <summary>
    /// Returns the text after the last colon, or "" when there is no colon or it is at index 0. If
    /// a semicolon comes before that colon, attrs gets the span between them, split on commas,
    /// including the leading semicolon. For "DTSTART;VALUE=DATE:x", the result is "x" and attrs is
    /// [";VALUE=DATE"].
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

    public bool IsCanceled;
    public DateTime OriginalStart = DateTime.MinValue;

    public string Rrule = "";
  }
}
