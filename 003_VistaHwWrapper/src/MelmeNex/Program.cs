using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using CoreAudDefs;
using VistaHwWrapper;
using DhtWmcRes;




namespace MelmeNex
{
	/// <summary>
	/// Handles the installer and test switches, then opens the single main window. Each helper
	/// reads the arguments itself, and matching is exact and case-sensitive.
	/// </summary>
	internal static class Program
	{
		public static Mutex s_Mutex;

		/// <summary>
		///   The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
            // Checked before anything else, so -ps plays silence and exits without touching
            // language, registry or the single-instance mutex.
            if (PlaySilenceRequested())
            {
                //Used by the installer, to play a little bit of silence and make Windows pick up the new endpoints
                Aodev.PlaySilenceImmediate();
                return;
            }

            // Culture and simulation overrides are set before MainForm is created, so they are in
            // effect from the first window.
            SetLanguageIfRequested();
            SetDsrIfRequested();
            SimulateExtraEndpointsIfRequested();

            if (SetupInstallPathIfRequested())
            {
                //If this call returns true it means no more work needs to be done
                return;
            }

            // A -u run returns here without taking the mutex or opening the window, so a running
            // instance does not block it.
            if (PerformUninstallTasksIfRequested())
            {
                //If this call returns true it means no more work needs to be done
                return;
            }

            // Initial ownership is granted only if this call creates the mutex. If another
            // instance already holds it, WaitOne(0) below returns false at once and Main ends
            // without showing anything. The owner's own WaitOne succeeds because a mutex is
            // reentrant.
            s_Mutex = new Mutex(true, "DhtMelmeNex2_2");
            string[] cmdLineArgs = Environment.GetCommandLineArgs();
            var args = new List<string>(cmdLineArgs);

            //Add support for running multiple instances of the application (-multi ) for easier debugging purposes
            if (args.Contains("-multi") == true)
            {
                // -multi skips the mutex check, so several windows can run at once.
                RunApp();
            }
            else if (s_Mutex.WaitOne(0, false))
            {
                try
                {
                    RunApp();
                }
                catch (Exception ex)
                {
                    // The exception text goes to the clipboard for pasting; this needs the STA
                    // thread that [STAThread] on Main provides.
                    Clipboard.SetData(DataFormats.Text, ex.ToString());
                    Console.Write(ex);
                }
            }
            s_Mutex.Close();
		}

        private static bool PlaySilenceRequested()
        {
            string[] cmdLineArgs = Environment.GetCommandLineArgs();
			var args = new List<string>(cmdLineArgs);
            return args.Contains("-ps"); //PS stands for "Play silence"
        }

        private static void SimulateExtraEndpointsIfRequested()
        {
               //Adds support for calling the EXE with additional parameter to simulate extra endpoints
            //Example: MelmeNex -ep 2
            try
            {
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
				var args = new List<string>(cmdLineArgs);
                string tag = "-ep";
                int iEndpoints = 0;
                // Only the first -ep is read, and its value must be the next argument; a trailing
                // -ep is ignored.
                int i = args.IndexOf(tag);
                if (i >= 0)
                {
                    if (args.Count > i + 1)
                    {
                        // A non-numeric value throws here and is only logged; numbers outside 1 to
                        // 4 are dropped without a message.
                        iEndpoints = Int32.Parse(args[i + 1]);
                        if (0 < iEndpoints && iEndpoints < 5) //Sanity limits, 5 should be more than enough for anyone
                        {
                            Aodev.ExtraEndpoints = iEndpoints;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }
        }

        private static bool SetupInstallPathIfRequested()
        {
            //Support for installer to override the normal InstallPath that is set from the registry.        Could be useful for running MelmeNex from other installers
            //Example: MelmeNex -setupInstallPath
            bool done = false;
            try
            {
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
				var args = new List<string>(cmdLineArgs);
                if (args.Contains("-setupInstallPath"))
                {
                    LogLine("Setting up install path");
                    // Stores this executable's full path as InstallPath, through a key opened for
                    // writing, and then the program ends; a failed write, such as missing access
                    // rights, is logged and startup continues.
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fentetia\Fentetia Control Center").SetValue("InstallPath", Application.ExecutablePath, RegistryValueKind.String);
                    done = true;
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            return done;
        }

        private static void SetDsrIfRequested()
        {
            //Adds support for simulating DSR right from the command line
            //Example: MelmeNex -dsr
            try
            {
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
				var args = new List<string>(cmdLineArgs);
                // Clearing the override is what simulates DSR; other casings of the switch are
                // ignored.
                if (args.Contains("-dsr") || args.Contains("-DSR"))
                {
                    LogLine("Simulating DSR");
                    Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = false;                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }
        }

        private static void SetLanguageIfRequested()
        {
            try
            {
                //Adds support for changing the Language from the command line
                //Example MelmeNex -lang fr
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
				var args = new List<string>(cmdLineArgs);

                string tag = "-lang";

                string lang = "";

                // Only the first -lang is used; a trailing -lang with no value counts as no
                // language.
                int i = args.IndexOf(tag);
                if (i >= 0)
                {
                    if (args.Count > i + 1)
                    {
                        lang = args[i + 1];
                    }
                }

                if (!string.IsNullOrEmpty(lang))
                {
                    // An unknown culture name throws here; it is logged, the thread keeps its
                    // current culture, and EnsureLangInit is not called either.
                    var culture = new CultureInfo(lang);
                    // The UI culture selects resource strings; the other governs number and date
                    // formatting.
                    Thread.CurrentThread.CurrentUICulture = culture;
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                else
                {
                    //Workaround for API bug, querying the language causes it to initialize language specific AO strings
                    Aodev.EnsureLangInit();
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }
        }

		private static string MyAppFolder => Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;

        private static void EnsureTrayRunning()
        {
            bool bRunning = false;

            Process[] processes = Process.GetProcessesByName("DhtTray");
            if (processes != null && processes.Length > 0)
            {
                foreach (var process in processes)
                {
                    LogLine("DhtTray process already running ");
                    bRunning = true;
                }
            }

            if (!bRunning)
            {
                //In av-32 MelmeNex is expected to spawn DhtTray.exe if it is not already running
                string FileName = "DhtTray.exe";
                if (File.Exists(FileName))
                {
                    Process.Start(FileName);
                    Thread.Sleep(1000);
                    LogLine("Tray proces started");
                }
                else
                {
                    LogLine("Failed to find tray exe file");
                }
            }
        }

		private static bool PerformUninstallTasksIfRequested()
		{
            //Support function to simplify the AO9 installer
            //-u Will cleanup remaining tasks that the uninstaller could not do, e.g. check if the apps are 
            //still running etc
            //Example: MelmeNex -u
            bool bCleanupPerformed = false;
            try
			{
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
				var args = new List<string>(cmdLineArgs);
                if (args.Contains("-u") || args.Contains("-uninstall"))
				{
                    // Set before the cleanup runs, so Main returns and no window opens even if a
                    // step below throws.
                    bCleanupPerformed = true;
					LogLine("Performing uninstall cleanup tasks");
                    //Stop processing the fentetia effects
                    SetFentetiaTechEnabledAllDevices(false);
                    StopDhtApps();

                }

            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            return bCleanupPerformed;
        }

        /// <summary>
        /// Kills every process named DhtTray regardless of version or path. If one Kill throws, the
        /// remaining processes are skipped and the caller logs the exception.
        /// </summary>
        private static void StopDhtApps()
        {
            //Here it could be argued that we could have checked the version but 
            //we have plenty of versions that were released with overly generic name 
            //executables
            LogLine("Stopping Dht apps");

            //Ensure .exes are not running, to facilitate uninstall
            Process[] processes = Process.GetProcessesByName("DhtTray");
            if (processes != null && processes.Length > 0)
            {
                foreach (var process in processes)
                {
                    LogLine("Found tray process");

                    process.Kill();
                }
            }
        }

        /// <summary>
        /// A failure on one device is logged and the loop moves on, but features after the failing
        /// one on that device stay unchanged. Unsupported features are never touched.
        /// </summary>
        private static void SetFentetiaTechEnabledAllDevices(bool bEnable)
        {
            IAodevCore[] aAodev = Aodev.AllDevices;
            foreach (var aodev in aAodev)
            {
                try
                {
                    LogLine($"Setting Fentetia Enabled = {bEnable} on device: {aodev.FriendlyName}");
                    if (aodev.SupportsFentetiaDigitalLive)
                    {
                        aodev.EnableFentetiaDigitalLive = bEnable;
                    }

                    if (aodev.SupportsFentetiaHeadphone)
                    {
                        aodev.EnableFentetiaHeadphone = bEnable;
                    }

                    if (aodev.SupportsFentetiaNaturalBass)
                    {
                        aodev.EnableFentetiaNaturalBass = bEnable;
                    }


                    if (aodev.SupportsFentetiaSoundSpaceExpander)
                    {
                        aodev.EnableFentetiaSoundSpaceExpander = bEnable;
                    }


                    if (aodev.SupportsPl2x)
                    {
                        aodev.EnablePl2x = bEnable;
                    }
                }
                catch (Exception ex)
                {
                    LogLine(ex.ToString());
                }
            }
        }


        public static void LogLine(string s)
        {
            // The prefix picks this app's lines out of other Trace output, which reaches only the
            // configured listeners.
            Trace.WriteLine("[MelmeNex] " + s);
        }

		private static void RunApp()
		{

			// Both calls must precede the first window; SetCompatibleTextRenderingDefault throws
			// once a window exists.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Blocks until MainForm closes, so the mutex stays held for the whole session.
			Application.Run(new MainForm());
        }
    }
}
