using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using JapanSoraImgDownloader;
using Xunit;

namespace JapanSora.Tests
{
    public class DownloaderTests
    {
        private static string Day(int intDays) => TestEnv.JstDay(intDays).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

        /// <summary>Runs act with the archives' first days set a few days back, as the tests need.</summary>
        private static void WithFirstDay(int intDays, Action act)
        {
            string strKochi = JPS_Static.FirstDay_Kochi_HDFE;
            string strTyphoon = JPS_Static.FirstDay_Typhoon_2048;
            JPS_Static.FirstDay_Kochi_HDFE = JPS_Static.FirstDay_Typhoon_2048 = Day(intDays);
            try
            {
                act();
            }
            finally
            {
                JPS_Static.FirstDay_Kochi_HDFE = strKochi;
                JPS_Static.FirstDay_Typhoon_2048 = strTyphoon;
            }
        }

        /// <summary>Runs act with every page and picture unanswered.</summary>
        private static void WithoutAnswer(Action act)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                act();
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        // The window opens, the path is recorded, and the refusal read from the version page is shown.
        [Fact]
        public void Start_RecordsThePath_AndShowsTheVersionRefusal()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(JCalc.JapanSoraRegKey, false);
            JapanDownloader frm = new JapanDownloader();
            frm.Show();
            try
            {
                Assert.True(frm.Visible);
                Assert.Contains("このバージョンは使えません", frm.textBox1.Text);
                Assert.Contains("http://imgdl-site.example/download/", frm.textBox1.Text);
                Assert.False(frm.timer1.Enabled);
                Assert.Equal(Assembly.GetEntryAssembly().Location, JCalc.getRegJapanSora(JCalc.st_RegDownloaderPath));
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void Start_WithTooLittleDisk_WritesTheFreeSize_AndChecksNothing()
        {
            TestEnv.NewDownloaderFolder();
            long lngSave = JPS_Static.HDDFreeSpaceByte;
            JPS_Static.HDDFreeSpaceByte = long.MaxValue;
            JapanDownloader frm = new JapanDownloader();
            try
            {
                frm.Show();
                Assert.Contains("GB", frm.textBox1.Text);
                Assert.DoesNotContain("このバージョン", frm.textBox1.Text);
                Assert.False(frm.timer1.Enabled);
            }
            finally
            {
                JPS_Static.HDDFreeSpaceByte = lngSave;
                frm.Close();
            }
        }

        // The stand-in's page refuses with its own links; no answer refuses with the defaults.
        [Fact]
        public void CheckVer_Refuses_WithThePagesLinks_OrTheDefaultsWithoutAnswer()
        {
            string strStatus, strMsg, strDownload, strBbs;
            new JPSCalc().CheckVer(out strStatus, out strMsg, out strDownload, out strBbs);
            Assert.Equal("0", strStatus);
            Assert.Equal("http://imgdl-site.example/download/", strDownload);
            Assert.Equal("http://imgdl-site.example/bbs/", strBbs);

            WithoutAnswer(() => new JPSCalc().CheckVer(out strStatus, out strMsg, out strDownload, out strBbs));
            Assert.Equal("0", strStatus);
            Assert.Equal(JPS_Static.strDownloadURL, strDownload);
        }

        // Every day back to the first day, the two archives taking turns, HDFE's past days through their
        // listing pages; only a day whose pictures were all saved is finished and skipped, another is listed again.
        [Fact]
        public void ArchiveDownload_FetchesEveryDay_DropsSmallPictures_AndSkipsFinishedDays()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            for (int d = -3; d <= 0; d++)
            {
                TestEnv.Serve(TestEnv.JstDay(d), 0, true);
            }
            TestEnv.Serve(TestEnv.JstDay(-2), 1, false);

            WithFirstDay(-3, () =>
            {
                JapanDownloader frm = new JapanDownloader();
                cImgDownloadTop top = new cImgDownloadTop(frm);
                Assert.True(TestEnv.PumpUntil(() => !top.timer1_OneProc(frm), 300));

                for (int d = -3; d <= -1; d++)
                {
                    Assert.True(File.Exists(TestEnv.LocalKochi(strDir, TestEnv.JstDay(d), 0)), "HDFE " + Day(d));
                    Assert.True(File.Exists(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(d), 0)), "Typhoon " + Day(d));
                }
                Assert.False(File.Exists(TestEnv.LocalKochi(strDir, TestEnv.JstDay(-2), 1)));
                Assert.False(File.Exists(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(-2), 1)));
                // HDFE has fewer pictures to try, so with the turns taken it finishes first (the log puts the newest line on top).
                int intHdfe = frm.textBox1.Text.IndexOf("高知HDFE読み込み完了");
                int intTyphoon = frm.textBox1.Text.IndexOf("デジタル台風2048読み込み完了");
                Assert.True(0 <= intTyphoon && intTyphoon < intHdfe, frm.textBox1.Text);
                string strList = File.ReadAllText(Path.Combine(strDir, "HDFE", "DownloadOKDay_LIST.txt"));
                Assert.Contains(Day(-3), strList);
                Assert.DoesNotContain(Day(-2), strList);
                Assert.DoesNotContain(Day(-1), strList);
                Assert.DoesNotContain(Day(0), strList);
                // Typhoon's hours other than 00 are not served, so none of its days is finished.
                Assert.False(File.Exists(Path.Combine(strDir, "2048x2048", "DownloadOKDay_LIST.txt")));

                bool boolNoNet;
                cImgDlABlock kochi = new cImgDlABlock(JPS_Static.emumImgBlock.HDFE, Day(-3), Day(0), frm);
                Assert.Equal(0, kochi.get1DayListKochi(Day(-3), out boolNoNet));
                Assert.True(boolNoNet);
                Assert.Equal(1, kochi.get1DayListKochi(Day(-2), out boolNoNet));
                cImgDlABlock typhoon = new cImgDlABlock(JPS_Static.emumImgBlock.Typhoon2048, Day(-3), Day(0), frm);
                Assert.Equal(23, typhoon.get1DayListTyphoon(Day(-3), JPS_Static.Path_Typhoon_2048));
            });
        }

        // A listing page that cannot load is taken as the server's access limit.
        [Fact]
        public void KochiListingWithoutAnswer_LogsTheAccessLimit_AndStopsTheTimer()
        {
            TestEnv.NewDownloaderFolder();
            JapanDownloader frm = new JapanDownloader();
            cImgDownloadTop top = new cImgDownloadTop(frm);
            cImgDlABlock block = new cImgDlABlock(JPS_Static.emumImgBlock.HDFE, Day(-1), Day(-1), frm);
            frm.timer1.Interval = 600000;
            frm.timer1.Start();
            bool boolCompleat = false;
            WithoutAnswer(() => block.timer1_OneProc(frm, top, out boolCompleat));
            Assert.False(frm.timer1.Enabled);
            Assert.Contains("アクセス制限", frm.textBox1.Text);
            frm.timer1.Stop();
        }

        // Today's Kochi picture that fails goes to the NG list once it is over two hours old.
        [Fact]
        public void FailedKochiPictureOfToday_IsListedNg_AndThenSkipped()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            DateTime now = JCalc.GetJSTTimeNow();
            string strUrl = "http://" + TestEnv.KochiHost + "/none/hf." + now.ToString("yyyyMMdd") + "00.jpg";
            string strPath = Path.Combine(strDir, "none.jpg");
            OneJpgDL dl = new OneJpgDL();
            Assert.True(dl.getImg(strUrl, strPath, ""));
            Assert.True(TestEnv.PumpUntil(() => dl.downloadClient == null, 30));

            string strNg = JCalc.getRegJapanSora(JCalc.st_RegJapanSoraDownloaderImgNg, "");
            if (now.Hour >= 3)
            {
                Assert.Contains(strUrl, strNg);
                Assert.Contains(now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), strNg);
                Assert.False(new OneJpgDL().getImg(strUrl, strPath, strNg));
            }
            else
            {
                Assert.Equal("", strNg);
            }
            Assert.False(File.Exists(strPath));
        }

        // From minute 29 the last days are checked again, Typhoon first, then HDFE.
        [Fact]
        public void NewestPictures_SetUpFirst_ThenTyphoon_ThenHdfe_ToTheEnd()
        {
            string strDir = TestEnv.NewDownloaderFolder();
            TestEnv.Serve(TestEnv.JstDay(-1), 0, true);
            WithFirstDay(-1, () =>
            {
                JapanDownloader frm = new JapanDownloader();
                cImgDownloadTop top = new cImgDownloadTop(frm);
                frm.textBox1.Text = "";
                Assert.True(top.timer1_NewImgProc(frm));
                Assert.Contains("HDFE", frm.textBox1.Text);
                Assert.Contains("Typhoon2048", frm.textBox1.Text);
                Assert.DoesNotContain("取得Img", frm.textBox1.Text);

                Assert.True(TestEnv.PumpUntil(() => !top.timer1_NewImgProc(frm), 300));
                int intHdfe = frm.textBox1.Text.IndexOf("高知newHDFE読み込み完了");
                int intTyphoon = frm.textBox1.Text.IndexOf("デジタル台風new2048読み込み完了");
                Assert.True(0 <= intHdfe && intHdfe < intTyphoon, frm.textBox1.Text);
                Assert.True(File.Exists(TestEnv.LocalKochi(strDir, TestEnv.JstDay(-1), 0)));
                Assert.True(File.Exists(TestEnv.LocalTyphoon(strDir, TestEnv.JstDay(-1), 0)));
            });
        }

        // The heartbeat keeps the screensaver from starting a second downloader.
        [Fact]
        public void Heartbeat_CountsAsRunningForOneMinute()
        {
            TestEnv.NewDownloaderFolder();
            Assert.False(JCalc.chkDownloaderRun());
            JCalc.setRegDownloaderRunDateTime();
            Assert.True(JCalc.chkDownloaderRun());
            DateTime now = JCalc.GetJSTTimeNow();
            JCalc.setRegJapanSora("JapanSoraDownloaderRun", now.AddMinutes(-2).ToString(JCalc.st_DateTimeFormat));
            Assert.False(JCalc.chkDownloaderRun());
            JCalc.setRegJapanSora("JapanSoraDownloaderRun", now.AddMinutes(5).ToString(JCalc.st_DateTimeFormat));
            Assert.False(JCalc.chkDownloaderRun());
        }

        [Fact]
        public void GetFirstDateWithList_FindsTheNewestDayMissingFromTheList()
        {
            SortedList<string, string> list = new SortedList<string, string> { { "2026/12/05", "1" }, { "2026/12/04", "1" } };
            Assert.Equal(new DateTime(2026, 12, 3), JCalc.GetFirstDateWithList("2026/12/01", "2026/12/05", list));
            list.Add("2026/12/03", "1");
            list.Add("2026/12/02", "1");
            Assert.Equal(new DateTime(2026, 12, 1), JCalc.GetFirstDateWithList("2026/12/01", "2026/12/05", list));
        }

        [Fact]
        public void IsTodayAndIsYesterday_MoveTheDayBackByTheHourOffset()
        {
            DateTime now = JCalc.GetJSTTimeNow();
            Assert.True(JCalc.IsToday(now.ToShortDateString(), 0));
            Assert.False(JCalc.IsToday(now.AddDays(-1).ToShortDateString(), 0));
            Assert.True(JCalc.IsToday(now.AddHours(-25).ToShortDateString(), 25));
            Assert.True(JCalc.IsYesterday(now.AddDays(-1).ToShortDateString(), 0));
            Assert.True(JCalc.IsYesterday(now.AddHours(-49).ToShortDateString(), 25));
            Assert.False(JCalc.IsYesterday(now.ToShortDateString(), 0));
        }

        [Fact]
        public void SetRegJapanSora_WithoutOverwrite_KeepsTheStoredValue()
        {
            TestEnv.NewDownloaderFolder();
            JCalc.setRegJapanSora("TestKey", "first", false);
            JCalc.setRegJapanSora("TestKey", "second", false);
            Assert.Equal("first", JCalc.getRegJapanSora("TestKey"));
            JCalc.setRegJapanSora("TestKey", "third", true);
            Assert.Equal("third", JCalc.getRegJapanSora("TestKey"));
        }
    }
}
