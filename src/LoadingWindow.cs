/*
 * A borderless splash window that is centred on the screen and kept off the taskbar. The caller
 * moves its progress bar and message through SetProgressBar while start-up runs.
 */
namespace UpdatorGUI3
{
    // The splash shown while the updator window initializes.
    public class LoadingWindow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar m_loadingProgressBar;
        private System.Windows.Forms.Label m_loadingMessageLabel;
        private System.ComponentModel.IContainer components = null;

        public LoadingWindow()
        {
            InitializeComponent();
        }

		#region Windows Control Generated Code

		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            this.m_loadingProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_loadingMessageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_loadingProgressBar
            // 
            this.m_loadingProgressBar.Location = new System.Drawing.Point(15, 15);
            this.m_loadingProgressBar.Name = "m_loadingProgressBar";
            this.m_loadingProgressBar.Size = new System.Drawing.Size(320, 18);
            this.m_loadingProgressBar.TabIndex = 0;
            // 
            // m_loadingMessageLabel
            // 
            this.m_loadingMessageLabel.Location = new System.Drawing.Point(12, 42);
            this.m_loadingMessageLabel.Name = "m_loadingMessageLabel";
            this.m_loadingMessageLabel.Size = new System.Drawing.Size(326, 13);
            this.m_loadingMessageLabel.TabIndex = 1;
            // 
            // LoadingWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 66);
            this.Controls.Add(this.m_loadingProgressBar);
            this.Controls.Add(this.m_loadingMessageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LoadingWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Loading";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        // The UI thread is busy while the splash shows, so the bar and message repaint at once.
        public void SetProgressBar(int percent, string message)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, which
            // are left at their defaults of 0 and 100, so percent must stay in that range.
            m_loadingProgressBar.Value = percent;
            m_loadingMessageLabel.Text = message;
            m_loadingMessageLabel.Refresh();
            m_loadingProgressBar.Refresh();
        }
    }
}
