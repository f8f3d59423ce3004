/*
 * Builds one grid row from a backed-up Lotus calendar document stored as DXL XML, either plain or
 * encrypted and gzipped. The constructor does all the work: it loads the file into an XmlDocument,
 * reads the note id, parent id and subject with namespace-qualified XPath, and takes DateDeleted
 * from the file's creation time. It then parses every CalendarDateTime entry and uses the earliest
 * one as DateStart.
 */
using AweSyncLib.Utils;
using EventsRestorer.Events.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace EventsRestorer.Events.Lotus
{
    class LotusGridEvent : GridEvent
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusGridEvent));
        public string Ref = "";
        /// <summary>
        /// Holds every calendar datetime that parsed, sorted ascending by the constructor, so index
        /// 0 is the value copied to DateStart.
        /// </summary>
        public List<DateTime> CalDateTimes = new List<DateTime>();

        /// <summary>
        /// Errors from opening, decrypting or loading the file are not caught here, so they reach
        /// the code that builds the event.
        /// </summary>
        public LotusGridEvent(string filePath, bool isFileEncrypted)
        {
            FilePath = filePath;
            IsFileEnrcypted = isFileEncrypted;

            XmlReaderSettings stReaderSettings = new XmlReaderSettings();
            // A null resolver stops external DTDs and entities from being fetched, even though DTD
            // parsing itself stays allowed.
            stReaderSettings.XmlResolver = null;
            stReaderSettings.DtdProcessing = DtdProcessing.Parse;
            var doc = new XmlDocument();
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                if (isFileEncrypted)
                {
                    var stream = new MemoryStream();
                    RijndaelReHelper.Decrypt(fileStream, stream);
                    // Decrypt leaves the memory stream positioned at its end, so it must be
                    // rewound before GZip can read the data from the start.
                    stream.Position = 0;
                    using (var gz = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        var reader = XmlReader.Create(gz, stReaderSettings);
                        doc.Load(reader);
                    }
                }
                else
                {
                    var reader = XmlReader.Create(fileStream, stReaderSettings);
                    doc.Load(reader);
                }
            }
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("dxl", "http://www.lotus.com/dxl");
            // Nodes that are missing leave Id, ParentId and Title at whatever the base class
            // holds.
            var idNode = doc.SelectSingleNode("dxl:document/dxl:noteinfo/@unid", nsmgr);
            if (idNode != null)
                this.Id = idNode.InnerText;
            var parentNode = doc.SelectSingleNode("dxl:document/@parent", nsmgr);
            if (parentNode != null)
                this.ParentId = parentNode.InnerText;
            var titleNode = doc.SelectSingleNode("dxl:document/dxl:item[@name='Subject']/dxl:text", nsmgr);
            if (titleNode != null)
                this.Title = titleNode.InnerText;
            // DateDeleted is the backup file's creation time on disk, not a value from the XML.
            DateDeleted = File.GetCreationTime(filePath);

            //<item name="CalendarDateTime"><datetimelist><datetime>20161122T171500,00-05</datetime></datetimelist></item>
            var calDateTimes = doc.SelectNodes("dxl:document/dxl:item[@name='CalendarDateTime']/dxl:datetime", nsmgr);
            // i dont know difference between these 2 versions of xml, but fist one working ine some cases, second one - in other
            if (calDateTimes == null || calDateTimes.Count <= 0)
                calDateTimes = doc.SelectNodes("dxl:document/dxl:item[@name='CalendarDateTime']/dxl:datetimelist/dxl:datetime", nsmgr);
            if (calDateTimes != null)
            {
                for (int i = 0; i < calDateTimes.Count; i++)
                {
                    var dtNode = calDateTimes.Item(i);
                    if (dtNode != null && String.Compare(dtNode.LocalName, "datetime", true) == 0)
                    {
                        DateTime dt = DateTime.MinValue;
                        try
                        {
                            // The text is date and time digits, a comma, two fraction digits and a
                            // signed two-digit hour offset such as -05; because an offset is
                            // present, the result is adjusted to local time.
                            dt = DateTime.ParseExact(dtNode.InnerText, "yyyyMMdd'T'HHmmss','ffzz", null, System.Globalization.DateTimeStyles.AssumeLocal);
                        }
                        catch (Exception ex)
                        {
                            _log.WarnFormat("Can't parse start date: {0}, dt: {1}", ex.Message, dtNode.InnerText);
                        }
                        // A failed parse leaves MinValue, so that entry is dropped instead of
                        // added.
                        if (dt != DateTime.MinValue)
                            CalDateTimes.Add(dt);
                    }
                }
            }
            // Without any parsed dates, DateStart keeps its default value.
            CalDateTimes.Sort();
            if (CalDateTimes.Count > 0)
                this.DateStart = CalDateTimes[0];
        }
    }
}
