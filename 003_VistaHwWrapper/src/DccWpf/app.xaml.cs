/*
 * The application object calls Shutdown when another process with the same name is already
 * running; otherwise it attaches two handlers for unhandled exceptions. UI-thread exceptions show
 * a message box with outer and inner details and are logged through Aodev.LogLine, while
 * exceptions reaching the app domain are only logged.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Controls;


namespace DccWpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
            Trace.WriteLine( "App constructor" );

            if ( AnotherInstanceRunning() )
            {
                Shutdown();
                // Returning here skips attaching the handlers for an instance that is shutting
                // down.
                return;
            }

            this.Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler( Dispatcher_UnhandledException );
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( CurrentDomain_UnhandledException );
        }

        private void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            VistaHwWrapper.Aodev.LogLine( e.ExceptionObject.ToString( ) );
        }


        void Dispatcher_UnhandledException( object sender, DispatcherUnhandledExceptionEventArgs e )
        {
            Exception inner = e.Exception.InnerException;
            // Without an inner exception this adds nothing to the message box text.
            string innerText = inner == null ? "" : "  " + inner.Message + "  " + inner.Source + "  " + inner.TargetSite
                + "  " + inner.StackTrace + "  " + inner;

            MessageBox.Show( "unhandled App exception " + e.Exception.Message + "  " + e.Exception.Source + "  " + e.Exception.TargetSite
                + innerText );

            VistaHwWrapper.Aodev.LogLine( e.Exception.Message + e.Exception.StackTrace );
        }

        static bool AnotherInstanceRunning( )
        {
            string processName = Process.GetCurrentProcess( ).ProcessName;
            Process[] instances = Process.GetProcessesByName( processName );
            // The returned array includes this process, so two same-named processes give a length
            // of 2 and a result of true.
            bool anotherRunning = instances.Length > 1;
            // Each Process object holds a handle, so all are disposed once the count is taken.
            foreach (Process instance in instances)
                instance.Dispose();
            return anotherRunning;
        }

        private void App_SessionEnding( object sender, SessionEndingCancelEventArgs e )
        {

        }
    }
}
