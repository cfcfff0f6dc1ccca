/*
 * Shared static helpers for the downloader and the screen saver. Every time calculation starts
 * from GetJSTTimeNow, so dates follow Japan time whatever the machine's zone is. Settings and run
 * timestamps are kept as strings under HKCU\Software\JapanSora through the setRegJapanSora and
 * getRegJapanSora overloads; timestamps are written with st_DateTimeFormat and read back with that
 * same format by chkDownloaderRun. Day strings used as list keys and folder names come from
 * ToShortDateString, so they follow the current culture. EncryptString and DecryptString share one
 * fixed key, IV and cipher setup, and the two must change together.
 */
namespace JapanSoraImgDownloader
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// ジャパンソラの計算
    /// </summary>
    public static class JCalc
    {
        #region "定数"

        /// <summary>ジャパンソラのレジストリ保存場所</summary>
        public static string JapanSoraRegKey = @"Software\JapanSora";

        /// <summary>Windowsのレジストリ保存場所</summary>
        private static string RegKeyDesktop = @"Control Panel\Desktop";

        /// <summary>レジストリ:ダウンローダーのパス</summary>
        public static string st_RegDownloaderPath = "DownloaderPath";

        /// <summary>レジストリ:ダウンローダー最終動作日時</summary>
        private static string st_RegJapanSoraDownloaderRun = "JapanSoraDownloaderRun";

        /// <summary>
        /// Registry value that holds the NG image list; OneJpgDL rewrites it when a download fails.
        /// </summary>
        public static string st_RegJapanSoraDownloaderImgNg = "JapanSoraDownloaderImgNg";

        public static string st_RegJapanSoraScreenSaverRun = "JapanSoraScreenSaverRun";

        /// <summary>レジストリ:スクリーンセーバー起動日時</summary>
        private static string st_RegScreenSaverStartDateTimeString = "ScreenSaverStartDateTime";

        /// <summary>レジストリ:Windows標準のスクリーンセーバーの設定</summary>
        public static string st_RegScreenSaveActive = "ScreenSaveActive";

        /// <summary>レジストリ:Windows標準の、スクリーンセーバーのファイルの場所</summary>
        public static string st_RegSCRNSAVE_EXE = "SCRNSAVE.EXE";

        /// <summary>レジストリ:Windows標準の、待ち時間</summary>
        public static string st_RegScreenSaveTimeOut = "ScreenSaveTimeOut";

        /// <summary>
        /// Used both to write timestamps and to ParseExact them back, so changing it makes
        /// timestamps already stored unreadable to chkDownloaderRun.
        /// </summary>
        public static string st_DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

        #endregion

        /// <summary>
        /// Returns true when the download drive has more free space than
        /// JPS_Static.HDDFreeSpaceByte. Otherwise returns false, with longNokoriSize set to the
        /// free space in units of 1,000,000,000 bytes, or left at 0 when the drive is not ready.
        /// </summary>
        public static bool ChkHddSize(out long longNokoriSize)
        {
            longNokoriSize = 0;
            // レジストリにセーブしてある、ダウンロード先のフォルダ(ドライブレター決定)を取得する
            string strDownLoadDrive = JCalc.getRegJapanSora(JCalc.st_RegDownloaderPath);
            // On the first run nothing is stored, so the executing assembly's drive is used. The
            // entry assembly's path is saved without overwriting, and runDownloader later launches
            // that path.
            if (strDownLoadDrive == null)
            {
                // 初めて動くときは」、自分のプログラムのドライブレター
                strDownLoadDrive = Assembly.GetExecutingAssembly().Location;
                // スクリーンセーバー起動判定用に真のプログラムの場所を保存する
                Assembly myAssemblyForIchiHozon = Assembly.GetEntryAssembly();
                JCalc.setRegJapanSora(JCalc.st_RegDownloaderPath, myAssemblyForIchiHozon.Location, false);
            }

            // ドライブレター
            strDownLoadDrive = strDownLoadDrive.Substring(0, 1);
            // Only the first character of the path is kept as the drive letter, so the stored path
            // must begin with a drive letter.
            DriveInfo myDI = new DriveInfo(strDownLoadDrive);
            if (myDI.IsReady == true)
            {
                // ディスク容量が足りている
                if (JPS_Static.HDDFreeSpaceByte < myDI.AvailableFreeSpace)
                {
                    return true;
                }

                // Integer division truncates: 5,500,000,000 free bytes gives 5.
                longNokoriSize = myDI.AvailableFreeSpace / 1000 / 1000 / 1000;
            }

            return false;
        }

        /// <summary>
        /// 開始日から存在しない「日」までを検索
        /// </summary>
        /// <param name="aFromDay">検索開始日</param>
        /// <param name="aList">画像の一覧</param>
        /// <returns>あった:存在しない「日」無かった:開始日</returns>
        public static DateTime GetFirstDateWithList(string aFromDay, string aTo_Day, SortedList<string, string> aList)
        {
            // The walk goes backwards from aTo_Day while the day is strictly later than aFromDay,
            // so the From day itself is never checked. With From = D and To = D+2, where D+2 is
            // listed and D+1 is not, the result is D+1. If every day is listed, the result is D.
            DateTime saveDay = DateTime.ParseExact(aFromDay, "yyyy/MM/dd", null);
            for (DateTime nowDate = DateTime.ParseExact(aTo_Day, "yyyy/MM/dd", null); saveDay < nowDate; nowDate = nowDate.AddDays(-1))
            {
                // Keys are looked up as short date strings, so aList must be keyed in the current
                // culture's short date format.
                string strNowDay = nowDate.ToShortDateString();
                if (aList.ContainsKey(strNowDay) == false)
                {
                    return nowDate;
                }
            }
            return saveDay;
        }

        /// <summary>
        /// 現在から検索開始日を求める
        /// </summary>
        /// <param name="intBaisu">何倍数えるか</param>
        /// <returns>７で割り切れる数を引いた、表示開始日</returns>
        public static string GetOldDayStringFromToday7bai(int intBaisu)
        {
            // 今日がどんな日か
            DateTime dtNowDay = JCalc.GetJSTTimeNow();
            // For intBaisu 2 this is 14 days before today in Japan time.
            dtNowDay = dtNowDay.AddDays(-7 * intBaisu);

            return dtNowDay.ToShortDateString();
        }

        /// <summary>
        /// 今日の系統の「日」の文字か
        /// </summary>
        /// <param name="aDateString"></param>
        /// <returns></returns>
        public static bool IsToday(string strDate, int intDiffHour)
        {
            // 24時間を過ぎると昨日になるか
            DateTime myNow = JCalc.GetJSTTimeNow().AddHours(-1 * intDiffHour);

            // 今日かどうか判定する
            int intPos = myNow.ToShortDateString().CompareTo(strDate);
            // Now is moved back by intDiffHour before the day strings are compared. With
            // intDiffHour 3 at 02:00 JST, the previous day's string still counts as today.
            if (intPos == 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsYesterday(string strDate, int intDiffHour)
        {
            // 24時間を過ぎると昨日になるか
            DateTime myNow = JCalc.GetJSTTimeNow().AddHours(-1 * 24 - intDiffHour);

            // 昨日かどうか判定する
            int intPos = myNow.ToShortDateString().CompareTo(strDate);
            // Shifts back 24 + intDiffHour hours, so intDiffHour 2 compares against the day that
            // was current 26 hours ago.
            if (intPos == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 月初めの日を求める
        /// </summary>
        /// <param name="theDay">日にち</param>
        /// <returns>その月の1日</returns>
        public static DateTime GetFirstDayOfMonth(this DateTime theDay)
        {
            // The time of day is dropped; the result is midnight.
            return new DateTime(theDay.Year, theDay.Month, 1);
        }

        /// <summary>
        /// 今月末日を求める
        /// </summary>
        /// <param name="theDay">　X年のｙ月</param>
        /// <returns></returns>
        public static DateTime GetLastDayOfMonth(this DateTime theDay)
        {
            int intLast = DateTime.DaysInMonth(theDay.Year, theDay.Month);
            return new DateTime(theDay.Year, theDay.Month, intLast);
        }

        /// <summary>
        /// 先月を求める
        /// </summary>
        /// <param name="theDay">string の日にち</param>
        /// <returns>strの日にちの先月を返す</returns>
        public static DateTime GetPrevMonth(this DateTime theDay)
        {
            // One day before the first of the month always falls in the previous month, and for
            // January that is December of the prior year. Taking that day's first then gives the
            // previous month's first day.
            DateTime prevthisMonthFirstDay = GetFirstDayOfMonth(theDay);
            prevthisMonthFirstDay = prevthisMonthFirstDay.AddDays(-1);

            return GetFirstDayOfMonth(prevthisMonthFirstDay);
        }

        /// <summary>
        /// 来月を求める
        /// </summary>
        /// <param name="theDay">string の日にち</param>
        /// <returns>strの日にちの来月を返す</returns>
        public static DateTime GetNextMonth(this DateTime theDay)
        {
            // The last day plus one is the first of the next month, at midnight.
            return GetLastDayOfMonth(theDay).AddDays(1);
        }

        /// <summary>
        /// スクリーンセーバー起動時間をレジストリに保存する
        /// </summary>
        /// <returns>日時文字列</returns>
        public static string setRegScreenSaverStartDateTime()
        {
            DateTime dt = JCalc.GetJSTTimeNow();
            string strDTNow = dt.ToString(JCalc.st_DateTimeFormat);
            // Stored in st_DateTimeFormat so it can be parsed back with the same format.
            JCalc.setRegJapanSora(st_RegScreenSaverStartDateTimeString, strDTNow);

            return strDTNow;
        }

        /// <summary>
        /// ダウンローダー起動時間をレジストリに保存する
        /// </summary>
        /// <returns>日時文字列</returns>
        public static string setRegDownloaderRunDateTime()
        {
            DateTime dt = JCalc.GetJSTTimeNow();
            string strDTNow = dt.ToString(JCalc.st_DateTimeFormat);
            // chkDownloaderRun reads this value to decide whether the downloader started less than
            // a minute ago.
            JCalc.setRegJapanSora(st_RegJapanSoraDownloaderRun, strDTNow);

            return strDTNow;
        }

        /// <summary>
        /// レジストリからスクリーンセーバーの最終起動時間を取得する
        /// </summary>
        /// <returns>日時文字列</returns>
        public static string getRegScreenSaverStartDateTime()
        {
            return getRegJapanSora(st_RegScreenSaverStartDateTimeString);
        }

        /// <summary>
        /// ダウンローダーの最終起動時刻を取得する
        /// </summary>
        /// <returns>日時文字列</returns>
        public static string getRegDownloaderRunDateTime()
        {
            return getRegJapanSora(st_RegJapanSoraDownloaderRun);
        }

        /// <summary>
        /// ダウンローダーの最終起動時刻が１分前か
        /// </summary>
        /// <returns>true:１分前  false:１分前じゃない</returns>
        public static bool chkDownloaderRun()
        {
            // With no record, dt is 30 days ahead, so the span is negative and the result is
            // false; a stored time in the future gives false too. TotalMinutes is truncated: 59
            // seconds ago gives 0, which is true, and 90 seconds gives 1, which is false.
            DateTime dt;
            string strDownloaderRunDateTime = getRegDownloaderRunDateTime();
            if (strDownloaderRunDateTime == null)
            {
                dt = JCalc.GetJSTTimeNow().AddDays(30);
            }
            else
            {
                dt = DateTime.ParseExact(strDownloaderRunDateTime, JCalc.st_DateTimeFormat, null);
            }

            // 現在時刻
            TimeSpan ts = JCalc.GetJSTTimeNow() - dt;
            long span = (long)ts.TotalMinutes;
            if (span < 0)
            {
                return false;
            }
            else
            {
                if (span < 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ジャパンソラレジストリ書き込み
        /// </summary>
        /// <param name="aKey">KEY情報</param>
        /// <param name="aValue">Value情報</param>
        public static void setRegJapanSora(string aKey, string aValue)
        {
            // CreateSubKey creates the key when it is missing, so writing also works on the first
            // run.
            RegistryKey hkJapanSora = Registry.CurrentUser.CreateSubKey(JapanSoraRegKey);
            hkJapanSora.SetValue(aKey, aValue);
            hkJapanSora.Close();
        }

        /// <summary>
        /// ジャパンソラレジストリ書き込み:上書き可能で
        /// </summary>
        /// <param name="aKey">Key</param>
        /// <param name="aValue">value</param>
        public static void setRegJapanSora(string aKey, string aValue, bool boolOverWrite)
        {
            RegistryKey hkJapanSora = Registry.CurrentUser.CreateSubKey(JapanSoraRegKey);

            // 既存の物があったときは書き込まない
            string strValue = (string)hkJapanSora.GetValue(aKey);
            // When boolOverWrite is false, an existing value is kept. The (string) cast assumes
            // that the stored value is a string.
            if ((strValue != null) && (boolOverWrite == false))
            {
                hkJapanSora.Close();
                return;
            }

            hkJapanSora.SetValue(aKey, aValue);
            hkJapanSora.Close();
        }

        /// <summary>
        /// Windowsレジストリ書き込み
        /// </summary>
        /// <param name="aKey">KEY情報</param>
        /// <param name="aValue">Value情報</param>
        public static void setRegDesktop(string aKey, string aValue)
        {
            RegistryKey hkDesktop = Registry.CurrentUser.CreateSubKey(RegKeyDesktop);
            hkDesktop.SetValue(aKey, aValue);
            hkDesktop.Close();
        }

        /// <summary>
        /// ジャパンソラレジストリ読み込み
        /// </summary>
        /// <param name="aKey">KEY情報</param>
        /// <returns>Value情報</returns>
        public static string getRegJapanSora(string aKey)
        {
            // A missing key returns null, the same as a missing value, so callers treat both as
            // not set.
            RegistryKey hkJapanSora = Registry.CurrentUser.OpenSubKey(JapanSoraRegKey, false);
            if (hkJapanSora == null)
            {
                return null;
            }

            string strValue = (string)hkJapanSora.GetValue(aKey);
            hkJapanSora.Close();

            return strValue;
        }

        /// <summary>
        /// ジャパンソラレジストリ読み込み
        /// </summary>
        /// <param name="aKey">KEY情報</param>
        /// <param name="strDef">デフォルト</param>
        /// <returns>Value情報</returns>
        public static string getRegJapanSora(string aKey, string strDef)
        {
            RegistryKey hkJapanSora = Registry.CurrentUser.OpenSubKey(JapanSoraRegKey, false);
            if (hkJapanSora == null)
            {
                return strDef;
            }

            // strDef is returned both when the key is missing and when the value is missing.
            string strValue = (string)hkJapanSora.GetValue(aKey, strDef);
            hkJapanSora.Close();

            return strValue;
        }

        /// <summary>
        /// 画像の表示位置と大きさを求める
        /// </summary>
        public static void getImgPlace(int gw, int gh, int mw, int mh, out int w1, out int h1, out int w2, out int h2)
        {
            // Fits the gw×gh image inside the mw×mh screen with its aspect kept. w1 and h1 are the
            // offset, and w2 and h2 are the drawn size, not right and bottom.
            double gAspect = (double)gw / gh;

            // When the screen is relatively narrower than the image, the width fills it and the
            // image is centred vertically. For a 1600×900 image on a 1024×768 screen, fH =
            // 900·1024/1600 = 576 and h1 = (768−576)/2 = 96.
            if ((double)mw / mh < gAspect)
            {
                int fH = gh * mw / gw;

                w1 = 0;
                h1 = (mh - fH) / 2;
                w2 = mw;
                h2 = fH;
            }
            else
            {
                // Otherwise the height fills the screen and the image is centred horizontally. For
                // an 800×600 image on 1920×1080, fW = 800·1080/600 = 1440 and w1 = (1920−1440)/2 =
                // 240.
                int fW = gw * mh / gh;

                w1 = (mw - fW) / 2;
                h1 = 0;
                w2 = fW;
                h2 = mh;
            }
        }

        /// <summary>
        /// 画像の表示位置と大きさを求める(画像の大きさのまま)
        /// </summary>
        public static void getImgPlaceTest(int gw, int gh, int mw, int mh, out int w1, out int h1, out int w2, out int h2)
        {
                // Places the image at its natural size in the top-left corner; the screen size is
                // ignored.
                w1 = 0;
                h1 = 0;
                w2 = gw;
                h2 = gh;
        }

        /// <summary>
        /// 前日の文字列を取得(1,2,3,22.....)
        /// </summary>
        /// <param name="intPrevDays"></param>
        /// <returns></returns>
        public static string GetPrevDateString(int intPrevDays)
        {
            // intPrevDays is added, so a past day needs a negative value, such as −1 for
            // yesterday.
            DateTime targetDay = GetJSTTimeNow().AddDays(intPrevDays);
            return GetDate2FolderString(targetDay);
        }

        /// <summary>
        /// ディレクトリに直接使える「日」の文字を返す
        /// </summary>
        /// <param name="aDay">日</param>
        /// <returns>ディレクトリ名</returns>
        public static string GetDate2FolderString(DateTime aDay)
        {
            // A short date with "/" separators becomes three nested folder names: year, month and
            // day.
            return aDay.ToShortDateString().Replace("/", "\\");
        }

        /// <returns></returns>日本標準時（現地の時刻
        public static DateTime GetJSTTimeNow()
        {
            DateTime nowUtcTime = DateTime.UtcNow;
            // This is a Windows time-zone id; FindSystemTimeZoneById throws if the zone is not
            // registered on the machine.
            TimeZoneInfo jstZone = TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time");
            DateTime jstTime = TimeZoneInfo.ConvertTimeFromUtc(nowUtcTime, jstZone);

            return jstTime;
        }

        /// <summary>
        /// ダウンローダーを起動する
        /// </summary>
        public static void runDownloader()
        {
            //最終起動時間を確認し1分以前であれば起動済みと思って動かさない
            if (!JCalc.chkDownloaderRun())
            {
                // レジストリにセーブしてある、 ダウンローダーの場所の取得
                string strDownLoaderPath = JCalc.getRegJapanSora(JCalc.st_RegDownloaderPath);
                // With no stored path, the user is told to run the downloader once and the process
                // ends here through Environment.Exit, so Process.Start below is never reached with
                // null.
                if (strDownLoaderPath == null)
                {
                    MessageBox.Show("ダウンローダーを先に1回動作させてください。インストーラーを使用していないため画像の保存場所が不明のためスクリーンセイバーが動作できません。ダウンローダーを1度動作させると画像の保存場所が設定されスクリーンセーバーが動作可能になります。"
                                           , "スクリーンセーバー稼働できず.ダウンローダーを先に1回動作させてください。"
                                           , MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    Application.Exit();
                    Environment.Exit(0);
                }
                // Launch failures are ignored, and this method records no run time itself.
                try {
                    System.Diagnostics.ProcessStartInfo psInfo = new System.Diagnostics.ProcessStartInfo();
                    psInfo.FileName = strDownLoaderPath;
                    psInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
                    System.Diagnostics.Process.Start(psInfo);
                } catch {
                }
            }
        }

        /// <summary>
        /// スクリーンセーバーを起動する
        /// </summary>
        public static void runScreenSaver()
        {
            // Windowsフォルダにあるスクリーンセーバーの場所
            string strJpsScrnSave = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\JapanSoraScreenSaver.scr";
            // The screen saver is launched by its fixed file name in the Windows folder; failures
            // are ignored.
            try {
                System.Diagnostics.ProcessStartInfo psInfo = new System.Diagnostics.ProcessStartInfo();
                psInfo.FileName = strJpsScrnSave;
                System.Diagnostics.Process.Start(psInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 暗合化
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private const string KEYSTR = "PLACEHOLDER_KEY_32_CHARACTERS_00";
        /// <summary>
        /// The key and IV are the UTF-8 bytes of these constants. The key's byte length must be a
        /// valid Rijndael key size, and the IV must match the 32-byte block size set below.
        /// </summary>
        private const string IVSTR = "PLACEHOLDER_IV_32_CHARACTERS_000";

        public static string EncryptString(string message)
        {
            //AES暗号化サービスプロバイダを作成し、キーとIVを設定する
            byte[] key = System.Text.Encoding.UTF8.GetBytes(KEYSTR);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(IVSTR);
            string encStr = null;

            RijndaelManaged aes = new RijndaelManaged();
            // A 256-bit block is Rijndael rather than standard AES, which fixes the block at 128
            // bits, so the output only decrypts with the same block size, as DecryptString uses.
            aes.BlockSize = 256;
            aes.Key = key;
            aes.IV = iv; //IVを設定しない場合は自動で作成される
            aes.Mode = CipherMode.CBC;
            // Zero padding is not removed on decryption, so decrypted text can end with '\0'
            // characters.
            aes.Padding = PaddingMode.Zeros;
            try
            {
                //暗号化されたデータを書き込むためのMemoryStreamを作成
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                //CryptoStreamを作成して、暗号化されたデータを書き込む
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(key, iv),
                    CryptoStreamMode.Write))
                {
                    // The writer is closed before the CryptoStream so the last block gets flushed;
                    // ms.ToArray still works after the streams are closed.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(cs))
                    {
                        //CryptoStreamに暗号化するデータを書き込む
                        sw.Write(message);

                        //StreamWriterを閉じる
                        sw.Close();
                    }

                    //CryptoStreamを閉じる（最後の.WriteLineの内容を書き出すため、StreamWriterより後で閉じる）
                    cs.Close();
                }

                //暗号化されたデータを取得して、Base64で文字列に変換する
                encStr = Convert.ToBase64String(ms.ToArray());

                //MemoryStreamを閉じる
                ms.Close();
            }
            catch (Exception ex)
            {
                // On failure the error is only written to the console and null is returned.
                Console.WriteLine("An error occurred: {0}", ex.Message);
            }
            finally
            {
                //RijndaelManagedオブジェクトを開放
                aes.Clear();
            }

            return encStr;
        }

        public static string DecryptString(string encstr)
        {
            //AES暗号化サービスプロバイダを作成し、キーとIVを設定する
            byte[] key = System.Text.Encoding.UTF8.GetBytes(KEYSTR);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(IVSTR);

            RijndaelManaged aes = new RijndaelManaged();
            aes.BlockSize = 256;
            aes.Key = key;
            aes.IV = iv; //IVを設定しない場合は自動で作成される
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.Zeros;

            //暗号化された文字列をbyte配列にする
            byte[] encBytes = System.Convert.FromBase64String(encstr);

            //復号化した文字列
            string strDecValue = "";

            // FromBase64String runs before this try, so invalid Base64 throws to the caller.
            // Decryption errors are caught here and give an empty string.
            try
            {
                //ストリームを作成して復号化する
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(encBytes))
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(key, iv),
                        CryptoStreamMode.Read))
                    {
                        // The result may end with '\0' characters from zero padding; callers that
                        // need the exact text must trim them or read a fixed prefix, as CheckVer
                        // does.
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(cs))
                        {
                            //復号化された文字を取得する
                            strDecValue = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: {0}", ex.Message);
            }
            finally
            {
                //RijndaelManagedオブジェクトを開放
                aes.Clear();
            }

            return strDecValue;
        }
    }
}
