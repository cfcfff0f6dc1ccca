using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JapanSoraImgDownloader;
using JapanSoraScreenSaver;
using Xunit;

namespace JapanSora.Tests
{
    public class ScreenSaverTests
    {
        private const string strRun = "JapanSoraScreenSaverRun";

        /// <summary>The screensaver's own Main, as Windows starts it.</summary>
        private static void Main(params string[] args)
        {
            typeof(SaverForm).Assembly.GetType("JapanSoraScreenSaver.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>A downloader folder with a picture of both sets; the downloader counts as running.</summary>
        private static string FolderWithPictures()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            TestEnv.Jpeg(TestEnv.LocalKochi(strDir, TestEnv.JstDay(0), 1), true);
            TestEnv.Jpeg(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(0), 1), true);
            JCalc.setRegDownloaderRunDateTime();
            return strDir;
        }

        /// <summary>The middle of the window as the screen shows it, through the double buffer; the first pass draws the big picture at its own size.</summary>
        private static Color MiddlePixel(Form frm)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(frm.PointToScreen(new Point(frm.ClientSize.Width / 2, frm.ClientSize.Height / 2)), Point.Empty, bmp.Size);
                return bmp.GetPixel(0, 0);
            }
        }

        private static T Find<T>(Form frm, string strName) where T : Control => (T)frm.Controls.Find(strName, true).Single();

        /// <summary>A copy of the downloader in the downloader folder, recorded as the one to start.</summary>
        private static string CopyDownloader(string strDir)
        {
            string strExe = Path.Combine(strDir, "JapanSoraImgDownloader.exe");
            File.Copy(typeof(JCalc).Assembly.Location, strExe);
            JCalc.setRegJapanSora(JCalc.st_RegDownloaderPath, strExe);
            return strExe;
        }

        // /t records the run, starts the downloader, and paints a picture in a 600x400 window.
        [Fact]
        public void TestMode_RecordsTheRun_StartsTheDownloader_AndPaintsAPicture()
        {
            string strExe = CopyDownloader(FolderWithPictures());
            JCalc.setRegJapanSora("JapanSoraDownloaderRun", JCalc.GetJSTTimeNow().AddMinutes(-2).ToString(JCalc.st_DateTimeFormat));

            string strFlag = null;
            Size size = Size.Empty;
            Color pixel = Color.Black;
            List<Process> downloaders = null;
            TestEnv.RunLoop(() => Main("/t"), opened =>
            {
                strFlag = JCalc.getRegJapanSora(strRun);
                downloaders = TestEnv.ProcessesOf(strExe);
                // The downloader's window opens over the saver's: it ends first, and the saver repaints what it covered.
                downloaders.ForEach(p => { p.Kill(); p.WaitForExit(); });
                TestEnv.PumpUntil(() => false, 1);
                SaverForm frm = opened.OfType<SaverForm>().Single();
                size = frm.ClientSize;
                pixel = MiddlePixel(frm);
            });

            Assert.Equal(strRun, strFlag);
            Assert.NotNull(JCalc.getRegScreenSaverStartDateTime());
            Assert.NotEmpty(downloaders);
            Assert.Equal(new Size(600, 400), size);
            Assert.NotEqual(Color.Black.ToArgb(), pixel.ToArgb());
            Assert.Equal("", JCalc.getRegJapanSora(strRun));
        }

        // With no downloader run before, a message box; once it is answered the program ends.
        [Fact]
        public void Start_BeforeTheDownloaderEverRan_ShowsAMessage_AndEnds()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(SaverForm).Assembly.Location + "\" /t") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = Path.Combine(Path.GetTempPath(), "JapanSoraHome" + Guid.NewGuid().ToString("N"));
            using (Process saver = Process.Start(start))
            {
                try
                {
                    Assert.False(saver.WaitForExit(5000));
                    // The box opens in the middle of the screen; with no window manager keys go to the window under the pointer.
                    Rectangle screen = Screen.PrimaryScreen.Bounds;
                    Process.Start("xdotool", "mousemove " + (screen.Width / 2) + " " + (screen.Height / 2) + " sleep 0.3 key Return").WaitForExit();
                    Assert.True(saver.WaitForExit(10000));
                    Assert.Equal(0, saver.ExitCode);
                }
                finally
                {
                    if (!saver.HasExited)
                    {
                        saver.Kill();
                    }
                }
            }
        }

        [Fact]
        public void RunDownloader_StartsNothing_WhenTheDownloaderRanInTheLastMinute()
        {
            string strExe = CopyDownloader(TestEnv.NewDownloaderFolder());
            JCalc.setRegDownloaderRunDateTime();
            JCalc.runDownloader();
            System.Threading.Thread.Sleep(500);
            Assert.Empty(TestEnv.ProcessesOf(strExe));
        }

        // The rotation shows the recent large pictures set by set, Typhoon2048 first.
        [Fact]
        public void Rotation_ShowsTheRecentLargePictures_SetBySet()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            TestEnv.Jpeg(TestEnv.LocalKochi(strDir, TestEnv.JstDay(0), 1), true);
            TestEnv.Jpeg(TestEnv.LocalKochi(strDir, TestEnv.JstDay(-1), 2), true);
            TestEnv.Jpeg(TestEnv.LocalKochi(strDir, TestEnv.JstDay(-10), 3), true);
            TestEnv.Jpeg(TestEnv.LocalKochi(strDir, TestEnv.JstDay(0), 4), false);
            TestEnv.Jpeg(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(0), 1), true);
            TestEnv.Jpeg(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(0), 2), true);

            SaverForm frm = new SaverForm(600, 400);
            cImgDispTop top = new cImgDispTop();
            List<string> shown = Enumerable.Range(0, 7).Select(i => Path.GetFileName(top.GetNextFileFullpath(frm).Replace('\\', '/'))).ToList();

            Func<string, int, int, string> name = (strSet, d, h) => Path.GetFileName(strSet == "HDFE"
                ? TestEnv.LocalKochi(strDir, TestEnv.JstDay(d), h) : TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(d), h));
            Assert.Equal(new[]
            {
                name("T", 0, 1), name("T", 0, 2), name("T", 0, 2),
                name("HDFE", -1, 2), name("HDFE", 0, 1), name("HDFE", 0, 1),
                name("T", 0, 1)
            }, shown);
            frm.Dispose();
        }

        // A picture that cannot be read (broken, or gone since the list was made) is skipped, and the next one shows.
        [Fact]
        public void Draw_SkipsAPictureThatCannotBeRead()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            TestEnv.Jpeg(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(0), 1), true);
            File.WriteAllBytes(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(0), 0), new byte[30000]);
            SaverForm frm = new SaverForm(600, 400);
            using (Bitmap bmp = new Bitmap(600, 400))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                PaintEventArgs e = new PaintEventArgs(g, new Rectangle(0, 0, 600, 400));
                frm.myOneDisplayProc.Draw(e, frm);
                frm.myOneDisplayProc.Draw(e, frm);
                Assert.NotEqual(0, bmp.GetPixel(300, 200).ToArgb());
            }
            frm.Dispose();
        }

        // /c, -c and /c:hwnd open the colour dialog; OK stores, Cancel does not.
        [Fact]
        public void ConfigDialog_OkStoresTheColour_CancelStoresNothing()
        {
            FolderWithPictures();
            TestEnv.RunLoop(() => Main("/c"), opened =>
            {
                ConfigForm frm = opened.OfType<ConfigForm>().Single();
                Find<RadioButton>(frm, "radioButtonPurple").Checked = true;
                Find<Button>(frm, "buttonOK").PerformClick();
            });
            Assert.Equal("Purple", JCalc.getRegJapanSora("color"));

            bool boolPurpleSelected = false;
            TestEnv.RunLoop(() => Main("-c"), opened =>
            {
                ConfigForm frm = opened.OfType<ConfigForm>().Single();
                boolPurpleSelected = Find<RadioButton>(frm, "radioButtonPurple").Checked;
                Find<RadioButton>(frm, "radioButtonYellow").Checked = true;
                Find<Button>(frm, "buttonCancel").PerformClick();
            });
            Assert.True(boolPurpleSelected);
            Assert.Equal("Purple", JCalc.getRegJapanSora("color"));

            Form host = new Form();
            host.Show();
            bool boolInTaskbar = true;
            TestEnv.RunLoop(() => Main("/c:" + host.Handle), opened =>
            {
                boolInTaskbar = opened.OfType<ConfigForm>().Single().ShowInTaskbar;
            });
            host.Close();
            Assert.False(boolInTaskbar);
        }

        // /s, no switch or an unknown one: a full-screen window per screen, showing a picture; closing clears the run flag.
        [Fact]
        public void SaverMode_CoversEachScreen_AndClosingClearsTheRunFlag()
        {
            FolderWithPictures();
            foreach (string[] args in new[] { new[] { "/s" }, new string[0], new[] { "/x" } })
            {
                List<Rectangle> bounds = null;
                string strFlag = null;
                Color pixel = Color.Black;
                TestEnv.RunLoop(() => Main(args), opened =>
                {
                    bounds = opened.OfType<SaverForm>().Select(f => f.Bounds).ToList();
                    strFlag = JCalc.getRegJapanSora(strRun);
                    pixel = MiddlePixel(opened.OfType<SaverForm>().First());
                });
                Assert.Equal(Screen.AllScreens.Select(s => s.Bounds).OrderBy(r => r.X), bounds.OrderBy(r => r.X));
                Assert.NotEqual(Color.Black.ToArgb(), pixel.ToArgb());
                Assert.Equal(strRun, strFlag);
                Assert.Equal("", JCalc.getRegJapanSora(strRun));
            }
        }

        private class InputSaver : SaverForm
        {
            public bool boolClosed;
            public InputSaver() : base(Screen.PrimaryScreen) { FormClosed += delegate { boolClosed = true; }; }
            public void Key() { OnKeyDown(new KeyEventArgs(Keys.A)); }
            public void ClickAt() { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
            public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
        }

        // A key, a click or a mouse move over 3 px closes the saver; a smaller move does not.
        [Fact]
        public void SaverWindow_ClosesOnKeyClickAndMovesOverThreePixels()
        {
            FolderWithPictures();
            // The pointer rests where the test's own moves begin, so the saver sees no other move.
            Cursor.Position = new Point(100, 100);
            bool boolClosedBySmallMove = true;
            Action<InputSaver>[] inputs =
            {
                s => s.Key(),
                s => s.ClickAt(),
                s => { s.MoveTo(100, 100); s.MoveTo(103, 97); boolClosedBySmallMove = s.boolClosed; s.MoveTo(107, 97); }
            };
            foreach (Action<InputSaver> input in inputs)
            {
                JCalc.setRegJapanSora(strRun, strRun);
                InputSaver frm = new InputSaver();
                bool boolClosed = false;
                TestEnv.RunLoop(() => Application.Run(frm), opened => { input(frm); boolClosed = frm.boolClosed; });
                Assert.True(boolClosed);
                Assert.Equal("", JCalc.getRegJapanSora(strRun));
            }
            Assert.False(boolClosedBySmallMove);
        }

        // /p <hwnd> and /p:<hwnd> run the preview inside the given window.
        [Fact]
        public void Preview_RunsInsideTheGivenWindow()
        {
            FolderWithPictures();
            Form host = new Form();
            host.Show();
            IntPtr hostRoot = Win32API.GetAncestor(host.Handle, Win32API.GetAncestorConst.GA_ROOT);
            foreach (string[] args in new[] { new[] { "/p", host.Handle.ToString() }, new[] { "/p:" + host.Handle } })
            {
                IntPtr saverRoot = IntPtr.Zero;
                SaverForm.SaverWindowType type = SaverForm.SaverWindowType.TestWindow;
                TestEnv.RunLoop(() => Main(args), opened =>
                {
                    SaverForm frm = opened.OfType<SaverForm>().Single();
                    saverRoot = Win32API.GetAncestor(frm.Handle, Win32API.GetAncestorConst.GA_ROOT);
                    type = frm.windowType;
                });
                Assert.Equal(SaverForm.SaverWindowType.PreviewWindow, type);
                Assert.Equal(hostRoot, saverRoot);
            }
            host.Close();
        }

        [Fact]
        public void GetImgPlace_FitsThePictureAndCentresIt()
        {
            int x, y, w, h;
            JCalc.getImgPlace(200, 100, 600, 400, out x, out y, out w, out h);
            Assert.Equal(new[] { 0, 50, 600, 300 }, new[] { x, y, w, h });
            JCalc.getImgPlace(100, 200, 600, 400, out x, out y, out w, out h);
            Assert.Equal(new[] { 200, 0, 200, 400 }, new[] { x, y, w, h });
        }
    }
}
