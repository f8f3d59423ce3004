/*
 * Builds a Google Contacts request that passes the settings' Google user and password and their
 * SSL choice, and turns on automatic paging so a feed is read through all its pages.
 */
using Google.Apis.Services;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;

namespace AweSyncLib.Contacs
{
    public static class ContactsEngine
    {
        public static ContactsRequest CreateContactRequest(Settings settings, BaseClientService.Initializer initializer)
        {
            var rs = new RequestSettings("AweSync", settings.GoogleUser, settings.GooglePasswd)
            {
                AutoPaging = true,
                UseSSL = settings.UseSsl
            };
            return new ContactsRequest(rs) { Service = new ContactsService() };
        }
    }
}
