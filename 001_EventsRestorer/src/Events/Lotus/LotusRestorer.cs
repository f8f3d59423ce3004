/*
 * Lists Lotus backup files and writes them back into the user's mail database. The constructor
 * opens the database and reads the "Lotus" subfolder of every root path; ReadEventsToView turns
 * matching files into LotusGridEvent objects and hands them to BuildTree. RestoreEvent imports the
 * chosen file's DXL as a new note, then imports each child event, makes it a response to that
 * note, and stamps both with the same ApptUNID. Dispose releases the database.
 */
using AweSyncLib;
using AweSyncLib.Domino;
using AweSyncLib.Utils;
using EventsRestorer.Events.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace EventsRestorer.Events.Lotus
{
    class LotusRestorer : CommonRestorer, IDisposable
    {
        /// <summary>
        /// Opened in the constructor, used by every import, and released in Dispose.
        /// </summary>
        NotesDatabase _lotusDb;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusRestorer));

        public LotusRestorer(Settings settings)
            : base(settings)
        {
            // The database must be opened before events are read, because restoring later depends
            // on it.
            _lotusDb = LotusHelper.OpenMailDatabase(_settings);
            foreach (string path in this._rootPaths)
            {
                this.ReadEvents(Path.Combine(path, "Lotus"));
            }
        }

        protected override void ReadEventsToView(string[] files)
        {
            // Maps each accepted extension to whether the file is encrypted; files with any other
            // extension are skipped.
            Dictionary<string, bool> extentions = new Dictionary<string, bool>();
            extentions.Add(".dxlx", true);
            extentions.Add(".dxl", false);

            List<GridEvent> evts = new List<GridEvent>();
            foreach (string name in files)
            {
                foreach (var ext in extentions)
                {
                    // The comparison ignores case, so "EVENT.DXLX" matches ".dxlx" and is read as
                    // encrypted. GetExtension returns only the last extension, so "a.dxl.bak"
                    // gives ".bak" and is skipped.
                    if (String.Compare(Path.GetExtension(name), ext.Key, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        evts.Add(new LotusGridEvent(name, ext.Value));
                        break;
                    }
                }
            }

            this.BuildTree(evts);
        }

        public override bool RestoreEvent(string filePath)
        {
            try
            {
                // The event is looked up by exact, case-sensitive FilePath equality with the value
                // passed in.
                GridEvent evt = null;
                foreach (GridEvent grEvt in GridEvents)
                {
                    if (grEvt.FilePath == filePath)
                    {
                        evt = grEvt;
                        break;
                    }
                }

                using (var mainNoteDoc = CreateLotusDoc(_lotusDb, filePath))
                {
                    // The main note is stamped with its own UniversalID and saved before the
                    // children, so each child can point to it.
                    mainNoteDoc.ReplaceItemValue("ApptUNID", mainNoteDoc.UniversalID);
                    mainNoteDoc.Save(true, false, true);
                    foreach (GridEvent childEvt in evt.ChildEvents)
                    {
                        using (var childNote = CreateLotusDoc(_lotusDb, childEvt.FilePath))
                        {
                            // MakeResponse links the child under the main note, and the shared
                            // ApptUNID ties the series together.
                            childNote.MakeResponse(mainNoteDoc);
                            childNote.ReplaceItemValue("ApptUNID", mainNoteDoc.UniversalID);
                            childNote.Save(true, false, true);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false; notes already saved before the
                // failure stay in the database.
                _log.ErrorFormat("Can't restore Lotus event: {0}", ex.Message);
                return false;
            }
        }

        private static NotesDocument CreateLotusDoc(NotesDatabase lotusDb, string filePath)
        {
            string dxlStr = "";
            try
            {
                using (var dxlImporter = NotesSession.Current.CreateDXLImporter())
                {
                    var ext = Path.GetExtension(filePath);
                    // Files whose extension is 5 or more characters long and ends in 'x' or 'X'
                    // are decrypted. ".dxlx" qualifies, while ".dxl" has 4 characters and is read
                    // as plain text.
                    if (ext.Length >= 5 && char.ToLowerInvariant(ext[ext.Length - 1]) == 'x')
                        dxlStr = DecryptFile(filePath);
                    else
                        dxlStr = File.ReadAllText(filePath);
                    // The DXL is imported into the database, and the first imported note id is
                    // used to fetch the new document; a missing document raises an error.
                    dxlImporter.Import(dxlStr, lotusDb);
                    var unid = dxlImporter.GetFirstImportedNoteId();
                    var doc = lotusDb.GetDocumentByID(unid);
                    if (doc == null)
                        throw new AwesyncException("Can't find imported Lotus document. NoteID: " + unid, "");
                    return doc;
                }
            }
            catch (Exception ex)
            {
                // The DXL text is logged before rethrowing; it is still empty when reading the
                // file failed.
                _log.ErrorFormat("Can't create Lotus doc by DXL: {0}. Path: {1} \nDXL: {2}", ex.Message, filePath, dxlStr);
                throw ex;
            }
        }

        private static string DecryptFile(string filePath)
        {
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The same decrypt, rewind and decompress steps as in LotusGridEvent, but the
                // result is returned as text for the importer.
                var stream = new MemoryStream();
                RijndaelReHelper.Decrypt(fileStream, stream);
                stream.Position = 0;
                using (var gz = new GZipStream(stream, CompressionMode.Decompress, false))
                {
                    StreamReader reader = new StreamReader(gz);
                    return reader.ReadToEnd();
                }
            }
        }

        public void Dispose()
        {
            if (_lotusDb != null)
                _lotusDb.Dispose();
        }
    }
}
