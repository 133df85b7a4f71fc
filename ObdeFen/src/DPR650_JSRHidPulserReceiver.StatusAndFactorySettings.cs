/*
 * Exposes status, identity and factory-calibration values of one pulser-receiver channel as
 * properties tagged with PulserSetting. Several properties can share one setting name and supply
 * its MIN, MAX, DIRECT value and DIRECTSUPPORTED flag. Pulsing, trigger count and pulser presence
 * are read from the m_rcvrState object, and the power-limit status combines that state with
 * HVMeasurement. Each adjustable setting runs one do_GetSetInt_transaction on m_parentUsbDevice; a
 * result other than SUCCESS throws ExceptionZALRAVEXDotNET, and success is logged. Several setters
 * refuse to write unless m_bFactoryMode is set, and the FactoryCode setter sets it when the
 * written value equals FactHash of the pending challenge code.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using ValroLio;

namespace ObdeFen
{
    public partial class DPR650_JSRHidPulserReceiver : ValroLio.PulserReceiverBase
    {
        /// <summary>
        /// Array of miscellaneous device information
        /// </summary>
        [PulserSetting("Info")]
        public override string[] Info
        {
            // The array is kept in m_Info and reused. It is reallocated only when it is absent or
            // when its length differs from NUM_HV_CAL_VOLTAGES, and every read refills it. A
            // caller holding the returned array therefore sees its contents overwritten by the
            // next read of Info.
            get
            {
                if ((m_Info == null) || (m_Info.Length != ObdeFen.DPR650_JSRHidPulserReceiver.NUM_HV_CAL_VOLTAGES))
                {
                    m_Info = new string[ObdeFen.DPR650_JSRHidPulserReceiver.NUM_HV_CAL_VOLTAGES];
                }

                // Entries come in label/value pairs: each even index holds a label and the
                // following odd index holds the matching string. For example, index 2 is
                // "PulserSerialNum" and index 3 is the serial number. Together the pairs fill
                // indexes 0 through 15.
                m_Info[0] = "PulserModel";
                m_Info[1] = PulserModelName;
                m_Info[2] = "PulserSerialNum";
                m_Info[3] = PulserSerialNum;
                m_Info[4] = "PulserHWRevision";
                m_Info[5] = PulserHWRev;
                m_Info[6] = "ReceiverModel";
                m_Info[7] = ReceiverModelName;
                m_Info[8] = "ReceiverSerialNum";
                m_Info[9] = ReceiverSerialNum;
                m_Info[10] = "ReceiverHWRevision";
                m_Info[11] = ReceiverHWRev;
                m_Info[12] = "PulserFWVersion";
                m_Info[13] = PulserFirmwareVer;
                m_Info[14] = "ReceiverFWVersion";
                m_Info[15] = ReceiverFirmwareVer;
                return m_Info;
            }
        }


        /// <summary>
        /// Returns whether the pulser is pulsing. 
        /// 0=INACTIVE, 1=ACTIVE.
        /// </summary>
        [PulserSetting("PulserIsPulsing", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public override IS_PULSING PulserIsPulsing
        {
            // Derived only from the rcvr_Trig_Active field of m_rcvrState, with no device
            // transaction. Any nonzero value counts as ACTIVE.
            get
            {
                if (m_rcvrState.rcvr_Trig_Active == (uint)0)
                {
                    return IS_PULSING.INACTIVE;
                }
                else
                {
                    return IS_PULSING.ACTIVE;
                }
            }
        }



        /// <summary>
        /// Returns whether the pulser is in a power limit state
        /// </summary>
        [PulserSetting("PulserPowerLimitStatus", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public override POWER_LIMIT PulserPowerLimitStatus
        {
            get
            {
                POWER_LIMIT ret = POWER_LIMIT.UNKNOWN;

                // With HV disabled, droop means nothing, so UNKNOWN is returned and
                // HVMeasurement is not read.
                if (m_rcvrState.hv_enabled != 0)
                {
                    double actualHV = HVMeasurement;
                    // The programmed HV is rebuilt from two bytes as the low byte plus the high
                    // byte times 256. For example, hv_LoByte 44 and hv_HiByte 1 give 300, and with
                    // a measured 290 the droop compared against the threshold is 10.
                    double programmedHV = m_rcvrState.hv_LoByte + ((m_rcvrState.hv_HiByte) * 256);
                    // OVER_LIMIT is reported when the measured HV sags below the programmed HV by at
                    // least PULSERPOWERLIMIT_DROOPTHRESHOLD. A smaller droop reports WITHIN_LIMIT.
                    ret = ((programmedHV - actualHV) < PULSERPOWERLIMIT_DROOPTHRESHOLD) ? POWER_LIMIT.WITHIN_LIMIT : POWER_LIMIT.OVER_LIMIT;
                }

                return ret;
            }
        }

        /// <summary>
        /// Reports rcvr_Trig_Active, the same state field that PulserIsPulsing tests against zero,
        /// converted from uint to int. In the default unchecked context a value above int.MaxValue
        /// would come back negative.
        /// </summary>
        [PulserSetting("PulserTriggerCount", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public override int PulserTriggerCount
        {
            get 
            {
                uint tCount = m_rcvrState.rcvr_Trig_Active;
                int ret = (int)tCount;

                return ret;
            }
        }

        /// <summary>
        /// Gathers whether or not supports the pulser internal trigger counter.
        /// </summary>
        [PulserSetting("PulserTriggerCount", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserTriggerCountSupported
        {
             // Returns a stored flag rather than querying the device. It pairs with
             // PulserTriggerCount through the shared setting name and the DIRECTSUPPORTED role.
             get {   return m_PulserTriggerCountSupported; }
        }


        /// <summary>
        /// Controls high voltage (HV) power to the receiver and, when present, the pulser.
        /// High voltage is required for pulser operation. Read/Write.<br />
        /// <br />
        /// 1= High Voltage Enabled.<br />
        /// <br />
        /// 0= High Voltage Disabled.<br />
        /// </summary>
        [PulserSetting("HVSupplyEnable")]
        public override bool HVSupplyEnable
        {
            // Each read queries the device with command byte 17 in get mode, passing 0 as the
            // unused value. Any nonzero reply counts as enabled.
            get
            {
                uint value;
                string settingName = "HVSupplyEnable";
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    (byte)17,   // JSR_CMD17_HV_ENABLE
                    true,
                    (uint)0,    //no value to set
                    out value,
                    null);

                // Any result other than SUCCESS throws before the cached copy is touched, so a
                // failed read leaves m_bLocalCopyOfHVSupplyEnable as it was.
                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName +" failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + value);

                    // The cached copy is refreshed here on a successful read; the setter below
                    // does not update it.
                    m_bLocalCopyOfHVSupplyEnable = (value == (uint)0) ? false : true;

                    return (value == (uint)0) ? false : true;
                }
            }
            set
            {
                // The bool is encoded as 1 or 0 before validation and transmission, the same
                // encoding the getter decodes.
                uint propVal = (uint)((value) ? 1 : 0);
                uint oldPropVal;
                string settingName = "HVSupplyEnable";

                // Boolean validation runs before the first transaction is issued.
                testNewValueForBooleanSetting(settingName, propVal);

                JSRDotNET_Logger.logstrSignificant(settingName + " getting set to " + value);

                // The receiver's HV enable property is written first. A failed receiver write
                // throws before the pulser is told anything.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_HVSUPPLYENABLE_VALUE,
                    false,
                    propVal,   //HVSupplyEnable: 0 or 1
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    // Without an attached pulser only the receiver write happens and no success
                    // line is logged. With a pulser, the same 0 or 1 is forwarded through
                    // PROPID_RP_HV_NOTIFY. If that second write fails, the exception comes after
                    // the receiver has already accepted the new value.
                    if (IsPulserPresent)
                    {
                        // The result of this second transaction is checked before logging.
                        res = m_parentUsbDevice.do_GetSetInt_transaction(
                            m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                            USBPACKET.PROPID_RP_HV_NOTIFY,
                            false,//set
                            propVal,   //HVSupplyEnable: 0 or 1
                            out oldPropVal,
                            null);

                        if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                        }

                        // The logged old value comes from the notify transaction, not from the
                        // receiver write.
                        JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded. new val: " + propVal + "Old Value: " + oldPropVal);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a stored field paired with HVSupplyEnable by setting name, like the
        /// trigger-count flag above.
        /// </summary>
        [PulserSetting("HVSupplyEnable", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool HVSupplyEnableSupported
        {
            get { return m_HVSupplyEnableSupported; }
        }



        /// <summary>
        /// Exposes m_eeResultRcvrJson as the name of its enum value. The setter recognises only one
        /// spelling.
        /// </summary>
        [PulserSetting("RcvrJsonStatus")]
        public string RcvrJsonStatus
        {
            get
            {
                return m_eeResultRcvrJson.ToString();
            }
            set
            {
                    // Only the exact text of EEPROM_RESULT.SUCCESS maps to SUCCESS. Any other
                    // string, including different letter case, empty or null, is stored as
                    // CRC_ERROR. Writing back the getter's output therefore round-trips SUCCESS
                    // and CRC_ERROR, while any other enum name would be stored back as CRC_ERROR.
                    m_eeResultRcvrJson = (value == EEPROM_RESULT.SUCCESS.ToString()) ? EEPROM_RESULT.SUCCESS : EEPROM_RESULT.CRC_ERROR;
            }
        }
        /// <summary>
        /// Same string mapping as RcvrJsonStatus, applied to m_eeResultRPJson.
        /// </summary>
        [PulserSetting("RPJsonStatus")]
        public string RPJsonStatus
        {
            get
            {
                return m_eeResultRPJson.ToString();
            }
            set
            {
                    m_eeResultRPJson = (value == EEPROM_RESULT.SUCCESS.ToString()) ? EEPROM_RESULT.SUCCESS : EEPROM_RESULT.CRC_ERROR;
            }
        }

        /// <summary>
        /// Minimum value of TriggerSenseLevel
        /// </summary>
        [PulserSetting(CustomSettingName_TriggerSenseLevel, PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_NONE)]
        public int TriggerSenseLevelMin
        {
            // Min and max both return 127, the same constant the getter reports.
            get { return 127; }

        }

        /// <summary>
        /// Maximum value of TriggerSenseLevel
        /// </summary>
        [PulserSetting(CustomSettingName_TriggerSenseLevel, PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_NONE)]
        public int TriggerSenseLevelMax
        {
            get { return 127; }

        }

        /// <summary>
        /// Sensitivity with which the pulser detects sync pulses, in counts.
        /// The value is fixed; writing only validates the new value.<br/>
        /// </summary>    
        [PulserSetting(CustomSettingName_TriggerSenseLevel)]
        public int TriggerSenseLevel
        {
            get
            {
                // A constant; no device transaction is made on read.
                return 127;
            }

            set
            {
                string settingName = CustomSettingName_TriggerSenseLevel;
                // Validation is the setter's only effect: the value is neither stored nor sent, so
                // a later read still returns 127.
                testNewValueForSetting(settingName, value);
            }
        }



        /// <summary>
        /// ID of the Receiver. Read-only.
        /// </summary>
        [PulserSetting("ReceiverId")]
        public int ReceiverId
        {
            // Returns the channel's PulserReceiverIndex, the same index every transaction here
            // compares with RECEIVER_INDEX_FIRST to pick its first argument.
            get { return m_prId.PulserReceiverIndex; }
        }


        /// <summary>
        /// ID of the Pulser. Always 0. Read-only.
        /// </summary>
        [PulserSetting("PulserId")]
        public int PulserId
        {
            get { return 0; }
        }


        /// <summary>
        /// Min bridge pulse width
        /// </summary>
        [PulserSetting(CustomSettingName_BridgePulseWidth, PulserPropertyRole.MIN, IsFactoryProperty = true )]
        public int BridgePulseWidthMin
        {
            // Min and max are both 15, so the declared range for BridgePulseWidth holds a single
            // value.
            get { return 15; }
        }

        /// <summary>
        /// Max bridge pulse width
        /// </summary>
        [PulserSetting(CustomSettingName_BridgePulseWidth, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int BridgePulseWidthMax
        {
            get { return 15; }
        }

        /// <summary>
        /// Allows user to set the bridge pulse width (negative pulse) level in nanoseconds.
        /// </summary>
        [PulserSetting(CustomSettingName_BridgePulseWidth, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int BridgePulseWidth
        {
            // Read in get mode through PROPID_BRIDGEPULSEWIDTH, with 0 as the unused value. The
            // uint reply is cast to int on return, while the log records the raw uint32.
            get
            {        //JSR_CMD_BRIDGEPULSEWIDTH            26
                uint propVal;
                string settingName = CustomSettingName_BridgePulseWidth;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_BRIDGEPULSEWIDTH,
                    true,
                    (uint)0,    //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_BridgePulseWidth;

                // The factory-mode check comes first, so outside factory mode the value is neither
                // validated nor sent.
                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                testNewValueForSetting(settingName, value);
                // The write names command byte 26 as a literal, while the getter uses
                // PROPID_BRIDGEPULSEWIDTH.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    26/*write*/,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    // The logged uint32 is oldPropVal, the value returned by the transaction, not
                    // the value just written.
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        /// <summary>
        /// Min gain boost
        /// </summary>
        [PulserSetting(CustomSettingName_GainBoost, PulserPropertyRole.MIN)]
        public int GainBoostMin
        {
            get { return 0; }
        }

        /// <summary>
        /// Max gain boost
        /// </summary>
        [PulserSetting(CustomSettingName_GainBoost, PulserPropertyRole.MAX)]
        public int GainBoostMax
        {
            get { return 1; }
        }


        /// <summary>
        /// Allows user to turn gain boosting on or off
        /// </summary>
        [PulserSetting(CustomSettingName_GainBoost)]
        public int GainBoost
        {
            // GainBoost carries no IsFactoryProperty flag and its setter has no factory-mode
            // check, so it can be read and written at any time within its 0 to 1 range.
            get
            {
                uint propVal;
                string settingName = CustomSettingName_GainBoost;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_GAINBOOST,
                    true,
                    (uint)0,    //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_GainBoost;

                // Validated, then written through the same PROPID_GAINBOOST the getter reads. The
                // success log shows the returned oldPropVal.
                testNewValueForSetting(settingName, value);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_GAINBOOST,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        /// <summary>
        /// Min recv switch width
        /// </summary>
        [PulserSetting(CustomSettingName_RecvSwitchWidth, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int RecvSwitchWidthMin
        {
            // Min and max are both 33, the only value the declared range holds.
            get { return 33; }
        }
        /// <summary>
        /// Max recv switch width
        /// </summary>
        [PulserSetting(CustomSettingName_RecvSwitchWidth, PulserPropertyRole.MAX, IsFactoryProperty = true )]
        public int RecvSwitchWidthMax
        {
            get { return 33; }
        }

        /// <summary>
        /// Controls the recovery time that the receiver electronics are disabled after 
        /// the ultrasonic pulse is transmitted, in nanoseconds.
        /// </summary>
        [PulserSetting(CustomSettingName_RecvSwitchWidth, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int RecvSwitchWidth
        {
            // The read sends command byte 27 as a literal, while the setter writes through
            // PROPID_RECVSWITCHWIDTH.
            get
            {        //JSR_CMD_RESWITCHWIDTH            27
                uint propVal;
                string settingName = CustomSettingName_RecvSwitchWidth;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    27 /* read grd_RESWIDTH*/,
                    true,
                    (uint)0,    //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_RecvSwitchWidth;

                // Same order as the other factory setters: factory-mode check, then
                // testNewValueForSetting, then one write.
                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                testNewValueForSetting(settingName, value);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_RECVSWITCHWIDTH,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        /// <summary>
        /// Min calibration mode
        /// </summary>
        [PulserSetting(CustomSettingName_CalModeEnable, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int CalModeEnableMin 
        {
            get { return 0; }
        }

        /// <summary>
        /// Max calibration mode
        /// </summary>
        [PulserSetting(CustomSettingName_CalModeEnable, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int CalModeEnableMax
        {
            // Together with the min above, the declared range for CalModeEnable runs from 0 to 6,
            // seven codes in all.
            get { return 6; }
        }

        /// <summary>
        /// CalModeEnable: For calibration of accurate extraction of RF amplitude. 
        /// </summary>
        [PulserSetting(CustomSettingName_CalModeEnable, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int CalModeEnable
        {
            // Read and write both use PROPID_CALMODEENABLE.
            get
            {
                uint propVal;
                string settingName = CustomSettingName_CalModeEnable;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_CALMODEENABLE,
                    true,
                    0,  //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_CalModeEnable;

                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                testNewValueForSetting(settingName, value);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_CALMODEENABLE,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    // This log records both the requested value and the value the device returned
                    // as the old one.
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded. New Value: " + value + " old val: " + oldPropVal);
                }
            }
        }

        /// <summary>
        /// Min PulserDiagMode
        /// </summary>
        [PulserSetting(CustomSettingName_PulserDiagMode, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int PulserDiagModeMin
        {
            get { return 0; }
        }

        /// <summary>
        /// Max PulserDiagMode
        /// </summary>
        [PulserSetting(CustomSettingName_PulserDiagMode, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int PulserDiagModeMax
        {
            // Together with the min above, the declared PulserDiagMode range runs from 0 to 4.
            get { return 4; }
        }

        /// <summary>
        /// Pulser diagnostic mode. Reads 0 when no pulser is present.
        /// </summary>
        [PulserSetting(CustomSettingName_PulserDiagMode, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int PulserDiagMode
        {
            get
            {  
                uint propVal;
                // Starting at 0 makes 0 the answer whenever no pulser is present, since the
                // transaction below is then skipped.
                propVal = 0;

                // IsPulserPresent reads the rcvr_RP_Present flag under a lock on m_rcvrState, so
                // this check causes no device traffic.
                if (IsPulserPresent) //need to check this because we might be connected with old rcvr config
                {
                    string settingName = CustomSettingName_PulserDiagMode;
                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        USBPACKET.PROPID_RP_DIAG_MODE,
                        true,
                        0,    //no value to set
                        out propVal,
                        null);

                    if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);
                    }
                }
                
                return (int) propVal;
            }
            set
            {
                // When no pulser is present the whole setter body is skipped: there is no
                // factory-mode check, no exception and no write. A caller can only notice this by
                // reading back 0.
                if (IsPulserPresent) //need to check this because we might be connected with old rcvr config
                {
                    uint oldPropVal;
                    string settingName = CustomSettingName_PulserDiagMode;

                    if (!m_bFactoryMode)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                    }

                    // The int value is cast to uint and written right after the factory-mode
                    // check.
                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                        m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                        USBPACKET.PROPID_RP_DIAG_MODE,
                        false,
                        (uint)value,
                        out oldPropVal,
                        null);

                    if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded. New Value: " + value + " old value uint32: " + oldPropVal);
                    }
                }
            }
        }


        /// <summary>
        /// Min FACTORYCODE
        /// </summary>
        [PulserSetting("FactoryCode", PulserPropertyRole.MIN)]
        public int FactoryCodeMin
        {
            get { return int.MinValue; }
        }

        /// <summary>
        /// Max FACTORYCODE
        /// </summary>
        [PulserSetting("FactoryCode", PulserPropertyRole.MAX)]
        public int FactoryCodeMax
        {
            // The limits span the full int range. Codes from NextChallengeCode fall in its
            // non-negative half.
            get { return int.MaxValue; }
        }
        
        /// <summary>
        /// FactoryCode: Reading returns the current challenge code. Writing the matching response enables
        /// factory mode (see FactoryModeEnabled); any write issues a new challenge code.
        /// </summary>
        [PulserSetting("FactoryCode", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int FactoryCode
        {
            get
            {
                // Logs and returns the pending challenge. A later write to this property is
                // compared with FactHash of this same value.
                JSRDotNET_Logger.logstrSignificant("FactoryCode Retrieved: " + m_iFactoryCode);
                return m_iFactoryCode;
            }
            set
            {
                // The comparison both grants and revokes. A matching response sets factory mode,
                // and a wrong one clears it even if it was already on.
                m_bFactoryMode = (FactHash(m_iFactoryCode) == value);
                if (m_bFactoryMode)
                {
                    JSRDotNET_Logger.logstrSignificant("FactoryCode Accepted!");
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("FactoryCode Rejected!");
                }
                // A fresh challenge is drawn after every write, accepted or not, so each challenge
                // serves one attempt. A retry needs FactoryCode to be read again so the new code
                // can be hashed.
                m_iFactoryCode = NextChallengeCode();
            }

        }

       
        /// <summary>
        /// Builds a challenge from four cryptographically random bytes. The provider is disposed as
        /// soon as the buffer is filled.
        /// </summary>
        private static int NextChallengeCode()
        {
            byte[] buf = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buf);
            }
            // Masking with int.MaxValue clears the sign bit, so the result lies in 0 through
            // 2147483647. For example, bytes FF FF FF FF read as -1 and become 2147483647.
            return BitConverter.ToInt32(buf, 0) & int.MaxValue;
        }

        /// <summary>
        /// Indicates whether factory mode is enabled
        /// </summary>
        [PulserSetting("FactoryModeEnabled")]
        public bool FactoryModeEnabled
        {
            get
            {
                // Reflects m_bFactoryMode, which the FactoryCode setter assigns on every write.
                // There is no setter here.
                return m_bFactoryMode;
            }
        }

        /// <summary>
        /// Min gain offset
        /// </summary>
        [PulserSetting(CustomSettingName_RPGainCal, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int GainOffsetMin
        {
            get { return 0; }
        }

        /// <summary>
        /// Max gain offset
        /// </summary>
        [PulserSetting(CustomSettingName_RPGainCal, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int GainOffsetMax
        {
            // GainOffset ranges from 0 to 30 under the setting name CustomSettingName_RPGainCal,
            // which also appears in its log and error text.
            get { return 30; }
        }


        /// <summary>
        /// GainOffset: For calibration of accurate extraction of RF amplitude. 
        /// </summary>
        [PulserSetting(CustomSettingName_RPGainCal, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int GainOffset
        {
            // Read and write both use PROPID_GAINOFFSET. The setter follows the factory-mode,
            // validation, write order.
            get
            {
                //JSR_CMD_RPGAINCAL            30
                uint GainOffsetValue;
                string settingName = CustomSettingName_RPGainCal;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_GAINOFFSET,
                    true,
                    0,  //no value to set
                    out GainOffsetValue,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + GainOffsetValue);

                    return (int)GainOffsetValue;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_RPGainCal;

                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                testNewValueForSetting(settingName, value);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_GAINOFFSET,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        

        /// <summary>
        /// Allow querry for whether or not we support the IsPulserPresent property
        /// </summary>
        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public override bool IsPulserPresentSupported
        {
            get
            {
                // A constant true, so IsPulserPresent is always reported as supported.
                return true;
            }
        }

        /// <summary>
        /// Returns whether a pulser is attached to the receiver.
        /// </summary>
        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override bool IsPulserPresent
        {
            get
            {
                bool ret = false;

                // The lock is taken on the m_rcvrState object itself, which requires it to be a
                // reference type. It serialises with any other code locking that same object. Any
                // nonzero rcvr_RP_Present counts as present.
                lock(m_rcvrState)
                {
                    ret = !(0 == m_rcvrState.rcvr_RP_Present);
                }

                return ret;
            }
        }

        /// <summary>
        /// Min MaxtrailingAtten
        /// </summary>
        [PulserSetting("MaxTrailingAtten", PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int MaxTrailingAttenMin
        {
            get { return 32; }
        }

        /// <summary>
        /// The MaxTrailingAtten range runs from 32 to 52 and is flagged as a factory property.
        /// </summary>
        [PulserSetting("MaxTrailingAtten", PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int MaxTrailingAttenMax
        {
            get { return 52; }
        }



        /// <summary>
        /// Min hv supply HV_Supply_Cutoff
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVCutoff, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int HV_Supply_CutoffMin
        {
            get { return  0; } 
        }

        /// <summary>
        /// Max hv supply HV_Supply_Cutoff
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVCutoff, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int HV_Supply_CutoffMax
        {
            // 0xFFFF is 65535, the largest value sixteen bits hold, matching the 0 to 65,535 range
            // in the summary below.
            get { return 0xFFFF; }
        }

        /// <summary>
        /// HV power turns off when voltage > HV_Supply_Cutoff in volts. Inactive if 0. The default value is 0. 
        /// Value set from 0 to 65,535.  This functionality is external from the machine’s overload detection.
        /// The cutoff property has nothing to do with Power Limit detection (which has a fixed droop internal calculation).
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVCutoff, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int HV_Supply_Cutoff
        {
            // Reads PROPID_RCVR_HV_CUTOFF in get mode. Per the summary, a reply of 0 means the
            // voltage cutoff is inactive.
            get
            {
                //JSR_CMD_RCVR_RSET_HV_CUTOFF 61
                uint propVal;
                string settingName = CustomSettingName_RcvrHVCutoff;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_RCVR_HV_CUTOFF,
                    true,
                    0,  //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_RcvrHVCutoff;

                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                // Validation precedes the int-to-uint cast below. That cast would turn a negative
                // int into a large uint, for example -1 into 4294967295.
                testNewValueForSetting(settingName, value);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_RCVR_HV_CUTOFF,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        /// <summary>
        /// Min hv supply HV_Supply_Amps_Cutoff
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVAmpsCutoff, PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int HV_Supply_Amps_CutoffMin
        {
            get { return 0; }
        }

        /// <summary>
        /// Max hv supply HV_Supply_Amps_Cutoff
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVAmpsCutoff, PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int HV_Supply_Amps_CutoffMax
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// HV power turns off when Amperage[not the same as power] > HV_Supply_Amps_Cutoff in mA. Inactive if 0. The default value is 0. 
        /// Value set from 0 to 65,535.  
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVAmpsCutoff, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int HV_Supply_Amps_Cutoff
        {
            // Same pattern as HV_Supply_Cutoff, but with PROPID_RCVR_HV_AMPS_CUTOFF. The value is
            // a current limit in mA, and 0 leaves it inactive.
            get
            {
                //JSR_CMD_RCVR_RSET_HV_AMP_CUTOFF 62
                uint propVal;
                string settingName = CustomSettingName_RcvrHVAmpsCutoff;
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_RCVR_HV_AMPS_CUTOFF,
                    true,
                    0,  //no value to set
                    out propVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error reading " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("get " + settingName + " succeeded.  uint32: " + propVal);

                    return (int)propVal;
                }
            }
            set
            {
                uint oldPropVal;
                string settingName = CustomSettingName_RcvrHVAmpsCutoff;
                // Factory-mode check, then validation, then one write, matching the voltage cutoff
                // setter.
                if (!m_bFactoryMode)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_INVALID_VALUE_ERROR, "Error, the property '{0}',  can only be written when in Factory mode.");
                }

                testNewValueForSetting(settingName, value);
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT res = m_parentUsbDevice.do_GetSetInt_transaction(
                    m_prId.PulserReceiverIndex == PulserReceiverBase.RECEIVER_INDEX_FIRST,
                    USBPACKET.PROPID_RCVR_HV_AMPS_CUTOFF,
                    false,
                    (uint)value,
                    out oldPropVal,
                    null);

                if (res != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSR_REMOTE_ERROR, "Error writing " + settingName + " failure: " + res.ToString());
                }
                else
                {
                    JSRDotNET_Logger.logstrSignificant("set " + settingName + " succeeded.  uint32: " + oldPropVal);
                }
            }
        }


        /// <summary>
        /// Min HV_Supply_Cutoff_CountCount
        /// </summary>
        [PulserSetting("RcvrHVCutoffCount", PulserPropertyRole.MIN, IsFactoryProperty = true)]
        public int HV_Supply_Cutoff_DelayMin
        {
            // These limits are registered under the setting name "RcvrHVCutoffCount", so a lookup
            // by that name finds them whatever the C# property names are.
            get { return 0; }
        }

        /// <summary>
        /// Max HV_Supply_Cutoff_CountCount
        /// </summary>
        [PulserSetting("RcvrHVCutoffCount", PulserPropertyRole.MAX, IsFactoryProperty = true)]
        public int HV_Supply_Cutoff_DelayMax
        {
            // 0x7FFF is 32767, the largest positive 16-bit signed value and half the upper limit
            // of the two cutoffs above.
            get { return 0x7FFF; }
        }

        
    }
}
