using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AweSyncLib;
using EventsRestorer;
using EventsRestorer.Events.Common;
using EventsRestorer.Events.Google;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class GoogleEventsTests
    {
        private const string Json = "AweSync/Backup/Events/GoogleJson/";
        private const string Team = "team@group.calendar.google.com";

        /// <summary>
        /// A cancelled series with an exception kept for a calendar the account has, a plain event
        /// with no calendar, and an encrypted one kept for a calendar the account has no more.
        /// </summary>
        private static void WriteBackups(Sandbox box)
        {
            Directory.CreateDirectory(Path.Combine(box.Account, "calendars", Team));
            box.Write(Json + "standup.json", @"{'id':'s1','status':'cancelled','summary':'Standup','start':{'dateTime':'2016-04-04T09:00:00Z'},
                'end':{'dateTime':'2016-04-04T09:15:00Z'},'recurrence':['RRULE:FREQ=DAILY;UNTIL=20160430T090000Z'],
                'attendees':[{'email':'" + Team + "'},{'email':'bob@example.com'}],'extendedProperties':{'private':{'CalID':'" + Team + "'}}}");
            box.Write(Json + "late.json", @"{'id':'s1_x','summary':'Late standup','recurringEventId':'s1','originalStartTime':{'dateTime':'2016-04-05T09:00:00Z'},
                'start':{'dateTime':'2016-04-05T10:00:00Z'},'end':{'dateTime':'2016-04-05T10:15:00Z'}}");
            box.Write(Json + "dentist.json", "{'id':'d1','summary':'Dentist','start':{'dateTime':'2016-03-01T10:00:00Z'},'end':{'dateTime':'2016-03-01T11:00:00Z'}}");
            box.Write(Json + "lunch.jsonx", "{'id':'l1','summary':'Lunch','start':{'date':'2016-05-02'},'end':{'date':'2016-05-03'},'extendedProperties':{'shared':{'CalID':'gone@example.com'}}}", encrypted: true);
        }

        [Fact]
        public void GoogleListsTheSeriesWithTheirExceptions()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                form.Show();
                // Another program that reads a backup does not keep it from being listed.
                using (File.OpenRead(Path.Combine(box.Root, Json + "dentist.json")))
                    Sandbox.Answer(form, () => Sandbox.Get<ComboBox>(form, "EventsType").SelectedIndex = 2);
                var rows = (List<GridEvent>)Sandbox.Get<DataGridView>(form, "eventsGridView").DataSource;

                Assert.Equal(new[] { "Dentist", "Standup", "Lunch" }, rows.Select(row => row.Title));
                Assert.Equal("Late standup", Assert.Single(rows[1].ChildEvents).Title);
                Assert.True(rows[2].IsFileEnrcypted);
            }
        }

        [Fact]
        public void RestoreImportsEachSeriesIntoItsCalendarAndLinksTheExceptions()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                var restorer = new GoogleRestorer(new Settings(false), form);
                restorer.InitService();
                Assert.All(restorer.GridEvents.ToList(), row => Assert.True(restorer.RestoreEvent(row.FilePath)));

                JObject[] Calendar(string id) => Directory.GetFiles(Path.Combine(box.Account, "calendars", id)).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();
                Assert.Equal(new[] { "Dentist", "Lunch" }, Calendar(Sandbox.User).Select(e => (string)e["summary"]).OrderBy(s => s));
                var team = Calendar(Team);
                var series = team.Single(e => (string)e["summary"] == "Standup");
                var late = team.Single(e => (string)e["summary"] == "Late standup");
                Assert.Equal(2, team.Length);
                Assert.Equal("confirmed", (string)series["status"]);
                Assert.NotEqual("s1", (string)series["id"]);
                Assert.Equal((string)series["id"], (string)late["recurringEventId"]);
                Assert.Equal((string)series["iCalUID"], (string)late["iCalUID"]);
                var organizer = Assert.Single(series["attendees"], a => (string)a["email"] == Team);
                Assert.True((bool)organizer["organizer"]);
                Assert.Equal(2, series["attendees"].Count());
            }
        }

        [Fact]
        public void GoogleIsSetUpAgainAfterASelectionThatFailed()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                // The server fails while a file stands where the primary calendar goes.
                var blocker = box.Write(Path.Combine(box.Account, "calendars", Sandbox.User), "");
                form.Show();
                var environments = Sandbox.Get<ComboBox>(form, "EventsType");
                Sandbox.Answer(form, () => environments.SelectedIndex = 2);
                File.Delete(blocker);
                environments.SelectedIndex = 0;
                environments.SelectedIndex = 2;
                Sandbox.Click(form, "SelectAll");
                Sandbox.Click(form, "RestoreEvents");

                Assert.Equal(2, Directory.GetFiles(Path.Combine(box.Account, "calendars", Sandbox.User)).Length);
            }
        }

        [Fact]
        public void LastDateIsTheUntilOfTheRuleElseTheEndElseTheStart()
        {
            using (var box = new Sandbox())
            {
                var until = box.Write("until.json", "{'id':'u','start':{'date':'2016-04-04'},'end':{'date':'2016-04-05'},'recurrence':['EXDATE:20160405','RRULE:FREQ=DAILY;UNTIL=20160430']}");
                var end = box.Write("end.json", "{'id':'e','start':{'date':'2016-04-04'},'end':{'date':'2016-04-05'}}");
                var start = box.Write("start.json", "{'id':'s','start':{'date':'2016-04-04'}}");

                Assert.Equal(new DateTime(2016, 4, 30), new GoogleGridEventJson(until, false).DateLast);
                Assert.Equal(new DateTime(2016, 4, 5), new GoogleGridEventJson(end, false).DateLast);
                Assert.Equal(new DateTime(2016, 4, 4), new GoogleGridEventJson(start, false).DateLast);
            }
        }
    }
}
