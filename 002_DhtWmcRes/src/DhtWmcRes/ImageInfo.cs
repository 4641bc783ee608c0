/*
 * Keeps one process-wide image folder in static fields and builds .png paths under it. Reading the
 * folder or its validity runs the lookup only while no attempt is recorded, and the setter records
 * the folder and whether that directory exists.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace DhtWmcRes
{
    public class ImageInfo
    {
        static public bool AlreadyTriedLooking
        {
            get { return alreadyTriedLooking; }
            set { alreadyTriedLooking = value; }
        }
        static private string imageFileFolder = null;
        static private bool alreadyTriedLooking = false;

        static public string ImageFileFolder
        {
            get
            {
                if (null == imageFileFolder && !alreadyTriedLooking)
                {
                    LookForImagePathFile();
                }

                return imageFileFolder;
            }
            set
            {
                // An existing folder counts as a finished lookup, but a missing one leaves the
                // flag false, so a later read of ImageFilePathValid runs the lookup.
                imageFilePathValid = Directory.Exists(value);
                alreadyTriedLooking = imageFilePathValid;
                imageFileFolder = value;
            }
        }

        static private void LookForImagePathFile()
        {
            try
            {
            }
            catch (Exception excep)
            {
                imageFilePathValid = false;
                Debug.WriteLine(excep);
            }
            finally
            {
                // Set in finally, so the attempt is recorded whether or not the try body throws.
                alreadyTriedLooking = true;
            }
        }   // LookForImagePathFile


        static private char sep = Path.DirectorySeparatorChar;

        static public string FormFullImagePathPng(string sFileNameWithoutExtension)
        {
            // Example: folder C:\img and name logo give C:\img\logo.png on Windows. A null folder
            // concatenates as empty, giving \logo.png.
            return ImageFileFolder + sep + sFileNameWithoutExtension + ".png";
        }

        static public bool ImageExistsInFolderPng(string sFileNameWithoutExtension)
        {
            return File.Exists(FormFullImagePathPng(sFileNameWithoutExtension));
        }


        static private bool imageFilePathValid = false;

        static public bool ImageFilePathValid
        {
            get
            {
                if (!alreadyTriedLooking)
                {
                    LookForImagePathFile();
                }

                return imageFilePathValid;
            }
        }

    } // class
} // namespace
