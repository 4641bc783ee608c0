using System.Windows.Documents;

namespace DhtWmc.Code
{
    /// <summary>
    /// The WPF version of the information drawer's code: Helper gives the topics and their texts,
    /// and InfoText holds the document of the window's text box. The Media Center version is in 001.
    /// </summary>
    public class InfoPageCode
    {
        MelmeNex.InfoTextHelper helper;

        /// <summary>
        /// Made on first use, not with the window: making it reads the devices, so a driver failure
        /// comes out of the window's constructor, where it is caught.
        /// </summary>
        public MelmeNex.InfoTextHelper Helper
        {
            get
            {
                if (this.helper == null)
                {
                    this.helper = new MelmeNex.InfoTextHelper(false);
                }
                return this.helper;
            }
        }

        private FlowDocument infoText;
        public FlowDocument InfoText
        {
            get { return this.infoText; }
            set { this.infoText = value; }
        }
    }
}
