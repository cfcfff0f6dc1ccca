/*
 * Starts the screen saver in the mode picked by the command line: the settings dialog, the
 * full-screen saver on the primary screen, a preview inside a host window, or a 600 by 400 test
 * window. No switch means the full-screen saver. A second process of the same name exits at once
 * unless a /c argument is given. Before any window opens, it writes registry values through JCalc
 * and starts the downloader. Arguments are lowercased and dashes become slashes, and the first run
 * of digits after the switch becomes the window handle used as the dialog owner or the preview
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Diagnostics;
using JapanSoraImgDownloader;

namespace JapanSoraScreenSaver {
	static class Program {
		enum StartType {
			None,	// とりあえず
			Config,	// 設定画面起動
			Save,		// スクリーンセーバー起動
			Preview,	// プレビュー起動
			Test	// テスト起動
		}
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		[DebuggerNonUserCode]
		static void Main(string[] cmdArgs) {

            Process[] ps = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

            // 同じ名前のプロセスが2個以上あるならスクリーンセーバー起動中！
            // ただし設定画面（/c）はプレビュー起動中にも開く
            if ((1 < ps.Length) && !Array.Exists(cmdArgs, s => s.ToLower().Replace("-", "/").Contains("/c")))
            {
                return;
            }


            JCalc.setRegJapanSora(JCalc.st_RegJapanSoraScreenSaverRun, JCalc.st_RegJapanSoraScreenSaverRun);

            JCalc.setRegScreenSaverStartDateTime();
            JCalc.runDownloader();
        
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			StartType st = StartType.None;
			IntPtr HWND = IntPtr.Zero;

			// Example: "/p 1234" as two arguments sets Preview on the first, finds no digits
			// there, then reads 1234 as the handle from the second; "/p:1234" does both in one
			// argument. /s, /t or an unknown switch stops the loop before any handle is read.
			foreach(string s in cmdArgs) {
				string tmp = s;
                // 起動タイプを得る
				if(StartType.None == st) {
					tmp = tmp.ToLower();
					tmp = tmp.Replace("-", "/");
					int index = tmp.IndexOf("/");
					if(index >= 0) {
						tmp = tmp.Remove(0, index);
						if(tmp.StartsWith("/c")) {
							st = StartType.Config;
						}else if(tmp.StartsWith("/p")) {
							st = StartType.Preview;
						} else if (tmp.StartsWith("/t")) {
							st = StartType.Test;
							break;
						} else {
							st = StartType.Save;
							break;
						}
					}
				}
				// プレビュー起動ハンドルを得る
				if(StartType.None != st) {
					Regex reg = new Regex(@"(?<s>\d+)", RegexOptions.Compiled);
					if(reg.Match(tmp).Success) {
						Int32 intHwnd;
						if(Int32.TryParse(reg.Match(tmp).Result("${s}"), out intHwnd)) {
							HWND = new IntPtr(intHwnd);
							break;
						} else {
							// A run of digits too large for Int32 ends the program without showing
							// anything.
							return;
						}
					}
				}
			}
			if(StartType.None == st) {
				st = StartType.Save;
			}

			switch(st) {
				case StartType.Config:
					{
						// 設定画面
						IntPtr hFrm = IntPtr.Zero;
						if(IntPtr.Zero != HWND) {
							if(!Win32API.IsWindow(HWND)) {
								return;
							}
							// The dialog owner is the top-level window that contains the given
							// handle, not the handle itself.
							hFrm = Win32API.GetAncestor(HWND, Win32API.GetAncestorConst.GA_ROOT);
						}
						// パラメータによって表示方法を変える
						ConfigForm Cfg = new ConfigForm();
						if(IntPtr.Zero == hFrm) {
							// (もし)起動時パラメータなしならタスクバーにも表示する
							Cfg.SuspendLayout();
							Cfg.FormBorderStyle = FormBorderStyle.FixedSingle;
							Cfg.ShowInTaskbar = true;
							Cfg.ShowIcon = true;
							Cfg.StartPosition = FormStartPosition.WindowsDefaultLocation;
							Cfg.ResumeLayout(false);
							Cfg.ShowDialog();
						} else {
							// オーナーによっては、Task Grouping をしている環境だと
							// お互いが相手の設定画面をタスクバーの同じアイテムにまとめてしまったりする
							Cfg.SuspendLayout();
							Cfg.FormBorderStyle = FormBorderStyle.FixedSingle;
							Cfg.ShowInTaskbar = false;
							Cfg.ShowIcon = false;
							Cfg.StartPosition = FormStartPosition.CenterParent;
							Cfg.ResumeLayout(false);
							Cfg.ShowDialog(new WinWrapper(hFrm));
						}
						// A form shown with ShowDialog is not disposed when it closes, so it is
						// released here.
						Cfg.Dispose();
					}

					break;
				case StartType.Save:
                    SaverForm Saver = new SaverForm(Screen.PrimaryScreen);
					// マウスカーソルは表示しない
					Cursor.Hide();
					Application.Run(Saver);
					break;
				case StartType.Preview:
					if(Win32API.IsWindow(HWND)) {
						SaverForm sf = new SaverForm();
						// Reading Handle creates the window, and SetParent returns zero on
						// failure, so the form runs only once it sits inside the preview window.
						if(IntPtr.Zero != Win32API.SetParent(sf.Handle, HWND)) {
							Application.Run(sf);
						}
					}
					break;
				case StartType.Test:
					Application.Run(new SaverForm(600, 400));
					break;
			}
		}

		[DebuggerNonUserCode]
		private sealed class WinWrapper : IWin32Window {
			private IntPtr handle;
			public WinWrapper(IntPtr hwnd) {
				handle = hwnd;
			}
			public IntPtr Handle {
				get {
					return handle;
				}
			}
		}
	}
}
