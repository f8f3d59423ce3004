/*
 * Restorer rebuilds Google Contacts entries from local backup files under the AweSync\Contacts
 * folder in the user's application data, and lists them as grid rows for selective re-upload. The
 * constructor's order is required. It first authorizes and creates the ContactsRequest. It then
 * fetches the account's current contacts to collect the display names already present, and creates
 * the GroupsEngine that group parsing consults. Only after that does it parse every backup file
 * and build the GridContact rows. Files ending in .xmlx are decrypted and gunzipped before XML
 * parsing, while .xml files are parsed directly. RestoreContact looks up a parsed contact by its
 * file path and inserts it into the fetched feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Contacts;
using Google.GData.Client;
using AweSyncLib;
using Google.GData.Contacts;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Globalization;
using Google.GData.Extensions;
using AweSyncLib.Utils;
using System.IO.Compression;
using AweSyncLib.Google.Service;
using System.Threading;
using Google.Apis.Services;

namespace AweSyncContactsRestorer
{
    public class Restorer
    {
        private readonly Form _parentForm;
        private readonly Settings _settings;
        private List<Contact> _contacts;
        /// <summary>
        /// Filled together with _contactsDictByPath in GetContactsFromFiles, one entry per backup
        /// file; SetGridData reads this one, RestoreContact the other.
        /// </summary>
        private Dictionary<Contact, string> _contactsDictByCon;
        private Dictionary<string, Contact> _contactsDictByPath;
        /// <summary>
        /// Display names of contacts already in the account; a backup whose display name appears
        /// here starts unchecked in the grid.
        /// </summary>
        private List<string> _prevContacts;
        /// <summary>
        /// Wraps the AtomFeed fetched in GetPrevContacts and serves as the target feed for every
        /// Insert in RestoreContact.
        /// </summary>
        private Feed<Contact> _feed;
        private ContactsRequest _contReq;
        /// <summary>
        /// Static because the static AddContactGroup reads it while parsing; constructing another
        /// Restorer replaces it for all instances.
        /// </summary>
        private static GroupsEngine _groups;
        public List<GridContact> GridContacts = new List<GridContact>();

        public Restorer(Form parentForm)
        {
            _parentForm = parentForm;
             _settings = new Settings(false);
            InitService();

            // Needs _contReq from InitService, and must run before SetGridData, which reads
            // _prevContacts.
            GetPrevContacts(_contReq);

            // Must precede GetAllContacts, because AddContactGroup checks memberships against
            // _groups.GroupsIds while each file is parsed.
            _groups = new GroupsEngine(_contReq, _settings);

            _contacts = GetAllContacts(out _contactsDictByCon, out _contactsDictByPath);

            SetGridData();
        }

        internal void InitService()
        {
            try
            {
                var initializer = GoogleAuthHelper.CreateServiceInitiator(_settings, false, false, CancellationToken.None, null, null, _parentForm);
                _contReq = AweSyncLib.Contacs.ContactsEngine.CreateContactRequest(_settings, initializer);
            }
            finally
            {
                // Runs even when authorization throws, so the form is brought back to the front
                // before the exception propagates to the caller.
                FocusCurrentWindow(_parentForm);
            }
        }

        /// <summary>
        /// Setting TopMost on and then off raises the form above other windows without leaving it
        /// pinned on top, and Activate then gives it focus.
        /// </summary>
        public static void FocusCurrentWindow(Form form)
        {
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }

        private static List<Contact> GetAllContacts(out Dictionary<Contact, string> contactsDict, out Dictionary<string, Contact> contactsDictByPath)
        {
            // Directory.GetDirectories in FindFiles throws DirectoryNotFoundException if this
            // folder does not exist, which aborts the constructor.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                       "AweSync\\Contacts");

            var files = FindFiles(path);

            return GetContactsFromFiles(files, out contactsDict, out contactsDictByPath);
        }

        private static List<Contact> GetContactsFromFiles(Dictionary<string, bool> files, out Dictionary<Contact, string> contactsDict, out Dictionary<string, Contact> contactsDictByPath)
        {
            List<Contact> list = new List<Contact>();
            contactsDict = new Dictionary<Contact, string>();
            contactsDictByPath = new Dictionary<string, Contact>();

            foreach (var item in files)
            {
                Contact contact = GetContactFromFiles(item.Key, item.Value);
                list.Add(contact);
                // Paths come from FindFiles's dictionary keys, so they are unique and the
                // path-keyed Add cannot collide.
                contactsDict.Add(contact, item.Key);
                contactsDictByPath.Add(item.Key, contact);
            }
            return list;
        }

        private static Contact GetContactFromFiles(string filePath, bool isFileEncrypted)
        {
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null; // 1.) to avoid resolving references to external files
            settings.DtdProcessing = DtdProcessing.Parse; // 2.) to process internal DTD

            // Create XML reader.
            XmlDocument xmlDoc = new XmlDocument();
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The encrypted layout is an encrypted gzip of the XML, so the file is first
                // decrypted whole into memory and only then decompressed.
                if (isFileEncrypted)
                {
                    using (var msd = new MemoryStream())
                    {
                        RijndaelReHelper.Decrypt(fileStream, msd);
                        // Decrypt leaves the position at the end of what it wrote; rewinding lets
                        // the GZipStream read from the first byte.
                        msd.Position = 0;

                        using (GZipStream zip = new GZipStream(msd, CompressionMode.Decompress, false))
                        {
                            XmlReader reader = XmlReader.Create(zip, settings);
                            xmlDoc.Load(reader);
                        }
                    }
                }
                else
                {
                    XmlReader reader = XmlReader.Create(fileStream, settings);
                    xmlDoc.Load(reader);
                }
            }

            var contact = new Contact();
            // Only element nodes among the document's top-level nodes are used (the XML
            // declaration and DTD are skipped), and only their direct children become fields.
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                if (node is XmlElement)
                {
                    foreach (XmlNode cChildNode in node.ChildNodes)
                    {
                        AddXmlNode(contact, cChildNode);
                    }
                }
            }

            return contact;
        }

        private static void AddXmlNode(Contact contact, XmlNode node)
        {
            if (node == null) return;

            // Matching uses the qualified name, so a field is read only when the file uses exactly
            // these prefixes ("gd:", "gContact:"), or none for title and content; any other
            // element is ignored.
            switch (node.Name)
            {
                case "gd:name":
                    AddContactName(contact, node);
                    break;
                case "gContact:nickname":
                    contact.ContactEntry.Nickname = node.InnerText;
                    break;
                case "gContact:birthday":
                    // Kept as the raw "when" string with no date parsing; it becomes null when the
                    // attribute is absent.
                    contact.ContactEntry.Birthday = GetAttr(node, "when");
                    break;
                case "gd:organization":
                    AddContactOrganization(contact, node);
                    break;
                case "gd:email":
                    AddContactEmail(contact, node);
                    break;
                case "gd:im":
                    AddContactIm(contact, node);
                    break;
                case "gd:phoneNumber":
                    AddContactPhone(contact, node);
                    break;
                case "gd:structuredPostalAddress":
                    AddContactPostAddr(contact, node);
                    break;
                case "gContact:event":
                    AddContactEvent(contact, node);
                    break;
                case "gContact:relation":
                    AddContactReleation(contact, node);
                    break;
                case "gContact:userDefinedField":
                    AddContactUserField(contact, node);
                    break;
                case "gContact:website":
                    AddContactWebSite(contact, node);
                    break;
                case "gContact:groupMembershipInfo":
                    AddContactGroup(contact, node);
                    break;
                case "title":
                    contact.Title = node.InnerText;
                    break;
                case "content":
                    contact.Content = node.InnerText;
                    break;
            }
        }

        private static void AddContactName(Contact contact, XmlNode node)
        {
            if (node == null) return;

            // If a child element repeats, the later value overwrites the earlier one.
            foreach (XmlNode childNote in node.ChildNodes)
            {
                switch (childNote.Name)
                {
                    case "gd:fullName":
                        {
                            contact.Name.FullName = childNote.InnerText;
                            break;
                        }
                    case "gd:givenName":
                        {
                            contact.Name.GivenName = childNote.InnerText;
                            break;
                        }
                    case "gd:familyName":
                        {
                            contact.Name.FamilyName = childNote.InnerText;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Organizations are merged by rel. For example, two gd:organization elements both with rel
        /// "work" fill one Organization, where the later orgName or orgTitle wins; an element
        /// without rel is dropped.
        /// </summary>
        private static void AddContactOrganization(Contact contact, XmlNode node)
        {
            string rel = null;
            foreach (XmlNode attr in node.Attributes)
            {
                if (attr.Name == "rel")
                {
                    rel = attr.Value;
                }
            }
            if (string.IsNullOrEmpty(rel)) return;

            Organization org = null;
            foreach (var item in contact.Organizations)
            {
                if (item.Rel == rel)
                {
                    org = item;
                    break;
                }
            }
            if (org == null)
            {
                org = new Organization();
                org.Rel = rel;
                contact.Organizations.Add(org);
            }

            foreach (XmlNode childNote in node.ChildNodes)
            {
                switch (childNote.Name)
                {
                    case "gd:orgName":
                        {
                            org.Name = childNote.InnerText;
                            break;
                        }
                    case "gd:orgTitle":
                        {
                            org.Title = childNote.InnerText;
                            break;
                        }
                }
            }
        }

        private static void AddContactEmail(Contact contact, XmlNode node)
        {
            string address = null;
            bool primary = false;
            string rel = null;

            foreach (XmlNode attr in node.Attributes)
            {
                switch (attr.Name)
                {
                    case "address":
                        address = attr.Value;
                        break;
                    case "primary":
                        // Only the exact lowercase string "true" marks the address primary; "True"
                        // or "1" leave it false.
                        primary = attr.Value == "true";
                        break;
                    case "rel":
                        rel = attr.Value;
                        break;
                }
            }

            // An email missing either its address or its rel is skipped rather than added
            // half-filled.
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(rel)) return;

            contact.Emails.Add(new EMail(address, rel) { Primary = primary });
        }

        private static void AddContactIm(Contact contact, XmlNode node)
        {
            string address = null;
            string protocol = null;
            string rel = null;

            foreach (XmlNode attr in node.Attributes)
            {
                switch (attr.Name)
                {
                    case "address":
                        address = attr.Value;
                        break;
                    case "protocol":
                        protocol = attr.Value;
                        break;
                    case "rel":
                        rel = attr.Value;
                        break;
                }
            }

            // All three attributes are required; an IM entry lacking any one is dropped.
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(protocol) || string.IsNullOrEmpty(rel)) return;

            contact.IMs.Add(new IMAddress(address) { Protocol = protocol, Rel = rel });
        }

        private static void AddContactPhone(Contact contact, XmlNode node)
        {
            string rel = GetAttr(node, "rel");
            string text = node.InnerText;

            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(text)) return;

            contact.Phonenumbers.Add(new PhoneNumber(text) { Rel = rel });
        }

        private static void AddContactPostAddr(Contact contact, XmlNode node)
        {
            string rel = GetAttr(node, "rel");
            // Only gd:formattedAddress is read, and if it repeats, the last one wins; other
            // structured parts of the address are not restored.
            string wheareAddr = null;

            foreach (XmlNode childNote in node.ChildNodes)
            {
                if (childNote.Name == "gd:formattedAddress")
                {
                    wheareAddr = childNote.InnerText;
                }
            }

            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(wheareAddr)) return;

            contact.PostalAddresses.Add(new StructuredPostalAddress() { Rel = rel, FormattedAddress = wheareAddr });
        }

        private static void AddContactEvent(Contact contact, XmlNode node)
        {
            string rel = GetAttr(node, "rel");
            DateTime time = DateTime.MinValue;

            foreach (XmlNode childNote in node.ChildNodes)
            {
                if (childNote.Name == "gd:when")
                {
                    // ParseExact accepts only the yyyy-MM-dd form, such as "2010-05-17"; any other
                    // text, or a missing startTime, throws and stops loading of all backups.
                    time = DateTime.ParseExact(GetAttr(childNote, "startTime"), "yyyy-MM-dd", null, DateTimeStyles.AdjustToUniversal);
                }
            }

            // DateTime.MinValue serves as a "no date found" marker, so an event with no gd:when
            // child, or with no rel, is skipped.
            if (string.IsNullOrEmpty(rel) || time == DateTime.MinValue) return;

            // Built as an all-day When whose end is DateTime.MinValue.
            contact.ContactEntry.Events.Add(new Event { Relation = rel, When = new When(time, DateTime.MinValue, true) });
        }

        private static void AddContactReleation(Contact contact, XmlNode node)
        {
            string rel = GetAttr(node, "rel");
            string value = node.InnerText;

            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(value)) return;

            contact.ContactEntry.Relations.Add(new Relation() { Rel = rel, Value = value });
        }

        private static void AddContactUserField(Contact contact, XmlNode node)
        {
            string key = GetAttr(node, "key");
            string value = GetAttr(node, "value");

            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) return;

            // The constructor receives the value first and the key second.
            contact.ContactEntry.UserDefinedFields.Add(new UserDefinedField(value, key));
        }

        private static void AddContactWebSite(Contact contact, XmlNode node)
        {
            string rel = GetAttr(node, "rel");
            string href = GetAttr(node, "href");

            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(href)) return;

            contact.ContactEntry.Websites.Add(new Website() { Rel = rel, Href = href });
        }

        private static void AddContactGroup(Contact contact, XmlNode node)
        {
            // A missing attribute becomes an empty string, and ToLower makes "True" and "TRUE"
            // count as deleted.
            var deleted = (GetAttr(node, "deleted") ?? "").ToLower();
            var groupId = GetAttr(node, "href");
            // Memberships pointing to a group not known to the account's GroupsEngine are dropped,
            // so a restored contact never references an unknown group.
            if (deleted == "true" || string.IsNullOrEmpty(groupId) || !_groups.GroupsIds.ContainsKey(groupId)) return;

            // Repeated hrefs in one backup produce a single membership.
            foreach (var item in contact.GroupMembership)
            {
                if (item.HRef == groupId)
                {
                    return;
                }
            }

            contact.GroupMembership.Add(new GroupMembership() { HRef = groupId });
        }

        /// <summary>
        /// Maps every backup file path under the folder, recursively, to whether it is encrypted;
        /// subfolders are collected first, then the folder's own files.
        /// </summary>
        private static Dictionary<string, bool> FindFiles(string path)
        {
            var tempFiles = new Dictionary<string, bool>();

            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                // GetDirectories returns rooted paths, so Path.Combine yields the subfolder path
                // itself.
                var subFiles = FindFiles(Path.Combine(path, folder));
                foreach (var item in subFiles)
                {
                    if (!tempFiles.ContainsKey(item.Key))
                    {
                        tempFiles.Add(item.Key, item.Value);
                    }
                }
            }

            // Order matters. A three-character pattern such as "*.xml" also matches ".xmlx" files,
            // so the encrypted pass runs first and the ContainsKey check stops the second pass
            // from relabelling those files as plain.
            var extentions = new Dictionary<string, bool> { { ".xmlx", true }, { ".xml", false } };
            foreach (var item in extentions)
            {
                var files = Directory.GetFiles(path, "*" + item.Key);
                foreach (string i in files)
                {
                    if (!tempFiles.ContainsKey(i))
                    {
                        tempFiles.Add(i, item.Value);
                    }
                }
            }
            return tempFiles;
        }

        /// <summary>
        /// Returns the value of the first attribute whose qualified name matches, or null when
        /// there is none.
        /// </summary>
        private static string GetAttr(XmlNode node, string name)
        {
            foreach (XmlNode attr in node.Attributes)
            {
                if (attr.Name == name)
                {
                    return attr.Value;
                }
            }
            return null;
        }

        private static ContactsRequest CreateContactRequest(Settings settings, ContactsService service)
        {
            var rs = new RequestSettings("AweSync", settings.GoogleUser, settings.GooglePasswd)
            {
                AutoPaging = true,
                UseSSL = settings.UseSsl
            };
            return new ContactsRequest(rs) { Service = service };
        }

        /// <summary>
        /// The display name is the Title, else the full name, else the first email address. A
        /// contact with none of these gets no grid row and cannot be chosen for restore.
        /// </summary>
        private void SetGridData()
        {
            foreach (var item in _contactsDictByCon)
            {
                var display = !string.IsNullOrEmpty(item.Key.Title)
                    ? item.Key.Title
                    : !string.IsNullOrEmpty(item.Key.Name.FullName)
                          ? item.Key.Name.FullName
                          : item.Key.Emails.Count > 0 ? item.Key.Emails[0].Address : null;

                if (!string.IsNullOrEmpty(display))
                {
                    // Comparison is by display string only: a backup named "Ann Lee" starts
                    // unchecked whenever any account contact shows "Ann Lee", even if it is a
                    // different person.
                    GridContacts.Add(new GridContact { Path = item.Value, CbColumn = !_prevContacts.Contains(display), ContactColumn = display });
                }
            }
        }

        private void GetPrevContacts(ContactsRequest contReq)
        {
            _prevContacts = new List<string>();

            var feed = contReq.GetContacts();
            _feed = new Feed<Contact>(feed.AtomFeed);

            foreach (Contact entry in feed.Entries)
            {
                // Uses the same precedence as SetGridData, so backup names and account names are
                // compared like for like.
                var t = !string.IsNullOrEmpty(entry.Title)
                    ? entry.Title
                    : !string.IsNullOrEmpty(entry.Name.FullName)
                          ? entry.Name.FullName
                          : entry.Emails.Count > 0 ? entry.Emails[0].Address : null;
                if (!string.IsNullOrEmpty(t) && !_prevContacts.Contains(t))
                    _prevContacts.Add(t);
            }
        }

        public void RestoreContact(string contPath)
        {
            // contPath must be a path taken from a GridContact row; an unknown path throws
            // KeyNotFoundException.
            var contact = _contactsDictByPath[contPath];
            _contReq.Insert(_feed, contact);
        }
    }

    /// <summary>
    /// One grid row: Path links back to RestoreContact, CbColumn is the initial checkbox state, and
    /// ContactColumn is the display name.
    /// </summary>
    public class GridContact
    {
        private string _path;
        private bool _cbColumn;
        private string _contactColumn;

        public string Path { get { return _path; } set { _path = value; } }
        public bool CbColumn { get { return _cbColumn; } set { _cbColumn = value; } }
        public string ContactColumn { get { return _contactColumn; } set { _contactColumn = value; } }
    }
}
