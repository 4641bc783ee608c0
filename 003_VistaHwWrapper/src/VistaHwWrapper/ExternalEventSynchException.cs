/*
 * Exception type carrying only a message, for failures around external event synchronisation.
 */
using System;

namespace VistaHwWrapper
{
    public class ExternalEventSynchException : ApplicationException
    {
        public ExternalEventSynchException(string s) : base(s) { }
    }
}
