using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalleLio
{
	public partial class FormDevInfo : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.GroupBox groupBoxInstrument;
		private System.Windows.Forms.Label lblChannel;
		private System.Windows.Forms.Label lblProductSerNum;
		private System.Windows.Forms.Label lblModel;
		private System.Windows.Forms.GroupBox groupBoxReceiver;
		private System.Windows.Forms.Label lblBandwidth;
		private System.Windows.Forms.Label lblRevision;
		public System.Windows.Forms.Label lblHardwareSerNum;
		private System.Windows.Forms.Label lblRcvrModel;
		private System.Windows.Forms.GroupBox groupBoxPulser;
		public System.Windows.Forms.Label lblPlsrHardwareSerNum;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.Label lblPlsrSerNum;
		private System.Windows.Forms.Label label4;
		public System.Windows.Forms.TextBox tbChannel;
		public System.Windows.Forms.TextBox tbProductSerNum;
		public System.Windows.Forms.TextBox tbModel;
		public System.Windows.Forms.TextBox tbBandwidth;
		public System.Windows.Forms.TextBox tbRcvrRevision;
		public System.Windows.Forms.TextBox tbRcvrHardwareSerNum;
		public System.Windows.Forms.TextBox tbRcvrModel;
		public System.Windows.Forms.TextBox tbPlsrHardwareSerNum;
		public System.Windows.Forms.TextBox tbPlsrRev;
		public System.Windows.Forms.TextBox tbPlsrSerNum;
		public System.Windows.Forms.TextBox tbPulserModel;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label lblRcvrFirmwareVer;
		public System.Windows.Forms.TextBox tbRcvrFirmwareVer;
		public System.Windows.Forms.TextBox tbPlsrFirmwareVer;
		private System.Windows.Forms.Label lblPlsrFirmwareVer;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDevInfo));
			this.groupBoxInstrument = new System.Windows.Forms.GroupBox();
			this.tbChannel = new System.Windows.Forms.TextBox();
			this.tbProductSerNum = new System.Windows.Forms.TextBox();
			this.tbModel = new System.Windows.Forms.TextBox();
			this.lblChannel = new System.Windows.Forms.Label();
			this.lblProductSerNum = new System.Windows.Forms.Label();
			this.lblModel = new System.Windows.Forms.Label();
			this.groupBoxReceiver = new System.Windows.Forms.GroupBox();
			this.lblRcvrFirmwareVer = new System.Windows.Forms.Label();
			this.tbRcvrFirmwareVer = new System.Windows.Forms.TextBox();
			this.tbBandwidth = new System.Windows.Forms.TextBox();
			this.tbRcvrRevision = new System.Windows.Forms.TextBox();
			this.tbRcvrHardwareSerNum = new System.Windows.Forms.TextBox();
			this.tbRcvrModel = new System.Windows.Forms.TextBox();
			this.lblBandwidth = new System.Windows.Forms.Label();
			this.lblRevision = new System.Windows.Forms.Label();
			this.lblHardwareSerNum = new System.Windows.Forms.Label();
			this.lblRcvrModel = new System.Windows.Forms.Label();
			this.groupBoxPulser = new System.Windows.Forms.GroupBox();
			this.lblPlsrFirmwareVer = new System.Windows.Forms.Label();
			this.tbPlsrFirmwareVer = new System.Windows.Forms.TextBox();
			this.tbPlsrHardwareSerNum = new System.Windows.Forms.TextBox();
			this.tbPlsrRev = new System.Windows.Forms.TextBox();
			this.tbPlsrSerNum = new System.Windows.Forms.TextBox();
			this.tbPulserModel = new System.Windows.Forms.TextBox();
			this.lblPlsrHardwareSerNum = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblPlsrSerNum = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.groupBoxInstrument.SuspendLayout();
			this.groupBoxReceiver.SuspendLayout();
			this.groupBoxPulser.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxInstrument
			// 
			this.groupBoxInstrument.Controls.Add(this.tbChannel);
			this.groupBoxInstrument.Controls.Add(this.tbProductSerNum);
			this.groupBoxInstrument.Controls.Add(this.tbModel);
			this.groupBoxInstrument.Controls.Add(this.lblChannel);
			this.groupBoxInstrument.Controls.Add(this.lblProductSerNum);
			this.groupBoxInstrument.Controls.Add(this.lblModel);
			this.groupBoxInstrument.Location = new System.Drawing.Point(8, 12);
			this.groupBoxInstrument.Name = "groupBoxInstrument";
			this.groupBoxInstrument.Size = new System.Drawing.Size(402, 109);
			this.groupBoxInstrument.TabIndex = 0;
			this.groupBoxInstrument.TabStop = false;
			this.groupBoxInstrument.Text = "Instrument";
			// 
			// tbChannel
			// 
			this.tbChannel.Location = new System.Drawing.Point(234, 73);
			this.tbChannel.Name = "tbChannel";
			this.tbChannel.Size = new System.Drawing.Size(159, 20);
			this.tbChannel.TabIndex = 5;
			this.tbChannel.TabStop = false;
			// 
			// tbProductSerNum
			// 
			this.tbProductSerNum.Location = new System.Drawing.Point(234, 46);
			this.tbProductSerNum.Name = "tbProductSerNum";
			this.tbProductSerNum.Size = new System.Drawing.Size(159, 20);
			this.tbProductSerNum.TabIndex = 4;
			this.tbProductSerNum.TabStop = false;
			// 
			// tbModel
			// 
			this.tbModel.Location = new System.Drawing.Point(234, 19);
			this.tbModel.Name = "tbModel";
			this.tbModel.Size = new System.Drawing.Size(159, 20);
			this.tbModel.TabIndex = 3;
			this.tbModel.TabStop = false;
			// 
			// lblChannel
			// 
			this.lblChannel.AutoSize = true;
			this.lblChannel.Location = new System.Drawing.Point(10, 77);
			this.lblChannel.Name = "lblChannel";
			this.lblChannel.Size = new System.Drawing.Size(46, 13);
			this.lblChannel.TabIndex = 2;
			this.lblChannel.Text = "Channel";
			// 
			// lblProductSerNum
			// 
			this.lblProductSerNum.AutoSize = true;
			this.lblProductSerNum.Location = new System.Drawing.Point(10, 50);
			this.lblProductSerNum.Name = "lblProductSerNum";
			this.lblProductSerNum.Size = new System.Drawing.Size(113, 13);
			this.lblProductSerNum.TabIndex = 1;
			this.lblProductSerNum.Text = "Product Serial Number";
			// 
			// lblModel
			// 
			this.lblModel.AutoSize = true;
			this.lblModel.Location = new System.Drawing.Point(10, 23);
			this.lblModel.Name = "lblModel";
			this.lblModel.Size = new System.Drawing.Size(36, 13);
			this.lblModel.TabIndex = 0;
			this.lblModel.Text = "Model";
			// 
			// groupBoxReceiver
			// 
			this.groupBoxReceiver.Controls.Add(this.lblRcvrFirmwareVer);
			this.groupBoxReceiver.Controls.Add(this.tbRcvrFirmwareVer);
			this.groupBoxReceiver.Controls.Add(this.tbBandwidth);
			this.groupBoxReceiver.Controls.Add(this.tbRcvrRevision);
			this.groupBoxReceiver.Controls.Add(this.tbRcvrHardwareSerNum);
			this.groupBoxReceiver.Controls.Add(this.tbRcvrModel);
			this.groupBoxReceiver.Controls.Add(this.lblBandwidth);
			this.groupBoxReceiver.Controls.Add(this.lblRevision);
			this.groupBoxReceiver.Controls.Add(this.lblHardwareSerNum);
			this.groupBoxReceiver.Controls.Add(this.lblRcvrModel);
			this.groupBoxReceiver.Location = new System.Drawing.Point(8, 127);
			this.groupBoxReceiver.Name = "groupBoxReceiver";
			this.groupBoxReceiver.Size = new System.Drawing.Size(402, 166);
			this.groupBoxReceiver.TabIndex = 1;
			this.groupBoxReceiver.TabStop = false;
			this.groupBoxReceiver.Text = "Receiver";
			// 
			// lblRcvrFirmwareVer
			// 
			this.lblRcvrFirmwareVer.AutoSize = true;
			this.lblRcvrFirmwareVer.Location = new System.Drawing.Point(10, 135);
			this.lblRcvrFirmwareVer.Name = "lblRcvrFirmwareVer";
			this.lblRcvrFirmwareVer.Size = new System.Drawing.Size(87, 13);
			this.lblRcvrFirmwareVer.TabIndex = 9;
			this.lblRcvrFirmwareVer.Text = "Firmware Version";
			// 
			// tbRcvrFirmwareVer
			// 
			this.tbRcvrFirmwareVer.Location = new System.Drawing.Point(234, 132);
			this.tbRcvrFirmwareVer.Name = "tbRcvrFirmwareVer";
			this.tbRcvrFirmwareVer.Size = new System.Drawing.Size(159, 20);
			this.tbRcvrFirmwareVer.TabIndex = 8;
			this.tbRcvrFirmwareVer.TabStop = false;
			// 
			// tbBandwidth
			// 
			this.tbBandwidth.Location = new System.Drawing.Point(234, 106);
			this.tbBandwidth.Name = "tbBandwidth";
			this.tbBandwidth.Size = new System.Drawing.Size(159, 20);
			this.tbBandwidth.TabIndex = 7;
			this.tbBandwidth.TabStop = false;
			// 
			// tbRcvrRevision
			// 
			this.tbRcvrRevision.Location = new System.Drawing.Point(234, 79);
			this.tbRcvrRevision.Name = "tbRcvrRevision";
			this.tbRcvrRevision.Size = new System.Drawing.Size(159, 20);
			this.tbRcvrRevision.TabIndex = 6;
			this.tbRcvrRevision.TabStop = false;
			// 
			// tbRcvrHardwareSerNum
			// 
			this.tbRcvrHardwareSerNum.Location = new System.Drawing.Point(234, 52);
			this.tbRcvrHardwareSerNum.Name = "tbRcvrHardwareSerNum";
			this.tbRcvrHardwareSerNum.Size = new System.Drawing.Size(159, 20);
			this.tbRcvrHardwareSerNum.TabIndex = 5;
			this.tbRcvrHardwareSerNum.TabStop = false;
			// 
			// tbRcvrModel
			// 
			this.tbRcvrModel.Location = new System.Drawing.Point(234, 25);
			this.tbRcvrModel.Name = "tbRcvrModel";
			this.tbRcvrModel.Size = new System.Drawing.Size(159, 20);
			this.tbRcvrModel.TabIndex = 4;
			this.tbRcvrModel.TabStop = false;
			// 
			// lblBandwidth
			// 
			this.lblBandwidth.AutoSize = true;
			this.lblBandwidth.Location = new System.Drawing.Point(10, 109);
			this.lblBandwidth.Name = "lblBandwidth";
			this.lblBandwidth.Size = new System.Drawing.Size(57, 13);
			this.lblBandwidth.TabIndex = 3;
			this.lblBandwidth.Text = "Bandwidth";
			// 
			// lblRevision
			// 
			this.lblRevision.AutoSize = true;
			this.lblRevision.Location = new System.Drawing.Point(10, 82);
			this.lblRevision.Name = "lblRevision";
			this.lblRevision.Size = new System.Drawing.Size(48, 13);
			this.lblRevision.TabIndex = 2;
			this.lblRevision.Text = "Revision";
			// 
			// lblHardwareSerNum
			// 
			this.lblHardwareSerNum.AutoSize = true;
			this.lblHardwareSerNum.Location = new System.Drawing.Point(10, 55);
			this.lblHardwareSerNum.Name = "lblHardwareSerNum";
			this.lblHardwareSerNum.Size = new System.Drawing.Size(122, 13);
			this.lblHardwareSerNum.TabIndex = 1;
			this.lblHardwareSerNum.Text = "Hardware Serial Number";
			// 
			// lblRcvrModel
			// 
			this.lblRcvrModel.AutoSize = true;
			this.lblRcvrModel.Location = new System.Drawing.Point(10, 29);
			this.lblRcvrModel.Name = "lblRcvrModel";
			this.lblRcvrModel.Size = new System.Drawing.Size(36, 13);
			this.lblRcvrModel.TabIndex = 0;
			this.lblRcvrModel.Text = "Model";
			// 
			// groupBoxPulser
			// 
			this.groupBoxPulser.Controls.Add(this.lblPlsrFirmwareVer);
			this.groupBoxPulser.Controls.Add(this.tbPlsrFirmwareVer);
			this.groupBoxPulser.Controls.Add(this.tbPlsrHardwareSerNum);
			this.groupBoxPulser.Controls.Add(this.tbPlsrRev);
			this.groupBoxPulser.Controls.Add(this.tbPlsrSerNum);
			this.groupBoxPulser.Controls.Add(this.tbPulserModel);
			this.groupBoxPulser.Controls.Add(this.lblPlsrHardwareSerNum);
			this.groupBoxPulser.Controls.Add(this.label2);
			this.groupBoxPulser.Controls.Add(this.lblPlsrSerNum);
			this.groupBoxPulser.Controls.Add(this.label4);
			this.groupBoxPulser.Location = new System.Drawing.Point(8, 299);
			this.groupBoxPulser.Name = "groupBoxPulser";
			this.groupBoxPulser.Size = new System.Drawing.Size(402, 168);
			this.groupBoxPulser.TabIndex = 2;
			this.groupBoxPulser.TabStop = false;
			this.groupBoxPulser.Text = "Pulser";
			// 
			// lblPlsrFirmwareVer
			// 
			this.lblPlsrFirmwareVer.AutoSize = true;
			this.lblPlsrFirmwareVer.Location = new System.Drawing.Point(10, 136);
			this.lblPlsrFirmwareVer.Name = "lblPlsrFirmwareVer";
			this.lblPlsrFirmwareVer.Size = new System.Drawing.Size(87, 13);
			this.lblPlsrFirmwareVer.TabIndex = 10;
			this.lblPlsrFirmwareVer.Text = "Firmware Version";
			// 
			// tbPlsrFirmwareVer
			// 
			this.tbPlsrFirmwareVer.Location = new System.Drawing.Point(234, 133);
			this.tbPlsrFirmwareVer.Name = "tbPlsrFirmwareVer";
			this.tbPlsrFirmwareVer.Size = new System.Drawing.Size(159, 20);
			this.tbPlsrFirmwareVer.TabIndex = 8;
			this.tbPlsrFirmwareVer.TabStop = false;
			// 
			// tbPlsrHardwareSerNum
			// 
			this.tbPlsrHardwareSerNum.Location = new System.Drawing.Point(234, 107);
			this.tbPlsrHardwareSerNum.Name = "tbPlsrHardwareSerNum";
			this.tbPlsrHardwareSerNum.Size = new System.Drawing.Size(159, 20);
			this.tbPlsrHardwareSerNum.TabIndex = 7;
			this.tbPlsrHardwareSerNum.TabStop = false;
			// 
			// tbPlsrRev
			// 
			this.tbPlsrRev.Location = new System.Drawing.Point(234, 80);
			this.tbPlsrRev.Name = "tbPlsrRev";
			this.tbPlsrRev.Size = new System.Drawing.Size(159, 20);
			this.tbPlsrRev.TabIndex = 6;
			this.tbPlsrRev.TabStop = false;
			// 
			// tbPlsrSerNum
			// 
			this.tbPlsrSerNum.CausesValidation = false;
			this.tbPlsrSerNum.Location = new System.Drawing.Point(234, 53);
			this.tbPlsrSerNum.Name = "tbPlsrSerNum";
			this.tbPlsrSerNum.Size = new System.Drawing.Size(159, 20);
			this.tbPlsrSerNum.TabIndex = 5;
			this.tbPlsrSerNum.TabStop = false;
			// 
			// tbPulserModel
			// 
			this.tbPulserModel.Location = new System.Drawing.Point(234, 26);
			this.tbPulserModel.Name = "tbPulserModel";
			this.tbPulserModel.Size = new System.Drawing.Size(159, 20);
			this.tbPulserModel.TabIndex = 4;
			this.tbPulserModel.TabStop = false;
			// 
			// lblPlsrHardwareSerNum
			// 
			this.lblPlsrHardwareSerNum.AutoSize = true;
			this.lblPlsrHardwareSerNum.Location = new System.Drawing.Point(10, 110);
			this.lblPlsrHardwareSerNum.Name = "lblPlsrHardwareSerNum";
			this.lblPlsrHardwareSerNum.Size = new System.Drawing.Size(122, 13);
			this.lblPlsrHardwareSerNum.TabIndex = 3;
			this.lblPlsrHardwareSerNum.Text = "Hardware Serial Number";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 83);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Revision";
			// 
			// lblPlsrSerNum
			// 
			this.lblPlsrSerNum.AutoSize = true;
			this.lblPlsrSerNum.Location = new System.Drawing.Point(10, 56);
			this.lblPlsrSerNum.Name = "lblPlsrSerNum";
			this.lblPlsrSerNum.Size = new System.Drawing.Size(73, 13);
			this.lblPlsrSerNum.TabIndex = 1;
			this.lblPlsrSerNum.Text = "Serial Number";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 29);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(36, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Model";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(173, 509);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// FormDevInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(419, 544);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.groupBoxPulser);
			this.Controls.Add(this.groupBoxReceiver);
			this.Controls.Add(this.groupBoxInstrument);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDevInfo";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Device Information";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDevInfo_FormClosing);
			this.Load += new System.EventHandler(this.FormDevInfo_Load);
			this.groupBoxInstrument.ResumeLayout(false);
			this.groupBoxInstrument.PerformLayout();
			this.groupBoxReceiver.ResumeLayout(false);
			this.groupBoxReceiver.PerformLayout();
			this.groupBoxPulser.ResumeLayout(false);
			this.groupBoxPulser.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
