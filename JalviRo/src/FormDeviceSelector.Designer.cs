namespace JalviRo
{
    partial class FormDeviceSelector
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDeviceSelector));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblInstrument = new System.Windows.Forms.Label();
            this.btnLoad = new System.Windows.Forms.Button();
            this.cboxReceiver = new System.Windows.Forms.ComboBox();
            this.lblReceiver = new System.Windows.Forms.Label();
            this.cboxPulser = new System.Windows.Forms.ComboBox();
            this.lblPulser = new System.Windows.Forms.Label();
            this.cboxInstrument = new System.Windows.Forms.ComboBox();
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.dlgOpenJson = new System.Windows.Forms.OpenFileDialog();
            this.ttSelectModel = new System.Windows.Forms.ToolTip(this.components);
            this.chkSaveDefaults = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblInstrument);
            this.groupBox1.Controls.Add(this.btnLoad);
            this.groupBox1.Controls.Add(this.cboxReceiver);
            this.groupBox1.Controls.Add(this.lblReceiver);
            this.groupBox1.Controls.Add(this.cboxPulser);
            this.groupBox1.Controls.Add(this.lblPulser);
            this.groupBox1.Controls.Add(this.cboxInstrument);
            this.groupBox1.Location = new System.Drawing.Point(12, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(318, 95);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Instrument";
            // 
            // lblInstrument
            // 
            this.lblInstrument.AutoSize = true;
            this.lblInstrument.Location = new System.Drawing.Point(10, 26);
            this.lblInstrument.Name = "lblInstrument";
            this.lblInstrument.Size = new System.Drawing.Size(36, 13);
            this.lblInstrument.TabIndex = 6;
            this.lblInstrument.Text = "Model";
            // 
            // btnLoad
            // 
            this.btnLoad.FlatAppearance.BorderSize = 0;
            this.btnLoad.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.btnLoad.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.btnLoad.Image = global::JalviRo.Properties.Resources.folder_16;
            this.btnLoad.Location = new System.Drawing.Point(276, 20);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(32, 24);
            this.btnLoad.TabIndex = 5;
            this.ttSelectModel.SetToolTip(this.btnLoad, "Open a JSON file containing the\r\nSimulator Config.");
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // cboxReceiver
            // 
            this.cboxReceiver.Enabled = false;
            this.cboxReceiver.Location = new System.Drawing.Point(210, 57);
            this.cboxReceiver.Name = "cboxReceiver";
            this.cboxReceiver.Size = new System.Drawing.Size(98, 21);
            this.cboxReceiver.TabIndex = 4;
            this.cboxReceiver.SelectedIndexChanged += new System.EventHandler(this.cboxReceiver_SelectedIndexChanged);
            // 
            // lblReceiver
            // 
            this.lblReceiver.AutoSize = true;
            this.lblReceiver.Location = new System.Drawing.Point(157, 61);
            this.lblReceiver.Name = "lblReceiver";
            this.lblReceiver.Size = new System.Drawing.Size(50, 13);
            this.lblReceiver.TabIndex = 3;
            this.lblReceiver.Text = "Receiver";
            // 
            // cboxPulser
            // 
            this.cboxPulser.Enabled = false;
            this.cboxPulser.Location = new System.Drawing.Point(49, 57);
            this.cboxPulser.Name = "cboxPulser";
            this.cboxPulser.Size = new System.Drawing.Size(98, 21);
            this.cboxPulser.TabIndex = 2;
            this.cboxPulser.SelectedIndexChanged += new System.EventHandler(this.cboxPulser_SelectedIndexChanged);
            // 
            // lblPulser
            // 
            this.lblPulser.AutoSize = true;
            this.lblPulser.Location = new System.Drawing.Point(10, 61);
            this.lblPulser.Name = "lblPulser";
            this.lblPulser.Size = new System.Drawing.Size(36, 13);
            this.lblPulser.TabIndex = 1;
            this.lblPulser.Text = "Pulser";
            // 
            // cboxInstrument
            // 
            this.cboxInstrument.Location = new System.Drawing.Point(49, 22);
            this.cboxInstrument.Name = "cboxInstrument";
            this.cboxInstrument.Size = new System.Drawing.Size(221, 21);
            this.cboxInstrument.Sorted = true;
            this.cboxInstrument.TabIndex = 0;
            this.ttSelectModel.SetToolTip(this.cboxInstrument, "Select Instrument");
            this.cboxInstrument.SelectedIndexChanged += new System.EventHandler(this.cboxInstrument_SelectedIndexChanged);
            // 
            // btnAccept
            // 
            this.btnAccept.Location = new System.Drawing.Point(134, 117);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(75, 23);
            this.btnAccept.TabIndex = 1;
            this.btnAccept.Text = "OK";
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(241, 117);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgOpenJson
            // 
            this.dlgOpenJson.DefaultExt = "json";
            this.dlgOpenJson.Filter = "JSON Files|*.json|Text Files|*.txt|All Files|*.*";
            this.dlgOpenJson.Title = "Open Simulator Config JSON File";
            // 
            // chkSaveDefaults
            // 
            this.chkSaveDefaults.AutoSize = true;
            this.chkSaveDefaults.Location = new System.Drawing.Point(12, 120);
            this.chkSaveDefaults.Name = "chkSaveDefaults";
            this.chkSaveDefaults.Size = new System.Drawing.Size(102, 17);
            this.chkSaveDefaults.TabIndex = 3;
            this.chkSaveDefaults.Text = "Save as Default";
            this.chkSaveDefaults.UseVisualStyleBackColor = true;
            this.chkSaveDefaults.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkSaveDefaults_KeyDown);
            this.chkSaveDefaults.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkSaveDefaults_KeyUp);
            this.chkSaveDefaults.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chkSaveDefaults_MouseClick);
            // 
            // FormDeviceSelector
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(343, 151);
            this.Controls.Add(this.chkSaveDefaults);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDeviceSelector";
            this.Text = "Select Simulator Model";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDeviceSelector_FormClosing);
            this.Shown += new System.EventHandler(this.FormDeviceSelector_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.ComboBox cboxReceiver;
        private System.Windows.Forms.Label lblReceiver;
        private System.Windows.Forms.ComboBox cboxPulser;
        private System.Windows.Forms.Label lblPulser;
        private System.Windows.Forms.ComboBox cboxInstrument;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.OpenFileDialog dlgOpenJson;
        private System.Windows.Forms.ToolTip ttSelectModel;
        private System.Windows.Forms.Label lblInstrument;
        private System.Windows.Forms.CheckBox chkSaveDefaults;
    }
}
