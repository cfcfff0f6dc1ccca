/*
 * Downloads one image asynchronously into a temp file, and the completion handler then moves the
 * file to its target path or discards it. URLs recorded as NG for today are skipped. Failed
 * downloads from one host whose file name encodes an hour more than two hours past are added to
 * that NG list, which is saved to the registry. Each instance handles one download at a time.
 */
namespace JapanSoraImgDownloader
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;

    /// <summary>
    /// １個ずつのダウンロード
    /// </summary>
    public class OneJpgDL
    {
        /// <summary>
        /// 画像ファイルを取得してくる
        /// </summary>
        /// \param \e a_fromURL ダウンロード先
        public bool getImg(string imgURL, string aFullPathName, string paramstrNgImgList)
        {
            //////////////////////////// NG画像を除外する ////////////////////////////
            // NG画像
            strNgImgList = paramstrNgImgList;
            // Entries are "day,url" with today's JST short date. A skipped URL returns false; true
            // only means the download was started.
            if ("" != strNgImgList)
            {
                string strToday = JCalc.GetJSTTimeNow().ToShortDateString();
                if (strNgImgList.Contains(strToday + "," + imgURL))
                {
                    return false;
                }
            }

            // URLの指定
            Uri myDown = new Uri(imgURL);
            stringSvImgURL = imgURL;

            fileFullPathName = aFullPathName;

            // ダウンロードクライアント
            if (downloadClient == null)
            {
                // A new client is created whenever the completion handler has cleared the old one;
                // calling again before completion reuses the busy client.
                downloadClient = new WebClient();
                downloadClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.downloadClient_DownloadProgressChanged);
                downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(this.downloadClient_DownloadFileCompleted);
            }

            // 未ダウンロードの画像をダウンロードする
            // 非同期処理を使用（Async）
            downloadClient.DownloadFileAsync(myDown, strTempfile);

            return true;
        }

        // 情報通知用プロパティ
        public WebClient downloadClient;

        /// <summary>
        /// ダウンロード中
        /// </summary>
        /// <param name="sender">ダウンロード経過</param>
        /// <param name="e">処理情報</param>
        private void downloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// １ファイルのダウンロード終了
        /// </summary>
        /// <param name="sender">ダウンロード経過</param>
        /// <param name="e">処理情報</param>
        private void downloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // 中止は動かさないため
            if (e.Cancelled)
            {
                // 中止は処理するが何もしない
            }
            else
            {
                // エラーが無い時
                if (e.Error == null)
                {
                    try
                    {
                        // サイズが小さすぎた画像は画像ではないため削除する
                        FileInfo myImgFile = new FileInfo(strTempfile);
                        // The file must be strictly larger than JPS_Static.MinimamImgSize to be
                        // kept, and smaller files are deleted. If the move fails, for example
                        // because the target exists, the error is swallowed and the temp file
                        // stays.
                        if (JPS_Static.MinimamImgSize < myImgFile.Length)
                        {
                            File.Move(strTempfile, fileFullPathName);
                        }
                        else
                        {
                            File.Delete(strTempfile);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    string strToday = JCalc.GetJSTTimeNow().ToShortDateString();
                    // NG画像様の使える画像としてメモリに登録しておく
                    if (JCalc.IsToday(strToday, 0))
                    {
                        if (stringSvImgURL.Contains("weather.is.kochi-u.ac.jp"))
                        {
                            // The hour is taken from the two characters before the last four, so a
                            // URL ending "12.jpg" gives 12. At JST hour 15 the test is 12 < 13, so
                            // the URL is recorded as NG for today.
                            int myImgHour = Convert.ToInt32(stringSvImgURL.Substring(stringSvImgURL.Length - 6, 2));
                            if (myImgHour < JCalc.GetJSTTimeNow().Hour - 2)
                            {
                                // The new entry is prepended, and the whole list is written back
                                // to the registry.
                                strNgImgList = strToday + "," + stringSvImgURL + "," + strNgImgList;
                                JCalc.setRegJapanSora(JCalc.st_RegJapanSoraDownloaderImgNg, strNgImgList);
                            }
                        }
                    }
                }
            }

            // The client is cleared after success, error or cancel alike, so the next getImg
            // builds a fresh one.
            this.downloadClient = null;
        }

        public OneJpgDL()
        {
        }

        // ダウンロードの途中だった情報
        private string stringSvImgURL;
        private string fileFullPathName;
        /// <summary>
        /// The temp name is fixed at construction with a millisecond stamp, so an instance reuses
        /// one temp path for all its downloads.
        /// </summary>
        string strTempfile = System.IO.Path.GetTempPath() + @"\JapanSora" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";

        private string strNgImgList;
    }
}
