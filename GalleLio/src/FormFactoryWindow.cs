/*
 * Implements a Windows Forms window that hides a factory tab until the user gives the correct
 * answer to a random challenge code. Once the answer is accepted, the tab reads and writes
 * pulser-receiver settings by name through m_curPR. On Load the window shows the challenge,
 * removes tabPageDPR650, subscribes to the parent manager's status-change events and, if an
 * instrument is selected, picks it up and starts timer1. A correct answer sets
 * m_bFactoryCodeAccepted and calls handlePulserReceiverChange, which checks the model, fills the
 * controls through setControlsFromPulser and adds the tab back. Notifications are passed to the UI
 * thread and applied with the parent's m_bIgnoreSelChanges raised, so control handlers do not echo
 * them back. timer1 drives die-temperature polling and the HV DAC sweep that writes a CSV file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ValroLio;
using System.IO;

namespace GalleLio
{
    public partial class FormFactoryWindow : Form
    {
        /// <summary>
        /// Only DPR650 is ever assigned in this class, by handlePulserReceiverChange. Until then
        /// m_model keeps the enum's default value, NONE.
        /// </summary>
        private enum FactoryModel
        {
            NONE,
            DPR300,
            DPR500,
            DPR650,
            PUREVIEW,
            PULSE2
        }

        /// <summary>
        /// These strings are the property names passed to GetPulserPropertyValue and
        /// SetPulserPropertyValue. Editing a value changes which device property is read or
        /// written, not just a label.
        /// </summary>
        public const String CustomSettingName_RcvrJsonStatus = "RcvrJsonStatus";
        public const String CustomSettingName_RPJsonStatus = "RPJsonStatus";

        public const String CustomSettingName_TriggerSenseLevel = "TriggerSenseLevel";
        public const String CustomSettingName_TriggerSenseLevelMin = "TriggerSenseLevelMin";
        public const String CustomSettingName_TriggerSenseLevelMax = "TriggerSenseLevelMax";
        public const String CustomSettingName_PulserId = "PulserId";
        public const String CustomSettingName_ReceiverId = "ReceiverId";
        public const String CustomSettingName_Temperature = "Temperature";
        public const String CustomSettingName_BridgePulseWidth = "BridgePulseWidth";
        public const String CustomSettingName_BridgePulseWidthMin = "BridgePulseWidthMin";
        public const String CustomSettingName_BridgePulseWidthMax = "BridgePulseWidthMax";
        public const String CustomSettingName_RecvSwitchWidth = "RecvSwitchWidth";
        public const String CustomSettingName_RecvSwitchWidthMin = "RecvSwitchWidthMin";
        public const String CustomSettingName_RecvSwitchWidthMax = "RecvSwitchWidthMax";
        public const String CustomSettingName_GainBoost = "GainBoost";
        public const String CustomSettingName_GainBoostMin = "GainBoostMin";
        public const String CustomSettingName_GainBoostMax = "GainBoostMax";
        public const String CustomSettingName_CalModeEnable = "CalModeEnable";
        public const String CustomSettingName_PulserDiagMode = "PulserDiagMode";
        public const String CustomSettingName_CalModeEnableMin = "CalModeEnableMin";
        public const String CustomSettingName_CalModeEnableMax = "CalModeEnableMax";
        public const String CustomSettingName_AttenValues = "AttenValues";
        public const String CustomSettingName_RPGainCal = "RPGainCal";
        public const String CustomSettingName_RPGainCalMin = "RPGainCalMin";
        public const String CustomSettingName_RPGainCalMax = "RPGainCalMax";
        public const String CustomSettingName_MaxTrailingAtten = "MaxTrailingAtten";
        public const String CustomSettingName_MaxTrailingAttenMin = "MaxTrailingAttenMin";
        public const String CustomSettingName_MaxTrailingAttenMax = "MaxTrailingAttenMax";
        public const String CustomSettingName_Model = "Model";
        public const String CustomSettingName_PulserTriggerOutputEnable = "PulserTriggerOutputEnable";
        public const String CustomSettingName_LEDConfiguration = "LEDConfiguration";
        public const String CustomSettingName_BridgeCntlWidth = "BridgeCntlWidth";
        public const String CustomSettingName_SwitchCntlWidth = "SwitchCntlWidth";

        public const String CustomSettingName_FactoryModeEnabled = "FactoryModeEnabled";
        public const String CustomSettingName_FactoryCode = "FactoryCode";
        public const String CustomSettingName_FactoryCodeMin = "FactoryCodeMin";
        public const String CustomSettingName_FactoryCodeMax = "FactoryCodeMax";
        public const String CustomSettingName_BootloaderEnable = "BootloaderEnable";
        public const String CustomSettingName_ProductSerialNumber = "ProductSerialNumber";
        public const String CustomSettingName_ExtraSettings = "ExtraSettings";
        public const String CustomSettingName_IsPulserPresent = "IsPulserPresent";

        public const String CustomSettingName_PulserLEDOverride = "PulserLEDOverride";
        public const String CustomSettingName_RPSetAtten = "RPSetAtten";
        public const String CustomSettingName_xferStats = "xferStats";
        public const String CustomSettingName_RPxferStats = "RPxferStats";
        public const String CustomSettingName_AutoClearStats = "AutoClearStats";
        public const String CustomSettingName_DiagnosticVoltages = "DiagnosticVoltages";

        public const String CustomSettingName_MinRcvrGain = "MinRcvrGain";
        public const String CustomSettingName_MaxRcvrGain = "MaxRcvrGain";
        public const String CustomSettingName_RcvrGainVariance = "RcvrGainVariance";
        public const String CustomSettingName_MinPulserGain = "MinPulserGain";
        public const String CustomSettingName_MaxPulserGain = "MaxPulserGain";
        public const String CustomSettingName_PulserGainVariance = "PulserGainVariance";

        public const String CustomSettingName_RcvrAttenValues = "RcvrAttenValues";
        public const String CustomSettingName_RcvrHVDac = "RcvrHVDac";
        public const String CustomSettingName_RcvrHVAntiDroopEnable = "RcvrHVAntiDroopEnable";
        public const String CustomSettingName_RcvrHVAdc = "RcvrHVAdc";
        public const String CustomSettingName_RcvrEepromCksum = "RcvrEepromCksum";
        public const String CustomSettingName_RPDieTemp = "RPDieTemp";
        public const String CustomSettingName_RcvrDieTemp = "RcvrDieTemp";
        public const String CustomSettingName_RcvrHVSupplyTemp = "RcvrHVSupplyTemp";
        /// <summary>
        /// The constant's name and its value differ. The value "RcvrPlsrConnDiag" is what is sent.
        /// </summary>
        public const String CustomSettingName_PlsrConnDiag = "RcvrPlsrConnDiag";
        public const String CustomSettingName_RcvrResetRemotePulser = "RcvrResetRemotePulser";
        public const String CustomSettingName_RcvrReset = "RcvrReset";
        public const String CustomSettingName_Rcvr_N_PC_Captures = "Rcvr_N_PC_Captures";
        public const String CustomSettingName_Rcvr_FINEGAINVDACS = "Rcvr_FINEGAINVDACS";

        public const String CustomSettingName_PulserEnergyCapacitorValues = "PulserEnergyCapacitorValues";
        /// <summary>
        /// The value lacks the "Pulser" prefix that the constant name carries. The value is the key
        /// actually used.
        /// </summary>
        public const String CustomSettingName_PulserMaximumPowerDissipation = "MaximumPowerDissipation";
        public const String CustomSettingName_PulserMaxPRFs = "MaxPRFs";
        public const String CustomSettingName_RcvrHVCutoff = "RcvrHVCutoff";
        public const String CustomSettingName_RcvrHVAmpsCutoff = "RcvrHVAmpsCutoff";
        /// <summary>
        /// The name says Delay but the key sent is "RcvrHVCutoffCount".
        /// butRcvrHVCutoffMaxCount_Click writes it, limited to the range 0-255.
        /// </summary>
        public const String CustomSettingName_RcvrHVCutoffDelay = "RcvrHVCutoffCount";

        public const String CustomSettingName_FineAttenuation = "FineAttenuation";
        public const String CustomSettingName_FineAttenuationMaxDB = "FineAttenuationMaxDB";
        public const String CustomSettingName_FineAttenMidpointCorrection = "FineAttenMidpointCorrection";
        public const String CustomSettingName_HVDac100v = "HVDac100v";
        public const String CustomSettingName_HVDac475v = "HVDac475v";

        /// <summary>
        /// These are compared with args.PulserProperty in rawHandlePropertyChange. atten1 has no
        /// case there, so a change to it is only logged.
        /// </summary>
        public const String PROPNAME_ATTEN_1 = "atten1";
        public const String PROPNAME_ATTEN_2 = "atten2";
        public const String PROPNAME_ATTEN_3 = "atten3";
        public const String PROPNAME_ATTEN_4 = "atten4";
        public const String PROPNAME_PULSER_GAIN_ATTEN = "pulserGainAtten";

        /// <summary>
        /// Keeps the low 13 bits, so a masked value lies in 0..8191. It is applied to new
        /// challenges and to both sides of the answer comparison.
        /// </summary>
        const int FACTORYCODEMASK = 0x0000_1FFF;

        /// <summary>
        /// The challenge currently on screen. A new one is drawn after every answer that parses as
        /// an integer, whether or not it was accepted.
        /// </summary>
        int m_iFactoryCode;
        /// <summary>
        /// Set only by the Form1 constructor. Supplies m_jsrManager, m_bIgnoreSelChanges and
        /// m_loggerForm, and has its m_formFactoryWindow cleared when this window closes.
        /// </summary>
        Form1 m_parentForm;
        /// <summary>
        /// Read by handlePulserReceiverChange to decide whether tabPageDPR650 may be added. It
        /// holds the result of the last submitted answer.
        /// </summary>
        private bool m_bFactoryCodeAccepted;

        FactoryModel m_model;
        /// <summary>
        /// The identity of the instrument last picked up in Load or handlePulserReceiverChange. It
        /// is used to fetch m_curPR from the manager.
        /// </summary>
        IPulserReceiverIdentity m_prID;
        IPulserReceiver m_curPR; // set OnLoad() and handlePulserReceiverChange() to the current pulser-receiver instrument. 

        /// <summary>
        /// Counts timer ticks. Its low four bits pick every sixteenth tick for die-temperature
        /// polling. As a uint it wraps to zero after overflow, which keeps that pattern.
        /// </summary>
        uint m_nTimerTicks;
        /// <summary>
        /// The HV DAC value written most recently during a sweep. It counts down from m_hvdac_start
        /// toward m_hvdac_end, one step per recorded row.
        /// </summary>
        int m_hvdac_current;
        /// <summary>
        /// Ticks since the sweep started. Every fifth tick (0, 5, 10, ...) records a CSV row and
        /// steps the DAC.
        /// </summary>
        int m_hvdac_counter;
        /// <summary>
        /// Compared in tabPageLeaveByName. It starts empty, and an empty name matches neither tab
        /// page, so that method takes its early return.
        /// </summary>
        private string m_lastActiveTabPageName = string.Empty;
        /// <summary>
        /// Sweep endpoints used in the theory-volts line. butCollectHVData_Click overwrites both
        /// with the device's HVDac100v and HVDac475v values before the timer can use them.
        /// </summary>
        private int m_hvdac_start = 2439;
        private int m_hvdac_end = 1282;

        /// <summary>
        /// Non-null only while an HV sweep is running. timer1_Tick checks it to decide whether to
        /// sweep. It is closed and cleared when the sweep ends or the form closes.
        /// </summary>
        StreamWriter m_streamWriter;

        /// <summary>
        /// Scrambles the challenge with three shift-and-xor steps. Only the low 13 bits of the
        /// result are compared with the answer. Example with input 1: 1 becomes 33, then stays 33,
        /// then becomes 67617, and masking gives 2081.
        /// </summary>
        int FactHash(int input)
        {
            // Working in uint makes the right shift logical rather than sign-extending. Left
            // shifts simply drop bits that overflow.
            uint xx = (uint)input;
            xx ^= xx << 5;
            xx ^= xx >> 20;
            xx ^= xx << 11;
            // The cast back to int may give a negative number. That does no harm, because callers
            // mask to the low 13 bits.
            return (int)xx;
        }

        /// <summary>
        /// Draws a masked random challenge and retries until it is at least 100. Issued codes
        /// therefore fall in 100..8191.
        /// </summary>
        public FormFactoryWindow()
        {
            do
            {
                m_iFactoryCode = FACTORYCODEMASK & (new Random().Next());
            } while (m_iFactoryCode < 100); // noobproof, no single digit challenge codes won't overflow the answer text box due to 32-bit hashing

            // The challenge is chosen before the controls exist. FormFactoryWindow_Load copies it
            // into textBoxFactoryCode.
            InitializeComponent();
        }

        /// <summary>
        /// The same challenge draw as the parameterless constructor, plus a stored parent. Load,
        /// FormClosing, FormClosed and the selection handlers all go through that parent.
        /// </summary>
        public FormFactoryWindow(Form1 parentForm)
        {
            do
            {
                m_iFactoryCode = FACTORYCODEMASK & (new Random().Next());
            } while (m_iFactoryCode < 100); // noobproof, no single digit challenge codes won't overflow the answer text box due to 32-bit hashing

            m_parentForm = parentForm;
            InitializeComponent();
        }


        /// <summary>
        /// Copies every value shown on tabPageDPR650 from m_curPR, or blanks the controls when
        /// there is no instrument. It has no try/catch of its own; tabPageDPR650_enter wraps its
        /// call in one, while handlePulserReceiverChange does not.
        /// </summary>
        private void setControlsFromPulser()
        {
            if(m_curPR != null)
            {
                tbRcvrHVCutoffMaxCount.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVCutoffDelay).ToString();
                // The device stores the cutoff as a fraction of 65535. Example: a raw 32768 shows
                // as 100*32768/65535 = 50.0008, printed "50.0".
                tbRcvrHVCutoffPercent.Text = string.Format("{0:0.0}", (100.0f*(int)m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVCutoff))/65535f);
                tbRcvrHVAmpsCutoff.Text = string.Empty;
                // The die temperatures are cast to int. A property that is not a boxed int throws
                // InvalidCastException here.
                labelRcvrDieTemp.Text = string.Format("Rcvr DieT: {0}° C",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrDieTemp));
                labelRPDieTemp.Text = string.Format("RP Die T: {0}° C",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_RPDieTemp));
                label_Rcvr_N_PC_Captures.Text = string.Format("Rcvr_N_PC_Captures: {0}",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_Rcvr_N_PC_Captures));
                tbNFakeOverheatIterations.Text = string.Empty;
                // FINEGAINVDACS holds two values: the bits above the low byte, and the low byte.
                // Example: 0x1234 (4660) shows as 18 and 52. butSetRcvrFineGainControl packs them
                // back as 18*256+52 = 4660.
                textBoxFineGainVdac1.Text = ((int)(m_curPR.GetPulserPropertyValue(CustomSettingName_Rcvr_FINEGAINVDACS)) >> 8).ToString();
                textBoxFineGainVdac2.Text   = ((int)(m_curPR.GetPulserPropertyValue(CustomSettingName_Rcvr_FINEGAINVDACS)) & 0xff).ToString();

                tbVarPulserAtten.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RPSetAtten).ToString();

                tbXferStatsNErrors.Text = string.Empty;
                tbXferStatsNPackets.Text = string.Empty;
                tbXferStatsNTimeouts.Text = string.Empty;
                tbRPXferStatsNErrors.Text = string.Empty;
                tbRPXferStatsNPackets.Text = string.Empty;
                tbRPXferStatsNTimeouts.Text = string.Empty;

                comboBoxPulserLEDOverride.SelectedIndex = -1;   // this likely won't be supported

                // these will come from the Receiver attenuator values
                textBoxAtten2.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[1].ToString();
                // The attenuator array is fetched again for each box. Indices 1 to 3 fill the
                // Atten2 to Atten4 boxes, and index 0 is not displayed.
                textBoxAtten3.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[2].ToString();
                textBoxAtten4.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[3].ToString();

                // The mode number is used directly as the combo index. A value of -1 or beyond the
                // item count (6 cal modes, 2 diag modes) makes ComboBox throw
                // ArgumentOutOfRangeException. When the index changes, SelectedIndexChanged fires,
                // and its handler writes the index to the device unless m_bIgnoreSelChanges is
                // set.
                mstr_cal_mode_cb.SelectedIndex = (int)m_curPR.GetPulserPropertyValue(CustomSettingName_CalModeEnable);
                mstr_rp_diag_mode_cb.SelectedIndex = (int)m_curPR.GetPulserPropertyValue(CustomSettingName_PulserDiagMode);

                // LED override values 0-7 map straight onto the colour items in list order. The
                // device value 255 is shown as item 8, "(none)".
                // comboBoxPulserLEDOverride_SelectedIndexChanged maps item 8 back to 255.
                int oride = (int)m_curPR.GetPulserPropertyValue(CustomSettingName_PulserLEDOverride);
                if(oride==255) { oride = 8; }
                comboBoxPulserLEDOverride.SelectedIndex=oride;

                // Setting the trackbar here raises trackBarFAC_ValueChanged when the value
                // differs. That handler writes the fine attenuation back to the device.
                updateFineAttenTrackbar();

                // HV is display-only in this window. Later changes arrive through the "HVSupply"
                // property notification.
                tbHV.Text = m_curPR.HVSupply.ToString();
                tbHV.ReadOnly = true;
                // Changing Checked raises checkBoxHVDroop_CheckedChanged. It writes the value back
                // unless m_bIgnoreSelChanges is set.
                checkBoxHVDroop.Checked = (bool)(m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAntiDroopEnable));
                checkBoxHVDroop.Enabled = true;
                textBoxHVMin.Text = m_curPR.HVSupplyMin.ToString();
                textBoxHVMax.Text = m_curPR.HVSupplyMax.ToString();
                float volts = (float)(m_curPR.HVMeasurement);
                textBoxHVMeasuredVolts.Text = volts.ToString("0.0");
                tbHVMeasurement.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAdc).ToString();
                // The DAC box and button follow the anti-droop state. With it on, the button only
                // reads the DAC and the box is read-only. With it off, the button writes the typed
                // value. butHVDAC_Set_Click makes the same choice from the device value.
                butHVDAC_Set.Text = checkBoxHVDroop.Checked ? "Get" : "Set";
                textBoxSetHVDac.Enabled = true;
                textBoxSetHVDac.ReadOnly = checkBoxHVDroop.Checked;
                textBoxSetHVDac.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVDac).ToString();

                // OEM Bytes
                byte[] arr = m_curPR.ReceiverOEMData;
                // Shows eight OEM bytes as two lines of four lowercase hex values, e.g. "0x01,
                // 0xab, 0x00, 0x7f". An array shorter than eight bytes throws
                // IndexOutOfRangeException.
                textBoxReceiverOEMData.Text = string.Format("0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}{4}",
                    arr[0],arr[1],arr[2],arr[3],Environment.NewLine);
                textBoxReceiverOEMData.AppendText(string.Format("0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}{4}",
                    arr[4], arr[5], arr[6], arr[7], Environment.NewLine
                    ));
                textBoxReceiverOEMData.ForeColor = System.Drawing.Color.Black;

                // Pulser OEM bytes are read only when a pulser is reported present. Otherwise the
                // box is emptied.
                if(m_curPR.IsPulserPresent)
                {
                    arr = m_curPR.PulserOEMData;
                    textBoxRPOEMData.Text = string.Format("0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}{4}",
                       arr[0], arr[1], arr[2], arr[3], Environment.NewLine);
                    textBoxRPOEMData.AppendText(string.Format("0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}{4}",
                        arr[4], arr[5], arr[6], arr[7], Environment.NewLine
                        ));
                    textBoxRPOEMData.ForeColor = System.Drawing.Color.Black;
                }
                else
                {
                    textBoxRPOEMData.Text = string.Empty;
                }
            }
            else
            {
                // With no instrument, every tab control is blanked, so stale values from an
                // earlier instrument are not shown.
                tbRcvrHVCutoffMaxCount.Text = string.Empty;
                tbRcvrHVCutoffPercent.Text = string.Empty;
                tbRcvrHVAmpsCutoff.Text = string.Empty;
                labelRcvrDieTemp.Text = string.Empty;
                labelRPDieTemp.Text = string.Empty;
                labelRcvrHVTemp.Text = string.Empty;
                label_Rcvr_N_PC_Captures.Text = string.Empty;
                tbNFakeOverheatIterations.Text = string.Empty;
                textBoxFineGainVdac1.Text = string.Empty;
                textBoxFineGainVdac2.Text = string.Empty;
                tbVarPulserAtten.Text = string.Empty;
                tbXferStatsNErrors.Text = string.Empty;
                tbXferStatsNPackets.Text = string.Empty;
                tbXferStatsNTimeouts.Text = string.Empty;
                tbRPXferStatsNErrors.Text = string.Empty;
                tbRPXferStatsNPackets.Text = string.Empty;
                tbRPXferStatsNTimeouts.Text = string.Empty;

                comboBoxPulserLEDOverride.SelectedIndex = -1;
                textBoxAtten2.Text = string.Empty;
                textBoxAtten3.Text = string.Empty;
                textBoxAtten4.Text = string.Empty;
                mstr_cal_mode_cb.SelectedIndex = -1;
                mstr_rp_diag_mode_cb.SelectedIndex = -1;
                comboBoxPulserLEDOverride.SelectedIndex = 8;

                tbHV.Text = string.Empty;
                tbHV.ReadOnly = true;
                checkBoxHVDroop.Checked = false;
                checkBoxHVDroop.Enabled = true;
                textBoxHVMin.Text = string.Empty;
                textBoxHVMax.Text = string.Empty;
                textBoxHVMeasuredVolts.Text = string.Empty;
                tbHVMeasurement.Text = string.Empty;
                butHVDAC_Set.Text = string.Empty;
                textBoxSetHVDac.Enabled = true;
                textBoxSetHVDac.ReadOnly = checkBoxHVDroop.Checked;
                textBoxSetHVDac.Text = string.Empty;
                textBoxReceiverOEMData.Text = string.Empty;
                textBoxRPOEMData.Text = string.Empty;
            }
        }

        /*
         * 
         * Delegate and methods to support pulser notification updates. 
         * 
         * 
         */

        public delegate void delPassPropChange(EventArgsStatusChange args);
        /// <summary>
        /// Applies one property change to the controls on the UI thread. It raises the parent's
        /// m_bIgnoreSelChanges first, so that handlers which test the flag do not send the new
        /// value straight back to the device. The flag is lowered at the end. Because the catch
        /// does not rethrow, this also happens after a logged exception.
        /// </summary>
        private void rawHandlePropertyChange(EventArgsStatusChange args)
        {
            m_parentForm.m_bIgnoreSelChanges = true;

            String prop = args.PulserProperty;
            // Ids are compared as strings. The result only decides whether the HV ADC value is
            // re-read for an "HVMeasurement" change.
            bool bSamePR = m_curPR.Id.ToString() == args.PulserReceiverId.ToString();

            try
            {
                // if it is one of the items that is likely to get logged in a loop, then log at a more verbose loglevel.
                // Consequently, when the logging file is in its verbose state, that stuff will be written to the log file.
                JSRDotNET_Logger.LOGLEVEL logLevel = JSRDotNET_Logger.LOGLEVEL.DIAGNOSTIC;
                // Properties that update repeatedly are logged at VERBOSE, and everything else at
                // DIAGNOSTIC, before the value is applied.
                switch(prop)
                {
                    case "HVMeasurement":
                    case CustomSettingName_RcvrHVAdc:
                        logLevel = JSRDotNET_Logger.LOGLEVEL.VERBOSE;
                        break;

                }
                JSRDotNET_Logger.logstr(logLevel,
                    string.Format("Form1.PropChange Prop: {0} to {1}", args.PulserProperty, args.NewValue.ToString()));

                // Picks the control to update from the property name. Names with no case here are
                // only logged.
                switch (prop)
                {
                    case PROPNAME_ATTEN_2:
                        textBoxAtten2.Text = args.NewValue.ToString();
                        break;
                    case PROPNAME_ATTEN_3:
                        textBoxAtten3.Text = args.NewValue.ToString();
                        break;
                    case PROPNAME_ATTEN_4:
                        textBoxAtten4.Text = args.NewValue.ToString();
                        break;
                    case PROPNAME_PULSER_GAIN_ATTEN:
                        // A negative pulser gain attenuation disables the box and shows "0".
                        // Example: -1 gives a disabled box reading "0", while 12 gives an enabled
                        // box reading "12". A boxed value that is not an int throws and is logged
                        // by the catch below.
                        if((int)args.NewValue < 0)
                        {
                            tbVarPulserAtten.Enabled = false;
                            tbVarPulserAtten.Text = "0";
                        }
                        else
                        {
                            tbVarPulserAtten.Enabled = true;
                            tbVarPulserAtten.Text = args.NewValue.ToString();
                        }
                        break;

                    case "HVMeasurement":
                        // A DOUBLE measurement is multiplied by ten; any other type is used as an
                        // int. Example: 47.5 shows as "475.0".
                        float mVolts= (args.DataType == PulserPropertyDataType.DOUBLE)
                            ? (float)(double)args.NewValue * 10f
                            : (int)(args.NewValue);
                        textBoxHVMeasuredVolts.Text = mVolts.ToString("0.0");
                        if (bSamePR)
                        {
                            tbHVMeasurement.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAdc).ToString();
                        }
                        break;

                    case "HVSupply":
                        // The supply arrives as a double and is truncated toward zero, e.g. 250.9
                        // shows as "250".
                        int hvSupply = (int)((double)args.NewValue);
                        tbHV.Text = hvSupply.ToString();
                        break;

                    // The value in args is not used; all three attenuator boxes are re-read from
                    // the receiver's attenuator array.
                    case "Gain":
                        // special treatment for the attenuator values. 
                        textBoxAtten2.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[1].ToString();
                        textBoxAtten3.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[2].ToString();
                        textBoxAtten4.Text = ((int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrAttenValues))[3].ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions here come mainly from the casts and array reads above. They are
                // logged with the property name, and the remaining steps for this notification are
                // skipped.
                JSRDotNET_Logger.logException(ex, String.Format("ERROR: Exception happened in rawHandlePropertyChange. Prop: {0} value: {1}", args.PulserProperty, args.NewValue.ToString()));
            }

            m_parentForm.m_bIgnoreSelChanges = false;
        }
        /// <summary>
        /// Passes on only events for the current instrument. Events raised on another thread are
        /// queued onto the UI thread with BeginInvoke, so the sender does not wait for the controls
        /// to update.
        /// </summary>
        private void handlePulserNotification(Object sender, EventArgsStatusChange args)
        {
            // only handle the event for the current pulser-receiver
            if ((null != m_curPR) && (m_curPR.Id == args.PulserReceiverId))
            {
                if (this.InvokeRequired)
                {
                    // The same delegate signature serves here because both methods take a single
                    // EventArgsStatusChange.
                    delPassPropChange del = new delPassPropChange(rawHandlePulserNotification);
                    this.BeginInvoke(del, args);
                }
                else
                    rawHandlePulserNotification(args);
            }
        }

        /// <summary>
        /// Routes a notification by ChangeType. The error code, message and pulser state are logged
        /// afterwards for every change type, including ones with no case.
        /// </summary>
        private void rawHandlePulserNotification(EventArgsStatusChange args)
        {
            JSRDotNET_Logger.logstrSignificant(string.Format("FactoryDPR650 Status Change: {0}",args.ChangeType.ToString()));

            switch (args.ChangeType)
            {
                case STATUS_CHANGE.INSTRUMENT_DISCONNECT:
                    handleInstrumentDisconnectNotification(args);
                    break;
                case STATUS_CHANGE.PROPERTY_CHANGE:
                    handlePulserPropChangeNotification(args);
                    break;

                case STATUS_CHANGE.OPERATIONAL_FAULT:
                    handlePulserOperationalFaultNotification(args);
                    break;

                case STATUS_CHANGE.STATE_CHANGE:
                    handlePulserStateChangeNotification(args);
                    break;
            }
            JSRDotNET_Logger.logstrSignificant(string.Format("Status Change Error code: {0}",args.ErrorCode.ToString()));
            JSRDotNET_Logger.logstrSignificant(string.Format("Status Change Error Message: {0}", args.ErrorMessage));
            JSRDotNET_Logger.logstrSignificant(string.Format("Status Change Pulser State {0}", args.PulserState));
        }

        /// <summary>
        /// Closing the form runs FormFactoryWindow_FormClosing, which stops the timer and
        /// unsubscribes, and then FormFactoryWindow_FormClosed.
        /// </summary>
        private void handleInstrumentDisconnectNotification(EventArgsStatusChange args)
        {
            JSRDotNET_Logger.logstrSignificant("FormFactory: Instrument disconnected!");
            this.Close();
            return;    
        }
        private void handlePulserPropChangeNotification(EventArgsStatusChange args)
        {
            JSRDotNET_Logger.logstrSignificant(string.Format("FormFactory PropChange Prop: {0}  Value: {1} ", args.PulserProperty, args.NewValue));
            rawHandlePropertyChange(args);
        }
        /// <summary>
        /// Faults are only logged, with the thrown exception when there is one. The controls are
        /// left as they are.
        /// </summary>
        private void handlePulserOperationalFaultNotification(EventArgsStatusChange args)
        {
            JSRDotNET_Logger.logstrSignificant(string.Format("FormFactory OperationalFault: {0} Msg: {1}",args.ErrorCode, args.ErrorMessage));
            if( args.ThrownException != null)
            {
                JSRDotNET_Logger.logException(args.ThrownException, "(Thrown Exception");
            }
        }
        /// <summary>
        /// State changes need no control update; rawHandlePulserNotification logs them.
        /// </summary>
        private void handlePulserStateChangeNotification(EventArgsStatusChange args)
        {

        }

        /*
         * 
         * End of stuff for pulser notification updates.
         * 
         */

        private void FormFactoryWindow_Load(object sender, EventArgs e)
        {
            // The challenge is shown and the answer box cleared. The instrument tab is removed, so
            // only the Start tab is reachable until an accepted code lets
            // handlePulserReceiverChange add it back.
            textBoxFactoryCode.Text = m_iFactoryCode.ToString();
            textBoxFactoryAnswerCode.Text = string.Empty;
            tabControlFactory.TabPages.Remove(tabPageDPR650);

            // set up to receive pulser-receiver notifications like a PROPERTY_CHANGE
            m_parentForm.m_jsrManager.StatusChangeEventHandler += handlePulserNotification;

            // Places the cursor in the answer box, which is the only input on the Start tab.
            textBoxFactoryAnswerCode.Focus();

            // When the manager already has an instrument selected, it becomes m_curPR and polling
            // starts. Otherwise m_curPR stays null until handlePulserReceiverChange runs. The
            // designer leaves timer1's Interval at the Timer default of 100 ms.
            if (m_parentForm.m_jsrManager.IsPulserReceiverSelected)
            {
                m_prID = ((PulserReceiverBase)(m_parentForm.m_jsrManager)).Id;
                m_curPR = m_parentForm.m_jsrManager.GetPulserReceiver(m_prID);
                timer1.Enabled = true;
            }

        }

        /// <summary>
        /// Closes any CSV left open by an unfinished sweep, ignoring close errors. It then clears
        /// the parent's reference so the parent no longer treats this window as open.
        /// </summary>
        private void FormFactoryWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            JSRDotNET_Logger.logstrSignificant("FormFactoryWindow Closed.");
            if (m_streamWriter != null)
            {
                try
                {
                    m_streamWriter.Close();
                }
                catch (Exception) { }
                m_streamWriter = null;
            }
            m_parentForm.m_formFactoryWindow = null;
        }

        
        /// <summary>
        /// Checks the typed answer against the current challenge and always ends by issuing a new
        /// challenge, so an answer only fits the challenge it was worked out for. Text that is not
        /// an integer shows a message and returns before a new challenge is drawn.
        /// </summary>
        private void butSubmitFactoryCode_Click(object sender, EventArgs e)
        {
            bool bCodeAccepted = false;

            // trying to get the full code digest is a bust, as the 0x1 gets shifted out.  So, just leaving that digit off the fragile response... 

            int answerVal;
            // TryParse accepts negative numbers and surrounding spaces, because the text is
            // trimmed first.
            bCodeAccepted = Int32.TryParse(textBoxFactoryAnswerCode.Text.Trim(), out answerVal);
            if (!bCodeAccepted)
            {
                MessageBox.Show("Integer Parse error in AnswerCode");
                return;
            }
            // Only the low 13 bits of each side are compared, so answers that differ only above
            // bit 12 are equal here. Example: 2081 and 2081+8192 = 10273 both give 2081.
            bCodeAccepted = (FACTORYCODEMASK & FactHash(m_iFactoryCode)) == (FACTORYCODEMASK & answerVal);
            if (bCodeAccepted)
            {
                labelFactoryCodeStatus.Text = "Factory Code Accepted!";
                // The flag must be set before the call below, because handlePulserReceiverChange
                // adds the instrument tab only when it is true.
                m_bFactoryCodeAccepted = true;
                // If the model is not recognised, this call returns early and the tab stays hidden
                // even though the code was accepted.
                handlePulserReceiverChange();
            }
            else
            {
                labelFactoryCodeStatus.Text = @"Factory Code Rejected.  Enter the correct answer code and try again.";
            }

            m_bFactoryCodeAccepted = bCodeAccepted;

            // Redraws until the challenge is at least 100, the same rule as in the constructors.
            do
            {
                m_iFactoryCode = FACTORYCODEMASK & (new Random().Next());
            } while (m_iFactoryCode < 100); // noobproof, no single digit challenge codes won't overflow the answer text box due to 32-bit hashing
            textBoxFactoryCode.Text = m_iFactoryCode.ToString();

        }

        /// <summary>
        /// Re-reads the selected instrument from the parent's manager. It accepts it only when the
        /// upper-cased model name or the id string contains "DPR650". For any other model it logs
        /// and returns without touching m_curPR or the timer.
        /// </summary>
        internal void handlePulserReceiverChange()
        {
            string model = ((PulserReceiverBase)(m_parentForm.m_jsrManager)).Id.InstrumentId.ModelName.ToUpper();
            m_prID = ((PulserReceiverBase)(m_parentForm.m_jsrManager)).Id;
            if (model.Contains("DPR650") || m_prID.ToString().Contains("DPR650"))
            {
                m_model = FactoryModel.DPR650;
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant(@"FormFactoryWindow_load didn't recognize the model: " + model);
                return;
            }

            // Operands typed as interfaces are compared by reference, so the timer pause below
            // happens only when the manager returns a different object.
            IPulserReceiver newPr = m_parentForm.m_jsrManager.GetPulserReceiver(m_prID);

            if ((null != m_curPR) && (m_curPR != newPr))
            {
                // The timer is stopped and the calling thread blocks for two intervals (200 ms at
                // the default) before m_curPR is replaced.
                timer1.Enabled = false;
                Thread.Sleep(2*timer1.Interval);
            }

            m_curPR = newPr;
            // An exception from setControlsFromPulser is not caught here; it passes to the caller,
            // such as butSubmitFactoryCode_Click.
            setControlsFromPulser();
           timer1.Enabled = true;

            switch (m_model)
            {
                case FactoryModel.DPR650:
                {
                    // The tab is added once, and only after an accepted code. The Contains check
                    // stops a second add when the instrument changes.
                    if (m_bFactoryCodeAccepted && !tabControlFactory.TabPages.Contains(tabPageDPR650))
                    {
                        tabControlFactory.TabPages.Add(tabPageDPR650);
                    }
                }
                break;
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the leave step for the previous page and then the enter step for the new one.
        /// SelectedIndex is -1 when no tab is selected, and then no enter step runs.
        /// </summary>
        private void tabControlFactory_SelectedIndexChanged(object sender, EventArgs e)
        {
            int newTabIndex = tabControlFactory.SelectedIndex;
            tabPageLeaveByName();
            if (newTabIndex >= 0) { 
                TabPage newTab = tabControlFactory.SelectedTab;
                tabPageEnterByName(newTab.Name);
            }
        }

        private void tabPageStart_enter()
        {
            JSRDotNET_Logger.logstrSignificant("FactoryForm Entered.");
        }
        private void tabPageStart_leave() 
        {

        }

        /// <summary>
        /// Refreshes the controls from the instrument each time this page is shown. A failed read
        /// is logged, which can leave the controls only partly updated.
        /// </summary>
        private void tabPageDPR650_enter()
        {
            JSRDotNET_Logger.logstrSignificant("FactoryForm DPR650 page entered.");
            try
            {
                setControlsFromPulser();
            }
            catch(Exception ex)
            {
                JSRDotNET_Logger.logException(ex, "Exception while setting controls from pulser in Factory screen");
            }

        }

        private void tabPageDPR650_leave()
        {
        }

        /// <summary>
        /// Matches the page by its Name. Unknown names are ignored.
        /// </summary>
        private void tabPageEnterByName(string tabPageName)
        {
            if (tabPageStart.Name == tabPageName)
            {
                tabPageStart_enter();
            }
            else if (tabPageDPR650.Name == tabPageName)
            {
                tabPageDPR650_enter();
            }
            else
            {
                return;
            }
        }

        private void tabPageLeaveByName()
        {
            if (tabPageStart.Name == m_lastActiveTabPageName)
            {
                tabPageDPR650_leave();
            }
            else if (tabPageDPR650.Name == m_lastActiveTabPageName)
            {
                tabPageDPR650_leave();
            }
            else
            {
                // if the active tab is nothing we know about, there is nothing to clean up.
                // This accounts for when we are closing the window, and the active tab has already been
                // destroyed.
                return;
            }
        }

        /// <summary>
        /// Stops the timer before unsubscribing, so no tick or notification reaches the form during
        /// teardown. Any exception ends the method quietly without cancelling the close.
        /// </summary>
        private void FormFactoryWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer1.Enabled = false;
            try
            {
                m_parentForm.m_jsrManager.StatusChangeEventHandler -= handlePulserNotification;
                m_parentForm.m_loggerForm.showFactoryWindow(false);

            }
            catch(Exception)
            {
                return;
            }
        }

        /// <summary>
        /// All three boxes are parsed before anything is sent, so one bad entry sends nothing. The
        /// three values go out as a single array under AttenValues, while display reads them from
        /// RcvrAttenValues indices 1 to 3.
        /// </summary>
        private void butSetAttens_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                try
                {
                    int[] atten = new int[3];
                    atten[0] = Int32.Parse(textBoxAtten2.Text);
                    atten[1] = Int32.Parse(textBoxAtten3.Text);
                    atten[2] = Int32.Parse(textBoxAtten4.Text);
                    m_curPR.SetPulserPropertyValue(CustomSettingName_AttenValues, atten);
                    
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logException(ex, "Exception occurred while trying to set attenuators directly");
                    MessageBox.Show("An Exception of type " + ex.ToString() + " occurred");
                }
            }
        }

        /// <summary>
        /// Skipped while rawHandlePropertyChange holds the ignore flag. Otherwise the index is sent
        /// as the override, with item 8 ("(none)") sent as 255.
        /// </summary>
        private void comboBoxPulserLEDOverride_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_parentForm.m_bIgnoreSelChanges) return;
            if (null != m_curPR)
            {
                int ledOverride = comboBoxPulserLEDOverride.SelectedIndex;
                if(8==ledOverride)
                {
                    ledOverride = 255;
                }
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_PulserLEDOverride, ledOverride);
                }
                catch (Exception ex)
                {
                    // These logger settings are static and stay on after this call, so later log
                    // lines also carry timestamps and thread ids.
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "comboBoxPulserLEDOverride_SelectedIndexChanged()");
                }
            }
        }

        /// <summary>
        /// Fetches the diagnostic voltages as a double array and shows them in a separate,
        /// non-modal window. A failed read or cast is logged and no window opens.
        /// </summary>
        private void butShowDiagnosticVoltages_Click(object sender, EventArgs e)
        {
            double[] diagVoltages = null;
            if(null != m_curPR)
            {
                try
                {
                    diagVoltages = (double[])m_curPR.GetPulserPropertyValue(CustomSettingName_DiagnosticVoltages);
                    FormDiagnosticVoltages form = new FormDiagnosticVoltages(diagVoltages);
                    form.Show();
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "butShowDiagnosticVoltages_Click()");
                }
            }
        }

        private void butXferStatsRefresh_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                try
                {
                    // Each stats array is read as errors, packets, timeouts at indices 0, 1 and 2.
                    // The receiver's stats are read first and then the pulser's. If an array is
                    // too short, the boxes filled before the exception keep their new values.
                    int[] xferStats = (int[])m_curPR.GetPulserPropertyValue(CustomSettingName_xferStats);
                    tbXferStatsNErrors.Text = xferStats[0].ToString();
                    tbXferStatsNPackets.Text = xferStats[1].ToString();
                    tbXferStatsNTimeouts.Text = xferStats[2].ToString();
                    xferStats = (int[])m_curPR.GetPulserPropertyValue(CustomSettingName_RPxferStats);
                    tbRPXferStatsNErrors.Text = xferStats[0].ToString();
                    tbRPXferStatsNPackets.Text = xferStats[1].ToString();
                    tbRPXferStatsNTimeouts.Text = xferStats[2].ToString();
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "butXferStatsRefresh_Click()");
                }
            }
        }

        /// <summary>
        /// Sends the checkbox state each time it changes. There is no ignore-flag test, unlike the
        /// combo handlers.
        /// </summary>
        private void checkBoxAutoClear_CheckedChanged(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_AutoClearStats, checkBoxAutoClear.Checked);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "checkBoxAutoClear_CheckedChanged()");
                }
            }
        }

        /// <summary>
        /// Accepts 0 to 99.9 and scales it to a 16-bit fraction, with the int cast truncating.
        /// Examples: 50 sends 65536*50/100 = 32768, which setControlsFromPulser shows again as
        /// "50.0"; 99.9 sends 65470.
        /// </summary>
        private void butRcvrHVCutoffPercent_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                float val=0;
                try
                {
                    if (float.TryParse(tbRcvrHVCutoffPercent.Text, out val))
                    {
                        if ((val >= 0) && (val <= 99.9f))
                        {
                            m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVCutoff,(int)((65536*val)/100f));
                        }
						else 
						{
							MessageBox.Show("Must be a percentage from 0 to 99.9 percent");
						}
                    }
                    else
                    {
                        MessageBox.Show("Could not parse number: " + tbRcvrHVCutoffPercent.Text);
                    }
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logException(ex,"Exception occurred while attempting write the HV Cutoff Percent");
                    MessageBox.Show("And error occurred while trying to write HV Cutoff Percent. See log for details.","Error Writing Cutoff Percent",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Accepts whole numbers 0 to 255 and sends them unchanged. Anything else shows a message
        /// and sends nothing.
        /// </summary>
        private void butRcvrHVCutoffMaxCount_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                int val = 0;
                try
                {
                    if (int.TryParse(tbRcvrHVCutoffMaxCount.Text, out val))
                    {
                        if ((val >= 0) && (val < 256))
                        {
                            m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVCutoffDelay,val);
                        }
						else 
						{
							MessageBox.Show("Must be a value in the range 0-255");
						}
                    }
                    else
                    {
                        MessageBox.Show("Could not parse number: " + tbRcvrHVCutoffMaxCount.Text);
                    }
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logException(ex,"Exception occurred while attempting write the HV Cutoff Count");
                    MessageBox.Show("And error occurred while trying to write HV Cutoff Count. See log for details.","Error Writing HV Cutoff Count",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The list position is sent as the mode number, 0 "Off" to 5, so reordering the items
        /// changes the value written.
        /// </summary>
        private void mstr_cal_mode_cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_parentForm.m_bIgnoreSelChanges) return;
            if (null != m_curPR)
            {
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_CalModeEnable, mstr_cal_mode_cb.SelectedIndex);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "mstr_cal_mode_cb_SelectedIndexChanged()");
                }
            }
        }
       
        /// <summary>
        /// As with cal mode, the position is the value: 0 is "Off" and 1 is "100 kHz Timing_En".
        /// </summary>
        private void mstr_rp_diag_mode_cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_parentForm.m_bIgnoreSelChanges) return;
            if (null != m_curPR)
            {
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_PulserDiagMode, mstr_rp_diag_mode_cb.SelectedIndex);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "mstr_rp_diag_mode_cb_SelectedIndexChanged()");
                }
            }
        }

        /// <summary>
        /// Writes only when a pulser is present and the text parses. Otherwise it does nothing,
        /// with no message. The value is not range-checked here.
        /// </summary>
        private void butVarGainPulserSet_Click(object sender, EventArgs e)
        {
            int attenVal;
            if((null != m_curPR) && m_curPR.IsPulserPresent && (Int32.TryParse(tbVarPulserAtten.Text,out attenVal)))
            {
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_RPSetAtten, attenVal);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "butVarGainPulserSet_Click()");
                }
            }
        }

        /// <summary>
        /// Packs the two boxes as (first &lt;&lt; 8) + second. No ranges are checked, so a second
        /// value above 255 carries into the first. Example: 1 and 256 pack to 512, which
        /// setControlsFromPulser later shows as 2 and 0.
        /// </summary>
        private void butSetRcvrFineGainControl_Click(object sender, EventArgs e)
        {
            int val1 = 0;
            int val2 = 0;
            int valOut = 0;
            bool bOk = Int32.TryParse(textBoxFineGainVdac1.Text, out val1);
            if (bOk)
            {
                bOk = Int32.TryParse(textBoxFineGainVdac2.Text, out val2);
            }

            if(bOk)
            {
                valOut = (val1 << 8) + val2;
                if (null != m_curPR)
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_Rcvr_FINEGAINVDACS, valOut);
                }
            }
            else
            {
                MessageBox.Show("Error parsing text in fine gain text boxes as integers.");
            }
        }

        /// <summary>
        /// Sends the iteration count through the pulser diag mode property with bit 8 set and the
        /// count in the low byte. Example: 20 sends 0x100|20 = 276. Counts wrap modulo 256, so 300
        /// sends 0x100|44. The box is cleared after a successful write.
        /// </summary>
        private void butSetNFakeOverheatIter_Click(object sender, EventArgs e)
        {
            if (m_parentForm.m_bIgnoreSelChanges) return;
            if (null != m_curPR)
            {
                int val = 0;
                if (!int.TryParse(tbNFakeOverheatIterations.Text, out val))
                {
                    MessageBox.Show("Could not parse number: '"+ tbNFakeOverheatIterations.Text +"'");
                    return;
                }
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_PulserDiagMode, 0x100 | (val & 0xFF));
                    tbNFakeOverheatIterations.Text = String.Empty;
                }
                catch(Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "mstr_rp_diag_mode_cb_SelectedIndexChanged()");
                }
            }
        }

        /// <summary>
        /// Checking the box zeroes the receiver's capture count, so the polled value counts from
        /// the moment polling starts. Unchecking only stops the polling in timer1_Tick.
        /// </summary>
        private void checkBoxPollDieTemp_CheckedChanged(object sender, EventArgs e)
        {
            JSRDotNET_Logger.logstrSignificant("Changing Poll die temp/PC Connection capture glitchs to " + checkBoxPollDieTemp.Checked.ToString());

            if (checkBoxPollDieTemp.Checked)
            {
                if (null != m_curPR)
                {
                    JSRDotNET_Logger.logstrSignificant("Reseting n PC glitch capture count to zero");
                    m_curPR.SetPulserPropertyValue(CustomSettingName_Rcvr_N_PC_Captures, 0);
                }
            }
        }

        /// <summary>
        /// Does two independent jobs on each tick: periodic polling when Poll DieT is checked, and
        /// the HV sweep while a CSV writer is open.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            m_nTimerTicks++;

            // Polling runs when the low four bits of the tick count are zero, i.e. ticks 16, 32,
            // 48 and so on, about every 1.6 s at 100 ms.
            if (((m_nTimerTicks & 0xf) == 0) && checkBoxPollDieTemp.Checked)
            {
                if (null != m_curPR)
                {
                    try
                    {
                        labelRcvrDieTemp.Text = string.Format("Rcvr DieT: {0}° C",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrDieTemp));
                        labelRPDieTemp.Text = string.Format("RP Die T: {0}° C",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_RPDieTemp));
                        label_Rcvr_N_PC_Captures.Text = string.Format("Rcvr_N_PC_Captures: {0}",(int)m_curPR.GetPulserPropertyValue(CustomSettingName_Rcvr_N_PC_Captures));
                        // this was added to update the HV Measurement while in the Factory's DPR650 tab page when Die Temp poll is checked
                        float volts = (float)(m_curPR.HVMeasurement);
                        textBoxHVMeasuredVolts.Text = volts.ToString("0.0");
                        tbHVMeasurement.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAdc).ToString();
                    }
                    catch(Exception ex)
                    {
                        JSRDotNET_Logger.logException(ex,"Exception in polling for Die Temp");
                        // Any read failure clears the checkbox, which ends polling until the user
                        // checks it again.
                        checkBoxPollDieTemp.Checked = false;    // stop polling
                    }
                }
            }

            // A sweep runs only after butCollectHVData_Click has opened the writer and set the
            // endpoints.
            if ((null != m_curPR) && (null != m_streamWriter))
            {
                int mod = m_hvdac_counter++ % 5;
                if (mod == 0)
                {
                    // Theory volts rise in a straight line from 100 V at m_hvdac_start to 475 V at
                    // m_hvdac_end. Example with start 2439 and end 1282: DAC 2000 gives 100 +
                    // (-439)*(375/-1157), about 242.29.
                    float theory = (float)100 + (float)(m_hvdac_current - m_hvdac_start) * ((float)(475 - 100) / (float)(m_hvdac_end - m_hvdac_start));
                    float measurement = (float)(m_curPR.HVMeasurement);
                    float diff = measurement - theory;
                    m_streamWriter.WriteLine(string.Format("{0}, {1}, {2}, {3}, {4}",
                        m_hvdac_current,
                        m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAdc),
                        measurement.ToString("0.00"),
                        theory.ToString("0.00"),
                        diff.ToString("0.00")
                        ));
                    // Each row is written before the DAC steps down one count. The first row is
                    // written on the first tick after the sweep starts, and each later DAC value
                    // is held for five ticks before its row is written.
                    m_hvdac_current--;
                    m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVDac, m_hvdac_current);
                    butCollectHVData.Text = m_hvdac_current.ToString();
                    butCollectHVData.Enabled = false;
                }

                // The sweep ends right after the DAC is set to the end value, so the last row in
                // the file is for end + 1. Closing the writer and re-enabling the button lets a
                // new sweep start.
                if (m_hvdac_current <= m_hvdac_end)
                {
                    m_streamWriter.Close();
                    m_streamWriter = null;
                    m_hvdac_current = 0;
                    butCollectHVData.Text = "Collect";
                    butCollectHVData.Enabled = true;
                }

            }
        }

        /// <summary>
        /// Shows the device's fine attenuation byte on the trackbar with its dB equivalent,
        /// byte*max/255. Example: if the maximum were 20 dB, byte 128 would show "10.04 dB". The
        /// properties must box a byte and a double, or the casts throw.
        /// </summary>
        private void updateFineAttenTrackbar()
        {
            if ((null != m_curPR))
            {

                m_curPR.GetPulserPropertyValue(CustomSettingName_FineAttenuation);
                var tmpbyte = (byte)m_curPR.GetPulserPropertyValue(CustomSettingName_FineAttenuation);
                double runtimeMaxFineAtten = (double)m_curPR.GetPulserPropertyValue(CustomSettingName_FineAttenuationMaxDB);
                float usedmax = (float)((1.0 * (float)tmpbyte * runtimeMaxFineAtten) / 255.0);

                // This assignment raises trackBarFAC_ValueChanged when the value changes, and that
                // handler writes the byte back to the device.
                trackBarFAC.Value = tmpbyte;
                tbFAC_dB.Text = usedmax.ToString("0.00") + @" dB";
            }
        }

        private void trackBarFAC_Scroll(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs for both user and code changes and writes to the device each time; there is no
        /// ignore-flag test. The designer allows up to 256, so the value is clamped to 255 to fit
        /// the byte. Example: 255 shows the full runtime maximum in dB.
        /// </summary>
        private void trackBarFAC_ValueChanged(object sender, EventArgs e)
        {
            int value = trackBarFAC.Value;
            if (value > 255)
            {
                value = 255;
            }
            if ((null != m_curPR))
            {
                double runtimeMaxFineAtten = (double)m_curPR.GetPulserPropertyValue(CustomSettingName_FineAttenuationMaxDB);
                double used = (1.0 * (double)value * runtimeMaxFineAtten) / 255.0;
                m_curPR.SetPulserPropertyValue(CustomSettingName_FineAttenuation, (byte)value);
                tbFAC_dB.Text = used.ToString("0.00") + @" dB";
            }
        }

        /// <summary>
        /// Skipped while rawHandlePropertyChange holds the ignore flag. The button and box are
        /// switched to match the checkbox even when the write fails, because the exception is only
        /// logged.
        /// </summary>
        private void checkBoxHVDroop_CheckedChanged(object sender, EventArgs e)
        {
            if (m_parentForm.m_bIgnoreSelChanges) return;
            if (null != m_curPR)
            {
                try
                {
                    m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVAntiDroopEnable, checkBoxHVDroop.Checked);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "checkBoxHVDroop_CheckedChanged()");
                }
                // With anti-droop on, the DAC button becomes a read and the box is locked. With it
                // off, the button writes the typed value.
                if (checkBoxHVDroop.Checked)
                {
                    butHVDAC_Set.Text = "Get";
                    textBoxSetHVDac.ReadOnly = true;
                }
                else
                {
                    butHVDAC_Set.Text = "Set";
                    textBoxSetHVDac.ReadOnly = false;
                }
            }
        }
        /// <summary>
        /// Starts an HV sweep. It asks for a file, reads the 100 V and 475 V DAC endpoints from the
        /// device, writes the header, sets the DAC to the start value and resets the tick counter;
        /// timer1_Tick does the rest. A StreamWriter opened on an existing path overwrites it. The
        /// button stays disabled until the sweep ends, which prevents a second writer being opened.
        /// </summary>
        private void butCollectHVData_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "txt files (*.csv)|*.csv";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    m_hvdac_start = (int)m_curPR.GetPulserPropertyValue(CustomSettingName_HVDac100v);
                    m_hvdac_end = (int)m_curPR.GetPulserPropertyValue(CustomSettingName_HVDac475v);
                    m_streamWriter = new StreamWriter(dialog.FileName);
                    m_streamWriter.WriteLine("DAC, ADC Value, Volts, Theory Volts, diff");
                    butCollectHVData.Text = m_hvdac_start.ToString();
                    butCollectHVData.Enabled = false;
                    m_hvdac_current = m_hvdac_start;
                    m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVDac, m_hvdac_current);
                    m_hvdac_counter = 0;
                }

            }
        }


        /// <summary>
        /// Decides read or write from the device's current anti-droop setting, not from the
        /// checkbox. With it on, the DAC value is read into the box. With it off, the typed value
        /// is parsed and written, and unparsable text shows a message.
        /// </summary>
        private void butHVDAC_Set_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                bool antiDroop = (bool)(m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVAntiDroopEnable));
                if (antiDroop)
                {
                    try
                    {
                        textBoxSetHVDac.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVDac).ToString();
                    }
                    catch (Exception ex)
                    {
                        JSRDotNET_Logger.IncludeTimestamps = true;
                        JSRDotNET_Logger.IncludeThreadIds = true;
                        JSRDotNET_Logger.logException(ex, "pulser.RcvrHVDac");
                    }
                }
                else
                {
                    int hvdacValue = 0;
                    bool writeToPulserRcvr = int.TryParse(textBoxSetHVDac.Text, out hvdacValue);
                    if (writeToPulserRcvr)
                    {
                        try
                        {
                            m_curPR.SetPulserPropertyValue(CustomSettingName_RcvrHVDac, hvdacValue);
                        }
                        catch (Exception ex)
                        {
                            JSRDotNET_Logger.IncludeTimestamps = true;
                            JSRDotNET_Logger.IncludeThreadIds = true;
                            JSRDotNET_Logger.logException(ex, "pulser.RcvrHVDac");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error could not parse HV Dac value text");
                    }
                }
            }
        }
        /// <summary>
        /// Reads the current HV DAC value into the box, whatever the anti-droop state.
        /// </summary>
        private void butHVDac_Get_Click(object sender, EventArgs e)
        {
            if (null != m_curPR)
            {
                try
                {
                    textBoxSetHVDac.Text = m_curPR.GetPulserPropertyValue(CustomSettingName_RcvrHVDac).ToString();
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.IncludeTimestamps = true;
                    JSRDotNET_Logger.IncludeThreadIds = true;
                    JSRDotNET_Logger.logException(ex, "pulser.HVAntiDroopEnable");
                }
            }
        }
        /// <summary>
        /// Parses the first four comma-separated fields as hex into barr[iStartIndex] to
        /// barr[iStartIndex+3], after checking there are at least nbytes fields. Base-16 conversion
        /// accepts a "0x" prefix, so "0x01, 0xab, 10, ff" gives 1, 171, 16, 255. It returns false
        /// for too few fields or any parse or index error. Bytes stored before a failure stay in
        /// barr.
        /// </summary>
        private bool lineToBytes(string line, int nbytes, int iStartIndex, byte[] barr)
        {
            bool b = false;
            string[] splits = line.Split(',');
            b = (splits.Length >= nbytes);
            if(b)
            {
                try
                {
                    // The byte cast keeps only the low eight bits, so "1ff" (511) is stored as
                    // 255.
                    barr[iStartIndex] = (Byte)Convert.ToInt32(splits[0].Trim(), 16);
                    barr[iStartIndex + 1] = (Byte)Convert.ToInt32(splits[1].Trim(), 16);
                    barr[iStartIndex + 2] = (Byte)Convert.ToInt32(splits[2].Trim(), 16);
                    barr[iStartIndex + 3] = (Byte)Convert.ToInt32(splits[3].Trim(), 16);
                }
                catch (Exception)
                {
                    b = false;
                }
            }
            return b;
        }
    }
}
