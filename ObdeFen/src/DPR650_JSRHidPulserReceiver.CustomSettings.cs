/*
 * Exposes receiver and pulser settings as properties marked with PulserSetting attributes. Most
 * accessors run one USB transaction through m_parentUsbDevice. They pass true when this receiver's
 * PulserReceiverIndex equals RECEIVER_INDEX_FIRST, throw ExceptionZALRAVEXDotNET on any result
 * other than SUCCESS, and log the outcome. Others read or write EEPROM rows, convert raw ADC
 * counts to volts, or are gated on factory mode, pulser presence or the pulser's gain type. Some
 * properties share state: m_bAutoClearStats feeds both transfer-statistics reads, and
 * FineAttenuation is built on Rcvr_FINEGAINVDACS and FineAttenuationMaxDB. The last methods look
 * up attribute flags and units by setting name and list the custom setting names.
 */
using System;
using System.Collections.Generic;
using ValroLio;
using static ObdeFen.ZALRAVEXDotNET_Dpr650;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;

namespace ObdeFen
{
    public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
    {
        /// <summary>
        /// The model name is stored across two EEPROM rows, at 0x790 and 0x7A0. Both accessors
        /// refuse secondary receivers with an exception. The getter always goes to EEPROM and
        /// refreshes m_strUnitModelNum, so each read costs two EEPROM reads.
        /// </summary>
        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECT)]
        public override string UnitModelName {
            get { 
                if (m_bIsPrimary == false)
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PR_ERROR, "Unit Model Name not supported on secondary receivers!");
                string strRval = String.Empty;
                byte[] bytes1 = new byte[NUM_HV_CAL_VOLTAGES];
                byte[] bytes2 = new byte[NUM_HV_CAL_VOLTAGES];
                // Each row is read into a buffer of NUM_HV_CAL_VOLTAGES bytes, which is the same
                // size the setter uses when writing the rows back.
                readRcvrEEPromBytes(0x790, bytes1);
                readRcvrEEPromBytes(0x7A0, bytes2);

                byte[] bytes3 = new byte[32];
                // The first NUM_HV_CAL_VOLTAGES bytes come from row 0x790, and only the first 8
                // bytes of row 0x7A0 follow them. Any remaining bytes of the 32-byte buffer stay
                // zero before BytesToString decodes the whole buffer.
                Array.Copy(bytes1, bytes3, NUM_HV_CAL_VOLTAGES);
                Array.Copy(bytes2, 0, bytes3, NUM_HV_CAL_VOLTAGES, 8);
                m_strUnitModelNum = EEPROM_Values.BytesToString(bytes3);
                strRval = m_strUnitModelNum;
                JSRDotNET_Logger.logstrSignificant(String.Format("Read new Unit Model Name {0} from EEPROM", strRval));

                return strRval;
            }
            set {
                // Outside factory mode the setter returns without writing, throwing or logging, so
                // the cached name and the EEPROM are left unchanged.
                if (m_bFactoryMode)
                {
                    if (m_bIsPrimary == false)
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PR_ERROR, "Unit Model Name not supported on secondary receivers!");
                    m_strUnitModelNum = value;

                    // The name is encoded into a 32-byte buffer and split the same way the getter
                    // joins it. The first NUM_HV_CAL_VOLTAGES bytes go to row 0x790, and the next
                    // 8 go to the start of row 0x7A0, whose remaining bytes stay zero.
                    byte[] str = EEPROM_Values.StringToBytes(m_strUnitModelNum, new byte[32]);
                    byte[] str1 = new byte[NUM_HV_CAL_VOLTAGES];
                    byte[] str2 = new byte[NUM_HV_CAL_VOLTAGES];
                    Array.Copy(str, str1, NUM_HV_CAL_VOLTAGES);
                    Array.Copy(str, NUM_HV_CAL_VOLTAGES, str2, 0, 8);
                    JSRDotNET_Logger.logstrSignificant(String.Format("Writing new Unit Model Name {0} to EEPROM", value));

                    // Each row write is followed by a wait, so the second row is not written until
                    // the first write has finished. The label passed to each wait names which page
                    // it is.
                    writeRcvrEEPromRow(0x790, str1);
                    waitForRcvrEEPromWriteToFinish("UnitModelName Write Page 1");
                    writeRcvrEEPromRow(0x7A0, str2);
                    waitForRcvrEEPromWriteToFinish("UnitModelName Write Page 2");
                }
            }
        }

        /// <summary>
        /// This is a local flag only, with no device transaction. Its value is passed to
        /// do_xferstats_transaction by both XferStats and RPXferStats on every read.
        /// </summary>
        [PulserSetting("AutoClearStats", PulserPropertyRole.DIRECT)]
        public bool AutoClearStats
        {
            get { return m_bAutoClearStats; }
            set { m_bAutoClearStats = value; }
        }

        /// <summary>
        /// Nine ADC counts are read in one transaction and returned as volts, in the order the log
        /// table below prints them. A failed transaction throws, so the zeros that rvalue starts
        /// with are never returned.
        /// </summary>
        [PulserSetting("DiagnosticVoltages", PulserPropertyRole.DIRECT)]
        public double[] DiagnosticVoltages
        {
            get
            {
                double[] rvalue = { 0,0,0,0,0,0,0,0,0};
                ushort[] o_pval = new ushort[9];

                string valueName = CustomSettingName_DiagnosticVoltages;
                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetVoltages_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    o_pval);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  ", valueName));

                    //calculate actual voltage levels
                    double d_p_voltage = 0;
                    double d_n_voltage = 0;
                    double d_a_voltage = 0;
                    // Each count is first turned into volts at the ADC by multiplying by 6.144 /
                    // 32768 (0.0001875 V per count), then divided by a fixed ratio. For example, a
                    // count of 8900 gives 1.66875 V, and 1.66875 / 0.167 gives about 9.99 V.
                    rvalue[0] = o_pval[0] * 6.144 / 32768.0 / 0.167;
                    rvalue[1] = o_pval[1] * 6.144 / 32768.0 / 0.207;
                    // The converted values for indices 2 and 3 are kept in d_p_voltage and
                    // d_n_voltage because indices 5 and 4 are derived from them. These two lines
                    // must therefore run before those derivations.
                    d_p_voltage = o_pval[2] * 6.144 / 32768.0 / 0.334;
                    d_n_voltage = o_pval[3] * 6.144 / 32768.0 / 0.5;
                    rvalue[2] = d_p_voltage;
                    rvalue[3] = d_n_voltage;
                    d_a_voltage = o_pval[4] * 6.144 / 32768.0;
                    // Index 4 is extrapolated from index 3 and a measured node: Vn - (Vn - Va) /
                    // 6990 * 40190. For example, with Vn = 3.3 and Va = 1.335, the difference
                    // 1.965 times 5.7496 is 11.298, so the result is about -8.00.
                    rvalue[4] = d_n_voltage - (d_n_voltage - d_a_voltage) / 6990.0 * 40190.0;
                    d_a_voltage = o_pval[5] * 6.144 / 32768.0;
                    // Index 5 uses the same form as index 4, but starts from index 2 (d_p_voltage)
                    // and uses the ratio 26990 / 6990. d_a_voltage is reused as scratch for each
                    // measured node.
                    rvalue[5] = d_p_voltage - (d_p_voltage - d_a_voltage) / 6990.0 * 26990.0;
                    d_a_voltage = o_pval[6] * 6.144 / 32768.0;
                    // Indices 6 to 8 are scaled by 51140 / 49900, about 1.0248. For example, 1.0 V
                    // at the ADC is reported as about 1.025.
                    rvalue[6] = d_a_voltage * 51140.0 / 49900.0;
                    d_a_voltage = o_pval[7] * 6.144 / 32768.0;
                    rvalue[7] = d_a_voltage * 51140.0 / 49900.0;
                    d_a_voltage = o_pval[8] * 6.144 / 32768.0;
                    rvalue[8] = d_a_voltage * 51140.0 / 49900.0;

                    // A fixed-width table is logged with the raw count and the converted voltage
                    // for each of the nine readings. The labels here are written out in the log
                    // only.
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "Name", "adcval", "voltage"));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "+10v", o_pval[0].ToString(), rvalue[0].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "+8v", o_pval[1].ToString(), rvalue[1].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "+5v", o_pval[2].ToString(), rvalue[2].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "+3.3v", o_pval[3].ToString(), rvalue[3].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "-8v", o_pval[4].ToString(), rvalue[4].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "-5v", o_pval[5].ToString(), rvalue[5].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "Amp2Bias", o_pval[6].ToString(), rvalue[6].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "Amp3Bias", o_pval[7].ToString(), rvalue[7].ToString("0.00")));
                    JSRDotNET_Logger.logstrSignificant(string.Format("{0,8} |{1,8} |{2,8}", "Amp4Bias", o_pval[8].ToString(), rvalue[8].ToString("0.00")));
                }
                return rvalue;
            }
        }

        /// <summary>
        /// Returns {errors, packets sent, timeouts}. When no pulser is present, no transaction runs
        /// and all three are -1. The second transaction argument is false here and true in
        /// RPXferStats, which is the only difference between the two properties.
        /// </summary>
        [PulserSetting("xferStats", PulserPropertyRole.DIRECT)]
	
        public int[] XferStats
        {
            get
            {
                int[] rvalue = { -1, -1, -1 };
                string valueName = CustomSettingName_xferStats;
                if (IsPulserPresent)
                {
                    XFERSTATS xferStats = new XFERSTATS();
                    TRANSACTIONRESULT result = m_parentUsbDevice.do_xferstats_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        false,
                        m_bAutoClearStats,
                        xferStats);

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  nErrors: {1}, nPackets: {2}, nTimeouts: {3}", valueName, xferStats.nErrors, xferStats.nPacketsSent, xferStats.nTimeouts));
                        rvalue[0] = xferStats.nErrors;
                        rvalue[1] = xferStats.nPacketsSent;
                        rvalue[2] = xferStats.nTimeouts;
                    }
                }
                return rvalue;
            }
        }

        /// <summary>
        /// Same as XferStats, except that true is passed as the second argument to
        /// do_xferstats_transaction. The result also defaults to three -1 values when no pulser is
        /// present.
        /// </summary>
        [PulserSetting("RPxferStats", PulserPropertyRole.DIRECT)]

        public int[] RPXferStats
        {
            get
            {
                int[] rvalue = { -1, -1, -1 };
                string valueName = CustomSettingName_RPxferStats;
                if (IsPulserPresent)
                {
                    XFERSTATS xferStats = new XFERSTATS();
                    TRANSACTIONRESULT result = m_parentUsbDevice.do_xferstats_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        true,
                        m_bAutoClearStats,
                        xferStats);

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  nErrors: {1}, nPackets: {2}, nTimeouts: {3}", valueName, xferStats.nErrors, xferStats.nPacketsSent, xferStats.nTimeouts));
                        rvalue[0] = xferStats.nErrors;
                        rvalue[1] = xferStats.nPacketsSent;
                        rvalue[2] = xferStats.nTimeouts;
                    }
                }
                return rvalue;
            }
        }

        /// <summary>
        /// Three receiver attenuation bytes are read and written through the same
        /// do_SetRcvrAttens_transaction. The getter passes true and reads the three bytes the call
        /// fills into o_pval. The setter passes false with the bytes to send.
        /// </summary>
        [PulserSetting("RcvrAttenValues", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int[] ReceiverAttens
        {
            get
            {
                int[] rvalue = { 0, 0, 0 };
                byte[] o_pval = new byte[3];

                string valueName = CustomSettingName_RcvrAttenValues;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_SetRcvrAttens_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    true,
                    o_pval);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  Atten1: {1}, atten2: {2}, atten3: {3}", valueName, o_pval[0], o_pval[1], o_pval[2]));
                    rvalue[0] = o_pval[0];
                    rvalue[1] = o_pval[1];
                    rvalue[2] = o_pval[2];
                }

                return rvalue;
            }
            set
            {
                int[] values = value;
                // Only the first three elements are used, and a shorter array throws on indexing.
                // Each int is narrowed by a plain byte cast, so 300 is sent as 44.
                byte[] bvals = { (byte)values[0], (byte)values[1], (byte)values[2] };

                string valueName = CustomSettingName_RcvrAttenValues;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_SetRcvrAttens_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    false,
                    bvals);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant(string.Format("set {0} succeeded. Old values - Atten1: {1}, atten2: {2}, atten3: {3}", valueName, bvals[0], bvals[1], bvals[2]));
                }
            }
        }

        /// <summary>
        /// The pulser die temperature is read with PROPID_RP_GET_DIE_TEMP. When no pulser is
        /// present, no transaction runs and 0 is returned. The device's unsigned value is returned
        /// cast to int.
        /// </summary>
        [PulserSetting("RPDieTemp", PulserPropertyRole.DIRECT)]
        public int DieTempRP
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_RPDieTemp;

                if (IsPulserPresent)
                {
                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        USBPACKET.PROPID_RP_GET_DIE_TEMP,
                        true, //bGetValue
                        0, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                    }
                }
                return (int)rvalue;
            }
        }
        
        /// <summary>
        /// Reads with request GetSet_R56_1E_DieTempRP in get mode with uiSetValue 0. HVSupplyTemp
        /// sends the same request with uiSetValue 1, and that argument is the only difference
        /// between the two reads.
        /// </summary>
        [PulserSetting("RcvrDieTemp", PulserPropertyRole.DIRECT)]
        public int DieTemp
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_RcvrDieTemp;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R56_1E_DieTempRP,
                    true, //bGetValue
                    0, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrVerbose("get " + valueName + " succeeded.  uint32: " + rvalue);
                }
                return (int)rvalue;
            }
        }

        /// <summary>
        /// Same request as DieTemp, but uiSetValue is 1 even though bGetValue is true. The returned
        /// unsigned value is cast to int.
        /// </summary>
        [PulserSetting("RcvrHVSupplyTemp", PulserPropertyRole.DIRECT)]
        public int HVSupplyTemp
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_RcvrHVSupplyTemp;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R56_1E_DieTempRP,
                    true, //bGetValue
                    1, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrVerbose("get " + valueName + " succeeded.  uint32: " + rvalue);
                }
                return (int)rvalue;
            }
        }

        /// <summary>
        /// The raw 32-bit value is returned and set unchanged. For logging only, the bits above 8
        /// and the low byte are each multiplied by HV_CAL_VOLTS_MIN and shown as max and min
        /// milliseconds. For example, 0x0A05 splits into 10 and 5 before that multiplication.
        /// </summary>
        [PulserSetting("RcvrPlsrConnDiag", PulserPropertyRole.DIRECT)]
        public int PlsrConnDiag
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_PlsrConnDiag;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R57_1F_PlsrConnDiag,
                    true, //bGetValue
                    0, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    int o_MsecMaxi = (int)(rvalue >> 8) * HV_CAL_VOLTS_MIN;
                    int o_MsecMini = (int)(rvalue & 0xFF) * HV_CAL_VOLTS_MIN;
                    JSRDotNET_Logger.logstrVerbose("get " + valueName + " succeeded.  uint32: " + rvalue + " MinMsec: " + o_MsecMini + " MaxMsec: " + o_MsecMaxi);
                }
                return (int)rvalue;
            }
            set
            {
                string valueName = CustomSettingName_PlsrConnDiag;
                int MsecMaxi = (value >> 8) * HV_CAL_VOLTS_MIN;
                int MsecMini = (value & 0xFF) * HV_CAL_VOLTS_MIN;

                JSRDotNET_Logger.logstrSignificant("set " + valueName + "newValue: " + value + " MinMsec: " + MsecMini + " MaxMsec: " + MsecMaxi);

                // Outside factory mode the new value is only reported through logException.
                // Nothing is sent to the device and nothing is thrown.
                if (m_bFactoryMode)
                {
                    uint rvalue = 0;

                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        (byte)REQUEST.GetSet_R57_1F_PlsrConnDiag,
                        false, //bGetValue
                        (uint)value, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        // The value the transaction hands back in rvalue is decoded the same way
                        // as in the getter and logged as the old value next to the new one.
                        MsecMaxi = (int)(rvalue >> 8) * HV_CAL_VOLTS_MIN;
                        MsecMini = (int)(rvalue & 0xFF) * HV_CAL_VOLTS_MIN;
                        JSRDotNET_Logger.logstrSignificant("set " + valueName + " succeeded.  newValue: " + value + " old value: " + rvalue + " (old)MinMsec: " + MsecMini + " (old)MaxMsec: " + MsecMaxi);
                    }
                }
                else
                {
                    JSRDotNET_Logger.logException(valueName + " cannot be set unless in Factory mode.");
                }
            }
        }

        /// <summary>
        /// Returns a value cached in m_eepromValues, so no USB transaction is made. Every read is
        /// logged.
        /// </summary>
        [PulserSetting("FineAttenMidpointCorrection", PulserPropertyRole.DIRECT)]
        public double FineAttenMidpointCorrection
        {
            get
            {
                double attCorrection = 0;
                attCorrection = m_eepromValues.FineAttenMidptCorrection;
                JSRDotNET_Logger.logstrSignificant(String.Format("Getting FineAttenMidpointCorrection. Correction value= {0:0.000}", attCorrection));
                return attCorrection;
            }
        }

        /// <summary>
        /// The calibration value is also taken from m_eepromValues. FineAttenuation uses it as the
        /// dB value that corresponds to DAC code 255.
        /// </summary>
        [PulserSetting("FineAttenuationMaxDB", PulserPropertyRole.DIRECT)]
        public double FineAttenuationMaxDB
        {
            get
            {
                double attMax = 0;
                attMax = m_eepromValues.FineGainMaxAtten;
                JSRDotNET_Logger.logstrSignificant(String.Format("Getting FineAttenuationMax. calib value for dac=255: {0:0.00}", attMax));
                return attMax;
            }
        }

        /// <summary>
        /// The getter reads Rcvr_FINEGAINVDACS, which makes one device transaction, and returns
        /// only its low byte. The dB value is computed only for the log. For example, code 128 with
        /// a maximum of 20 dB gives 128 * 20 / 255, about 10.04 dB. Reading FineAttenuationMaxDB
        /// here also writes its own log line.
        /// </summary>
        [PulserSetting("FineAttenuation", PulserPropertyRole.DIRECT)]
        public byte FineAttenuation
        {
            get
            {
                int iFAC = Rcvr_FINEGAINVDACS;
                iFAC &= 0xFF;
                double FineAtten = (((double)iFAC) * FineAttenuationMaxDB) / 255.0;

                JSRDotNET_Logger.logstrSignificant(String.Format("Getting FineAttenuation. iFAC: {0}, calib value for dac=255: {1} Result: {2:0.0}", iFAC, m_eepromValues.FineGainMaxAtten, FineAtten));

                return (byte)(iFAC & 0xFF);
            }
            set
            {
                // The byte is duplicated into both halves (for example 0x40 becomes 0x4040) and
                // then duplicated again, so both DACs are loaded with the same code. For 0x40 this
                // gives 0x40400000 + 0x4040 = 0x40404040.
                int iFAC = value << 8 | value;
                // For codes of 0x80 or more, the shift sets the sign bit, so for example 0x80
                // becomes the negative int 0x80808080. The Rcvr_FINEGAINVDACS setter casts it back
                // to uint with the same bits, so the device still receives 0x80808080.
                Rcvr_FINEGAINVDACS = (iFAC << 16) + iFAC;
                JSRDotNET_Logger.logstrSignificant(String.Format("Setting FineAttenuation to {0:0.00}.  iFAC: {1}", value, iFAC));
            }
        }

        /// <summary>
        /// A raw get/set of the GetSet_R60_FINEGAINVDACS request, with no factory-mode or pulser
        /// check. FineAttenuation reads and writes through this property.
        /// </summary>
        [PulserSetting("Rcvr_FINEGAINVDACS", PulserPropertyRole.DIRECT)]
        public int Rcvr_FINEGAINVDACS
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_Rcvr_FINEGAINVDACS;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R60_FINEGAINVDACS,
                    true, //bGetValue
                    0, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                return (int)rvalue;
            }
            set
            {
                uint rvalue = 0;
                string valueName = CustomSettingName_Rcvr_FINEGAINVDACS;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R60_FINEGAINVDACS,
                    false, //bGetValue
                    (uint)value, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                }
                else
                {
                    // The value logged after a write is rvalue, which is what the transaction
                    // returned, not the value that was sent.
                    JSRDotNET_Logger.logstrSignificant(string.Format("set {0} to value {1} succeeded. VDAC8_1: {2}  VDAC8_2: {3}", valueName, rvalue, rvalue & 0xFF, rvalue >> 8));
                }
            }
        }

        /// <summary>
        /// Reads are always allowed. Writes go to the device only when FactoryModeEnabled is true.
        /// Otherwise the setter returns silently, without logging or throwing.
        /// </summary>
        [PulserSetting("Rcvr_N_PC_Captures", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int Rcvr_N_PC_Captures
        {
            get
            {
                uint rvalue = 0;

                string valueName = CustomSettingName_Rcvr_N_PC_Captures;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)REQUEST.GetSet_R59_N_PC_Captures,
                    true, //bGetValue
                    0, //uiSetValue
                    out rvalue, //o_puiValue
                    null); //valueWithChecks

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                }
                return (int)rvalue;
            }
            set
            {
                uint rvalue = 0;
                string valueName = CustomSettingName_Rcvr_N_PC_Captures;

                if (FactoryModeEnabled)
                {
                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        (byte)REQUEST.GetSet_R59_N_PC_Captures,
                        false, //bGetValue
                        (uint)value, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("set " + valueName + " succeeded.  uint32: " + rvalue);
                    }
                }
            }
        }

        /// <summary>
        /// The value is accessible only when a pulser is present and m_rpEepromValues.gainType is
        /// 2. Otherwise the getter returns -1 without a transaction.
        /// </summary>
        [PulserSetting("RPSetAtten", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int PulserAtten
        {
            get
            {
                uint rvalue = 0;
                int rval = -1;
                if (IsPulserPresent && m_rpEepromValues.gainType == 2)
                {
                    string valueName = CustomSettingName_RPSetAtten;

                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        (byte)REQUEST.GetSet_R49_2D_RPSetAtten,
                        true, //bGetValue
                        0, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks
                    // rval is taken before the result check, but a failed transaction throws, so a
                    // value from a failed read is never returned.
                    rval = (int)rvalue;

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("get " + valueName + " succeeded.  uint32: " + rvalue);
                    }
                }
                return rval;
            }
            set
            {
                if (IsPulserPresent)
                {
                    string valueName = CustomSettingName_RPSetAtten;
                    JSRDotNET_Logger.logstrSignificant("set " + valueName + "newValue: " + value);
                    // When a pulser is present but the gain type is not 2, the request is logged
                    // above and then dropped without any transaction or error.
                    if (m_rpEepromValues.gainType == 2)
                    {
                        uint rvalue = 0;

                        TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                            m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                            (byte)REQUEST.GetSet_R49_2D_RPSetAtten,
                            false, //bGetValue
                            (uint)value, //uiSetValue
                            out rvalue, //o_puiValue
                            null); //valueWithChecks

                        if (result != TRANSACTIONRESULT.SUCCESS)
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                        }
                        else
                        {
                            JSRDotNET_Logger.logstrSignificant("set " + valueName + " succeeded.  newValue: " + value + " old value: " + rvalue);
                            // rvalue holds the previous value returned by the device. Only an
                            // actual change updates m_pulserAtten and raises sendStatusChange, so
                            // writing the current value again notifies no one.
                            if (rvalue != (uint)value)
                            {
                                m_pulserAtten = value;
                                this.sendStatusChange(valueName, value, PulserPropertyDataType.INTEGER);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When no pulser is present, the getter returns 0xFF (255) without a transaction, and the
        /// setter does nothing.
        /// </summary>
        [PulserSetting("PulserLEDOverride", PulserPropertyRole.DIRECT)]
        public int PulserLEDOverride
        {
            get
            {
                uint rvalue = 0xFF;

                if (IsPulserPresent)
                {
                    string valueName = CustomSettingName_PulserLEDOverride;

                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        (byte)REQUEST.GetSet_R47_2F_PulserLEDOverride,
                        true, //bGetValue
                        0, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error reading " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("get " + valueName + " succeeded.  uint32: " + rvalue);
                    }
                }
                return (int)rvalue;
            }
            set
            {
                if (IsPulserPresent)
                {
                    uint rvalue = 0;
                    string valueName = CustomSettingName_PulserLEDOverride;

                    TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        (byte)REQUEST.GetSet_R47_2F_PulserLEDOverride,
                        false, //bGetValue
                        (uint)value, //uiSetValue
                        out rvalue, //o_puiValue
                        null); //valueWithChecks

                    if (result != TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSPECIFIED, "Error writing " + valueName + " failure: " + result.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("set " + valueName + " succeeded.  uint32: " + rvalue);
                    }
                }
            }
        }

        /// <summary>
        /// A plain in-memory value with no EEPROM or device access, unlike UnitModelName.
        /// </summary>
        public string ProductSerialNumber
        {
            get { return m_strProductSerialNum; }
            set {  m_strProductSerialNum = value; }
        }

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to its elements are seen by
        /// this object.
        /// </summary>
        public string[] VoltageNames
        {
            get
            {
                return m_voltageNames;
            }
        }

        /// <summary>
        /// Returns the m_ExtraParameters dictionary itself rather than a copy, so callers share
        /// this object's entries.
        /// </summary>
        public Dictionary<string, string> ExtraJsonSettings
        {
            get { return m_ExtraParameters; }
        }

        /// <summary>
        /// All three lookups below go through GetPulserSettingInfo with the same setting name and
        /// read a different field of the returned info.
        /// </summary>
        public override int GetPulserPropertyAttributes(string settingName)
        {
            int rval = 0;
            PulserSettingInfo psi = this.GetPulserSettingInfo(settingName);
            // If the setting name is unknown, 0 flags are returned. The two methods below likewise
            // fall back to UNIT_NONE and an empty string.
            if (psi != null)
                rval = psi.AttributeFlags;
            return rval;
        }

        public override PROPERTY_UNITS GetPulserPropertyUnits(string settingName)
        {
            PROPERTY_UNITS rval = PROPERTY_UNITS.UNIT_NONE;

            PulserSettingInfo psi = this.GetPulserSettingInfo(settingName);
            if (psi != null)
                rval = psi.Units;

            return rval;
        }

        /// <summary>
        /// useShort is passed through unchanged to GetUnitsAsString to choose the form of the unit
        /// text.
        /// </summary>
        public override string GetPulserPropertyUnitsAsString(string settingName, bool useShort = false)
        {
            string rval = "";

            PulserSettingInfo psi = this.GetPulserSettingInfo(settingName);
            if (psi != null)
                rval = psi.GetUnitsAsString(useShort);

            return rval;
        }

        /// <summary>
        /// A new array is built on each call, so callers can change it without affecting later
        /// calls. The list holds six setting names.
        /// </summary>
        public override string[] GetCustomSettings()
        {
            return new string[] { 
                DPR650_JSRHidPulserReceiver.CustomSettingName_RcvrJsonStatus,
                DPR650_JSRHidPulserReceiver.CustomSettingName_TriggerSenseLevel,
                DPR650_JSRHidPulserReceiver.CustomSettingName_Temperature,
                DPR650_JSRHidPulserReceiver.CustomSettingName_MaxTrailingAtten,
                DPR650_JSRHidPulserReceiver.CustomSettingName_RPGainCal,
                DPR650_JSRHidPulserReceiver.CustomSettingName_IsPulserPresent
            };
        }
    }
}
