/*
 * Entry point that configures log4net from the application config and runs the main form.
 * AwesyncRollingFileAppender puts the configured log file name inside the AweSyncLib data folder.
 */
using System;
using System.Windows.Forms;
using log4net.Config;
using AweSyncLib;
using log4net.Appender;
using System.IO;

namespace EventsRestorer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            XmlConfigurator.Configure();
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new MainEventsRestForm());
        }
    }

    internal class AwesyncRollingFileAppender : RollingFileAppender
    {
        public override string File
        {
            get => base.File;
            set
            {
                // A configured value of "restorer.log" becomes that file inside the data folder;
                // an absolute path is kept unchanged by Path.Combine.
                base.File = System.IO.Path.Combine(AweSyncLib.Settings.GetDataFolder(), value);
            }
        }
    }
}
