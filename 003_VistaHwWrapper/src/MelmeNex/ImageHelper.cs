/*
 * Looks up bitmaps by name, first as a PNG in the image folder and then as an embedded resource.
 * If neither source yields a Bitmap, it draws a red "Image missing" placeholder. Every result,
 * placeholders included, goes into one shared static dictionary, so each name is searched for only
 * once per run.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DhtWmcRes;

namespace MelmeNex
{
    internal class ImageHelper
    {
        /// <summary>
        /// Keyed by image name, and entries are never removed; 512 is only the starting capacity.
        /// </summary>
        private static Dictionary<string, Bitmap> imageLut = new Dictionary<string, Bitmap>(512);

        public static Bitmap GetImage(string imageName, int width, int height)
        {
            Bitmap bitmap = null;

            //This function is going to be called a lot and it is slow to search through the 
            //resources for images not there, thus we cache the readily available icons.
            if (imageLut.ContainsKey(imageName) == true)
            {
                return imageLut[imageName];
            }

            if (ImageInfo.ImageExistsInFolderPng(imageName))
            {
                bitmap = new Bitmap(ImageInfo.FormFullImagePathPng(imageName));
            }
            else if (ImageExistsInResources(imageName))
            {
                bitmap = MelmeNex.Properties.Resources.ResourceManager.GetObject(imageName,  MelmeNex.Properties.Resources.Culture) as Bitmap;
            }

            // Reached when neither source has the name, or when the resource object is not a
            // Bitmap.
            if (bitmap == null)
            {
                // Always 290 by 290 whatever width and height are passed. Height only sets where
                // the text starts vertically, and the division is integer: height 90 gives y = 30.
                bitmap = new Bitmap(290, 290, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    using (Font f = new Font("Segoe UI", 12.0f, FontStyle.Regular))
                    {
                        PointF point = new PointF(0f, height / 3);
                        string s = "Image missing: \r\n" + imageName;
                        g.DrawString(s, f, Brushes.Red, point);
                    }
                }
            }

            imageLut[imageName] = bitmap;
            return bitmap;
        }

        private static bool ImageExistsInResources(string name)
        {
            // A name counts as present when the resources class has a static property of that
            // name, public or not.
            var prop = typeof(Properties.Resources).GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return prop != null;
        }
    }
}
