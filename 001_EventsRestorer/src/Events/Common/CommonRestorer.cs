/*
 * Base for restorers that read backed-up event files from two backup roots, group them into parent
 * events with child occurrences, and keep the displayable parents in GridEvents. The Google
 * subclass parses files in ReadEventsToView and passes the list to BuildTree, which appends to
 * GridEvents. GridEvents is never cleared, so each folder read adds to it. RestoreEvent is left to
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AweSyncLib;

namespace EventsRestorer.Events.Common
{
  abstract class CommonRestorer
  {
    protected string[] _rootPaths;
    protected Settings _settings;

    public List<GridEvent> GridEvents = new List<GridEvent>();

    /// <summary>
    /// One root sits beside the executable under Data and one under the user's application data
    /// folder; both end in Backup\Events.
    /// </summary>
    public CommonRestorer(Settings settings)
    {
      // two folders are actual for backup files
      _rootPaths = new []
      {
        Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Data"), "Backup\\Events"), // in the same folder where data from Data folder
        Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AweSync"), "Backup\\Events")  // AppData\AweSync
      };
      _settings = settings;
    }

    /// <summary>
    /// A missing folder is skipped without error, and only files directly in the folder are listed.
    /// </summary>
    public void ReadEvents(string eventsPath)
    {
      if (!Directory.Exists(eventsPath))
        return;

      var files = Directory.GetFiles(eventsPath);

      ReadEventsToView(files);
    }

    protected abstract void ReadEventsToView(string[] files);

    /// <summary>
    /// The passed list is modified in place. Events with an empty Id, or an Id already seen (first
    /// one wins), are dropped. Events with a ParentId are attached to that parent if it exists and
    /// are then removed, so orphaned occurrences vanish.
    /// </summary>
    public void BuildTree(List<GridEvent> events)
    {
      var eventsById = new Dictionary<string, GridEvent>();
      var removedEvents = new List<GridEvent>();

      foreach (var eve in events)
      {
        if (!string.IsNullOrEmpty(eve.Id) && !eventsById.ContainsKey(eve.Id))
        {
            eventsById.Add(eve.Id, eve);
        }
        else
        {
          removedEvents.Add(eve);
        }
      }

      foreach (var eve in events)
      {
        if (!string.IsNullOrEmpty(eve.ParentId))
        {
          removedEvents.Add(eve);
          if (eventsById.ContainsKey(eve.ParentId))
          {
            eventsById[eve.ParentId].AddChild(eve);
          }
        }
      }

      foreach (var eve in removedEvents)
      {
        if (events.Contains(eve))
        {
          events.Remove(eve);
        }
      }

      foreach (var eve in events)
      {
        eve.SortChilds();
        // After sorting, ChildEvents[0] is the earliest child. A parent with no start takes that
        // child's start. A parent still at MinValue is never shown.
        if (eve.DateStart == DateTime.MinValue && eve.ChildEvents.Count > 0)
        {
          eve.DateStart = eve.ChildEvents[0].DateStart;
        }

        if (eve.DateStart != DateTime.MinValue)
        {
          GridEvents.Add(eve);
        }
      }
    }

    public abstract bool RestoreEvent(string filePath);
  }
}
