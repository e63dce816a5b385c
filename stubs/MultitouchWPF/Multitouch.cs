// Compile-only stand-in for the Multitouch.Framework.WPF library that ScrollViewerBug uses:
// just the types its files name. It does no touch handling.
namespace Multitouch.Framework.WPF.Controls
{
    public class Window : System.Windows.Window
    {
    }

    public class TouchablePanel : System.Windows.Controls.Canvas
    {
    }
}

namespace Multitouch.Framework.WPF.Input
{
    public class ElementRoutedEventArgs : System.Windows.RoutedEventArgs
    {
    }

    public class ContactEventArgs : System.Windows.RoutedEventArgs
    {
    }
}
