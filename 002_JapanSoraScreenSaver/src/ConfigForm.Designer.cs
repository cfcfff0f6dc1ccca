namespace JapanSoraScreenSaver
{
    partial class ConfigForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.RadioButton radioButtonAqua;
        private System.Windows.Forms.RadioButton radioButtonYellow;
        private System.Windows.Forms.RadioButton radioButtonPurple;
        private System.Windows.Forms.Panel panelColor;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.radioButtonAqua = new System.Windows.Forms.RadioButton();
            this.radioButtonYellow = new System.Windows.Forms.RadioButton();
            this.radioButtonPurple = new System.Windows.Forms.RadioButton();
            this.panelColor = new System.Windows.Forms.Panel();
            this.panelColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(116, 139);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(197, 139);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // radioButtonAqua
            // 
            this.radioButtonAqua.AutoSize = true;
            this.radioButtonAqua.Location = new System.Drawing.Point(31, 14);
            this.radioButtonAqua.Name = "radioButtonAqua";
            this.radioButtonAqua.Size = new System.Drawing.Size(67, 16);
            this.radioButtonAqua.TabIndex = 0;
            this.radioButtonAqua.TabStop = true;
            this.radioButtonAqua.Text = "工事中１";
            this.radioButtonAqua.UseVisualStyleBackColor = true;
            // 
            // radioButtonYellow
            // 
            this.radioButtonYellow.AutoSize = true;
            this.radioButtonYellow.Location = new System.Drawing.Point(31, 49);
            this.radioButtonYellow.Name = "radioButtonYellow";
            this.radioButtonYellow.Size = new System.Drawing.Size(67, 16);
            this.radioButtonYellow.TabIndex = 1;
            this.radioButtonYellow.TabStop = true;
            this.radioButtonYellow.Text = "工事中２";
            this.radioButtonYellow.UseVisualStyleBackColor = true;
            // 
            // radioButtonPurple
            // 
            this.radioButtonPurple.AutoSize = true;
            this.radioButtonPurple.Location = new System.Drawing.Point(31, 86);
            this.radioButtonPurple.Name = "radioButtonPurple";
            this.radioButtonPurple.Size = new System.Drawing.Size(67, 16);
            this.radioButtonPurple.TabIndex = 2;
            this.radioButtonPurple.TabStop = true;
            this.radioButtonPurple.Text = "工事中３";
            this.radioButtonPurple.UseVisualStyleBackColor = true;
            // 
            // panelColor
            // 
            this.panelColor.Controls.Add(this.radioButtonPurple);
            this.panelColor.Controls.Add(this.radioButtonYellow);
            this.panelColor.Controls.Add(this.radioButtonAqua);
            this.panelColor.Location = new System.Drawing.Point(24, 14);
            this.panelColor.Name = "panelColor";
            this.panelColor.Size = new System.Drawing.Size(154, 116);
            this.panelColor.TabIndex = 2;
            // 
            // ConfigForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 172);
            this.Controls.Add(this.panelColor);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.Text = "DateTime スクリーンセーバー 設定";
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.panelColor.ResumeLayout(false);
            this.panelColor.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
