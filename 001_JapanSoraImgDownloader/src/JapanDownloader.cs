namespace JapanSoraImgDownloader
{
    using System;
    using System.Windows.Forms;

    /// <summary>ダウンローダーのメイン画面</summary>
    public partial class JapanDownloader : Form
    {
        /// <summary>ネットを使わなかった時のタイマー間隔(ms)</summary>
        public int intTimerNoNet = 100;

        /// <summary>一覧ページを読んだ後のタイマー間隔(ms)</summary>
        public int intTimerNetFolder = 3000;

        /// <summary>画像1枚ごとのタイマー間隔(ms)</summary>
        public int intTimerNetImgDownload = 1000;

        private cImgDownloadTop ImgDownloadTopObj;

        public JapanDownloader()
        {
            InitializeComponent();
        }

        private void JapanDownloader_Load(object sender, EventArgs e)
        {
            // ディスク容量の確認（初回はダウンローダーの場所もここで保存される）
            long longNokoriSize;
            if (!JCalc.ChkHddSize(out longNokoriSize))
            {
                this.textBox1.Text = "ディスクの空き容量が足りないためダウンロードしません。空き容量:" + longNokoriSize + "GB\r\n" + this.textBox1.Text;
                return;
            }

            // バージョンチェック
            string strVerStatus;
            string strMsg;
            string strUrlDownload;
            string strUrlBbs;
            new JPSCalc().CheckVer(out strVerStatus, out strMsg, out strUrlDownload, out strUrlBbs);
            if ("0" == strVerStatus)
            {
                this.textBox1.Text = strMsg + "\r\n" + strUrlDownload + "\r\n" + strUrlBbs + "\r\n" + this.textBox1.Text;
                return;
            }

            ImgDownloadTopObj = new cImgDownloadTop(this);
            this.timer1.Interval = intTimerNoNet;
            this.timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            JCalc.setRegDownloaderRunDateTime();

            // 1回のTickで1ステップだけ動かす（最新画像を優先）
            if (!ImgDownloadTopObj.timer1_NewImgProc(this))
            {
                ImgDownloadTopObj.timer1_OneProc(this);
            }
        }
    }
}
