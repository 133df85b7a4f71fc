using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using ValroLio;

namespace AlvoNix
{
    /// <summary>
    /// The PureView board's one pulser/receiver. Its settings are the board's integer properties,
    /// read and written by property id; its serial number is the board's serial string; the ranges,
    /// value lists and names it reports come from the JSON description kept gzipped in the board's
    /// EEPROM, read when the board is discovered.
    /// </summary>
    public class JSRHidPulserReceiver : PulserReceiverImpl
    {
        /// <summary>
        /// The board's property id for each setting role it holds, keyed by the property name.
        /// </summary>
        private static readonly Dictionary<string, byte> m_propIds = new Dictionary<string, byte>();

        private readonly JSRHidLibrary m_lib;
        private readonly UsbHidDevice m_usbDevice;
        private readonly uint m_eepromSize;
        private readonly JObject m_description;

        static JSRHidPulserReceiver()
        {
            m_propIds.Add("DampingIndex", USBPACKET.PROPID_DAMPING_INDEX);
            m_propIds.Add("Gain", USBPACKET.PROPID_GAIN_VALUE);
            m_propIds.Add("HighPassFilterIndex", USBPACKET.PROPID_HIGHPASSFILTER_INDEX);
            m_propIds.Add("LowPassFilterIndex", USBPACKET.PROPID_LOWPASSFILTER_INDEX);
            m_propIds.Add("HVSupplyIndex", USBPACKET.PROPID_HVSUPPLY_INDEX);
            m_propIds.Add("LEDBlinkModeIndex", USBPACKET.PROPID_LEDBLINKMODE_INDEX);
            m_propIds.Add("PulseEnergyIndex", USBPACKET.PROPID_PULSEENERGY_INDEX);
            m_propIds.Add("PulseRepetitionFrequencyIndex", USBPACKET.PROPID_PULSEREPETITIONFREQUENCY_INDEX);
            m_propIds.Add("PulserImpedance", USBPACKET.PROPID_PULSERIMPEDANCE_INDEX);
            m_propIds.Add("PulserTriggerCount", USBPACKET.PROPID_PULSERTRIGGERCOUNT_VALUE);
            m_propIds.Add("ReceiverMode", USBPACKET.PROPID_RECEIVERMODE_INDEX);
            m_propIds.Add("TriggerEdgePolarity", USBPACKET.PROPID_TRIGGEREDGEPOLARITY_INDEX);
            m_propIds.Add("TriggerImpedance", USBPACKET.PROPID_TRIGGERIMPEDANCE_INDEX);
            m_propIds.Add("TriggerSource", USBPACKET.PROPID_TRIGGERSOURCE_INDEX);
            m_propIds.Add("EnergyPerPulse", USBPACKET.PROPID_ENERGYPERPULSE_VALUE);
            m_propIds.Add("HVSupply", USBPACKET.PROPID_HVSUPPLY_VALUE);
            m_propIds.Add("HVSupplyEnable", USBPACKET.PROPID_HVSUPPLYENABLE_VALUE);
            m_propIds.Add("PulseRepetitionFrequency", USBPACKET.PROPID_PULSEREPETITIONFREQUENCY_VALUE);
            m_propIds.Add("TriggerEnable", USBPACKET.PROPID_TRIGGERENABLE_VALUE);
            m_propIds.Add("PulserIsPulsing", USBPACKET.PROPID_ISPULSING);
        }

        /// <summary>
        /// Reads the description from the EEPROM (header at block 0). A board whose EEPROM holds no
        /// readable description is refused, unless ALLOW_HARDCODED_JSON (the built-in description)
        /// or ALLOW_CORRUPTED_EEPROM (no description) is set; a board whose ids differ from those
        /// the description names is refused unless ALLOW_HWID_MISMATCH is set.
        /// </summary>
        internal JSRHidPulserReceiver(JSRHidLibrary lib, UsbHidDevice usbDevice, IPulserReceiverIdentity id)
            : base(id)
        {
            m_lib = lib;
            m_usbDevice = usbDevice;
            try
            {
                USBPACKET reply;
                check(lib.do_Query_transaction(usbDevice.HidDevice, USBPACKET.PACKETSUBTYPE_GET_EEPROM_SIZE, 0, out m_eepromSize, out reply), "EEPROM size");
                string text;
                string message;
                int errCode;
                EEPromIO io = new EEPromIO(this);
                EEPromRemoteString eepromString = new EEPromRemoteString(0, 32, io.getMaxBlockNum(), io);
                if (!eepromString.readStringFromEEProm(out text, out errCode, out message))
                {
                    JSRDotNET_Logger.logstrSignificant("{0}: {1}", id, message);
                    if (lib.AllowHardcodedJson)
                        text = new StreamReader(typeof(JSRHidPulserReceiver).Assembly.GetManifestResourceStream("AlvoNix.PureView.json")).ReadToEnd();
                    else if (lib.AllowCorruptedEEProm)
                        text = "{}";
                    else
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.EEPROM_CONTENT_ERROR, message);
                }
                m_description = JObject.Parse(text);
                string[] hwIdNames = new string[] { "PulserBoardId", "MainBoardId" };
                byte[] hwIdPropIds = new byte[] { USBPACKET.PROPID_PULSERBOARDID, USBPACKET.PROPID_MAINBOARDID };
                for (int i = 0; i < hwIdNames.Length; i++)
                {
                    if (m_description[hwIdNames[i]] != null && (uint)m_description[hwIdNames[i]] != transact(hwIdPropIds[i], true, 0) && !lib.AllowHardwareIdMismatch)
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PULSER_RECEIVER_MISMATCH, String.Format("{0}: {1} differs from the EEPROM description", id, hwIdNames[i]));
                }
            }
            catch (Exception)
            {
                usbDevice.close();
                throw;
            }
        }

        public override bool UnitSerialNumSupported { get { return true; } }

        public override string UnitSerialNum
        {
            get { return (string)getValue(PROP_NAMES.UNITSERIALNUM, PulserPropertyRole.DIRECT); }
            set
            {
                setValue(PROP_NAMES.UNITSERIALNUM, PulserPropertyRole.DIRECT, value);
                resetPulserInfoCache();
            }
        }

        /// <summary>
        /// A role the board holds is read from it; the serial and Info come from the board too;
        /// every other role is the description's value of that name, if any. Values have the type
        /// of the role's property, as callers reading by name expect.
        /// </summary>
        protected override object instrumentGetValue(string settingName, PulserPropertyRole role, int idx)
        {
            string name = propertyName(settingName, role, idx);
            Type type = roleType(settingName, role, Math.Max(idx, 0));
            string serial;
            if (m_propIds.ContainsKey(name))
            {
                int value = (int)transact(m_propIds[name], true, 0);
                return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            }
            if (name == PROP_NAMES.UNITSERIALNUM || name == PROP_NAMES.INFO)
            {
                check(m_lib.do_GetSetString_transaction(m_usbDevice.HidDevice, true, "", out serial), name);
                if (name == PROP_NAMES.INFO)
                    return new string[] { "Firmware Version", transact(USBPACKET.PROPID_FIRMWAREVERSION, true, 0).ToString(), "ReceiverSerialNum", serial, "EEPROM Size", m_eepromSize.ToString() };
                return serial;
            }
            if (name == PROP_NAMES.ISPULSERPRESENT)
                return true;
            JToken token = m_description[name];
            if (token != null)
                return token.ToObject(type);
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            return null;
        }

        protected override void instrumentSetValue(string settingName, PulserPropertyRole role, int idx, object value)
        {
            string name = propertyName(settingName, role, idx);
            string serial;
            if (m_propIds.ContainsKey(name))
                transact(m_propIds[name], false, Convert.ToUInt32(value));
            else if (name == PROP_NAMES.UNITSERIALNUM)
                check(m_lib.do_GetSetString_transaction(m_usbDevice.HidDevice, false, (string)value, out serial), name);
            else
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, name + " cannot be set on this board");
        }

        /// <summary>
        /// Names the program reads as strings: pulser presence, and the pulser model by its key
        /// "PulserModel", which is the PulserModelName setting.
        /// </summary>
        protected override SettingRoleNames.SettingId getCustomPulserPropertyValue(string strProp)
        {
            if (strProp == PRPropertyNames.PulserModelName)
                return new SettingRoleNames.SettingId(PROP_NAMES.PULSERMODELNAME, PulserPropertyRole.DIRECT);
            if (strProp == PROP_NAMES.ISPULSERPRESENT)
                return new SettingRoleNames.SettingId(strProp, PulserPropertyRole.DIRECT);
            return base.getCustomPulserPropertyValue(strProp);
        }

        /// <summary>
        /// The board is gone: its handle is closed.
        /// </summary>
        protected override void instrumentForceDetach()
        {
            m_usbDevice.close();
        }

        protected override void instrumentRefresh()
        {
            refreshComplete(true);
        }

        private static string propertyName(string settingName, PulserPropertyRole role, int idx)
        {
            string name = SettingRoleNames.GetPropertyName(settingName, role, idx);
            return (name.Length > 0) ? name : settingName + SettingRoleNames.Get(role);
        }

        /// <summary>
        /// The type of the property that holds the role, found by reflection; object if none does.
        /// </summary>
        private static Type roleType(string settingName, PulserPropertyRole role, int idx)
        {
            foreach (System.Reflection.PropertyInfo property in typeof(JSRHidPulserReceiver).GetProperties())
            {
                foreach (PulserSettingAttribute attr in Attribute.GetCustomAttributes(property, typeof(PulserSettingAttribute), true))
                {
                    if (attr.SettingName == settingName && attr.Role == role && attr.IndexValue == idx)
                        return property.PropertyType;
                }
            }
            return typeof(object);
        }

        private uint transact(byte propId, bool readOnly, uint value)
        {
            uint result;
            check(m_lib.do_GetSetInt_transaction(m_usbDevice.HidDevice, propId, readOnly, value, out result), "Property 0x" + propId.ToString("X2"));
            return result;
        }

        /// <summary>
        /// Turns a failed transaction into the exception of its kind; the board's own refusals are
        /// an unknown property id and a value out of bounds.
        /// </summary>
        private static void check(JSRHidLibrary.TRANSACTIONRESULT result, string what)
        {
            switch (result)
            {
                case JSRHidLibrary.TRANSACTIONRESULT.SUCCESS:
                    return;
                case JSRHidLibrary.TRANSACTIONRESULT.ERROR_UNK_PROPID:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, what + ": unknown to the board");
                case JSRHidLibrary.TRANSACTIONRESULT.ERROR_VALUE_BOUNDS:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, what + ": value out of the board's bounds");
                case JSRHidLibrary.TRANSACTIONRESULT.TIMEOUT:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, what + ": the board did not answer");
                default:
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, what + ": " + result);
            }
        }

        /// <summary>
        /// The board's EEPROM as 32-byte blocks, through the library's EEPROM transactions.
        /// </summary>
        private class EEPromIO : IEEPromIO
        {
            private readonly JSRHidPulserReceiver m_pr;

            internal EEPromIO(JSRHidPulserReceiver pr)
            {
                m_pr = pr;
            }

            public int getMaxBlockNum()
            {
                return (int)m_pr.m_eepromSize / 32 - 1;
            }

            public void writeBlock(int iBlockNum, byte[] thirtyTwoBytes)
            {
                transact("write", iBlockNum, thirtyTwoBytes);
            }

            public byte[] readBlock(int iBlockNum)
            {
                byte[] block = new byte[32];
                Array.Copy(transact("read", iBlockNum, null)._bytes, block, 32);
                return block;
            }

            private USBPACKET transact(string readOrWrite, int iBlockNum, byte[] bytes)
            {
                USBPACKET reply;
                check(m_pr.m_lib.do_Eeprom_transaction(m_pr.m_usbDevice.HidDevice, readOrWrite, (uint)iBlockNum, bytes, out reply), "EEPROM " + readOrWrite + " block " + iBlockNum);
                return reply;
            }
        }
    }
}
