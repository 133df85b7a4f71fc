using System;
using System.Collections.Generic;
using System.Linq;
using ValroLio;
using UsbPrSimple;

namespace MiriRen
{
    public class PulserReceiver_JSRSimple : PulserReceiver_USB
    {
        public const string CustomSettingName_PulserId = "PulserId";
        public const string CustomSettingName_ReceiverId = "ReceiverId";
        public const string CustomSettingName_Temperature = "Temperature";
        public const string CustomSettingName_SupplyVoltages = "SupplyVoltages";
        public const string CustomSettingName_BurnEEPROM = "BurnEEPROM";
        public const string CustomSettingName_GainOffsetI = "GainOffsetI";
        public const string CustomSettingName_GainOffsetD = "GainOffsetD";
        public const string CustomSettingName_GainOffsetMin = "GainOffsetMin";
        public const string CustomSettingName_GainOffsetMax = "GainOffsetMax";

        public const string CustomSettingName_JSONSettings = "JSONSettings";
        public const string CustomSettingName_USB_PR_Device = "UsbPrDevice";

        private double[] m_dVoltageDivisors;
        private string[] m_voltageNames;

        private CalnoRio_JSRSimpleBase m_lib;
        private string m_strFpgaVersion = "(unknown)";
        private string m_strFpgaBuildDate = "(unknown)";

        protected internal PulserReceiver_JSRSimple(CalnoRio_LibBase lib, ValroLio.IPulserReceiverIdentity prid, string channelUniqueName)
            : 
            base(prid)
        {
            m_lib = (CalnoRio_JSRSimpleBase)lib;

            // Starts unassigned. SelectMe throws until a valid index has been set.
            this.m_iJsrSimpleChannelIndex = -1;
            this.m_strChannelUniqueName = channelUniqueName;
        }
 

        //  =================================================
        protected override bool AmISelected
        {
            get
            {
                bool rb = false;
                // Selection is tracked by the unique name, not by index, because indexes can
                // shift.
                rb = m_lib.JsrSimpleLib.ChannelUniqueName == this.LibraryChannelUniqueName;
                return rb;
            }
        }

        /// <summary>
        /// Ths call attempts to select the instrument.  If it cannot, it throws an exception.
        /// </summary>
        protected internal override bool SelectMe()
        {
            bool rb = false;
            // The channel is switched only when the index is inside the library's channel range.
            // Every device access below calls this first, so that commands reach this instrument
            // on the shared library.
            if (0 <= LibraryChannelIndex && m_lib.JsrSimpleLib.ChannelCount > LibraryChannelIndex)
            {
                m_lib.JsrSimpleLib.Channel = this.LibraryChannelIndex;
                rb = true;
            }
            
            if (rb)
                rb  = m_lib.JsrSimpleLib.isDevicePresentAndSelected(this.Id.InstrumentId.SerialNum);

            if (!rb)
            {
                String strMsg = "The '" + Id.InstrumentId.ModelName + "' SerNum: '" +
                    Id.InstrumentId.SerialNum + "' could not be found. Perhaps it has detached?";

                throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.NO_PULSER_RCVR_SELECTED, strMsg);
            }
            return rb;
        }

        public override bool ReceiverModeThruSupported
        {
            get
            {
                bool rb = true;
                this.SelectMe();
                rb = 0 < m_lib.JsrSimpleLib.get_PropertyMaxValueInt32(JSR_PropertyIDEnum.JSR_ID_ReceiverSignalSelect);
                return rb;
            }
        }
        public override TRIGGER_SOURCE TriggerSource
        {
            get
            {
                TRIGGER_SOURCE val = TRIGGER_SOURCE.INTERNAL;
                this.SelectMe();
                Int32 ixUsbVal = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserTriggerSource);
                switch (ixUsbVal)
                {
                    case 0:
                        val = TRIGGER_SOURCE.INTERNAL;
                        break;
                    case 1:
                        val = TRIGGER_SOURCE.EXTERNAL;
                        break;

                    default:
                        break;
                }
                return val;
            }
            set
            {
                this.SelectMe();
                TRIGGER_SOURCE val = value;
                switch (val)
                {
                    case TRIGGER_SOURCE.INTERNAL:
                        m_lib.JsrSimpleLib.PulserTriggerSource = 0;
                        break;
                    case TRIGGER_SOURCE.EXTERNAL:
                        m_lib.JsrSimpleLib.PulserTriggerSource = 1;
                        break;
                    default:
                        break;
                }
                this.sendStatusChange("TriggerSource");
            }
        }
        [PulserSettingAttribute("PulserTriggerSource", PulserPropertyRole.INDEX)]
        public override int PulserTriggerSourceIndex
        {
            get
            {
                TRIGGER_SOURCE val = TRIGGER_SOURCE.INTERNAL;
                this.SelectMe();
                Int32 ixUsbVal = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserTriggerSource);
                switch (ixUsbVal)
                {
                    case 0:
                        val = TRIGGER_SOURCE.INTERNAL;
                        break;
                    case 1:
                        val = TRIGGER_SOURCE.EXTERNAL;
                        break;

                    default:
                        break;
                }
                return (int)val;
            }
            set
            {
                this.SelectMe();
                TRIGGER_SOURCE val = (TRIGGER_SOURCE)value;
                switch (val)
                {
                    case TRIGGER_SOURCE.INTERNAL:
                        m_lib.JsrSimpleLib.PulserTriggerSource = 0;
                        break;
                    case TRIGGER_SOURCE.EXTERNAL:
                        m_lib.JsrSimpleLib.PulserTriggerSource = 1;
                        break;
                    default:
                        break;
                }
                this.sendStatusChange("TriggerSource");
                this.sendStatusChange("PulserTriggerSourceIndex");
            }
        }
        [PulserSettingAttribute("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
        public override int PulserTriggerSourceIndexMax
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Index 0 is internal and 1 is external, as in the index mapping.
        /// </summary>
        [PulserSettingAttribute("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
        public override String[] PulserTriggerSourceValueNames
        {
            get
            {
                String[] astr = new String[2];
                astr[0] = "Internal";
                astr[1] = "External";
                return astr;
            }
        }



        
         [PulserSettingAttribute("UnitSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitSerialNumSupported
        {
            get
            {
                return false;
            }
        }
        [PulserSettingAttribute("UnitModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitModelNameSupported
        {
            get
            {
                return false;
            }
        }

        [PulserSettingAttribute("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverOEMDataSupported
        {
            get
            {
                return false;
            }
        }
        [PulserSettingAttribute("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserOEMDataSupported
        {
            get
            {
                return false;
            }
        }
        [PulserSettingAttribute("UnitSerialNum", PulserPropertyRole.DIRECT)]
        public override String UnitSerialNum
        {
            get
            {
                return String.Empty;
            }
            set
            {
            }
        }

        
         
         [PulserSettingAttribute("UnitModelName", PulserPropertyRole.DIRECT)]
        public override String UnitModelName
        {
            get
            {
                return String.Empty;
            }
            set
            {
            }
        }



         [PulserSettingAttribute("HVMeasurement", PulserPropertyRole.DIRECTSUPPORTED, 
IsFactoryProperty = false)]
        public override bool HVMeasurementSupported
        {
            get
            {
                return false;
            }
        }
         [PulserSettingAttribute("HVMeasurement", 
            PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override double HVMeasurement
        {
            get
            {
                return 0;
            }
        }

        [PulserSettingAttribute("IsPulserPresent", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public override bool IsPulserPresentSupported
        {
            get
            {
                return true;
            }
        }
        [PulserSettingAttribute("IsPulserPresent", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override bool IsPulserPresent
        {
            get
            {
                return true;
            }
        }




        [PulserSettingAttribute("PulserMaxPRFs", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserMaxPRFsSupported
        {
            get
            {
                return false;
            }
        }
        [PulserSettingAttribute("PulserMaxPRFs", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public override double[] PulserMaxPRFs
        {
            get
            {
                return new double[0];
            }
        }

        [PulserSettingAttribute("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserEnergyCapacitorValuesSupported
        {
            get
            {
                return false;
            }
        }
        [PulserSettingAttribute("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
        public override double[] PulserEnergyCapacitorValues
        {
            get
            {
                return new double[0];
            }
        }

         [PulserSettingAttribute("ReceiverSupplyVoltages", PulserPropertyRole.DIRECT)]
        public override String[] ReceiverSupplyVoltages
        {
            get
            {
                return new string[0];
            }
        }

         [PulserSettingAttribute("ReceiverSupplyVoltages", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSupplyVoltagesSupported
        {
            get
            {
                return false;
            }
        }




         // OEM
        [PulserSettingAttribute("ReceiverOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] ReceiverOEMData { get { return new byte[8]; } set { } }
        [PulserSettingAttribute("PulserOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] PulserOEMData { get { return new byte[8]; } set { } }


        [PulserSettingAttribute("ReceiverModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverModelNameSupported { get { return false; } }
        [PulserSettingAttribute("ReceiverModelName", PulserPropertyRole.DIRECT)]
        public override String ReceiverModelName { get { return String.Empty; } set { } }





        [PulserSettingAttribute("PulserModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserModelNameSupported { get { return false; } }
        [PulserSettingAttribute("PulserModelName", PulserPropertyRole.DIRECT)]
        public override String PulserModelName { get { return String.Empty; } set { } }


        [PulserSettingAttribute("ReceiverSerialNum", PulserPropertyRole.DIRECT)]
        public override String ReceiverSerialNum { get { return String.Empty; } set { } }
        [PulserSettingAttribute("ReceiverSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSerialNumSupported { get { return false; } }



         [PulserSettingAttribute("PulserSerialNum", PulserPropertyRole.DIRECT)]
        public override String PulserSerialNum { get { return String.Empty; } set { } }
        [PulserSettingAttribute("PulserSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserSerialNumSupported { get { return false; } }

        #region ---------------- Hardware Rev logic: -----------------------

        [PulserSettingAttribute("ReceiverHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverHWRevSupported { get { return false; } }
        [PulserSettingAttribute("ReceiverHWRev", PulserPropertyRole.DIRECT)]
        public override String ReceiverHWRev { get { return String.Empty; } set { } }



        [PulserSettingAttribute("PulserHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserHWRevSupported	{ get { return false; } }
        [PulserSettingAttribute("PulserHWRev", PulserPropertyRole.DIRECT)]
		public override String PulserHWRev	{ get { return String.Empty; } set { } }

        #endregion ---------------- Hardware Rev logic: -----------------------






        #region ------------------ Firmware: ----------------------

        [PulserSettingAttribute("ReceiverFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverFirmwareVerSupported { get { return false; } }
        [PulserSettingAttribute("ReceiverFirmwareVer", PulserPropertyRole.DIRECT)]
        public override String ReceiverFirmwareVer { get { return String.Empty; } }



        [PulserSettingAttribute("PulserFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserFirmwareVerSupported { get { return false; } }
        [PulserSettingAttribute("PulserFirmwareVer", PulserPropertyRole.DIRECT)]
        public override String PulserFirmwareVer { get { return String.Empty; } }

        #endregion

        public override int LEDBlinkModeIndex
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentPowerLEDControl);
            }
            set
            {
                this.SelectMe();
                m_lib.JsrSimpleLib.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentPowerLEDControl, value);
                this.sendStatusChange("LEDBlinkModeIndex");
            }
        }

        


    #region ----------------- Gain LPF and HPF: ------------------------------
        
        public override double Gain
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.ReceiverGainDB;
            }
            set
            {
                this.SelectMe();
                m_lib.JsrSimpleLib.ReceiverGainDB = value;
                this.sendStatusChange("Gain");
            }
        }
        public override double GainMin
        {
            get
            {
                this.SelectMe();
                return this.m_lib.JsrSimpleLib.ReceiverGainDBMin;
            }
        }
        public override double GainMax
        {
            get
            {
                this.SelectMe();
                return this.m_lib.JsrSimpleLib.ReceiverGainDBMax;
            }
        }


        public override ValroLio.RECEIVER_MODE ReceiverMode
        {
            get
            {
                ValroLio.RECEIVER_MODE val = ValroLio.RECEIVER_MODE.ECHO;
                this.SelectMe();
                Int32 ixUsbVal = m_lib.JsrSimpleLib.ReceiverSignalSelect;

                switch (ixUsbVal)
                {
                    case 0:
                        val = ValroLio.RECEIVER_MODE.ECHO;
                        break;
                    case 1:
                        val = ValroLio.RECEIVER_MODE.THRU;
                        break;

                    default:
                        break;
                }
                return val;
            }
            set
            {
                this.SelectMe();
                ValroLio.RECEIVER_MODE val = value;
                switch (val)
                {
                    case ValroLio.RECEIVER_MODE.ECHO:
                        m_lib.JsrSimpleLib.ReceiverSignalSelect = 0;
                        break;
                    case ValroLio.RECEIVER_MODE.THRU:
                        m_lib.JsrSimpleLib.ReceiverSignalSelect = 1;
                        break;
                    default:
                        break;
                }
                this.sendStatusChange("ReceiverMode");
            }
        }
        #endregion ----------------- Gain, LPF and HPF: ------------------------------


        private event EventHandler<EventArgsStatusChange> m_evtStatusChange;
        public override event EventHandler<EventArgsStatusChange> StatusChangeEventHandler
        {
            add { m_evtStatusChange += value; }
            remove { m_evtStatusChange -= value; } 
        }


        public override bool DampingIndexSupported
        {
            get
            {
                this.SelectMe();
                return false;
            }
        }
        public override bool PulseEnergyIndexSupported
        {
            get
            {
                this.SelectMe();
                return false;
            }
        }


        public override int LowPassFilterIndex
        {
            get
            {
                this.SelectMe();
                return  m_lib.JsrSimpleLib.ReceiverLPFilterIndex;
            }
            set
            {
                SelectMe();
                // Only index zero exists, so the setter validates the value and notifies without
                // writing.
                if(0 != value)
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE,
                        "The only legal value for the Low Pass Filter index is zero.");
                this.sendStatusChange("LowPassFilterIndex");
            }
        }
        public override int HighPassFilterIndex
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.ReceiverHPFilterIndex;
            }
            set
            {
                SelectMe();
                if(0 != value)
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE,
                        "The only legal value for the High Pass Filter index is zero.");
                this.sendStatusChange("HighPassFilterIndex");
            }
        }

        public override double[] LowPassFilterValues
        {
            get
            {
                this.SelectMe();
                double []dvals = new double[1];
                dvals[0] = this.m_lib.JsrSimpleLib.ReceiverLPFilterMHz;
                return dvals;
            }
        }

        public override double[] HighPassFilterValues
        {
            get
            {
                this.SelectMe();
                double[] dvals = new double[1];
                dvals[0] = this.m_lib.JsrSimpleLib.ReceiverHPFilterMHz;
                return dvals;
            }
        }
        public override TRIGGER_IMPEDANCE TriggerImpedance
        {
            get
            {
                TRIGGER_IMPEDANCE val = TRIGGER_IMPEDANCE.LOW_Z;
                this.SelectMe();
                Int32 ixUsbVal = this.m_lib.JsrSimpleLib.PulserExtTriggerZIndex;

                switch (ixUsbVal)
                {
                    case 0:
                        val = TRIGGER_IMPEDANCE.LOW_Z;
                        break;
                    case 1:
                        val = TRIGGER_IMPEDANCE.HIGH_Z;
                        break;
                    default:
                        break;
                }
                return val;
            }
            set
            {
                SelectMe();
                TRIGGER_IMPEDANCE val = value;
                switch (val)
                {
                    case TRIGGER_IMPEDANCE.LOW_Z:
                        m_lib.JsrSimpleLib.PulserExtTriggerZIndex = 0;
                        break;
                    case TRIGGER_IMPEDANCE.HIGH_Z:
                        m_lib.JsrSimpleLib.PulserExtTriggerZIndex = 1;
                        break;
                    default:
                        break;
                }
                this.sendStatusChange("TriggerImpedance");
            }
        }


        
        public override double PulseRepetitionFrequency
        {
            get
            {
                SelectMe();
                int iVal = m_lib.JsrSimpleLib.PulserInternalPRF;
                return iVal;
            }
            set
            {
                SelectMe();
                // The value is truncated to whole hertz before it is sent to the device.
                m_lib.JsrSimpleLib.PulserInternalPRF = (int)value;
                this.sendStatusChange("PulseRepetitionFrequency");
            }
        }
        public override double PulseRepetitionFrequencyMax
        {
            get
            {
                SelectMe();
                int iVal = m_lib.JsrSimpleLib.get_PropertyMaxValueInt32(JSR_PropertyIDEnum.JSR_ID_PulserPRF);
                return iVal;
            }
        }
        public override double PulseRepetitionFrequencyMin
        {
            get
            {
                SelectMe();
                return m_lib.JsrSimpleLib.get_PropertyMinValueInt32(JSR_PropertyIDEnum.JSR_ID_PulserPRF);
            }
        }
        public override int PulseRepetitionFrequencyNumerator
        {
            get
            {
                this.SelectMe();
                // Returns the PRF maximum read as a double and truncated to int.
                return (int)this.m_lib.JsrSimpleLib.get_PropertyMaxValueDouble(JSR_PropertyIDEnum.JSR_ID_PulserPRF);
            }
        }
        

        public override bool HVSupplyIndexSupported
        {
            get
            {
                this.SelectMe();
                return true;
            }
        }
        public override double[] HVSupplyValues
        {
            get
            {
                this.SelectMe();
                double []dvals = new double[1];
                dvals[0] = this.m_lib.JsrSimpleLib.get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_PulserVolts);
                return dvals;
            }
        }
        public override int HVSupplyIndex
        {
            get
            {
                this.SelectMe();
                return base.HVSupplyIndex;
            }
            set
            {
                // HVSupplyValues holds only the present voltage, so, as with HVSupply, nothing is
                // written to the device.
                this.SelectMe();
                this.sendStatusChange("HVSupplyIndex");
            }
        }

        
        public override double HVSupply
        {
            get
            {
                SelectMe();
                double dVal = m_lib.JsrSimpleLib.get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_PulserVolts);
                return dVal;
            }
            set
            {
                SelectMe();
                // Nothing is written to the device; the call only selects it and raises change
                // notifications.
                this.sendStatusChange("HVSupply");
                this.sendStatusChange("EnergyPerPulse");
            }
        }
        public override double HVSupplyMax
        {
            get 
            {
                SelectMe();
                double val = m_lib.JsrSimpleLib.get_PropertyMaxValueDouble(JSR_PropertyIDEnum.JSR_ID_PulserVolts);
                return val;
            }
        }
        public override double HVSupplyMin
        {
            get
            {
                SelectMe();
                double val = m_lib.JsrSimpleLib.get_PropertyMinValueDouble(JSR_PropertyIDEnum.JSR_ID_PulserVolts);
                return val;
            }
        }
        public override int DampingIndex
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.PulserDampResistorIndex;
            }
            set
            {
                this.SelectMe();
                this.sendStatusChange("DampingIndex");
            }
        }
        public override double EnergyPerPulse
        {
            get
            {
                this.SelectMe();
                // With high voltage disabled no energy is delivered, so zero is returned before
                // any capacitor or voltage lookup.
                if (UsbPrSimple.JSR_BoolEnum.JSR_TRUE != m_lib.JsrSimpleLib.PulserHVEnable)
                    return 0;
                int iPulserEnergyIndex = m_lib.JsrSimpleLib.PulserEnergyIndex;
                List<UsbPrSimple.APIProperty> lstProps = m_lib.JsrSimpleLib.getListOfAPIProperties();
                double capacitor;
                double hvVolts = m_lib.JsrSimpleLib.get_PropertyDouble(JSR_PropertyIDEnum.JSR_ID_PulserVolts);

                //  === Here we calculate the capacitor based on bandwidth: 

                int iLowPassFilterCutoffFreq_MHz = (int)m_lib.JsrSimpleLib.ReceiverBandwidth;
                // Fallback capacitance in pF chosen from the receiver bandwidth; it is used only
                // when no property 4507 entry matches the current energy index. Example: a
                // bandwidth of 300 gives 47.
                if (290 > iLowPassFilterCutoffFreq_MHz)
                {
                    capacitor = 330;
                }
                else if (430 > iLowPassFilterCutoffFreq_MHz)
                {
                    capacitor = 47;
                }
                else
                {
                    capacitor = 75;
                }

                // Property 4507 holds the capacitor values per energy index. An index outside its
                // DoubleValues array is skipped, which leaves the bandwidth fallback in place.
                const int iPulserEnergyPropId = 4507;
                foreach (APIProperty apiProp in lstProps)
                {
                    if (iPulserEnergyPropId != apiProp.PropID)
                        continue;
                    double[] dvals = apiProp.DoubleValues;
                    if (0 > iPulserEnergyIndex || dvals.Length <= iPulserEnergyIndex)
                        continue;
                    capacitor = dvals[iPulserEnergyIndex];
                    break;
                }
                const double millionhz = 1000000;
                const double TrillionPico = 1000000000000;

                // Energy in joules is C*V^2/2 with C in picofarads, scaled by 1e6 so the result is
                // in microjoules. Example: 330 pF at 100 V gives 1e6 * 330e-12 * 10000 / 2 = 1.65.
                double EnergyPerPulse_JSR = millionhz * (1 * capacitor) / TrillionPico * hvVolts * hvVolts / 2;
                return EnergyPerPulse_JSR;
            }
        }
        public override int PulseEnergyIndex
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.PulserEnergyIndex;
            }
            set
            {
                SelectMe();
                this.sendStatusChange("PulseEnergyIndex");
                this.sendStatusChange("EnergyPerPulse");
            }
        }
        public override bool TriggerEnable
        {
            get
            {
                SelectMe();
                bool val = (UsbPrSimple.JSR_BoolEnum.JSR_TRUE == this.m_lib.JsrSimpleLib.PulserTriggerEnable);
                return val;
            }
            set
            {
                SelectMe();
                m_lib.JsrSimpleLib.PulserTriggerEnable = (value ? UsbPrSimple.JSR_BoolEnum.JSR_TRUE : 
                    UsbPrSimple.JSR_BoolEnum.JSR_FALSE);
                this.sendStatusChange("TriggerEnable");
            }
        }


        

        public override double MaxFrequency
        {
            get
            {
                SelectMe();
                return this.m_lib.JsrSimpleLib.ReceiverLPFilterMHz;
            }
        }
        public override bool HVSupplyEnable
        {
            get
            {
                SelectMe();
                return this.m_lib.JsrSimpleLib.PulserHVEnable == UsbPrSimple.JSR_BoolEnum.JSR_TRUE;
            }
            set
            {
                SelectMe();
                m_lib.JsrSimpleLib.PulserHVEnable = (value ? UsbPrSimple.JSR_BoolEnum.JSR_TRUE :
                    UsbPrSimple.JSR_BoolEnum.JSR_FALSE);
                this.sendStatusChange("HVSupplyEnable");
                this.sendStatusChange("EnergyPerPulse");
            }
        }

        internal bool readFpgaVersion()
        {
            int iDate = 0;
            int iTime = 0;
            bool rb = false;
            try
            {
                this.SelectMe();
                iDate = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentFpgaBuildDate);
                iTime = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentFpgaBuildTime);
                rb = true;
            }
            catch (Exception /*exc*/)
            {
            }

            if (rb)
            {
                int iYear;
                // The build date is packed as MMDDYYYY in decimal. Example: 12052013 gives month
                // 12, day 5, year 2013.
                int iMonth = iDate / 1000000;
                int tmp = iDate - iMonth * 10000 * 100;
                int iDay = tmp / 10000;
                iYear = iDate - iMonth * 10000 * 100 - iDay * 10000;

                // The build time is packed as HHMMSS in decimal. iTimeMin holds the hours and
                // iTimeMinSec holds the minutes. Example: 135000 gives 13 and 50.
                int iTimeMin = iTime / 10000;
                int iTimeMinSec = (iTime - iTimeMin * 10000) / 100;
                
                // Encodes the build timestamp as minutes counted from the start of 2013, treating
                // every month as 31 days. This is only an ordering key, not a true elapsed time.
                int iMinOfYear = iTimeMinSec + iTimeMin * 60 + (iDay - 1) * (24 * 60) + (iMonth - 1) * (24 * 60 * 31) +
                (iYear - 2013) * (12 * 31 * 24 * 60);

                // Major is the count of 124-day blocks (4 x 31 x 24 x 60 minutes), minor is the
                // count of 12-hour blocks within that, and micro is the leftover minutes. Example:
                // 2013-01-01 00:05 gives 0.0.5.
                int major = iMinOfYear / (4 * 31 * 24 * 60);

                int minor = (iMinOfYear - major * 4 * 31 * 24 * 60) / (12 * 60);

                int micro = iMinOfYear - major * 4 * 31 * 24 * 60 - minor * 12 * 60;

                

                // These fields stay "(unknown)" until a read succeeds. SupplyVoltages compares
                // against m_strFpgaBuildDate, so its result depends on Info having called this
                // method first.
                this.m_strFpgaVersion = String.Format("{0}.{1}.{2}", major, minor, micro);
                this.m_strFpgaBuildDate = String.Format("{0}/{1:00}/{2} - {3:00}:{4:00}",
                    iMonth, iDay, iYear, iTimeMin, iTimeMinSec);
            }
            return rb;
        }

        public override string[] Info
        {
            get
            {
                SelectMe();
                List<String> lst = new List<string>();
                lst.Add("InstrumentModel"); lst.Add(m_prId.InstrumentId.ModelName);
                lst.Add("InstrumentSerialNum"); lst.Add(this.m_prId.InstrumentId.SerialNum);
                lst.Add("Firmware Version"); lst.Add(m_lib.JsrSimpleLib.get_PropertyString(JSR_PropertyIDEnum.JSR_ID_InstrumentFirmwareVer));

                readFpgaVersion();
                lst.Add("FPGA Version"); lst.Add(this.m_strFpgaVersion);
                lst.Add("FPGA Build Date"); lst.Add(this.m_strFpgaBuildDate);

                Int32 iPrHwRev = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHardwareRev);
                lst.Add("Hardware Revision");
                lst.Add("0x" + iPrHwRev.ToString("X"));

                string strRecModel;
                string strPulserModel;
                // Bits 8 to 11 of the hardware revision identify the pulser model, and the low
                // byte identifies the receiver model. PulserId and ReceiverId use the same masks.
                int iPulserModelInfo = (iPrHwRev & 0x00000F00) >> 8;
                if (0x0003 == iPulserModelInfo)
                {
                    strPulserModel = "pulse2-L";
                }
                else if (0x0007 == iPulserModelInfo)
                {
                    strPulserModel = "pulse2-U";
                }
                else if (0x000B == iPulserModelInfo)
                {
                    strPulserModel = "pulse2-H";
                }
                else if (0x000F == iPulserModelInfo)
                {
                    strPulserModel = "Unpopulated or pulse2-300";
                }
                else
                {
                    strPulserModel = "Unknown";
                }

                lst.Add("PulserModel");
                lst.Add(strPulserModel);

                switch ((int)(iPrHwRev & 0x000000FF))
                {
                    case 0xFC:
                        strRecModel = "L Type";
                        break;
                    case 0xFD:
                        strRecModel = "U Type";
                        break;
                    case 0xFE:
                        strRecModel = "H Type";
                        break;
                    case 0xFF:
                        strRecModel = "300 Type";
                        break;
                    default:
                        strRecModel = "Unknown";
                        break;
                }

                lst.Add("ReceiverModel");
                lst.Add(strRecModel);
                

                string[] as0 = lst.ToArray();
                return as0;
            }
        }
 

        [PulserSettingAttribute("PulserId", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public int PulserId
        {
            get
            {
                bool rb = true;
                int iHwRev = 0;
                int iPulserModel = -1;
                try
                {
                    this.SelectMe();
                    // Returns -1 when the device cannot be selected or read.
                    iHwRev = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHardwareRev);
                }
                catch (Exception /*exc*/)
                {
                    rb = false;
                }

                if (rb)
                    iPulserModel = (iHwRev & 0x00000F00) >> 8;

                return iPulserModel;
            }
        }
        [PulserSettingAttribute("ReceiverId", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public int ReceiverId
        {
            get
            {
                bool rb = true;
                int iHwRev = 0;
                int iRecId = -1;
                try
                {
                    this.SelectMe();
                    iHwRev = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_PulserHardwareRev);
                }
                catch (Exception /*exc*/)
                {
                    rb = false;
                }

                if (rb)
                {
                    iRecId = (iHwRev & 0x000000FF);
                }
                return iRecId;
            }
        }

        [PulserSettingAttribute("Temperature", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public int Temperature
        {
            get
            {
                int iTemp = 0;
                try
                {
                    this.SelectMe();
                    // A read failure is swallowed and reported as 0.
                    iTemp = m_lib.JsrSimpleLib.Temperature;
                }
                catch (Exception /*exc*/)
                {
                }
                return iTemp;
            }
        }
        [PulserSettingAttribute("SupplyVoltages", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public string[] SupplyVoltages
        {
            get
            {
                List<string> arrstr = new List<string>();
                int[] iVolts;
                int[] iAdc = new int[8];
                bool rb = true;
                try
                {
                    this.SelectMe();

                    // The 12/05/2013 - 13:50 version uses ADC #0 as a programmable voltage,
                    // so a zero is not written to it there.
                    if ("12/05/2013 - 13:50" != m_strFpgaBuildDate)
                        m_lib.JsrSimpleLib.set_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts0, 0);
                        
                    iAdc[0] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts0);
                    iAdc[1] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts1);
                    iAdc[2] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts2);
                    iAdc[3] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts3);
                    iAdc[4] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts4);
                    iAdc[5] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts5);
                    iAdc[6] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts6);
                    iAdc[7] = m_lib.JsrSimpleLib.get_PropertyInt32(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVolts7);
                }
                catch (Exception /*exc*/)
                {
                    rb = false;
                }

                // Remap
                if ("12/05/2013 - 13:50" == m_strFpgaBuildDate)
                    iVolts = new int [] {iAdc[0], iAdc[4], iAdc[1], iAdc[5], iAdc[2], iAdc[6], iAdc[3]};
                else
                    iVolts = iAdc;

                // If any ADC read threw, an empty array is returned rather than partial values.
                if (rb)
                {
                    // if null, read it from the hardware:
                    if (null == m_dVoltageDivisors)
                    {
                        // Divisors and names are read from the device once and cached for the life
                        // of this object. Each output index ix needs a divisor and a name at
                        // position ix, otherwise indexing throws.
                        this.m_dVoltageDivisors = new double[
                            m_lib.JsrSimpleLib.get_PropertyInfoElementCount(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagDivisors)];
                        string strVoltageNames = m_lib.JsrSimpleLib.get_PropertyString(JSR_PropertyIDEnum.JSR_ID_InstrumentDiagVoltNames);
                        this.m_voltageNames = strVoltageNames.Split('|');
                        for (int ix = 0; ix < m_dVoltageDivisors.Length; ix++)
                        {
                            this.m_dVoltageDivisors[ix] = m_lib.JsrSimpleLib.get_PropertyDouble(
                                JSR_PropertyIDEnum.JSR_ID_InstrumentDiagDivisors, ix);
                        }
                    }

                    // scale and output:
                    double n12p0 = 0;
                    for (int ix = 0; ix < iVolts.Length; ix++)
                    {
                        // Channel 0 scaled by 2.865 is subtracted from channel 1. Example: channel
                        // 0 at 4.00 makes 11.46 come off channel 1.
                        double dVal = iVolts[ix] / this.m_dVoltageDivisors[ix];
                        if (0 == ix)
                            n12p0 = 2.865 * dVal;
                        if (1 == ix)
                            dVal -= n12p0;
                        arrstr.Add(this.m_voltageNames[ix]);
                        arrstr.Add(dVal.ToString("0.00"));
                    }
                }
                return arrstr.ToArray();
            }
        }




        [PulserSettingAttribute("BurnEEPROM", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public bool BurnEEProm
        {
            get
            {
                return false;
            }
            set
            {
                if(value)
                {
                    SelectMe();
                    int iBlocksWritten = 0;
                    // Runs only when true is written; writing false does nothing, and the getter
                    // always reports false.
                    iBlocksWritten = m_lib.JsrSimpleLib.burnEEProm(3, 7,
                        m_lib.JsrSimpleLib.get_PropertyString(UsbPrSimple.JSR_PropertyIDEnum.JSR_ID_InstrumentModelName),
                        m_lib.JsrSimpleLib.getGainOffset());
                    ValroLio.JSRDotNET_Logger.logstrSignificant("Burn Complete.  nBlocks written: " + iBlocksWritten);
                }
            }
        }

        [PulserSettingAttribute("GainOffsetI", PulserPropertyRole.DIRECT, 
            IsFactoryProperty = true)]
        public int GainOffsetI
        {
            get
            {
                SelectMe();
                int i = m_lib.JsrSimpleLib.getGainOffset();
                return i;
            }
            set
            {
                SelectMe();
                m_lib.JsrSimpleLib.setGainOffset(value);
            }
        }
        [PulserSettingAttribute("GainOffsetD", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public double GainOffsetD
        {
            get
            {
                SelectMe();
                int i = m_lib.JsrSimpleLib.getGainOffset();
                // The device stores the gain offset as a count of half-dB steps. Example: 7 reads
                // back as 3.5 dB.
                return i / 2.0;
            }
            set
            {
                const double halfDbStepsPerDb = 2.0;
                if (0 > value)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE,
                        "The GainOffset cannot be negative.");
                }
                else
                {
                    double dHalfDbs = value * halfDbStepsPerDb;
                    // Accepts only whole half-dB steps, checked to two decimal places after
                    // doubling. Example: 1.5 becomes 3 and passes, while 1.25 becomes 2.5 and is
                    // rejected.
                    if ( (int)(dHalfDbs * 100) != ((int)dHalfDbs * 100) )
                    {
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE,
                            "The GainOffset must be increments of 0.5");
                    }
                    SelectMe();
                    int iVal = (int)dHalfDbs;
                    m_lib.JsrSimpleLib.setGainOffset(iVal);
                }
            }
        }
        [PulserSettingAttribute("JSONSettings", PulserPropertyRole.DIRECT, 
            IsFactoryProperty = true)]
        public string JSONSettings
        {
            get
            {
                return "";
            }
            set
            {
                try
                {
                    // The device is reset to defaults only once the JSON string has been parsed,
                    // so one that fails to parse leaves the device's settings as they were.
                    // Exceptions are logged and rethrown.
                    List<UsbPrSimple.APIProperty> APIProperties = UsbPrSimple.APIPropertySerializer.fromJsonStream(value);
                    Dictionary<Int32, UsbPrSimple.APIProperty> dict = new Dictionary<Int32, UsbPrSimple.APIProperty>();
                    foreach (APIProperty aprop in APIProperties)
                    {
                        if (2900 == aprop.PropID)
                        {
                            Int32 i = aprop.Int32Values[0];
                        }
                        // A duplicate PropID makes Dictionary.Add throw, and so does a missing
                        // 2001 key in the log line below. Either case aborts the load before the
                        // reset and setPropDictionary.
                        dict.Add(aprop.PropID, aprop);
                    }
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JSon Device Model Name: '" + dict[2001].StringValues[0]);
                    m_lib.JsrSimpleLib.resetToDefaultProperties();
                    m_lib.JsrSimpleLib.setPropDictionary(dict);
                }
                catch (Exception exc)
                {
                    String strMsg = exc.Message;
                    if (null == strMsg)
                        strMsg = "(null)";
                    ValroLio.JSRDotNET_Logger.logstrSignificant("While trying to load JSon file, Got Exc. type '" + exc.GetType().ToString() + "'.  Message: " + strMsg);
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.JSONConfigurationError, "JSONSettings could not be loaded: " + strMsg, exc);
                }
            }
        }

        [PulserSettingAttribute("UsbPrDevice", PulserPropertyRole.DIRECT,
            IsFactoryProperty = true)]
        public UsbPrSimple.UsbPrDevice UsbPrDeviceObject
        {
            get
            {
                this.SelectMe();
                return m_lib.JsrSimpleLib.getUsbPrDevice();
            }
        }
        public override void ForceDetach()
        {
            // Copies the delegate to a local first, so a concurrent unsubscribe cannot null it
            // between the check and the call.
            EventHandler<EventArgsStatusChange> evt = m_evtStatusChange;
            if (evt != null)
            {
                EventArgsStatusChange sce = new EventArgsStatusChange(this.m_prId);
                evt(this, sce);
            }
        }


        protected internal override void sendStatusChange(string strProp)
        {
            // An event is raised only when criteria exist, they list this property and a handler
            // is attached.
            bool bSendIt = null != this.StatusChangePropertyCriteria;
            if (bSendIt)
                bSendIt = this.StatusChangePropertyCriteria.IsPropInList(strProp);

            if (!bSendIt)
                return;


            EventHandler<EventArgsStatusChange> evt = m_evtStatusChange;
            if (evt == null)
                return;

            PulserSettingInfo psi = null;
            Object val = null;
            PulserPropertyDataType dataType = PulserPropertyDataType.NUM_DATA_TYPES;

            // Properties not in the info dictionary are sent with a null value and NUM_DATA_TYPES.
            if (PulserPropertyInfoDictionary.ContainsKey(strProp))
            {
                psi = m_dictPropInfo[strProp];
                val = this.GetPulserPropertyValue(strProp); 
                dataType = psi.DataType;
            }
            EventArgsStatusChange sce = new EventArgsStatusChange(this.Id, strProp, val, dataType);
            evt(this, sce);
        }

        public override string[] GetCustomSettings()
        {
            string[] custSettings = new string[] { 
                CustomSettingName_PulserId,
                CustomSettingName_ReceiverId,
                CustomSettingName_Temperature,
                CustomSettingName_SupplyVoltages,
                CustomSettingName_GainOffsetI,
                CustomSettingName_GainOffsetD,
                CustomSettingName_GainOffsetMin,
                CustomSettingName_GainOffsetMax
            };

            return custSettings;
        }

        public override Object GetPulserPropertyValue(string strProp)
        {
            Object rval = null;
            switch (strProp)
            {
                case CustomSettingName_PulserId:
                    rval = this.PulserId;
                    break;
                case CustomSettingName_ReceiverId:
                    rval = this.ReceiverId;
                    break;
                case CustomSettingName_Temperature:
                    rval = this.Temperature;
                    break;
                case CustomSettingName_SupplyVoltages:
                    rval = this.SupplyVoltages;
                    break;
                case CustomSettingName_BurnEEPROM:
                    rval = this.BurnEEProm;
                    break;
                case CustomSettingName_GainOffsetI:
                    rval = this.GainOffsetI;
                    break;
                case CustomSettingName_GainOffsetD:
                    rval = this.GainOffsetD;
                    break;
                case CustomSettingName_JSONSettings:
                    rval = this.JSONSettings;
                    break;
                case CustomSettingName_USB_PR_Device:
                    rval = this.UsbPrDeviceObject;
                    break;
                // Min and max are listed as custom settings, but they always return null.
                case CustomSettingName_GainOffsetMin:
                    break;
                case CustomSettingName_GainOffsetMax:
                    break;
                default:
                    rval = base.GetPulserPropertyValue(strProp);
                    break;
            }
            return rval;
        }
        public override void SetPulserPropertyValue(string strPropertyName, Object value)
        {
            switch (strPropertyName)
            {
                case CustomSettingName_BurnEEPROM:
                    BurnEEProm = (bool)value;
                    break;
                case CustomSettingName_GainOffsetI:
                    GainOffsetI = (int)value;
                    break;
                case CustomSettingName_GainOffsetD:
                    GainOffsetD = (double)value;
                    break;
                case CustomSettingName_JSONSettings:
                    JSONSettings = (string)value;
                    break;
                default:
                    base.SetPulserPropertyValue(strPropertyName, value);
                    break;
            }
        }
    }
}
