using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JapanSoraImgDownloader;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JapanSora.Tests
{
    /// <summary>
    /// What the tests share: a clean registry key, the downloader's folder, pictures made at run
    /// time, the stand-in server's root folder (run.sh starts the server) and a message loop.
    /// </summary>
    static class TestEnv
    {
        public const string KochiHost = "weather.is.kochi-u.ac.jp/sat/hdfe";
        public const string TyphoonHost = "agora.ex.nii.ac.jp/digital-typhoon/globe/color";

        public static string ServedRoot => Environment.GetEnvironmentVariable("JAPANSORA_STUB_ROOT");

        /// <summary>Empties the registry key and records a new downloader folder; returns the folder.</summary>
        public static string NewDownloaderFolder()
        {
            Registry.CurrentUser.DeleteSubKeyTree(JCalc.JapanSoraRegKey, false);
            string strDir = Path.Combine(Path.GetTempPath(), "JapanSoraTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            JCalc.setRegJapanSora(JCalc.st_RegDownloaderPath, Path.Combine(strDir, "JapanSoraImgDownloader.exe"));
            return strDir;
        }

        /// <summary>A JPEG of noise: 1200x900 (more than the test screen) and over 25,000 bytes when big, a few hundred bytes when not.</summary>
        public static void Jpeg(string strPath, bool boolBig)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            Random rnd = new Random(strPath.GetHashCode());
            int w = boolBig ? 1200 : 8;
            using (Bitmap bmp = new Bitmap(w, w * 3 / 4))
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        bmp.SetPixel(x, y, Color.FromArgb(rnd.Next(64, 256), rnd.Next(64, 256), rnd.Next(64, 256)));
                    }
                }
                bmp.Save(strPath, ImageFormat.Jpeg);
            }
        }

        public static DateTime JstDay(int intDays) => JCalc.GetJSTTimeNow().Date.AddDays(intDays);

        /// <summary>The local picture of an hour, as the downloader names it.</summary>
        public static string LocalKochi(string strDir, DateTime day, int hour) =>
            Path.Combine(strDir, "HDFE", day.ToString("yyyy"), day.ToString("MM"), day.ToString("dd"), "hf." + day.ToString("yyyyMMdd") + hour.ToString("00") + ".jpg");

        public static string LocalTyphoon(string strDir, DateTime day, int hour) =>
            Path.Combine(strDir, "2048x2048", day.ToString("yyyy"), day.ToString("MM"), day.ToString("dd"), "HMW8" + day.ToString("yyMMdd") + hour.ToString("00") + ".globe.1.jpg");

        /// <summary>Puts an hour's picture of both archives on the stand-in server.</summary>
        public static void Serve(DateTime day, int hour, bool boolBig)
        {
            string strKochi = Path.Combine(ServedRoot, KochiHost, day.ToString("yyyy"), day.ToString("MM"), day.ToString("dd"), Path.GetFileName(LocalKochi("", day, hour)));
            string strTyphoon = Path.Combine(ServedRoot, TyphoonHost, day.ToString("yyyy"), "2048x2048", Path.GetFileName(LocalTyphoon("", day, hour)));
            foreach (string strPath in new[] { strKochi, strTyphoon })
            {
                if (!File.Exists(strPath))
                {
                    Jpeg(strPath, boolBig);
                }
            }
        }

        /// <summary>
        /// Runs start (which blocks in a message loop) and calls onShown from that loop with the
        /// windows it opened; the windows it opened that are still open a moment later are closed.
        /// </summary>
        public static void RunLoop(Action start, Action<List<Form>> onShown)
        {
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            Exception caught = null;
            int intTicks = 0;
            Timer timer = new Timer { Interval = 700 };
            timer.Tick += delegate
            {
                List<Form> opened = Application.OpenForms.Cast<Form>().Except(before).ToList();
                if (intTicks++ == 0)
                {
                    try { onShown(opened); } catch (Exception ex) { caught = ex; }
                    return;
                }
                timer.Stop();
                foreach (Form frm in opened)
                {
                    frm.Close();
                }
            };
            timer.Start();
            start();
            timer.Dispose();
            // A saver window that closes asks its loop to end; that request must not end the next loop.
            Application.DoEvents();
            if (caught != null)
            {
                throw new Exception("in the message loop", caught);
            }
        }

        /// <summary>
        /// The processes running strExe. Mono names every other Mono process "mono-sgen", so they
        /// are found by their command line.
        /// </summary>
        public static List<System.Diagnostics.Process> ProcessesOf(string strExe)
        {
            List<System.Diagnostics.Process> found = new List<System.Diagnostics.Process>();
            foreach (string strProc in Directory.GetDirectories("/proc"))
            {
                int intPid;
                try
                {
                    if (int.TryParse(Path.GetFileName(strProc), out intPid) && File.ReadAllText(Path.Combine(strProc, "cmdline")).Contains(strExe))
                    {
                        found.Add(System.Diagnostics.Process.GetProcessById(intPid));
                    }
                }
                catch (Exception)
                {
                    // 途中で終わったプロセス
                }
            }
            return found;
        }

        /// <summary>Pumps messages until done answers true or the time runs out.</summary>
        public static bool PumpUntil(Func<bool> done, int intSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(intSeconds);
            while (!done())
            {
                if (DateTime.Now > dtEnd)
                {
                    return false;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }
    }
}
