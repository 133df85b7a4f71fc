/*
 * Exposes receiver hardware registers and EEPROM fields as properties and methods on the partial
 * pulser-receiver class. Most accessors follow one pattern: call
 * m_parentUsbDevice.do_GetSetInt_transaction with a USB_RW_COMMANDS byte, a get/set flag and a
 * 32-bit argument. Any result other than SUCCESS throws ExceptionZALRAVEXDotNET with
 * ERR_READ_WRITE; otherwise the accessor logs and converts the uint reply to int or bool. Some
 * properties return cached fields such as m_rcvrState or fixed values and send no command at all.
 * The OEM-data and unit-serial-number properties go through the EEPROM read and write helpers
 * instead, and several writes are refused unless factory mode is on.
 */
using System;
using ValroLio;
using static ObdeFen.ZALRAVEXDotNET_Dpr650;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObdeFen {

    public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase {

        /// <summary>
        /// Round-trips one integer with the device through the HV_SUPPLY_CUTOFF_DELAY command. The
        /// get and set bodies are the template that most integer properties below repeat with a
        /// different command byte.
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVCutoffDelay, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int HV_Supply_Cutoff_Delay
        {
            get
            {
                // Filled by the out parameter of the transaction; on a get it carries the device's
                // value.
                uint returnedValue;
                const string PropName = CustomSettingName_RcvrHVCutoffDelay;

                // The first argument is true only when m_prId.PulserReceiverIndex is 0. Every
                // do_GetSetInt_transaction call in this file computes it the same way, so all of
                // them address the same receiver.
                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 
                    (byte)USB_RW_COMMANDS.HV_SUPPLY_CUTOFF_DELAY, true/*get*/,
                    0, out returnedValue);

                // Any non-SUCCESS result throws before logging or returning, so callers never
                // receive a value from a failed read.
                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                // The reply is reinterpreted as int. In the default unchecked context, a reply
                // above int.MaxValue comes back negative, for example 0xFFFFFFFF becomes -1.
                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                // A negative value wraps when cast to uint, for example -1 becomes 0xFFFFFFFF,
                // unless testNewValueForSetting rejects it first.
                uint valToSet=(uint)value;
                const string PropName = CustomSettingName_RcvrHVCutoffDelay;

                // Validation runs before the transaction, so if testNewValueForSetting throws, no
                // USB command is sent.
                testNewValueForSetting(PropName, value);

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.HV_SUPPLY_CUTOFF_DELAY, false/*set*/,
                    (uint)valToSet, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                // On a set, returnedValue holds whatever the device replied to the write, and that
                // reply is what gets logged.
                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }
        
        /// <summary>
        /// Same get/set template over MAX_TRAILING_ATTEN, except that the setter adds a
        /// factory-mode gate ahead of validation.
        /// </summary>
        [PulserSetting(CustomSettingName_MaxTrailingAtten, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int MaxTrailingAtten
        {
            get
            {
                uint returnedValue;
                const string PropName = DPR650_JSRHidPulserReceiver.CustomSettingName_MaxTrailingAtten;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.MAX_TRAILING_ATTEN, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                uint valToSet = (uint)value;
                const string PropName = DPR650_JSRHidPulserReceiver.CustomSettingName_MaxTrailingAtten;

                // This check reads m_bFactoryMode directly and throws ERR_VALID_RANGE. The other
                // factory-gated members in this file test FactoryModeEnabled and throw
                // ERR_NOT_APPLICABLE, so callers catching by error code must handle both.
                if (!(m_bFactoryMode))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_VALID_RANGE,
                            string.Format("Error, the property '{0}',  can only be written when in Factory mode.", PropName));
                }

                // Runs only once the factory-mode check has passed, so in normal mode the value is
                // never validated or sent.
                testNewValueForSetting(PropName, value);

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.MAX_TRAILING_ATTEN, false/*set*/,
                    (uint)valToSet, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName +" failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }

        [PulserSetting("Temperature", PulserPropertyRole.DIRECT)]
        public int Temperature
        {
            get
            {
                return 0;
            }
        }

        [PulserSetting(CustomSettingName_PulserTriggerOutputEnable, PulserPropertyRole.DIRECT, IsVolatile = true/*Do not attempt to readback from firmware*/)]
        public bool PulserTriggerOutputEnable
        {
            get { return true; }
            set
            {
                uint valToSet = (uint)(value ? 1 : 0);
                const string PropName = CustomSettingName_PulserTriggerOutputEnable;
                testNewValueForBooleanSetting(PropName, valToSet);
            }
        }

        public int LEDConfiguration
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Raw read and write of TR_CNTL_WIDTH. It has no PulserSetting attribute, and the setter
        /// has no validation or factory-mode gate, so any int reaches the device as its uint bit
        /// pattern.
        /// </summary>
        public int BridgeCntlWidth
        {
            get
            {
                uint returnedValue;
                const string PropName = CustomSettingName_BridgeCntlWidth;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.TR_CNTL_WIDTH, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_BridgeCntlWidth;

                // The int is sent as its uint bit pattern, so -1 goes out as 0xFFFFFFFF.
                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.TR_CNTL_WIDTH, false/*set*/,
                    (uint)value, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }

        /// <summary>
        /// Same raw, ungated template as BridgeCntlWidth, but over the SW_CTLY_WIDTH command.
        /// </summary>
        public int SwitchCntlWidth
        {
            get
            {
                uint returnedValue;
                const string PropName = CustomSettingName_SwitchCntlWidth;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.SW_CTLY_WIDTH, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_SwitchCntlWidth;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.SW_CTLY_WIDTH, false/*set*/,
                    (uint)value, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }

        /// <summary>
        /// Raw integer read and write of BOOTLOADER_ENABLE with no factory gate or range check. The
        /// property returns the device's reply unchanged and writes the caller's value unchanged.
        /// </summary>
        public int BootloaderEnable
        {
            get
            {
                uint returnedValue;
                const string PropName = CustomSettingName_BootloaderEnable;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.BOOTLOADER_ENABLE, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_BootloaderEnable;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.BOOTLOADER_ENABLE, false/*set*/,
                    (uint)value, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }

        /// <summary>
        /// Reads and writes both go through RCVR_EEPROM_READCKSUM, and only the get/set flag
        /// differs. The setter alone is factory-gated.
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrEepromCksum, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int RcvrEepromCksum
        {
            get
            {
                uint returnedValue;
                const string PropName = DPR650_JSRHidPulserReceiver.CustomSettingName_RcvrEepromCksum;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.RCVR_EEPROM_READCKSUM, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_RcvrEepromCksum;

                // The factory-mode gate fires before any USB traffic and throws
                // ERR_NOT_APPLICABLE.
                if (!FactoryModeEnabled)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                            PropName + " can only be written when in Factory Mode");
                }

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.RCVR_EEPROM_READCKSUM, false/*set*/,
                    (uint)value, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                    returnedValue);
            }
        }

        /// <summary>
        /// Factory-gated command that writes argument 0 to RCVR_RESET_REMOTE_PULSER and throws on a
        /// failed transaction.
        /// </summary>
        internal void ResetRemotePulser()
        {
            uint returnedValue;
            const string PropName = CustomSettingName_RcvrResetRemotePulser;

            if (!FactoryModeEnabled)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                        PropName + " can only be written when in Factory Mode");
            }

            TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                (byte)USB_RW_COMMANDS.RCVR_RESET_REMOTE_PULSER, false/*set*/,
                0, out returnedValue);

            if (result != TRANSACTIONRESULT.SUCCESS)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                    "Error writing " + PropName + " failure: " + result.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                returnedValue);
        }

        /// <summary>
        /// Sends the same RCVR_RESET_REMOTE_PULSER command as ResetRemotePulser. The only
        /// differences are argument 1 instead of 0 and the CustomSettingName_RcvrReset name used in
        /// messages.
        /// </summary>
        internal void ResetReceiver()
        {
            uint returnedValue;
            const string PropName = CustomSettingName_RcvrReset;

            if (!FactoryModeEnabled)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                        PropName + " can only be written when in Factory Mode");
            }

            TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                (byte)USB_RW_COMMANDS.RCVR_RESET_REMOTE_PULSER, false/*set*/,
                1, out returnedValue);

            if (result != TRANSACTIONRESULT.SUCCESS)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                    "Error writing " + PropName + " failure: " + result.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  uint32: " +
                returnedValue);
        }

        /// <summary>
        /// Sends iRadians as the argument of a COSTEST set and interprets the reply as a signed
        /// 16-bit number. Unlike the properties, it does not throw when the transaction fails.
        /// </summary>
        public int CosineTest(int iRadians)
        {
            int retval = 0;
            uint returnedVal;

            TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                (byte)USB_RW_COMMANDS.COSTEST, false/*set*/,
                (uint)iRadians, out returnedVal);

            // The cast keeps only the low 16 bits as a signed value. For example, a reply of
            // 0x0000FFFE gives -2, 0x00007FFF gives 32767, and 0x00018000 gives -32768.
            Int16 retvaltemp = (Int16)returnedVal;

            retval = (int)retvaltemp;

            // A failed transaction is only logged. The method still returns the value derived from
            // returnedVal.
            if (result != TRANSACTIONRESULT.SUCCESS)
            {
                JSRDotNET_Logger.logException("CosineTest usb transaction failed!");
            }
            else
            {
                JSRDotNET_Logger.logstrSignificant(string.Format("CosineTest.  Arg: {0} Result: {1}",
                    iRadians, retval));
            }
           
            return retval;
        }

        /// <summary>
        /// Sends index with HVLUTCHECK and returns the low 16 bits of the reply sign-extended to
        /// int, logging the argument and the result.
        /// </summary>
        public int HVLutCheck(int index)
        {
            int retval = 0;
            uint returnedVal;

            m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
               (byte)USB_RW_COMMANDS.HVLUTCHECK, false/*set*/,
               (uint)index, out returnedVal);

            // Same 16-bit signed narrowing as in CosineTest: a reply of 0xFFFF gives -1.
            Int16 retvaltemp = (Int16)returnedVal;

            retval = (int)retvaltemp;
           
            JSRDotNET_Logger.logstrSignificant(string.Format("HVLutCheck.  Arg: {0} Result: {1}",
                index, retval));

            return retval;
        }

        /// <summary>
        /// Read-only property. It issues the same SET_HV_SUPPLY_DAC get as RcvrHVDac, but with
        /// argument 1 instead of 0, and treats the reply as a signed 16-bit quantity.
        /// </summary>
        [PulserSetting("HVDAC_Correction", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int HVDAC_Correction
        {
            get
            {
                uint returnedVal;
                int retval = 0;
                const string PropName = CustomSettingName_RcvrHVDac;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.SET_HV_SUPPLY_DAC/*get*/, true/*get*/,
                    1, out returnedVal);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                // Logs at verbose level rather than significant, unlike most reads in this file.
                JSRDotNET_Logger.logstrVerbose("get " + PropName +
                    " succeeded.  uint32: " + returnedVal);

                retval = (int)returnedVal;

                // Manual 16-bit sign extension maps replies 32768 through 65535 to -32768 through
                // -1. For example, 65500 becomes 65500 - 65536 = -36, while 32767 stays 32767.
                if (retval > 32767)
                {
                    retval = (int)(returnedVal - 65536);
                }
                return retval;
            }
        }

        /// <summary>
        /// The get issues SET_HV_SUPPLY_DAC with argument 0 and returns the reply unsigned-as-int.
        /// The set is factory-gated and does not call testNewValueForSetting, so the value goes to
        /// the device without a range check.
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVDac, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int RcvrHVDac
        {
            get
            {
                uint returnedValue;
                const string PropName = CustomSettingName_RcvrHVDac;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.SET_HV_SUPPLY_DAC, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrVerbose("get " + PropName +
                    " succeeded.  uint32: " + returnedValue);

                return (int)returnedValue;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_RcvrHVDac;

                if (!FactoryModeEnabled)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                            PropName + " can only be written when in Factory Mode");
                }
                 
                int newvalue = value;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.SET_HV_SUPPLY_DAC, false/*set*/,
                    (uint)newvalue, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

           
                // The device's reply to the write is logged as the old value next to the value
                // just sent.
                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded. New val: " + newvalue + " old value: " + returnedValue);
            }
        }

        /// <summary>
        /// Read-only HV value from READ_HV_ADC. The error check and the return happen on every
        /// read.
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVAdc , PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int RcvrHVAdc
        {
           get
           {
               uint returnedValue;
               const string PropName = DPR650_JSRHidPulserReceiver.CustomSettingName_RcvrHVAdc;

               TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                   (byte)USB_RW_COMMANDS.READ_HV_ADC, true/*get*/,
                   0, out returnedValue);

               if (result != TRANSACTIONRESULT.SUCCESS)
               {
                   throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                       "Error reading " + PropName + " failure: " + result.ToString());
               }

               // Logging happens only while m_bLocalCopyOfHVSupplyEnable is set; the value is
               // returned either way.
               if (m_bLocalCopyOfHVSupplyEnable)
               {
                   JSRDotNET_Logger.logstr(JSRDotNET_Logger.LOGLEVEL.VERBOSE, "get " + PropName + " succeeded.  uint32: " +
                       returnedValue);
               }

               return (int)returnedValue;
           } 
        }

        /// <summary>
        /// Both directions use the READ_HV_ANTIDROOP_ENABLE command and map the bool to 0 or 1. The
        /// setter has no factory gate.
        /// </summary>
        [PulserSetting(CustomSettingName_RcvrHVAntiDroopEnable, PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public bool HVAntiDroopEnable
        {
            get
            {
                uint returnedValue;
                const string PropName = DPR650_JSRHidPulserReceiver.CustomSettingName_RcvrHVAntiDroopEnable;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.READ_HV_ANTIDROOP_ENABLE, true/*get*/,
                    0, out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error reading " + PropName + " failure: " + result.ToString());
                }

                JSRDotNET_Logger.logstrSignificant("get " + PropName + " succeeded.  uint32: " +
                    returnedValue);

                // Any nonzero reply counts as enabled: 1 and 2 both give true, and only 0 gives
                // false.
                return (0 == returnedValue) ? false : true;
            }
            set
            {
                uint returnedValue;
                const string PropName = CustomSettingName_RcvrHVAntiDroopEnable;

                TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0,
                    (byte)USB_RW_COMMANDS.READ_HV_ANTIDROOP_ENABLE, false/*set*/,
                    (uint)(value ? 1 : 0), out returnedValue);

                if (result != TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_READ_WRITE,
                        "Error writing " + PropName + " failure: " + result.ToString());
                }

                // The reply to the write is logged as the old value, beside the 0 or 1 that was
                // sent.
                JSRDotNET_Logger.logstrSignificant("set " + PropName + " succeeded.  oldvalue: " +
                    returnedValue + " NewValue: " + (value ? 1 : 0).ToString());
            }
        }

       /// <summary>
       /// Shares the setting name HVMeasurement with the value property below. This attribute
       /// carries the DIRECTSUPPORTED role and that one the DIRECT role, pairing the support flag
       /// with the value; the same pairing repeats for the other Supported properties here.
       /// </summary>
       [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public override bool HVMeasurementSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Computed from the cached high and low bytes in m_rcvrState with no USB transaction. The
        /// scale factor depends on the receiver firmware version.
        /// </summary>
        [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override double HVMeasurement
        {
            get
            {
                // Check if Firmware supports the new format for HV Supply readback
                uint fwVersion = (uint)DPR650_JSRHidPulserReceiver.FirmwareVerToInt(ReceiverFirmwareVer);
                // Below 145, as returned by FirmwareVerToInt, the 16-bit raw count is divided by
                // 10; at 145 and above it is divided by 32. For example, lo 32 and hi 1 give 32 +
                // 256 = 288, which reads as 28.8 on older firmware and 9.0 on newer.
                if (fwVersion < 145)
                {
                    return (double)(m_rcvrState.rcvr_HV_LoByte + (m_rcvrState.rcvr_HV_HiByte * 256)) / 10.0;
                }
                else
                {
                    return (double)(m_rcvrState.rcvr_HV_LoByte + (m_rcvrState.rcvr_HV_HiByte * 256)) / 32.0;
                }
            }
        }

        /// <summary>
        /// Reports no support. The matching ReceiverSupplyVoltages getter returns an empty array,
        /// not null.
        /// </summary>
        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSupplyVoltagesSupported
        {
            get { return false; }
        }

        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECT)]
        public override string[] ReceiverSupplyVoltages
        {
            get
            {
                List<string> dummy = new List<string>();

                return dummy.ToArray();
            }
        }

        /// <summary>
        /// Always returns four entries. Slot 0 is the only one that can come from another property;
        /// slots 1 to 3 are copied from the cached m_rcvrState attenuator bytes.
        /// </summary>
        [PulserSetting("AttenValues", PulserPropertyRole.DIRECT, IsFactoryProperty = true)]
        public int[] AttenValues
        {
            get
            {
                int[] vals = new int[4];
                int dynamicPwrAtten = 0;
                // Dynamic pulse power Attenuator
                // The dynamic Attenuator value needs to be set to the Primary's Attenuator value for optimal
                // noise performance if the remote attenuator is in HI-Gain mode.
                if (IsPulserPresent && 2 == m_rpEepromValues.gainType)
                {
                    dynamicPwrAtten = PulserAtten;
                }
                // Without a pulser, or with any other gainType, slot 0 stays 0.
                vals[0] = dynamicPwrAtten;
                vals[1] = m_rcvrState.rcvr_Atten_2_Data;
                vals[2] = m_rcvrState.rcvr_Atten_3_Data;
                vals[3] = m_rcvrState.rcvr_Atten_4_Data;
                return vals;
            }
        }

        /// <summary>
        /// Returns the cached m_strModel without device access.
        /// </summary>
        [PulserSetting("Model", PulserPropertyRole.DIRECT)]
        public string Model
        {
            get { return m_strModel; }
        }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] PulserOEMData
        {
            // Returns the eight OEM bytes stored at offset 2000 of the pulser EEPROM, or eight
            // zeros when no pulser is present.
            get
            {
                // read relevant EEPROM data from RP EEPROM and return it.
                byte[] retVal = new byte[8];
                // The buffer is NUM_HV_CAL_VOLTAGES bytes long, but only the first 8 are kept.
                // Array.Copy needs the buffer to hold at least 8 bytes.
                byte[] eepromRowArr = new byte[NUM_HV_CAL_VOLTAGES];

                if (IsPulserPresent)
                {
                    readRpEEPromBytes(2000, eepromRowArr);
                    Array.Copy(eepromRowArr, retVal, retVal.Length);
                    JSRDotNET_Logger.logstrSignificant(string.Format("Read OEM Bytes: 0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
                        retVal[0], retVal[1], retVal[2], retVal[3]));
                    JSRDotNET_Logger.logstrSignificant(string.Format("Read OEM Bytes: 0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
                        retVal[4], retVal[5], retVal[6], retVal[7]));
                }
                else
                {
                    // With no pulser the getter logs and returns zeros instead of throwing, unlike
                    // the setter, which throws ERR_NO_PULSER.
                    JSRDotNET_Logger.logException("Error: PulserOEMData cannot be read when no pulser is attached!  Returning all zeros.");
                    for (int index = 0; index < retVal.Length; index++)
                    {
                        retVal[index] = 0;
                    }
                }
                return retVal;
            }

            set
            {
                // copy 8 bytes of OEMdata into the PulserEEPROM image
                if (IsPulserPresent)
                {
                    // The logging indexes value[0] through value[7] before any write, so a shorter
                    // array throws before the EEPROM changes. Bytes past the eighth are ignored.
                    JSRDotNET_Logger.logstrSignificant(string.Format("Write OEM Bytes: 0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
                        value[0], value[1], value[2], value[3]));
                    JSRDotNET_Logger.logstrSignificant(string.Format("Write OEM Bytes: 0x{0:x2}, 0x{1:x2}, 0x{2:x2}, 0x{3:x2}",
                        value[4], value[5], value[6], value[7]));
                    for (int index = 0; index < 8; index++)
                    {
                        // Each byte write runs with m_bFactoryMode forced to true, whatever mode
                        // the caller is in. The caller's mode is restored after every byte.
                        bool tempVal = m_bFactoryMode;
                        m_bFactoryMode = true;
                        // Writes offsets 2000 through 2007, the same range the getter reads back.
                        writeRpEEPromByte(2000 + index, value[index]);
                        m_bFactoryMode = tempVal;
                    }
                }
                else throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NO_PULSER, "Error! cannot write to " +
                    "PulserOEMData when no pulser is attached.");
            }
        }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserOEMDataSupported
        {
            get { return true; }
        }

        /// <summary>
        /// True only on the primary receiver, the same condition that the UnitSerialNum getter and
        /// setter enforce.
        /// </summary>
        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitSerialNumSupported
        {
            get { return m_bIsPrimary; }
        }

        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECT)]
        public override string UnitSerialNum
        {
            get 
            {
                // A secondary receiver throws ERR_NOT_APPLICABLE before any EEPROM access.
                if (!m_bIsPrimary)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                        "Unit Serial Number not supported on Secondary Receivers!");
                }
                // Acts as a lazy cache. The EEPROM row at 1968 is read only while
                // m_strUnitSerialNum equals string.Empty; after that, gets return the cached
                // string without a device transaction.
                if (string.Empty == m_strUnitSerialNum)
                {
                    byte[] eepromRowArr = new byte[NUM_HV_CAL_VOLTAGES];
                    readRcvrEEPromBytes(1968, eepromRowArr);

                    m_strUnitSerialNum = EEPROM_Values.BytesToString(eepromRowArr);

                    JSRDotNET_Logger.logstrSignificant("get UnitSerialNum succeeded.  Unit Serial Num: " +
                        m_strUnitSerialNum);
                }
                return m_strUnitSerialNum;
            }
            set
            {
                // Outside factory mode the setter returns without writing and without throwing.
                // The primary-receiver check applies only inside factory mode.
                if (FactoryModeEnabled)
                {
                    if (!m_bIsPrimary)
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERR_NOT_APPLICABLE,
                            "Unit Serial Number not supported on Secondary Receivers!");
                    }
                    // The cache is updated before the EEPROM write, so later gets return this
                    // value without rereading the EEPROM.
                    m_strUnitSerialNum = value;

                    byte[] bRow12 = new byte[NUM_HV_CAL_VOLTAGES];

                    // EEPROM_Values.StringToBytes packs the serial string into a
                    // NUM_HV_CAL_VOLTAGES-byte row.
                    bRow12 = EEPROM_Values.StringToBytes(m_strUnitSerialNum, new byte[NUM_HV_CAL_VOLTAGES]);

                    JSRDotNET_Logger.logstrSignificant(string.Format("Writing new Unit Serial Number {0} to EEPROM",
                        value));

                    // Writes the row at offset 1968, the same offset the getter reads from.
                    writeRcvrEEPromRow(1968, bRow12);

                    // Waits for the receiver EEPROM write to finish before logging success.
                    waitForRcvrEEPromWriteToFinish("UnitSerialNumber Write");

                    JSRDotNET_Logger.logstrSignificant("set UnitSerialNum succeeded.  Unit Serial Num: " +
                        value);
                }

            }
        }

        /// <summary>
        /// Like UnitSerialNumSupported, this is true only on the primary receiver.
        /// </summary>
        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitModelNameSupported
        {
            get { return m_bIsPrimary; }
        }

        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverOEMDataSupported
        {
            get { return true; }
        }

        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] ReceiverOEMData
        {
            // Reads eight bytes from offset 1960 of the receiver EEPROM. No pulser is needed and
            // there is no factory gate.
            get
            {
                byte[] retVal = new byte[8];
                string PropName = "ReceiverOEMData";

                readRcvrEEPromBytes(1960, retVal);

                JSRDotNET_Logger.logstrSignificant("Getting Property " + PropName + " from Receiver");
                JSRDotNET_Logger.logstrSignificant(string.Format("0x{0:X2}, 0x{1:X2}, 0x{2:X2}, 0x{3:X2}, 0x{4:X2}, 0x{5:X2}, " +
                    "0x{6:X2}, 0x{7:X2}", retVal[0], retVal[1], retVal[2], retVal[3], retVal[4], retVal[5], retVal[6], retVal[7])); 
                
                return retVal;
            }

            set
            {
                // Anything other than exactly 8 bytes is rejected before the EEPROM is touched.
                if (value.Length != 8)
                {
                    throw new ArgumentException("OEMData must be an array of 8 bytes");
                }
                byte[] eepromRowArr = new byte[NUM_HV_CAL_VOLTAGES];
                string PropName = "ReceiverOEMData";

                // Read-modify-write: the full row at 1952 is read, then bytes 8 to 15 of the row
                // (EEPROM 1960 to 1967) are replaced and bytes 0 to 7 are kept. The getter,
                // reading 8 bytes at 1960, then sees the new data. This needs NUM_HV_CAL_VOLTAGES
                // to be at least 16.
                readRcvrEEPromBytes(1952, eepromRowArr);
                Array.Copy(value, 0, eepromRowArr, 8, 8);
                // The whole row is written back at 1952 with the RW_RCVR_EEPROM_PAGE0_2 command,
                // called directly on the parent USB device.
                this.m_parentUsbDevice.do_EEPROM_transaction((byte)USB_RW_COMMANDS.RW_RCVR_EEPROM_PAGE0_2,
                    m_prId.PulserReceiverIndex == 0,
                    1952, eepromRowArr);

                // Blocks on waitForRcvrEEPromWriteToFinish before logging, so the setter returns
                // only after the wait.
                waitForRcvrEEPromWriteToFinish("OEMData Write Page 1");

                JSRDotNET_Logger.logstrSignificant("Setting Property " + PropName + " to Receiver");
                JSRDotNET_Logger.logstrSignificant(string.Format("0x{0:X2}, 0x{1:X2}, 0x{2:X2}, 0x{3:X2}, 0x{4:X2}, 0x{5:X2}, " +
                    "0x{6:X2}, 0x{7:X2}", eepromRowArr[0], eepromRowArr[1], eepromRowArr[2], eepromRowArr[3], eepromRowArr[4],
                    eepromRowArr[5], eepromRowArr[6], eepromRowArr[7]));
            }
        }
    }
}
