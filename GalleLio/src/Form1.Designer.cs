namespace GalleLio
{
    partial class Form1
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceInformationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grpBoxInstrument = new System.Windows.Forms.GroupBox();
            this.listBoxPulserSelect = new GalleLio.RefreshableListBox();
            this.lblPulserModel = new System.Windows.Forms.Label();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.comboBoxInstSettings = new GalleLio.ComboBoxColoredItems();
            this.butSettingsSave = new System.Windows.Forms.Button();
            this.butSettingsDelete = new System.Windows.Forms.Button();
            this.picBoxLogo = new System.Windows.Forms.PictureBox();
            this.grpBoxPulser = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbBoxPRF = new System.Windows.Forms.ComboBox();
            this.trackBarPRF = new System.Windows.Forms.TrackBar();
            this.tbTrackPRF = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.cbBoxHVSupply = new System.Windows.Forms.ComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.lblHVSupply = new System.Windows.Forms.Label();
            this.ckBoxHVEnable = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cbBoxEnergy = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.tbEnergyPerPulse = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cbBoxDamping = new System.Windows.Forms.ComboBox();
            this.lblPulserZ = new System.Windows.Forms.Label();
            this.cbBoxPulserZ = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbBoxTriggerSrc = new System.Windows.Forms.ComboBox();
            this.ckboxTrigEnable = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbBoxTrigZ = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cbBoxTriggerPolarity = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.cbLEDBlink = new System.Windows.Forms.ComboBox();
            this.picBoxPulsing = new System.Windows.Forms.PictureBox();
            this.label19 = new System.Windows.Forms.Label();
            this.picBoxPowerLimit = new System.Windows.Forms.PictureBox();
            this.label20 = new System.Windows.Forms.Label();
            this.grbBoxReceiver = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbBoxRcvrMode = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbBoxGain = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.lblGain = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbBoxLPFilter = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbBoxHPFilter = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblToaster = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelBlank = new System.Windows.Forms.ToolStripStatusLabel();
            this.debugLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.prfTimer = new System.Windows.Forms.Timer(this.components);
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.lstLedImages = new System.Windows.Forms.ImageList(this.components);
            this.menuStrip1.SuspendLayout();
            this.grpBoxInstrument.SuspendLayout();
            this.groupBoxSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).BeginInit();
            this.grpBoxPulser.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPRF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxPulsing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxPowerLimit)).BeginInit();
            this.grbBoxReceiver.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(784, 24);
            this.menuStrip1.TabIndex = 0;
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.printToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Text = "&Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logWindowToolStripMenuItem,
            this.deviceInformationToolStripMenuItem1,
            this.toolStripSeparator2,
            this.refreshToolStripMenuItem,
            this.preferencesToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "&View";
            this.logWindowToolStripMenuItem.CheckOnClick = true;
            this.logWindowToolStripMenuItem.Name = "logWindowToolStripMenuItem";
            this.logWindowToolStripMenuItem.Text = "&Log window";
            this.logWindowToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.logWindowToolStripMenuItem_CheckStateChanged);
            this.deviceInformationToolStripMenuItem1.Name = "deviceInformationToolStripMenuItem1";
            this.deviceInformationToolStripMenuItem1.Text = "&Device Information";
            this.deviceInformationToolStripMenuItem1.Click += new System.EventHandler(this.deviceInformationToolStripMenuItem_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Text = "&Refresh devices";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Text = "&Preferences...";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            //
            // helpToolStripMenuItem
            //
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            //
            // grpBoxInstrument
            //
            this.grpBoxInstrument.Controls.Add(this.listBoxPulserSelect);
            this.grpBoxInstrument.Controls.Add(this.lblPulserModel);
            this.grpBoxInstrument.Location = new System.Drawing.Point(12, 30);
            this.grpBoxInstrument.Name = "grpBoxInstrument";
            this.grpBoxInstrument.Size = new System.Drawing.Size(250, 270);
            this.grpBoxInstrument.TabIndex = 1;
            this.grpBoxInstrument.TabStop = false;
            this.grpBoxInstrument.Text = "Instruments";
            this.listBoxPulserSelect.FormattingEnabled = true;
            this.listBoxPulserSelect.Location = new System.Drawing.Point(8, 20);
            this.listBoxPulserSelect.Name = "listBoxPulserSelect";
            this.listBoxPulserSelect.Size = new System.Drawing.Size(234, 212);
            this.listBoxPulserSelect.TabIndex = 0;
            this.listBoxPulserSelect.SelectedIndexChanged += new System.EventHandler(this.listBoxPulserSelect_SelectedIndexChanged);
            this.lblPulserModel.AutoSize = true;
            this.lblPulserModel.Location = new System.Drawing.Point(8, 242);
            this.lblPulserModel.Name = "lblPulserModel";
            this.lblPulserModel.Text = "Type:";
            //
            // groupBoxSettings
            //
            this.groupBoxSettings.Controls.Add(this.comboBoxInstSettings);
            this.groupBoxSettings.Controls.Add(this.butSettingsSave);
            this.groupBoxSettings.Controls.Add(this.butSettingsDelete);
            this.groupBoxSettings.Location = new System.Drawing.Point(12, 306);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(250, 80);
            this.groupBoxSettings.TabIndex = 2;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Saved Settings";
            this.comboBoxInstSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstSettings.Location = new System.Drawing.Point(8, 20);
            this.comboBoxInstSettings.Name = "comboBoxInstSettings";
            this.comboBoxInstSettings.Size = new System.Drawing.Size(234, 21);
            this.comboBoxInstSettings.TabIndex = 0;
            this.comboBoxInstSettings.SelectionChangeCommitted += new System.EventHandler(this.comboBoxInstSettings_SelectionChangeCommitted);
            this.butSettingsSave.Location = new System.Drawing.Point(8, 48);
            this.butSettingsSave.Name = "butSettingsSave";
            this.butSettingsSave.Size = new System.Drawing.Size(75, 23);
            this.butSettingsSave.TabIndex = 1;
            this.butSettingsSave.Text = "Save";
            this.butSettingsSave.Click += new System.EventHandler(this.butSettingsSave_Click);
            this.butSettingsDelete.Location = new System.Drawing.Point(167, 48);
            this.butSettingsDelete.Name = "butSettingsDelete";
            this.butSettingsDelete.Size = new System.Drawing.Size(75, 23);
            this.butSettingsDelete.TabIndex = 2;
            this.butSettingsDelete.Text = "Delete";
            this.butSettingsDelete.Click += new System.EventHandler(this.butSettingsDelete_Click);
            //
            // picBoxLogo
            //
            this.picBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("picBoxLogo.Image")));
            this.picBoxLogo.Location = new System.Drawing.Point(12, 396);
            this.picBoxLogo.Name = "picBoxLogo";
            this.picBoxLogo.Size = new System.Drawing.Size(120, 40);
            this.picBoxLogo.TabStop = false;
            //
            // grpBoxPulser
            //
            this.grpBoxPulser.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.label8, this.cbBoxPRF, this.trackBarPRF, this.tbTrackPRF, this.label14,
            this.label9, this.cbBoxHVSupply, this.label23, this.label21, this.lblHVSupply, this.ckBoxHVEnable,
            this.label10, this.cbBoxEnergy, this.label11, this.tbEnergyPerPulse, this.label24,
            this.label12, this.cbBoxDamping, this.lblPulserZ, this.cbBoxPulserZ,
            this.label7, this.cbBoxTriggerSrc, this.ckboxTrigEnable, this.label13, this.cbBoxTrigZ,
            this.label15, this.cbBoxTriggerPolarity, this.label16, this.cbLEDBlink,
            this.picBoxPulsing, this.label19, this.picBoxPowerLimit, this.label20});
            this.grpBoxPulser.Location = new System.Drawing.Point(270, 30);
            this.grpBoxPulser.Name = "grpBoxPulser";
            this.grpBoxPulser.Size = new System.Drawing.Size(270, 440);
            this.grpBoxPulser.TabIndex = 3;
            this.grpBoxPulser.TabStop = false;
            this.grpBoxPulser.Text = "Pulser";
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 23);
            this.label8.Text = "PRF";
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(194, 50);
            this.label6.Text = "dB";
            this.cbBoxPRF.Location = new System.Drawing.Point(120, 20);
            this.cbBoxPRF.Name = "cbBoxPRF";
            this.cbBoxPRF.Size = new System.Drawing.Size(140, 21);
            this.cbBoxPRF.TabIndex = 0;
            this.cbBoxPRF.SelectionChangeCommitted += new System.EventHandler(this.cbBoxPRF_SelectionChangeCommitted);
            this.cbBoxPRF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbBoxPRF_KeyDown);
            this.cbBoxPRF.Leave += new System.EventHandler(this.cbBoxPRF_Leave);
            this.trackBarPRF.AutoSize = false;
            this.trackBarPRF.Location = new System.Drawing.Point(8, 44);
            this.trackBarPRF.Name = "trackBarPRF";
            this.trackBarPRF.Size = new System.Drawing.Size(170, 30);
            this.trackBarPRF.TabIndex = 1;
            this.trackBarPRF.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBarPRF.Scroll += new System.EventHandler(this.trackBarPRF_Scroll);
            this.trackBarPRF.Enter += new System.EventHandler(this.trackBarPRF_Enter);
            this.trackBarPRF.Leave += new System.EventHandler(this.trackBarPRF_Leave);
            this.trackBarPRF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trackBarPRF_KeyDown);
            this.trackBarPRF.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBarPRF_MouseDown);
            this.trackBarPRF.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBarPRF_MouseUp);
            this.trackBarPRF.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.trackBarPRF_MouseWheel);
            this.tbTrackPRF.Location = new System.Drawing.Point(180, 48);
            this.tbTrackPRF.Name = "tbTrackPRF";
            this.tbTrackPRF.Size = new System.Drawing.Size(60, 20);
            this.tbTrackPRF.TabIndex = 2;
            this.tbTrackPRF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbTrackPRF_KeyDown);
            this.tbTrackPRF.Leave += new System.EventHandler(this.tbTrackPRF_Leave);
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(242, 51);
            this.label14.Text = "Hz";
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 83);
            this.label9.Text = "HV Supply";
            this.cbBoxHVSupply.Location = new System.Drawing.Point(120, 80);
            this.cbBoxHVSupply.Name = "cbBoxHVSupply";
            this.cbBoxHVSupply.Size = new System.Drawing.Size(120, 21);
            this.cbBoxHVSupply.TabIndex = 3;
            this.cbBoxHVSupply.SelectionChangeCommitted += new System.EventHandler(this.cbBoxHVSupply_SelectionChangeCommitted);
            this.cbBoxHVSupply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbBoxHVSupply_KeyDown);
            this.cbBoxHVSupply.Leave += new System.EventHandler(this.cbBoxHVSupply_Leave);
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(8, 106);
            this.label21.Text = "Range:";
            this.lblHVSupply.AutoSize = true;
            this.lblHVSupply.Location = new System.Drawing.Point(120, 106);
            this.lblHVSupply.Name = "lblHVSupply";
            this.ckBoxHVEnable.AutoSize = true;
            this.ckBoxHVEnable.Location = new System.Drawing.Point(120, 126);
            this.ckBoxHVEnable.Name = "ckBoxHVEnable";
            this.ckBoxHVEnable.TabIndex = 4;
            this.ckBoxHVEnable.Text = "HV Enable";
            this.ckBoxHVEnable.CheckedChanged += new System.EventHandler(this.ckBoxHVEnable_CheckedChanged);
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(242, 83);
            this.label23.Text = "V";
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(8, 157);
            this.label10.Text = "Pulse Energy";
            this.cbBoxEnergy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxEnergy.Location = new System.Drawing.Point(120, 154);
            this.cbBoxEnergy.Name = "cbBoxEnergy";
            this.cbBoxEnergy.Size = new System.Drawing.Size(140, 21);
            this.cbBoxEnergy.TabIndex = 5;
            this.cbBoxEnergy.SelectionChangeCommitted += new System.EventHandler(this.cbBoxEnergy_SelectionChangeCommitted);
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 184);
            this.label11.Text = "Energy/Pulse";
            this.tbEnergyPerPulse.Location = new System.Drawing.Point(120, 181);
            this.tbEnergyPerPulse.Name = "tbEnergyPerPulse";
            this.tbEnergyPerPulse.ReadOnly = true;
            this.tbEnergyPerPulse.Size = new System.Drawing.Size(120, 20);
            this.tbEnergyPerPulse.TabStop = false;
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(242, 184);
            this.label24.Text = "uJ";
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(8, 211);
            this.label12.Text = "Damping (Ohm)";
            this.cbBoxDamping.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxDamping.Location = new System.Drawing.Point(120, 208);
            this.cbBoxDamping.Name = "cbBoxDamping";
            this.cbBoxDamping.Size = new System.Drawing.Size(140, 21);
            this.cbBoxDamping.TabIndex = 6;
            this.cbBoxDamping.SelectionChangeCommitted += new System.EventHandler(this.cbBoxDamping_SelectionChangeCommitted);
            this.lblPulserZ.AutoSize = true;
            this.lblPulserZ.Location = new System.Drawing.Point(8, 238);
            this.lblPulserZ.Name = "lblPulserZ";
            this.lblPulserZ.Text = "Pulser Impedance";
            this.cbBoxPulserZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxPulserZ.Location = new System.Drawing.Point(120, 235);
            this.cbBoxPulserZ.Name = "cbBoxPulserZ";
            this.cbBoxPulserZ.Size = new System.Drawing.Size(140, 21);
            this.cbBoxPulserZ.TabIndex = 7;
            this.cbBoxPulserZ.SelectionChangeCommitted += new System.EventHandler(this.cbBoxPulserZ_SelectionChangeCommitted);
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 265);
            this.label7.Text = "Trigger Source";
            this.cbBoxTriggerSrc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxTriggerSrc.Location = new System.Drawing.Point(120, 262);
            this.cbBoxTriggerSrc.Name = "cbBoxTriggerSrc";
            this.cbBoxTriggerSrc.Size = new System.Drawing.Size(140, 21);
            this.cbBoxTriggerSrc.TabIndex = 8;
            this.cbBoxTriggerSrc.SelectionChangeCommitted += new System.EventHandler(this.cbBoxTriggerSrc_SelectionChangeCommitted);
            this.ckboxTrigEnable.AutoSize = true;
            this.ckboxTrigEnable.Location = new System.Drawing.Point(120, 289);
            this.ckboxTrigEnable.Name = "ckboxTrigEnable";
            this.ckboxTrigEnable.TabIndex = 9;
            this.ckboxTrigEnable.Text = "Trigger Enable";
            this.ckboxTrigEnable.CheckedChanged += new System.EventHandler(this.ckboxTrigEnable_CheckedChanged);
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 318);
            this.label13.Text = "Trigger Impedance";
            this.cbBoxTrigZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxTrigZ.Location = new System.Drawing.Point(120, 315);
            this.cbBoxTrigZ.Name = "cbBoxTrigZ";
            this.cbBoxTrigZ.Size = new System.Drawing.Size(140, 21);
            this.cbBoxTrigZ.TabIndex = 10;
            this.cbBoxTrigZ.SelectionChangeCommitted += new System.EventHandler(this.cbBoxTrigZ_SelectionChangeCommitted);
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(8, 345);
            this.label15.Text = "Trigger Polarity";
            this.cbBoxTriggerPolarity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxTriggerPolarity.Location = new System.Drawing.Point(120, 342);
            this.cbBoxTriggerPolarity.Name = "cbBoxTriggerPolarity";
            this.cbBoxTriggerPolarity.Size = new System.Drawing.Size(140, 21);
            this.cbBoxTriggerPolarity.TabIndex = 11;
            this.cbBoxTriggerPolarity.SelectionChangeCommitted += new System.EventHandler(this.cbBoxTriggerPolarity_SelectionChangeCommitted);
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 372);
            this.label16.Text = "LED Mode";
            this.cbLEDBlink.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLEDBlink.Location = new System.Drawing.Point(120, 369);
            this.cbLEDBlink.Name = "cbLEDBlink";
            this.cbLEDBlink.Size = new System.Drawing.Size(140, 21);
            this.cbLEDBlink.TabIndex = 12;
            this.cbLEDBlink.SelectionChangeCommitted += new System.EventHandler(this.cbLEDBlink_SelectionChangeCommitted);
            this.picBoxPulsing.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picBoxPulsing.Location = new System.Drawing.Point(8, 400);
            this.picBoxPulsing.Name = "picBoxPulsing";
            this.picBoxPulsing.Size = new System.Drawing.Size(32, 32);
            this.picBoxPulsing.TabStop = false;
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(44, 410);
            this.label19.Text = "Pulsing";
            this.picBoxPowerLimit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picBoxPowerLimit.Location = new System.Drawing.Point(130, 400);
            this.picBoxPowerLimit.Name = "picBoxPowerLimit";
            this.picBoxPowerLimit.Size = new System.Drawing.Size(32, 32);
            this.picBoxPowerLimit.TabStop = false;
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(166, 410);
            this.label20.Text = "Power Limit";
            //
            // grbBoxReceiver
            //
            this.grbBoxReceiver.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.label2, this.cbBoxRcvrMode, this.label3, this.cbBoxGain, this.label6, this.label25, this.lblGain,
            this.label4, this.cbBoxLPFilter, this.label5, this.cbBoxHPFilter});
            this.grbBoxReceiver.Location = new System.Drawing.Point(548, 30);
            this.grbBoxReceiver.Name = "grbBoxReceiver";
            this.grbBoxReceiver.Size = new System.Drawing.Size(224, 180);
            this.grbBoxReceiver.TabIndex = 4;
            this.grbBoxReceiver.TabStop = false;
            this.grbBoxReceiver.Text = "Receiver";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 23);
            this.label2.Text = "Mode";
            this.cbBoxRcvrMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxRcvrMode.Location = new System.Drawing.Point(90, 20);
            this.cbBoxRcvrMode.Name = "cbBoxRcvrMode";
            this.cbBoxRcvrMode.Size = new System.Drawing.Size(126, 21);
            this.cbBoxRcvrMode.TabIndex = 0;
            this.cbBoxRcvrMode.SelectionChangeCommitted += new System.EventHandler(this.cbBoxRcvrMode_SelectionChangeCommitted);
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 50);
            this.label3.Text = "Gain";
            this.cbBoxGain.Location = new System.Drawing.Point(90, 47);
            this.cbBoxGain.Name = "cbBoxGain";
            this.cbBoxGain.Size = new System.Drawing.Size(100, 21);
            this.cbBoxGain.TabIndex = 1;
            this.cbBoxGain.SelectionChangeCommitted += new System.EventHandler(this.cbBoxGain_SelectionChangeCommitted);
            this.cbBoxGain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbBoxGain_KeyDown);
            this.cbBoxGain.Leave += new System.EventHandler(this.cbBoxGain_Leave);
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(8, 73);
            this.label25.Text = "Range:";
            this.lblGain.AutoSize = true;
            this.lblGain.Location = new System.Drawing.Point(90, 73);
            this.lblGain.Name = "lblGain";
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 100);
            this.label4.Text = "Low Pass Filter";
            this.cbBoxLPFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxLPFilter.Location = new System.Drawing.Point(90, 97);
            this.cbBoxLPFilter.Name = "cbBoxLPFilter";
            this.cbBoxLPFilter.Size = new System.Drawing.Size(126, 21);
            this.cbBoxLPFilter.TabIndex = 2;
            this.cbBoxLPFilter.SelectionChangeCommitted += new System.EventHandler(this.cbBoxLPFilter_SelectionChangeCommitted);
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 127);
            this.label5.Text = "High Pass Filter";
            this.cbBoxHPFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxHPFilter.Location = new System.Drawing.Point(90, 124);
            this.cbBoxHPFilter.Name = "cbBoxHPFilter";
            this.cbBoxHPFilter.Size = new System.Drawing.Size(126, 21);
            this.cbBoxHPFilter.TabIndex = 3;
            this.cbBoxHPFilter.SelectionChangeCommitted += new System.EventHandler(this.cbBoxHPFilter_SelectionChangeCommitted);
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblToaster,
            this.toolStripStatusLabelBlank});
            this.statusStrip1.Location = new System.Drawing.Point(0, 489);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.lblToaster.Name = "lblToaster";
            this.lblToaster.Spring = true;
            this.lblToaster.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripStatusLabelBlank.Name = "toolStripStatusLabelBlank";
            //
            // debugLabel
            //
            this.debugLabel.AutoSize = true;
            this.debugLabel.Location = new System.Drawing.Point(150, 410);
            this.debugLabel.Name = "debugLabel";
            this.debugLabel.Text = "debug";
            //
            // timer1, prfTimer
            //
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.prfTimer.Interval = 100;
            this.prfTimer.Tick += new System.EventHandler(this.prfTimer_Tick);
            //
            // lstLedImages
            //
            this.lstLedImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.lstLedImages.ImageSize = new System.Drawing.Size(32, 32);
            this.lstLedImages.Images.Add("GreyLed32T.png", ((System.Drawing.Image)(resources.GetObject("GreyLed32T.png"))));
            this.lstLedImages.Images.Add("RedLed32T.png", ((System.Drawing.Image)(resources.GetObject("RedLed32T.png"))));
            this.lstLedImages.Images.Add("GreenLed32T.png", ((System.Drawing.Image)(resources.GetObject("GreenLed32T.png"))));
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 511);
            this.Controls.Add(this.grpBoxInstrument);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.picBoxLogo);
            this.Controls.Add(this.grpBoxPulser);
            this.Controls.Add(this.grbBoxReceiver);
            this.Controls.Add(this.debugLabel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.grpBoxInstrument.ResumeLayout(false);
            this.grpBoxInstrument.PerformLayout();
            this.groupBoxSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).EndInit();
            this.grpBoxPulser.ResumeLayout(false);
            this.grpBoxPulser.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPRF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxPulsing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxPowerLimit)).EndInit();
            this.grbBoxReceiver.ResumeLayout(false);
            this.grbBoxReceiver.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
