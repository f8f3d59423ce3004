// Stand-in for the Google Contacts client (GData), whose service is gone: the classes and members
// that the callers use, backed by the account folder of the Google server stand-in,
// ApplicationData/GoogleStandIn/<user>/. A contact is a JSON file in contacts/; the groups are the
// JSON list in groups.json, for example [{"Id": "http://www.google.com/m8/feeds/groups/me/base/6", "Title": "Friends"}].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleStandIn;
using Newtonsoft.Json;

namespace Google.Contacts
{
    public class Contact
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public Name Name { get; } = new Name();
        public ContactEntry ContactEntry { get; } = new ContactEntry();
        public List<EMail> Emails { get; } = new List<EMail>();
        public List<IMAddress> IMs { get; } = new List<IMAddress>();
        public List<PhoneNumber> Phonenumbers { get; } = new List<PhoneNumber>();
        public List<StructuredPostalAddress> PostalAddresses { get; } = new List<StructuredPostalAddress>();
        public List<Organization> Organizations { get; } = new List<Organization>();
        public List<GroupMembership> GroupMembership { get; } = new List<GroupMembership>();
    }

    public class Group
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class ContactsRequest
    {
        private readonly string _account;

        public ContactsRequest(RequestSettings settings)
        {
            // Only the user is used here, to find a local account folder, where the real request
            // talks to Google's Contacts feed with these settings.
            _account = GoogleServer.AccountFolder(settings.User);
        }

        public ContactsService Service { get; set; }

        public Feed<Contact> GetContacts()
        {
            return new Feed<Contact>(new AtomFeed(Path.Combine(_account, "contacts")));
        }

        public Feed<Group> GetGroups()
        {
            return new Feed<Group>(new AtomFeed(Path.Combine(_account, "groups.json")));
        }

        /// <summary>
        /// Adds the entry to the feed, as a new file with a new id.
        /// </summary>
        public T Insert<T>(Feed<T> feed, T entry)
        {
            Directory.CreateDirectory(feed.AtomFeed.Path);
            // The entry is written as JSON under a random file name, and the very object passed in
            // is returned; the real Insert posts the entry and returns the server's copy with its
            // new id.
            File.WriteAllText(Path.Combine(feed.AtomFeed.Path, Guid.NewGuid().ToString("N") + ".json"), JsonConvert.SerializeObject(entry, Formatting.Indented));
            return entry;
        }
    }
}

namespace Google.GData.Client
{
    public class RequestSettings
    {
        public RequestSettings(string applicationName, string user, string password)
        {
            // The application name and password are ignored here.
            User = user;
        }

        public string User { get; }
        public bool AutoPaging { get; set; }
        public bool UseSSL { get; set; }
    }

    /// <summary>
    /// Where a feed lives: a folder of entry files, or one file that lists them all.
    /// </summary>
    public class AtomFeed
    {
        public AtomFeed(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class Feed<T>
    {
        public Feed(AtomFeed atomFeed)
        {
            AtomFeed = atomFeed;
        }

        public AtomFeed AtomFeed { get; }

        /// <summary>
        /// Every entry is read at once here, whatever AutoPaging says, where the real feed fetches
        /// its entries from the server.
        /// </summary>
        public IEnumerable<T> Entries =>
            File.Exists(AtomFeed.Path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(AtomFeed.Path))
            : Directory.Exists(AtomFeed.Path) ? Directory.GetFiles(AtomFeed.Path, "*.json").Select(f => JsonConvert.DeserializeObject<T>(File.ReadAllText(f))).ToList()
            : new List<T>();
    }
}

namespace Google.GData.Contacts
{
    public class ContactsService
    {
    }

    public class ContactEntry
    {
        public string Nickname { get; set; }
        public string Birthday { get; set; }
        public List<Event> Events { get; } = new List<Event>();
        public List<Relation> Relations { get; } = new List<Relation>();
        public List<UserDefinedField> UserDefinedFields { get; } = new List<UserDefinedField>();
        public List<Website> Websites { get; } = new List<Website>();
    }

    public class GroupMembership
    {
        public string HRef { get; set; }
    }

    public class Event
    {
        public string Relation { get; set; }
        public When When { get; set; }
    }

    public class Relation
    {
        public string Rel { get; set; }
        public string Value { get; set; }
    }

    public class UserDefinedField
    {
        public UserDefinedField(string value, string key)
        {
            Value = value;
            Key = key;
        }

        public string Value { get; }
        public string Key { get; }
    }

    public class Website
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }
}

namespace Google.GData.Extensions
{
    public class Name
    {
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
    }

    public class Organization
    {
        public string Rel { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class EMail
    {
        public EMail(string address, string rel)
        {
            Address = address;
            Rel = rel;
        }

        public string Address { get; }
        public string Rel { get; }
        public bool Primary { get; set; }
    }

    public class IMAddress
    {
        public IMAddress(string address)
        {
            Address = address;
        }

        public string Address { get; }
        public string Protocol { get; set; }
        public string Rel { get; set; }
    }

    public class PhoneNumber
    {
        public PhoneNumber(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public string Rel { get; set; }
    }

    public class StructuredPostalAddress
    {
        public string Rel { get; set; }
        public string FormattedAddress { get; set; }
    }

    public class When
    {
        public When(DateTime startTime, DateTime endTime, bool allDay)
        {
            StartTime = startTime;
            EndTime = endTime;
            AllDay = allDay;
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public bool AllDay { get; }
    }
}
