using System.Collections.Generic;
using Google.Contacts;

namespace AweSyncLib
{
    /// <summary>
    /// The account's contact groups, keyed by group id (the href that backups keep in
    /// gContact:groupMembershipInfo).
    /// </summary>
    public class GroupsEngine
    {
        public Dictionary<string, Group> GroupsIds { get; } = new Dictionary<string, Group>();

        public GroupsEngine(ContactsRequest contReq, Settings settings)
        {
            foreach (var group in contReq.GetGroups().Entries)
                GroupsIds[group.Id] = group;
        }
    }
}
