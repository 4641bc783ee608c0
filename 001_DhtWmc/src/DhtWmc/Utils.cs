/*
 * Holds a process-wide logging switch. The LogFnCall overloads check it and, when it is on,
 * capture the caller's stack frame one level up, with file information.
 */
using System.Diagnostics;
using Microsoft.MediaCenter.UI;
using Microsoft.Win32;

namespace DhtWmc
{
    class Utils
    {
        static bool loggingEnabled;

        public static bool LoggingEnabled
        {
            get { return Utils.loggingEnabled; }
            set 
            {
                // Every assignment, true or false, also turns Debug.AutoFlush on.
                Debug.AutoFlush = true;
                Utils.loggingEnabled = value; 
            }
        }




        public static void LogFnCall()
        {
            if (loggingEnabled)
            {
                StackFrame sf = new StackFrame(1, true);
            }
        }

        public static void LogFnCall(string msg)
        {
            if (loggingEnabled)
            {
                StackFrame sf = new StackFrame(1, true);
            }
        }



        public Utils()
        {
            

        }
    }
}
