// Stand-in for the screensaver's preview host (Windows' display settings, which is not here):
// it opens a small window and starts the screensaver given on its command line with
// "/p <this window's handle>", nothing more.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

static class PreviewHost
{
    [STAThread]
    static void Main(string[] args)
    {
        Form frm = new Form();
        frm.Text = "Preview host";
        frm.ClientSize = new Size(320, 240);
        frm.Shown += delegate { Process.Start(args[0], "/p " + frm.Handle); };
        Application.Run(frm);
    }
}
