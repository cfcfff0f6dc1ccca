/*
 * Drives all image blocks from the form's timer, one step per call. At construction it builds one
 * backfill block per source, covering each source's first day up to today; timer1_OneProc gives
 * them turns and returns false once both are finished. timer1_NewImgProc builds a separate pair of
 * refresh blocks, from the day given by JCalc.GetOldDayStringFromToday7bai(1) up to today. It does
 * so when the clock has moved past the Maiji29 minute since the last read, runs the Typhoon block
 * to completion and then the HDFE block, and returns false when both are done. Each block checks
 * the shared OneJpgDLobj's downloadClient before stepping.
 */
using System;
using System.Windows.Forms;

namespace JapanSoraImgDownloader
{
    public class cImgDownloadTop
    {
        // 連続実行は各ブロック厳禁、NET落ちがありうる
        private int intDownloadImgBlock;
        /// <summary>
        /// Stage of the refresh: 0 runs the new Typhoon block, 1 the new HDFE block, and 2 ends the
        /// refresh.
        /// </summary>
        private int intDownNewImgBlock;
        /// <summary>
        /// Receives the out result of each block step; both timer methods use it.
        /// </summary>
        private bool boolCompleat;
        /// <summary>
        /// Starts far in the past so the first elapsed-time check passes.
        /// </summary>
        private DateTime dtLastReadOfNewImg = DateTime.ParseExact("2000/01/01 00:00:00", "yyyy/MM/dd HH:mm:ss", null);
        /// <summary>
        /// True from the moment the refresh pair is built until both blocks finish, so no second
        /// pair is built in the meantime.
        /// </summary>
        private bool boolNewImgLock;
        private cImgDlABlock ImgObjKochi_HDFE;
        private cImgDlABlock ImgObjNewKochi_HDFE;
        private bool boolEndOfKochi_HDFE;
        private cImgDlABlock ImgObjTyphoon_2048;
        private cImgDlABlock ImgObjNewTyphoon_2048;
        private bool boolEndOfTyphoon_2048;
        JapanDownloader JapanDownloaderObj;
        /// <summary>
        /// One downloader object for every block, so the downloadClient each block checks before a
        /// step is the same one for backfill and refresh.
        /// </summary>
        public OneJpgDL OneJpgDLobj = new OneJpgDL();

        public cImgDownloadTop(JapanDownloader aJapanDownloader)
        {
            JapanDownloaderObj = aJapanDownloader;
            boolNewImgLock = false;

            //目的：日毎にフォルダ問わず1時間ずつ追加する
            string strToday = JCalc.GetJSTTimeNow().ToShortDateString();
            // Both backfill blocks run from their source's first day up to today's JST date.
            ImgObjKochi_HDFE = new cImgDlABlock(JPS_Static.emumImgBlock.HDFE,
                                                JPS_Static.FirstDay_Kochi_HDFE,
                                                strToday,
                                                JapanDownloaderObj);

            ImgObjTyphoon_2048 = new cImgDlABlock(JPS_Static.emumImgBlock.Typhoon2048,
                                                  JPS_Static.FirstDay_Typhoon_2048,
                                                  strToday,
                                                  JapanDownloaderObj);

        }

        public bool timer1_OneProc(JapanDownloader aJapanDownloader)
        {
            bool boolWhile = true;
            JapanDownloaderObj = aJapanDownloader;
            bool boolRunedProc = false;

            {
                // The index starts at 0; a finished block moves the index on within the same call,
                // so one call can step HDFE right after finding Typhoon finished.
                if (intDownloadImgBlock == (int)JPS_Static.emumImgBlock.Typhoon2048)
                {
                    if (false == boolEndOfTyphoon_2048)
                    {
                        ImgObjTyphoon_2048.timer1_OneProc(JapanDownloaderObj, this, out boolCompleat);
                        if (boolCompleat)
                        {
                            boolEndOfTyphoon_2048 = true;
                            //ひも付けを切ってガベージコレクションしてもらう
                            ImgObjTyphoon_2048 = null;
                            JapanDownloaderObj.textBox1.Text 
                                = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat) + "デジタル台風2048読み込み完了\r\n" + JapanDownloaderObj.textBox1.Text;
                        }
                        boolRunedProc = true;
                    }
                    else
                    {
                        intDownloadImgBlock = (int)JPS_Static.emumImgBlock.HDFE;
                    }
                }
                if (intDownloadImgBlock == (int)JPS_Static.emumImgBlock.HDFE)
                {
                        if (false == boolEndOfKochi_HDFE)
                        {
                            ImgObjKochi_HDFE.timer1_OneProc(JapanDownloaderObj, this, out boolCompleat);
                            if (boolCompleat)
                            {
                                boolEndOfKochi_HDFE = true;
                                //ひも付けを切ってガベージコレクションしてもらう
                                ImgObjKochi_HDFE = null;
                                JapanDownloaderObj.textBox1.Text 
                                    = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat) + "高知HDFE読み込み完了\r\n" + JapanDownloaderObj.textBox1.Text;
                            }
                            boolRunedProc = true;
                        }
                        else
                        {
                            intDownloadImgBlock = (int)JPS_Static.emumImgBlock.emumEnd;
                        }                    
                }

                // The index goes up only after a block ran, and wraps from emumEnd back to
                // HDFE, or to Typhoon2048 once HDFE is finished. When both blocks are finished
                // nothing runs, and false stops the caller's loop.
                if (boolRunedProc)
                {
                    //平時のDLではコントロール移動
                    intDownloadImgBlock++;
                    if (intDownloadImgBlock >= (int)JPS_Static.emumImgBlock.emumEnd)
                    {
                        intDownloadImgBlock = boolEndOfKochi_HDFE ? (int)JPS_Static.emumImgBlock.Typhoon2048 : (int)JPS_Static.emumImgBlock.HDFE;
                    }
                }
                else
                {
                    boolWhile = false;
                }
            }
            return boolWhile;
        }
        public bool timer1_NewImgProc(JapanDownloader mainForm)
        {
            bool boolWhile = true;
            JapanDownloaderObj = mainForm;
            bool boolRunedProc = false;


            // ロック外れ&&30分経過-> 撮像が予定よりも遅く到着するのでタイミングずらし
            DateTime dtNow = JCalc.GetJSTTimeNow();
            TimeSpan time_span = dtNow - dtLastReadOfNewImg;
            if (!boolNewImgLock && (false == boolRunedProc))
            {
                // intMinuteDiff is the number of minutes since the Maiji29 mark once the minute
                // has reached it, or else the minute plus 31. The refresh starts when the last
                // read is older than that and more than one minute ago; for example, 5 minutes
                // past the mark it starts only if the last read came before the mark.
                int intMinuteDiff = (JPS_Static.Maiji29 <= dtNow.Minute) ? dtNow.Minute - JPS_Static.Maiji29 : dtNow.Minute + 31;
                if ((intMinuteDiff < time_span.TotalMinutes) && (time_span.TotalMinutes > 1))
                {
                    boolRunedProc = true;
                }
            }
            

            // Building the pair returns at once, and the blocks take their first step on the next
            // call.
            if (!boolNewImgLock && boolRunedProc && (ImgObjNewKochi_HDFE == null) && (ImgObjNewTyphoon_2048 == null))
            {
                // 新規に取得する前にロック
                boolNewImgLock = true;

                string strFromDay = JCalc.GetOldDayStringFromToday7bai(1);
                ImgObjNewKochi_HDFE = new cImgDlABlock(JPS_Static.emumImgBlock.HDFE,
                                                    strFromDay,
                                                    dtNow.ToShortDateString(),
                                                    JapanDownloaderObj);
                ImgObjNewTyphoon_2048 = new cImgDlABlock(JPS_Static.emumImgBlock.Typhoon2048,
                                                    strFromDay,
                                                    dtNow.ToShortDateString(),
                                                    JapanDownloaderObj);
                dtLastReadOfNewImg = dtNow;
                intDownNewImgBlock = 0;
                return true;
            }

            //順序正しく完了させる。でないとTickが隣同士になり、ワーニングが発生
            bool boolEnd = false;
            // The Typhoon block must finish before HDFE starts, and the stage moves only when the
            // block reports boolCompleat.
            if (intDownNewImgBlock == 0)
            {
                ImgObjNewTyphoon_2048.timer1_OneProc(JapanDownloaderObj, this, out boolCompleat);
                if (boolCompleat)
                {
                    //ひも付けを切ってガベージコレクションしてもらう
                    ImgObjNewTyphoon_2048 = null;
                    intDownNewImgBlock = 1;
                    JapanDownloaderObj.textBox1.Text
                        = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat) + "デジタル台風new2048読み込み完了\r\n" + JapanDownloaderObj.textBox1.Text;
                }
                boolEnd = true;
            }
            else if (intDownNewImgBlock == 1)
            {
                ImgObjNewKochi_HDFE.timer1_OneProc(JapanDownloaderObj, this, out boolCompleat);
                if (boolCompleat)
                {
                    //ひも付けを切ってガベージコレクションしてもらう
                    ImgObjNewKochi_HDFE = null;
                    intDownNewImgBlock = 2;
                    JapanDownloaderObj.textBox1.Text
                        = JCalc.GetJSTTimeNow().ToString(JCalc.st_DateTimeFormat) + "高知newHDFE読み込み完了\r\n" + JapanDownloaderObj.textBox1.Text;
                }
                boolEnd = true;
            }
            //何かしらが行われれば継続
            if (!boolEnd)
            {
                // Stage 2 ends here: the lock is released, and a later call may build a new pair
                // once the time test passes.
                boolWhile = false;
                boolNewImgLock = false;
            }
            return boolWhile;
        }
    }
}//namespace
