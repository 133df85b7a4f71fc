/*
 * A modal preferences dialog that lets the user enable or disable instrument plugins in a checked
 * list and configure instrument simulation. Callers fill the list through AddInstrumentModel, and
 * each check state is mirrored into a list of disabled plugin names that DisabledPlugins reads and
 * replaces. Each AddInstrumentModel call rebuilds that list from the checkboxes, so
 * DisabledPlugins should be set only after all models are added. One plugin can be flagged as the
 * simulation library, and its check state decides whether the simulation group is usable. The "All
 * Models" box and the list update each other, and guard flags stop their change handlers from
 * looping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GalleLio
{
    /// <summary>
    /// Class to provide a user interface tool to select various options for the Control Panel tool.
    /// </summary>
    public partial class FormPreferences : Form
    {
        /// <summary>
        /// The plugin entry used to specify the checkbox label in <code>listPluginTypes</code>.
        /// </summary>
        protected class ModelInfo
        {
            public string Name { get; set; }
            public string Models { get; set; }

            public ModelInfo( string name, string models )
            {
                Name = name;
                Models = models;
            }

            /// <summary>
            /// Supplies the text the checked list box shows; for example, name "Alpha" with models
            /// "X1/X2" is shown as "X1/X2 (Alpha)".
            /// </summary>
            public override string ToString()
            {
                return string.Format( "{0} ({1})", Models, Name );
            }
        }

        /// <summary>
        /// The default FormPreferences constructor
        /// </summary>
        public FormPreferences()
        {
            InitializeComponent();
            ClearInstrumentModels();            
            // The setter also calls updateSimulationGroup; m_simModelChecked is still false here,
            // so the simulation group starts disabled.
            IsSimulation = false;
        }

        /// <summary>
        /// Clears the list of plugin model names.
        /// </summary>
        public void ClearInstrumentModels()
        {
            listPluginTypes.Items.Clear();
            // The placeholder is a plain string, not a ModelInfo, so every "as ModelInfo" cast
            // skips it and it never enters the disabled list.
            listPluginTypes.Items.Add( "No plugins found..." );
            chkAllModels.Checked = false;
            listPluginTypes.Enabled = false;
            chkAllModels.Enabled = false;
        }

        /// <summary>
        /// Adds a model name to the <code>listPluginTypes</code> control, and sets whether
        /// the item is checked.
        /// </summary>
        /// <param name="name">The plugin name.</param>
        /// <param name="models">A set of models delimited with '/' and ','.</param>
        /// <param name="selected">true indicates that the plugin is enabled.</param>
        /// <param name="isSimLib">true indicates that the plugin provides the simulated instruments.</param>
        public void AddInstrumentModel( string name, string models, bool selected, bool isSimLib = false )
        {
            // A disabled list means only the placeholder is present, so the first model added
            // clears it and turns the controls on.
            if ( !listPluginTypes.Enabled )
            {
                listPluginTypes.Items.Clear();
                listPluginTypes.Enabled = true;
                chkAllModels.Enabled = true;
            }            

            ModelInfo item = new ModelInfo( name, models );
            listPluginTypes.Items.Add( item );

            // The list is Sorted, so the new item need not be last; IndexOf finds where it landed.
            int index = listPluginTypes.Items.IndexOf( item );
            listPluginTypes.SetItemChecked( index, selected );

            // The ItemCheck handler compares against m_simModel, which is not yet assigned when
            // the item is first checked, so the simulation state is recorded here directly.
            if ( isSimLib )
            {
                m_simModel = item;
                m_simModelChecked = selected;
            }

            UpdateDisabledListFromCheckboxes();
        }

        public void UpdateDisabledListFromCheckboxes()
        {
            for( int i = 0; i < listPluginTypes.Items.Count; i++ )
            {
                bool selected = listPluginTypes.GetItemChecked( i );
                UpdateDisabledListItem( i, selected );
            }
        }

        /// <summary>
        /// Adds the name when the item is unchecked and removes it when checked, each only if
        /// needed, so a name appears at most once; an index holding the placeholder changes
        /// nothing.
        /// </summary>
        public void UpdateDisabledListItem( int index, bool selected )
        {
            ModelInfo item = listPluginTypes.Items[ index ] as ModelInfo;
            if ( item != null )
            {
                string name = item.Name;
                if ( !selected && !m_disabledPlugins.Contains( name ) )
                    m_disabledPlugins.Add( name );
                else if ( selected && m_disabledPlugins.Contains( name ) )
                    m_disabledPlugins.Remove( name );
            }            
        }

        /// <summary>
        /// Works in the opposite direction to UpdateDisabledListFromCheckboxes: an item ends up
        /// checked exactly when its name is absent from the disabled list. Names matching no item
        /// stay in the list untouched.
        /// </summary>
        public void UpdateDisabledCheckboxesFromList()
        {
            for( int i = 0; i < listPluginTypes.Items.Count; i++ )
            {
                ModelInfo item = listPluginTypes.Items[ i ] as ModelInfo;
                if ( item != null )
                    listPluginTypes.SetItemChecked( i, !m_disabledPlugins.Contains( item.Name ) );
            }
        }
        public IEnumerable<string> DisabledPlugins
        {
            get
            {
                // just double check whether the disabled list is up to date...
                UpdateDisabledListFromCheckboxes(); 
                // Returns the internal list itself rather than a copy.
                return m_disabledPlugins;
            }
            set
            {
                m_disabledPlugins.Clear();
                // AddRange keeps any duplicate names in the value and throws if the value is null.
                m_disabledPlugins.AddRange( value );
                UpdateDisabledCheckboxesFromList();
            }
        }

        /// <summary>
        /// Indicates whether the user chose to set the current preferences as the defaults.
        /// </summary>
        public bool SetDefaults { get; protected set; } 

        /// <summary>
        /// Sets or gets whether the Control Panel tool is running in simulation mode.
        /// </summary>
        public bool IsSimulation
        {
            get
            {
                return m_bSimulation;
            }
            set
            {
                m_bSimulation = value;
                updateSimulationGroup();
            }
        }

        /// <summary>
        /// Sets or gets the number of instruments to simulate in the Control Panel tool.
        /// </summary>
        public int NumInstruments
        {
            get
            {
                return (int) nudNumInstruments.Value;
            }
            set
            {
                // NumericUpDown rejects values outside Minimum..Maximum, so the value is clamped
                // first; with the designer range 1 to 4, a value of 7 becomes 4 and 0 becomes 1.
                if( value > nudNumInstruments.Maximum )
                {
                    nudNumInstruments.Value = nudNumInstruments.Maximum;
                }
                else if( value < nudNumInstruments.Minimum )
                {
                    nudNumInstruments.Value = nudNumInstruments.Minimum;
                }
                else
                {
                    nudNumInstruments.Value = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets the number of pulsers per instrument to simulate in the Control Panel tool
        /// </summary>
        public int NumPulsers
        {
            get
            {
                return (int) nudNumPulsers.Value;
            }
            set
            {
                // Same clamping as NumInstruments, with the designer range 1 to 2; for example, 5
                // becomes 2.
                if( value > nudNumPulsers.Maximum )
                {
                    nudNumPulsers.Value = nudNumPulsers.Maximum;
                }
                else if( value < nudNumPulsers.Minimum )
                {
                    nudNumPulsers.Value = nudNumPulsers.Minimum;
                }
                else
                {
                    nudNumPulsers.Value = value;
                }
            }
        }

        #region Implementation
        protected bool m_bSimulation;
        /// <summary>
        /// Set while UpdateChkAllModels is changing check states, so the item and "All Models"
        /// handlers do not trigger each other again.
        /// </summary>
        private bool m_bAllModelsUpdate;
        /// <summary>
        /// Set while updateSimulationGroup runs, because setting chkSimulationEnable.Checked fires
        /// its handler, which sets IsSimulation and calls back here.
        /// </summary>
        private bool m_bSimulationUpdate;

        /// <summary>
        /// The item flagged as the simulation library, with its last known check state; both are
        /// matched by Name in the ItemCheck handler.
        /// </summary>
        protected ModelInfo m_simModel;
        protected bool m_simModelChecked;

        /// <summary>
        /// Names of unchecked plugins, kept in step with the list's checkboxes.
        /// </summary>
        protected List<string> m_disabledPlugins = new List<string>();
       
        protected void updateSimulationGroup()
        {
            if ( !m_bSimulationUpdate )
            {
                m_bSimulationUpdate = true;
                // The group follows the simulation plugin's check state, while the controls inside
                // follow m_bSimulation, so simulation can stay on while the group is greyed out.
                grpSimulation.Enabled = m_simModelChecked;
                chkSimulationEnable.Checked = m_bSimulation;
                lblNumInstruments.Enabled = m_bSimulation;
                nudNumInstruments.Enabled = m_bSimulation;
                lblNumPulsers.Enabled = m_bSimulation;
                nudNumPulsers.Enabled = m_bSimulation;
                m_bSimulationUpdate = false;
            }
        }

        private void FormPreferences_Shown(object sender, EventArgs e)
        {
            updateSimulationGroup();
            // Reset on every showing so a reused form only reports a Set as Default press made
            // during this session.
            SetDefaults = false;
        }

        private void listPluginTypes_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if( e != null )
            {
                if ( ( e.Index >= 0 ) && ( e.Index < listPluginTypes.Items.Count ) )
                {
                    ModelInfo item = listPluginTypes.Items[e.Index] as ModelInfo;
                    if ( item != null && m_simModel != null && item.Name == m_simModel.Name )
                    {
                        // ItemCheck fires before the item's state changes, so NewValue is read
                        // instead of GetItemChecked.
                        m_simModelChecked = e.NewValue == CheckState.Checked;
                        updateSimulationGroup();
                    }
                }

                UpdateDisabledListItem( e.Index, e.NewValue == CheckState.Checked );

                // Skipped while UpdateChkAllModels is setting every item, since the "All Models"
                // box is already the source of those changes.
                if ( !m_bAllModelsUpdate )
                    UpdateChkAllModels( e );

            }
        }

        private void btnDefaults_Click( object sender, EventArgs e )
        {
            // The caller sees an OK result just like the accept button, and reads SetDefaults to
            // tell the two apart.
            SetDefaults = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void chkAllModels_CheckedChanged(object sender, EventArgs e)
        {
            if ( !m_bAllModelsUpdate )
            {
                // Skipped when UpdateChkAllModels itself sets chkAllModels.Checked, so recomputing
                // the box from the items does not push its value back onto every item.
                UpdateChkAllModels();
            }
        }

        private void chkSimulationEnable_CheckedChanged(object sender, EventArgs e)
        {
            IsSimulation = chkSimulationEnable.Checked;
        }

        /// <summary>
        /// With no event it copies the "All Models" state to every item; with an event it
        /// recomputes that box from the items. For example, with three items where item 1 is being
        /// checked and items 0 and 2 are already checked, the result is true; if any one is
        /// unchecked, it is false.
        /// </summary>
        private void UpdateChkAllModels( ItemCheckEventArgs newItemCheck = null )
        {
            bool doCheck = true;
            m_bAllModelsUpdate = true;

            if (newItemCheck == null)
            {
                for ( int i = 0; i < listPluginTypes.Items.Count; i++ )
                {
                    listPluginTypes.SetItemChecked(i, chkAllModels.Checked);
                }
            }
            else
            {
                for ( int i = 0; i < listPluginTypes.Items.Count; i++ )
                {
                    if ( i == newItemCheck.Index )
                    {
                        // The changing item has not taken its new state yet, so its pending
                        // NewValue stands in for GetItemChecked.
                        doCheck = doCheck && newItemCheck.NewValue == CheckState.Checked;
                    }
                    else
                    {
                        doCheck = doCheck && listPluginTypes.GetItemChecked( i );
                    }
                }

                chkAllModels.Checked = doCheck;
            }

            m_bAllModelsUpdate = false;
        }
        #endregion

        #region Windows Form Controls
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // components holds the designer-created components that need disposing; it is released
            // only on an explicit Dispose.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPreferences));
            this.lblInstrumentModel = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.lblNumInstruments = new System.Windows.Forms.Label();
            this.grpSimulation = new System.Windows.Forms.GroupBox();
            this.nudNumPulsers = new System.Windows.Forms.NumericUpDown();
            this.nudNumInstruments = new System.Windows.Forms.NumericUpDown();
            this.lblNumPulsers = new System.Windows.Forms.Label();
            this.chkSimulationEnable = new System.Windows.Forms.CheckBox();
            this.listPluginTypes = new System.Windows.Forms.CheckedListBox();
            this.chkAllModels = new System.Windows.Forms.CheckBox();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.grpSimulation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumPulsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumInstruments)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInstrumentModel
            // 
            this.lblInstrumentModel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstrumentModel.AutoSize = true;
            this.lblInstrumentModel.Location = new System.Drawing.Point(12, 16);
            this.lblInstrumentModel.Name = "lblInstrumentModel";
            this.lblInstrumentModel.Size = new System.Drawing.Size(88, 13);
            this.lblInstrumentModel.TabIndex = 0;
            this.lblInstrumentModel.Text = "Instrument Model";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(240, 237);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(82, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnAccept
            // 
            this.btnAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAccept.Location = new System.Drawing.Point(12, 237);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(82, 23);
            this.btnAccept.TabIndex = 4;
            this.btnAccept.Text = "OK";
            this.btnAccept.UseVisualStyleBackColor = true;
            // 
            // lblNumInstruments
            // 
            this.lblNumInstruments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNumInstruments.AutoSize = true;
            this.lblNumInstruments.Location = new System.Drawing.Point(124, 26);
            this.lblNumInstruments.Name = "lblNumInstruments";
            this.lblNumInstruments.Size = new System.Drawing.Size(113, 13);
            this.lblNumInstruments.TabIndex = 1;
            this.lblNumInstruments.Text = "Number of Instruments";
            // 
            // grpSimulation
            // 
            this.grpSimulation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSimulation.Controls.Add(this.nudNumPulsers);
            this.grpSimulation.Controls.Add(this.nudNumInstruments);
            this.grpSimulation.Controls.Add(this.lblNumPulsers);
            this.grpSimulation.Controls.Add(this.chkSimulationEnable);
            this.grpSimulation.Controls.Add(this.lblNumInstruments);
            this.grpSimulation.Location = new System.Drawing.Point(12, 142);
            this.grpSimulation.Name = "grpSimulation";
            this.grpSimulation.Size = new System.Drawing.Size(310, 85);
            this.grpSimulation.TabIndex = 3;
            this.grpSimulation.TabStop = false;
            this.grpSimulation.Text = "Instrument Simulation";
            // 
            // nudNumPulsers
            // 
            this.nudNumPulsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nudNumPulsers.Location = new System.Drawing.Point(250, 52);
            this.nudNumPulsers.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nudNumPulsers.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumPulsers.Name = "nudNumPulsers";
            this.nudNumPulsers.Size = new System.Drawing.Size(44, 20);
            this.nudNumPulsers.TabIndex = 4;
            this.nudNumPulsers.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudNumPulsers.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // nudNumInstruments
            // 
            this.nudNumInstruments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nudNumInstruments.Location = new System.Drawing.Point(251, 22);
            this.nudNumInstruments.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.nudNumInstruments.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumInstruments.Name = "nudNumInstruments";
            this.nudNumInstruments.Size = new System.Drawing.Size(44, 20);
            this.nudNumInstruments.TabIndex = 2;
            this.nudNumInstruments.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudNumInstruments.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblNumPulsers
            // 
            this.lblNumPulsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNumPulsers.AutoSize = true;
            this.lblNumPulsers.Location = new System.Drawing.Point(124, 56);
            this.lblNumPulsers.Name = "lblNumPulsers";
            this.lblNumPulsers.Size = new System.Drawing.Size(112, 13);
            this.lblNumPulsers.TabIndex = 3;
            this.lblNumPulsers.Text = "Pulsers Per Instrument";
            // 
            // chkSimulationEnable
            // 
            this.chkSimulationEnable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkSimulationEnable.AutoSize = true;
            this.chkSimulationEnable.Location = new System.Drawing.Point(7, 24);
            this.chkSimulationEnable.Name = "chkSimulationEnable";
            this.chkSimulationEnable.Size = new System.Drawing.Size(65, 17);
            this.chkSimulationEnable.TabIndex = 0;
            this.chkSimulationEnable.Text = "Enabled";
            this.chkSimulationEnable.UseVisualStyleBackColor = true;
            this.chkSimulationEnable.CheckedChanged += new System.EventHandler(this.chkSimulationEnable_CheckedChanged);
            // 
            // listPluginTypes
            // 
            this.listPluginTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listPluginTypes.CheckOnClick = true;
            this.listPluginTypes.FormattingEnabled = true;
            this.listPluginTypes.Location = new System.Drawing.Point(12, 34);
            this.listPluginTypes.Name = "listPluginTypes";
            this.listPluginTypes.ScrollAlwaysVisible = true;
            this.listPluginTypes.Size = new System.Drawing.Size(310, 94);
            this.listPluginTypes.Sorted = true;
            this.listPluginTypes.TabIndex = 1;
            this.listPluginTypes.ThreeDCheckBoxes = true;
            this.listPluginTypes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listPluginTypes_ItemCheck);
            // 
            // chkAllModels
            // 
            this.chkAllModels.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkAllModels.AutoSize = true;
            this.chkAllModels.Location = new System.Drawing.Point(246, 15);
            this.chkAllModels.Name = "chkAllModels";
            this.chkAllModels.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkAllModels.Size = new System.Drawing.Size(74, 17);
            this.chkAllModels.TabIndex = 2;
            this.chkAllModels.Text = "All Models";
            this.chkAllModels.UseVisualStyleBackColor = true;
            this.chkAllModels.CheckedChanged += new System.EventHandler(this.chkAllModels_CheckedChanged);
            // 
            // btnDefaults
            // 
            this.btnDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDefaults.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDefaults.Location = new System.Drawing.Point(126, 237);
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.Size = new System.Drawing.Size(82, 23);
            this.btnDefaults.TabIndex = 5;
            this.btnDefaults.Text = "Set as Default";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
            // 
            // FormPreferences
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(334, 272);
            this.Controls.Add(this.btnDefaults);
            this.Controls.Add(this.chkAllModels);
            this.Controls.Add(this.listPluginTypes);
            this.Controls.Add(this.grpSimulation);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblInstrumentModel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(800, 600);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(340, 300);
            this.Name = "FormPreferences";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.Shown += new System.EventHandler(this.FormPreferences_Shown);
            this.grpSimulation.ResumeLayout(false);
            this.grpSimulation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumPulsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumInstruments)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Controls built by InitializeComponent; listPluginTypes holds ModelInfo objects or the
        /// single placeholder string.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblInstrumentModel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Label lblNumInstruments;
        private System.Windows.Forms.GroupBox grpSimulation;
        private System.Windows.Forms.NumericUpDown nudNumPulsers;
        private System.Windows.Forms.NumericUpDown nudNumInstruments;
        private System.Windows.Forms.Label lblNumPulsers;
        private System.Windows.Forms.CheckBox chkSimulationEnable;
        private System.Windows.Forms.CheckedListBox listPluginTypes;
        private System.Windows.Forms.CheckBox chkAllModels;
        private System.Windows.Forms.Button btnDefaults;
        #endregion

    }
}
