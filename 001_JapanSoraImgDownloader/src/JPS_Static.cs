/*
 * Holds program-wide settings as public, writable static fields: image source blocks, screen saver
 * intervals, site URLs, per-source folder paths, URLs and first days, update-hour offsets, and
 * size limits. GetImgBlockString turns a block enum value into its name text.
 */
namespace JapanSoraImgDownloader
{
    public static class JPS_Static
    {
        public enum emumImgBlock
        {
            HDFE,
            Typhoon2048,
            SONOTA,
            /// <summary>
            /// emumEnd shares SONOTA's value, so a loop up to emumEnd inclusive covers all three
            /// blocks.
            /// </summary>
            emumEnd = SONOTA
        };
        public static string GetImgBlockString(emumImgBlock aImgBlock)
        {
            // Any value outside the three members, such as a cast 5, returns this empty string;
            // emumEnd returns "SONOTA".
            string strAns = "";
            switch (aImgBlock)
            {
                case emumImgBlock.HDFE:
                    strAns = "HDFE";
                    break;
                case emumImgBlock.Typhoon2048:
                    strAns = "Typhoon2048";
                    break;
                case emumImgBlock.SONOTA:
                    strAns = "SONOTA";
                    break;
            }
            return strAns;
        }
        public static int IntIntervalScreenSaverWrite = 1;
        public static int IntIntervalScreenSaverLongWrite = 5000;
        public static int IntIntervalScreenSaverPreRead = 10;
        public static string strVerSite = "http://imgdl-site.example/";
        /// <summary>
        /// Built once at type initialization, so later changes to strVerSite leave this URL
        /// unchanged.
        /// </summary>
        public static string VerChkURL = strVerSite + "chkver.php";
        public static string strVerHtml = "htmlver/";
        public static string strDownloadURL = "http://www.vector.co.jp/soft/win95/amuse/se279011.html";
        public static string strBBSUrl = "http://imgdl-bbs.example/";
        // ブロードキャスト時間（画像更新時間）
        public static int intDiffHour_HDFE = 1;
        public static int intDiffHour_Typhoon = 10;
        // HDFE
        public static string Path_Kochi_HDFE = "HDFE";
        public static string URL_Kochi_HDFE = "http://weather.is.kochi-u.ac.jp/sat/hdfe/";
        public static string FirstDay_Kochi_HDFE = "2016/01/01";
        //2048
        public static string Path_Typhoon_2048 = "2048x2048";
        public static string URL_Typhoon_2048 = "http://agora.ex.nii.ac.jp/digital-typhoon/globe/color/";
        public static string FirstDay_Typhoon_2048 = "2016/01/01";
        

        /// <summary>
        /// 25 * 1000 gives 25000 bytes, a decimal kilobyte count.
        /// </summary>
        public static int MinimamImgSize = 25 * 1000;//画像は25KB以下なら削除（u003cを取るため）
        /// <summary>
        /// 1000000000 bytes is one decimal gigabyte.
        /// </summary>
        public static long HDDFreeSpaceByte = 1000000000;//Byte単位の数値になるよう注意
        public static int Maiji29 = 29;

    }
}
