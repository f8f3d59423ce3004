// Stand-in for the Lotus Notes client (its session, DXL importer, databases and documents), which
// can't be had here. A mail database is a folder of DXL files, one a document, named by note id.
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace AweSyncLib.Domino
{
    public class NotesSession
    {
        public static NotesSession Current { get; } = new NotesSession();

        public NotesDatabase GetDatabase(string path)
        {
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("Database " + path + " has not been opened yet");
            return new NotesDatabase(path);
        }

        public NotesDXLImporter CreateDXLImporter()
        {
            return new NotesDXLImporter();
        }
    }

    public class NotesDXLImporter : IDisposable
    {
        private string _noteId;

        /// <summary>
        /// Stores the DXL document in the database as a new note, with a new note id and UNID.
        /// </summary>
        public void Import(string dxl, NotesDatabase database)
        {
            var xml = new XmlDocument();
            xml.Load(XmlReader.Create(new StringReader(dxl), new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }));
            _noteId = database.NewNoteId();
            var doc = new NotesDocument(Path.Combine(database.Folder, _noteId + ".dxl"), xml);
            doc.NoteInfo.SetAttribute("noteid", _noteId);
            doc.NoteInfo.SetAttribute("unid", Guid.NewGuid().ToString("N").ToUpperInvariant());
            doc.Save(true, false, true);
        }

        public string GetFirstImportedNoteId()
        {
            return _noteId;
        }

        public void Dispose()
        {
        }
    }

    public class NotesDatabase : IDisposable
    {
        public NotesDatabase(string folder)
        {
            Folder = folder;
        }

        internal string Folder { get; }

        internal string NewNoteId()
        {
            var id = Directory.GetFiles(Folder, "*.dxl").Length + 1;
            while (File.Exists(Path.Combine(Folder, id.ToString("X") + ".dxl")))
                id++;
            return id.ToString("X");
        }

        /// <summary>
        /// The document with that note id, or null when there is none.
        /// </summary>
        public NotesDocument GetDocumentByID(string noteId)
        {
            var path = Path.Combine(Folder, noteId + ".dxl");
            if (!File.Exists(path))
                return null;
            var xml = new XmlDocument { XmlResolver = null };
            xml.Load(path);
            return new NotesDocument(path, xml);
        }

        public void Dispose()
        {
        }
    }

    public class NotesDocument : IDisposable
    {
        private const string DxlNamespace = "http://www.lotus.com/dxl";
        private readonly string _path;
        private readonly XmlDocument _xml;

        internal NotesDocument(string path, XmlDocument xml)
        {
            _path = path;
            _xml = xml;
        }

        internal XmlElement NoteInfo
        {
            get
            {
                var info = _xml.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "noteinfo");
                return info ?? (XmlElement)_xml.DocumentElement.PrependChild(_xml.CreateElement("noteinfo", DxlNamespace));
            }
        }

        public string UniversalID => NoteInfo.GetAttribute("unid");

        /// <summary>
        /// Sets the item to one text value, adding the item when the document has none of that name.
        /// </summary>
        public void ReplaceItemValue(string name, string value)
        {
            var item = _xml.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "item" && e.GetAttribute("name") == name);
            if (item == null)
            {
                item = (XmlElement)_xml.DocumentElement.AppendChild(_xml.CreateElement("item", DxlNamespace));
                item.SetAttribute("name", name);
            }
            item.InnerXml = "";
            item.AppendChild(_xml.CreateElement("text", DxlNamespace)).InnerText = value;
        }

        /// <summary>
        /// Makes this document a response to the parent, as DXL keeps it: the parent's UNID in the
        /// document's parent attribute.
        /// </summary>
        public void MakeResponse(NotesDocument parent)
        {
            _xml.DocumentElement.SetAttribute("parent", parent.UniversalID);
        }

        public void Save(bool force, bool makeResponse, bool markRead)
        {
            _xml.Save(_path);
        }

        public void Dispose()
        {
        }
    }
}
