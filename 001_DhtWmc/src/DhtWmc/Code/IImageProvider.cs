/*
 * Contract for looking up a Media Center Image by its name.
 */
using Microsoft.MediaCenter.UI;

namespace DhtWmc.Code
{
    internal interface IImageProvider
    {
        Image GetImage(string imageName);
    }
}
