namespace SuperBlade
{
    partial class MainForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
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
            this.videoBox = new System.Windows.Forms.PictureBox();
            this.Button = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.loadLabel = new System.Windows.Forms.Label();
            this.wordBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.videoBox)).BeginInit();
            this.SuspendLayout();
            // 
            // videoBox
            // 
            this.videoBox.Location = new System.Drawing.Point(12, 85);
            this.videoBox.Margin = new System.Windows.Forms.Padding(0);
            this.videoBox.MaximumSize = new System.Drawing.Size(640, 480);
            this.videoBox.MinimumSize = new System.Drawing.Size(640, 480);
            this.videoBox.Name = "videoBox";
            this.videoBox.Size = new System.Drawing.Size(640, 480);
            this.videoBox.TabIndex = 0;
            this.videoBox.TabStop = false;
            // 
            // Button
            // 
            this.Button.Enabled = false;
            this.Button.Location = new System.Drawing.Point(498, 30);
            this.Button.Name = "Button";
            this.Button.Size = new System.Drawing.Size(144, 41);
            this.Button.TabIndex = 1;
            this.Button.Text = "Start";
            this.Button.UseVisualStyleBackColor = true;
            this.Button.Click += new System.EventHandler(this.Button_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "负载";
            // 
            // loadLabel
            // 
            this.loadLabel.AutoSize = true;
            this.loadLabel.Location = new System.Drawing.Point(47, 44);
            this.loadLabel.Name = "loadLabel";
            this.loadLabel.Size = new System.Drawing.Size(11, 12);
            this.loadLabel.TabIndex = 3;
            this.loadLabel.Text = "0";
            // 
            // wordBtn
            // 
            this.wordBtn.Enabled = false;
            this.wordBtn.Font = new System.Drawing.Font("宋体", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.wordBtn.Location = new System.Drawing.Point(213, 12);
            this.wordBtn.Name = "wordBtn";
            this.wordBtn.Size = new System.Drawing.Size(195, 70);
            this.wordBtn.TabIndex = 4;
            this.wordBtn.Text = "请念一遍这里的词";
            this.wordBtn.UseVisualStyleBackColor = true;
            this.wordBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.wordBtn_MouseDown);
            this.wordBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.wordBtn_MouseUp);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(674, 568);
            this.Controls.Add(this.wordBtn);
            this.Controls.Add(this.loadLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Button);
            this.Controls.Add(this.videoBox);
            this.Name = "MainForm";
            this.Text = "MainForm";
            ((System.ComponentModel.ISupportInitialize)(this.videoBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox videoBox;
        private System.Windows.Forms.Button Button;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label loadLabel;
        private System.Windows.Forms.Button wordBtn;
    }
}
