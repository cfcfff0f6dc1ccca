/*
 * Screen-saver window that draws one image on each animation tick. In Shown, a primary window
 * opens an extra SaverForm for each non-primary screen. Those extra windows never advance the
 * image themselves: they redraw the path the primary last chose, and the primary invalidates them
 * after each of its own paints so all screens change together. The three constructors build a
 * per-screen saver window, a preview child window or a resizable test window, and only
 * non-additional windows create a cImgDispTop. On saver windows, a key press, a click, a mouse
 * move of more than 3 pixels or, on the primary, focus loss closes the window, and closing clears
 * a registry run entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JapanSoraImgDownloader; 
using Microsoft.Win32;

namespace JapanSoraScreenSaver
{
    public partial class SaverForm : Form
    {
        /// <summary>
        /// Only primary and additional windows close on input or exit the thread when closed;
        /// preview and test windows ignore input.
        /// </summary>
        public enum SaverWindowType
        {
            SaverPrimaryWindow, 
            SaverAdditionalWindow,
            PreviewWindow,
            TestWindow
        }

        /// <summary>
        /// Set once by the constructor that built the form.
        /// </summary>
        public SaverWindowType windowType;
        /// <summary>
        /// One slot per non-primary monitor, filled in order by SaverForm_Shown. intSaverSubFormNo
        /// counts the used slots.
        /// </summary>
        private SaverForm[] arSaverSubForm = new SaverForm[10];
        /// <summary>
        /// Counts the slots in use; Paint visits only indexes below this count.
        /// </summary>
        private int intSaverSubFormNo = 0;
        /// <summary>
        /// Set by the primary right after it shows each additional window, and null on every other
        /// window; Draw dereferences it for additional windows.
        /// </summary>
        public SaverForm mainSaverForm = null;

        /// <summary>
        /// When true, images are drawn at their own pixel size from the top-left corner instead of
        /// being fitted; additional windows read the primary's value instead of their own.
        /// </summary>
        public bool boolBigMonitor = true;

        /// <summary>
        /// Replaced in InitializeScreenSaver according to the registry "color" value.
        /// </summary>
        private Brush settingColor = Brushes.Aqua;

        /// <summary>
        /// Null on additional windows, which take their image path from mainSaverForm instead.
        /// </summary>
        cImgDispTop aImgDispTop;

        /// <summary>
        /// 1画面当たりの処理
        /// </summary>
        public class OneDisplayProc
        {
            Font myFont = Control.DefaultFont;
            Brush myBrush = Brushes.Black;
            /// <summary>
            /// X holds the width and Y the height; both stay 0 until Create runs.
            /// </summary>
            Point myScreenSize = new Point(0, 0);
            public OneDisplayProc() { }

            /// <summary>
            /// InitializeScreenSaver calls this before starting the timers, so Draw fits images to
            /// the real client size.
            /// </summary>
            public void Create(int screenWidth, int screenHeight, Brush fontColor)
            {
                myScreenSize.X = screenWidth;
                myScreenSize.Y = screenHeight;                
            }

            /// <summary>
            /// 表示処理本体
            /// </summary>
            /// <param name="e"></param>
            public void Draw(PaintEventArgs e, SaverForm SaverFormObj)
            {
                string strFullpath;

                // Every type except additional advances the image source; an additional window
                // re-reads the primary's last path, so it shows the same image the primary just
                // drew.
                if (SaverWindowType.SaverAdditionalWindow != SaverFormObj.windowType)
                {
                    // メインウインドウの場合
                    strFullpath = SaverFormObj.aImgDispTop.GetNextFileFullpath(SaverFormObj);
                }
                else
                {
                    // サブウインドウの場合
                    strFullpath = SaverFormObj.mainSaverForm.aImgDispTop.GetLastFullpath();
                }

                // A null path leaves the background undrawn over for this tick.
                if (strFullpath == null)
                {
                    return;
                }

                Image img;
                try
                {
                    // Backslashes are mapped to the platform separator so a Windows-style path
                    // also opens where the separator is '/'.
                    img = Image.FromFile(strFullpath.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                }
                catch (Exception)
                {
                    // 壊れた画像・消された画像は描かない
                    return;
                }

                int x;
                int y;
                int w;
                int h;

                // Preview windows always fit the image; the other types depend on the big-monitor
                // flag.
                if (SaverWindowType.PreviewWindow == SaverFormObj.windowType)
                {
                    //  プレビュー時の指定は、方法が異なります（0,0で左上の優先、旧ScrDateTimeP互換）
                    JCalc.getImgPlace(img.Width, img.Height, myScreenSize.X, myScreenSize.Y, out x, out y, out w, out h);
                }
                else
                {
                    bool boolBigMonitor;

                    // 実行での発生の場合は、SVとSS2ndを考慮が必要
                    if (SaverFormObj.windowType == SaverWindowType.SaverAdditionalWindow)
                    {
                        // サブウインドウの場合は、メインの設定使用
                        boolBigMonitor = SaverFormObj.mainSaverForm.boolBigMonitor;
                    }
                    else
                    {
                        // メインウインドウはこのインスタンスから取得
                        boolBigMonitor = SaverFormObj.boolBigMonitor;
                    }

                    // For example, a 1920x1080 image on a 1280x1024 screen is drawn at (0,0) at
                    // full size, and the part beyond the client area is clipped.
                    if (boolBigMonitor)
                    {
                        // 大画面時
                        x = 0;
                        y = 0;
                        w = img.Width;
                        h = img.Height;                        
                    }
                    else
                    {
                        // getImgPlace receives the image and screen sizes and returns the position
                        // and size through the out parameters.
                        JCalc.getImgPlace(img.Width, img.Height, myScreenSize.X, myScreenSize.Y, out x, out y, out w, out h);
                        
                    }
                }

                // Mono の libgdiplus はダブルバッファ全体を覆う 24 ビット画像（JPEG）を何も描かないため、32 ビットの複製を描く（Windows でも同じ絵になる）
                using (Image imgArgb = new Bitmap(img))
                {
                    // The copy is disposed when the using block ends, and the original is disposed
                    // after it.
                    e.Graphics.DrawImage(imgArgb, x, y, w, h);
                }

                img.Dispose();
            } // ～Draw ()

        } // ～class OneDisplayProc

        /// <summary>
        /// One instance per form; Draw receives the form to reach its type and its image source.
        /// </summary>
        public OneDisplayProc myOneDisplayProc = new OneDisplayProc();

        /// <summary>
        /// コンストラクタ（通常スクリーンセーバー用）
        /// </summary>
        /// <param name="saverTargetScreen"></param>
        public SaverForm(Screen saverTargetScreen)
        {
            // Runs first so the timers and event handlers exist before the window properties are
            // changed.
            InitializeComponent();

            if (saverTargetScreen.Primary == true)
            {
                windowType = SaverWindowType.SaverPrimaryWindow;
            }
            else
            {
                windowType = SaverWindowType.SaverAdditionalWindow;
            }

            this.SuspendLayout();
            {
                // フォームの大きさを、引数で渡された画面の大きさに合わせます。
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Normal;
                // Manual placement is needed for the Location assignment below to take effect.
                this.StartPosition = FormStartPosition.Manual;
                this.ShowInTaskbar = false;

                // フォームを最前面に設定し、親ウィンドウを指定しません。
                this.TopMost = true;

                // フォームを、引数で渡された画面と同じ位置と大きさに設定します。
                this.Location = saverTargetScreen.Bounds.Location;
                // Bounds covers the whole screen, including any taskbar area.
                this.ClientSize = saverTargetScreen.Bounds.Size;

                // 他の何かがアクティブになったら終了します
                this.LostFocus += new EventHandler(this.SaverForm_LostFocus);

            }
            this.ResumeLayout(false);

            // ツールウィンドウ属性（0x80）を付ける
            UInt32 winlongptr = Win32API.GetWindowLongPtr(this.Handle, Win32API.GWL_EXSTYLE);
            winlongptr = winlongptr | 0x80u;
            // Reading Handle here forces the window handle to be created inside the constructor.
            Win32API.SetWindowLongPtr(this.Handle, Win32API.GWL_EXSTYLE, winlongptr);

            // Additional windows keep aImgDispTop null.
            if (windowType != SaverWindowType.SaverAdditionalWindow)
            {
                aImgDispTop = new cImgDispTop();
            }

        } // ～コンストラクタ（通常スクリーンセーバー用）


        /// <summary>
        /// コンストラクタ（プレビュー用）
        /// </summary>
        /// <remarks></remarks>
        public SaverForm()
        {
            InitializeComponent();

            windowType = SaverWindowType.PreviewWindow;

            this.SuspendLayout();
            {
                // フォームの大きさを親ウィンドウの大きさに合わせます。
                this.FormBorderStyle = FormBorderStyle.None;
                // Maximizing first makes ClientSize take the parent's size, and that size is
                // captured below.
                this.WindowState = FormWindowState.Maximized;

                // フォームを最前面にしません。
                this.TopMost = false;

            }
            this.ResumeLayout(false);

            // プレビュー画面は、子ウィンドウにします。
            UInt32 winlongptr = Win32API.GetWindowLongPtr(this.Handle, Win32API.GWL_STYLE);
            // Adds the child-window style to the existing style bits.
            winlongptr = winlongptr | Win32API.WS_CHILD;
            Win32API.SetWindowLongPtr(this.Handle, Win32API.GWL_STYLE, winlongptr);

            // フォームの大きさを変更し、親ウィンドウの大きさに合わせます。
            Size tempSize = this.ClientSize;
            // Leaving the maximized state while reapplying the captured size keeps that size in
            // the Normal state.
            WindowState = FormWindowState.Normal;
            ClientSize = tempSize;

            // フォームの位置をコントロールの左上隅に設定し、親ウィンドウと同じ大きさにします。
            Location = new Point(0, 0);

            aImgDispTop = new cImgDispTop();
        } // ～コンストラクタ（プレビュー用）


        /// <summary>
        /// コンストラクタ（テスト表示用）
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public SaverForm(int width, int height)
        {
            InitializeComponent();

            // Test windows are not closed by input, and closing one does not exit the thread in
            // FormClosed.
            windowType = SaverWindowType.TestWindow;

            this.SuspendLayout();
            {
                // フォームの大きさを引数で指定された大きさに合わせます。
                this.ClientSize = new Size(width, height);

                // フォームを最前面にしません。
                this.TopMost = false;

                // 最小化、最大化ボタンを許可する
                this.MinimizeBox = true;
                this.MaximizeBox = true;
                this.ControlBox = true;

                // タスクバーにアイコンを表示
                this.ShowIcon = true;
                this.ShowInTaskbar = true;

                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.StartPosition = FormStartPosition.WindowsDefaultLocation;
                this.WindowState = FormWindowState.Normal;

            }
            this.ResumeLayout(false);

            aImgDispTop = new cImgDispTop();
        } // ～コンストラクタ（テスト表示用）

        private void SaverForm_Shown(object sender, EventArgs e)
        {
            // フォームが表示された後に実行される処理を記述します。

            int intForeGroundThread;
            int intMyFormThread;

            // Only the primary opens sub-windows and forces itself to the foreground.
            if (this.windowType == SaverWindowType.SaverPrimaryWindow)
            {
                foreach (Screen sc in Screen.AllScreens)
                {
                    if (sc.Primary == false)
                    {
                        // Each sub-window is built from its own non-primary screen, so its
                        // constructor gives it the additional type.
                        this.arSaverSubForm[intSaverSubFormNo] = new SaverForm(sc);
                        this.arSaverSubForm[intSaverSubFormNo].Show();
                        // Draw on a sub-window dereferences mainSaverForm, so it must be set
                        // before that window paints.
                        this.arSaverSubForm[intSaverSubFormNo].mainSaverForm = this;
                        this.intSaverSubFormNo++;
                    }
                }


                // If another thread owns the foreground window, attaching this thread's input to
                // it lets Activate take the foreground; the threads are detached right afterwards.
                intForeGroundThread = Win32API.GetWindowThreadProcessId(Win32API.GetForegroundWindow(), IntPtr.Zero);
                intMyFormThread = Win32API.GetWindowThreadProcessId(this.Handle, IntPtr.Zero);
                if (intForeGroundThread != intMyFormThread)
                {
                    Win32API.AttachThreadInput(intMyFormThread, intForeGroundThread, true);
                    Activate();
                    Win32API.AttachThreadInput(intMyFormThread, intForeGroundThread, false);
                }
            }

            // Runs for every window type, so each form reads the color and starts both timers.
            InitializeScreenSaver();
        }

        private void SaverForm_LostFocus(object sender, EventArgs e)
        {
            // メインのスクリーンセーバー画面以外では何も行いません。
            if (this.windowType != SaverWindowType.SaverPrimaryWindow)
            {
                return;
            }

            // スクリーンセーバーが非アクティブになったら終了させます。
            int intForeGroundThread = Win32API.GetWindowThreadProcessId(Win32API.GetForegroundWindow(), IntPtr.Zero);
            int intMyFormThread = Win32API.GetWindowThreadProcessId(this.Handle, IntPtr.Zero);
            // The same thread means focus moved to another window of this thread, such as a
            // sub-window, so the primary reactivates itself instead of closing.
            if (intForeGroundThread == intMyFormThread)
            {
                // フォーカスが行っただけなので、Activate して正解に
                Activate();
                return;
            }

            Close();
        }

        // どのキーを押しても終了
        private void SaverForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.windowType == SaverWindowType.SaverPrimaryWindow || this.windowType == SaverWindowType.SaverAdditionalWindow)
            {
                this.Close();
            }
        }

        // マウスを押しても終了
        private void SaverForm_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.windowType == SaverWindowType.SaverPrimaryWindow || this.windowType == SaverWindowType.SaverAdditionalWindow)
            {
                this.Close();
            }
        }

        private int oldX = 0;
        private int oldY = 0;
        // マウスが動いても終了。ただし３ドット以上動かないとダメ
        private void SaverForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.windowType == SaverWindowType.SaverPrimaryWindow || this.windowType == SaverWindowType.SaverAdditionalWindow)
            {
                // Because oldX and oldY start at 0, the first move only records a position. Later,
                // a move from (100,100) to (104,100) closes the window, but a move to (103,100)
                // does not.
                if (oldX > 0 && oldY > 0 && (System.Math.Abs(e.X - oldX) > 3 || System.Math.Abs(e.Y - oldY) > 3))
                {
                    this.Close();
                }

                // The position is stored on every move, so the threshold is measured per event and
                // not from the first position.
                oldX = e.X;
                oldY = e.Y;
            }
        }

        // スクリーンセーバークローズ時
        private void SaverForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // スクリーンセーバー用ウインドウ一つ目を閉じた時点
            if (this.windowType == SaverWindowType.SaverPrimaryWindow || this.windowType == SaverWindowType.SaverAdditionalWindow)
            {
                // Runs on whichever saver window closes first; ExitThread ends this thread's
                // message loop, which also closes the other windows.
                JCalc.setRegJapanSora(JCalc.st_RegJapanSoraScreenSaverRun, "");
                Application.ExitThread();
            }
        } // ～SaverForm_FormClosed (
        
        private void InitializeScreenSaver()
        {
            // 設定取得
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(JapanSoraImgDownloader.JCalc.JapanSoraRegKey);
            // Read the same way as in ConfigForm, with "Aqua" when the value is absent.
            String strColor = (String)rk.GetValue("color", "Aqua"); // Aqua
            rk.Close();

            // An unrecognised value keeps the current brush.
            if (strColor.Equals("Aqua") == true)
            {
                settingColor = Brushes.Aqua;
            }
            if (strColor.Equals("Yellow") == true)
            {
                settingColor = Brushes.Yellow;
            }
            if (strColor.Equals("Purple") == true)
            {
                settingColor = Brushes.Purple;
            }

            // By Shown, ClientSize reflects the size the constructor set.
            myOneDisplayProc.Create(this.ClientSize.Width, this.ClientSize.Height, settingColor);

            // ダブルバッファに設定
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // タイマーの起動
            timerAnimation.Interval = JPS_Static.IntIntervalScreenSaverWrite;       // ms
            // Additional windows start this timer too, but their ticks do nothing.
            timerAnimation.Start();

            timerImgPreRead.Interval = JPS_Static.IntIntervalScreenSaverPreRead;       // ms
            timerImgPreRead.Start();

        } // ～InitializeScreenSaver ()

        //============== UI系イベント処理 ==============

        /// <summary>
        /// 処理タイマーイベント
        /// （描画イベント発生、再描画処理）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void timerAnimation_Tick(object sender, System.EventArgs e)
        {
            // 再描画実施
            if (this.windowType != SaverWindowType.SaverAdditionalWindow)
            {
                // Invalidate leads to Paint, so additional windows repaint only when the primary
                // invalidates them.
                this.Invalidate();
            }
        }

        /// <summary>
        /// 描画イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaverForm_Paint(object sender, PaintEventArgs e)
        {
            // 再帰処理防止
            this.Paint -= new PaintEventHandler(SaverForm_Paint);

            // 描き出す
            myOneDisplayProc.Draw(e,this);

            // ガベージ・コレクション強制実行
            System.GC.Collect();

            // The handler is attached again after the draw and the forced collection.
            this.Paint += new PaintEventHandler(SaverForm_Paint);


            // サブフォームの再描画実行(描画同期調整)
            if (this.windowType == SaverWindowType.SaverPrimaryWindow)
            {
                // メインフォームが呼び出す再描画処理
                for(int cnt=0;cnt<this.intSaverSubFormNo;cnt++)
                {
                    // Only the first intSaverSubFormNo slots are visited, each checked for null.
                    if (this.arSaverSubForm[cnt] != null)
                    {
                        // Invalidating only after the primary has drawn means each sub-window's
                        // Draw reads the path the primary just chose.
                        this.arSaverSubForm[cnt].Invalidate();
                    }
                }
            }
        } // ～Paint

        /// <summary>
        /// 先読み用タイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void timerImgPreRead_Tick(object sender, System.EventArgs e)
        {
        } // ～timerImgPreRead_Tick ()


        /// <summary>
        /// Unlike FormClosed, this clears the run entry for every window type, including preview
        /// and test windows.
        /// </summary>
        private void SaverForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            JCalc.setRegJapanSora(JCalc.st_RegJapanSoraScreenSaverRun, "");
        }
    }
}
