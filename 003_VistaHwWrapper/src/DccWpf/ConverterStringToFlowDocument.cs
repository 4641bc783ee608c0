/*
 * Converts a bound string holding RTF into a new FlowDocument for one-way WPF bindings. The string
 * is encoded to ASCII bytes, wrapped in a memory stream, and loaded as RTF into a range covering
 * the whole document. Converting back is not supported.
 */
using System;
using System.Text;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

namespace DccWpf
{
    class ConverterStringToFlowDocument: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only FlowDocument targets are accepted, so the converter fits just properties of
            // that type, such as a document viewer's Document.
            if (targetType != typeof(FlowDocument))
            {
                throw new InvalidOperationException("ConverterStringToFlowDocument: Target type must be FlowDocument");
            }
            FlowDocument fd = new FlowDocument();
            ConvertRtfstringToFlowDocument(value.ToString(), fd);
            return fd;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the whole content of fd, from ContentStart to ContentEnd, with the parsed RTF,
        /// and returns nothing. Callers can reuse it on an existing document.
        /// </summary>
        public static void ConvertRtfstringToFlowDocument(string sRtf, FlowDocument fd)
        {
            // ASCII encoding replaces any character above 127 with the encoder's fallback
            // character before the RTF parser sees it.
            System.Text.ASCIIEncoding e = new System.Text.ASCIIEncoding();
            byte[] byteArray = e.GetBytes(sRtf);
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArray))
            {
                TextRange tr = new TextRange(fd.ContentStart, fd.ContentEnd);
                tr.Load(ms, DataFormats.Rtf);
            }
        }
    }
}
