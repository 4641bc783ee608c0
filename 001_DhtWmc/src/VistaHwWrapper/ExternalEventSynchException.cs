using System;

namespace VistaHwWrapper
{
   /// <summary>
   /// Exception class when external event synchronization happens
   /// </summary>
   internal class ExternalEventSynchException : ApplicationException
   {
      /// <summary>
      /// Constructor taking a string as the exception thrown message.
      /// </summary>
      /// <param name="s">Message to be returned when this exception is thrown</param>
      public ExternalEventSynchException(string s)
         : base(s)
      {
      }
   }
}
