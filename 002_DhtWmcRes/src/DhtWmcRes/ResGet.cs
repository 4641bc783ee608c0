/*
 * Exposes the strongly typed resource class as a Type for reflection-based readers.
 */
using System;

namespace DhtWmcRes {
    public class ResGet
    {
        public static Type ResObType
        {
            get { return typeof(DhtWmcRes.Properties.Resources); }
        }
    } // class
} // namespace
