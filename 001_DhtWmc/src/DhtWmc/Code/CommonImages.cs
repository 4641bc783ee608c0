/*
 * Provides shared Media Center images for the UI. Each one is created on its first read, kept in a
 * static field and returned as the same instance after that. Most getters choose between a Dht and
 * a Dsr resource by asking VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater. That check
 * runs only once per image, so a later change in the platform answer does not replace an image
 * already cached. Frame images get a NineGrid inset when created, so their borders stay fixed when
 * the image is stretched around items of other sizes.
 */
using Microsoft.MediaCenter.Extensibility;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter;

namespace DhtWmc.Code
{
    public class CommonImages
    {
        private static Image itemCuePlay;
        /// <summary>
        /// Has no platform variant and no nine-grid; the same resource serves every platform.
        /// </summary>
        public static Image ItemCuePlay { 
            get 
            {
                if (itemCuePlay == null) itemCuePlay = new Image("resx://DhtWmc/DhtWmc.Resources/ItemCuePlay");
                return itemCuePlay; 
            } 
        }

        private static Image itemFocusedImage; 
        public static Image ItemFocusedImage { 
            get 
            {
                if (itemFocusedImage == null)
                {
                    // The Dht ring is used on the higher platform tier and the Dsr ring otherwise;
                    // whichever is built first stays for the life of the process.
                    if (VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater)
                        itemFocusedImage = new Image("resx://DhtWmc/DhtWmc.Resources/ItemFocusedDhtRing");
                    else
                        itemFocusedImage = new Image("resx://DhtWmc/DhtWmc.Resources/ItemFocusedDsrRing");
                    // Set once, right after creation, so both variants share the same border
                    // insets; one edge is 27 rather than 24.
                    itemFocusedImage.NineGrid = new Inset(24, 24, 27, 24);
                }
                return itemFocusedImage; 
            } 
        }

        private static Image itemFocusedHelp;
        public static Image ItemFocusedHelp
        {
            get
            {
                if (itemFocusedHelp == null)
                {
                    if (VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater)
                        itemFocusedHelp = new Image("resx://DhtWmc/DhtWmc.Resources/ItemFocusedDht");
                    else
                        itemFocusedHelp = new Image("resx://DhtWmc/DhtWmc.Resources/ItemFocusedDsr");
                    // Uses a smaller inset than ItemFocusedImage: 10 on three edges and 11 on one.
                    itemFocusedHelp.NineGrid = new Inset(10, 10, 10, 11);
                }
                return itemFocusedHelp;
            }
        }
        

        private static Image backgroundImage;
        public static Image BackgroundImage {
            get 
            {
                // Unlike the frame images, the background gets no NineGrid, so it scales as a
                // whole.
                if (backgroundImage == null)
                {
                    if (VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater)
                        backgroundImage = new Image("resx://DhtWmc/DhtWmc.Resources/BackgroundDht");
                    else
                        backgroundImage = new Image("resx://DhtWmc/DhtWmc.Resources/BackgroundDsr");
                }
                return CommonImages.backgroundImage; 
            } 
        }

        private static Image infoTextBackgroundImage;
        public static Image InfoTextBackgroundImage
        {
            get
            {
                if (infoTextBackgroundImage == null)
                {
                    if (VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater)
                        infoTextBackgroundImage = new Image("resx://DhtWmc/DhtWmc.Resources/InfoTextBackgroundDht");
                    else
                        infoTextBackgroundImage = new Image("resx://DhtWmc/DhtWmc.Resources/InfoTextBackgroundDsr");
                    // The inset is 10 on every edge.
                    infoTextBackgroundImage.NineGrid = new Inset(10, 10, 10, 10);
                }
                return infoTextBackgroundImage;
            }
        }

        private static Image itemFocusedBlankImage;
        public static Image ItemFocusedBlankImage
        {
            get
            {
                if (itemFocusedBlankImage == null)
                {
                    // The blank focus image has neither a platform variant nor a nine-grid.
                    itemFocusedBlankImage = new Image("resx://DhtWmc/DhtWmc.Resources/ItemFocusedBlank");
                }
                return CommonImages.itemFocusedBlankImage;
            }
        }
    }
}
