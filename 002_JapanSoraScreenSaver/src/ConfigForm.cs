/*
 * Edits one per-user registry setting, the "color" string under the key named by
 * JCalc.JapanSoraRegKey, through three radio buttons. When the form loads, it reads the value and
 * selects the matching button. OK writes the checked button's name back and closes the form, and
 * Cancel closes it without writing anything.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using JapanSoraImgDownloader; 

namespace JapanSoraScreenSaver
{
    public partial class ConfigForm : Form
    {
        /// <summary>
        /// Holds the id that RegisterWindowMessage returns for "TaskbarButtonCreated". Within a
        /// session the same string always gives the same id, so WndProc can compare incoming
        /// messages against it.
        /// </summary>
        private int wmTaskbarButtonCreated;

        public ConfigForm() 
        {
            InitializeComponent();

            wmTaskbarButtonCreated = Win32API.RegisterWindowMessage("TaskbarButtonCreated");
        }

        protected override void WndProc(ref Message m)
        {
            // When the shell reports that the taskbar button exists, the form icon is turned off;
            // the message is still passed on to the base class afterwards.
            if (m.Msg == wmTaskbarButtonCreated) 
            {
                this.ShowIcon = false;
            }
            base.WndProc(ref m);
        }

        private void ConfigForm_Load(object sender, EventArgs e)
        {
            // ダイアログ初期化
            InitializeConfigDialog();
        }

        private void InitializeConfigDialog()
        {
            // 設定取得
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(JCalc.JapanSoraRegKey);
            // GetValue returns "Aqua" when the value is absent, and the cast expects the stored
            // value to be a string.
            String strColor = (String)rk.GetValue("color", "Aqua"); // Aqua
            rk.Close();

            // A stored value matching none of the three names leaves every button unselected by
            // this method.
            if (strColor.Equals("Aqua") == true)
            {
                this.radioButtonAqua.Select();
            }
            if (strColor.Equals("Yellow") == true)
            {
                this.radioButtonYellow.Select();
            }
            if (strColor.Equals("Purple") == true)
            {
                this.radioButtonPurple.Select();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(JCalc.JapanSoraRegKey);

            // If no button is checked, nothing is written and the earlier registry value stays.
            if (this.radioButtonAqua.Checked == true)
            {
                rk.SetValue("color", "Aqua");
            }
            if (this.radioButtonYellow.Checked == true)
            {
                rk.SetValue("color", "Yellow");
            }
            if (this.radioButtonPurple.Checked == true)
            {
                rk.SetValue("color", "Purple");
            }
            rk.Close();

            this.Close(); // OKで終了させます。
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close(); // キャンセルで終了させます。
        }
    }
}
