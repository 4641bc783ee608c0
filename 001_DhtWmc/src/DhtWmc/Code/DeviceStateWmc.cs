/*
 * Extends the device state with the Media Center page's background and focus images and its
 * localized labels. Exit hands control to Class1.ExitToStartMenu, which moves to the Start page
 * only when a current AddInHost exists.
 */
using Microsoft.MediaCenter.UI;
using DhtWmc.Code;

namespace DhtWmc.Code
{
    public class DeviceStateWmc : DeviceState
    {
        public Image BackgroundImage
        {
            get { return CommonImages.BackgroundImage; }
        }

        public Image ItemFocusedImage
        {
            get { return CommonImages.ItemFocusedImage; }
        }

        public string LabelInformation
        {
            get { return DhtWmcRes.Properties.Resources.LabelMoreInfo; }
        }

        public string LabelPlayTest
        {
            get { return DhtWmcRes.Properties.Resources.LabelPlayTest; }
        }

        public string LabelExit
        {
            get { return DhtWmcRes.Properties.Resources.LabelExit; }
        }

        public void Exit()
        {
            Class1.ExitToStartMenu();
        }
    }
}
