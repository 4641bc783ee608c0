/*
 * Internal exception derived from ApplicationException, built from a message or a message plus
 * cause.
 */
using System;

namespace VistaHwWrapper
{
    class HwDetectFailureException : ApplicationException
    {
        public HwDetectFailureException(String s) :base (s) { }
        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public HwDetectFailureException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
