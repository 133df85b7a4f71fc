/*
 * Models one channel of a DPR650 pulser/receiver reached through a USB HID device, with
 * custom-setting key names, calibration limits and per-channel state. The internal constructor
 * stores the library, parent device and identity, then calls initializeReceiver. That method reads
 * calibration bytes and the HV table from receiver EEPROM, checks the EEPROM checksum, and reads
 * the EEPROM JSON section, which is either applied through setPropertyInfo or causes a throw or
 * log. If a pulser is present the constructor then runs pulser attach initialization, and it
 * finally clamps Gain to GainMin..GainMax. Helpers derive a PRF ceiling from pulse energy and
 * build the name/value info array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValroLio;
using System.ComponentModel.Design.Serialization;
using Newtonsoft.Json;
using System.Threading;

namespace ObdeFen
{
    public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
    {
        #region Custom Settings
        /// <summary>
        /// Each constant's string value, not its field name, is the key used for the custom
        /// setting, so renaming a field is harmless but changing a string changes the key.
        /// </summary>
        public const string CustomSettingName_CustomGetRelay = "CustomGetRelay";
        public const string CustomSettingName_RcvrJsonStatus = "RcvrJsonStatus";
        public const string CustomSettingName_RPJsonStatus = "RPJsonStatus";

        public const string CustomSettingName_TriggerSenseLevel = "TriggerSenseLevel";
        public const string CustomSettingName_TriggerSenseLevelMin = "TriggerSenseLevelMin";
        public const string CustomSettingName_TriggerSenseLevelMax = "TriggerSenseLevelMax";

        public const string CustomSettingName_PulserId = "PulserId";
        public const string CustomSettingName_ReceiverId = "ReceiverId";
        public const string CustomSettingName_Temperature = "Temperature";
        public const string CustomSettingName_BridgePulseWidth = "BridgePulseWidth";    // ns
        public const string CustomSettingName_BridgePulseWidthMin = "BridgePulseWidthMin";    // ns
        public const string CustomSettingName_BridgePulseWidthMax = "BridgePulseWidthMax";    // ns
        public const string CustomSettingName_RecvSwitchWidth = "RecvSwitchWidth";  // ns
        public const string CustomSettingName_RecvSwitchWidthMin = "RecvSwitchWidthMin";  // ns
        public const string CustomSettingName_RecvSwitchWidthMax = "RecvSwitchWidthMax";  // ns
        public const string CustomSettingName_GainBoost = "GainBoost";
        public const string CustomSettingName_GainBoostMin = "GainBoostMin";
        public const string CustomSettingName_GainBoostMax = "GainBoostMax";
        public const string CustomSettingName_CalModeEnable = "CalModeEnable";
        public const string CustomSettingName_PulserDiagMode = "PulserDiagMode";
        public const string CustomSettingName_CalModeEnableMin = "CalModeEnableMin";
        public const string CustomSettingName_CalModeEnableMax = "CalModeEnableMax";
        public const string CustomSettingName_AttenValues = "AttenValues";
        public const string CustomSettingName_RPGainCal = "RPGainCal";
        public const string CustomSettingName_RPGainCalMin = "RPGainCalMin";
        public const string CustomSettingName_RPGainCalMax = "RPGainCalMax";
        public const string CustomSettingName_MaxTrailingAtten = "MaxTrailingAtten";
        public const string CustomSettingName_MaxTrailingAttenMin = "MaxTrailingAttenMin";
        public const string CustomSettingName_MaxTrailingAttenMax = "MaxTrailingAttenMax";
        public const string CustomSettingName_Model = "Model";
        public const string CustomSettingName_PulserTriggerOutputEnable = "PulserTriggerOutputEnable";
        public const string CustomSettingName_LEDConfiguration = "LEDConfiguration";
        public const string CustomSettingName_BridgeCntlWidth = "BridgeCntlWidth";
        public const string CustomSettingName_SwitchCntlWidth = "SwitchCntlWidth";
        public const string CustomSettingName_FactoryModeEnabled = "FactoryModeEnabled";
        public const string CustomSettingName_FactoryCode = "FactoryCode";
        public const string CustomSettingName_FactoryCodeMin = "FactoryCodeMin";
        public const string CustomSettingName_FactoryCodeMax = "FactoryCodeMax";
        public const string CustomSettingName_BootloaderEnable = "BootloaderEnable";
        public const string CustomSettingName_ProductSerialNumber = "ProductSerialNumber";
        public const string CustomSettingName_ExtraSettings = "ExtraSettings";
        public const string CustomSettingName_IsPulserPresent = "IsPulserPresent";
        public const string CustomSettingName_PulserLEDOverride = "PulserLEDOverride";
        public const string CustomSettingName_RPSetAtten = "RPSetAtten";
        public const string CustomSettingName_xferStats = "xferStats";
        public const string CustomSettingName_RPxferStats = "RPxferStats";
        public const string CustomSettingName_AutoClearStats = "AutoClearStats";
        public const string CustomSettingName_DiagnosticVoltages = "DiagnosticVoltages";
        public const string CustomSettingName_MinRcvrGain = "MinRcvrGain";
        public const string CustomSettingName_MaxRcvrGain = "MaxRcvrGain";
        public const string CustomSettingName_RcvrGainVariance = "RcvrGainVariance";
        public const string CustomSettingName_MinPulserGain = "MinPulserGain";
        public const string CustomSettingName_MaxPulserGain = "MaxPulserGain";
        public const string CustomSettingName_PulserGainVariance = "PulserGainVariance";
        public const string CustomSettingName_RcvrAttenValues = "RcvrAttenValues";
        public const string CustomSettingName_RcvrHVDac = "RcvrHVDac";
        public const string CustomSettingName_RcvrHVAntiDroopEnable = "RcvrHVAntiDroopEnable";
        public const string CustomSettingName_RcvrHVAdc = "RcvrHVAdc";
        public const string CustomSettingName_RcvrEepromCksum = "RcvrEepromCksum";
        public const string CustomSettingName_RPDieTemp = "RPDieTemp";
        public const string CustomSettingName_RcvrDieTemp = "RcvrDieTemp";
        public const string CustomSettingName_RcvrHVSupplyTemp = "RcvrHVSupplyTemp";
        public const string CustomSettingName_PlsrConnDiag = "RcvrPlsrConnDiag";
        public const string CustomSettingName_RcvrResetRemotePulser = "RcvrResetRemotePulser";
        public const string CustomSettingName_RcvrReset = "RcvrReset";
        public const string CustomSettingName_Rcvr_N_PC_Captures = "Rcvr_N_PC_Captures";
        public const string CustomSettingName_Rcvr_FINEGAINVDACS = "Rcvr_FINEGAINVDACS";
        public const string CustomSettingName_PulserEnergyCapacitorValues = "PulserEnergyCapacitorValues";
        public const string CustomSettingName_PulserMaximumPowerDissipation = "MaximumPowerDissipation";
        public const string CustomSettingName_PulserMaxPRFs = "MaxPRFs";

        /// <summary>
        /// The HV cutoff keys form a group; note that CustomSettingName_RcvrHVCutoffDelay carries
        /// the key "RcvrHVCutoffCount".
        /// </summary>
        public const string CustomSettingName_RcvrHVCutoff = "RcvrHVCutoff";
        public const string CustomSettingName_RcvrHVAmpsCutoff = "RcvrHVAmpsCutoff";
        public const string CustomSettingName_RcvrHVCutoffDelay = "RcvrHVCutoffCount";


        public const string CustomSettingName_FineAttenuation = "FineAttenuation";
        public const string CustomSettingName_FineAttenuationMaxDB = "FineAttenuationMaxDB";
        public const string CustomSettingName_FineAttenMidpointCorrection = "FineAttenMidpointCorrection";
        public const string CustomSettingName_HVDac100v = "HVDac100v";
        public const string CustomSettingName_HVDac475v = "HVDac475v";
        public const string CustomSettingName_COSINE_TEST = "CONSINE_TEST";
        public const string CustomSettingName_HVLUT_CMPRS = "HVLUT_CMPRS";
        public const string CustomSettingName_HVLUT_CHECK = "HVLUT_CHECK";
        public const string CustomSettingName_HVDAC_Correction = "HVDAC_Correction";

        /// <summary>
        /// Initial receiver HV limits, in volts, which seed both m_HVSupplyMax/m_HVSupplyMin and
        /// their receiver-only copies.
        /// </summary>
        internal const double DEFAULT_RECEIVER_HV_MAX = 475.0;
        internal const double DEFAULT_RECEIVER_HV_MIN = 100.0;

        /// <summary>
        /// The calibration grid spans 100 to 475 volts in 25-volt steps: 100 + 15 * 25 = 475 gives
        /// 16 points, matching NUM_HV_CAL_VOLTAGES.
        /// </summary>
        public const int HV_CAL_VOLTS_MIN = 100;
        public const int HV_CAL_VOLTS_MAX = 475;
        /// <summary>
        /// Sizes the HV table read in initializeReceiver, at 2 bytes per point or 32 bytes,
        /// starting at EEPROM offset 1992; 1992 + 32 = 2024 is where the 24-byte EEPROM values
        /// block begins.
        /// </summary>
        public const int NUM_HV_CAL_VOLTAGES = 16;
        public const int VOLTS_BETWEEN_CAL_VOLTAGES = 25;

        /// <summary>
        /// Both pulser gain defaults are 0.0, so the pulser gain range starts empty until other
        /// values are assigned.
        /// </summary>
        internal const double DEFAULT_PULSER_GAIN_MIN = 0.0;
        internal const double DEFAULT_PULSER_GAIN_MAX = 0.0;
        /// <summary>
        /// Used for every entry of m_pulserMaxPRFs, so each pulse-energy index starts with a 50000
        /// PRF ceiling.
        /// </summary>
        internal const double DEFAULT_PRF_MAX = 50000.0;

        internal const double PULSERPOWERLIMIT_DROOPTHRESHOLD = 4.5;

        /// <summary>
        /// With a 20 ms loop interval and a 500 ms total wait, 500 / 20 = 25 intervals fit in the
        /// wait time.
        /// </summary>
        public const int MSEC_PULSER_ATTACH_THREAD_LOOP_INTERVAL = 20;
        public const int MSEC_PULSER_ATTACH_TOTAL_WAIT_TIME = 500;

        #endregion Custom Settings


        /// <summary>
        /// Applies the checks in order (blank, longer than 2 characters, leading space, isAthruZ)
        /// and stops at the first one that fails, which sets strErrMsg. For example "A" passes,
        /// "ABC" fails on length and " A" fails on the leading space. A valid value returns true
        /// with an empty message. A null string throws on Length.
        /// </summary>
        private bool validateHWRev(bool bIsRP, string strHWRev, out string strErrMsg)
        {
            bool b = true;
            strErrMsg = string.Empty;

            if (0 == strHWRev.Length)
            {
                b = false;
                strErrMsg = string.Format("{0} hwRev Rejected because blank", bIsRP ? "Pulser" : "Rcvr", strHWRev);
            }
            else if (2 < strHWRev.Length)
            {
                b = false;
                strErrMsg = string.Format("{0} hwRev Rejected because more than 2 characters.", bIsRP ? "Pulser" : "Rcvr", strHWRev);
            }
            else if (true == strHWRev.StartsWith(" "))
            {
                b = false;
                strErrMsg = string.Format("{0} hwRev rejected because '{1}' starts with a space", bIsRP ? "Pulser" : "Rcvr", strHWRev);
            }
            else if (false == isAthruZ(strHWRev))
            {
                b = false;
                strErrMsg = string.Format("{0} hwRev rejected because '{1}' contains an illegal character", bIsRP ? "Pulser" : "Rcvr", strHWRev);
            }

            return b;
        }


        /// <summary>
        /// Holds the receiver EEPROM values that initializeReceiver parses from 24 bytes; a bad
        /// checksum replaces it with a default instance.
        /// </summary>
        public EEPROM_Values m_eepromValues = new EEPROM_Values();
        public RP_EEPROM_Values m_rpEepromValues = new RP_EEPROM_Values();

        protected int m_iJsrSimpleChannelIndex = -1;

        int m_iEEPromSize = -1;

        string m_strWorkOrder = string.Empty;
        string m_strProductSerialNum = string.Empty;
        string m_strTopPCARev = string.Empty;
        string m_strTopPCASerialNum = string.Empty;
        string m_strBoardRev = string.Empty;
        string m_strMainBoardSerialNum = string.Empty;
        string m_strPulserRev = string.Empty;
        string m_strPulserSerialNum = string.Empty;
        string m_strModel = string.Empty;
        string m_strPulserModel = string.Empty;

        string m_strRcvrSerialNum = string.Empty;
        string m_strRPSerialNum = string.Empty;

        string m_strUnitSerialNum = string.Empty;
        string m_strUnitModelNum = string.Empty; // Smart Receiver "Pulser 650 dual", PlusS
        string m_strRPHWRev = string.Empty;
        string m_strRcvrHWRev = string.Empty;

        int m_iDesiredLEDConfig = 3;     // 0=off, 1=red led only, 2=green led only, 3=both

        double m_fHV_FB_threshold = 1.55; // feedback threshold voltage (V)  (as reach non-adjustable threshold  above max, [at that point] give error)

        internal int m_pulserAtten = -1;
        internal int m_oldPulserAtten = -1;


        /// <summary>
        /// Both stay UNKNOWN until the matching EEPROM JSON read runs; initializeReceiver sets the
        /// receiver result.
        /// </summary>
        public EEPROM_RESULT m_eeResultRcvrJson = EEPROM_RESULT.UNKNOWN;
        public EEPROM_RESULT m_eeResultRPJson = EEPROM_RESULT.UNKNOWN;

        PulserReceiverState m_State = PulserReceiverState.INITIALIZING;
        bool m_LEDBlinkModeIndexSupported = true;
        int m_LEDBlinkModeIndexMax = 1;
        string[] m_LEDBlinkModeValues = new string[] { "On", "Blink" };
        bool m_GainSupported = true;
        /// <summary>
        /// Initial receiver gain range and step: -20 to 62 in steps of 0.5 gives 82 / 0.5 = 164
        /// steps, or 165 values.
        /// </summary>
        double m_MinRcvrGain = -20.0f;
        double m_MaxRcvrGain = 62.0f;
        double m_GainStepSize = 0.50f;
        bool m_GainStepSizeSupported = true;

        double m_RcvrGainVariance = 0.0f;
        double m_MinPulserGain = DEFAULT_PULSER_GAIN_MIN;
        double m_MaxPulserGain = DEFAULT_PULSER_GAIN_MAX;
        double m_PulserGainVariance = 0.0f;

        double[] m_GainValues = new double[1];
        bool m_GainIndexSupported;
        int m_GainIndexMax;

        bool m_ReceiverModeEchoSupported = true;
        bool m_ReceiverModeThruSupported = true;
        bool m_ReceiverModeBothSupported = false;
        string m_strReceiverModel = "DPR650 Receiver Model";
        string m_receiverFirmwareVersion = string.Empty;
        bool m_LowPassFilterIndexSupported = true;
        int m_LowPassFilterIndexMax = 5;
        /// <summary>
        /// Six filter values match an index max of 5, and the identity remap leaves index 0..5
        /// unchanged.
        /// </summary>
        double[] m_LowPassFilterValues = new double[] { 100, 300, 500, 501, 502, 503 };
        int[] m_arrLPFIndexRemap = new int[] { 0, 1, 2, 3, 4, 5 };
        bool m_HighPassFilterIndexSupported = true;
        int m_HighPassFilterIndexMax = 5;
        /// <summary>
        /// The high-pass list also has six values, for an index max of 5, with an identity remap.
        /// </summary>
        double[] m_HighPassFilterValues = new double[] { 100, 300, 500, 500, 500,500 };
        int[] m_arrHPFIndexRemap = new int[] { 0, 1, 2, 3, 4, 5 };

        bool m_TriggerEdgePolaritySupported = false;
        
        bool m_PulseRepetitionFrequencySupported = true;
        /// <summary>
        /// recalculateMaxPRF starts from this receiver ceiling, and returns it whenever no pulser
        /// is present or no pulser limit applies.
        /// </summary>
        double m_RcvrPulseRepetitionFrequencyMax = 50000;
        double m_PulseRepetitionFrequencyMax = 50000;
        double m_PulseRepetitionFrequencyMin = 100;

        double[] m_PulseRepetitionFrequencyValues = new double[] { 100 };
        bool m_PulseRepetitionFrequencyIndexSupported;
        int m_PulseRepetitionFrequencyIndexMax;
        int m_PulseRepetitionFrequencyNumerator = 2000000;

        double m_HVSupply;
        /// <summary>
        /// Each HV limit has a receiver-only copy; initializeReceiver copies m_HVSupplyMax into
        /// m_RcvrHVSupplyMax after the receiver JSON is applied.
        /// </summary>
        double m_HVSupplyMax = DEFAULT_RECEIVER_HV_MAX;
        double m_RcvrHVSupplyMax = DEFAULT_RECEIVER_HV_MAX;
        double m_HVSupplyMin = DEFAULT_RECEIVER_HV_MIN;
        double m_RcvrHVSupplyMin = DEFAULT_RECEIVER_HV_MIN;
        double[] m_HVSupplyValues = new double[1];
        bool m_HVSupplySupported = true;
        bool m_HVSupplyIndexSupported;
        int m_HVSupplyIndexMax;

        /// <summary>
        /// Indexes both m_pulserMaxPRFs and m_pulserEnergyCapacitorValues; recalculateMaxPRF checks
        /// it against each array length before use.
        /// </summary>
        int m_idxPulseEnergy;

        bool m_DampingIndexSupported = true;
        /// <summary>
        /// One capacitor value per pulse-energy index (normal, high). recalculateMaxPRF scales it
        /// by 1e-12 and multiplies by HV squared to get energy per pulse.
        /// </summary>
        double[] m_pulserEnergyCapacitorValues = new double[] { 47, 147 };
        double m_pulserMaximumPowerDissipation = 4.0;
        double[] m_pulserMaxPRFs = new double[] { DEFAULT_PRF_MAX, DEFAULT_PRF_MAX };

        int m_DampingIndexMax = 3;
        /// <summary>
        /// Four damping values, matching m_DampingIndexMax of 3.
        /// </summary>
        double[] m_DampingValues = new double[] { 177, 57, 37, 27 };
        bool m_PulseEnergyIndexSupported = true;
        int m_PulseEnergyIndexMax = 1;
        string[] m_PulseEnergyValueNames = new string[] { "normal", "high" };
        bool m_TriggerSourceExternalSupported = true;
        bool m_TriggerSourceInternalSupported = true;
        bool m_TriggerSourceSlaveSupported = true;
        double m_MaxFrequency = 500;
        bool m_TriggerImpedanceSupported = true;
        bool m_PulserTriggerCountSupported = true;
        /// <summary>
        /// Set to a new random value for each instance when it is constructed.
        /// </summary>
        int m_iFactoryCode = new Random().Next();

        bool m_PulserImpedanceSupported = false;
        bool m_HVSupplyEnableSupported = true;
        bool m_bLocalCopyOfHVSupplyEnable = false;
        bool m_bFactoryMode = false;
        int m_bTemperatureCount = 0;

        string[] m_jsonPropNamesSet = new string[] { };       /* property names whose values are being changed */
        string m_strLastParsedPropertyName = "(unknown)";           /* property name of value currently being parsed */

        #region Private Methods
        /// <summary>
        /// Being private, this constructor keeps outside code from creating an instance without a
        /// library, parent device and identity.
        /// </summary>
        private DPR650_JSRHidPulserReceiver()
        {
        }
        #endregion Private Methods

        /// <summary>
        /// The body runs only while the constructor is still running (m_bConstructorFinished false)
        /// or when FactoryModeEnabled is true; otherwise the call does nothing. It needs m_lib,
        /// m_parentUsbDevice and m_prId already set, and it replaces m_dpr650Json and
        /// m_eepromValues on every run.
        /// </summary>
        public void initializeReceiver()
        {
            if (false == m_bConstructorFinished || true == FactoryModeEnabled)
            {
                string strJsonErrorMsg = string.Empty;

                // A fresh JSON object makes sure properties from an earlier run are not applied
                // again.
                m_dpr650Json = new DPR650Json();

                m_bAutoClearStats = false;
                m_State = PulserReceiverState.READY;
                // Emptying the model lists makes readPulserFixedInfo report "Unknown" for both
                // models until they are filled.
                m_receiverModels = new string[] { };
                m_pulserModels = new string[] { };


                // Reads the 24-byte calibration block at EEPROM offset 2024, just after the
                // 32-byte HV table.
                byte[] arrByte = new byte[sizeof(byte) * 24];
                JSRDotNET_Logger.logstrSignificant(string.Format("{0} reading EEPROM bytes", this.Id.ToString()));

                readRcvrEEPromBytes(2024, arrByte);

                m_eepromValues.fromBytes(arrByte);

                JSRDotNET_Logger.logstrSignificant(string.Format("{0} EEPROM VALUES", this.Id.ToString()));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hvdac_100v  : {0}", m_eepromValues.eep_hv_dac_100v));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hvdac_475v  : {0}", m_eepromValues.eep_hv_dac_475v));

                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hv adc 100v : {0}", m_eepromValues.eep_hv_adc_100v));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hv adc 475v : {0}", m_eepromValues.eep_hv_adc_475v));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM gain Cal state 2&3: {0:0.000}", m_eepromValues.GainCalStage2and3));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPRIM gain Cal stage 4  : {0:0.000}", m_eepromValues.GainCalStage4));

                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM fineGainMaxAttenLo: {0}", m_eepromValues.fineGainMaxAttenLo));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM fineGainMaxAttenHi: {0}", m_eepromValues.fineGainMaxAttenHi));
                // The two bytes form an 8.8 fixed-point value: hi = 12 and lo = 128 give (3072 +
                // 128) / 256 = 12.5 dB.
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM fineGainMaxAtten  : {0} dB", ((m_eepromValues.fineGainMaxAttenHi << 8) + m_eepromValues.fineGainMaxAttenLo) / 256.0));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hv Slope Cal      : {0}", m_eepromValues.fineGainMidpointCorrect));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM hwRev       : {0}", m_eepromValues.hwRev));
                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM serial num  : {0}", m_eepromValues.SerialNum));

                JSRDotNET_Logger.logstrSignificant(string.Format("RCVR EEPROM bootflag    : 0x{0:x02}", m_eepromValues.bootflag));

                // The hardware revision and serial number are saved as strings before the checksum
                // switch, because a bad checksum replaces m_eepromValues and restores these two
                // fields from the saved copies.
                m_strRcvrHWRev = HWRevEncoding.ByteToString(m_eepromValues. hwRev);
                m_strRcvrSerialNum = m_eepromValues.SerialNum;

                // Read HV fixed dac table
                arrByte = new byte[sizeof(byte) * NUM_HV_CAL_VOLTAGES * 2];
                int[] arrHVAdcTable = new int[NUM_HV_CAL_VOLTAGES];
                readRcvrEEPromBytes(1992, arrByte);
                for (int i = 0; i < NUM_HV_CAL_VOLTAGES; i++)
                {
                    // Each entry is a little-endian 16-bit value: bytes 0x34, 0x12 give 0x34 +
                    // (0x12 << 8) = 0x1234 = 4660.
                    arrHVAdcTable[i] = arrByte[i * 2] + (arrByte[i * 2 + 1] << 8);
                }
                JSRDotNET_Logger.logstrSignificant("HV Dac offset table.");
                JSRDotNET_Logger.logstrSignificant(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}",
                    arrHVAdcTable[0], arrHVAdcTable[1], arrHVAdcTable[2], arrHVAdcTable[3],
                    arrHVAdcTable[4], arrHVAdcTable[5], arrHVAdcTable[6], arrHVAdcTable[7]));

                JSRDotNET_Logger.logstrSignificant(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}",
                    arrHVAdcTable[8], arrHVAdcTable[9], arrHVAdcTable[10], arrHVAdcTable[11],
                    arrHVAdcTable[12], arrHVAdcTable[13], arrHVAdcTable[14], arrHVAdcTable[15]));

                // A status of 0 means a bad checksum and triggers a fall back to default values; 1
                // keeps the values as read. Any other status is only logged, and the values are
                // kept.
                switch (RcvrEepromCksum)
                {
                    case 0:
                        JSRDotNET_Logger.logException("Error!   Invalid EEPROM settings checksum.  Using defaults for settings temporarily");
                        m_eepromValues = new EEPROM_Values();
                        // strJsonErrorMsg receives any message from this conversion, and the JSON
                        // read that follows overwrites it.
                        m_eepromValues.hwRev = HWRevEncoding.StringToByte(m_strRcvrHWRev, out strJsonErrorMsg);
                        m_eepromValues.SerialNum = m_strRcvrSerialNum;
                        break;
                    case 1:
                        JSRDotNET_Logger.logstrSignificant("EEPROM Checksum OK.  Using settings as read.");
                        break;
                    default:
                        JSRDotNET_Logger.logException("Unexpected status code for RcvrEepromCksum: " + RcvrEepromCksum);
                        break;
                }
                
                // Read EEPROM JSON section from EEPROM
                m_eeResultRcvrJson = readEEPromJsonData(false, out strJsonErrorMsg, null);
                // A failure is logged here; whether it is fatal is decided by the two blocks that
                // follow.
                if (EEPROM_RESULT.SUCCESS != m_eeResultRcvrJson)
                {
                    JSRDotNET_Logger.logstrSignificant(string.Format("!!!!!ERROR: JSON Err on Rcvr. type {0}  msg: {1}", m_eeResultRcvrJson.ToString(), strJsonErrorMsg));
                }

                // This throws only on results other than SUCCESS, EEPROM_CONTENT_ERROR and
                // PARSE_FAILURE, and only when corrupted EEPROM is not allowed; content and parse
                // errors are handled by the next block instead.
                if ( (EEPROM_RESULT.EEPROM_CONTENT_ERROR != m_eeResultRcvrJson) &&
                     (EEPROM_RESULT.PARSE_FAILURE != m_eeResultRcvrJson) &&
                     (EEPROM_RESULT.SUCCESS != m_eeResultRcvrJson) &&
                     (false == m_lib.AllowCorruptedEEProm))
                {
                    m_State = PulserReceiverState.ERROR;
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RECEIVER_FAILED_TO_READ_EEPROM, "Error in JSRHidPulserReceiver Constructor: Could not read EEPROM data: " + m_eeResultRcvrJson.ToString());
                }

                // When a content or parse error is tolerated, the receiver JSON is not applied,
                // and m_RcvrHVSupplyMax keeps its earlier value. The else branch runs for SUCCESS,
                // and also for any other result that got past the throw because
                // AllowCorruptedEEProm is set. In both of those cases the parsed properties are
                // applied.
                if ((EEPROM_RESULT.EEPROM_CONTENT_ERROR == m_eeResultRcvrJson) ||
                     (EEPROM_RESULT.PARSE_FAILURE == m_eeResultRcvrJson))
                {
                    if (false == m_lib.AllowHardcodedJson)
                    {
                        m_State = PulserReceiverState.ERROR;
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RECEIVER_HAD_MISSING_INVALID_JSON, "Error in JSRHidPulserReceiver Constructor: JSON Data missing from EEProm." + m_eeResultRcvrJson.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logException(string.Format("Problem with JSON data on RCVR board: {0}", strJsonErrorMsg));
                    }
                }
                else
                {
                    setPropertyInfoFromRcvrJson();
                    // Saves the JSON-derived maximum as the receiver's own limit, so later changes
                    // to m_HVSupplyMax leave it unchanged.
                    m_RcvrHVSupplyMax = m_HVSupplyMax;
                }


                // Sends the current m_rcvrState to the device; on the first run this is the new
                // RCVRSTATE made in the constructor.
                m_parentUsbDevice.do_RECVSTATE_transaction(m_bIsPrimary, m_rcvrState);
                // The getter is called only for its effect; the returned value is discarded.
                var temp = DiagnosticVoltages;

                JSRDotNET_Logger.logstrSignificant(string.Format("MinPulserGain: {0} MaxPulserGain: {1}", MinPulserGain, MaxPulserGain)); // at startup

                JSRDotNET_Logger.logstrSignificant(string.Format("MinRcvrGain: {0} MaxRcvrGain: {1}", MinRcvrGain, MaxRcvrGain)); // at startup

                JSRDotNET_Logger.logstrSignificant(string.Format("GainMin: {0} GainMax: {1}", GainMin, GainMax)); // at startup
            }
        }

        /// <summary>
        /// The order matters: the library, device and identity must be stored, and
        /// m_bConstructorFinished cleared, before initializeReceiver runs, because it uses them and
        /// is gated by the flag. m_rpJson is created here rather than in initializeReceiver, so
        /// rerunning initializeReceiver in factory mode keeps the pulser JSON object.
        /// </summary>
        internal DPR650_JSRHidPulserReceiver(ZALRAVEXDotNET_Dpr650 library, UsbHidDevice parentDevice, IPulserReceiverIdentity prId)
        {
            m_bConstructorFinished = false;
            m_lib = library;
            m_parentUsbDevice = parentDevice;
            m_prId = prId;
            m_rpJson = new DPR650Json();
            m_rcvrState = new RCVRSTATE();
            m_oldRcvrState = new RCVRSTATE();

            // Channel index 0 is the primary channel; PulserState logs it as "Primary" and every
            // other index as "Secondary".
            m_bIsPrimary = (prId.PulserReceiverIndex == 0);
            // Starts with no pulser present; IsPulserPresent is checked only after
            // initializeReceiver has run.
            m_pulserState = PulserInitState.NO_PULSER_PRESENT;

            initializeReceiver();

            if (true == this.IsPulserPresent)
            {
                handlePulserAttachInitialization();
            }

            // Clamps Gain after initialization, which may have changed the limits: Gain 70 with
            // GainMax 62 becomes 62. This runs while m_bConstructorFinished is still false.
            if (Gain > GainMax)
            {
                Gain = GainMax;
            }
            if (Gain < GainMin)
            {
                Gain = GainMin;
            }

            m_bConstructorFinished = true;
        }


        #region Internal Support Methods
        /// <summary>
        /// The getter reads without a lock. The setter logs any change before taking lock(this),
        /// then compares and assigns again inside the lock. As a result, two setters racing each
        /// other can both log a change that only one of them makes.
        /// </summary>
        internal PulserInitState PulserState
        {
            get
            {
                return m_pulserState;
            }
            set
            {
                string strChannel;

                if (value != m_pulserState)
                {
                    strChannel = (0 == this.Id.PulserReceiverIndex) ? "Primary" : "Secondary";
                    JSRDotNET_Logger.logstrSignificant(string.Format("Channel {0} Changing Remote Pulser ({1}) State from {2} to {3}", strChannel, this.PulserSerialNum, m_pulserState.ToString(), value.ToString()));
                }

                lock (this)
                {
                    if (value != m_pulserState)
                    {
                        m_pulserState = value;
                    }
                }
            }
        }

        /// <summary>
        /// Passes each key/value pair of the receiver JSON to setPropertyInfo, then logs the length
        /// of m_jsonPropNamesSet next to the total number of keys.
        /// </summary>
        private void setPropertyInfoFromRcvrJson()
        {
            string strValue;

            foreach (string strName in m_dpr650Json.m_dict_properties.Keys)
            {
                strValue = m_dpr650Json.m_dict_properties[strName];
                setPropertyInfo(strName, strValue);
            }
            JSRDotNET_Logger.logstrSignificant(string.Format("Read and recognized {0} JSON Rcvr Properties out of {1}", m_jsonPropNamesSet.Length, m_dpr650Json.m_dict_properties.Keys.Count));
        }

        /// <summary>
        /// Same pass over the pulser JSON, logging each name but no summary count.
        /// </summary>
        private void setPropertyInfoFromRPJson()
        {
            string strValue;

            foreach (string strName in m_rpJson.m_dict_properties.Keys)
            {
                strValue = m_rpJson.m_dict_properties[strName];
                setPropertyInfo(strName, strValue);
                JSRDotNET_Logger.logstrSignificant("Setting RP Json Property: " + strName);
            }
        }

        /// <summary>
        /// Worked example with a pulser present: index 0, capacitor value 47 and HV 400 give 1e-12
        /// * 47 * 160000 = 7.52e-6 per pulse. Because that exceeds 1e-6, the PRF becomes 4.0 /
        /// 7.52e-6 ≈ 531915, which is then capped at m_pulserMaxPRFs[0] = 50000. If the energy per
        /// pulse is 1e-6 or less, or the index is out of range, the receiver maximum is used, still
        /// capped by upperLimit.
        /// </summary>
        private double recalculateMaxPRF()
        {
            double upperLimit = m_RcvrPulseRepetitionFrequencyMax;
            double newMaxPulserPRF = m_RcvrPulseRepetitionFrequencyMax;

            if (true == IsPulserPresent)
            {
                if (m_idxPulseEnergy < m_pulserMaxPRFs.Length)
                {
                    upperLimit = m_pulserMaxPRFs[m_idxPulseEnergy];
                    JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF PulserPresent so PRF upperLimit = {0}", upperLimit));
                }
                if (m_idxPulseEnergy < m_pulserEnergyCapacitorValues.Length)
                {
                    double energyPerPulse = 1e-12 * m_pulserEnergyCapacitorValues[m_idxPulseEnergy] * m_HVSupply * m_HVSupply;
                    JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF CapVal {0:#.##E+0} HVSupply: {1} E_perPulse: {2:#.##E+0} MaxPwrDiss: {3}",
                        m_pulserEnergyCapacitorValues[m_idxPulseEnergy], m_HVSupply, energyPerPulse, m_pulserMaximumPowerDissipation));
                    // Below this threshold no power-based limit is computed, which avoids dividing
                    // by a tiny or zero energy, for example when HV is 0.
                    if (energyPerPulse > 1e-06)
                    {
                        newMaxPulserPRF = m_pulserMaximumPowerDissipation / energyPerPulse;
                        JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF newMaxPulserPRF: {0}", newMaxPulserPRF));
                    }
                }
            }
            else
            {
                // Logs before the assignment; the logged value is the same, because
                // newMaxPulserPRF was already initialized to the receiver maximum.
                JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF Pulser Not Present so newMaxPulserPRF = {0}", newMaxPulserPRF));
                newMaxPulserPRF = m_RcvrPulseRepetitionFrequencyMax;
            }

            if (newMaxPulserPRF > upperLimit)
            {
                JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF newMaxPulserPRF {0} is > than upperLimit {1} so using upper Limit", newMaxPulserPRF, upperLimit));
                newMaxPulserPRF = upperLimit;
            }

            JSRDotNET_Logger.logstrSignificant(string.Format("recalculateMaxPRF Finished. Returning newMaxPulserPRF: {0}", newMaxPulserPRF));
            return newMaxPulserPRF;
        }

        /// <summary>
        /// Both model indexes are fixed at 0, so each model is the first list entry, or "Unknown"
        /// when the list is empty. m_Info receives alternating name/value strings: 11 pairs, 22
        /// entries.
        /// </summary>
        private void readPulserFixedInfo()
        {
            int iPulserModelIndex = 0;
            int iReceiverModelIndex = 0;

            string strRcvrModel = "Unknown";
            if (0 <= iReceiverModelIndex && m_receiverModels.Length > iReceiverModelIndex)
            {
                strRcvrModel = m_receiverModels[iReceiverModelIndex];
            }

            string strPlsrModel = "Unknown";
            if (0 <= iPulserModelIndex && m_pulserModels.Length > iPulserModelIndex)
            {
                strPlsrModel = m_pulserModels[iPulserModelIndex];
            }

            List<string> listInfo = new List<string>();
            listInfo.Add("PulserModel");
            listInfo.Add(strPlsrModel);
            listInfo.Add("ReceiverModel");
            listInfo.Add(strRcvrModel);
            listInfo.Add("WorkOrder");
            listInfo.Add(m_strWorkOrder);
            listInfo.Add(CustomSettingName_ProductSerialNumber);
            listInfo.Add(m_strProductSerialNum);
            listInfo.Add("TopPCARevision");
            listInfo.Add(m_strTopPCARev);
            listInfo.Add("TopSerialNum");
            listInfo.Add(m_strTopPCASerialNum);
            listInfo.Add("MainBoardRev");
            listInfo.Add(m_strBoardRev);
            listInfo.Add("MainBoardSerialNum");
            listInfo.Add(m_strMainBoardSerialNum);
            listInfo.Add("PulserRev");
            listInfo.Add(m_strPulserRev);
            listInfo.Add("PulserSerialNum");
            listInfo.Add(m_strPulserSerialNum);
            listInfo.Add(CustomSettingName_Model);
            listInfo.Add(m_strModel);
            m_Info = listInfo.ToArray();
        }

        [PulserSetting("Id", PulserPropertyRole.DIRECT)]
        public override IPulserReceiverIdentity Id
        {
            get
            {
                return m_prId;
            }
        }

        /// <summary>
        /// Exposes the USB HID device through which this channel's transactions, such as the
        /// RECVSTATE transaction, are sent.
        /// </summary>
        public UsbHidDevice ParentDevice
        {
            get
            {
                return m_parentUsbDevice;
            }
        }

        [PulserSetting("State", PulserPropertyRole.DIRECT)]
        public override PulserReceiverState State
        {
            get
            {
                return m_State;
            }
        }

        [PulserSetting("LEDBlinkMode", PulserPropertyRole.INDEXSUPPORTED)]
        public override bool LEDBlinkModeIndexSupported
        {
            get
            {
                return m_LEDBlinkModeIndexSupported;
            }
        }

        protected bool m_bAutoClearStats;
        protected Dictionary<string, PulserSettingInfo> m_dictPropInfo;
        private IPulserReceiverIdentity m_prId;
        private PulserInitState m_pulserState;
        protected bool m_bIsPrimary;
        protected string m_strChannelUniqueName;

        private UsbHidDevice m_parentUsbDevice;
        /// <summary>
        /// Supplies the AllowCorruptedEEProm and AllowHardcodedJson switches that
        /// initializeReceiver uses to decide whether an EEPROM or JSON problem throws.
        /// </summary>
        private ZALRAVEXDotNET_Dpr650 m_lib;
        /// <summary>
        /// The receiver JSON is recreated on each initializeReceiver run; m_rpJson is created once,
        /// in the constructor.
        /// </summary>
        private DPR650Json m_dpr650Json;
        private DPR650Json m_rpJson;

        /// <summary>
        /// m_rcvrState is what initializeReceiver sends to the device; both state objects are
        /// created new in the constructor.
        /// </summary>
        internal RCVRSTATE m_rcvrState;
        internal RCVRSTATE m_oldRcvrState;

        string[] m_pulserModels;
        string[] m_receiverModels;

        string[] m_voltageNames;
        double[] m_voltageMultipliers;

        Dictionary<string, string> m_ExtraParameters;
        string[] m_Info;
        /// <summary>
        /// Cleared at the start of the constructor and set at its end; initializeReceiver checks it
        /// to decide whether to run outside factory mode.
        /// </summary>
        bool m_bConstructorFinished;
        private bool m_bKillPulserAttachThread;
        private Thread m_threadPulserAttach;
        private EventHandler<EventArgsStatusChange> m_statusChangeHandler;
        #endregion Internal Support Methods
    }
}
