namespace JalviRo
{
    partial class FormPulserReceiver
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle gridCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle propertyCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle indexCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPulserReceiver));
            this.cbAttach = new System.Windows.Forms.CheckBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.gridProperties = new System.Windows.Forms.DataGridView();
            this.propertyDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.indexAsStringDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyItemBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dlgSaveJson = new System.Windows.Forms.SaveFileDialog();
            this.dlgLoadJson = new System.Windows.Forms.OpenFileDialog();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemAttach = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemSelectInstrument = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemReloadSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuItemReloadDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuItemClose = new System.Windows.Forms.ToolStripMenuItem();
            this.ttToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblInstrument = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.gridProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyItemBindingSource)).BeginInit();
            this.mnuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbAttach
            // 
            this.cbAttach.AutoCheck = false;
            this.cbAttach.AutoSize = true;
            this.cbAttach.Location = new System.Drawing.Point(15, 29);
            this.cbAttach.Name = "cbAttach";
            this.cbAttach.Size = new System.Drawing.Size(112, 17);
            this.cbAttach.TabIndex = 0;
            this.cbAttach.Text = "Attach Instrument:";
            this.ttToolTip.SetToolTip(this.cbAttach, "Specifies whether or not this instrument\r\nand all of its Pulser/Receivers are attached\r\nto the system.  If Attached, this\r\nPulser/Receiver will show up in the list\r\nof discovered devices.");
            this.cbAttach.UseVisualStyleBackColor = true;
            this.cbAttach.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbAttach_KeyPress);
            this.cbAttach.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cbAttach_MouseClick);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // gridProperties
            // 
            this.gridProperties.AllowUserToAddRows = false;
            this.gridProperties.AllowUserToDeleteRows = false;
            this.gridProperties.AllowUserToResizeRows = false;
            this.gridProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridProperties.AutoGenerateColumns = false;
            this.gridProperties.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridProperties.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.gridProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridProperties.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.propertyDataGridViewTextBoxColumn,
            this.valueDataGridViewTextBoxColumn,
            this.indexAsStringDataGridViewTextBoxColumn});
            this.gridProperties.DataSource = this.propertyItemBindingSource;
            gridCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            gridCellStyle.BackColor = System.Drawing.SystemColors.Window;
            gridCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gridCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            gridCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
            gridCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            gridCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridProperties.DefaultCellStyle = gridCellStyle;
            this.gridProperties.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridProperties.Location = new System.Drawing.Point(12, 52);
            this.gridProperties.MultiSelect = false;
            this.gridProperties.Name = "gridProperties";
            this.gridProperties.ReadOnly = true;
            this.gridProperties.RowHeadersVisible = false;
            this.gridProperties.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridProperties.ShowEditingIcon = false;
            this.gridProperties.Size = new System.Drawing.Size(316, 313);
            this.gridProperties.TabIndex = 1;
            // 
            // propertyDataGridViewTextBoxColumn
            // 
            this.propertyDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.propertyDataGridViewTextBoxColumn.DataPropertyName = "Property";
            propertyCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.propertyDataGridViewTextBoxColumn.DefaultCellStyle = propertyCellStyle;
            this.propertyDataGridViewTextBoxColumn.FillWeight = 150F;
            this.propertyDataGridViewTextBoxColumn.HeaderText = "Property";
            this.propertyDataGridViewTextBoxColumn.MinimumWidth = 25;
            this.propertyDataGridViewTextBoxColumn.Name = "propertyDataGridViewTextBoxColumn";
            this.propertyDataGridViewTextBoxColumn.ReadOnly = true;
            this.propertyDataGridViewTextBoxColumn.ToolTipText = "The Name of the Pulser/Receiver Setting";
            // 
            // valueDataGridViewTextBoxColumn
            // 
            this.valueDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.valueDataGridViewTextBoxColumn.DataPropertyName = "Value";
            valueCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.valueDataGridViewTextBoxColumn.DefaultCellStyle = valueCellStyle;
            this.valueDataGridViewTextBoxColumn.HeaderText = "Value";
            this.valueDataGridViewTextBoxColumn.MinimumWidth = 25;
            this.valueDataGridViewTextBoxColumn.Name = "valueDataGridViewTextBoxColumn";
            this.valueDataGridViewTextBoxColumn.ReadOnly = true;
            this.valueDataGridViewTextBoxColumn.ToolTipText = "The value of the Pulser/Receiver Setting";
            // 
            // indexAsStringDataGridViewTextBoxColumn
            // 
            this.indexAsStringDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.indexAsStringDataGridViewTextBoxColumn.DataPropertyName = "IndexAsString";
            indexCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.indexAsStringDataGridViewTextBoxColumn.DefaultCellStyle = indexCellStyle;
            this.indexAsStringDataGridViewTextBoxColumn.FillWeight = 50F;
            this.indexAsStringDataGridViewTextBoxColumn.HeaderText = "Index";
            this.indexAsStringDataGridViewTextBoxColumn.MinimumWidth = 25;
            this.indexAsStringDataGridViewTextBoxColumn.Name = "indexAsStringDataGridViewTextBoxColumn";
            this.indexAsStringDataGridViewTextBoxColumn.ReadOnly = true;
            this.indexAsStringDataGridViewTextBoxColumn.ToolTipText = "The Index Value for the Pulser/Receiver Setting (if supported)";
            // 
            // propertyItemBindingSource
            // 
            this.propertyItemBindingSource.DataSource = typeof(FormPulserReceiver.PropertyItem);
            // 
            // dlgSaveJson
            // 
            this.dlgSaveJson.DefaultExt = "json";
            this.dlgSaveJson.FileName = "SimulatorConfig.json";
            this.dlgSaveJson.Filter = "JSON Files|*.json|Text Files|*.txt|All Files|*.*";
            this.dlgSaveJson.Title = "Save Simulator JSON File";
            // 
            // dlgLoadJson
            // 
            this.dlgLoadJson.DefaultExt = "json";
            this.dlgLoadJson.FileName = "SimulatorConfig.json";
            this.dlgLoadJson.Filter = "JSON Files|*.json|Text Files|*.txt|All Files|*.*";
            this.dlgLoadJson.SupportMultiDottedExtensions = true;
            this.dlgLoadJson.Title = "Load Simulator JSON File";
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(340, 24);
            this.mnuMain.TabIndex = 2;
            this.mnuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuItemAttach,
            this.mnuItemSelectInstrument,
            this.mnuItemReloadSelected,
            this.toolStripSeparator1,
            this.mnuItemSave,
            this.mnuItemSeparator1,
            this.mnuItemReloadDefault,
            this.mnuItemSeparator2,
            this.mnuItemClose});
            this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.fileToolStripMenuItem.MergeIndex = 1;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(70, 20);
            this.fileToolStripMenuItem.Text = "&Simulator";
            // 
            // mnuItemAttach
            // 
            this.mnuItemAttach.AutoToolTip = true;
            this.mnuItemAttach.CheckOnClick = true;
            this.mnuItemAttach.Name = "mnuItemAttach";
            this.mnuItemAttach.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.mnuItemAttach.Size = new System.Drawing.Size(254, 22);
            this.mnuItemAttach.Text = "&Attach";
            this.mnuItemAttach.ToolTipText = "Specifies whether or not this instrument\r\nand all of its Pulser/Receivers are attached\r\nto the system.  If Attached, this\r\nPulser/Receiver will show up in the list\r\nof discovered devices.";
            this.mnuItemAttach.Click += new System.EventHandler(this.mnuItemAttach_Click);
            // 
            // mnuItemSelectInstrument
            // 
            this.mnuItemSelectInstrument.AutoToolTip = true;
            this.mnuItemSelectInstrument.Name = "mnuItemSelectInstrument";
            this.mnuItemSelectInstrument.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.mnuItemSelectInstrument.Size = new System.Drawing.Size(254, 22);
            this.mnuItemSelectInstrument.Text = "Select &Instrument";
            this.mnuItemSelectInstrument.ToolTipText = "Selects the Instrument Model and\r\nPulser/Receiver type that this\r\n simulator will represent. This\r\nInstrument must not be attached\r\nto perform this operation.";
            this.mnuItemSelectInstrument.Click += new System.EventHandler(this.setInstrumentToolStripMenuItem_Click);
            // 
            // mnuItemReloadSelected
            // 
            this.mnuItemReloadSelected.AutoToolTip = true;
            this.mnuItemReloadSelected.Name = "mnuItemReloadSelected";
            this.mnuItemReloadSelected.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.mnuItemReloadSelected.Size = new System.Drawing.Size(254, 22);
            this.mnuItemReloadSelected.Text = "&Reload";
            this.mnuItemReloadSelected.ToolTipText = "Reload the selected instrument and revert\r\nany settings changes. This Instrument\r\nmust not be attached to perform this\r\noperation.";
            this.mnuItemReloadSelected.Click += new System.EventHandler(this.mnuItemReloadSelected_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(251, 6);
            // 
            // mnuItemSave
            // 
            this.mnuItemSave.AutoToolTip = true;
            this.mnuItemSave.Name = "mnuItemSave";
            this.mnuItemSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mnuItemSave.Size = new System.Drawing.Size(254, 22);
            this.mnuItemSave.Text = "&Save to JSON File";
            this.mnuItemSave.ToolTipText = "Saves the current Simulator Configuration\r\nto a JSON file.  This does not affect the\r\nDefault Configuration.";
            this.mnuItemSave.Click += new System.EventHandler(this.mnuItemSave_Click);
            // 
            // mnuItemSeparator1
            // 
            this.mnuItemSeparator1.Name = "mnuItemSeparator1";
            this.mnuItemSeparator1.Size = new System.Drawing.Size(251, 6);
            // 
            // mnuItemReloadDefault
            // 
            this.mnuItemReloadDefault.AutoToolTip = true;
            this.mnuItemReloadDefault.Name = "mnuItemReloadDefault";
            this.mnuItemReloadDefault.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuItemReloadDefault.Size = new System.Drawing.Size(254, 22);
            this.mnuItemReloadDefault.Text = "Reload &Default Instrument";
            this.mnuItemReloadDefault.ToolTipText = resources.GetString("mnuItemReloadDefault.ToolTipText");
            this.mnuItemReloadDefault.Click += new System.EventHandler(this.mnuItemReloadDefault_Click);
            // 
            // mnuItemSeparator2
            // 
            this.mnuItemSeparator2.Name = "mnuItemSeparator2";
            this.mnuItemSeparator2.Size = new System.Drawing.Size(251, 6);
            // 
            // mnuItemClose
            // 
            this.mnuItemClose.AutoToolTip = true;
            this.mnuItemClose.Name = "mnuItemClose";
            this.mnuItemClose.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.mnuItemClose.Size = new System.Drawing.Size(254, 22);
            this.mnuItemClose.Text = "&Close";
            this.mnuItemClose.ToolTipText = "Close the Simulator window and detach\r\nthe Pulser/Receiver device.";
            this.mnuItemClose.Click += new System.EventHandler(this.mnuItemClose_Click);
            // 
            // lblInstrument
            // 
            this.lblInstrument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstrument.AutoEllipsis = true;
            this.lblInstrument.Location = new System.Drawing.Point(128, 31);
            this.lblInstrument.Name = "lblInstrument";
            this.lblInstrument.Size = new System.Drawing.Size(200, 13);
            this.lblInstrument.TabIndex = 3;
            this.lblInstrument.Text = "<none>";
            this.lblInstrument.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FormPulserReceiver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 377);
            this.Controls.Add(this.lblInstrument);
            this.Controls.Add(this.gridProperties);
            this.Controls.Add(this.cbAttach);
            this.Controls.Add(this.mnuMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mnuMain;
            this.MaximumSize = new System.Drawing.Size(500, 850);
            this.MinimumSize = new System.Drawing.Size(356, 400);
            this.Name = "FormPulserReceiver";
            this.Text = "FormPulserReceiver";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormPulserReceiver_FormClosed);
            this.Load += new System.EventHandler(this.FormPulserReceiver_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyItemBindingSource)).EndInit();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.CheckBox cbAttach;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.DataGridView gridProperties;
        private System.Windows.Forms.BindingSource propertyItemBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn indexAsStringDataGridViewTextBoxColumn;
        private System.Windows.Forms.SaveFileDialog dlgSaveJson;
        private System.Windows.Forms.OpenFileDialog dlgLoadJson;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuItemSave;
        private System.Windows.Forms.ToolStripSeparator mnuItemSeparator1;
        private System.Windows.Forms.ToolStripSeparator mnuItemSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuItemClose;
        private System.Windows.Forms.ToolStripMenuItem mnuItemReloadDefault;
        private System.Windows.Forms.ToolTip ttToolTip;
        private System.Windows.Forms.ToolStripMenuItem mnuItemSelectInstrument;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuItemAttach;
        private System.Windows.Forms.Label lblInstrument;
        private System.Windows.Forms.ToolStripMenuItem mnuItemReloadSelected;
    }
}
