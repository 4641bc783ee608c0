/*
 * Static helpers shared across the app: a closing flag, a pass-through for whether real audio
 * devices are used, and message-box error reporting. The three error methods share one first-error
 * flag, so only the first of them called in a process run shows anything; every later call of any
 * of them does nothing. When the audio logging mode asks for it, the exception text is copied to
 * the clipboard before the message box appears.
 */
using System;
using System.Windows.Forms;
using DhtWmcRes;
using VistaHwWrapper;

namespace MelmeNex
{
	public static class AppUtils
	{
        private static bool mbClosing = false;
        /// <summary>
        /// Cleared by whichever error method runs first, so at most one error box is shown per run.
        /// </summary>
        private static bool firstAudioDriverError = true;

        public static bool RealDevices
        {
            get { return Aodev.UseRealDevices; }
        }


		public static bool IsClosing
		{
			get { return mbClosing; }
			set { mbClosing = value; }
		}

		public static void Assert(bool flag, string msg)
		{
		}

		public static void ShowError(string msg)
		{
			MessageBox.Show(msg);
		}

        public static void ShowAudioDriverError(Exception ex)
        {
            if (firstAudioDriverError)
            {
                firstAudioDriverError = false;

                // The clipboard copy needs both a non-null exception and the clipboard logging
                // mode; the message box is shown either way.
                if (ex != null && Aodev.EnumLoggingMode.CopyToClipboard == Aodev.LoggingMode)
                {
                    Clipboard.SetData(DataFormats.Text, ex.ToString());
                }
                ShowError(SH.MsgAudioDriverError);
            }
        }

        public static void ShowAudioDriverErrorWithExitMessage(Exception ex)
        {
            if (firstAudioDriverError)
            {
                firstAudioDriverError = false;

                if (ex != null && Aodev.EnumLoggingMode.CopyToClipboard == Aodev.LoggingMode)
                {
                    Clipboard.SetData(DataFormats.Text, ex.ToString());
                }
                // Two line breaks leave a blank line between the driver error text and the exit
                // notice.
                ShowError(SH.MsgAudioDriverError + Environment.NewLine + Environment.NewLine + SH.MsgExiting);
            }
        }


		public static void ShowInternalErrorWithExitMessage(Exception ex)
		{
            if (firstAudioDriverError)
            {
                firstAudioDriverError = false;

                if (ex != null && Aodev.EnumLoggingMode.CopyToClipboard == Aodev.LoggingMode)
			    {
				    Clipboard.SetData(DataFormats.Text, ex.ToString());
			    }
			    ShowError(SH.MsgInternalError + Environment.NewLine + Environment.NewLine + SH.MsgExiting);
            }
		}
	}
}
