using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EventsRestorer;
using EventsRestorer.Events.Common;
using EventsRestorer.Events.Lotus;
using Xunit;

namespace Tests
{
    public class LotusEventsTests
    {
        private const string Lotus = "AweSync/Backup/Events/Lotus/";
        private static readonly XNamespace Dxl = "http://www.lotus.com/dxl";

        private static string Document(string unid, string subject, string dates, string parent = null)
        {
            return "<?xml version='1.0'?><!DOCTYPE document SYSTEM 'xmlschemas/domino_8_5_3.dtd'><document xmlns='http://www.lotus.com/dxl'"
                + (parent == null ? "" : " parent='" + parent + "'") + "><noteinfo unid='" + unid + "'/>"
                + "<item name='Subject'><text>" + subject + "</text></item><item name='CalendarDateTime'>" + dates + "</item></document>";
        }

        /// <summary>
        /// A series with one exception, an encrypted series, an orphan exception and a second copy of the first series.
        /// </summary>
        private static void WriteBackups(Sandbox box)
        {
            box.Write(Lotus + "weekly.dxl", Document("A1", "Weekly", "<datetimelist><datetime>20161129T171500,00-05</datetime><datetime>20161122T171500,00-05</datetime></datetimelist>"));
            box.Write(Lotus + "weekly-copy.dxl", Document("A1", "Weekly", "<datetime>20161122T171500,00-05</datetime>"));
            box.Write(Lotus + "moved.dxl", Document("A2", "Moved", "<datetime>20161130T090000,00-05</datetime>", "A1"));
            box.Write(Lotus + "orphan.dxl", Document("C2", "Orphan", "<datetime>20140101T090000,00-05</datetime>", "C1"));
            box.Write(Lotus + "secret.dxlx", Document("B1", "Secret", "<datetime>20151001T100000,00+02</datetime>"), encrypted: true);
        }

        private static List<GridEvent> Choose(MainEventsRestForm form, int environment)
        {
            Sandbox.Get<ComboBox>(form, "EventsType").SelectedIndex = environment;
            return (List<GridEvent>)Sandbox.Get<DataGridView>(form, "eventsGridView").DataSource;
        }

        [Fact]
        public void WindowStartsWithItsVersionAndSelectEmptiesTheGrid()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                form.Show();
                Assert.Equal("AweSync Events Restorer " + typeof(MainEventsRestForm).Assembly.GetName().Version, form.Text);
                Assert.NotEmpty(Choose(form, 1));
                Assert.Empty(Choose(form, 0));
                Assert.Equal(0, Sandbox.Get<DataGridView>(form, "eventsGridView").Rows.Count);
            }
        }

        [Fact]
        public void LotusNotesListsTheSeriesByStartWithTheirExceptions()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                form.Show();
                List<GridEvent> rows = null;
                // Another program that reads a backup does not keep it from being listed.
                using (File.OpenRead(Path.Combine(box.Root, Lotus + "secret.dxlx")))
                    Sandbox.Answer(form, () => rows = Choose(form, 1));

                Assert.Equal(new[] { "Secret", "Weekly" }, rows.Select(row => row.Title));
                Assert.True(rows[0].IsFileEnrcypted);
                Assert.Equal(new DateTimeOffset(2015, 10, 1, 10, 0, 0, TimeSpan.FromHours(2)).LocalDateTime, rows[0].DateStart);
                Assert.Equal("Moved", Assert.Single(rows[1].ChildEvents).Title);
            }
        }

        [Fact]
        public void RestoreEventsImportsTheTickedSeriesAndTheirExceptionsAsResponses()
        {
            using (var box = new Sandbox())
            using (var form = new MainEventsRestForm())
            {
                WriteBackups(box);
                form.Show();
                Choose(form, 1);
                var grid = Sandbox.Get<DataGridView>(form, "eventsGridView");

                Sandbox.Click(form, "SelectAll");
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(true, row.Cells["CbCol"].Value));
                using (File.OpenRead(Path.Combine(box.Root, Lotus + "secret.dxlx")))
                    Sandbox.Click(form, "RestoreEvents");
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(false, row.Cells["CbCol"].Value));

                var docs = Directory.GetFiles(Path.Combine(box.Root, "AweSync/MailDb")).Select(XElement.Load).ToList();
                string Item(XElement doc, string name) => doc.Elements(Dxl + "item").Single(i => (string)i.Attribute("name") == name).Value;
                string Unid(XElement doc) => (string)doc.Element(Dxl + "noteinfo").Attribute("unid");
                Assert.Equal(new[] { "Moved", "Secret", "Weekly" }, docs.Select(doc => Item(doc, "Subject")).OrderBy(s => s));
                var weekly = docs.Single(doc => Item(doc, "Subject") == "Weekly");
                var moved = docs.Single(doc => Item(doc, "Subject") == "Moved");
                Assert.NotEqual("A1", Unid(weekly));
                Assert.Equal(Unid(weekly), Item(weekly, "ApptUNID"));
                Assert.Equal(Unid(weekly), (string)moved.Attribute("parent"));
                Assert.Equal(Unid(weekly), Item(moved, "ApptUNID"));
            }
        }

        [Fact]
        public void EarliestParsableCalendarDateIsTheStart()
        {
            using (var box = new Sandbox())
            {
                var list = box.Write("list.dxl", Document("L", "List", "<datetimelist><datetime>20161129T171500,00-05</datetime><datetime>20161122T171500,00-05</datetime></datetimelist>"));
                var plain = box.Write("plain.dxl", Document("P", "Plain", "<datetime>not a date</datetime><datetime>20161122T171500,00-05</datetime>"));
                var none = box.Write("none.dxl", Document("N", "None", "<datetime>20161122</datetime>"));
                var start = new DateTimeOffset(2016, 11, 22, 17, 15, 0, TimeSpan.FromHours(-5)).LocalDateTime;

                Assert.Equal(start, new LotusGridEvent(list, false).DateStart);
                Assert.Equal(start, new LotusGridEvent(plain, false).DateStart);
                Assert.Equal(DateTime.MinValue, new LotusGridEvent(none, false).DateStart);
            }
        }
    }
}
