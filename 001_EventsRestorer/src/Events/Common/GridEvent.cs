/*
 * Row model for one backed-up event: its file, identity, dates and the child occurrences that
 * CommonRestorer.BuildTree groups under it. ParentId defaults to empty, so a parent passes
 * BuildTree's IsNullOrEmpty check.
 */
using System;
using System.Collections.Generic;

namespace EventsRestorer.Events.Common
{
  public class GridEvent
  {
    public GridEvent()
    {
    }

    public string ParentId = "";

    public string FilePath { get; set; }

    public string Id { get; set; }

    public bool CbCol { get; set; }
    public DateTime DateStart { get; set; }

    private DateTime _dateLast = DateTime.MinValue;
    public DateTime DateLast { get { return _dateLast; } set { _dateLast = value; } }
    public string Title { get; set; }

    public DateTime DateDeleted { get; set; }

    public List<GridEvent> ChildEvents = new List<GridEvent>();
    public bool IsFileEnrcypted { get; set; }

    public void AddChild(GridEvent gridEvent)
    {
      ChildEvents.Add(gridEvent);
    }

    /// <summary>
    /// Orders children by ascending DateStart. List.Sort is not stable, so children with equal
    /// starts may change order.
    /// </summary>
    public void SortChilds()
    {
      ChildEvents.Sort((event1, event2) =>
      {
        if (event1.DateStart < event2.DateStart)
        {
          return -1;
        }
        if (event1.DateStart > event2.DateStart)
        {
          return 1;
        }
        return 0;
      });
    }
  }
}
