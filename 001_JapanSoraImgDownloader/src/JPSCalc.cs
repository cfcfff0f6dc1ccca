/*
 * CheckVer decides whether this build may run. It loads a version-check page in a hidden browser
 * and reads the page's anchors. A CheckString anchor must carry an encrypted date within two days
 * of Japan time, and an OkVer anchor must list this assembly's major.minor.build; that anchor's
 * status and message are then returned. Other anchors can replace the default download and BBS
 * URLs. The two list methods save and load a SortedList as Shift_JIS "key,value" lines.
 */
namespace JapanSoraImgDownloader
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.FileIO;

    /// <summary>
    /// ジャパンソラの実装
    /// </summary>
    public class JPSCalc
    {
        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="a_strStatus">0:NG,1:指定日まで使える 2:有料会員</param>
        /// <param name="a_strMsg">メッセージ</param>
        /// <param name="a_strUrlBbs">掲示板URL</param>
        /// <param name="a_strUrlDownload">ダウンロードURL</param>
        public void CheckVer(out string strVerStatus, out string strMsg, out string strUrlDownload, out string strUrlBbs)
        {
            // These defaults mean any early return reports status "0" with the default message.
            strVerStatus = "0";

            // (1) デフォルト値を設定する
            strUrlDownload = JPS_Static.strDownloadURL;
            strUrlBbs = JPS_Static.strBBSUrl;
            strMsg = "このバージョンは使えません。新しいバージョンをダウンロードしてください。";

            bool boolVerStatus = false;
            bool boolVerOK = false;

            // （２）ヘッドレスブラウザを起動してverCHKに接続する
            NonDispBrowser myHeadlessBrowser = new NonDispBrowser();
            // The wait result is ignored, so on timeout whatever document has loaded is still
            // scanned.
            myHeadlessBrowser.NavigateAndWait(JPS_Static.VerChkURL);

            // 接続したページを取得する
            HtmlDocument myDoc = myHeadlessBrowser.Document;
            if (myDoc == null)
            {
                return;
            }

            // 現在のバージョンを取得する
            Version MyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // HTML→タグが「A」を対象とする
            foreach (HtmlElement myLink in myDoc.GetElementsByTagName("A"))
            {
                Application.DoEvents();

                // ＨＲＥＦタグの中味
                string strHRef = myLink.GetAttribute("href");

                // タグに囲まれている文字を表示
                string strTagText = myLink.InnerText;

                // バージョンを比較してファイルの中に「OkVer」が書かれていたらOK'
                string strFileName = strHRef.Substring(JPS_Static.strVerSite.Length);

                // Every href is assumed to start with JPS_Static.strVerSite; the rest is the file
                // name compared with OkVer below, and the CheckString branch strips the same
                // prefix before decrypting.
                if (!string.IsNullOrEmpty(strHRef) & !string.IsNullOrEmpty(strTagText))
                {
                    strTagText = strTagText.Replace("\r\n", "");
                    strHRef = strHRef.Replace("\r\n", "");

                    if ("CheckString" == strTagText)
                    {
                        //現在より２日以上前のページ、もしくは未来のページなら使あせない'
                        strHRef = strHRef.Substring(JPS_Static.strVerSite.Length);
                        // Only the first ten characters of the decrypted text are parsed as
                        // yyyy/MM/dd, so any trailing padding characters do not matter.
                        DateTime dtFromAcs = DateTime.ParseExact(JCalc.DecryptString(strHRef).Substring(0, "2017/05/13".Length), "yyyy/MM/dd", null);
                        TimeSpan ts = JCalc.GetJSTTimeNow() - dtFromAcs;
                        // Duration makes the difference absolute, so a date up to 48 hours before
                        // or after now passes. Any other date returns at once with the failing
                        // defaults, even if OkVer already matched.
                        ts = ts.Duration();

                        // 2日(48時間)より以上差があるか
                        TimeSpan tsLimit = new TimeSpan(2, 0, 0, 0);
                        if (ts < tsLimit)
                        {
                            boolVerStatus = true;
                            continue;
                        }
                        else
                        {
                            return;
                        }
                    }

                    if ("DownloadURL" == strTagText)
                    {
                        strUrlDownload = strHRef;
                    }
                    else if ("BBSURL" == strTagText)
                    {
                        strUrlBbs = strHRef;
                    }
                    else
                    {
                        if ("OkVer" == strFileName)
                        {
                            // Tag text such as "1.2.3,1,message" needs at least three comma fields
                            // and three dot parts. The revision number is not compared, and the
                            // message stops at its first comma.
                            string[] fromTagText = strTagText.Split(',');
                            string[] fromVersion = fromTagText[0].Split('.');

                            if (MyVersion.Major.ToString() == fromVersion[0] & MyVersion.Minor.ToString() == fromVersion[1] & MyVersion.Build.ToString() == fromVersion[2])
                            {
                                boolVerOK = true;
                                strVerStatus = fromTagText[1];
                                strMsg = fromTagText[2];
                            }
                        }
                    }
                }
            }

            // Both checks are required. Otherwise any OkVer status and message are replaced by "0"
            // and the default text, while URL overrides already read are kept.
            if (boolVerStatus & boolVerOK)
            {
                return;
            }
            else
            {
                if (boolVerStatus == false)
                {
                    strVerStatus = "0";
                    strMsg = "このバージョンは使えません。新しいバージョンをダウンロードしてください。";
                    return;
                }

                if (boolVerOK == false)
                {
                    strVerStatus = "0";
                    strMsg = "このバージョンは使えません。新しいバージョンをダウンロードしてください。";
                    return;
                }
            }
        }

        /// <summary>
        /// 画像リストの出力
        /// </summary>
        /// <param name="a_ListIn">画像リスト</param>
        public void FileOutputListString2(string fileOutFullPath, SortedList<string, string> aList)
        {
            // Keys and values are written unquoted, so one containing a comma will not read back
            // as the same pair. The file is overwritten, and write errors are swallowed.
            Encoding encSJIS = Encoding.GetEncoding("Shift_JIS");

            try
            {
                using (StreamWriter myFile = new StreamWriter(fileOutFullPath, false, encSJIS))
                {
                    // 画像リストを1行ずつ書き出す
                    foreach (KeyValuePair<string, string> obj in aList)
                    {
                        string output = obj.Key + "," + obj.Value + "\r\n";
                        myFile.Write(output);
                    }

                    myFile.Close();
                }
            }

            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 画像リストの入力
        /// </summary>
        /// <param name="a_ListIn">画像リスト</param>
        /// <returns>件数</returns>
        public int FileInputListString2(string fileInputFullPath, SortedList<string, string> aList)
        {
            // A missing file returns 0 and leaves the list untouched; in every other case the
            // return is aList.Count, which includes entries that were already in the list.
            if (File.Exists(fileInputFullPath) == false)
            {
                return 0;
            }

            try
            {
                Encoding encSJIS = Encoding.GetEncoding("Shift_JIS");

                using (TextFieldParser parser = new TextFieldParser(fileInputFullPath, encSJIS))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(",");

                    while (!parser.EndOfData)
                    {
                        string[] rowList = parser.ReadFields();
                        // Add throws on a duplicate key, and a row with fewer than two fields
                        // throws too. Either error is caught, which ends reading and keeps the
                        // rows added so far.
                        aList.Add(rowList[0], rowList[1]);
                    }
                }
            }
            catch
            {
            }

            return aList.Count;
        }
    }
}
