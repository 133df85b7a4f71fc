using System;
using System.Collections.Generic;
using System.Linq;
using ValroLio;
using Newtonsoft.Json;

namespace JalviRo
{
    public class PulserReceiverDiag : PulserReceiverBase
    {
        private const int GAIN_MIN = -12;
        private const int GAIN_MAX = 50;
        private const double GAIN_STEP_SIZE = 0.5;

        protected IPulserReceiverIdentity m_prId;

        private DeviceConfig simConfig = new DeviceConfig();

        private DeviceConfigStorage simStorage;

        private PropertyChangeEventCriteria m_propFilterStatusChange;

        private Dictionary<string, PulserSettingInfo> m_dictPropInfo;

        private int m_triggerSenseLevel = 128;

        public virtual int InstrumentIndex { get; protected set; }

        public override IPulserReceiverIdentity Id
        {
            get
            {
                return this.m_prId;
            }
        }

        protected internal int m_iSeed;

        protected internal PulserReceiverDiag()
        {
            InitializeValues();
            // The seed is drawn from a time-seeded Random, so it falls in the range 0 to 0xFFFFFE
            // and differs from run to run.
            this.m_iSeed = new Random().Next(0xffffff);
        }

        /// <summary>
        /// Returns true when a storage object was loaded. A blank path skips loading but still
        /// returns true if storage was loaded earlier. Any failure during loading is rethrown as a
        /// device-config error with the cause attached.
        /// </summary>
        protected internal bool LoadDeviceConfig(string jsonPath)
        {
            if (!string.IsNullOrWhiteSpace(jsonPath))
            {
                try
                {
                    this.simStorage = DeviceConfigStorage.LoadValuesFromJson(jsonPath);
                    if ((this.simStorage != null) && (this.simStorage.Receivers != null) && (this.simStorage.Pulsers != null))
                    {
                        // With exactly one pulser and one receiver, empty model names select the
                        // single pair. With several of each, the first pair in each list is used.
                        // Mixed counts leave the current configuration as it is.
                        if ((this.simStorage.Receivers.Count == 1) && (this.simStorage.Pulsers.Count == 1))
                        {
                            this.simConfig = this.simStorage.GetDevice("", "");
                        }
                        else if ((this.simStorage.Receivers.Count > 1) && (this.simStorage.Pulsers.Count > 1))
                        {
                            // Use the first one in the list.
                            this.simConfig = this.simStorage.GetDevice(this.simStorage.Pulsers[0].ModelNumber, this.simStorage.Receivers[0].ModelNumber);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, @"JalviRo: Failed to load the JSON Configuration", ex);
                }
            }

            return (this.simStorage != null);
        }

        /// <summary>
        /// Called be PulserReceiverContainer to find the correct pulser and receiver.
        /// </summary>
        internal bool SelectPulserReceiver(string pulserModel = "", string receiverModel = "")
        {
            bool bResult = false;

            // The configuration is cleared first, so a failed lookup leaves no device selected
            // rather than the previous one.
            this.simConfig = null;
            if (this.simStorage != null)
            {
                this.simConfig = this.simStorage.GetDevice(pulserModel, receiverModel);
                if (this.simConfig != null)
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// This function will be called by PulserReceiverContainer when it connect to the physical pulser/receiver..
        /// </summary>
        internal bool SetPulserReceiver(DeviceConfig devConfig)
        {
            bool bResult = false;

            if (devConfig != null)
            {
                // The cached setting info belongs to the previous configuration, so it is dropped
                // here.
                this.m_dictPropInfo = null;

                this.simConfig = devConfig;
                this.simConfig.SerialNumber = string.Format(@"SIM{0:D2}", this.InstrumentIndex);

                if (this.simConfig.Pulser != null)
                {
                    this.simConfig.Pulser.SerialNumber = string.Format(@"SIMP{0:D2}", this.InstrumentIndex);
                }
                if (this.simConfig.Receiver != null)
                {
                    this.simConfig.Receiver.SerialNumber = string.Format(@"SIMR{0:D2}", this.InstrumentIndex);
                }

                // The identity is built after the serial number is assigned, so it carries the SIM
                // form.
                this.m_prId = new PulserReceiverIdentity(this.simConfig.ModelNumber, this.simConfig.SerialNumber, this.InstrumentIndex);

                // The derived status is recomputed once without sending notices, since listeners
                // may not yet be attached.
                this.simConfig.UpdatePulserEnergy();
                this.simConfig.UpdatePulserIsPulsing();
                this.simConfig.UpdatePowerLimitStatus();

                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Called by PulserReceiverContainer::GetAvailableInstruments() to query the available pulser model numbers.
        /// </summary>
        internal string[] GetPulserNames()
        {
            if (this.simStorage != null)
            {
                return this.simStorage.GetPulserNames();
            }

            return new string[] { };
        }

        /// <summary>
        /// Called by PulserReceiverContainer::GetAvailableInstruments() to query the available receiver model numbers.
        /// </summary>
        internal string[] GetReceiverNames()
        {
            if (this.simStorage != null)
            {
                return this.simStorage.GetReceiverNames();
            }

            return new string[] { };
        }

        /// <summary>
        /// When saveStorage is true, the whole loaded storage is written, and nothing is written if
        /// none was loaded. Otherwise only the current configuration is written. The return value
        /// tells whether anything was written.
        /// </summary>
        protected internal bool SaveDeviceConfig(string jsonPath, bool saveStorage)
        {
            DeviceConfigStorage devstorage = null;

            if (!string.IsNullOrWhiteSpace(jsonPath))
            {
                try
                {
                    if (saveStorage)
                    {
                        devstorage = this.simStorage;
                    }
                    else
                    {
                        // Save out the current control settings as a DeviceConfigStorage
                        devstorage = new DeviceConfigStorage(this.simConfig);
                    }

                    if (devstorage != null)
                    {
                        devstorage.SaveValuesToJson(jsonPath);
                    }
                }
                catch (Exception ex)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, @"JalviRo: Failed to load the JSON Configuration", ex);
                }
            }

            return (devstorage != null);
        }

        /// <summary>
        /// Builds the built-in simulated device and installs it through SetPulserReceiver. This
        /// runs from the constructor, where InstrumentIndex is still 0, so the serial numbers come
        /// out as SIM00, SIMP00 and SIMR00.
        /// </summary>
        protected internal void InitializeValues()
        {
            DeviceConfig myControlValues = new DeviceConfig();

            myControlValues.LEDBlinkModeValues = new string[] { "Off", "Blink" };
            myControlValues.LEDBlinkModeIndex = 0;
            
            myControlValues.HasManualControls = false;

            myControlValues.ModelNumber = @"SIM";
            myControlValues.Receiver.MaxFrequency = 500; // 500 MHz
            myControlValues.Receiver.ModelNumber = @"SIM-R";

            // The starting gain is the table minimum, which matches GainIndex 0 below.
            myControlValues.Receiver.Gain = GAIN_MIN;
            myControlValues.Receiver.GainMin = GAIN_MIN;
            myControlValues.Receiver.GainMax = GAIN_MAX;
            myControlValues.Receiver.GainStepSize = GAIN_STEP_SIZE;
            myControlValues.Receiver.GainStepSizeSupported = true;
            myControlValues.Receiver.GainIndex = 0;

            // Gain table size in half-dB steps: (50 - (-12)) * 2 = 124, so the array holds 125
            // entries from -12.0 to 50.0 inclusive. Changing GAIN_STEP_SIZE to a value that does
            // not divide the range evenly truncates here and drops the top value.
            int ixMax = (int)((GAIN_MAX - GAIN_MIN) * (1.0 / GAIN_STEP_SIZE));
            myControlValues.Receiver.GainIndexValues = new double[ixMax + 1];
            for (int i = 0; i <= ixMax; i++)
            {
                // Each entry is computed from the index rather than accumulated, so rounding error
                // does not build up across the table. Entry 0 is -12.0, entry 1 is -11.5, entry
                // 124 is 50.0.
                myControlValues.Receiver.GainIndexValues[i] = GAIN_MIN + (GAIN_STEP_SIZE * i);
            }

            myControlValues.Receiver.LowPassFilterIndex = 0;
            myControlValues.Receiver.LowPassFilterValues = new double[] { 200, 300, 500 };

            myControlValues.Receiver.HighPassFilterIndex = 0;
            myControlValues.Receiver.HighPassFilterValues = new double[] { 50, 100, 150, 175 };

            myControlValues.Receiver.ReceiverMode = RECEIVER_MODE.ECHO;
            myControlValues.Receiver.ReceiverModeBothSupported = true;
            myControlValues.Receiver.ReceiverModeEchoSupported = true;
            myControlValues.Receiver.ReceiverModeThruSupported = true;

            myControlValues.Pulser.ModelNumber = @"SIM-P";
            myControlValues.Pulser.TriggerEdgePolaritySupported = true;
            myControlValues.Pulser.TriggerEdgePolarity = TRIGGER_POLARITY.RISING;

            myControlValues.Pulser.HVSupplyEnableSupported = true;
            myControlValues.Pulser.HVSupplyEnable = true;

            myControlValues.TriggerEnable = false;

            myControlValues.Pulser.PulserImpedanceSupported = true;
            myControlValues.Pulser.PulserImpedance = PULSER_IMPEDANCE.LOW_Z;

            myControlValues.Pulser.TriggerImpedanceSupported = true;
            myControlValues.Pulser.TriggerImpedance = TRIGGER_IMPEDANCE.LOW_Z;

            myControlValues.Pulser.TriggerSource = TRIGGER_SOURCE.EXTERNAL;
            myControlValues.Pulser.TriggerSourceExternalSupported = true;
            myControlValues.Pulser.TriggerSourceInternalSupported = true;
            myControlValues.Pulser.TriggerSourceSlaveSupported = false;

            // Both Supported
            myControlValues.Pulser.PulseRepetitionFrequency = 1000;
            myControlValues.Pulser.PulseRepetitionFrequencyMax = 20000;
            // The starting PRF of 1000 equals the minimum, so it passes the range check in the PRF
            // setter.
            myControlValues.Pulser.PulseRepetitionFrequencyMin = 1000;
            myControlValues.Pulser.PulseRepetitionFrequencyNumerator = 12000000;
            myControlValues.Pulser.PulseRepetitionFrequencyValues = new double[] { };
            myControlValues.Pulser.PulseRepetitionFrequencyIndex = 0;

            myControlValues.Pulser.HVSupplySupported = true;
            myControlValues.Pulser.HVSupply = 150;
            myControlValues.Pulser.HVSupplyMax = 300;
            myControlValues.Pulser.HVSupplyMin = 50;
            myControlValues.Pulser.HVSupplyIndex = 0;
            myControlValues.Pulser.HVSupplyValues = new double[] { };

            myControlValues.Pulser.DampingValues = new double[] { 10.0, 20.0 };
            myControlValues.Pulser.DampingIndex = 0;

            myControlValues.Pulser.PulseEnergyValueNames = new string[] { "Normal", "Hign" };
            myControlValues.Pulser.PulseEnergyIndex = 0;

            myControlValues.PulserTriggerCount = 100;
            myControlValues.PulserTriggerCountSupported = true;

            this.SetPulserReceiver(myControlValues);
        }

        /// <summary>
        /// Each Update call returns true only when its derived value changed, so a notice is sent
        /// only for values that actually moved.
        /// </summary>
        protected void updatePulserStatus()
        {
            if (this.simConfig.UpdatePulserIsPulsing())
            {
                sendStatusChange(@"PulserIsPulsing", this.PulserIsPulsing, PulserPropertyDataType.BOOLEAN);
            }
            if (this.simConfig.UpdatePulserEnergy())
            {
                sendStatusChange(@"EnergyPerPulse", this.EnergyPerPulse, PulserPropertyDataType.DOUBLE);
            }
            if (this.simConfig.UpdatePowerLimitStatus())
            {
                sendStatusChange(@"PulserPowerLimitStatus", this.PulserPowerLimitStatus, PulserPropertyDataType.ENUM);
            }
        }

        /// <summary>
        /// Returns the index of the first table entry that is greater than or equal to rawValue, or
        /// -1 when the table is null, empty, or rawValue lies outside its first and last entries.
        /// The table must be sorted ascending for the range test and the scan to hold.
        /// </summary>
        protected int findClosestIndex(double rawValue, double[] values)
        {
            int ix = -1;
            if ((values != null) && (values.Length > 0) && (rawValue >= values[0]) && (rawValue <= values[values.Length - 1]))
            {
                // The loop stops one short of the last entry, so a value above every earlier entry
                // lands on the last index without comparing against it. The range check above
                // guarantees that value is within the last entry.
                for (ix = 0; ix < (values.Length - 1); ix++)
                {
                    // This picks the next entry at or above the value, not the nearest one. With
                    // the gain table, 3.2 maps to the 3.5 entry rather than the 3.0 entry.
                    if (rawValue <= values[ix])
                        break;
                }
            }
            return ix;
        }

        //---------------------------------------
        // READ-ONLY PROPERTIES
        //---------------------------------------
        [PulserSetting("TriggerSenseLevel", PulserPropertyRole.MIN)]
        public int TriggerSenseLevelMin { get { return 0; } }
        [PulserSetting("TriggerSenseLevel", PulserPropertyRole.MAX)]
        public int TriggerSenseLevelMax { get { return 255; } }

        [PulserSetting("TriggerSenseLevel", PulserPropertyRole.DIRECT)]
        public int TriggerSenseLevel
        {
            get
            {
                return this.m_triggerSenseLevel;
            }
            set
            {
                this.m_triggerSenseLevel = value;
            }
        }

        private void throwCannotSetException(string strProp)
        {
            string strErr = @"Cannot set property '" + strProp + @"' because is a read-only property";
            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, strErr);
        } // throwCannotSetException()

        /// <summary>
        /// Writable names go to their typed setters, so a value of the wrong boxed type throws
        /// InvalidCastException from the cast. Read-only names raise not-supported, unknown names
        /// raise an error, and an empty name does nothing.
        /// </summary>
        public override void SetPulserPropertyValue(string strPropertyName, object value)
        {
            switch (strPropertyName)
            {
                //---------------------------------------
                case @"TriggerSenseLevel":
                    this.TriggerSenseLevel = (int)value;
                    break;
                //---------------------------------------
                case @"LEDBlinkModeIndex":
                    this.LEDBlinkModeIndex = (int)value;
                    break;
                //---------------------------------------
                case @"LEDBlinkModeIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"LEDBlinkModeValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HasManualControls":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"Gain":
                    this.Gain = (double)value;
                    break;
                //---------------------------------------
                case @"GainMin":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"ReceiverMode":
                    this.ReceiverMode = (RECEIVER_MODE)value;
                    break;
                //---------------------------------------
                case @"LowPassFilterIndex":
                    this.LowPassFilterIndex = (int)value;
                    break;
                //---------------------------------------
                case @"LowPassFilterIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HighPassFilterIndex":
                    this.HighPassFilterIndex = (int)value;
                    break;
                //---------------------------------------
                case @"HighPassFilterIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"LowPassFilterValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HighPassFilterValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerEdgePolarity":
                    this.TriggerEdgePolarity = (TRIGGER_POLARITY)value;
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequency":
                    this.PulseRepetitionFrequency = (double)value;
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyMin":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyIndex":
                    this.PulseRepetitionFrequencyIndex = (int)value;
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseRepetitionFrequencyNumerator":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupply":
                    this.HVSupply = (double)value;
                    break;
                //---------------------------------------
                case @"HVSupplyMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplyMin":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplyIndex":
                    this.HVSupplyIndex = (int)value;
                    break;
                //---------------------------------------
                case @"HVSupplyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplyValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"DampingIndex":
                    this.DampingIndex = (int)value;
                    break;
                //---------------------------------------
                case @"DampingIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"DampingValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseEnergyIndex":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseEnergyIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseEnergyValueNames":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerEnable":
                    this.TriggerEnable = (bool)value;
                    break;
                //---------------------------------------
                case @"TriggerSourceInternalSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerSourceSlaveSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerSource":
                    this.TriggerSource = (TRIGGER_SOURCE)value;
                    break;
                //---------------------------------------
                case @"MaxFrequency":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainIndex":
                    this.GainIndex = (int)value;
                    break;
                //---------------------------------------
                case @"GainIndexMax":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainValues":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"ReceiverModeEchoSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"ReceiverModeThruSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"ReceiverModeBothSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerEdgePolaritySupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplySupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"DampingIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"LEDBlinkModeIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulseEnergyIndexSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainStepSize":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"GainStepSizeSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"TriggerImpedance":
                    this.TriggerImpedance = (TRIGGER_IMPEDANCE)value;
                    break;
                //---------------------------------------
                case @"TriggerImpedanceSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserImpedance":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserImpedanceSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"EnergyPerPulse":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"Info":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserIsPulsing":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserPowerLimitStatus":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserTriggerCount":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"PulserTriggerCountSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                case @"HVSupplyEnable":
                    this.HVSupplyEnable = (bool)value;
                    break;
                //---------------------------------------
                case @"HVSupplyEnableSupported":
                    throwCannotSetException(strPropertyName);
                    break;
                //-------------------------------------
                case @"StatusChangePropertyCriteria":
                    throwCannotSetException(strPropertyName);
                    break;
                //---------------------------------------
                default:
                    string strErr = @"PulserReceiverDPR.GetProperty(): Property not supported: " + strPropertyName;
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, strErr);
                //---------------------------------------
                case @"":
                    // Nop on empty string
                    break;
            }

        } // SetPulserProperty()

        public override TRIGGER_SOURCE TriggerSource
        {
            get
            {
                return this.simConfig.Pulser.TriggerSource;
            }
            set
            {
                
                // The requested source must match a member whose supported flag is set. Otherwise
                // the source is not changed and no notice is sent.
                if ((value == TRIGGER_SOURCE.EXTERNAL && this.simConfig.Pulser.TriggerSourceExternalSupported) ||
                    (value == TRIGGER_SOURCE.INTERNAL && this.simConfig.Pulser.TriggerSourceInternalSupported) ||
                    (value == TRIGGER_SOURCE.SLAVE && this.simConfig.Pulser.TriggerSourceSlaveSupported))
                {
                    this.simConfig.Pulser.TriggerSource = value;
                    sendStatusChange(@"TriggerSource", this.TriggerSource, PulserPropertyDataType.ENUM);

                    this.updatePulserStatus();
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"TriggerSource.{0}: This property is not supported by this Pulser/Receiver", value.ToString()));
                }
            }
        }

        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitSerialNumSupported { get { return false; } }

        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool UnitModelNameSupported { get { return false; } }

        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverOEMDataSupported { get { return false; } }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserOEMDataSupported { get { return false; } }

        [PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECT)]
        public override string UnitSerialNum
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        [PulserSetting("UnitModelName", PulserPropertyRole.DIRECT)]
        public override string UnitModelName
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty=false)]
        public override bool HVMeasurementSupported { get { return false; } }

        [PulserSetting("HVMeasurement", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override double HVMeasurement { get { return 0; } }

        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
        public override bool IsPulserPresentSupported { get { return true; } }

        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
        public override bool IsPulserPresent { get { return true; } }

        [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserMaxPRFsSupported { get { return false; } }

        [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
        public override double[] PulserMaxPRFs
        {
            get
            {
                double[] arRetVal = { };
                return arRetVal;
            }
        }

        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserEnergyCapacitorValuesSupported { get { return false; } }

        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
        public override double[] PulserEnergyCapacitorValues
        {
            get
            {
                double[] arRetVal = { };
                return arRetVal;
            }
        }

        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECT)]
        public override string[] ReceiverSupplyVoltages
        {
            get
            {
                string[] arRetVal = { };
                return arRetVal;
            }
        }

        [PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSupplyVoltagesSupported { get { return false; } }

        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] ReceiverOEMData
        {
            get
            {
                byte[] ba = new byte[8];
                return ba;
            }
            set
            {

            }
        }

        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECT)]
        public override byte[] PulserOEMData
        {
            get
            {
                byte[] ba = new byte[8];
                return ba;
            }
            set
            {

            }
        }

        [PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverModelNameSupported { get { return false; } }

        [PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECT)]
        public override string ReceiverModelName
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("PulserModelName", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserModelNameSupported { get { return false; } }

        [PulserSetting("PulserModelName", PulserPropertyRole.DIRECT)]
        public override string PulserModelName
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECT)]
        public override string ReceiverSerialNum
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSerialNumSupported { get { return false; } }

        [PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECT)]
        public override string PulserSerialNum
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserSerialNumSupported { get { return false; } }

        [PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverHWRevSupported { get { return false; } }

        [PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECT)]
        public override string ReceiverHWRev
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("PulserHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserHWRevSupported { get { return false; } }

        [PulserSetting("PulserHWRev", PulserPropertyRole.DIRECT)]
        public override string PulserHWRev
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        [PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverFirmwareVerSupported { get { return false; } }

        [PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECT)]
        public override string ReceiverFirmwareVer
        {
            get
            {
                return string.Empty;
            }
        }

        [PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserFirmwareVerSupported { get { return false; } }

        [PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECT)]
        public override string PulserFirmwareVer
        {
            get
            {
                return string.Empty;
            }
        }

        //---------------------------------------
        // OLD READ-WRITE PROPERTIES
        //---------------------------------------
        public override bool TriggerSourceExternalSupported
        {
            get
            {
                return this.simConfig.Pulser.TriggerSourceExternalSupported;
            }
        }

        public override bool TriggerSourceInternalSupported
        {
            get
            {
                return this.simConfig.Pulser.TriggerSourceInternalSupported;
            }
        }

        public override bool TriggerSourceSlaveSupported
        {
            get
            {
                return this.simConfig.Pulser.TriggerSourceSlaveSupported;
            }
        }

        public override int LEDBlinkModeIndex
        {
            get
            {
                return this.simConfig.LEDBlinkModeIndex;
            }
            set
            {
                if (this.simConfig.LEDBlinkModeIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.LEDBlinkModeIndexMax))
                    {
                        this.simConfig.LEDBlinkModeIndex = value;
                        sendStatusChange(@"LEDBlinkModeIndex", this.LEDBlinkModeIndex, PulserPropertyDataType.ENUM);
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"LEDBlinkModeIndex: Invalid index value {0} - Max {1}", value, this.simConfig.LEDBlinkModeIndexMax));
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"LEDBlinkModeIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int LEDBlinkModeIndexMax
        {
            get
            {
                return this.simConfig.LEDBlinkModeIndexMax;
            }
        }

        public override string[] LEDBlinkModeValues
        {
            get
            {
                return this.simConfig.LEDBlinkModeValues;
            }
        }

        public override bool HasManualControls
        {
            get
            {
                return this.simConfig.HasManualControls;
            }
        }

        public override double Gain
        {
            get
            {
                return this.simConfig.Receiver.Gain;
            }
            set
            {
                // The raw gain is stored even when it is not in the index table, so Gain and
                // GainIndex can disagree after an off-table value.
                this.simConfig.Receiver.Gain = value;

                if (this.simConfig.Receiver.GainIndexSupported)
                {
                    int ix = findClosestIndex(value, this.simConfig.Receiver.GainIndexValues);
                    // A value outside the table range leaves GainIndex unchanged and sends no
                    // GainIndex notice. Only the Gain notice below is sent.
                    if (ix >= 0)
                    {
                        this.simConfig.Receiver.GainIndex = ix;
                        sendStatusChange(@"GainIndex", this.GainIndex, PulserPropertyDataType.INTEGER);
                    }
                }

                sendStatusChange(@"Gain", this.Gain, PulserPropertyDataType.DOUBLE);
            }
        }

        public override double GainMin
        {
            get
            {
                return this.simConfig.Receiver.GainMin;
            }
        }

        public override double GainMax
        {
            get
            {
                return this.simConfig.Receiver.GainMax;
            }
        }

        public override RECEIVER_MODE ReceiverMode
        {
            get
            {
                return this.simConfig.Receiver.ReceiverMode;
            }
            set
            {
                if ((value == RECEIVER_MODE.ECHO && this.simConfig.Receiver.ReceiverModeEchoSupported) ||
                    (value == RECEIVER_MODE.THRU && this.simConfig.Receiver.ReceiverModeThruSupported) ||
                    (value == RECEIVER_MODE.BOTH && this.simConfig.Receiver.ReceiverModeBothSupported))
                {
                    this.simConfig.Receiver.ReceiverMode = value;
                    sendStatusChange(@"ReceiverMode", this.ReceiverMode, PulserPropertyDataType.ENUM);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"ReceiverMode.{0}: This property is not supported by this Pulser/Receiver", value.ToString()));
                }
            }
        }

        public override int LowPassFilterIndex
        {
            get
            {
                return this.simConfig.Receiver.LowPassFilterIndex;
            }
            set
            {
                // This setter checks only the range. There is no supported flag to test, unlike
                // the other index setters.
                if ((value >= 0) && (value <= this.simConfig.Receiver.LowPassFilterIndexMax))
                {
                    this.simConfig.Receiver.LowPassFilterIndex = value;
                    sendStatusChange(@"LowPassFilterIndex", this.LowPassFilterIndex, PulserPropertyDataType.INTEGER);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"LowPassFilterIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Receiver.LowPassFilterIndexMax));
                }
            }
        }

        public override int LowPassFilterIndexMax
        {
            get
            {
                return this.simConfig.Receiver.LowPassFilterIndexMax;
            }
        }

        public override int HighPassFilterIndex
        {
            get
            {
                return this.simConfig.Receiver.HighPassFilterIndex;
            }
            set
            {
                if ((value >= 0) && (value <= this.simConfig.Receiver.HighPassFilterIndexMax))
                {
                    this.simConfig.Receiver.HighPassFilterIndex = value;
                    sendStatusChange(@"HighPassFilterIndex", this.HighPassFilterIndex, PulserPropertyDataType.INTEGER);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"HighPassFilterIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Receiver.HighPassFilterIndexMax));
                }
            }
        }

        public override int HighPassFilterIndexMax
        {
            get
            {
                return this.simConfig.Receiver.HighPassFilterIndexMax;
            }
        }

        public override double[] LowPassFilterValues
        {
            get
            {
                return this.simConfig.Receiver.LowPassFilterValues;
            }
        }

        public override double[] HighPassFilterValues
        {
            get
            {
                return this.simConfig.Receiver.HighPassFilterValues;
            }
        }

        public override TRIGGER_POLARITY TriggerEdgePolarity
        {
            get
            {
                return this.simConfig.Pulser.TriggerEdgePolarity;
            }
            set
            {
                if (this.TriggerEdgePolaritySupported)
                {
                    this.simConfig.Pulser.TriggerEdgePolarity = value;
                    sendStatusChange(@"TriggerEdgePolarity", this.TriggerEdgePolarity, PulserPropertyDataType.ENUM);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"TriggerEdgePolarity: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override TRIGGER_IMPEDANCE TriggerImpedance
        {
            get
            {
                return this.simConfig.Pulser.TriggerImpedance;
            }
            set
            {
                if (this.TriggerImpedanceSupported)
                {
                    this.simConfig.Pulser.TriggerImpedance = value;
                    sendStatusChange(@"TriggerImpedance", this.TriggerImpedance, PulserPropertyDataType.ENUM);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"TriggerImpedance: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override double PulseRepetitionFrequency
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequency;
            }
            set
            {
                // The range check comes before any state change, so a rejected PRF leaves both the
                // value and the index untouched.
                if ((value >= this.simConfig.Pulser.PulseRepetitionFrequencyMin) && (value <= this.simConfig.Pulser.PulseRepetitionFrequencyMax))
                {
                    this.simConfig.Pulser.PulseRepetitionFrequency = value;

                    if (this.simConfig.Pulser.PulseRepetitionFrequencyIndexSupported)
                    {
                        int ix = findClosestIndex(value, this.simConfig.Pulser.PulseRepetitionFrequencyValues);
                        if (ix >= 0)
                        {
                            this.simConfig.Pulser.PulseRepetitionFrequencyIndex = ix;
                            sendStatusChange(@"PulseRepetitionFrequencyIndex", this.PulseRepetitionFrequencyIndex, PulserPropertyDataType.INTEGER);
                        }
                    }

                    sendStatusChange(@"PulseRepetitionFrequency", this.PulseRepetitionFrequency, PulserPropertyDataType.DOUBLE);

                    // The pulsing, energy and power-limit status depend on PRF, so they are
                    // recomputed after every accepted change.
                    this.updatePulserStatus();
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"PulseRepetitionFrequency: Invalid PRF value {0:F1} - Min {1:F1} Max {2:F1}", value, this.simConfig.Pulser.PulseRepetitionFrequencyMin, this.simConfig.Pulser.PulseRepetitionFrequencyMax));
                }
            }
        } // PulseRepetitionFrequency

        public override double PulseRepetitionFrequencyMax
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyMax;
            }
        }

        public override double PulseRepetitionFrequencyMin
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyMin;
            }
        }

        public override bool PulseRepetitionFrequencyIndexSupported
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyIndexSupported;
            }
        }

        public override int PulseRepetitionFrequencyIndex
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyIndex;
            }
            set
            {
                if (this.simConfig.Pulser.PulseRepetitionFrequencyIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.Pulser.PulseRepetitionFrequencyIndexMax))
                    {
                        this.simConfig.Pulser.PulseRepetitionFrequencyIndex = value;
                        // Setting by index also overwrites the raw PRF from the value table, so
                        // the index and value stay paired. The index notice is sent before the
                        // value notice.
                        this.simConfig.Pulser.PulseRepetitionFrequency = this.simConfig.Pulser.PulseRepetitionFrequencyValues[value];
                        sendStatusChange(@"PulseRepetitionFrequencyIndex", this.PulseRepetitionFrequencyIndex, PulserPropertyDataType.INTEGER);
                        sendStatusChange(@"PulseRepetitionFrequency", this.PulseRepetitionFrequency, PulserPropertyDataType.DOUBLE);

                        this.updatePulserStatus();
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"PulseRepetitionFrequencyIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Pulser.PulseRepetitionFrequencyIndexMax));
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"PulseRepetitionFrequencyIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int PulseRepetitionFrequencyIndexMax
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyIndexMax;
            }
        }

        public override double[] PulseRepetitionFrequencyValues
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyValues;
            }
        }

        public override int PulseRepetitionFrequencyNumerator
        {
            get
            {
                return this.simConfig.Pulser.PulseRepetitionFrequencyNumerator;
            }
        }

        public override double HVSupply
        {
            get
            {
                return this.simConfig.Pulser.HVSupply;
            }
            set
            {
                if (this.simConfig.Pulser.HVSupplySupported)
                {
                    // Unlike PRF, the supply voltage is stored with no check against HVSupplyMin
                    // or HVSupplyMax. Only the supported flag guards it.
                    this.simConfig.Pulser.HVSupply = value;

                    if (this.simConfig.Pulser.HVSupplyIndexSupported)
                    {
                        int ix = findClosestIndex(value, this.simConfig.Pulser.HVSupplyValues);
                        if (ix >= 0)
                        {
                            this.simConfig.Pulser.HVSupplyIndex = ix;
                            sendStatusChange(@"HVSupplyIndex", this.HVSupplyIndex, PulserPropertyDataType.INTEGER);
                        }
                    }
                    sendStatusChange(@"HVSupply", this.HVSupply, PulserPropertyDataType.DOUBLE);

                    this.updatePulserStatus();
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"HVSupply: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override double HVSupplyMax
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyMax;
            }
        }

        public override double HVSupplyMin
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyMin;
            }
        }

        public override bool HVSupplyIndexSupported
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyIndexSupported;
            }
        }

        public override int HVSupplyIndex
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyIndex;
            }
            set
            {
                if (this.simConfig.Pulser.HVSupplyIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.Pulser.HVSupplyIndexMax))
                    {
                        this.simConfig.Pulser.HVSupplyIndex = value;
                        // Same pairing as the PRF index. The voltage is taken from the value table
                        // at the chosen index.
                        this.simConfig.Pulser.HVSupply = this.simConfig.Pulser.HVSupplyValues[value];
                        sendStatusChange(@"HVSupplyIndex", this.HVSupplyIndex, PulserPropertyDataType.INTEGER);
                        sendStatusChange(@"HVSupply", this.HVSupply, PulserPropertyDataType.DOUBLE);

                        this.updatePulserStatus();
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"HVSupplyIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Pulser.HVSupplyIndexMax));
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"HVSupplyIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int HVSupplyIndexMax
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyIndexMax;
            }
        }

        public override double[] HVSupplyValues
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyValues;
            }
        }

        public override int DampingIndex
        {
            get
            {
                return this.simConfig.Pulser.DampingIndex;
            }
            set
            {
                if (this.simConfig.Pulser.DampingIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.Pulser.DampingIndexMax))
                    {
                        this.simConfig.Pulser.DampingIndex = value;
                        sendStatusChange(@"DampingIndex", this.DampingIndex, PulserPropertyDataType.INTEGER);
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"DampingIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Pulser.DampingIndexMax));
                    }

                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"DampingIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int DampingIndexMax
        {
            get
            {
                return this.simConfig.Pulser.DampingIndexMax;
            }
        }

        public override double[] DampingValues
        {
            get
            {
                return this.simConfig.Pulser.DampingValues;
            }
        }

        public override int PulseEnergyIndex
        {
            get
            {
                return this.simConfig.Pulser.PulseEnergyIndex;
            }
            set
            {
                if (this.simConfig.Pulser.PulseEnergyIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.Pulser.PulseEnergyIndexMax))
                    {
                        this.simConfig.Pulser.PulseEnergyIndex = value;
                        sendStatusChange(@"PulseEnergyIndex", this.PulseEnergyIndex, PulserPropertyDataType.INTEGER);
                        this.updatePulserStatus();
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"PulseEnergyIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Pulser.PulseEnergyIndexMax));
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"PulseEnergyIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int PulseEnergyIndexMax
        {
            get
            {
                return this.simConfig.Pulser.PulseEnergyIndexMax;
            }
        }

        public override string[] PulseEnergyValueNames
        {
            get
            {
                return this.simConfig.Pulser.PulseEnergyValueNames;
            }
        }

        public override bool TriggerEnable
        {
            get
            {
                return this.simConfig.TriggerEnable;
            }
            set
            {
                // Trigger enable affects whether the pulser is pulsing, so the derived status is
                // recomputed afterwards.
                this.simConfig.TriggerEnable = value;
                sendStatusChange(@"TriggerEnable", this.TriggerEnable, PulserPropertyDataType.BOOLEAN);

                this.updatePulserStatus();
            }
        }

        public override double MaxFrequency
        {
            get { return this.simConfig.Receiver.MaxFrequency; }
        }

        public override bool GainIndexSupported
        {
            get
            {
                return this.simConfig.Receiver.GainIndexSupported;
            }
        }

        public override int GainIndex
        {
            get
            {
                return this.simConfig.Receiver.GainIndex;
            }
            set
            {
                if (this.simConfig.Receiver.GainIndexSupported)
                {
                    if ((value >= 0) && (value <= this.simConfig.Receiver.GainIndexMax))
                    {
                        this.simConfig.Receiver.GainIndex = value;
                        // The gain is taken from the table, so after this
                        // GainIndexValues[GainIndex] equals Gain exactly.
                        this.simConfig.Receiver.Gain = this.simConfig.Receiver.GainIndexValues[value];
                        sendStatusChange(@"GainIndex", this.GainIndex, PulserPropertyDataType.INTEGER);
                        sendStatusChange(@"Gain", this.Gain, PulserPropertyDataType.DOUBLE);
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format(@"GainIndex: Invalid index value {0} - Max {1}", value, this.simConfig.Receiver.GainIndexMax));
                    }
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"GainIndex: This property is not supported by this Pulser/Receiver"));
                }
            }
        }

        public override int GainIndexMax
        {
            get
            {
                return this.simConfig.Receiver.GainIndexMax;
            }
        }

        public override double[] GainValues
        {
            get
            {
                return this.simConfig.Receiver.GainIndexValues;
            }
        }

        private void sendStatusChange(string strProp, object newValue, PulserPropertyDataType dataType)
        {
            // The handler is copied to a local before the null test, so a listener removed between
            // the test and the call cannot cause a null invocation.
            EventHandler<EventArgsStatusChange> evtSC = this.StatusChangeEventHandler;
            if (evtSC != null)
            {
                EventArgsStatusChange e = new EventArgsStatusChange(this.Id, strProp, newValue, dataType);
                evtSC(this, e);
            }
        }

        protected internal void sendDisconnectStatusChange()
        {
            EventHandler<EventArgsStatusChange> evtSC = this.StatusChangeEventHandler;
            if (evtSC != null)
            {
                // This event-args form carries only the identity, which listeners can tell apart
                // from a property change.
                EventArgsStatusChange e = new EventArgsStatusChange(this.Id);
                evtSC(this, e);
            }
        }

        public override event EventHandler<EventArgsStatusChange> StatusChangeEventHandler;

        //---------------------------------------
        // READ ONLY PROPERTIES
        //---------------------------------------

        public override bool LEDBlinkModeIndexSupported
        {
            get
            {
                return this.simConfig.LEDBlinkModeIndexSupported;
            }
        }

        public override bool ReceiverModeEchoSupported
        {
            get
            {
                return this.simConfig.Receiver.ReceiverModeEchoSupported;
            }
        }

        public override bool ReceiverModeThruSupported
        {
            get
            {
                return this.simConfig.Receiver.ReceiverModeThruSupported;
            }
        }

        public override bool ReceiverModeBothSupported
        {
            get
            {
                return this.simConfig.Receiver.ReceiverModeBothSupported;
            }
        }

        public override bool TriggerEdgePolaritySupported
        {
            get
            {
                return this.simConfig.Pulser.TriggerEdgePolaritySupported;
            }
        }

        public override bool HVSupplySupported
        {
            get
            {
                return this.simConfig.Pulser.HVSupplySupported;
            }
        }

        public override bool DampingIndexSupported
        {
            get
            {
                return this.simConfig.Pulser.DampingIndexSupported;
            }
        }

        public override bool PulseEnergyIndexSupported
        {
            get
            {
                return this.simConfig.Pulser.PulseEnergyIndexSupported;
            }
        }

        /// <summary>
        /// Get the value of a generic Pulser Property that is specified by its name
        /// </summary>
        /// <param name="strProp">The name of the property being read</param>
        /// <returns>A copy of the current value of the control variable for the property identified by strProp</returns>
        public override object GetPulserPropertyValue(string strProp)
        {
            // The empty name returns int 0 instead of throwing, matching the empty-name case in
            // the setter. Unknown names raise an invalid-property error.
            object objReturnValue = null;
            string strErr;

            switch (strProp)
            {
                //-------------------------------------
                case @"":
                    objReturnValue = (int)0; // Return a valid prop
                    break;

                //---------------------------------------
                case @"TriggerSenseLevel":
                    objReturnValue = this.TriggerSenseLevel;
                    break;

                //---------------------------------------
                case @"TriggerSenseLevelMin":
                    objReturnValue = (int)0;
                    break;

                //---------------------------------------
                case @"TriggerSenseLevelMax":
                    objReturnValue = (int)255;
                    break;

                //---------------------------------------
                case @"LEDBlinkModeIndex":
                    objReturnValue = this.LEDBlinkModeIndex;
                    break;

                //---------------------------------------
                case @"LEDBlinkModeIndexMax":
                    objReturnValue = this.LEDBlinkModeIndexMax;
                    break;

                //---------------------------------------
                case @"LEDBlinkModeValues":
                    objReturnValue = this.LEDBlinkModeValues;
                    break;

                //---------------------------------------
                case @"HasManualControls":
                    objReturnValue = this.HasManualControls;
                    break;

                //---------------------------------------
                case @"Gain":
                    objReturnValue = this.Gain;
                    break;

                //---------------------------------------
                case @"GainMin":
                    objReturnValue = this.GainMin;
                    break;

                //---------------------------------------
                case @"GainMax":
                    objReturnValue = this.GainMax;
                    break;

                //---------------------------------------
                case @"ReceiverMode":
                    objReturnValue = this.ReceiverMode;
                    break;

                //---------------------------------------
                case @"LowPassFilterIndex":
                    objReturnValue = this.LowPassFilterIndex;
                    break;

                //---------------------------------------
                case @"LowPassFilterIndexMax":
                    objReturnValue = this.LowPassFilterIndexMax;
                    break;

                //---------------------------------------
                case @"HighPassFilterIndex":
                    objReturnValue = this.HighPassFilterIndex;
                    break;

                //---------------------------------------
                case @"HighPassFilterIndexMax":
                    objReturnValue = this.HighPassFilterIndexMax;
                    break;

                //---------------------------------------
                case @"LowPassFilterValues":
                    objReturnValue = this.LowPassFilterValues;
                    break;

                //---------------------------------------
                case @"HighPassFilterValues":
                    objReturnValue = this.HighPassFilterValues;
                    break;

                //---------------------------------------
                case @"TriggerEdgePolarity":
                    objReturnValue = this.TriggerEdgePolarity;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequency":
                    objReturnValue = this.PulseRepetitionFrequency;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyMax":
                    objReturnValue = this.PulseRepetitionFrequencyMax;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyMin":
                    objReturnValue = this.PulseRepetitionFrequencyMin;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyIndexSupported":
                    objReturnValue = this.PulseRepetitionFrequencyIndexSupported;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyIndex":
                    objReturnValue = this.PulseRepetitionFrequencyIndex;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyIndexMax":
                    objReturnValue = this.PulseRepetitionFrequencyIndexMax;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyValues":
                    objReturnValue = this.PulseRepetitionFrequencyValues;
                    break;

                //---------------------------------------
                case @"PulseRepetitionFrequencyNumerator":
                    objReturnValue = this.PulseRepetitionFrequencyNumerator;
                    break;

                //---------------------------------------
                case @"HVSupply":
                    objReturnValue = this.HVSupply;
                    break;

                //---------------------------------------
                case @"HVSupplyMax":
                    objReturnValue = this.HVSupplyMax;
                    break;

                //---------------------------------------
                case @"HVSupplyMin":
                    objReturnValue = this.HVSupplyMin;
                    break;

                //---------------------------------------
                case @"HVSupplyIndexSupported":
                    objReturnValue = this.HVSupplyIndexSupported;
                    break;

                //---------------------------------------
                case @"HVSupplyIndex":
                    objReturnValue = this.HVSupplyIndex;
                    break;

                //---------------------------------------
                case @"HVSupplyIndexMax":
                    objReturnValue = this.HVSupplyIndexMax;
                    break;

                //---------------------------------------
                case @"HVSupplyValues":
                    objReturnValue = this.HVSupplyValues;
                    break;

                //---------------------------------------
                case @"DampingIndex":
                    objReturnValue = this.DampingIndex;
                    break;

                //---------------------------------------
                case @"DampingIndexMax":
                    objReturnValue = this.DampingIndexMax;
                    break;

                //---------------------------------------
                case @"DampingValues":
                    objReturnValue = this.DampingValues;
                    break;

                //---------------------------------------
                case @"PulseEnergyIndex":
                    objReturnValue = this.PulseEnergyIndex;
                    break;

                //---------------------------------------
                case @"PulseEnergyIndexMax":
                    objReturnValue = this.PulseEnergyIndexMax;
                    break;

                //---------------------------------------
                case @"PulseEnergyValueNames":
                    objReturnValue = this.PulseEnergyValueNames;
                    break;

                //---------------------------------------
                case @"TriggerEnable":
                    objReturnValue = this.TriggerEnable;
                    break;

                //---------------------------------------
                case @"TriggerSourceInternalSupported":
                    objReturnValue = this.TriggerSourceInternalSupported;
                    break;

                //---------------------------------------
                case @"TriggerSource":
                    objReturnValue = this.TriggerSource;
                    break;

                //---------------------------------------
                case @"MaxFrequency":
                    objReturnValue = this.MaxFrequency;
                    break;

                //---------------------------------------
                case @"GainIndexSupported":
                    objReturnValue = this.GainIndexSupported;
                    break;

                //---------------------------------------
                case @"GainIndex":
                    objReturnValue = this.GainIndex;
                    break;

                //---------------------------------------
                case @"GainIndexMax":
                    objReturnValue = this.GainIndexMax;
                    break;

                //---------------------------------------
                case @"GainValues":
                    objReturnValue = this.GainValues;
                    break;

                //---------------------------------------
                case @"ReceiverModeEchoSupported":
                    objReturnValue = this.ReceiverModeEchoSupported;
                    break;

                //---------------------------------------
                case @"ReceiverModeThruSupported":
                    objReturnValue = this.ReceiverModeThruSupported;
                    break;

                //---------------------------------------
                case @"ReceiverModeBothSupported":
                    objReturnValue = this.ReceiverModeBothSupported;
                    break;

                //---------------------------------------
                case @"TriggerEdgePolaritySupported":
                    objReturnValue = this.TriggerEdgePolaritySupported;
                    break;

                //---------------------------------------
                case @"HVSupplySupported":
                    objReturnValue = this.HVSupplySupported;
                    break;

                //---------------------------------------
                case @"DampingIndexSupported":
                    objReturnValue = this.DampingIndexSupported;
                    break;

                //---------------------------------------
                case @"LEDBlinkModeIndexSupported":
                    objReturnValue = this.LEDBlinkModeIndexSupported;
                    break;

                //---------------------------------------
                case @"PulseEnergyIndexSupported":
                    objReturnValue = this.PulseEnergyIndexSupported;
                    break;

                //---------------------------------------
                case @"GainStepSize":
                    objReturnValue = this.GainStepSize;
                    break;

                //---------------------------------------
                case @"GainStepSizeSupported":
                    objReturnValue = this.GainStepSizeSupported;
                    break;

                //---------------------------------------
                case @"EnergyPerPulse":
                    objReturnValue = this.EnergyPerPulse;
                    break;

                //---------------------------------------
                case @"TriggerImpedance":
                    // When trigger impedance is not supported, a fixed fifty-ohm value is reported
                    // instead of the stored one.
                    if (this.TriggerImpedanceSupported)
                    {
                        objReturnValue = this.TriggerImpedance;
                    }
                    else
                    {
                        objReturnValue = TRIGGER_IMPEDANCE.LOW_Z;
                    }
                    break;

                //---------------------------------------
                case @"TriggerImpedanceSupported":
                    objReturnValue = this.TriggerImpedanceSupported;
                    break;

                //---------------------------------------
                case @"PulserImpedanceSupported":
                    objReturnValue = this.PulserImpedanceSupported;
                    break;

                //---------------------------------------
                case @"PulserImpedance":
                    if (this.PulserImpedanceSupported)
                    {
                        objReturnValue = this.PulserImpedance;
                    }
                    else
                    {
                        objReturnValue = PULSER_IMPEDANCE.LOW_Z;
                    }
                    break;

                //---------------------------------------
                case @"Info":
                    objReturnValue = this.Info;
                    break;

                //---------------------------------------
                case @"IsPulserPresent":
                    objReturnValue = this.IsPulserPresent;
                    break;

                //---------------------------------------
                case @"PulserIsPulsing":
                    objReturnValue = this.PulserIsPulsing;
                    break;

                //---------------------------------------
                case @"PulserPowerLimitStatus":
                    objReturnValue = this.PulserPowerLimitStatus;
                    break;

                //---------------------------------------
                case @"PulserTriggerCount":
                    objReturnValue = this.PulserTriggerCount;
                    break;

                //---------------------------------------
                case @"PulserTriggerCountSupported":
                    objReturnValue = this.PulserTriggerCountSupported;
                    break;

                //---------------------------------------
                case @"TriggerSourceSlaveSupported":
                    objReturnValue = this.TriggerSourceSlaveSupported;
                    break;

                //---------------------------------------
                case @"TriggerSourceExternalSupported":
                    objReturnValue = this.TriggerSourceExternalSupported;
                    break;

                //---------------------------------------
                case @"HVSupplyEnableSupported":
                    objReturnValue = this.HVSupplyEnableSupported;
                    break;

                //---------------------------------------
                case @"HVSupplyEnable":
                    objReturnValue = this.HVSupplyEnable;
                    break;
                //---------------------------------------

                default:
                    strErr = string.Format(@"PulserReceiver_Diag.GetProperty('{0}') did not have an entry for this prop.", strProp);
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, strErr);

            } // switch

            return objReturnValue;

        } // object GetPulserProperty()

        public override double GainStepSize
        {
            get
            {
                return this.simConfig.Receiver.GainStepSize;
            }
        }

        public override bool GainStepSizeSupported
        {
            get
            {
                return this.simConfig.Receiver.GainStepSizeSupported;
            }
        }

        public override PULSER_IMPEDANCE PulserImpedance
        {
            get
            {
                return this.simConfig.Pulser.PulserImpedance;
            }
            set
            {
                // No supported check is done here, and it cannot be reached by name from
                // SetPulserPropertyValue, where PulserImpedance is read-only.
                this.simConfig.Pulser.PulserImpedance = value;
                sendStatusChange(@"PulserImpedance", this.PulserImpedance, PulserPropertyDataType.ENUM);

                this.updatePulserStatus();
            }
        }

        public override bool PulserImpedanceSupported
        {
            get
            {
                return this.simConfig.Pulser.PulserImpedanceSupported;
            }
        }

        public override double EnergyPerPulse
        {
            get
            {
                return this.simConfig.EnergyPerPulse;
            }
        }

        public override bool TriggerImpedanceSupported
        {
            get
            {
                return this.simConfig.Pulser.TriggerImpedanceSupported;
            }
        }

        public override string[] Info
        {
            get
            {
                return this.simConfig.GetInfo();
            }
        }

        public override IS_PULSING PulserIsPulsing
        {
            get
            {
                return this.simConfig.PulserIsPulsing;
            }
        }

        public override POWER_LIMIT PulserPowerLimitStatus
        {
            get
            {
                return this.simConfig.PulserPowerLimitStatus;
            }
        }

        public override int PulserTriggerCount
        {
            get
            {
                return this.simConfig.PulserTriggerCount;
            }
        }

        public override bool PulserTriggerCountSupported
        {
            get
            {
                return this.simConfig.PulserTriggerCountSupported;
            }
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEX)]
        public override int PulserTriggerSourceIndex
        {
            get
            {
                // The enum value is used directly as the index, so this relies on the numeric
                // values of TRIGGER_SOURCE lining up with the positions in
                // PulserTriggerSourceValueNames.
                return (int)this.simConfig.Pulser.TriggerSource;
            }
            set
            {
                // Accepts only values that match a supported enum member. Any other integer falls
                // through to the not-supported exception, even when it is within the index range.
                if ((value == (int)TRIGGER_SOURCE.EXTERNAL && this.simConfig.Pulser.TriggerSourceExternalSupported) ||
                    (value == (int)TRIGGER_SOURCE.INTERNAL && this.simConfig.Pulser.TriggerSourceInternalSupported) ||
                    (value == (int)TRIGGER_SOURCE.SLAVE && this.simConfig.Pulser.TriggerSourceSlaveSupported))
                {
                    this.simConfig.Pulser.TriggerSource = (TRIGGER_SOURCE)value;
                    sendStatusChange(@"TriggerSource", this.TriggerSource, PulserPropertyDataType.ENUM);
                    // Two notices go out, one for the enum and one for the index, so listeners on
                    // either name stay current.
                    sendStatusChange("PulserTriggerSourceIndex", value, PulserPropertyDataType.INTEGER);
                    this.updatePulserStatus();
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format(@"TriggerSource.{0}: This property is not supported by this Pulser/Receiver", value.ToString()));
                }
            }
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
        public override int PulserTriggerSourceIndexMax
        {
            get
            {
                // The maximum is the last index of the name list below, which grows from two
                // names to three when the slave source is supported.
                if (this.simConfig.Pulser.TriggerSourceSlaveSupported)
                {
                    return 2;
                }
                return 1;
            }
        }

        [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
        public override string[] PulserTriggerSourceValueNames
        {
            get
            {
                string[] arTwo = { "Internal", "External" };
                string[] arThree = { "Internal", "External", "Aux" };
                if (this.simConfig.Pulser.TriggerSourceSlaveSupported)
                {
                    return arThree;
                }
                return arTwo;
            }
        }

        public override bool HVSupplyEnable
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyEnable;
            }
            set
            {
                this.simConfig.Pulser.HVSupplyEnable = value;
                sendStatusChange(@"HVSupplyEnable", this.HVSupplyEnable, PulserPropertyDataType.BOOLEAN);

                this.updatePulserStatus();
            }
        }

        public override bool HVSupplyEnableSupported
        {
            get
            {
                return this.simConfig.Pulser.HVSupplyEnableSupported;
            }
        }

        public override PropertyChangeEventCriteria StatusChangePropertyCriteria
        {
            get
            {
                return this.m_propFilterStatusChange;
            }
            set
            {
                this.m_propFilterStatusChange = value;
            }
        }

        /// <summary>
        /// The disconnect notice is sent before the handler is cleared, so current listeners still
        /// receive it.
        /// </summary>
        public override void ForceDetach()
        {
            this.sendDisconnectStatusChange();
            
            this.StatusChangeEventHandler = null;
        }
        #region new test Pulser Property Interface

        public override int GetPulserPropertyAttributes(string settingName)
        {
            int nAttrFlags = SettingAttributes.NONE;

            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                nAttrFlags = theProp.AttributeFlags;
            }

            return nAttrFlags;
        }

        public override PROPERTY_UNITS GetPulserPropertyUnits(string settingName)
        {
            PROPERTY_UNITS Units = PROPERTY_UNITS.UNIT_NONE;

            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                Units = theProp.Units;
            }

            return Units;
        }

        public override string GetPulserPropertyUnitsAsString(string settingName, Boolean useShort = false)
        {
            string str = "";

            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                str = theProp.GetUnitsAsString(useShort);
            }

            return str;
        }

        private Dictionary<string, PulserSettingInfo> PulserPropertyInfoDictionary
        {
            get
            {
                // The dictionary is built lazily from the PulserSetting attributes on this
                // instance and rebuilt while it is empty. SetPulserReceiver sets it to null so a
                // new configuration gets a fresh build.
                if ((this.m_dictPropInfo == null) || (this.m_dictPropInfo.Keys.Count <= 0))
                {
                    this.m_dictPropInfo = new Dictionary<string, PulserSettingInfo>();

                    List<PulserSettingInfo> lstInfo = PulserSettingInfo.CreateListOfPulserProperties(this);

                    foreach (PulserSettingInfo theProp in lstInfo)
                    {
                        // Add throws on a repeated setting name, so two attribute groups must not
                        // report the same SettingName.
                        this.m_dictPropInfo.Add(theProp.SettingName, theProp);
                    }
                }

                return this.m_dictPropInfo;
            }
        } // PulserPropertyInfoDictionary

        public override object GetPulserPropertyValue(string settingName, PulserPropertyRole role)
        {
            object objRetVal = null;

            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                objRetVal = theProp.GetPropertyValue(this, role);
            }

            return objRetVal;
        }

        public override bool IsPulserSettingSupported(string settingName)
        {
            bool blnSupported = false;

            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                blnSupported = theProp.IsPropertySupported(this);
            }

            return blnSupported;
        }

        /// <summary>
        /// Returns null for an unknown name, and the wrappers above turn that into a default: no
        /// attributes, no units, an empty string, null, or false. The setter ignores unknown names
        /// without raising an error.
        /// </summary>
        public override PulserSettingInfo GetPulserSettingInfo(string settingName)
        {
            if (this.PulserPropertyInfoDictionary.ContainsKey(settingName))
            {
                return this.PulserPropertyInfoDictionary[settingName];
            }
            return null;
        }

        public override void SetPulserPropertyValue(string settingName, PulserPropertyRole role, object value)
        {
            PulserSettingInfo theProp = this.GetPulserSettingInfo(settingName);
            if (theProp != null)
            {
                theProp.SetPropertyValue(this, role, value);
            }
        }

        public override IEnumerable<PulserSettingInfo> PulserSettings
        {
            get
            {
                return this.PulserPropertyInfoDictionary.Values;
            }
        }

        #endregion new test Pulser Property Interface
    }
}
