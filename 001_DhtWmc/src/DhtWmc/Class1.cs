using System;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using System.Collections.Generic;
using DhtWmc.Code;

namespace DhtWmc
{
    /// <summary>
    /// Class1 is the main class that is bound at startup
    /// </summary>
    public class Class1 : IAddInEntryPoint, IAddInModule
    {
        // Our session instance that uses history
        static MyAddInPageSession s_sessionWithHist = null;

        private static AddInHost _host;

        #region IAddInModule Members

        /// <summary>
        /// This is the IAddInModule Initialise function.
        /// </summary>
        /// <param name="appInfo">Add-In Info</param>
        /// <param name="entryPointInfo">Add-In Entry Point Info, passed from config.xml</param>
        public void Initialize(Dictionary<string, Object> appInfo, Dictionary<string, Object> entryPointInfo)
        {
        }

        public void Uninitialize()
        {
        }

        /// <summary>
        /// Our app is launched. Create a session and go to the default page
        /// </summary>
        /// <param name="host">The host</param>
        public void Launch(AddInHost host)
        {
            // LogLine has an empty body, so these calls produce no output.
            LogLine("Launch");

            _host = host;
            // Each launch replaces the stored host and the session. The static navigation helpers
            // use the latest ones.
            s_sessionWithHist = new MyAddInPageSession();

            LogLine("Launch: about to go to page");
            s_sessionWithHist.GoToPage("resx://DhtWmc/DhtWmc.Resources/Default");
            LogLine("Launch: went to page");
        }

        private void LogLine(String str)
        {
        }

        public static void ExitToStartMenu()
        {
            if (AddInHost.Current != null)
            {
                AddInHost.Current.MediaCenterEnvironment.NavigateToPage(PageId.Start, null);
            }
        }

        public static void ReloadApp()
        {
            // Does nothing before Launch has created the session.
            if (s_sessionWithHist != null)
            {
                // Reloads the default page without adding a history entry, so Back does not return
                // to the old copy.
                s_sessionWithHist.GoToPageWithoutHistory("resx://DhtWmc/DhtWmc.Resources/Default",
                    null, null);
            }
        }

        public static void NavigateToInfoPage()
        {
            if (s_sessionWithHist != null)
            {
                // Goes through GoToPage, so Back returns from the info page.
                s_sessionWithHist.GoToPage("resx://DhtWmc/DhtWmc.Resources/InfoPage");
            }
        }

        // Set by the first driver error dialog, so later failures show none.
        private static bool driverErrorShown;

        public static void ShowAudioDriverError()
        {
            if (!driverErrorShown && _host != null)
            {
                driverErrorShown = true;
                _host.MediaCenterEnvironment.Dialog(DhtWmcRes.SH.MsgAudioDriverError, DhtWmcRes.SH.AppTitle, DialogButtons.Ok, 5, true);
            }
        }

        public static AddInHost Host
        {
            get
            {
                return _host;
            }
        }

        #endregion
        
        /// <summary>
        /// Adds a public way to load a page without recording history.
        /// </summary>
        class MyAddInPageSession : HistoryOrientedPageSession
        {
            public void GoToPageWithoutHistory(String source, IDictionary<string, object> sourceData,
                IDictionary<string, object> uiProperties)
            {
 	            // Calls LoadPage directly, bypassing the history step that GoToPage performs.
 	            base.LoadPage(source, sourceData, uiProperties);
            }
        }
    }
}
