/*
 * Starts the downloader form only when no other process of the same name is running; the count
 * includes this process, hence the test for more than one.
 */
namespace JapanSoraImgDownloader
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>アプリケーションのメイン エントリ ポイントです。</summary>
        [STAThread]
        private static void Main()
        {
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new JapanDownloader());
        }
    }
}
