/*
 * Holds the code-behind for an application, a multitouch window and two controls, each completing
 * markup-defined parts. The window's two handlers, named for a draggable scroll viewer, show a
 * message box when an element is dragged or a contact leaves.
 */
using System.Windows;
using System.Windows.Controls;
using Multitouch.Framework.WPF.Controls;
using Multitouch.Framework.WPF.Input;


namespace ScrollViewerBug
{
    public partial class App : Application
    {
    }

    public partial class Window1 : Multitouch.Framework.WPF.Controls.Window
    {
        public Window1()
        {
            // Builds the window's markup content; named elements are unset until this runs.
            this.InitializeComponent();
        }

        private void DraggableScrollViewer_ElementDragged(object sender, ElementRoutedEventArgs e)
        {
            // MessageBox.Show is modal, so the dialog stays until it is dismissed.
            System.Windows.MessageBox.Show("Dragged");
        }

        private void DraggableScrollViewer_ContactLeave(object sender, ContactEventArgs e)
        {
            System.Windows.MessageBox.Show("Leave");
        }
    }

    public partial class ScrollViewerUC : System.Windows.Controls.UserControl
    {
        public ScrollViewerUC()
        {
            this.InitializeComponent();
        }
    }

    public partial class ScrollViewerBorder : System.Windows.Controls.Border
    {
        public ScrollViewerBorder()
        {
            this.InitializeComponent();
        }
    }

   
}
