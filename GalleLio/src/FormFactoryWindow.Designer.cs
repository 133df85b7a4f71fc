namespace GalleLio
{
    partial class FormFactoryWindow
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
            this.tabControlFactory = new System.Windows.Forms.TabControl();
            this.tabPageStart = new System.Windows.Forms.TabPage();
            this.labelFactoryCodeStatus = new System.Windows.Forms.Label();
            this.butSubmitFactoryCode = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFactoryAnswerCode = new System.Windows.Forms.TextBox();
            this.textBoxFactoryCode = new System.Windows.Forms.TextBox();
            this.tabPageDPR650 = new System.Windows.Forms.TabPage();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label58 = new System.Windows.Forms.Label();
            this.textBoxRPOEMData = new System.Windows.Forms.TextBox();
            this.label54 = new System.Windows.Forms.Label();
            this.textBoxReceiverOEMData = new System.Windows.Forms.TextBox();
            this.tbFAC_dB = new System.Windows.Forms.TextBox();
            this.label56 = new System.Windows.Forms.Label();
            this.trackBarFAC = new System.Windows.Forms.TrackBar();
            this.butHVDac_Get = new System.Windows.Forms.Button();
            this.butCollectHVData = new System.Windows.Forms.Button();
            this.labelHVMinMax = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.textBoxHVMax = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.textBoxHVMin = new System.Windows.Forms.TextBox();
            this.butHVDAC_Set = new System.Windows.Forms.Button();
            this.label43 = new System.Windows.Forms.Label();
            this.textBoxSetHVDac = new System.Windows.Forms.TextBox();
            this.label42 = new System.Windows.Forms.Label();
            this.textBoxHVMeasuredVolts = new System.Windows.Forms.TextBox();
            this.checkBoxHVDroop = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbHVMeasurement = new System.Windows.Forms.TextBox();
            this.tbHV = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.butSetAttens = new System.Windows.Forms.Button();
            this.textBoxAtten2 = new System.Windows.Forms.TextBox();
            this.textBoxAtten3 = new System.Windows.Forms.TextBox();
            this.textBoxAtten4 = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.labelRcvrHVTemp = new System.Windows.Forms.Label();
            this.butSetNFakeOverheatIter = new System.Windows.Forms.Button();
            this.label53 = new System.Windows.Forms.Label();
            this.tbNFakeOverheatIterations = new System.Windows.Forms.TextBox();
            this.butRcvrHVCutoffMaxCount = new System.Windows.Forms.Button();
            this.butRcvrHVAmpsCutoff = new System.Windows.Forms.Button();
            this.butRcvrHVCutoffPercent = new System.Windows.Forms.Button();
            this.tbRcvrHVCutoffMaxCount = new System.Windows.Forms.TextBox();
            this.label52 = new System.Windows.Forms.Label();
            this.tbRcvrHVAmpsCutoff = new System.Windows.Forms.TextBox();
            this.label51 = new System.Windows.Forms.Label();
            this.tbRcvrHVCutoffPercent = new System.Windows.Forms.TextBox();
            this.label50 = new System.Windows.Forms.Label();
            this.butSetRcvrFineGainControl = new System.Windows.Forms.Button();
            this.label47 = new System.Windows.Forms.Label();
            this.textBoxFineGainVdac2 = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.textBoxFineGainVdac1 = new System.Windows.Forms.TextBox();
            this.label_Rcvr_N_PC_Captures = new System.Windows.Forms.Label();
            this.checkBoxPollDieTemp = new System.Windows.Forms.CheckBox();
            this.labelRPDieTemp = new System.Windows.Forms.Label();
            this.labelRcvrDieTemp = new System.Windows.Forms.Label();
            this.butVarGainPulserSet = new System.Windows.Forms.Button();
            this.label41 = new System.Windows.Forms.Label();
            this.tbVarPulserAtten = new System.Windows.Forms.TextBox();
            this.butShowDiagnosticVoltages = new System.Windows.Forms.Button();
            this.label39 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.checkBoxAutoClear = new System.Windows.Forms.CheckBox();
            this.tbRPXferStatsNTimeouts = new System.Windows.Forms.TextBox();
            this.tbRPXferStatsNPackets = new System.Windows.Forms.TextBox();
            this.tbRPXferStatsNErrors = new System.Windows.Forms.TextBox();
            this.butXferStatsRefresh = new System.Windows.Forms.Button();
            this.label36 = new System.Windows.Forms.Label();
            this.tbXferStatsNTimeouts = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label78 = new System.Windows.Forms.Label();
            this.mstr_rp_diag_mode_cb = new System.Windows.Forms.ComboBox();
            this.label35 = new System.Windows.Forms.Label();
            this.mstr_cal_mode_cb = new System.Windows.Forms.ComboBox();
            this.tbXferStatsNPackets = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.tbXferStatsNErrors = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBoxPulserLEDOverride = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tabControlFactory.SuspendLayout();
            this.tabPageStart.SuspendLayout();
            this.tabPageDPR650.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarFAC)).BeginInit();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlFactory
            // 
            this.tabControlFactory.Controls.Add(this.tabPageStart);
            this.tabControlFactory.Controls.Add(this.tabPageDPR650);
            this.tabControlFactory.Location = new System.Drawing.Point(12, 12);
            this.tabControlFactory.Name = "tabControlFactory";
            this.tabControlFactory.SelectedIndex = 0;
            this.tabControlFactory.Size = new System.Drawing.Size(896, 569);
            this.tabControlFactory.TabIndex = 0;
            this.tabControlFactory.SelectedIndexChanged += new System.EventHandler(this.tabControlFactory_SelectedIndexChanged);
            // 
            // tabPageStart
            // 
            this.tabPageStart.Controls.Add(this.labelFactoryCodeStatus);
            this.tabPageStart.Controls.Add(this.butSubmitFactoryCode);
            this.tabPageStart.Controls.Add(this.label2);
            this.tabPageStart.Controls.Add(this.label1);
            this.tabPageStart.Controls.Add(this.textBoxFactoryAnswerCode);
            this.tabPageStart.Controls.Add(this.textBoxFactoryCode);
            this.tabPageStart.Location = new System.Drawing.Point(4, 22);
            this.tabPageStart.Name = "tabPageStart";
            this.tabPageStart.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStart.Size = new System.Drawing.Size(888, 543);
            this.tabPageStart.TabIndex = 0;
            this.tabPageStart.Text = "Start";
            this.tabPageStart.UseVisualStyleBackColor = true;
            // 
            // labelFactoryCodeStatus
            // 
            this.labelFactoryCodeStatus.AutoSize = true;
            this.labelFactoryCodeStatus.Location = new System.Drawing.Point(15, 170);
            this.labelFactoryCodeStatus.Name = "labelFactoryCodeStatus";
            this.labelFactoryCodeStatus.Size = new System.Drawing.Size(195, 13);
            this.labelFactoryCodeStatus.TabIndex = 5;
            this.labelFactoryCodeStatus.Text = "Enter an answer code and press Submit";
            // 
            // butSubmitFactoryCode
            // 
            this.butSubmitFactoryCode.Location = new System.Drawing.Point(257, 125);
            this.butSubmitFactoryCode.Name = "butSubmitFactoryCode";
            this.butSubmitFactoryCode.Size = new System.Drawing.Size(75, 23);
            this.butSubmitFactoryCode.TabIndex = 4;
            this.butSubmitFactoryCode.Text = "Submit";
            this.butSubmitFactoryCode.UseVisualStyleBackColor = true;
            this.butSubmitFactoryCode.Click += new System.EventHandler(this.butSubmitFactoryCode_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(27, 128);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Factory Answer Code";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Factory Challenge Code";
            // 
            // textBoxFactoryAnswerCode
            // 
            this.textBoxFactoryAnswerCode.Location = new System.Drawing.Point(141, 125);
            this.textBoxFactoryAnswerCode.Name = "textBoxFactoryAnswerCode";
            this.textBoxFactoryAnswerCode.Size = new System.Drawing.Size(100, 20);
            this.textBoxFactoryAnswerCode.TabIndex = 1;
            // 
            // textBoxFactoryCode
            // 
            this.textBoxFactoryCode.Location = new System.Drawing.Point(141, 88);
            this.textBoxFactoryCode.Name = "textBoxFactoryCode";
            this.textBoxFactoryCode.ReadOnly = true;
            this.textBoxFactoryCode.Size = new System.Drawing.Size(100, 20);
            this.textBoxFactoryCode.TabIndex = 0;
            // 
            // tabPageDPR650
            // 
            this.tabPageDPR650.Controls.Add(this.textBox1);
            this.tabPageDPR650.Controls.Add(this.label58);
            this.tabPageDPR650.Controls.Add(this.textBoxRPOEMData);
            this.tabPageDPR650.Controls.Add(this.label54);
            this.tabPageDPR650.Controls.Add(this.textBoxReceiverOEMData);
            this.tabPageDPR650.Controls.Add(this.tbFAC_dB);
            this.tabPageDPR650.Controls.Add(this.label56);
            this.tabPageDPR650.Controls.Add(this.trackBarFAC);
            this.tabPageDPR650.Controls.Add(this.butHVDac_Get);
            this.tabPageDPR650.Controls.Add(this.butCollectHVData);
            this.tabPageDPR650.Controls.Add(this.labelHVMinMax);
            this.tabPageDPR650.Controls.Add(this.label45);
            this.tabPageDPR650.Controls.Add(this.textBoxHVMax);
            this.tabPageDPR650.Controls.Add(this.label44);
            this.tabPageDPR650.Controls.Add(this.textBoxHVMin);
            this.tabPageDPR650.Controls.Add(this.butHVDAC_Set);
            this.tabPageDPR650.Controls.Add(this.label43);
            this.tabPageDPR650.Controls.Add(this.textBoxSetHVDac);
            this.tabPageDPR650.Controls.Add(this.label42);
            this.tabPageDPR650.Controls.Add(this.textBoxHVMeasuredVolts);
            this.tabPageDPR650.Controls.Add(this.checkBoxHVDroop);
            this.tabPageDPR650.Controls.Add(this.label8);
            this.tabPageDPR650.Controls.Add(this.tbHVMeasurement);
            this.tabPageDPR650.Controls.Add(this.tbHV);
            this.tabPageDPR650.Controls.Add(this.label4);
            this.tabPageDPR650.Controls.Add(this.butSetAttens);
            this.tabPageDPR650.Controls.Add(this.textBoxAtten2);
            this.tabPageDPR650.Controls.Add(this.textBoxAtten3);
            this.tabPageDPR650.Controls.Add(this.textBoxAtten4);
            this.tabPageDPR650.Controls.Add(this.label12);
            this.tabPageDPR650.Controls.Add(this.groupBox7);
            this.tabPageDPR650.Controls.Add(this.label3);
            this.tabPageDPR650.Location = new System.Drawing.Point(4, 22);
            this.tabPageDPR650.Name = "tabPageDPR650";
            this.tabPageDPR650.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDPR650.Size = new System.Drawing.Size(888, 543);
            this.tabPageDPR650.TabIndex = 1;
            this.tabPageDPR650.Text = "DPR650";
            this.tabPageDPR650.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(17, 361);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(172, 61);
            this.textBox1.TabIndex = 278;
            this.textBox1.Text = "Note: HV Measurement will only update automatically if Die Temp Poll box is check.";
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(719, 167);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(92, 13);
            this.label58.TabIndex = 277;
            this.label58.Text = "Pulser OEM Bytes";
            // 
            // textBoxRPOEMData
            // 
            this.textBoxRPOEMData.Location = new System.Drawing.Point(719, 183);
            this.textBoxRPOEMData.Multiline = true;
            this.textBoxRPOEMData.Name = "textBoxRPOEMData";
            this.textBoxRPOEMData.ReadOnly = true;
            this.textBoxRPOEMData.Size = new System.Drawing.Size(148, 61);
            this.textBoxRPOEMData.TabIndex = 276;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(716, 20);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(60, 13);
            this.label54.TabIndex = 275;
            this.label54.Text = "OEM Bytes";
            // 
            // textBoxReceiverOEMData
            // 
            this.textBoxReceiverOEMData.Location = new System.Drawing.Point(716, 36);
            this.textBoxReceiverOEMData.Multiline = true;
            this.textBoxReceiverOEMData.Name = "textBoxReceiverOEMData";
            this.textBoxReceiverOEMData.ReadOnly = true;
            this.textBoxReceiverOEMData.Size = new System.Drawing.Size(148, 61);
            this.textBoxReceiverOEMData.TabIndex = 274;
            // 
            // tbFAC_dB
            // 
            this.tbFAC_dB.Location = new System.Drawing.Point(195, 159);
            this.tbFAC_dB.Name = "tbFAC_dB";
            this.tbFAC_dB.ReadOnly = true;
            this.tbFAC_dB.Size = new System.Drawing.Size(47, 20);
            this.tbFAC_dB.TabIndex = 273;
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(16, 159);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(55, 13);
            this.label56.TabIndex = 272;
            this.label56.Text = "Fine Atten";
            // 
            // trackBarFAC
            // 
            this.trackBarFAC.LargeChange = 32;
            this.trackBarFAC.Location = new System.Drawing.Point(65, 159);
            this.trackBarFAC.Maximum = 256;
            this.trackBarFAC.Name = "trackBarFAC";
            this.trackBarFAC.Size = new System.Drawing.Size(124, 45);
            this.trackBarFAC.SmallChange = 8;
            this.trackBarFAC.TabIndex = 271;
            this.trackBarFAC.TickFrequency = 8;
            this.trackBarFAC.Scroll += new System.EventHandler(this.trackBarFAC_Scroll);
            this.trackBarFAC.ValueChanged += new System.EventHandler(this.trackBarFAC_ValueChanged);
            // 
            // butHVDac_Get
            // 
            this.butHVDac_Get.Location = new System.Drawing.Point(210, 335);
            this.butHVDac_Get.Name = "butHVDac_Get";
            this.butHVDac_Get.Size = new System.Drawing.Size(32, 19);
            this.butHVDac_Get.TabIndex = 270;
            this.butHVDac_Get.Text = "Get";
            this.butHVDac_Get.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butHVDac_Get.UseVisualStyleBackColor = true;
            this.butHVDac_Get.Click += new System.EventHandler(this.butHVDac_Get_Click);
            // 
            // butCollectHVData
            // 
            this.butCollectHVData.Location = new System.Drawing.Point(167, 302);
            this.butCollectHVData.Name = "butCollectHVData";
            this.butCollectHVData.Size = new System.Drawing.Size(75, 23);
            this.butCollectHVData.TabIndex = 269;
            this.butCollectHVData.Text = "Collect CSV";
            this.butCollectHVData.UseVisualStyleBackColor = true;
            this.butCollectHVData.Click += new System.EventHandler(this.butCollectHVData_Click);
            // 
            // labelHVMinMax
            // 
            this.labelHVMinMax.AutoSize = true;
            this.labelHVMinMax.Location = new System.Drawing.Point(134, 214);
            this.labelHVMinMax.Name = "labelHVMinMax";
            this.labelHVMinMax.Size = new System.Drawing.Size(92, 13);
            this.labelHVMinMax.TabIndex = 268;
            this.labelHVMinMax.Text = "Min 100, Max 475";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(133, 262);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(45, 13);
            this.label45.TabIndex = 267;
            this.label45.Text = "HV Max";
            // 
            // textBoxHVMax
            // 
            this.textBoxHVMax.Location = new System.Drawing.Point(178, 259);
            this.textBoxHVMax.Name = "textBoxHVMax";
            this.textBoxHVMax.ReadOnly = true;
            this.textBoxHVMax.Size = new System.Drawing.Size(53, 20);
            this.textBoxHVMax.TabIndex = 266;
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(17, 262);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(42, 13);
            this.label44.TabIndex = 265;
            this.label44.Text = "HV Min";
            // 
            // textBoxHVMin
            // 
            this.textBoxHVMin.Location = new System.Drawing.Point(65, 259);
            this.textBoxHVMin.Name = "textBoxHVMin";
            this.textBoxHVMin.ReadOnly = true;
            this.textBoxHVMin.Size = new System.Drawing.Size(53, 20);
            this.textBoxHVMin.TabIndex = 264;
            // 
            // butHVDAC_Set
            // 
            this.butHVDAC_Set.Location = new System.Drawing.Point(172, 335);
            this.butHVDAC_Set.Name = "butHVDAC_Set";
            this.butHVDAC_Set.Size = new System.Drawing.Size(32, 19);
            this.butHVDAC_Set.TabIndex = 263;
            this.butHVDAC_Set.Text = "Get";
            this.butHVDAC_Set.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butHVDAC_Set.UseVisualStyleBackColor = true;
            this.butHVDAC_Set.Click += new System.EventHandler(this.butHVDAC_Set_Click);
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(17, 337);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(74, 13);
            this.label43.TabIndex = 262;
            this.label43.Text = "HVDAC Value";
            // 
            // textBoxSetHVDac
            // 
            this.textBoxSetHVDac.Location = new System.Drawing.Point(95, 335);
            this.textBoxSetHVDac.Name = "textBoxSetHVDac";
            this.textBoxSetHVDac.ReadOnly = true;
            this.textBoxSetHVDac.Size = new System.Drawing.Size(66, 20);
            this.textBoxSetHVDac.TabIndex = 261;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(98, 289);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(80, 13);
            this.label42.TabIndex = 259;
            this.label42.Text = "Measured Volts";
            // 
            // textBoxHVMeasuredVolts
            // 
            this.textBoxHVMeasuredVolts.Location = new System.Drawing.Point(95, 305);
            this.textBoxHVMeasuredVolts.Name = "textBoxHVMeasuredVolts";
            this.textBoxHVMeasuredVolts.ReadOnly = true;
            this.textBoxHVMeasuredVolts.Size = new System.Drawing.Size(66, 20);
            this.textBoxHVMeasuredVolts.TabIndex = 260;
            // 
            // checkBoxHVDroop
            // 
            this.checkBoxHVDroop.AutoSize = true;
            this.checkBoxHVDroop.Location = new System.Drawing.Point(88, 236);
            this.checkBoxHVDroop.Name = "checkBoxHVDroop";
            this.checkBoxHVDroop.Size = new System.Drawing.Size(73, 17);
            this.checkBoxHVDroop.TabIndex = 258;
            this.checkBoxHVDroop.Text = "HV Droop";
            this.checkBoxHVDroop.UseVisualStyleBackColor = true;
            this.checkBoxHVDroop.CheckedChanged += new System.EventHandler(this.checkBoxHVDroop_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(22, 289);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(77, 13);
            this.label8.TabIndex = 254;
            this.label8.Text = "HV ADC Value";
            // 
            // tbHVMeasurement
            // 
            this.tbHVMeasurement.Location = new System.Drawing.Point(20, 304);
            this.tbHVMeasurement.Name = "tbHVMeasurement";
            this.tbHVMeasurement.ReadOnly = true;
            this.tbHVMeasurement.Size = new System.Drawing.Size(60, 20);
            this.tbHVMeasurement.TabIndex = 255;
            // 
            // tbHV
            // 
            this.tbHV.Location = new System.Drawing.Point(80, 210);
            this.tbHV.Name = "tbHV";
            this.tbHV.Size = new System.Drawing.Size(48, 20);
            this.tbHV.TabIndex = 252;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 214);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(22, 13);
            this.label4.TabIndex = 251;
            this.label4.Text = "HV";
            // 
            // butSetAttens
            // 
            this.butSetAttens.Location = new System.Drawing.Point(314, 482);
            this.butSetAttens.Name = "butSetAttens";
            this.butSetAttens.Size = new System.Drawing.Size(75, 23);
            this.butSetAttens.TabIndex = 250;
            this.butSetAttens.Text = "Set Directly";
            this.butSetAttens.UseVisualStyleBackColor = true;
            this.butSetAttens.Click += new System.EventHandler(this.butSetAttens_Click);
            // 
            // textBoxAtten2
            // 
            this.textBoxAtten2.Location = new System.Drawing.Point(125, 482);
            this.textBoxAtten2.Name = "textBoxAtten2";
            this.textBoxAtten2.Size = new System.Drawing.Size(57, 20);
            this.textBoxAtten2.TabIndex = 246;
            // 
            // textBoxAtten3
            // 
            this.textBoxAtten3.Location = new System.Drawing.Point(188, 482);
            this.textBoxAtten3.Name = "textBoxAtten3";
            this.textBoxAtten3.Size = new System.Drawing.Size(57, 20);
            this.textBoxAtten3.TabIndex = 247;
            // 
            // textBoxAtten4
            // 
            this.textBoxAtten4.Location = new System.Drawing.Point(251, 482);
            this.textBoxAtten4.Name = "textBoxAtten4";
            this.textBoxAtten4.Size = new System.Drawing.Size(57, 20);
            this.textBoxAtten4.TabIndex = 248;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(14, 485);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(105, 13);
            this.label12.TabIndex = 249;
            this.label12.Text = "Rcvr brd Attenuators";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.labelRcvrHVTemp);
            this.groupBox7.Controls.Add(this.butSetNFakeOverheatIter);
            this.groupBox7.Controls.Add(this.label53);
            this.groupBox7.Controls.Add(this.tbNFakeOverheatIterations);
            this.groupBox7.Controls.Add(this.butRcvrHVCutoffMaxCount);
            this.groupBox7.Controls.Add(this.butRcvrHVAmpsCutoff);
            this.groupBox7.Controls.Add(this.butRcvrHVCutoffPercent);
            this.groupBox7.Controls.Add(this.tbRcvrHVCutoffMaxCount);
            this.groupBox7.Controls.Add(this.label52);
            this.groupBox7.Controls.Add(this.tbRcvrHVAmpsCutoff);
            this.groupBox7.Controls.Add(this.label51);
            this.groupBox7.Controls.Add(this.tbRcvrHVCutoffPercent);
            this.groupBox7.Controls.Add(this.label50);
            this.groupBox7.Controls.Add(this.butSetRcvrFineGainControl);
            this.groupBox7.Controls.Add(this.label47);
            this.groupBox7.Controls.Add(this.textBoxFineGainVdac2);
            this.groupBox7.Controls.Add(this.label46);
            this.groupBox7.Controls.Add(this.textBoxFineGainVdac1);
            this.groupBox7.Controls.Add(this.label_Rcvr_N_PC_Captures);
            this.groupBox7.Controls.Add(this.checkBoxPollDieTemp);
            this.groupBox7.Controls.Add(this.labelRPDieTemp);
            this.groupBox7.Controls.Add(this.labelRcvrDieTemp);
            this.groupBox7.Controls.Add(this.butVarGainPulserSet);
            this.groupBox7.Controls.Add(this.label41);
            this.groupBox7.Controls.Add(this.tbVarPulserAtten);
            this.groupBox7.Controls.Add(this.butShowDiagnosticVoltages);
            this.groupBox7.Controls.Add(this.label39);
            this.groupBox7.Controls.Add(this.label38);
            this.groupBox7.Controls.Add(this.checkBoxAutoClear);
            this.groupBox7.Controls.Add(this.tbRPXferStatsNTimeouts);
            this.groupBox7.Controls.Add(this.tbRPXferStatsNPackets);
            this.groupBox7.Controls.Add(this.tbRPXferStatsNErrors);
            this.groupBox7.Controls.Add(this.butXferStatsRefresh);
            this.groupBox7.Controls.Add(this.label36);
            this.groupBox7.Controls.Add(this.tbXferStatsNTimeouts);
            this.groupBox7.Controls.Add(this.label14);
            this.groupBox7.Controls.Add(this.label78);
            this.groupBox7.Controls.Add(this.mstr_rp_diag_mode_cb);
            this.groupBox7.Controls.Add(this.label35);
            this.groupBox7.Controls.Add(this.mstr_cal_mode_cb);
            this.groupBox7.Controls.Add(this.tbXferStatsNPackets);
            this.groupBox7.Controls.Add(this.label34);
            this.groupBox7.Controls.Add(this.tbXferStatsNErrors);
            this.groupBox7.Controls.Add(this.label11);
            this.groupBox7.Controls.Add(this.comboBoxPulserLEDOverride);
            this.groupBox7.Location = new System.Drawing.Point(258, 275);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(624, 201);
            this.groupBox7.TabIndex = 245;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Custom DPR650 Properties";
            // 
            // labelRcvrHVTemp
            // 
            this.labelRcvrHVTemp.AutoSize = true;
            this.labelRcvrHVTemp.Location = new System.Drawing.Point(518, 181);
            this.labelRcvrHVTemp.Name = "labelRcvrHVTemp";
            this.labelRcvrHVTemp.Size = new System.Drawing.Size(84, 13);
            this.labelRcvrHVTemp.TabIndex = 250;
            this.labelRcvrHVTemp.Text = "Rcvr HV T: --° C";
            // 
            // butSetNFakeOverheatIter
            // 
            this.butSetNFakeOverheatIter.Location = new System.Drawing.Point(217, 179);
            this.butSetNFakeOverheatIter.Name = "butSetNFakeOverheatIter";
            this.butSetNFakeOverheatIter.Size = new System.Drawing.Size(32, 19);
            this.butSetNFakeOverheatIter.TabIndex = 249;
            this.butSetNFakeOverheatIter.Text = "Go!";
            this.butSetNFakeOverheatIter.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butSetNFakeOverheatIter.UseVisualStyleBackColor = true;
            this.butSetNFakeOverheatIter.Click += new System.EventHandler(this.butSetNFakeOverheatIter_Click);
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(3, 181);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(160, 13);
            this.label53.TabIndex = 248;
            this.label53.Text = "Fake Overheat Time 1=0.25 sec";
            // 
            // tbNFakeOverheatIterations
            // 
            this.tbNFakeOverheatIterations.Location = new System.Drawing.Point(170, 178);
            this.tbNFakeOverheatIterations.Name = "tbNFakeOverheatIterations";
            this.tbNFakeOverheatIterations.Size = new System.Drawing.Size(41, 20);
            this.tbNFakeOverheatIterations.TabIndex = 247;
            // 
            // butRcvrHVCutoffMaxCount
            // 
            this.butRcvrHVCutoffMaxCount.Location = new System.Drawing.Point(553, 149);
            this.butRcvrHVCutoffMaxCount.Name = "butRcvrHVCutoffMaxCount";
            this.butRcvrHVCutoffMaxCount.Size = new System.Drawing.Size(48, 19);
            this.butRcvrHVCutoffMaxCount.TabIndex = 246;
            this.butRcvrHVCutoffMaxCount.Text = "Set";
            this.butRcvrHVCutoffMaxCount.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butRcvrHVCutoffMaxCount.UseVisualStyleBackColor = true;
            this.butRcvrHVCutoffMaxCount.Click += new System.EventHandler(this.butRcvrHVCutoffMaxCount_Click);
            // 
            // butRcvrHVAmpsCutoff
            // 
            this.butRcvrHVAmpsCutoff.Location = new System.Drawing.Point(552, 95);
            this.butRcvrHVAmpsCutoff.Name = "butRcvrHVAmpsCutoff";
            this.butRcvrHVAmpsCutoff.Size = new System.Drawing.Size(48, 19);
            this.butRcvrHVAmpsCutoff.TabIndex = 245;
            this.butRcvrHVAmpsCutoff.Text = "Set";
            this.butRcvrHVAmpsCutoff.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butRcvrHVAmpsCutoff.UseVisualStyleBackColor = true;
            // 
            // butRcvrHVCutoffPercent
            // 
            this.butRcvrHVCutoffPercent.Location = new System.Drawing.Point(552, 35);
            this.butRcvrHVCutoffPercent.Name = "butRcvrHVCutoffPercent";
            this.butRcvrHVCutoffPercent.Size = new System.Drawing.Size(48, 19);
            this.butRcvrHVCutoffPercent.TabIndex = 244;
            this.butRcvrHVCutoffPercent.Text = "Set";
            this.butRcvrHVCutoffPercent.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butRcvrHVCutoffPercent.UseVisualStyleBackColor = true;
            this.butRcvrHVCutoffPercent.Click += new System.EventHandler(this.butRcvrHVCutoffPercent_Click);
            // 
            // tbRcvrHVCutoffMaxCount
            // 
            this.tbRcvrHVCutoffMaxCount.Location = new System.Drawing.Point(472, 149);
            this.tbRcvrHVCutoffMaxCount.Name = "tbRcvrHVCutoffMaxCount";
            this.tbRcvrHVCutoffMaxCount.Size = new System.Drawing.Size(75, 20);
            this.tbRcvrHVCutoffMaxCount.TabIndex = 243;
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(469, 129);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(122, 13);
            this.label52.TabIndex = 242;
            this.label52.Text = "HV Cutoff Delay in msec";
            // 
            // tbRcvrHVAmpsCutoff
            // 
            this.tbRcvrHVAmpsCutoff.Location = new System.Drawing.Point(472, 94);
            this.tbRcvrHVAmpsCutoff.Name = "tbRcvrHVAmpsCutoff";
            this.tbRcvrHVAmpsCutoff.Size = new System.Drawing.Size(75, 20);
            this.tbRcvrHVAmpsCutoff.TabIndex = 241;
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(469, 74);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(82, 13);
            this.label51.TabIndex = 240;
            this.label51.Text = "HV Amps Cutoff";
            // 
            // tbRcvrHVCutoffPercent
            // 
            this.tbRcvrHVCutoffPercent.Location = new System.Drawing.Point(472, 34);
            this.tbRcvrHVCutoffPercent.Name = "tbRcvrHVCutoffPercent";
            this.tbRcvrHVCutoffPercent.Size = new System.Drawing.Size(75, 20);
            this.tbRcvrHVCutoffPercent.TabIndex = 239;
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(469, 18);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(123, 13);
            this.label50.TabIndex = 238;
            this.label50.Text = "HV Cutoff Percent (0-99)";
            // 
            // butSetRcvrFineGainControl
            // 
            this.butSetRcvrFineGainControl.Location = new System.Drawing.Point(211, 151);
            this.butSetRcvrFineGainControl.Name = "butSetRcvrFineGainControl";
            this.butSetRcvrFineGainControl.Size = new System.Drawing.Size(32, 19);
            this.butSetRcvrFineGainControl.TabIndex = 237;
            this.butSetRcvrFineGainControl.Text = "Set";
            this.butSetRcvrFineGainControl.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butSetRcvrFineGainControl.UseVisualStyleBackColor = true;
            this.butSetRcvrFineGainControl.Click += new System.EventHandler(this.butSetRcvrFineGainControl_Click);
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(109, 154);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(55, 13);
            this.label47.TabIndex = 236;
            this.label47.Text = "FineGain2";
            // 
            // textBoxFineGainVdac2
            // 
            this.textBoxFineGainVdac2.Location = new System.Drawing.Point(165, 150);
            this.textBoxFineGainVdac2.Name = "textBoxFineGainVdac2";
            this.textBoxFineGainVdac2.Size = new System.Drawing.Size(40, 20);
            this.textBoxFineGainVdac2.TabIndex = 235;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(9, 156);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(55, 13);
            this.label46.TabIndex = 234;
            this.label46.Text = "FineGain1";
            // 
            // textBoxFineGainVdac1
            // 
            this.textBoxFineGainVdac1.Location = new System.Drawing.Point(65, 151);
            this.textBoxFineGainVdac1.Name = "textBoxFineGainVdac1";
            this.textBoxFineGainVdac1.Size = new System.Drawing.Size(40, 20);
            this.textBoxFineGainVdac1.TabIndex = 233;
            // 
            // label_Rcvr_N_PC_Captures
            // 
            this.label_Rcvr_N_PC_Captures.AutoSize = true;
            this.label_Rcvr_N_PC_Captures.Location = new System.Drawing.Point(281, 151);
            this.label_Rcvr_N_PC_Captures.Name = "label_Rcvr_N_PC_Captures";
            this.label_Rcvr_N_PC_Captures.Size = new System.Drawing.Size(124, 13);
            this.label_Rcvr_N_PC_Captures.TabIndex = 232;
            this.label_Rcvr_N_PC_Captures.Text = "Rcvr_N_PC_Captures: ?";
            // 
            // checkBoxPollDieTemp
            // 
            this.checkBoxPollDieTemp.AutoSize = true;
            this.checkBoxPollDieTemp.Location = new System.Drawing.Point(260, 181);
            this.checkBoxPollDieTemp.Name = "checkBoxPollDieTemp";
            this.checkBoxPollDieTemp.Size = new System.Drawing.Size(69, 17);
            this.checkBoxPollDieTemp.TabIndex = 231;
            this.checkBoxPollDieTemp.Text = "Poll DieT";
            this.checkBoxPollDieTemp.UseVisualStyleBackColor = true;
            this.checkBoxPollDieTemp.CheckedChanged += new System.EventHandler(this.checkBoxPollDieTemp_CheckedChanged);
            // 
            // labelRPDieTemp
            // 
            this.labelRPDieTemp.AutoSize = true;
            this.labelRPDieTemp.Location = new System.Drawing.Point(431, 178);
            this.labelRPDieTemp.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelRPDieTemp.Name = "labelRPDieTemp";
            this.labelRPDieTemp.Size = new System.Drawing.Size(74, 13);
            this.labelRPDieTemp.TabIndex = 230;
            this.labelRPDieTemp.Text = "RP DieT: --° C";
            // 
            // labelRcvrDieTemp
            // 
            this.labelRcvrDieTemp.AutoSize = true;
            this.labelRcvrDieTemp.Location = new System.Drawing.Point(342, 182);
            this.labelRcvrDieTemp.Name = "labelRcvrDieTemp";
            this.labelRcvrDieTemp.Size = new System.Drawing.Size(82, 13);
            this.labelRcvrDieTemp.TabIndex = 229;
            this.labelRcvrDieTemp.Text = "Rcvr DieT: --° C";
            // 
            // butVarGainPulserSet
            // 
            this.butVarGainPulserSet.Location = new System.Drawing.Point(393, 97);
            this.butVarGainPulserSet.Name = "butVarGainPulserSet";
            this.butVarGainPulserSet.Size = new System.Drawing.Size(48, 19);
            this.butVarGainPulserSet.TabIndex = 228;
            this.butVarGainPulserSet.Text = "Set";
            this.butVarGainPulserSet.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.butVarGainPulserSet.UseVisualStyleBackColor = true;
            this.butVarGainPulserSet.Click += new System.EventHandler(this.butVarGainPulserSet_Click);
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(204, 99);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(126, 13);
            this.label41.TabIndex = 227;
            this.label41.Text = "Var Gain Plsr Atten (0-63)";
            // 
            // tbVarPulserAtten
            // 
            this.tbVarPulserAtten.Location = new System.Drawing.Point(333, 95);
            this.tbVarPulserAtten.Name = "tbVarPulserAtten";
            this.tbVarPulserAtten.Size = new System.Drawing.Size(54, 20);
            this.tbVarPulserAtten.TabIndex = 226;
            // 
            // butShowDiagnosticVoltages
            // 
            this.butShowDiagnosticVoltages.Location = new System.Drawing.Point(8, 68);
            this.butShowDiagnosticVoltages.Name = "butShowDiagnosticVoltages";
            this.butShowDiagnosticVoltages.Size = new System.Drawing.Size(75, 23);
            this.butShowDiagnosticVoltages.TabIndex = 225;
            this.butShowDiagnosticVoltages.Text = "Voltages...";
            this.butShowDiagnosticVoltages.UseVisualStyleBackColor = true;
            this.butShowDiagnosticVoltages.Click += new System.EventHandler(this.butShowDiagnosticVoltages_Click);
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(147, 68);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(45, 13);
            this.label39.TabIndex = 224;
            this.label39.Text = "Plsr pov";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(141, 41);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(51, 13);
            this.label38.TabIndex = 223;
            this.label38.Text = "Rcvr pov";
            // 
            // checkBoxAutoClear
            // 
            this.checkBoxAutoClear.AutoSize = true;
            this.checkBoxAutoClear.Location = new System.Drawing.Point(385, 67);
            this.checkBoxAutoClear.Name = "checkBoxAutoClear";
            this.checkBoxAutoClear.Size = new System.Drawing.Size(59, 17);
            this.checkBoxAutoClear.TabIndex = 222;
            this.checkBoxAutoClear.Text = "autoClr";
            this.checkBoxAutoClear.UseVisualStyleBackColor = true;
            this.checkBoxAutoClear.CheckedChanged += new System.EventHandler(this.checkBoxAutoClear_CheckedChanged);
            // 
            // tbRPXferStatsNTimeouts
            // 
            this.tbRPXferStatsNTimeouts.Location = new System.Drawing.Point(325, 64);
            this.tbRPXferStatsNTimeouts.Name = "tbRPXferStatsNTimeouts";
            this.tbRPXferStatsNTimeouts.ReadOnly = true;
            this.tbRPXferStatsNTimeouts.Size = new System.Drawing.Size(54, 20);
            this.tbRPXferStatsNTimeouts.TabIndex = 221;
            this.tbRPXferStatsNTimeouts.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbRPXferStatsNPackets
            // 
            this.tbRPXferStatsNPackets.Location = new System.Drawing.Point(260, 64);
            this.tbRPXferStatsNPackets.Name = "tbRPXferStatsNPackets";
            this.tbRPXferStatsNPackets.ReadOnly = true;
            this.tbRPXferStatsNPackets.Size = new System.Drawing.Size(59, 20);
            this.tbRPXferStatsNPackets.TabIndex = 220;
            this.tbRPXferStatsNPackets.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbRPXferStatsNErrors
            // 
            this.tbRPXferStatsNErrors.Location = new System.Drawing.Point(198, 64);
            this.tbRPXferStatsNErrors.Name = "tbRPXferStatsNErrors";
            this.tbRPXferStatsNErrors.ReadOnly = true;
            this.tbRPXferStatsNErrors.Size = new System.Drawing.Size(56, 20);
            this.tbRPXferStatsNErrors.TabIndex = 219;
            this.tbRPXferStatsNErrors.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // butXferStatsRefresh
            // 
            this.butXferStatsRefresh.Location = new System.Drawing.Point(385, 35);
            this.butXferStatsRefresh.Name = "butXferStatsRefresh";
            this.butXferStatsRefresh.Size = new System.Drawing.Size(55, 23);
            this.butXferStatsRefresh.TabIndex = 218;
            this.butXferStatsRefresh.Text = "Refresh";
            this.butXferStatsRefresh.UseVisualStyleBackColor = true;
            this.butXferStatsRefresh.Click += new System.EventHandler(this.butXferStatsRefresh_Click);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(326, 18);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(46, 13);
            this.label36.TabIndex = 217;
            this.label36.Text = "timeouts";
            // 
            // tbXferStatsNTimeouts
            // 
            this.tbXferStatsNTimeouts.Location = new System.Drawing.Point(325, 38);
            this.tbXferStatsNTimeouts.Name = "tbXferStatsNTimeouts";
            this.tbXferStatsNTimeouts.ReadOnly = true;
            this.tbXferStatsNTimeouts.Size = new System.Drawing.Size(54, 20);
            this.tbXferStatsNTimeouts.TabIndex = 216;
            this.tbXferStatsNTimeouts.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(4, 128);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(79, 13);
            this.label14.TabIndex = 198;
            this.label14.Text = "Plsr Diag Mode";
            // 
            // label78
            // 
            this.label78.AutoSize = true;
            this.label78.Location = new System.Drawing.Point(6, 101);
            this.label78.Name = "label78";
            this.label78.Size = new System.Drawing.Size(78, 13);
            this.label78.TabIndex = 200;
            this.label78.Text = "Rcvr Cal Mode";
            // 
            // mstr_rp_diag_mode_cb
            // 
            this.mstr_rp_diag_mode_cb.FormattingEnabled = true;
            this.mstr_rp_diag_mode_cb.Items.AddRange(new object[] {
            "Off",
            "100 kHz Timing_En"});
            this.mstr_rp_diag_mode_cb.Location = new System.Drawing.Point(89, 125);
            this.mstr_rp_diag_mode_cb.Name = "mstr_rp_diag_mode_cb";
            this.mstr_rp_diag_mode_cb.Size = new System.Drawing.Size(81, 21);
            this.mstr_rp_diag_mode_cb.TabIndex = 197;
            this.mstr_rp_diag_mode_cb.Text = "Off";
            this.mstr_rp_diag_mode_cb.SelectedIndexChanged += new System.EventHandler(this.mstr_rp_diag_mode_cb_SelectedIndexChanged);
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(270, 18);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(45, 13);
            this.label35.TabIndex = 215;
            this.label35.Text = "packets";
            // 
            // mstr_cal_mode_cb
            // 
            this.mstr_cal_mode_cb.FormattingEnabled = true;
            this.mstr_cal_mode_cb.Items.AddRange(new object[] {
            "Off",
            "Gain_Adj",
            "Cal Amps",
            "HVEn W/O Plsr",
            "RP Conn Fail Mode",
            "(tmp only. droopeepwrt)"});
            this.mstr_cal_mode_cb.Location = new System.Drawing.Point(90, 98);
            this.mstr_cal_mode_cb.Name = "mstr_cal_mode_cb";
            this.mstr_cal_mode_cb.Size = new System.Drawing.Size(80, 21);
            this.mstr_cal_mode_cb.TabIndex = 199;
            this.mstr_cal_mode_cb.Text = "Off";
            this.mstr_cal_mode_cb.SelectedIndexChanged += new System.EventHandler(this.mstr_cal_mode_cb_SelectedIndexChanged);
            // 
            // tbXferStatsNPackets
            // 
            this.tbXferStatsNPackets.Location = new System.Drawing.Point(260, 38);
            this.tbXferStatsNPackets.Name = "tbXferStatsNPackets";
            this.tbXferStatsNPackets.ReadOnly = true;
            this.tbXferStatsNPackets.Size = new System.Drawing.Size(59, 20);
            this.tbXferStatsNPackets.TabIndex = 214;
            this.tbXferStatsNPackets.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(204, 18);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(50, 13);
            this.label34.TabIndex = 213;
            this.label34.Text = "xfr_errors";
            // 
            // tbXferStatsNErrors
            // 
            this.tbXferStatsNErrors.Location = new System.Drawing.Point(198, 38);
            this.tbXferStatsNErrors.Name = "tbXferStatsNErrors";
            this.tbXferStatsNErrors.ReadOnly = true;
            this.tbXferStatsNErrors.Size = new System.Drawing.Size(56, 20);
            this.tbXferStatsNErrors.TabIndex = 212;
            this.tbXferStatsNErrors.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 22);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(103, 13);
            this.label11.TabIndex = 1;
            this.label11.Text = "Pulser LED Override";
            // 
            // comboBoxPulserLEDOverride
            // 
            this.comboBoxPulserLEDOverride.FormattingEnabled = true;
            this.comboBoxPulserLEDOverride.Items.AddRange(new object[] {
            "off",
            "blue",
            "green",
            "turquoise",
            "red",
            "purple",
            "yellow",
            "white",
            "(none)"});
            this.comboBoxPulserLEDOverride.Location = new System.Drawing.Point(6, 38);
            this.comboBoxPulserLEDOverride.Name = "comboBoxPulserLEDOverride";
            this.comboBoxPulserLEDOverride.Size = new System.Drawing.Size(99, 21);
            this.comboBoxPulserLEDOverride.TabIndex = 0;
            this.comboBoxPulserLEDOverride.SelectedIndexChanged += new System.EventHandler(this.comboBoxPulserLEDOverride_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Tab Page DPR650!";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // FormFactoryWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(920, 593);
            this.Controls.Add(this.tabControlFactory);
            this.Name = "FormFactoryWindow";
            this.Text = "FormFactoryWindow";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormFactoryWindow_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormFactoryWindow_FormClosed);
            this.Load += new System.EventHandler(this.FormFactoryWindow_Load);
            this.tabControlFactory.ResumeLayout(false);
            this.tabPageStart.ResumeLayout(false);
            this.tabPageStart.PerformLayout();
            this.tabPageDPR650.ResumeLayout(false);
            this.tabPageDPR650.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarFAC)).EndInit();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabControlFactory;
        private System.Windows.Forms.TabPage tabPageStart;
        private System.Windows.Forms.TabPage tabPageDPR650;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxFactoryAnswerCode;
        private System.Windows.Forms.TextBox textBoxFactoryCode;
        private System.Windows.Forms.Button butSubmitFactoryCode;
        private System.Windows.Forms.Label labelFactoryCodeStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label labelRcvrHVTemp;
        private System.Windows.Forms.Button butSetNFakeOverheatIter;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.TextBox tbNFakeOverheatIterations;
        private System.Windows.Forms.Button butRcvrHVCutoffMaxCount;
        private System.Windows.Forms.Button butRcvrHVAmpsCutoff;
        private System.Windows.Forms.Button butRcvrHVCutoffPercent;
        private System.Windows.Forms.TextBox tbRcvrHVCutoffMaxCount;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.TextBox tbRcvrHVAmpsCutoff;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.TextBox tbRcvrHVCutoffPercent;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Button butSetRcvrFineGainControl;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.TextBox textBoxFineGainVdac2;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.TextBox textBoxFineGainVdac1;
        private System.Windows.Forms.Label label_Rcvr_N_PC_Captures;
        private System.Windows.Forms.CheckBox checkBoxPollDieTemp;
        private System.Windows.Forms.Label labelRPDieTemp;
        private System.Windows.Forms.Label labelRcvrDieTemp;
        private System.Windows.Forms.Button butVarGainPulserSet;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.TextBox tbVarPulserAtten;
        private System.Windows.Forms.Button butShowDiagnosticVoltages;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.CheckBox checkBoxAutoClear;
        private System.Windows.Forms.TextBox tbRPXferStatsNTimeouts;
        private System.Windows.Forms.TextBox tbRPXferStatsNPackets;
        private System.Windows.Forms.TextBox tbRPXferStatsNErrors;
        private System.Windows.Forms.Button butXferStatsRefresh;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox tbXferStatsNTimeouts;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label78;
        private System.Windows.Forms.ComboBox mstr_rp_diag_mode_cb;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.ComboBox mstr_cal_mode_cb;
        private System.Windows.Forms.TextBox tbXferStatsNPackets;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox tbXferStatsNErrors;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox comboBoxPulserLEDOverride;
        private System.Windows.Forms.Button butSetAttens;
        private System.Windows.Forms.TextBox textBoxAtten2;
        private System.Windows.Forms.TextBox textBoxAtten3;
        private System.Windows.Forms.TextBox textBoxAtten4;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TextBox tbFAC_dB;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.TrackBar trackBarFAC;
        private System.Windows.Forms.Button butHVDac_Get;
        private System.Windows.Forms.Button butCollectHVData;
        private System.Windows.Forms.Label labelHVMinMax;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.TextBox textBoxHVMax;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.TextBox textBoxHVMin;
        private System.Windows.Forms.Button butHVDAC_Set;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.TextBox textBoxSetHVDac;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.TextBox textBoxHVMeasuredVolts;
        private System.Windows.Forms.CheckBox checkBoxHVDroop;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tbHVMeasurement;
        private System.Windows.Forms.TextBox tbHV;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.TextBox textBoxRPOEMData;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.TextBox textBoxReceiverOEMData;
        private System.Windows.Forms.TextBox textBox1;
    }
}
