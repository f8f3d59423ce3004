/*
 * Runs the contacts restorer from end to end in a sandbox. Each test writes an account folder with
 * contacts and groups, then AweSync backups as Atom XML entries, and finally reads back the JSON
 * files that the restore adds to the account's contacts folder. The first test drives the window,
 * checking which rows are listed and which are ticked; the second calls Restorer directly to see
 * which backup fields are dropped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AweSyncContactsRestorer;
using ContactsRestorer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ContactsTests
    {
        /// <summary>
        /// The only group in groups.json; a backed-up membership is expected to survive only when
        /// it points here and is not marked deleted.
        /// </summary>
        private const string Friends = "http://www.google.com/m8/feeds/groups/me/base/6";

        /// <summary>
        /// Wraps the fields in an Atom entry that declares the gd and gContact namespaces the
        /// backup elements use.
        /// </summary>
        private static string Entry(string fields)
        {
            return "<entry xmlns='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005' xmlns:gContact='http://schemas.google.com/contact/2008'>" + fields + "</entry>";
        }

        /// <summary>
        /// An account with Ann and the Friends group; backups of Ann, of Bob in Friends and an unknown
        /// group, and of Carol, encrypted in a subfolder.
        /// </summary>
        private static void WriteAccountAndBackups(Sandbox box)
        {
            // The account already holds Ann, so her backup row should start unticked.
            box.Write(Path.Combine(box.Account, "contacts/ann.json"), "{'Title':'Ann'}");
            box.Write(Path.Combine(box.Account, "groups.json"), "[{'Id':'" + Friends + "','Title':'Friends'}]");
            box.Write("AweSync/Contacts/ann.xml", Entry("<title>Ann</title>"));
            box.Write("AweSync/Contacts/bob.xml", Entry("<gd:name><gd:fullName>Bob Jones</gd:fullName><gd:givenName>Bob</gd:givenName></gd:name>"
                + "<gd:email rel='work' address='bob@example.com' primary='true'/><gd:phoneNumber rel='mobile'>555 0100</gd:phoneNumber>"
                + "<gd:structuredPostalAddress rel='home'><gd:formattedAddress>1 Main St</gd:formattedAddress></gd:structuredPostalAddress>"
                + "<gContact:groupMembershipInfo href='" + Friends + "'/><gContact:groupMembershipInfo deleted='false' href='unknown'/>"));
            // Carol sits one folder deeper with the .xmlx extension and the encrypted flag, so
            // listing must reach subfolders and that kind of file.
            box.Write("AweSync/Contacts/2016/carol.xmlx", Entry("<gd:email rel='home' address='carol@example.com'/>"), encrypted: true);
        }

        private static List<JObject> Restored(Sandbox box)
        {
            // Every contact file except Ann's earlier one was added by the restore; each holds the
            // serialized Contact, so its keys are Contact property names.
            return Directory.GetFiles(Path.Combine(box.Account, "contacts")).Where(f => !f.EndsWith("ann.json"))
                .Select(f => JObject.Parse(File.ReadAllText(f))).ToList();
        }

        [Fact]
        public void WindowListsTheBackupsTickedWhereTheAccountLacksThemAndRestoresTheTicked()
        {
            using (var box = new Sandbox())
            using (var form = new MainContactsRestForm())
            {
                WriteAccountAndBackups(box);
                // Another program that reads a backup does not keep it from being listed.
                using (File.OpenRead(Path.Combine(box.Root, "AweSync/Contacts/2016/carol.xmlx")))
                    Sandbox.Answer(form, form.Show);
                var rows = (List<GridContact>)Sandbox.Get<DataGridView>(form, "contactsGridView").DataSource;
                // Carol has no name or title, so her row is expected to show her email; sorting
                // keeps the check independent of listing order.
                Assert.Equal(new[] { "Ann", "Bob Jones", "carol@example.com" }, rows.Select(row => row.ContactColumn).OrderBy(s => s));
                Assert.Equal(new[] { "Ann" }, rows.Where(row => !row.CbColumn).Select(row => row.ContactColumn));

                Sandbox.Click(form, "RestoreContacts");

                // Restored rows are unticked by the click handler, and Ann's was never ticked.
                Assert.All(Sandbox.Get<DataGridView>(form, "contactsGridView").Rows.Cast<DataGridViewRow>(), row => Assert.Equal(false, row.Cells["CbColumn"].Value));
                var restored = Restored(box);
                Assert.Equal(2, restored.Count);
                // Bob's address is left out, so the one remaining email must be Carol's.
                Assert.Equal("carol@example.com", restored.SelectMany(c => c["Emails"]).Select(e => (string)e["Address"]).Single(a => a != "bob@example.com"));
                var bob = restored.Single(c => (string)c["Name"]["FullName"] == "Bob Jones");
                Assert.Equal("Bob", (string)bob["Name"]["GivenName"]);
                Assert.True((bool)bob["Emails"].Single()["Primary"]);
                Assert.Equal("555 0100", (string)bob["Phonenumbers"].Single()["Value"]);
                Assert.Equal("1 Main St", (string)bob["PostalAddresses"].Single()["FormattedAddress"]);
                // Only the Friends membership is kept; the href 'unknown' names no group in
                // groups.json.
                Assert.Equal(Friends, (string)bob["GroupMembership"].Single()["HRef"]);
            }
        }

        [Fact]
        public void BackupFieldsWithoutTheirRelOrAddressAndGoneGroupsAreDropped()
        {
            using (var box = new Sandbox())
            using (var form = new Form())
            {
                WriteAccountAndBackups(box);
                // Dan mixes usable entries with ones lacking a rel, an address or a protocol, plus
                // two memberships that must go: one marked deleted and one to a group that doesn't
                // exist.
                box.Write("AweSync/Contacts/dan.xml", Entry("<title>Dan</title>"
                    + "<gd:email address='no-rel@example.com'/><gd:email rel='home'/><gd:email rel='work' address='dan@example.com'/>"
                    + "<gd:phoneNumber>555 0199</gd:phoneNumber><gd:phoneNumber rel='work'>555 0200</gd:phoneNumber>"
                    + "<gd:im address='dan@chat' rel='other'/><gd:im address='dan@jabber' protocol='jabber' rel='other'/>"
                    + "<gd:organization><gd:orgName>No rel</gd:orgName></gd:organization>"
                    + "<gd:organization rel='work'><gd:orgName>Acme</gd:orgName><gd:orgTitle>Clerk</gd:orgTitle></gd:organization>"
                    + "<gd:organization rel='work'><gd:orgTitle>Boss</gd:orgTitle></gd:organization>"
                    + "<gContact:groupMembershipInfo deleted='true' href='" + Friends + "'/><gContact:groupMembershipInfo deleted='false' href='gone'/>"));

                var restorer = new Restorer(form);
                // Only Dan is restored, found by his listed name; his row's Path is what
                // RestoreContact takes.
                restorer.RestoreContact(restorer.GridContacts.Single(row => row.ContactColumn == "Dan").Path);

                var dan = Restored(box).Single();
                Assert.Equal("dan@example.com", (string)dan["Emails"].Single()["Address"]);
                Assert.Equal("555 0200", (string)dan["Phonenumbers"].Single()["Value"]);
                // The IM without a protocol is dropped even though it has a rel.
                Assert.Equal("dan@jabber", (string)dan["IMs"].Single()["Address"]);
                var org = dan["Organizations"].Single();
                // The two rel='work' organizations become one, with the name Acme from the first
                // and the title Boss from the second; the one without a rel is gone.
                Assert.Equal("Acme", (string)org["Name"]);
                Assert.Equal("Boss", (string)org["Title"]);
                Assert.Empty(dan["GroupMembership"]);
            }
        }
    }
}
