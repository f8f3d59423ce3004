// Stand-in for the Google sign-in, which can't be had here. It signs nobody in: the service it
// sets up talks to the Google server stand-in (GoogleStandIn.GoogleServer) for settings.GoogleUser.
// It takes AweSyncLib's Settings, so AweSyncLib compiles this file.
using System.Threading;
using System.Windows.Forms;
using AweSyncLib.Utils;
using Google.Apis.Services;
using GoogleStandIn;

namespace AweSyncLib.Google.Service
{
    public static class GoogleAuthHelper
    {
        public static BaseClientService.Initializer CreateServiceInitiator(Settings settings, bool reauthorize, bool silent,
            CancellationToken cancellationToken, IThreadHelper threadHelper, string[] scopes, Form owner)
        {
            return new BaseClientService.Initializer
            {
                ApplicationName = "AweSync",
                HttpClientFactory = new GoogleServer(settings.GoogleUser),
            };
        }
    }
}
