/*
 * A WebBrowser that loads pages synchronously. NavigateAndWait pumps the message loop until
 * OnDocumentCompleted marks the top-level page done or ten seconds pass, and popup windows are
 * cancelled.
 */
namespace JapanSoraImgDownloader
{
    using System;
    using System.Windows.Forms;

    /// <summary>Webブラウザ</summary>
    public class NonDispBrowser : WebBrowser
    {
        /// <summary>
        /// 見えないコントロールの生成
        /// </summary>
        public NonDispBrowser()
        {
            this.ScriptErrorsSuppressed = true;
        }

        /// <summary>
        /// ページ遷移
        /// </summary>
        /// <param name="url">遷移先</param>
        /// <returns>OK</returns>
        public bool NavigateAndWait(string url)
        {
            this.Navigate(url);

            // Resetting the flag after Navigate works because the completion event arrives through
            // the message loop, which is only pumped below.
            this.done = false;

            var dt = DateTime.Now;
            while (this.done == false)
            {
                if (DateTime.Now - dt > this.timeout)
                {
                    return false;
                }

                Application.DoEvents();
            }

            return true;
        }

        /// <summary>ページ遷移</summary>
        /// <param name="e">遷移情報</param>
        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            // Frames raise completion with their own URLs, so only the top-level URL ends the
            // wait. Base is not called, so DocumentCompleted subscribers are not raised.
            if (e.Url == this.Url)
            {
                this.done = true;
            }

            return;
        }

        /// <summary>新しくページを開く</summary>
        /// <param name="e">遷移情報</param>
        protected override void OnNewWindow(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>ページ遷移のタイムアウト</summary>
        private TimeSpan timeout = new TimeSpan(0, 0, 10);

        /// <summary>ページが開ききったか</summary>
        private bool done;
    }
}
