/*
 * Holds a saved snapshot of pulser-receiver settings, made serializable by Newtonsoft.Json
 * attributes, and moves it to and from a live IPulserReceiver. A config is built empty,
 * deep-copied from another config, or read from a device. Validate then clamps and reconciles
 * indices against their value tables before ConfigurePulserReceiver writes the values back onto a
 * device. The nested PulserConfig and ReceiverConfig each hold one half and follow the same
 * pattern. The Update methods derive the pulsing, energy and power-limit status fields from the
 * settings, and each reports whether its stored value changed; UpdatePowerLimitStatus reads the
 * fields the other two write.
 */
using ValroLio;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace GalleLio
{
    /// <summary>
    /// Top-level settings object that owns one PulserConfig and one ReceiverConfig plus the
    /// device-wide values. Properties marked JsonIgnore are computed from value arrays, so only the
    /// arrays and their indices are saved and reloaded.
    /// </summary>
    [Serializable]
    class DeviceConfig : DeviceConfigBase
    {
        #region DeviceConfig
        /// <summary>
        /// Selected LED blink mode, an index into LEDBlinkModeValues; Validate passes it through
        /// ValidateIndex against that array.
        /// </summary>
        public int LEDBlinkModeIndex { get; set; }
        public string[] LEDBlinkModeValues { get; set; }
        /// <summary>
        /// Computed from the array rather than stored: true when GetArrayLength reports at least
        /// one blink mode.
        /// </summary>
        [JsonIgnore()]
        public bool LEDBlinkModeIndexSupported
        {
            get { return GetArrayLength(LEDBlinkModeValues) > 0; }
        }
        /// <summary>
        /// One below what GetArrayLength reports, so a list of four modes gives a last valid index
        /// of 3.
        /// </summary>
        [JsonIgnore()]
        public int LEDBlinkModeIndexMax
        {
            get { return GetArrayLength(LEDBlinkModeValues) - 1; }
        }

        public bool HasManualControls { get; set; }

        /// <summary>
        /// Written by UpdatePowerLimitStatus, which leaves it UNKNOWN unless the pulser is pulsing.
        /// </summary>
        public POWER_LIMIT PulserPowerLimitStatus { get; set; }

        /// <summary>
        /// Raised by UpdatePulserIsPulsing on each change into ACTIVE, and only while
        /// PulserTriggerCountSupported is true.
        /// </summary>
        public int PulserTriggerCount { get; set; }
        public bool PulserTriggerCountSupported { get; set; }

        /// <summary>
        /// Written by UpdatePulserIsPulsing and read by UpdatePowerLimitStatus to decide whether a
        /// power limit applies at all.
        /// </summary>
        public IS_PULSING PulserIsPulsing { get; set; }

        /// <summary>
        /// A relative figure computed by UpdatePulserEnergy, between 1.0 and 10.0 by its formula;
        /// UpdatePowerLimitStatus compares it with 8.5 and 9.9.
        /// </summary>
        public double EnergyPerPulse { get; set; }

        public ReceiverConfig Receiver { get; set; }

        public PulserConfig Pulser { get; set; }

        /// <summary>
        /// Sent to the device by ConfigurePulserReceiver and combined with Pulser.TriggerSource in
        /// UpdatePulserIsPulsing.
        /// </summary>
        public bool TriggerEnable { get; set; }

        #region Load Config Data

        /// <summary>
        /// Arrays start empty rather than null, so their lengths read as zero and the copy
        /// constructor can wrap them in a new List. Statuses start as UNKNOWN until an Update
        /// method runs.
        /// </summary>
        public DeviceConfig()
        {
            LEDBlinkModeIndex = 0;
            LEDBlinkModeValues = new string[0];

            HasManualControls = false;
            PulserPowerLimitStatus = POWER_LIMIT.UNKNOWN;

            PulserTriggerCount = 0;
            PulserTriggerCountSupported = false;
            PulserIsPulsing = IS_PULSING.UNKNOWN;

            EnergyPerPulse = 0.0;

            TriggerEnable = false;

            // Both halves exist from the start: Validate returns false when either is null, and
            // the Update methods read Pulser directly.
            Pulser = new PulserConfig();
            Receiver = new ReceiverConfig();
        }

        //! create a deep copy
        public DeviceConfig(DeviceConfig copy)
            : base(copy)
        {
            // Deep copy: base-class fields are taken by the base constructor, value-type fields
            // are assigned here, and each array is rebuilt below so the two configs never share
            // one.
            LEDBlinkModeIndex = copy.LEDBlinkModeIndex;
            // A new array built through a List, so changing an entry in this copy does not touch
            // the source's array.
            LEDBlinkModeValues = new List<String>(copy.LEDBlinkModeValues).ToArray();

            HasManualControls = copy.HasManualControls;
            PulserPowerLimitStatus = copy.PulserPowerLimitStatus;

            PulserTriggerCount = copy.PulserTriggerCount;
            PulserTriggerCountSupported = copy.PulserTriggerCountSupported;
            PulserIsPulsing = copy.PulserIsPulsing;

            EnergyPerPulse = copy.EnergyPerPulse;

            TriggerEnable = copy.TriggerEnable;

            // A null half in the source is replaced by a default one, so the copy always has both
            // a Pulser and a Receiver.
            if (copy.Pulser != null)
            { Pulser = new PulserConfig(copy.Pulser); }
            else
            { Pulser = new PulserConfig(); }

            if (copy.Receiver != null)
            { Receiver = new ReceiverConfig(copy.Receiver); }
            else
            { Receiver = new ReceiverConfig(); }
        }

        //! create from IPulserReceiver
        public DeviceConfig(IPulserReceiver p)
        {
            // Reads the live device's current state; the value lists are copied into new arrays
            // owned by this config.
            LEDBlinkModeIndex = p.LEDBlinkModeIndex;
            LEDBlinkModeValues = new List<String>(p.LEDBlinkModeValues).ToArray();

            HasManualControls = p.HasManualControls;
            PulserPowerLimitStatus = p.PulserPowerLimitStatus;

            PulserTriggerCount = p.PulserTriggerCount;
            PulserTriggerCountSupported = p.PulserTriggerCountSupported;
            PulserIsPulsing = p.PulserIsPulsing;

            EnergyPerPulse = p.EnergyPerPulse;

            TriggerEnable = p.TriggerEnable;

            // Each half reads its own settings from the same device object.
            Pulser = new PulserConfig(p);
            Receiver = new ReceiverConfig(p);

            // Identity comes from the device's instrument id; the pulser's Revision and
            // HardwareSerialNumber and the receiver's Revision stay empty on this path.
            ModelNumber = p.Id.InstrumentId.ModelName;
            SerialNumber = p.Id.InstrumentId.SerialNum;
        }

        /// <summary>
        /// Writes the saved settings onto a device. Pulser settings and TriggerEnable are written
        /// before the receiver is checked, so when the receiver check fails the method returns
        /// false after those have already been applied; the error text comes only from the receiver
        /// step.
        /// </summary>
        public bool ConfigurePulserReceiver(IPulserReceiver p, out string strErrorMessage)
        {
            bool bOK = true;
            strErrorMessage = String.Empty;
            // The LED index is written only when the device reports blink modes; otherwise the
            // device's setting is left alone.
            if (p.LEDBlinkModeIndexSupported)
            {
                p.LEDBlinkModeIndex = this.LEDBlinkModeIndex;
            }

            p.TriggerEnable = this.TriggerEnable;

            Pulser.ConfigurePulser(p);
            // ConfigurePulser returns nothing, so the result and message here come entirely from
            // ConfigureReceiver.
            bOK = Receiver.ConfigureReceiver(p, out strErrorMessage);

            return bOK;
        }
        #endregion

        /// <summary>
        /// Clamps the LED index, then validates both halves. The &amp;&amp; short-circuits, so when
        /// Pulser.Validate fails the receiver is not validated and its fields stay as loaded.
        /// </summary>
        public override bool Validate()
        {
            bool bOK = false;

            LEDBlinkModeIndex = ValidateIndex(LEDBlinkModeIndex, LEDBlinkModeValues);

            if ((Pulser != null) && (Receiver != null))
            {
                bOK = Pulser.Validate() && Receiver.Validate();
            }

            return bOK;
        }

        /// <summary>
        /// Returns a flat array of alternating label and value entries, in a fixed order of
        /// instrument, pulser, receiver. A pair is added only when its value is not blank, so the
        /// length is always even; a model "A" with a blank serial number gives just
        /// ["InstrumentModel", "A"].
        /// </summary>
        public String[] GetInfo()
        {
            List<String> info = new List<string>();
            if (!string.IsNullOrWhiteSpace(ModelNumber))
            {
                info.Add("InstrumentModel");
                info.Add(ModelNumber);
            }
            if (!string.IsNullOrWhiteSpace(SerialNumber))
            {
                info.Add("InstrumentSerialNum");
                info.Add(SerialNumber);
            }
            if (Pulser != null)
            {
                if (!string.IsNullOrWhiteSpace(Pulser.ModelNumber))
                {
                    info.Add("PulserModel");
                    info.Add(Pulser.ModelNumber);
                }
                if (!string.IsNullOrWhiteSpace(Pulser.SerialNumber))
                {
                    info.Add("PulserSerialNum");
                    info.Add(Pulser.SerialNumber);
                }
                if (!string.IsNullOrWhiteSpace(Pulser.HardwareSerialNumber))
                {
                    info.Add("PulserHWSerialNum");
                    info.Add(Pulser.HardwareSerialNumber);
                }
                if (!string.IsNullOrWhiteSpace(Pulser.Revision))
                {
                    info.Add("PulserHWRevision");
                    info.Add(Pulser.Revision);
                }
            }
            if (Receiver != null)
            {
                if (!string.IsNullOrWhiteSpace(Receiver.ModelNumber))
                {
                    info.Add("ReceiverModel");
                    info.Add(Receiver.ModelNumber);
                }
                if (!string.IsNullOrWhiteSpace(Receiver.SerialNumber))
                {
                    info.Add("ReceiverSerialNum");
                    info.Add(Receiver.SerialNumber);
                }
                if (!string.IsNullOrWhiteSpace(Receiver.Revision))
                {
                    info.Add("ReceiverHWRevision");
                    info.Add(Receiver.Revision);
                }
            }
            return info.ToArray();
        }

        /// <summary>
        /// Builds a comma-separated summary of instrument, pulser and receiver, each model followed
        /// by its serial number in parentheses when present. For example, instrument A with serial
        /// 12, pulser B without a serial and receiver C with serial 7 give "A (12),B,C (7)". Model
        /// numbers are appended even when blank, so a missing model leaves an empty part between
        /// commas.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append(ModelNumber);
            if (!string.IsNullOrWhiteSpace(SerialNumber))
            {
                sbTemp.AppendFormat(" ({0})", SerialNumber);
            }

            if (Pulser != null)
            {
                sbTemp.Append("," + Pulser.ModelNumber);

                if (!string.IsNullOrWhiteSpace(Pulser.SerialNumber))
                {
                    sbTemp.AppendFormat(" ({0})", Pulser.SerialNumber);
                }

            }
            if (Receiver != null)
            {
                sbTemp.Append("," + Receiver.ModelNumber);

                if (!string.IsNullOrWhiteSpace(Receiver.SerialNumber))
                {
                    sbTemp.AppendFormat(" ({0})", Receiver.SerialNumber);
                }
            }

            return sbTemp.ToString();
        }

        //! return trigger mode status
        public bool UpdatePulserIsPulsing()
        {
            // Both branches below set ACTIVE or INACTIVE, so after any call the stored state is
            // never UNKNOWN. On a default-built config the first call always reports a change.
            IS_PULSING nIsPulsing = IS_PULSING.UNKNOWN;
            bool bChanged = false;
            // ACTIVE is reported only when triggering is enabled and the source is INTERNAL;
            // every other combination, including the EXTERNAL source, yields INACTIVE.
            if ((TriggerEnable) && (Pulser.TriggerSource == TRIGGER_SOURCE.INTERNAL))
            {
                nIsPulsing = IS_PULSING.ACTIVE;
            }
            else
            {
                //external trigger or triggering is not enabled
                nIsPulsing = IS_PULSING.INACTIVE;
            }

            // Comparing with the stored state makes repeated calls with unchanged settings return
            // false.
            if (PulserIsPulsing != nIsPulsing)
            {
                bChanged = true;
                PulserIsPulsing = nIsPulsing;
                // The trigger count rises once per transition into ACTIVE, not once per call,
                // because this runs only when the state changed.
                if ((PulserIsPulsing == IS_PULSING.ACTIVE) && (PulserTriggerCountSupported))
                {
                    PulserTriggerCount++;
                }
            }
            return bChanged;
        }
        //! return energy per pulse and trigger mode status
        public bool UpdatePulserEnergy()
        {
            //get and show energy per pulse
            double dEnergy = 1.0;
            // Energy is built in three factors. It starts at 1.0, which is kept only when the HV
            // supply can be switched and is off. The impedance then halves it unless it is LOW_Z,
            // and the energy index can double it. Example: HV 150 of max 300 gives 2.5 * 1.5 =
            // 3.75, LOW_Z keeps 3.75, and index 2 of max 3 gives 3.75 * (1 + 2/3) = 6.25.
            bool bChanged = false;

            // HV Supply
            if ((!Pulser.HVSupplyEnableSupported) || Pulser.HVSupplyEnable)
            {
                // A supply that cannot be switched counts as on. With an adjustable supply the
                // factor runs from 2.5 at HVSupply 0 to 5.0 at HVSupplyMax; without one it is a
                // fixed 2.5.
                if (Pulser.HVSupplySupported)
                {
                    dEnergy = 2.5 * (1.0 + Pulser.HVSupply / Pulser.HVSupplyMax);
                }
                else
                {
                    // Base energy
                    dEnergy = 2.5;
                }
            }

            // Pulser Impedance Switch
            if (Pulser.PulserImpedanceSupported)
            {
                // 50 ohm: Energy = 100%
                // 400 ohm: Energy = 50%
                dEnergy *= (Pulser.PulserImpedance == PULSER_IMPEDANCE.LOW_Z) ? 1.0 : 0.5;
            }

            // Pulse energy setting
            if (Pulser.PulseEnergyIndexSupported && (Pulser.PulseEnergyIndexMax > 0))
            {
                // Scales from 1.0 at index 0 to 2.0 at the last index. The PulseEnergyIndexMax > 0
                // guard skips this step for a one-entry list, which avoids a division by zero.
                // Only the count of names matters here, not the names themselves. The largest
                // result is 5.0 * 1.0 * 2.0 = 10.0, which is above the 9.9 over-limit threshold.
                dEnergy *= (1.0 + ((double)Pulser.PulseEnergyIndex / (double)Pulser.PulseEnergyIndexMax));
            }

            // Exact floating-point comparison: any recomputed difference, however small, counts as
            // a change and is stored.
            if (EnergyPerPulse != dEnergy)
            {
                bChanged = true;
                EnergyPerPulse = dEnergy;
            }


            return bChanged;
        }
        //! return the maximum power limit status
        public bool UpdatePowerLimitStatus()
        {
            // Only an ACTIVE pulser gets a limit. Above 9.9 it is over the limit and below 8.5 it
            // is within. Between those, the pulser is within the limit if the frequency is under
            // half its maximum, or if there is a frequency table and the index is under two-thirds
            // of the last index; otherwise it is over. Example: energy 9.0 and frequency 800 of
            // max 1000 fail the half test, then index 5 of max 9 is under 6 and is within, while
            // index 7 is over.
            POWER_LIMIT ePower = POWER_LIMIT.UNKNOWN;
            bool bChanged = false;
            // Power limit only applies while pulsing; any other pulsing state reports UNKNOWN.
            if (PulserIsPulsing == IS_PULSING.ACTIVE)
            {
                //pulsing
                if (EnergyPerPulse > 9.9)
                {
                    ePower = POWER_LIMIT.OVER_LIMIT;
                }
                else if (EnergyPerPulse < 8.5)
                {
                    ePower = POWER_LIMIT.WITHIN_LIMIT;

                }
                else if (Pulser.PulseRepetitionFrequency < (0.5 * Pulser.PulseRepetitionFrequencyMax))
                {
                    ePower = POWER_LIMIT.WITHIN_LIMIT;

                }
                else if (Pulser.PulseRepetitionFrequencyIndexSupported && Pulser.PulseRepetitionFrequencyIndex < (0.666666666666f * Pulser.PulseRepetitionFrequencyIndexMax))
                {
                    ePower = POWER_LIMIT.WITHIN_LIMIT;
                }
                else
                {
                    ePower = POWER_LIMIT.OVER_LIMIT;

                }
            }
            else
            {
                //not pulsing
                ePower = POWER_LIMIT.UNKNOWN;
            }
            // Stored only on a change, so the return value tells callers whether the status needs
            // refreshing.
            if (PulserPowerLimitStatus != ePower)
            {
                bChanged = true;
                PulserPowerLimitStatus = ePower;
            }

            return bChanged;
        }
        #endregion

        #region ReceiverConfig public class
        /// <summary>
        /// Receiver half of the settings. Gain is either a continuous range, optionally stepped, or
        /// a value table. The filters are index tables that ConfigureReceiver requires to match the
        /// device entry by entry.
        /// </summary>
        [Serializable]
        internal class ReceiverConfig : DeviceConfigBase
        {
            public String Revision { get; set; }

            #region Receiver Gain
            public double MaxFrequency { get; set; }

            /// <summary>
            /// Current gain, kept between GainMin and GainMax by ValidateGain whenever that range
            /// is ordered.
            /// </summary>
            public double Gain { get; set; }

            public double GainMin { get; set; }

            public double GainMax { get; set; }

            /// <summary>
            /// When GainStepSizeSupported is set and this is positive, ValidateGain rebuilds
            /// GainIndexValues as the steps from GainMin to GainMax.
            /// </summary>
            public double GainStepSize { get; set; }

            public bool GainStepSizeSupported { get; set; }

            public Int32 GainIndex { get; set; }

            /// <summary>
            /// Gain table, possibly replaced in ValidateGain; GainIndexSupported and GainIndexMax
            /// are computed from its length and not saved.
            /// </summary>
            public double[] GainIndexValues { get; set; }
            [JsonIgnore()]
            public bool GainIndexSupported
            {
                get { return GetArrayLength(GainIndexValues) > 0; }
            }
            [JsonIgnore()]
            public Int32 GainIndexMax
            {
                get { return GetArrayLength(GainIndexValues) - 1; }
            }
            #endregion

            #region Filters
            /// <summary>
            /// Index into LowPassFilterValues. It is only written to a device after the saved table
            /// equals the device's table, so the same index selects the same filter value.
            /// </summary>
            public Int32 LowPassFilterIndex { get; set; }

            public double[] LowPassFilterValues { get; set; }
            [JsonIgnore()]
            public Int32 LowPassFilterIndexMax
            {
                get { return GetArrayLength(LowPassFilterValues) - 1; }
            }

            public Int32 HighPassFilterIndex { get; set; }

            public double[] HighPassFilterValues { get; set; }
            [JsonIgnore()]
            public Int32 HighPassFilterIndexMax
            {
                get { return GetArrayLength(HighPassFilterValues) - 1; }
            }
            #endregion

            #region Receiver Mode
            /// <summary>
            /// validateReceiverMode only requires at least one of these flags to be true.
            /// </summary>
            public bool ReceiverModeEchoSupported { get; set; }
            public bool ReceiverModeThruSupported { get; set; }
            public bool ReceiverModeBothSupported { get; set; }
            public RECEIVER_MODE ReceiverMode { get; set; }
            #endregion

            // Default, nothing checked
            public ReceiverConfig()
            {

                // Empty strings and arrays rather than null, so copies and length checks work;
                // ECHO is the starting mode.
                Revision = "";
                MaxFrequency = 0.0;

                Gain = 0.0;
                GainMin = 0.0;
                GainMax = 0.0;
                GainStepSize = 0.0;
                GainStepSizeSupported = false;
                GainIndex = 0;
                GainIndexValues = new Double[0];

                LowPassFilterIndex = 0;
                LowPassFilterValues = new Double[0];

                HighPassFilterIndex = 0;
                HighPassFilterValues = new Double[0];

                ReceiverModeEchoSupported = false;
                ReceiverModeThruSupported = false;
                ReceiverModeBothSupported = false;
                ReceiverMode = RECEIVER_MODE.ECHO;

            }

            //! create from deep copy
            public ReceiverConfig(ReceiverConfig copy)
                : base(copy)
            {
                // Deep copy: every array is rebuilt through a List so the copy owns its tables.
                Revision = copy.Revision;

                MaxFrequency = copy.MaxFrequency;

                Gain = copy.Gain;
                GainMin = copy.GainMin;
                GainMax = copy.GainMax;
                GainStepSize = copy.GainStepSize;
                GainStepSizeSupported = copy.GainStepSizeSupported;
                GainIndex = copy.GainIndex;
                GainIndexValues = new List<Double>(copy.GainIndexValues).ToArray();

                LowPassFilterIndex = copy.LowPassFilterIndex;
                LowPassFilterValues = new List<Double>(copy.LowPassFilterValues).ToArray();

                HighPassFilterIndex = copy.HighPassFilterIndex;
                HighPassFilterValues = new List<Double>(copy.HighPassFilterValues).ToArray();

                ReceiverModeEchoSupported = copy.ReceiverModeEchoSupported;
                ReceiverModeThruSupported = copy.ReceiverModeThruSupported;
                ReceiverModeBothSupported = copy.ReceiverModeBothSupported;
                ReceiverMode = copy.ReceiverMode;
            }

            //! create from IPulserReceiver
            public ReceiverConfig(IPulserReceiver p)
            {
                // The device interface names the gain table GainValues. When it has none,
                // GainIndex keeps the int default of 0 and the table is empty.
                Revision = String.Empty;
                MaxFrequency = p.MaxFrequency;

                Gain = p.Gain;
                GainMin = p.GainMin;
                GainMax = p.GainMax;
                GainStepSize = p.GainStepSize;
                GainStepSizeSupported = p.GainStepSizeSupported;
                if (p.GainIndexSupported)
                {
                    GainIndex = p.GainIndex;
                    GainIndexValues = new List<Double>(p.GainValues).ToArray();
                }
                else
                {
                    GainIndexValues = new Double[0];
                }

                // Filter tables are always copied, since ConfigureReceiver later compares them
                // against the device.
                LowPassFilterIndex = p.LowPassFilterIndex;
                LowPassFilterValues = new List<Double>(p.LowPassFilterValues).ToArray();

                HighPassFilterIndex = p.HighPassFilterIndex;
                HighPassFilterValues = new List<Double>(p.HighPassFilterValues).ToArray();

                ReceiverModeEchoSupported = p.ReceiverModeEchoSupported;
                ReceiverModeThruSupported = p.ReceiverModeThruSupported;
                ReceiverModeBothSupported = p.ReceiverModeBothSupported;
                ReceiverMode = p.ReceiverMode;
            }

            /// <summary>
            /// Checks run in a fixed order: low-pass length, low-pass entries, high-pass length,
            /// high-pass entries, then the gain range. Each check runs only if the earlier ones
            /// passed, so the message names the first failure. The device is written only when
            /// every check passes. Example: saved low-pass {1, 2, 5} against device {1, 2, 10}
            /// fails at the third entry, and nothing is written.
            /// </summary>
            public bool ConfigureReceiver(IPulserReceiver p, out string strErrorMsg)
            {
                bool bOK = true;
                strErrorMsg = String.Empty;
                // Recorded in Settings.xml and current Receiver Values must match
                // Or this config is not valid for this combination
                if (!(LowPassFilterValues.Length == p.LowPassFilterValues.Length))
                {
                    bOK = false;
                    strErrorMsg = "Receiver Low Pass Filters saved in settings file do not match the current receiver";
                }
                if (bOK)
                {
                    // Safe to index the device's array with i because the lengths were found equal
                    // just above. Entries are compared with exact double equality.
                    for (int i = 0; i < LowPassFilterValues.Length; i++)
                    {
                        if (!(LowPassFilterValues[i] == p.LowPassFilterValues[i]))
                        {
                            bOK = false;
                            strErrorMsg = "Receiver Low Pass Filters saved in settings file do not match the current receiver";
                            break;
                        }
                    }
                }
                if (bOK)
                {
                    if (!(HighPassFilterValues.Length == p.HighPassFilterValues.Length))
                    {
                        bOK = false;
                        strErrorMsg = "Receiver High Pass Filters saved in settings file do not match the current receiver";
                    }
                }
                if (bOK)
                {
                    for (int i = 0; i < HighPassFilterValues.Length; i++)
                    {
                        if (!(HighPassFilterValues[i] == p.HighPassFilterValues[i]))
                        {
                            bOK = false;
                            strErrorMsg = "Receiver High Pass Filters saved in settings file do not match the current receiver";
                            break;
                        }
                    }
                }
                if (bOK)
                {
                    // The saved gain is checked against the device's own GainMin and GainMax, not
                    // against the range stored in this config.
                    if ((Gain < p.GainMin) || (Gain > p.GainMax))
                    {
                        bOK = false;
                        strErrorMsg = "Gain recorded in the Settings file is out Range for the current Receiver";
                    }
                }
                if (bOK)
                {
                    // The gain goes to the device as a value; GainIndex is not written.
                    p.Gain = this.Gain;
                    p.LowPassFilterIndex = this.LowPassFilterIndex;
                    p.HighPassFilterIndex = this.HighPassFilterIndex;
                    p.ReceiverMode = this.ReceiverMode;
                }
                return bOK;
            }

            /// <summary>
            /// Clamps both filter indices, then checks mode and gain. The &amp;&amp;
            /// short-circuits, so ValidateGain does not run when no receiver mode is supported.
            /// </summary>
            public override bool Validate()
            {
                LowPassFilterIndex = ValidateIndex(LowPassFilterIndex, LowPassFilterValues);

                HighPassFilterIndex = ValidateIndex(HighPassFilterIndex, HighPassFilterValues);

                return validateReceiverMode() && ValidateGain();
            }

            protected bool validateReceiverMode()
            {
                return (ReceiverModeEchoSupported || ReceiverModeThruSupported || ReceiverModeBothSupported);
            }

            /// <summary>
            /// Three stages. First, if the range is ordered (all-zero defaults qualify), Gain is
            /// clamped into it and bOK is set. Second, a positive step size regenerates the table.
            /// Third, if there is a table, Gain and GainIndex are reconciled with it. The result is
            /// true when the range was ordered, or when a table was checked even though the range
            /// was not.
            /// </summary>
            protected bool ValidateGain()
            {
                bool bOK = false;
                bool bRangeChecked = false;
                if (GainMax >= GainMin)
                {
                    if (Gain < GainMin)
                    {
                        Gain = GainMin;
                    }
                    else if (Gain > GainMax)
                    {
                        Gain = GainMax;
                    }
                    bOK = true;
                }

                if (bOK && GainStepSizeSupported && (GainStepSize > 0.0))
                {
                    // The cast truncates, so the top of the range is included only when the step
                    // divides it exactly. Range 0 to 10 with step 2.5 gives nCount 4 and {0, 2.5,
                    // 5, 7.5, 10}, while step 3 gives nCount 3 and {0, 3, 6, 9}.
                    Int32 nCount = (int)((GainMax - GainMin) / GainStepSize);
                    GainIndexValues = new Double[(nCount + 1)];
                    for (int i = 0; i <= nCount; i++)
                    {
                        GainIndexValues[i] = GainMin + (GainStepSize * i);
                    }
                    // The saved index may belong to no table (a device without its own gain
                    // index saves 0), so the index is taken from the saved Gain.
                    GainIndex = FindClosestIndex(Gain, GainIndexValues);
                }

                // With an ordered range, a valid index wins, and Gain is replaced by that table
                // entry. An out-of-range index is re-derived from Gain instead. With an unordered
                // range, the index is only pulled back to the last entry or to 0.
                if (GainIndexSupported && (GainIndexValues != null) && (GainIndexValues.Length > 0))
                {
                    bRangeChecked = true;
                    if ((GainIndex >= 0) && (GainIndex <= GainIndexMax))
                    {
                        if (bOK)
                        {
                            Gain = GainIndexValues[GainIndex];
                        }
                        //else leave Gain as is
                    }
                    else if (bOK)
                    {
                        Int32 nIndex = FindClosestIndex(Gain, GainIndexValues);
                        if (nIndex < 0)
                        {
                            Gain = GainIndexValues[GainIndex];
                        }
                        else
                        {
                            GainIndex = nIndex;
                        }
                    }
                    else if (GainIndex > GainIndexMax)
                    {
                        GainIndex = GainIndexMax;
                    }
                    else
                    {
                        GainIndex = 0;
                    }
                }

                // Fails only when the range was unordered and no table was available to check
                // against.
                return bOK ? bOK : bRangeChecked;
            }
        }
        #endregion

        #region PulserConfig public class
        /// <summary>
        /// Pulser half of the settings. Each optional capability has a Supported flag, and several
        /// have a value table with an index. The validate methods reconcile a continuous value with
        /// its table in the same way ValidateGain does.
        /// </summary>
        [Serializable]
        internal class PulserConfig : DeviceConfigBase
        {
            #region Pulser Members
            public String Revision { get; set; }

            public String HardwareSerialNumber { get; set; }

            /// <summary>
            /// ConfigurePulser checks the device's Supported flags, not these saved ones, before
            /// writing each setting.
            /// </summary>
            public bool TriggerEdgePolaritySupported { get; set; }
            public TRIGGER_POLARITY TriggerEdgePolarity { get; set; }

            /// <summary>
            /// UpdatePulserEnergy treats a supply that cannot be switched as enabled.
            /// </summary>
            public bool HVSupplyEnableSupported { get; set; }
            public bool HVSupplyEnable { get; set; }

            public bool HVSupplySupported { get; set; }

            /// <summary>
            /// Supply level with its range. It is reconciled with HVSupplyValues by
            /// validateHVSupply, and its share of HVSupplyMax scales the energy in
            /// UpdatePulserEnergy.
            /// </summary>
            public double HVSupply { get; set; }
            public double HVSupplyMax { get; set; }
            public double HVSupplyMin { get; set; }
            public int HVSupplyIndex { get; set; }
            public double[] HVSupplyValues { get; set; }
            [JsonIgnore()]
            public bool HVSupplyIndexSupported
            {
                get { return GetArrayLength(HVSupplyValues) > 0; }
            }
            [JsonIgnore()]
            public int HVSupplyIndexMax
            {
                get { return GetArrayLength(HVSupplyValues) - 1; }
            }

            public bool PulserImpedanceSupported { get; set; }
            public PULSER_IMPEDANCE PulserImpedance { get; set; }

            public bool TriggerImpedanceSupported { get; set; }
            public TRIGGER_IMPEDANCE TriggerImpedance { get; set; }

            /// <summary>
            /// Sent to the device unconditionally. UpdatePulserIsPulsing counts the pulser as
            /// pulsing only for INTERNAL.
            /// </summary>
            public TRIGGER_SOURCE TriggerSource { get; set; }
            public bool TriggerSourceExternalSupported { get; set; }
            public bool TriggerSourceInternalSupported { get; set; }
            public bool TriggerSourceSlaveSupported { get; set; }

            /// <summary>
            /// UpdatePowerLimitStatus compares this with half of PulseRepetitionFrequencyMax, and
            /// the index with two-thirds of PulseRepetitionFrequencyIndexMax.
            /// </summary>
            public double PulseRepetitionFrequency { get; set; }
            public double PulseRepetitionFrequencyMin { get; set; }
            public double PulseRepetitionFrequencyMax { get; set; }
            public int PulseRepetitionFrequencyNumerator { get; set; }
            public int PulseRepetitionFrequencyIndex { get; set; }
            public double[] PulseRepetitionFrequencyValues { get; set; }
            [JsonIgnore()]
            public bool PulseRepetitionFrequencyIndexSupported
            {
                get { return GetArrayLength(PulseRepetitionFrequencyValues) > 0; }
            }
            [JsonIgnore()]
            public int PulseRepetitionFrequencyIndexMax
            {
                get { return GetArrayLength(PulseRepetitionFrequencyValues) - 1; }
            }

            /// <summary>
            /// Damping selection, clamped by ValidateIndex and written only when the device reports
            /// a damping table.
            /// </summary>
            public int DampingIndex { get; set; }
            public double[] DampingValues { get; set; }
            [JsonIgnore()]
            public int DampingIndexMax
            {
                get { return GetArrayLength(DampingValues) - 1; }
            }
            [JsonIgnore()]
            public bool DampingIndexSupported
            {
                get { return GetArrayLength(DampingValues) > 0; }
            }

            /// <summary>
            /// Index into PulseEnergyValueNames; UpdatePulserEnergy uses only its position relative
            /// to the last index.
            /// </summary>
            public int PulseEnergyIndex { get; set; }
            public String[] PulseEnergyValueNames { get; set; }
            [JsonIgnore()]
            public int PulseEnergyIndexMax { 
                get{return GetArrayLength(PulseEnergyValueNames) - 1;} }
            [JsonIgnore()]
            public bool PulseEnergyIndexSupported
            {
                get{return GetArrayLength(PulseEnergyValueNames) > 0;}
            }
            #endregion

            // Default, nothing checked
            public PulserConfig()
            {
                // Strings and arrays start empty rather than null so copies and length checks
                // work; every capability starts unsupported.
                Revision = "";
                HardwareSerialNumber = "";

                TriggerEdgePolaritySupported = false;
                TriggerEdgePolarity = TRIGGER_POLARITY.RISING;

                HVSupplyEnableSupported = false;
                HVSupplyEnable = false;

                HVSupplySupported = false;
                HVSupply = 0.0;
                HVSupplyMax = 0.0;
                HVSupplyMin = 0.0;
                HVSupplyIndex = 0;
                HVSupplyValues = new Double[0];

                PulserImpedanceSupported = false;
                PulserImpedance = PULSER_IMPEDANCE.HIGH_Z;

                TriggerImpedanceSupported = false;
                TriggerImpedance = TRIGGER_IMPEDANCE.LOW_Z;

                TriggerSource = TRIGGER_SOURCE.INTERNAL;
                TriggerSourceExternalSupported = false;
                TriggerSourceInternalSupported = false;
                TriggerSourceSlaveSupported = false;

                PulseRepetitionFrequency = 0.0;
                PulseRepetitionFrequencyMin = 0.0;
                PulseRepetitionFrequencyMax = 0.0;
                PulseRepetitionFrequencyNumerator = 0;
                PulseRepetitionFrequencyIndex = 0;
                PulseRepetitionFrequencyValues = new Double[0];

                DampingIndex = 0;
                DampingValues = new Double[0];

                PulseEnergyIndex = 0;
                PulseEnergyValueNames = new String[0];
            }

            //! create a deep copy
            public PulserConfig(PulserConfig copy)
                : base(copy)
            {
                // Deep copy: each array is rebuilt through a List so the copy owns its tables.
                Revision = copy.Revision;
                HardwareSerialNumber = copy.HardwareSerialNumber;

                TriggerEdgePolaritySupported = copy.TriggerEdgePolaritySupported;
                TriggerEdgePolarity = copy.TriggerEdgePolarity;


                HVSupplyEnableSupported = copy.HVSupplyEnableSupported;
                HVSupplyEnable = copy.HVSupplyEnable;

                HVSupplySupported = copy.HVSupplySupported;
                HVSupply = copy.HVSupply;
                HVSupplyMax = copy.HVSupplyMax;
                HVSupplyMin = copy.HVSupplyMin;
                HVSupplyIndex = copy.HVSupplyIndex;
                HVSupplyValues = new List<Double>(copy.HVSupplyValues).ToArray();


                PulserImpedanceSupported = copy.PulserImpedanceSupported;
                PulserImpedance = copy.PulserImpedance;

                TriggerImpedanceSupported = copy.TriggerImpedanceSupported;
                TriggerImpedance = copy.TriggerImpedance;

                TriggerSource = copy.TriggerSource;
                TriggerSourceExternalSupported = copy.TriggerSourceExternalSupported;
                TriggerSourceInternalSupported = copy.TriggerSourceInternalSupported;
                TriggerSourceSlaveSupported = copy.TriggerSourceSlaveSupported;

                PulseRepetitionFrequency = copy.PulseRepetitionFrequency;
                PulseRepetitionFrequencyMin = copy.PulseRepetitionFrequencyMin;
                PulseRepetitionFrequencyMax = copy.PulseRepetitionFrequencyMax;
                PulseRepetitionFrequencyNumerator = copy.PulseRepetitionFrequencyNumerator;
                PulseRepetitionFrequencyIndex = copy.PulseRepetitionFrequencyIndex;
                PulseRepetitionFrequencyValues = new List<Double>(copy.PulseRepetitionFrequencyValues).ToArray();

                DampingIndex = copy.DampingIndex;
                DampingValues = new List<Double>(copy.DampingValues).ToArray();

                PulseEnergyIndex = copy.PulseEnergyIndex;
                PulseEnergyValueNames = new List<String>(copy.PulseEnergyValueNames).ToArray();
            }

            /// <summary>
            /// Writes each saved setting the device reports support for; unsupported settings keep
            /// the device's current values.
            /// </summary>
            public void ConfigurePulser(IPulserReceiver p)
            {
                if (p.TriggerEdgePolaritySupported)
                {
                    p.TriggerEdgePolarity = TriggerEdgePolarity;
                }

                if (p.HVSupplyEnableSupported)
                {
                    p.HVSupplyEnable = HVSupplyEnable;
                }

                // When the device has an HV table, only the index is sent; the raw voltage is used
                // only for devices without a table.
                if (p.HVSupplyIndexSupported)
                {
                    p.HVSupplyIndex = HVSupplyIndex;
                }
                else if (p.HVSupplySupported)
                {
                    p.HVSupply = HVSupply;
                }

                if (p.PulserImpedanceSupported)
                {
                    p.PulserImpedance = PulserImpedance;
                }

                if (p.TriggerImpedanceSupported)
                {
                    p.TriggerImpedance = TriggerImpedance;
                }

                // Trigger source and, below, the frequency when there is no frequency table are
                // written without a support check.
                p.TriggerSource = TriggerSource;

                if (p.PulseRepetitionFrequencyIndexSupported)
                {
                    p.PulseRepetitionFrequencyIndex = this.PulseRepetitionFrequencyIndex;
                }
                else
                {
                    p.PulseRepetitionFrequency = PulseRepetitionFrequency;
                }

                if (p.DampingIndexSupported)
                {
                    p.DampingIndex = DampingIndex;
                }

                if (p.PulseEnergyIndexSupported)
                {
                    p.PulseEnergyIndex = this.PulseEnergyIndex;
                }
            }

            //! create from IPulserReceiver
            public PulserConfig(IPulserReceiver p)
            {
                // This constructor does not chain to the parameterless one, so any setting the
                // device does not support keeps its type default (false, 0 or the enum's zero
                // value) rather than the defaults set there.
                Revision = String.Empty;
                HardwareSerialNumber = String.Empty;
                //Edge Polarity
                TriggerEdgePolaritySupported = p.TriggerEdgePolaritySupported;
                if (TriggerEdgePolaritySupported)
                {
                    TriggerEdgePolarity = p.TriggerEdgePolarity;
                }

                HVSupplyEnableSupported = p.HVSupplyEnableSupported;
                if (HVSupplyEnableSupported)
                {
                    HVSupplyEnable = p.HVSupplyEnable;
                }


                // Min and max are read only for an adjustable supply; otherwise they stay 0, and
                // validateHVSupply then pins HVSupply to 0.
                HVSupplySupported = p.HVSupplySupported;
                if (HVSupplySupported)
                {
                    HVSupply = p.HVSupply;
                    HVSupplyMax = p.HVSupplyMax;
                    HVSupplyMin = p.HVSupplyMin;
                }

                // The HV table is read independently of HVSupplySupported, so a device can provide
                // a table, a continuous range, both or neither.
                if (p.HVSupplyIndexSupported)
                {
                    HVSupplyIndex = p.HVSupplyIndex;
                    HVSupplyValues = new List<Double>(p.HVSupplyValues).ToArray();
                }
                else
                {
                    HVSupplyValues = new Double[0];
                }

                PulserImpedanceSupported = p.PulserImpedanceSupported;
                if (PulserImpedanceSupported)
                {
                    PulserImpedance = p.PulserImpedance;
                }

                TriggerImpedanceSupported = p.TriggerImpedanceSupported;
                if (TriggerImpedanceSupported)
                {
                    TriggerImpedance = p.TriggerImpedance;
                }

                // Source and its support flags are always read; validateTriggerSource needs at
                // least one flag set.
                TriggerSource = p.TriggerSource;
                TriggerSourceExternalSupported = p.TriggerSourceExternalSupported;
                TriggerSourceInternalSupported = p.TriggerSourceInternalSupported;
                TriggerSourceSlaveSupported = p.TriggerSourceSlaveSupported;

                PulseRepetitionFrequency = p.PulseRepetitionFrequency;
                PulseRepetitionFrequencyMin = p.PulseRepetitionFrequencyMin;
                PulseRepetitionFrequencyMax = p.PulseRepetitionFrequencyMax;
                PulseRepetitionFrequencyNumerator = p.PulseRepetitionFrequencyNumerator;
                if (p.PulseRepetitionFrequencyIndexSupported)
                {
                    PulseRepetitionFrequencyIndex = p.PulseRepetitionFrequencyIndex;
                    PulseRepetitionFrequencyValues = new List<Double>(p.PulseRepetitionFrequencyValues).ToArray();
                }
                else
                {
                    PulseRepetitionFrequencyValues = new Double[0];
                }

                if (p.DampingIndexSupported)
                {
                    DampingIndex = p.DampingIndex;
                    DampingValues = new List<Double>(p.DampingValues).ToArray();
                }
                else
                {
                    DampingValues = new Double[0];
                }

                if (p.PulseEnergyIndexSupported)
                {
                    PulseEnergyIndex = p.PulseEnergyIndex;
                    PulseEnergyValueNames = new List<String>(p.PulseEnergyValueNames).ToArray();
                }
                else
                {
                    PulseEnergyValueNames = new String[0];
                }

            }

            /// <summary>
            /// Clamps the damping and energy indices, then checks frequency, HV supply and trigger
            /// source in that order. The &amp;&amp; short-circuits, so later checks, and the
            /// clamping they do, are skipped after the first failure.
            /// </summary>
            public override bool Validate()
            {
                bool bOK = false;

                DampingIndex = ValidateIndex(DampingIndex, DampingValues);

                PulseEnergyIndex = ValidateIndex(PulseEnergyIndex, PulseEnergyValueNames);

                bOK = validatePulseRepetitionFrequency() && validateHVSupply() && validateTriggerSource();

                return bOK;
            }

            protected bool validateTriggerSource()
            {
                return ( TriggerSourceExternalSupported || TriggerSourceInternalSupported || TriggerSourceSlaveSupported );
            }

            /// <summary>
            /// Same scheme as ValidateGain, without a step table, and the range must also start at
            /// or above 0. Example: range 10 to 5000 with PRF 6000 is clamped to 5000. With the
            /// table {100, 500, 1000} and index 1, it then becomes 500, because a valid index
            /// overrides the clamped value.
            /// </summary>
            protected bool validatePulseRepetitionFrequency()
            {
                bool bOK = false;
                bool bRangeChecked = false;

                if ((PulseRepetitionFrequencyMin >= 0.0) && (PulseRepetitionFrequencyMax >= PulseRepetitionFrequencyMin))
                {
                    if (PulseRepetitionFrequency < PulseRepetitionFrequencyMin)
                    {
                        PulseRepetitionFrequency = PulseRepetitionFrequencyMin;
                    }
                    else if (PulseRepetitionFrequency > PulseRepetitionFrequencyMax)
                    {
                        PulseRepetitionFrequency = PulseRepetitionFrequencyMax;
                    }
                    //else leave it as is
                    bOK = true;
                }

                // The table counts only if it exists and has entries; otherwise the clamped
                // continuous value stands alone.
                if (PulseRepetitionFrequencyIndexSupported && (PulseRepetitionFrequencyValues != null) && (PulseRepetitionFrequencyValues.Length > 0))
                {
                    bRangeChecked = true;
                    if ((PulseRepetitionFrequencyIndex >= 0) && (PulseRepetitionFrequencyIndex <= PulseRepetitionFrequencyIndexMax))
                    {
                        if (bOK)
                        {
                            PulseRepetitionFrequency = PulseRepetitionFrequencyValues[PulseRepetitionFrequencyIndex];
                        }
                        //else leave it as is
                    }
                    else if (bOK)
                    {
                        //Range Invalid, find closest index and adjust the index to that frequency
                        Int32 nIndex = FindClosestIndex(PulseRepetitionFrequency, PulseRepetitionFrequencyValues);
                        if (nIndex < 0)
                        {
                            //Closest didn't happen
                            PulseRepetitionFrequency = PulseRepetitionFrequencyValues[PulseRepetitionFrequencyIndex];
                        }
                        else
                        {
                            PulseRepetitionFrequencyIndex = nIndex;
                        }

                    }
                    else if (PulseRepetitionFrequencyIndex > PulseRepetitionFrequencyIndexMax)
                    {
                        PulseRepetitionFrequencyIndex = PulseRepetitionFrequencyIndexMax;
                    }
                    else
                    {
                        PulseRepetitionFrequencyIndex = 0;
                    }
                }


                // False only when the range was invalid and there was no table to check against.
                return bOK ? bOK : bRangeChecked;
            }

            /// <summary>
            /// Same scheme as validatePulseRepetitionFrequency, applied to the supply. Example: min
            /// 0, max 300 and HVSupply 350 clamp to 300; with table {100, 200, 300} and index 0,
            /// HVSupply then becomes 100.
            /// </summary>
            protected bool validateHVSupply()
            {
                bool bOK = false;
                bool bRangeChecked = false;

                if ((HVSupplyMin >= 0.0) && (HVSupplyMax >= HVSupplyMin))
                {
                    if (HVSupply < HVSupplyMin)
                    {
                        HVSupply = HVSupplyMin;
                    }
                    else if (HVSupply > HVSupplyMax)
                    {
                        HVSupply = HVSupplyMax;
                    }
                    // else leave it as is
                    bOK = true;
                }

                // A valid index with a valid range replaces HVSupply with the table entry. An
                // out-of-range index is re-derived from HVSupply. Without a valid range, the index
                // is only pulled back to the last entry or to 0.
                if (HVSupplyIndexSupported && (HVSupplyValues != null) && (HVSupplyValues.Length > 0))
                {
                    bRangeChecked = true;
                    if ((HVSupplyIndex >= 0) && (HVSupplyIndex <= HVSupplyIndexMax))
                    {
                        if (bOK)
                        {
                            HVSupply = HVSupplyValues[HVSupplyIndex];
                        }
                        //else leave it as is
                    }
                    else if (bOK)
                    {
                        //Range Invalid, find closest index and adjust the index to that value
                        Int32 nIndex = FindClosestIndex(HVSupply, HVSupplyValues);
                        if (nIndex < 0)
                        {
                            //Closest didn't happen
                            HVSupply = HVSupplyValues[HVSupplyIndex];
                        }
                        else
                        {
                            HVSupplyIndex = nIndex;
                        }

                    }
                    else if (HVSupplyIndex > HVSupplyIndexMax)
                    {
                        HVSupplyIndex = HVSupplyIndexMax;
                    }
                    else
                    {
                        HVSupplyIndex = 0;
                    }
                }


                // Fails only when the range was invalid and there was no table to check against.
                return bOK ? bOK : bRangeChecked;
            }
        }
        #endregion
    }
}
