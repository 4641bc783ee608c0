using System;
using System.Drawing;
using System.Windows.Forms;

namespace DhtWmcRes
{
    /// <summary>
    /// Static text source. App, tech and param names are fixed literals. Titles, labels and
    /// messages come from the strongly typed resources, so they follow Resources.Culture or, when
    /// that is null, the thread's CurrentUICulture.
    /// </summary>
    public class SH
    {
        #region Titles for Wmc Modes
        static public string AppTitle
        {
            get { return "Fentetia Control Center"; }
        }

        static public string Title_Speakers_7_1
        {
            get { return Properties.Resources.TitleSpeakers_7_1;}
        }

        static public string Title_Speakers_5_1
        {
            get { return Properties.Resources.TitleSpeakers_5_1; }
        }

        static public string Title_Speakers_4
        {
            get { return Properties.Resources.TitleQuadraphonic; }
        }

        static public string Title_HeadPhones
        {
            get { return Properties.Resources.TitleHP; }
        }

        static public string Title_Speakers_2
        {
            get { return Properties.Resources.TitleSpeakers_2; }
        }

        static public string Title_SPDIF
        {
            get { return Properties.Resources.TitleSPDIF; }
        }

        static public string Title_HDMI
        {
            get { return Properties.Resources.TitleHDMI; }
        }
        #endregion

        #region Misc Buttons

        static public string LabelMoreInfo
        {
            get { return Properties.Resources.LabelMoreInfo; }
        }

        static public string LabelPlayTest
        {
            get { return Properties.Resources.LabelPlayTest; }
        }

        static public string LabelExit
        {
            get { return Properties.Resources.LabelExit; }
        }

        static public string LabelDefaults
        {
            get { return Properties.Resources.LabelDefaults; }
        }

        static public string LabelVolume
        {
            get { return Properties.Resources.LabelVolume; }
        }
 
        #endregion

        #region Errs
        static public string MsgAudioDriverError
        {
            get { return Properties.Resources.MsgAudioDriverError; }
        }

        static public string MsgExiting
        {
            get { return Properties.Resources.MsgExiting; }
        }

        static public string MsgInternalError
        {
            get { return Properties.Resources.MsgInternalError; }
        }

        static public string MsgAeroWarning
        {
            get { return Properties.Resources.MsgAeroWarning; }
        }
        


        #endregion

        #region Tech names
        /// <summary>
        /// Tech names are literals, not resources, so they read the same in every culture.
        /// </summary>
        static public string TechPl2x
        {
            get { return "Fentetia Pro Logic IIx"; }
        }

        static public string TechFentetiaHP
        {
            get { return "Fentetia Headphone"; }
        }

        static public string TechDDL
        {
            get { return "Fentetia Digital Live"; }
        }

        static public string TechFentetiaSoundSpace
        {
            get { return "Sound Space Expander"; }
        }

        static public string TechFentetiaNatBass
        {
            get { return "Natural Bass"; }
        }
        #endregion
 
        #region Param names
        /// <summary>
        /// These are returned as literals. The same-named entries in Resources are not read here.
        /// </summary>
        static public string ParamDimension
        {
            get { return "Dimension"; }
        }
        static public string ParamCenterWidth
        {
            get { return "Center Width"; }
        }
        static public string ParamBoost
        {
            get { return "Bass Boost"; }
        }
        #endregion



        //
        // Utilties for building RTF info strings
        //

        static private string MakeRtfBold(string rtfStringExcerptToBold)
        {
            // Example: string strRtfOut = "\\b This is a test\\b0 ";
            string strRtfOut = @"\b " + rtfStringExcerptToBold + @"\b0 ";
            // The trailing space ends the \b0 control word so the following text is not read as
            // part of it. Example: "Hi" gives "\b Hi\b0 ".
            return strRtfOut;
        }

        /// <summary>
        /// The title is converted with the same font as the full text, so its RTF body can match
        /// the fragment inside the full RTF. Replace bolds every occurrence. If nothing matches,
        /// the text comes back unchanged.
        /// </summary>
        static private string ReplaceWithRtfBold(string strCompleteString, string strSubstringToBold)
        {
            
            string strRtfFromFont = GetRtfFromStringNoHeader(strSubstringToBold);

            string strRtfBold = MakeRtfBold(strRtfFromFont);

            string strCompleteRtfWithBold = strCompleteString.Replace(strRtfFromFont, strRtfBold);

            // Example: RTF string with "This is bold" in bold.  Note that "\b and " don't show up in the final result.
            // string strCompleteString = @"{This is a test, \b This is bold\b0 , and so is this.}";
            
            return strCompleteRtfWithBold;
        }

        /// <summary>
        /// Shared by both RTF helpers and set before building info text. The size appears as \fs in
        /// half-points, so 16 pt gives \fs32, which the header-less extraction skips over.
        /// </summary>
        static public Font FontForInfo
        {
            get { return fontForInfo; }
            set { fontForInfo = value; }
        }

        static Font fontForInfo = new Font("Microsoft Sans Serif", 16);

        /// <summary>
        /// Returns a complete, self-contained RTF document, header and font table included.
        /// </summary>
        static private string GetRtfFromStringWithHeader(string strText)
        {
            RichTextBox rtbTemp = new RichTextBox();
            rtbTemp.Font = FontForInfo;
            rtbTemp.Text = strText;
            string strRtf = rtbTemp.Rtf;
            rtbTemp.Dispose();
            return strRtf;
        }

        /// <summary>
        /// Keeps only the text body between the font-size control word and the last "\par\r\n}", so
        /// it can be searched for inside a full document built with the same font.
        /// </summary>
        static private string GetRtfFromStringNoHeader(string strText)
        {
            RichTextBox rtbTemp = new RichTextBox();
            rtbTemp.Font = FontForInfo;
            rtbTemp.Text = strText;
            string strTemp = rtbTemp.Rtf;
            rtbTemp.Dispose();
            // rtbTemp.Rtf extracts all the RTF so that it is self-contained.
            // To remove the need for the RichTextBox at run-time, extract only the part we need.
            // It seems that the part that counts starts and ends in this way:
            //    ...\deflangfe1033\f0\fs28 TextOfInterest...\par
            // Would be nice to assume that fs28 is fixed, but it is not.
            // Use "f0\fs" to find the start of the relevant section,  + 8 skips "f0\fs", a two-digit size and the space after it.
            int iRtfStart = strTemp.IndexOf( "f0\\fs" ) + 8;
            // "\\par" for closing brace. Note that this may appear twice in the string.
            int iRtfEnd = strTemp.LastIndexOf("\\par\r\n}");
            // Example: in "...\f0\fs32 Hi\par\r\n}" the start lands after "\fs32 " and the body is
            // "Hi".
            int iRtfDelta = iRtfEnd - iRtfStart;
            string strRtf = strTemp.Substring(iRtfStart, iRtfDelta);
            return strRtf;
        }

        /// <summary>
        /// The title must appear verbatim in the description to be bolded. The result is a full RTF
        /// document.
        /// </summary>
        static private string BuildSimpleInfo(string sDescription, string sTitle)
        {
            string strMergedRtf = GetRtfFromStringWithHeader(sDescription);
            strMergedRtf = ReplaceWithRtfBold(strMergedRtf, sTitle);
            return strMergedRtf;
        }

        
        /// <summary>
        /// On first read this falls back to the shared default source. Assign res beforehand to use
        /// another resource wrapper.
        /// </summary>
        static public LocalizedStringSource Res
        {
            get
            {
                if (null == res)
                {
                    res = LocalizedStringSource.DefaultSource;
                }
                return res;
            }
        }

        static public LocalizedStringSource res = null;


    }   // class
}   // namespace
