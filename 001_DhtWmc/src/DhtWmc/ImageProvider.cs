/*
 * Resolves an image name to a Media Center Image. It tries a PNG in the image folder first, then
 * an embedded resource of that name, and otherwise draws a placeholder PNG in the temp directory
 * that shows the missing name in red. Every result, placeholders included, is kept in lut, so
 * later calls for the same name skip these lookups for the life of this provider.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using DhtWmc.Code;

namespace DhtWmc
{
  internal class ImageProvider : IImageProvider
  {
    /// <summary>
    /// 256 is only the starting capacity; the cache grows as new names arrive.
    /// </summary>
    readonly Dictionary<string, Microsoft.MediaCenter.UI.Image> lut = new Dictionary<string, Microsoft.MediaCenter.UI.Image>(256);

    public Microsoft.MediaCenter.UI.Image GetImage(string imageName)
    {
      Microsoft.MediaCenter.UI.Image image = null;
      if (lut.ContainsKey(imageName))
      {
        image = lut[imageName];
      }
      else
      {
        if (DhtWmcRes.ImageInfo.ImageExistsInFolderPng(imageName))
        {
          image = new Microsoft.MediaCenter.UI.Image("file://" + DhtWmcRes.ImageInfo.FormFullImagePathPng(imageName));
        }
        else if (ImageExistsInResources(imageName))
        {
          image = new Microsoft.MediaCenter.UI.Image("resx://DhtWmc/DhtWmc.Resources/" + imageName);
        }
        else
        {
          CreateTempImage(imageName);
          image = new Microsoft.MediaCenter.UI.Image("file://" + GetTempImageFilePath(imageName));
        }
        lut[imageName] = image;
      }
      return image;
    }
      
    private static void CreateTempImage(string name)
    {
      // crate bitmap
      Bitmap bmap = new Bitmap(290, 290, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      // create graphics from bitmap
      using (Graphics grf = System.Drawing.Graphics.FromImage(bmap))
      {
        // create font for drawing
        using (Font nfont = new Font("Segoe UI", 12, FontStyle.Regular))
        {

          // draw text in the bitmap
          PointF pf = new PointF(20, 100);
          string strDrawMe = "Image missing: \r\n" + name;
          grf.DrawString(strDrawMe, nfont, Brushes.Red, pf);
        }
      }

      //save it to the temp image directory.
      {
        string filename = GetTempImageFilePath(name);
				// Creates the folder on first use; CreateDirectory does nothing if the folder
				// already exists. Save overwrites any earlier placeholder of the same name.
				Directory.CreateDirectory(Path.GetDirectoryName(filename));
        bmap.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
        bmap.Dispose();
      }
    }

    static private string GetTempImageFilePath(string coreName)
    {
      char dirsep = Path.DirectorySeparatorChar;
      // For example, the name Logo gives the temp path followed by DhtWmcTempImages, the separator
      // and Logo.png. GetTempPath already ends with a separator, so none is added before the
      // folder name.
      string filePath = 
        System.IO.Path.GetTempPath ()  
        + "DhtWmcTempImages"
        + dirsep
        + coreName 
        + ".png";
      return filePath;
    }

    static private bool ImageExistsInResources(string name)
    {
      // Looks for a static property with exactly this name on the generated Resources class,
      // whether public or not, because strongly typed resource classes expose each resource as
      // such a property.
      PropertyInfo pinfo = (typeof(Resources)).GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      return pinfo != null;
    }
  }
}
