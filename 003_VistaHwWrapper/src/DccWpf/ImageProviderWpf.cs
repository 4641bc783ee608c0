/*
 * Hands out image sources by name and caches each one it finds. A lookup first tries a PNG file in
 * the image folder known to ImageInfo. It then tries a WPF resource found through the element in
 * MyResourceFinder. If both fail, it draws a red text placeholder. Placeholders are never cached,
 * so setting the resource finder later lets the same name resolve properly.
 */
using System;
using System.Collections.Generic;
using DhtWmcRes;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media.Imaging;

namespace DccWpf
{
    class ImageProviderWpf
    {
      /// <summary>
      /// Maps an image name to its loaded source. Only successful lookups go in here.
      /// </summary>
      readonly Dictionary<string,ImageSource> lut = new Dictionary<string,ImageSource>(256);

      FrameworkElement myResourceFinder;
      public FrameworkElement MyResourceFinder
      {
          get { return myResourceFinder; }
          set { myResourceFinder = value; }
      }

      /// <summary>
      /// The folder PNG takes priority over a resource with the same name. A name found in the
      /// cache is returned without checking the folder or resources again.
      /// </summary>
      public ImageSource GetImage(string imageName)
      {
          ImageSource imgSource = null;
          bool isErrorImage = false;
          if (lut.ContainsKey(imageName))
          {
              imgSource = lut[imageName];
          }
          else
          {
              if (ImageInfo.ImageExistsInFolderPng(imageName))
              {
                  imgSource = new BitmapImage(new Uri(ImageInfo.FormFullImagePathPng(imageName)));
              }
              else if (!TryFindImage(imageName, out imgSource))
              {
                  imgSource = CreateErrorImage(imageName);
                  // Setting the flag here keeps the placeholder out of the
                  // cache. A later call, for example after MyResourceFinder is set, looks the name
                  // up again.
                  isErrorImage = true;
              }
              if (!isErrorImage)  // only store good images, or the occasional bad image will hang around forever
              {
                  lut[imageName] = imgSource;
              }
          }
          return imgSource;
      }

      /// <summary>
      /// Builds a vector image of red 9-point Arial text reading the missing name, so the gap is
      /// visible in the UI rather than blank.
      /// </summary>
      static ImageSource CreateErrorImage(string name)
      {
          var formattedText = new FormattedText("Image missing: \r\n" + name,
              Thread.CurrentThread.CurrentCulture,
              FlowDirection.LeftToRight,
              new Typeface("Arial"),
              9,
              Brushes.Red);
          var missingImageGeometry = formattedText.BuildGeometry(new Point(0, 0));
          var errorImage = new GeometryDrawing(Brushes.Red, new Pen(Brushes.Red, 1), missingImageGeometry);
          return new DrawingImage(errorImage);
      }

      /// <summary>
      /// Returns false when no finder is set, when no resource has that name, or when the
      /// resource's Source is null.
      /// </summary>
      bool TryFindImage(string name, out ImageSource imgSrc)
      {
          imgSrc = null;
          if (myResourceFinder != null)
          {
              // The resource under this key must be an Image control, because the cast would fail
              // on any other type. Only its Source is taken.
              Image img = (Image)myResourceFinder.TryFindResource(name);

              if (img != null)
              {
                  imgSrc = img.Source;
              }
          }
          return (imgSrc != null);
      }
    }
}
