// Stand-in for ThemedControlsLibrary, an outside library of themed WPF controls that the program's
// window uses for its links. Only LinkLabel is here, with what the window uses of it: the Click
// routed event, Content and Tag, all three from ButtonBase. It has no style of its own, so it shows
// its content as a ContentControl does.
namespace ThemedControlsLibrary
{
    using System.Windows.Controls.Primitives;

    public class LinkLabel : ButtonBase
    {
    }
}
