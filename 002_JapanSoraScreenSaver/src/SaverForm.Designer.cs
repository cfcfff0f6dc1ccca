namespace JapanSoraScreenSaver
{
    partial class SaverForm
    {
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Timer timerAnimation;
        private System.Windows.Forms.Timer timerImgPreRead;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaverForm));
            this.timerAnimation = new System.Windows.Forms.Timer(this.components);
            this.timerImgPreRead = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerAnimation
            // 
            this.timerAnimation.Tick += new System.EventHandler(this.timerAnimation_Tick);
            // 
            // timerImgPreRead
            // 
            this.timerImgPreRead.Enabled = true;
            this.timerImgPreRead.Tick += new System.EventHandler(this.timerImgPreRead_Tick);
            // 
            // SaverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(383, 353);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SaverForm";
            this.Text = "★日本の空と地球♪ライブスクリーンセーバーR2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaverForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SaverForm_FormClosed);
            this.Shown += new System.EventHandler(this.SaverForm_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SaverForm_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SaverForm_KeyDown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SaverForm_MouseClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SaverForm_MouseMove);
            this.ResumeLayout(false);
        }
    }
}
