/*
 * Downloads one image source day by day, walking backward from a start date and doing one step per
 * timer tick. The constructor works out the source URL, the local folder and the earliest allowed
 * day, and loads the list of completed days from a text file. timer1_OneProc alternates between
 * two modes. In aDay it asks one of the list builders to queue the current day's missing images
 * into aDayImgDic and moves the date back. In aImg it downloads one queued image per call through
 * timer1_OneImgDownload. A day goes into the completed list once its images are on disk, so later
 * runs skip it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace JapanSoraImgDownloader
{
    public class cImgDlABlock
    {
        /// <summary>
        /// Chooses which source the constructor sets up; only HDFE and Typhoon2048 are handled, and
        /// any other value leaves the URL, folder and hour offset unset.
        /// </summary>
        JPS_Static.emumImgBlock myImgBlock;
        /// <summary>
        /// Hour offset given to JCalc.IsToday when deciding whether an HDFE day may be marked
        /// complete.
        /// </summary>
        int myDiffHour;
        private string strNetURL;
        /// <summary>
        /// Local root for this block, ending in a backslash; each day gets a subfolder under it and
        /// the completed-day list file sits directly in it.
        /// </summary>
        private string strHddPath;
        JapanDownloader JapanDownloaderObj;

        private enum DL_Mode { aDay, aImg, Comp };

        /// <summary>
        /// Starts at aDay, the default enum value, so the first tick builds a day's queue.
        /// </summary>
        private DL_Mode DownloadMode;
        /// <summary>
        /// Day currently being scanned; it moves back one day after each aDay step, so the walk
        /// runs from the newest day toward strFromDay.
        /// </summary>
        private DateTime dtProcDate;//開始初日
        private string strFromDay, strTo_Day;
        /// <summary>
        /// Images still to fetch, keyed by remote URL with the local file path as value;
        /// timer1_OneImgDownload takes the first entry in the comparer's order and removes it.
        /// </summary>
        private SortedDictionary<string, string> aDayImgDic = new SortedDictionary<string, string>(new DescComparer<string>());//当日のデータ
        // 逆ソート順で挿入しなければ、取得OKの日付データを毎日全てアクセスする必要がない
        private SortedList<string, string> OkDayList = new SortedList<string, string>(new DescComparer<string>());
        /// <summary>
        /// Read into OkDayList by the constructor and rewritten after each addition, so completed
        /// days persist across runs.
        /// </summary>
        private const string strDownloadOkListFileName = @"DownloadOKDay_LIST.txt"; //取得OKの日付を保管
        /// <summary>
        /// Registry value read during a today HDFE scan and passed to getImg for every download; it
        /// is reset to empty for each new day.
        /// </summary>
        string strNgImgList = "";
        /// <summary>
        /// Local paths of every image tried for the current day, whether or not getImg succeeded;
        /// checked against the disk before the day is marked complete, then cleared.
        /// </summary>
        private List<string> aDayImgPathList = new List<string>();//当日の取得を試した画像の保存先

        JPSCalc aJPSCalc = new JPSCalc();

        public cImgDlABlock(JPS_Static.emumImgBlock aImgBlock
                            , string aFromDay, string aTo_Day
                            , JapanDownloader aJapanDownloader
                            )
        {
            // The order matters: the block choice sets URL and folder, strFromDay is clamped, and
            // only then is the OK list read from strHddPath and the first date chosen from it.
            JapanDownloaderObj = aJapanDownloader;
            myImgBlock = aImgBlock;
            switch (myImgBlock)
            {
                case JPS_Static.emumImgBlock.HDFE:
                    myDiffHour = JPS_Static.intDiffHour_HDFE;
                    break;
                case JPS_Static.emumImgBlock.Typhoon2048:
                    myDiffHour = JPS_Static.intDiffHour_Typhoon;
                    break;
            }
            // The folder of the path stored in the registry becomes the root of every block's
            // image folders.
            string RootDir = JCalc.getRegJapanSora(JCalc.st_RegDownloaderPath);
            RootDir = System.IO.Path.GetDirectoryName(RootDir);
            JapanDownloaderObj.textBox1.Text
                = string.Format("{4} Checking {1}-{2} {0}\r\n{3}",
                JPS_Static.GetImgBlockString(aImgBlock), aFromDay, aTo_Day,
                       JapanDownloaderObj.textBox1.Text,
                       JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat));
            switch (myImgBlock)
            {
                case JPS_Static.emumImgBlock.HDFE:
                    strNetURL = JPS_Static.URL_Kochi_HDFE;
                    strHddPath = RootDir + @"\" + JPS_Static.Path_Kochi_HDFE + @"\";
                    // CompareTo is a culture-aware string comparison; when the block's first day
                    // sorts after aFromDay, the block's first day is used instead, so the walk
                    // never goes earlier than that day.
                    if (0 < JPS_Static.FirstDay_Kochi_HDFE.CompareTo(aFromDay))
                    {
                        strFromDay = JPS_Static.FirstDay_Kochi_HDFE;
                    }
                    else
                    {
                        strFromDay = aFromDay;
                    }
                    break;
                case JPS_Static.emumImgBlock.Typhoon2048:
                    strNetURL = JPS_Static.URL_Typhoon_2048;
                    strHddPath = RootDir + @"\" + JPS_Static.Path_Typhoon_2048 + @"\";
                    if (0 < JPS_Static.FirstDay_Typhoon_2048.CompareTo(aFromDay))
                    {
                        strFromDay = JPS_Static.FirstDay_Typhoon_2048;
                    }
                    else
                    {
                        strFromDay = aFromDay;
                    }
                    break;
            }
            strTo_Day = aTo_Day;
            aDayImgDic.Clear();

            aJPSCalc.FileInputListString2(strHddPath + strDownloadOkListFileName, OkDayList);
            // OkDayList以外から,from 以上, to 以下をとって来る
            dtProcDate = JCalc.GetFirstDateWithList(strFromDay, strTo_Day, OkDayList);//OkDayListに無いstrFromDay以降,
        }

        // 1回コールされると1ステップ処理後制御戻す
        // ３分に１ｍｓみたいなタイマーに使う
        /// <summary>
        /// タイマー起因で、取得毎に抜ける
        /// </summary>
        public void timer1_OneProc(JapanDownloader mainForm, cImgDownloadTop ImgDownloadTopObj, out bool boolCompleat)
        {
            // Lets the form handle pending messages before the step, so the window stays
            // responsive under repeated timer calls.
            Application.DoEvents();
            boolCompleat = false;
            switch (DownloadMode)
            {
                case DL_Mode.aDay:
                    // A non-null client means a download is still running, so this tick does
                    // nothing; the new WebClient only marks the block busy during the scan and is
                    // set back to null at the end.
                    if (null == ImgDownloadTopObj.OneJpgDLobj.downloadClient)
                    {
                        //取得オブジェクト新規のみ
                        ImgDownloadTopObj.OneJpgDLobj.downloadClient = new System.Net.WebClient();
                        string strDay = dtProcDate.ToShortDateString();
                        // The walk ends once the current day's string sorts before strFromDay in
                        // ordinal order; strDay comes from ToShortDateString, so both strings must
                        // share one format for this test to hold.
                        if (0 > string.CompareOrdinal(strDay, strFromDay))
                        {
                            boolCompleat = true;
                            mainForm.timer1.Interval = mainForm.intTimerNoNet;
                            ImgDownloadTopObj.OneJpgDLobj.downloadClient = null;
                            break;
                        }

                        strNgImgList = "";
                        switch (myImgBlock)
                        {
                            case JPS_Static.emumImgBlock.HDFE:
                                bool boolNoNet = true;
                                if (JCalc.IsToday(strDay, 0))
                                {
                                    //今日は最新データのみ
                                    int imgCnt = getTodayListKochi(strDay);
                                    strNgImgList = JCalc.getRegJapanSora(JCalc.st_RegJapanSoraDownloaderImgNg, "");
                                    // A stored value that does not mention today is cleared in the
                                    // registry, while strNgImgList keeps the old value for this
                                    // day's downloads.
                                    if (("" != strNgImgList) && (!strNgImgList.Contains(strDay)))
                                    {
                                        JCalc.setRegJapanSora(JCalc.st_RegJapanSoraDownloaderImgNg, "");
                                    }
                                    if (0 < imgCnt)
                                    {
                                        DownloadMode = DL_Mode.aImg;
                                        if (boolNoNet)
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                        }
                                        else
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                        }
                                    }
                                    else if (0 == imgCnt)
                                    {
                                        if (boolNoNet)
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                        }
                                        else
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                        }
                                    }
                                    else if (-1 == imgCnt)
                                    {
                                        mainForm.timer1.Enabled = false;
                                        mainForm.textBox1.Text = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat)
                                                   + "HDFE画像について今日はサーバーのアクセス制限に引っかかってダウンロードできません。明日には再開可能です。\r\n"
                                                   + mainForm.textBox1.Text;
                                        mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                    }
                                }
                                else
                                {
                                    // A past day is scanned from the source's listing page; NoNet
                                    // comes back true only when the day is already in OkDayList,
                                    // so the caller picks intTimerNoNet.
                                    int imgCnt = get1DayListKochi(strDay, out boolNoNet);
                                    if (0 < imgCnt)
                                    {
                                        if (boolNoNet)
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                        }
                                        else
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                        }
                                        DownloadMode = DL_Mode.aImg;
                                    }
                                    else if (0 == imgCnt)
                                    {
                                        if (boolNoNet)
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                        }
                                        else
                                        {
                                            mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                        }
                                    }
                                    else if (-1 == imgCnt)
                                    {
                                        // get1DayListKochi returns -1 when the browser produced no
                                        // document; the timer is stopped and a message is put at
                                        // the top of the log box, and the date has still moved
                                        // back one day.
                                        mainForm.timer1.Enabled = false;
                                        mainForm.textBox1.Text = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat)
                                                   + "HDFE画像について今日はサーバーのアクセス制限に引っかかってダウンロードできません。明日には再開可能です。\r\n"
                                                   + mainForm.textBox1.Text;
                                        mainForm.timer1.Interval = mainForm.intTimerNetFolder;
                                    }
                                }
                                break;
                            case JPS_Static.emumImgBlock.Typhoon2048:
                                // Any nonzero count of queued Typhoon images switches to aImg on
                                // the next tick.
                                int imgCnt2 = get1DayListTyphoon(strDay, JPS_Static.Path_Typhoon_2048);
                                if (0 == imgCnt2)
                                {
                                    mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                }
                                else
                                {
                                    mainForm.timer1.Interval = mainForm.intTimerNoNet;
                                    DownloadMode = DL_Mode.aImg;
                                }
                                break;
                        }
                        // Runs even when the scan found nothing or failed, so a day with no
                        // missing images is passed over in a single tick.
                        dtProcDate = dtProcDate.AddDays(-1); //次の日

                        ImgDownloadTopObj.OneJpgDLobj.downloadClient = null;
                    }
                    break;
                case DL_Mode.aImg:
                    //複数日で1-->0になることがある
                    int remainCnt = timer1_OneImgDownload(mainForm,ImgDownloadTopObj);
                    // The last download of the day must have ended before its result is checked.
                    if ((0 == remainCnt) && (null == ImgDownloadTopObj.OneJpgDLobj.downloadClient))
                    {
                        DownloadMode = DL_Mode.aDay;
                        // dtProcDate has already moved one day back, so this day is the one whose
                        // images just ran out. Today and yesterday are never recorded, because new
                        // pictures may still arrive for them, and neither is a day with a picture
                        // that was not saved, so that it is tried again.
                        DateTime dtProcDateNext = dtProcDate.AddDays(1);
                        //全画像を保存できた日だけリストへINSERTする。
                        string strDay = dtProcDateNext.ToShortDateString();
                        // TrueForAll returns true on an empty list, so a day whose path list is
                        // empty also passes this test.
                        if (!JCalc.IsToday(strDay, 0) && !JCalc.IsYesterday(strDay, 0) && aDayImgPathList.TrueForAll(System.IO.File.Exists))
                        {
                            // Add throws if the day is already listed; the empty catch swallows
                            // that and any failure to write the file, and the mode switch and
                            // clearing still happen.
                            try
                            {
                                OkDayList.Add(strDay, @"1");
                                aJPSCalc.FileOutputListString2(strHddPath + strDownloadOkListFileName, OkDayList);
                            }
                            catch
                            {
                                //キー重複エラー
                            }
                        }
                        aDayImgPathList.Clear();
                    }
                    // Set on every aImg tick, including ticks where the previous download was
                    // still running.
                    mainForm.timer1.Interval = mainForm.intTimerNetImgDownload;
                    break;
            }
        }
        //*****************************************************
        //高知の当日＆前日インフレーターではHDFEのみ
        //*****************************************************

        /// <summary>
        /// 指定日付の全カテゴリ取得（コロナ以外）
        /// </summary>
        /// <param name="strDay">指定日付</param>
        /// <returns>未取得にかかわらず、辞書にはいった対象物の件数</returns>
        public int get1DayListKochi(string strDay, out bool NoNet)
        {
            // Loads the day's listing page in a hidden browser and queues every .jpg link whose
            // text names a file inside the day folder and not yet on disk; returns the number
            // queued, 0 for a listed day, or -1 when no document was loaded.
            int intQueuedCnt = 0;
            int intSavedCnt = 0;
            NoNet = false;
            if (OkDayList.ContainsKey(strDay))
            {
                NoNet = true;
                return 0;
            }

            //過去日は1タイプのみ
            string url = strNetURL + strDay;

            // The day folder is created before any download so getImg can write into it.
            string strHddYearPath = strHddPath + strDay + @"/";
            if (!System.IO.Directory.Exists(strHddYearPath))
            {
                System.IO.Directory.CreateDirectory(strHddYearPath);
            }
            NonDispBrowser NonDispBrowserObj = new NonDispBrowser();
            NonDispBrowserObj.NavigateAndWait(url);

            var HtmlDocumentObj = NonDispBrowserObj.Document;

            if (null == HtmlDocumentObj)
            {
                return -1;
            }
            foreach (HtmlElement elm in HtmlDocumentObj.GetElementsByTagName("A"))
            {
                Application.DoEvents();
                // The link text, not the URL, gives the local file name, so it goes through
                // IsInsideFolder before use; line breaks are stripped from the URL first.
                string link = elm.GetAttribute("href");
                string text = elm.InnerText;
                if (!string.IsNullOrEmpty(link) && !string.IsNullOrEmpty(text))
                {
                    link = link.Replace("\r\n", "");
                    // GetExtension keeps the dot and the comparison is case-sensitive, so a link
                    // ending in .JPG is not queued.
                    if ((@".jpg" == System.IO.Path.GetExtension(link)) && IsInsideFolder(strHddYearPath, text))
                    {
                        if (false == System.IO.File.Exists(strHddYearPath + text))
                        {
                            aDayImgDic.Add(link, strHddYearPath + text);
                            intQueuedCnt++;
                        }
                        else
                        {
                            intSavedCnt++;
                        }
                    }
                }
            }
            // te-buru tyekkuhasyori  ...取得できた時以外には取得済み入りしないこと
            if ((10 < intSavedCnt) && (0 == intQueuedCnt))
            {
                // A day is marked complete only when more than ten images are already saved and
                // none is missing, and it is neither today nor today under the block's hour
                // offset; for example 24 saved and 0 queued on an older day adds it.
                if (!JCalc.IsToday(strDay, 0))
                {
                    if (!JCalc.IsToday(strDay, myDiffHour))
                    {
                        OkDayList.Add(strDay, @"1");
                        aJPSCalc.FileOutputListString2(strHddPath + strDownloadOkListFileName, OkDayList);
                    }
                }
            }
            return intQueuedCnt;
        }//get1DayListKochi

        /// <summary>
        /// ファイル名が保存フォルダ内を指しているか
        /// </summary>
        private static bool IsInsideFolder(string strFolder, string strFileName)
        {
            // Both paths are made absolute; the file path must then be strictly longer than the
            // folder and start with it, ignoring case. A name such as ..\x.jpg resolves above the
            // folder and fails, and any exception from a malformed path also gives false.
            try
            {
                string strBase = System.IO.Path.GetFullPath(strFolder);
                string strFull = System.IO.Path.GetFullPath(strFolder + strFileName);
                return (strFull.Length > strBase.Length)
                    && strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 当日インフレーター時の取得ファイル名
        /// </summary>
        public int getTodayListKochi(string strDay)
        {
            // Queues the day's hourly files by building each URL and file name from the date, from
            // the last expected hour down to hour 0, and skips files already on disk; returns the
            // number queued.
            int intQueuedCnt = 0;
            int intSavedCnt = 0;
            if (OkDayList.ContainsKey(strDay))
            {
                return 0;
            }

            //当日は最新のURL取得
            string aPath = strHddPath + strDay + @"/";
            if (!System.IO.Directory.Exists(aPath))
            {
                System.IO.Directory.CreateDirectory(aPath);
            }
            // strDay is read as yyyy/MM/dd: characters 0-3 give the year, 5-6 the month and 8-9
            // the day, and the name date becomes yyyyMMdd.
            string strYear = strDay.Substring(0, 4);
            string strMonth = strDay.Substring(5, 2);
            string strDayOfMonth = strDay.Substring(8, 2);

            string strNameDate = strDay.Substring(0, 4) +
                                    strDay.Substring(5, 2) +
                                    strDay.Substring(8, 2);
            DateTime JSTdatetimeNow = JCalc.GetJSTTimeNow();

            int intLastHour;//初回だけ逆順で1日分取得。夜間対応。非対応は最初だけ残ってしまう
            // For today the newest hour is one or two hours back, depending on whether the minute
            // has reached Maiji29; at hour 10 before that minute, hours 08 down to 00 are queued,
            // nine files. Just after midnight the value is negative and nothing is queued.
            if (JCalc.IsToday(strDay, 0))
            {
                if (JSTdatetimeNow.Minute < JPS_Static.Maiji29)
                {
                    intLastHour = JSTdatetimeNow.Hour - 2;
                }
                else
                {
                    intLastHour = JSTdatetimeNow.Hour - 1;
                }
            }
            else if(JCalc.IsYesterday(strDay, 0) && ((JSTdatetimeNow.Hour == 0) && (JSTdatetimeNow.Minute < JPS_Static.Maiji29)))
            {
                // Just after midnight, before the Maiji29 minute, yesterday's last hour is not
                // queued yet.
                intLastHour = 22;
            }
            else
            {
                intLastHour = 23;
            }
            for (int i = intLastHour; 0 <= i; i--)
            {
                Application.DoEvents();
                string strSourceHour = i.ToString("00");

                string FileNameLeaf = string.Format("hf.{0}{1}.jpg", strNameDate, strSourceHour);
                string url = string.Format(@"http://weather.is.kochi-u.ac.jp/sat/hdfe/{0}/{1}/{2}/{3}", strYear, strMonth, strDayOfMonth, FileNameLeaf);
                if (false == System.IO.File.Exists(aPath + FileNameLeaf))
                {
                    aDayImgDic.Add(url, aPath + FileNameLeaf);
                    intQueuedCnt++;
                }
                else
                {
                    intSavedCnt++;
                }
            }
            // te-buru tyekkuhasyori  ...取得できた時以外には取得済み入りしないこと
            if ((10 < intSavedCnt) && (0 == intQueuedCnt))
            {
                // Same completion rule as for past days; today never passes the first check.
                if (!JCalc.IsToday(strDay, 0))
                {
                    if (!JCalc.IsToday(strDay, myDiffHour))
                    {
                        OkDayList.Add(strDay, @"1");
                        aJPSCalc.FileOutputListString2(strHddPath + strDownloadOkListFileName, OkDayList);
                    }
                }
            }
            return intQueuedCnt;
        }//getTodayListKochi

        /// <summary>
        /// ハリケーン画像
        /// </summary>
        public int get1DayListTyphoon(string strDay, string strSize)
        {
            // Queues the day's hourly images of size strSize newest hour first, building URLs from
            // the date and skipping files already saved; returns the number queued, or 0 for a
            // listed day.
            int intQueuedCnt = 0;
            int intSavedCnt = 0;
            if (OkDayList.ContainsKey(strDay))
            {
                return 0;
            }
            //過去日は1タイプのみ

            string strHddYearPath = strHddPath+ strDay + @"/";
            if (!System.IO.Directory.Exists(strHddYearPath))
            {
                System.IO.Directory.CreateDirectory(strHddYearPath);
            }
            string strYear = strDay.Substring(0, 4);
            // The name date uses a two-digit year, so yyyy/MM/dd gives yyMMdd.
            string strNameDate = strDay.Substring(2, 2) +
                                    strDay.Substring(5, 2) +
                                    strDay.Substring(8, 2);

            DateTime JSTdatetimeNow = JCalc.GetJSTTimeNow();

            int intLastHour;//初回だけ逆順で1日分取得。夜間対応。非対応は最初だけ残ってしまう
            // For today the newest hour trails the current hour by intDiffHour_Typhoon minus one;
            // for yesterday the range is the current hour plus that offset plus three, capped at
            // 23, so early in the day only part of yesterday is queued.
            if (JCalc.IsToday(strDay, 0))
            {
                intLastHour = JSTdatetimeNow.Hour - JPS_Static.intDiffHour_Typhoon + 1;
            }
            else if (JCalc.IsYesterday(strDay, 0))
            {
                intLastHour = JSTdatetimeNow.Hour + JPS_Static.intDiffHour_Typhoon + 3;
                intLastHour = Math.Min(intLastHour, 23);
            }
            else
            {
                intLastHour = 23;
            }
            for (int i = intLastHour; 0 <= i; i--)
            {
                Application.DoEvents();
                string strSourceHour = i.ToString("00");

                //名前が違うが、バツは開始標の略称、自分が開始する時刻を書いている
                //同一のHMW8+日付+時刻を2パターン用意しているが、大きさが違うだけ
                string FileNameLeaf = @"HMW8" + strNameDate + strSourceHour + ".globe.1.jpg";
                string url = @"http://agora.ex.nii.ac.jp/digital-typhoon/globe/color/" + strYear + @"/" + strSize + @"/" + FileNameLeaf;
                if (false == System.IO.File.Exists(strHddYearPath + FileNameLeaf))
                {
                    aDayImgDic.Add(url, strHddYearPath + FileNameLeaf);
                    intQueuedCnt++;
                }
                else
                {
                    intSavedCnt++;
                }
            }
            // te-buru tyekkuhasyori  ...取得できた時以外には取得済み入りしない
            if ((24 <= intSavedCnt) && (0 == intQueuedCnt))
            {
                // Added once at least 24 files are saved and none is queued; unlike the HDFE
                // builders there is no separate today check here.
                OkDayList.Add(strDay, @"1");
                aJPSCalc.FileOutputListString2(strHddPath + strDownloadOkListFileName, OkDayList);
            }
            return intQueuedCnt;
        }//get1DayListTyphoon

        /// <summary>
        /// 新ルートで取得できる単独画像
        /// </summary>
        private int timer1_OneImgDownload(JapanDownloader mainForm,cImgDownloadTop ImgDownloadTopObj)
        {
            // Takes at most one entry per call. The first queued image goes to getImg, its path is
            // recorded and the entry is removed whether or not getImg returned true, so it is not
            // queued again in this day's run. Returns the remaining count, 0 for an empty queue,
            // or -1 while a download client is still set.
            JapanDownloaderObj = mainForm;
            if (null == ImgDownloadTopObj.OneJpgDLobj.downloadClient)
            {
                //個別にダウンロードするスポーナーは必要か？たぶんいらない。列挙の条件外れで解決
                foreach (KeyValuePair<string, string> oneImg in aDayImgDic)
                {
                    if (ImgDownloadTopObj.OneJpgDLobj.getImg(oneImg.Key, oneImg.Value, strNgImgList))
                    {
                        JapanDownloaderObj.textBox1.Text
                        = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat) + "取得Img=" + oneImg.Key + "\r\n" + JapanDownloaderObj.textBox1.Text;
                    }
                    aDayImgPathList.Add(oneImg.Value);
                    aDayImgDic.Remove(oneImg.Key);
                    // Breaking right after Remove keeps the foreach from going on over the changed
                    // dictionary.
                    break;//基本的に1件しか取らない
                }
                return aDayImgDic.Count;
            }
            else
            {
                return -1;
            }
        }

    }//cImgDlABlock
}//namespace
