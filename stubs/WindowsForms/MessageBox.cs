// Stand-in for System.Windows.Forms.MessageBox as Program.Main calls it: WinForms can't load beside
// MonoGame on .NET here, so the caption and text go to standard error instead of a dialog.
using System;

namespace System.Windows.Forms
{
    public static class MessageBox
    {
        public static void Show(string text)
        {
            Console.Error.WriteLine(text);
        }

        public static void Show(string text, string caption)
        {
            Console.Error.WriteLine(caption + ": " + text);
        }
    }
}
