namespace GalleLio
{
    partial class LoggerForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggerForm));
            this.menuLogger = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dlgSaveLog = new System.Windows.Forms.SaveFileDialog();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.btnSaveLog = new System.Windows.Forms.Button();
            this.lblLogFile = new System.Windows.Forms.Label();
            this.btnClear = new System.Windows.Forms.Button();
            this.cbBoxLogLevel = new System.Windows.Forms.ComboBox();
            this.lblLogLevel = new System.Windows.Forms.Label();
            this.lbLogger = new System.Windows.Forms.ListBox();
            this.cbScroll = new System.Windows.Forms.CheckBox();
            this.imgLstScrollLock = new System.Windows.Forms.ImageList(this.components);
            this.cbPause = new System.Windows.Forms.CheckBox();
            this.imgLstPause = new System.Windows.Forms.ImageList(this.components);
            this.checkBoxFactoryWindow = new System.Windows.Forms.CheckBox();
            this.menuLogger.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuLogger
            // 
            this.menuLogger.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveLogToolStripMenuItem,
            this.closeLogToolStripMenuItem,
            this.toolStripSeparator1,
            this.clearLogToolStripMenuItem,
            this.logLevelToolStripMenuItem});
            this.menuLogger.Name = "menuLogger";
            this.menuLogger.Size = new System.Drawing.Size(172, 98);
            // 
            // saveLogToolStripMenuItem
            // 
            this.saveLogToolStripMenuItem.Name = "saveLogToolStripMenuItem";
            this.saveLogToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.saveLogToolStripMenuItem.Text = "&Save Log File";
            this.saveLogToolStripMenuItem.Click += new System.EventHandler(this.saveLogToolStripMenuItem_Click);
            // 
            // closeLogToolStripMenuItem
            // 
            this.closeLogToolStripMenuItem.Name = "closeLogToolStripMenuItem";
            this.closeLogToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.closeLogToolStripMenuItem.Text = "&Close Log File";
            this.closeLogToolStripMenuItem.Visible = false;
            this.closeLogToolStripMenuItem.Click += new System.EventHandler(this.closeLogToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(168, 6);
            // 
            // clearLogToolStripMenuItem
            // 
            this.clearLogToolStripMenuItem.Name = "clearLogToolStripMenuItem";
            this.clearLogToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.clearLogToolStripMenuItem.Text = "Clear Log &Window";
            this.clearLogToolStripMenuItem.Click += new System.EventHandler(this.clearLogToolStripMenuItem_Click);
            // 
            // logLevelToolStripMenuItem
            // 
            this.logLevelToolStripMenuItem.Name = "logLevelToolStripMenuItem";
            this.logLevelToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.logLevelToolStripMenuItem.Text = "Log &Level";
            this.logLevelToolStripMenuItem.Click += new System.EventHandler(this.logLevelToolStripMenuItem_Click);
            // 
            // dlgSaveLog
            // 
            this.dlgSaveLog.DefaultExt = "log";
            this.dlgSaveLog.FileName = "jsrcp";
            this.dlgSaveLog.Filter = "Log Files|*.log|All Files|*.*";
            this.dlgSaveLog.RestoreDirectory = true;
            this.dlgSaveLog.Title = "Save Log";
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 250;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // btnSaveLog
            // 
            this.btnSaveLog.Location = new System.Drawing.Point(6, 5);
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new System.Drawing.Size(87, 26);
            this.btnSaveLog.TabIndex = 1;
            this.btnSaveLog.Text = "Save Log File";
            this.btnSaveLog.UseVisualStyleBackColor = true;
            this.btnSaveLog.Click += new System.EventHandler(this.btnSaveLog_Click);
            // 
            // lblLogFile
            // 
            this.lblLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLogFile.Location = new System.Drawing.Point(99, 12);
            this.lblLogFile.Name = "lblLogFile";
            this.lblLogFile.Size = new System.Drawing.Size(486, 13);
            this.lblLogFile.TabIndex = 2;
            this.lblLogFile.Text = "label1";
            this.lblLogFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClear.Location = new System.Drawing.Point(6, 592);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(87, 26);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // cbBoxLogLevel
            // 
            this.cbBoxLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBoxLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxLogLevel.FormattingEnabled = true;
            this.cbBoxLogLevel.ItemHeight = 13;
            this.cbBoxLogLevel.Location = new System.Drawing.Point(487, 595);
            this.cbBoxLogLevel.Name = "cbBoxLogLevel";
            this.cbBoxLogLevel.Size = new System.Drawing.Size(104, 21);
            this.cbBoxLogLevel.TabIndex = 4;
            this.cbBoxLogLevel.SelectionChangeCommitted += new System.EventHandler(this.cbBoxLogLevel_SelectionChangeCommitted);
            // 
            // lblLogLevel
            // 
            this.lblLogLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLogLevel.AutoSize = true;
            this.lblLogLevel.Location = new System.Drawing.Point(427, 599);
            this.lblLogLevel.Name = "lblLogLevel";
            this.lblLogLevel.Size = new System.Drawing.Size(54, 13);
            this.lblLogLevel.TabIndex = 5;
            this.lblLogLevel.Text = "Log Level";
            // 
            // lbLogger
            // 
            this.lbLogger.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLogger.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLogger.FormattingEnabled = true;
            this.lbLogger.ItemHeight = 16;
            this.lbLogger.Location = new System.Drawing.Point(6, 37);
            this.lbLogger.Name = "lbLogger";
            this.lbLogger.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbLogger.Size = new System.Drawing.Size(585, 548);
            this.lbLogger.TabIndex = 6;
            this.lbLogger.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbLogger_KeyDown);
            // 
            // cbScroll
            // 
            this.cbScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbScroll.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbScroll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cbScroll.ImageIndex = 0;
            this.cbScroll.ImageList = this.imgLstScrollLock;
            this.cbScroll.Location = new System.Drawing.Point(196, 592);
            this.cbScroll.Name = "cbScroll";
            this.cbScroll.Size = new System.Drawing.Size(87, 26);
            this.cbScroll.TabIndex = 7;
            this.cbScroll.Text = "Scroll Lock";
            this.cbScroll.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbScroll.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cbScroll.UseVisualStyleBackColor = true;
            this.cbScroll.CheckedChanged += new System.EventHandler(this.cbScroll_CheckedChanged);
            // 
            // imgLstScrollLock
            // 
            this.imgLstScrollLock.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstScrollLock.ImageStream")));
            this.imgLstScrollLock.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstScrollLock.Images.SetKeyName(0, "scroll_gray.gif");
            this.imgLstScrollLock.Images.SetKeyName(1, "scroll_blue.gif");
            // 
            // cbPause
            // 
            this.cbPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbPause.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbPause.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cbPause.ImageIndex = 0;
            this.cbPause.ImageList = this.imgLstPause;
            this.cbPause.Location = new System.Drawing.Point(101, 592);
            this.cbPause.Name = "cbPause";
            this.cbPause.Size = new System.Drawing.Size(87, 26);
            this.cbPause.TabIndex = 8;
            this.cbPause.Text = "Pause";
            this.cbPause.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbPause.UseVisualStyleBackColor = true;
            this.cbPause.CheckedChanged += new System.EventHandler(this.cbPause_CheckedChanged);
            // 
            // imgLstPause
            // 
            this.imgLstPause.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstPause.ImageStream")));
            this.imgLstPause.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstPause.Images.SetKeyName(0, "pause_gray.gif");
            this.imgLstPause.Images.SetKeyName(1, "pause_blue.gif");
            // 
            // checkBoxFactoryWindow
            // 
            this.checkBoxFactoryWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxFactoryWindow.AutoSize = true;
            this.checkBoxFactoryWindow.Location = new System.Drawing.Point(298, 597);
            this.checkBoxFactoryWindow.Name = "checkBoxFactoryWindow";
            this.checkBoxFactoryWindow.Size = new System.Drawing.Size(103, 17);
            this.checkBoxFactoryWindow.TabIndex = 9;
            this.checkBoxFactoryWindow.Text = "Factory Window";
            this.checkBoxFactoryWindow.UseVisualStyleBackColor = true;
            this.checkBoxFactoryWindow.Visible = false;
            this.checkBoxFactoryWindow.CheckedChanged += new System.EventHandler(this.checkBoxFactoryWindow_CheckedChanged);
            // 
            // LoggerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(597, 630);
            this.Controls.Add(this.checkBoxFactoryWindow);
            this.Controls.Add(this.cbPause);
            this.Controls.Add(this.cbScroll);
            this.Controls.Add(this.lbLogger);
            this.Controls.Add(this.lblLogLevel);
            this.Controls.Add(this.cbBoxLogLevel);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.lblLogFile);
            this.Controls.Add(this.btnSaveLog);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(550, 250);
            this.Name = "LoggerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "JSR .NET Control Panel Log";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoggerForm_FormClosing);
            this.Load += new System.EventHandler(this.LoggerForm_Load);
            this.VisibleChanged += new System.EventHandler(this.LoggerForm_VisibleChanged);
            this.Resize += new System.EventHandler(this.LoggerForm_Resize);
            this.menuLogger.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.SaveFileDialog dlgSaveLog;
        private System.Windows.Forms.ContextMenuStrip menuLogger;
        private System.Windows.Forms.ToolStripMenuItem saveLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem clearLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logLevelToolStripMenuItem;
        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.Button btnSaveLog;
        private System.Windows.Forms.Label lblLogFile;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.ComboBox cbBoxLogLevel;
        private System.Windows.Forms.Label lblLogLevel;
        private System.Windows.Forms.ListBox lbLogger;
        private System.Windows.Forms.CheckBox cbScroll;
        private System.Windows.Forms.CheckBox cbPause;
        private System.Windows.Forms.ImageList imgLstScrollLock;
        private System.Windows.Forms.ImageList imgLstPause;
        internal System.Windows.Forms.CheckBox checkBoxFactoryWindow;
    }
}
