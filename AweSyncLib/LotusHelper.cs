using System.IO;
using AweSyncLib.Domino;

namespace AweSyncLib
{
    public static class LotusHelper
    {
        /// <summary>
        /// Opens the mail database that the settings name; a relative path is taken inside the
        /// data folder.
        /// </summary>
        public static NotesDatabase OpenMailDatabase(Settings settings)
        {
            return NotesSession.Current.GetDatabase(Path.Combine(Settings.GetDataFolder(), settings.LotusMailDb));
        }
    }
}
