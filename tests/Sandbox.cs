using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using AweSyncLib.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh ApplicationData (XDG_CONFIG_HOME under Mono) with Settings.xml for the stand-in
    /// account me@example.com and an empty mail database.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public const string User = "me@example.com";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "restorers-" + Guid.NewGuid().ToString("N"));

        public Sandbox()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Write("AweSync/Settings.xml", "<Settings><GoogleUser>" + User + "</GoogleUser><LotusMailDb>MailDb</LotusMailDb></Settings>");
            Directory.CreateDirectory(Path.Combine(Root, "AweSync/MailDb"));
        }

        public string Account => Path.Combine(Root, "GoogleStandIn", User);

        /// <summary>
        /// Writes a file under ApplicationData; encrypted, it is gzipped and encrypted as the backups are.
        /// </summary>
        public string Write(string path, string text, bool encrypted = false)
        {
            path = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var file = File.Create(path))
            {
                if (!encrypted)
                {
                    file.Write(bytes, 0, bytes.Length);
                    return path;
                }
                using (var rijndael = Rijndael.Create())
                using (var crypto = new CryptoStream(file, rijndael.CreateEncryptor(Secret("Key"), Secret("IV")), CryptoStreamMode.Write))
                using (var gzip = new GZipStream(crypto, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
            }
            return path;
        }

        private static byte[] Secret(string name)
        {
            return (byte[])typeof(RijndaelReHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Clicks a button of the form and closes the message boxes that the click shows.
        /// </summary>
        public static void Click(Form form, string button)
        {
            Answer(form, () => Get<Button>(form, button).PerformClick());
        }

        /// <summary>
        /// Does what a user does on the form and closes the message boxes that it shows.
        /// </summary>
        public static void Answer(Form form, Action action)
        {
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                timer.Start();
                action();
            }
        }
    }
}
