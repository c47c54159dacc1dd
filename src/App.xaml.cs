/*
 * Sets the Logger's file name and starts it on startup, and stops it on exit, around the base
 * handlers.
 */
using System.Windows;

namespace AlriRia
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.SetLogFileName();
            Logger.Start();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Stop();
            base.OnExit(e);
        }
    }
}
