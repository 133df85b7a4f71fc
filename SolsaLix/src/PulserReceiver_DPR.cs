/*
 * Adapts one channel of a DPR instrument to the pulser-receiver base class by answering the base's
 * instrumentGetValue and instrumentSetValue hooks. Each hook dispatches on the setting name to a
 * per-setting Get or Set helper, and that helper answers per role (DIRECT, INDEX, MIN, MAX and the
 * *SUPPORTED queries) from the channel's properties. The channel is not looked up at construction:
 * instrumentRefresh fetches it by index, registers a state callback and picks a cache mode, and
 * instrumentForceDetach drops it again, so gets and sets only work between a successful lookup and
 * a detach. Setters gate themselves on the matching getter's *SUPPORTED answer. A null getter
 * result or a false setter result becomes OPERATION_NOT_SUPPORTED in the dispatcher.
 */
using System;
using ValroLio;

namespace SolsaLix
{
    /// <summary>
    /// Holds the instrument for its whole life but holds a channel only between a refresh that
    /// finds it and a forced detach; most members dereference m_channel and rely on the
    /// dispatchers' DEVICE_NOT_READY check having passed first.
    /// </summary>
    class PulserReceiver_DPR : PulserReceiverImpl
    {
        #region members
        /// <summary>
        /// Null means not read since the last instrumentClearCache; each read of the
        /// IsPulserPresent property overwrites it under m_cacheLock, so it mirrors the latest
        /// answer rather than short-circuiting the read.
        /// </summary>
        protected Boolean? m_IsPulserPresent = null;
        protected String m_PulserModel = null;
        protected String m_ReceiverModel = null;

        /// <summary>
        /// Null from construction until instrumentRefresh gets it from m_instrument, and null again
        /// after instrumentForceDetach; instrumentGetValue and instrumentSetValue test it before
        /// any helper runs.
        /// </summary>
        protected DPRChannel m_channel = null;
        /// <summary>
        /// Set once in the constructor and never null afterwards; it is the source for the channel
        /// lookup in instrumentRefresh and for HardwareRevision in GetTriggerImpedanceValue.
        /// </summary>
        private readonly DPRInstrument m_instrument = null;
        /// <summary>
        /// Copied from the identity's PulserReceiverIndex in the constructor and only used as the
        /// argument to GetChannel.
        /// </summary>
        private readonly int m_channelIdx = 0;

        /// <summary>
        /// Instrument, ChannelIndex and ChannelChar read through m_channel, so they need a channel
        /// from a completed refresh; Channel is the only one of the four that can return null
        /// instead of dereferencing it.
        /// </summary>
        public DPRInstrument Instrument { get { return m_channel.Instrument; } }
        public DPRChannel Channel { get { return m_channel; } }
        public Int32 ChannelIndex { get { return m_channel.ChannelIndex; } }
        public Char ChannelChar { get { return m_channel.ChannelChar; } }
        #endregion

        /// <summary>
        /// Only IsPulserPresent and PulserModel are marked IsVolatile; ReceiverModel below carries
        /// the same attribute without it.
        /// </summary>
        [PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public override Boolean IsPulserPresent
        {
            get
            {
                // Starts as false and is replaced inside the lock; because Convert.ToBoolean never
                // yields null, the final ?? false only turns the nullable into a plain Boolean.
                Boolean? bRet = false;
                lock (m_cacheLock)
                {
                    // Convert.ToBoolean on an object gives false for null and passes a boxed
                    // Boolean through, so a missing answer reads as not present; the field write
                    // and the copy share one lock so a concurrent clear cannot interleave between
                    // them.
                    m_IsPulserPresent = Convert.ToBoolean(getValue("IsPulserPresent", PulserPropertyRole.DIRECT));
                    bRet = m_IsPulserPresent;
                }
                return bRet ?? false;
            }
        }

        [PulserSetting("PulserModel", PulserPropertyRole.DIRECT, IsVolatile = true)]
        public String PulserModel
        {
            get
            {
                String sRet = string.Empty;
                lock (m_cacheLock)
                {
                    // The getValue result is turned into text with ToString, so whatever object
                    // the DIRECT role returns, including a model name string, comes back as its
                    // string form; the ?? guard then maps a null field to the empty string.
                    m_PulserModel = getValue("PulserModel", PulserPropertyRole.DIRECT).ToString();
                    sRet = m_PulserModel ?? string.Empty;
                }
                return sRet;
            }
        }

        [PulserSetting("ReceiverModel", PulserPropertyRole.DIRECT)]
        public String ReceiverModel
        {
            get
            {
                String sRet = string.Empty;
                lock (m_cacheLock)
                {
                    // Same read-then-copy pattern as PulserModel, over the ReceiverModel DIRECT
                    // role and its own field.
                    m_ReceiverModel = getValue("ReceiverModel", PulserPropertyRole.DIRECT).ToString();
                    sRet = m_ReceiverModel ?? string.Empty;
                }
                return sRet;
            }
        }

        /// <summary>
        /// Does nothing when there is no channel yet or the channel has no connection, so it can be
        /// called before the first refresh without effect.
        /// </summary>
        public void StartPolling()
        {
            if (Channel != null && Channel.Connection != null)
                Channel.Connection.StartPolling(Channel);
        }

        /// <summary>
        /// Mirrors StartPolling with the same guards; instrumentForceDetach makes the same
        /// StopPolling call on its own before dropping the channel.
        /// </summary>
        public void StopPolling()
        {
            if (Channel != null && Channel.Connection != null)
                Channel.Connection.StopPolling(Channel);
        }

        /// <summary>
        /// Name lists used by GetTriggerSourceValue for INDEXVALUES and INDEXMAX: the DPR500 list
        /// has three entries, giving INDEXMAX 2, and the other list two, giving INDEXMAX 1,
        /// matching the SPECIFICVALUESUPPORTED cases.
        /// </summary>
        private String[] m_triggerSourceValueNamesDPR500 = new string[] {"Internal", "External", "Synchronize"};
        private String[] m_triggerSourcevalueNamesDPR300 = new string[] { "Internal", "External" };


        /// <summary>
        /// Throws INVALID_ARGUMENT when instrument is null. The adapter starts with cache mode
        /// ALL and no channel; the refresh that finds the channel sets PARAMETERS or ALL.
        /// </summary>
        public PulserReceiver_DPR(IPulserReceiverIdentity prID, DPRInstrument instrument)
            : base(prID, CacheMode.ALL)
        {
            // The null check runs before any field is assigned, so a failed construction leaves
            // nothing half set.
            if (instrument == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Instrument cannot be NULL");
            m_instrument = instrument;

            // Only the index is kept here; the actual channel object is fetched later by
            // instrumentRefresh via m_instrument.GetChannel.
            m_channelIdx = prID.PulserReceiverIndex;
            m_channel = null;

            // Runs the override below, which nulls the three cached fields and then calls the base
            // clear, so the adapter starts with no cached values.
            instrumentClearCache();
            // These names are registered as custom settings; getCustomPulserPropertyValue maps
            // each to its DIRECT role.
            m_customSettingsList.Add("PulserModel");
            m_customSettingsList.Add("ReceiverModel");
            m_customSettingsList.Add("IsPulserPresent");
        }

        /// <summary>
        /// Prefers the channel's own text; without a channel it falls back to the identity, and
        /// without either it prints the type name with "Null ID value".
        /// </summary>
        public override String ToString()
        {
            if (m_channel == null)
            {
                if (m_prId == null)
                    return string.Format("{0}: Null ID value", this.GetType().Name);
                else
                    return m_prId.ToString();
            }

            return m_channel.ToString();
        }

        /// <summary>
        /// The idx argument is only forwarded to ReceiverMode and TriggerSource, where it is the
        /// mode or source number tested by SPECIFICVALUESUPPORTED; every other helper ignores it.
        /// </summary>
        protected override Object instrumentGetValue(String settingName, PulserPropertyRole role, Int32 idx)
        {
            Object oRet = null;

            // must have an opened channel
            if (m_channel == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY, string.Format("{0}:{1} - Device is not ready", settingName, role));

            // The channel test comes first, so a blank setting name on a detached adapter reports
            // DEVICE_NOT_READY rather than INVALID_ARGUMENT.
            if (String.IsNullOrWhiteSpace(settingName))
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "SettingName cannot be NULL or Empty");

            // logit
            JSRDotNET_Logger.logstrVerbose("{0}: DPR GET VALUE: {1}:{2}", m_prId, settingName, role);
            // Names are matched exactly and case-sensitively; any unlisted name reaches the
            // default branch, and its null result is handled after the switch.
            switch (settingName)
            {
                // empty values
                case "ReceiverOEMData":
                    // Answers with a fresh eight-byte zero array for any role, including the
                    // capability roles, so a DIRECTSUPPORTED query on this name returns the array
                    // and not a Boolean.
                    oRet = new Byte[8];
                    break;

                // Like UnitSerialNum below, returns an empty string for every role rather than a
                // value from the channel.
                case "UnitModelName":
                    oRet = string.Empty;
                    break;

                case "UnitSerialNum":
                    oRet = string.Empty;
                    break;

                // From here each case delegates to a helper that answers only the roles it knows
                // and returns null otherwise, which the block after the switch turns into false or
                // an exception.
                case "LEDBlinkMode":
                    oRet = GetLEDBlinkModeValue(role);
                    break;

                case "HasManualControls":
                    oRet = GetHasManualControlsValue(role);
                    break;

                case "Gain":
                    oRet = GetGainValue(role);
                    break;

                case "ReceiverMode":
                    oRet = GetReceiverModeValue(role, idx);
                    break;

                case "LowPassFilter":
                    oRet = GetLowPassFilterValue(role);
                    break;

                case "HighPassFilter":
                    oRet = GetHighPassFilterValue(role);
                    break;

                case "TriggerEdgePolarity":
                    oRet = GetTriggerEdgePolarityValue(role);
                    break;

                case "PulseRepetitionFrequency":
                    oRet = GetPulseRepetitionFrequencyValue(role);
                    break;

                case "HVSupply":
                    oRet = GetHVSupplyValue(role);
                    break;

                case "Damping":
                    oRet = GetDampingValue(role);
                    break;

                case "PulseEnergy":
                    oRet = GetPulseEnergyValue(role);
                    break;

                case "TriggerEnable":
                    oRet = GetTriggerEnableValue(role);
                    break;

                case "TriggerSource":
                    oRet = GetTriggerSourceValue(role, idx);
                    break;

                // Shares the TriggerSource handler, so both names read the same channel value;
                // only the TriggerSource name has a case in instrumentSetValue.
                case "PulserTriggerSource":
                    oRet = GetTriggerSourceValue(role, idx);
                    break;

                case "MaxFrequency":
                    oRet = GetMaxFrequencyValue(role);
                    break;

                case "TriggerImpedance":
                    oRet = GetTriggerImpedanceValue(role);
                    break;

                case "PulserImpedance":
                    oRet = GetPulserImpedanceValue(role);
                    break;

                case "EnergyPerPulse":
                    oRet = GetEnergyPerPulseValue(role);
                    break;

                case "Info":
                    oRet = GetInfoValue(role);
                    break;

                case "PulserIsPulsing":
                    oRet = GetPulserIsPulsingValue(role);
                    break;

                case "PulserPowerLimitStatus":
                    oRet = GetPulserPowerLimitStatusValue(role);
                    break;

                case "PulserTriggerCount":
                    oRet = GetPulserTriggerCountValue(role);
                    break;

                case "HVSupplyEnable":
                    oRet = GetHVSupplyEnableValue(role);
                    break;

                case "PulserModel":
                    oRet = GetPulserModelValue(role);
                    break;

                case "ReceiverModel":
                    oRet = GetReceiverModelValue(role);
                    break;

                case "IsPulserPresent":
                    oRet = GetIsPulserPresentValue(role);
                    break;

                // Falls into the same null handling as a helper that rejects a role.
                default:
                    oRet = null;
                    break;
            }

            // A null result means the setting or role has no handler; capability queries
            // (DIRECTSUPPORTED, INDEXSUPPORTED) answer false so callers can probe any name,
            // while every other role throws OPERATION_NOT_SUPPORTED.
            if (oRet == null)
            {
                // For example, GetValue("Gain", DIRECTSUPPORTED) returns true from GetGainValue,
                // GetValue("Unknown", DIRECTSUPPORTED) returns false here, and GetValue("Unknown",
                // DIRECT) throws.
                if (role == PulserPropertyRole.DIRECTSUPPORTED || role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    oRet = false;
                }
                else
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, string.Format("GetValue - {0}:{1} is not supported", settingName, role));
            }
            return oRet;
        }

        /// <summary>
        /// Mirrors instrumentGetValue: the same channel and name checks, then a name switch that
        /// reaches a Set helper only for DIRECT and INDEX roles.
        /// </summary>
        protected override void instrumentSetValue(String settingName, PulserPropertyRole role, Int32 idx, Object value)
        {
            Boolean bRet = false;

            // must have an opened channel
            if (m_channel == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY, string.Format("{0}:{1} - Device is not ready", settingName, role));

            if (String.IsNullOrWhiteSpace(settingName))
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "SettingName cannot be NULL or Empty");
            // This null check is what the "NULL is checked in the caller" notes in the Set helpers
            // refer to; the helpers do type tests or casts on value without testing it again.
            if (value == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "Value cannot be NULL");

            // logit
            JSRDotNET_Logger.logstrVerbose("{0}: DPR SET VALUE: {1}:{2}", m_prId, settingName, role);

            // Only DIRECT and INDEX roles reach the per-setting setters; any other
            // role leaves bRet false and ends in the OPERATION_NOT_SUPPORTED throw below.
            if (role == PulserPropertyRole.DIRECT || role == PulserPropertyRole.INDEX)
            {
                // Only the names listed here are writable; read-only names such as Info,
                // MaxFrequency or IsPulserPresent fall to default and end in
                // OPERATION_NOT_SUPPORTED.
                switch (settingName)
                {
                    case "LEDBlinkMode":
                        bRet = SetLEDBlinkModeValue(role, value);
                        break;

                    case "Gain":
                        bRet = SetGainValue(role, value);
                        break;

                    case "ReceiverMode":
                        bRet = SetReceiverModeValue(role, value);
                        break;

                    case "LowPassFilter":
                        bRet = SetLowPassFilterValue(role, value);
                        break;

                    case "HighPassFilter":
                        bRet = SetHighPassFilterValue(role, value);
                        break;

                    case "PulseRepetitionFrequency":
                        bRet = SetPulseRepetitionFrequencyValue(role, value);
                        break;

                    case "HVSupply":
                        bRet = SetHVSupplyValue(role, value);
                        break;

                    case "Damping":
                        bRet = SetDampingValue(role, value);
                        break;

                    case "PulseEnergy":
                        bRet = SetPulseEnergyValue(role, value);
                        break;

                    case "TriggerEnable":
                        bRet = SetTriggerEnableValue(role, value);
                        break;

                    case "TriggerSource":
                        bRet = SetTriggerSourceValue(role, value);
                        break;

                    case "PulserImpedance":
                        bRet = SetPulserImpedanceValue(role, value);
                        break;

                    case "TriggerImpedance":
                        bRet = SetTriggerImpedanceValue(role, value);
                        break;

                    // These three names leave bRet false, so a write to them is rejected exactly
                    // like an unknown name.
                    case "ReceiverOEMData":
                    case "UnitSerialNum":
                    case "UnitModelName":
                        break;

                    default:
                        bRet = false;
                        break;
                }
            }

            // A setter that declines the role, the value's type or the setting's support returns
            // false, so every rejected write surfaces as one OPERATION_NOT_SUPPORTED error.
            if (!bRet)
            {
                // For example, SetValue("Gain", DIRECT, 5) with a boxed Int32 fails SetGainValue's
                // double test and lands here.
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                            String.Format("SetValue - {0}:{1} is not supported", settingName, role));
            }
        }

        /// <summary>
        /// Polling is stopped first because StopPolling takes the channel as its argument, which
        /// would be gone after the next line.
        /// </summary>
        protected override void instrumentForceDetach()
        {
            if (m_channel != null && m_channel.Connection != null)
                m_channel.Connection.StopPolling(m_channel);
            // With the channel cleared, every get and set throws DEVICE_NOT_READY until a
            // refresh looks the channel up again.
            m_channel = null;
        }

        /// <summary>
        /// Reports its outcome through refreshComplete rather than a return value, and only throws
        /// for the missing-instrument case, which the constructor already rules out.
        /// </summary>
        protected override void instrumentRefresh()
        {
            Boolean bRet = true;

            // reconnect to the channel
            if (m_instrument == null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Instrument cannot be NULL");

            try
            {
                // A channel that is already held is refreshed in place; the lookup, callback
                // registration and cache mode choice happen only when the channel is null, that is
                // on first refresh or after a forced detach.
                if (m_channel != null)
                {
                    bRet = m_channel.Refresh();
                }
                else
                {
                    // GetChannel may return null, in which case bRet stays true but the null
                    // channel still routes the refresh to the failure branch below.
                    m_channel = m_instrument.GetChannel(m_channelIdx);
                    if (m_channel != null)
                    {
                        // The callback is registered before the first Refresh of the new channel,
                        // so state changes reported during that refresh are already routed to
                        // callback_ChannelState.
                        m_channel.SetStateCallback(callback_ChannelState);
                        // set cache mode
                        cacheMode = m_channel.HasFrontPanel ? CacheMode.PARAMETERS : CacheMode.ALL;
                        bRet = m_channel.Refresh();
                    }
                }

                // A null channel from GetChannel and a false Refresh both complete the refresh as
                // failed with DEVICE_NOT_READY instead of throwing.
                if (bRet && m_channel != null)
                {
                    // all done
                    refreshComplete(true, null);
                }
                else
                {
                    // The error text uses m_prId rather than the channel, since the channel may be
                    // null here.
                    refreshComplete(false, new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY, String.Format("{0}: Device is not responding", m_prId)));
                }
            }
            catch (Exception e)
            {
                // Exceptions from the channel are logged and reported through refreshComplete as
                // HARDWARE_FAILURE wrapping the cause, so this method does not throw for them.
                JSRDotNET_Logger.logException(e, "{0}: Exception during refresh", m_prId);
                // The original exception is passed as the inner exception so the cause survives
                // inside the HARDWARE_FAILURE error.
                refreshComplete(false,
                        new ExceptionZALRAVEXDotNET(ERROR_CODE.HARDWARE_FAILURE,
                                                String.Format("{0}: Device is not responding", m_prId),
                                                e));
            }
        }

        /// <summary>
        /// Invoked by the channel through the callback registered in instrumentRefresh with the
        /// channel's new state.
        /// </summary>
        protected void callback_ChannelState(PulserReceiverState newState)
        {
            // The comparison must precede setState, because after setState the base State already
            // equals newState and every change would look like no change.
            Boolean bChanged = (newState != State);
            setState(newState);
            if (bChanged)
            {
                // Only these two custom names are announced on a state change; ReceiverModel is
                // not. For example, a repeated report of the current state updates nothing and
                // sends no notification.
                notifyStatusChange("IsPulserPresent");
                notifyStatusChange("PulserModel");
            }
        }

        /// <summary>
        /// Runs both from the constructor and from the base; the fields are cleared before the base
        /// clear runs.
        /// </summary>
        protected override void instrumentClearCache()
        {
            this.m_IsPulserPresent = null;
            this.m_PulserModel = null;
            this.m_ReceiverModel = null;
            base.instrumentClearCache();
        }

        /// <summary>
        /// Every role answers null when the channel lists no blink values, which makes
        /// INDEXSUPPORTED read as false through the caller.
        /// </summary>
        protected Object GetLEDBlinkModeValue(PulserPropertyRole role)
        {
            // Every role, including INDEXSUPPORTED, is gated on a non-empty list, so a channel
            // with no blink values answers nothing and SetLEDBlinkModeValue's gate reads false.
            if (m_channel.PowerLEDBlinkValues != null && m_channel.PowerLEDBlinkValues.Length > 0)
            {
                if (role == PulserPropertyRole.INDEX)
                {
                    return m_channel.PowerLEDBlinkRateIndex;
                }
                else if (role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    return true;
                }
                else if (role == PulserPropertyRole.INDEXVALUES)
                {
                    return m_channel.PowerLEDBlinkValues;
                }
                else if (role == PulserPropertyRole.INDEXMAX)
                {
                    // For example, four blink values give INDEXMAX 3, the highest index that INDEX
                    // and DIRECT can use.
                    return m_channel.PowerLEDBlinkValues.Length - 1;
                }
                else if (role == PulserPropertyRole.DIRECT)
                {
                    // DIRECT returns the list entry at the current index rather than a separate
                    // value, so it relies on PowerLEDBlinkRateIndex lying within the list.
                    return m_channel.PowerLEDBlinkValues[m_channel.PowerLEDBlinkRateIndex];
                }
                else if (role == PulserPropertyRole.DIRECTSUPPORTED)
                {
                    return false;
                }
            }
            return null;
        }

        protected Boolean SetLEDBlinkModeValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // The value must be a boxed Int32 exactly; a boxed long or short fails the is test
            // even when numerically valid. Convert.ToBoolean of the null returned for an empty
            // list is false, which closes the gate.
            if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetLEDBlinkModeValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.PowerLEDBlinkRateIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Read-only: DIRECTSUPPORTED is false and instrumentSetValue has no case for it. DIRECT is
        /// true only for a non-DPR500 channel that has a front panel.
        /// </summary>
        protected Object GetHasManualControlsValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return !(m_channel.IsDPR500) && m_channel.HasFrontPanel;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Gain exposes both a continuous value with MIN, MAX and STEPSIZE and an indexed list of
        /// names.
        /// </summary>
        protected Object GetGainValue(PulserPropertyRole role)
        {
            // Each role is answered directly from a channel property without checking whether the
            // underlying list exists, except for INDEXSUPPORTED and INDEXMAX.
            switch (role)
            {
                case PulserPropertyRole.DIRECT:
                    return m_channel.Gain;

                case PulserPropertyRole.DIRECTSUPPORTED:
                    return true;

                case PulserPropertyRole.MIN:
                    return m_channel.GainMin;

                case PulserPropertyRole.MAX:
                    return m_channel.GainMax;

                case PulserPropertyRole.INDEX:
                    return m_channel.GainIndex;

                case PulserPropertyRole.INDEXSUPPORTED:
                    // False for a null or empty list, which is also what blocks the INDEX branch
                    // of SetGainValue.
                    return (m_channel.GainValues != null && m_channel.GainValues.Length > 0);

                case PulserPropertyRole.INDEXVALUES:
                    return m_channel.GainValues;

                case PulserPropertyRole.INDEXMAX:
                    // Yields -1 when the list is null, so an empty range reads as INDEXMAX below
                    // zero.
                    return (m_channel.GainValues != null) ? (m_channel.GainValues.Length - 1) : -1;

                case PulserPropertyRole.STEPSIZESUPPORTED:
                    return true;

                case PulserPropertyRole.STEPSIZE:
                    return m_channel.GainStepSize;

                default:
                    return null;
            }
        }

        /// <summary>
        /// DIRECT needs a boxed double and INDEX a boxed Int32; for example, a DIRECT write of the
        /// integer 20 is rejected rather than converted, while 20.0 is accepted.
        /// </summary>
        protected Boolean SetGainValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // NULL is checked in the caller
            if (role == PulserPropertyRole.DIRECT && value is double && Convert.ToBoolean(GetGainValue(PulserPropertyRole.DIRECTSUPPORTED)))
            {
                m_channel.Gain = Convert.ToDouble(value);
                bRet = true;
            }
            else if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetGainValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.GainIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// SPECIFICVALUESUPPORTED treats idx as a receiver mode number: 0 is always allowed and
        /// 1 only when the channel has thru mode.
        /// </summary>
        protected Object GetReceiverModeValue(PulserPropertyRole role, Int32 idx)
        {
            // Read-write through DIRECT only; there are no index roles, and valid values are
            // tested through SPECIFICVALUESUPPORTED.
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.ReceiverMode;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return true;
            }
            else if (role == PulserPropertyRole.SPECIFICVALUESUPPORTED)
            {
                switch (idx)
                {
                    case 0:
                        return true;

                    case 1:
                        return m_channel.HasThruMode;

                    default:
                        return false;
                }
            }
            return null;
        }

        protected Boolean SetReceiverModeValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // The value is converted to an integer only to ask SPECIFICVALUESUPPORTED; for
            // example, value 1 on a channel without thru mode yields false and the write is
            // rejected. Because of the && order, the conversion happens only for the DIRECT role.
            if (role == PulserPropertyRole.DIRECT && Convert.ToBoolean(GetReceiverModeValue(PulserPropertyRole.SPECIFICVALUESUPPORTED, Convert.ToInt32(value))))
            {
                // The assignment casts the boxed value itself rather than the converted integer,
                // so the object's runtime type must unbox to RECEIVER_MODE.
                m_channel.ReceiverMode = (RECEIVER_MODE)value;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Same list-gated pattern as the LED blink mode: all roles answer null when
        /// LowPassFilterValues is null or empty.
        /// </summary>
        protected Object GetLowPassFilterValue(PulserPropertyRole role)
        {
            if (m_channel.LowPassFilterValues != null && m_channel.LowPassFilterValues.Length > 0)
            {
                if (role == PulserPropertyRole.INDEX)
                {
                    return m_channel.LowPassFilterIndex;
                }
                else if (role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    return true;
                }
                else if (role == PulserPropertyRole.INDEXVALUES)
                {
                    return m_channel.LowPassFilterValues;
                }
                else if (role == PulserPropertyRole.INDEXMAX)
                {
                    // For example, five filter names give INDEXMAX 4.
                    return m_channel.LowPassFilterValues.Length - 1;
                }
                else if (role == PulserPropertyRole.DIRECT)
                {
                    // DIRECT is the name at the current index, not a frequency number.
                    return m_channel.LowPassFilterValues[m_channel.LowPassFilterIndex];
                }
                else if (role == PulserPropertyRole.DIRECTSUPPORTED)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Writable only by INDEX with a boxed Int32; DIRECTSUPPORTED is false, so a DIRECT write
        /// never reaches here past the role test and is rejected.
        /// </summary>
        protected Boolean SetLowPassFilterValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetLowPassFilterValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.LowPassFilterIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Identical in shape to the low-pass helper, over the high-pass list and index.
        /// </summary>
        protected Object GetHighPassFilterValue(PulserPropertyRole role)
        {
            if (m_channel.HighPassFilterValues != null && m_channel.HighPassFilterValues.Length > 0)
            {
                if (role == PulserPropertyRole.INDEX)
                {
                    return m_channel.HighPassFilterIndex;
                }
                else if (role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    return true;
                }
                else if (role == PulserPropertyRole.INDEXVALUES)
                {
                    return m_channel.HighPassFilterValues;
                }
                else if (role == PulserPropertyRole.INDEXMAX)
                {
                    return m_channel.HighPassFilterValues.Length - 1;
                }
                else if (role == PulserPropertyRole.DIRECT)
                {
                    // DIRECT yields the list entry at HighPassFilterIndex, so it depends on that
                    // index being inside the list.
                    return m_channel.HighPassFilterValues[m_channel.HighPassFilterIndex];
                }
                else if (role == PulserPropertyRole.DIRECTSUPPORTED)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts only INDEX with a boxed Int32 and a non-empty list, as the low-pass setter does.
        /// </summary>
        protected Boolean SetHighPassFilterValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetHighPassFilterValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.HighPassFilterIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Always answers RISING without consulting the channel, and DIRECTSUPPORTED is false;
        /// there is no set case for it.
        /// </summary>
        protected Object GetTriggerEdgePolarityValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return TRIGGER_POLARITY.RISING;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// The INDEX role maps to the raw PRF divisor, and NUMERATOR to the channel's PRF
        /// numerator.
        /// </summary>
        protected Object GetPulseRepetitionFrequencyValue(PulserPropertyRole role)
        {
            // Offers both a continuous DIRECT value with MIN and MAX and an indexed form;
            // NUMERATOR is the only role here not offered by the other settings.
            switch (role)
            {
                case PulserPropertyRole.DIRECT:
                    return m_channel.PRF;

                case PulserPropertyRole.DIRECTSUPPORTED:
                    return true;

                case PulserPropertyRole.MIN:
                    return m_channel.PRFMin;

                case PulserPropertyRole.MAX:
                    return m_channel.PRFMax;

                case PulserPropertyRole.NUMERATOR:
                    return m_channel.PRFNumerator;

                case PulserPropertyRole.INDEX:
                    return m_channel.RawPRFDivisor;

                case PulserPropertyRole.INDEXSUPPORTED:
                    // DPR500 channels report INDEXSUPPORTED false even when the list is present,
                    // while INDEXVALUES and INDEXMAX still answer from the list.
                    return (!m_channel.IsDPR500 && m_channel.PulseRepetitionFrequencyValues != null && m_channel.PulseRepetitionFrequencyValues.Length > 0);

                case PulserPropertyRole.INDEXVALUES:
                    return m_channel.PulseRepetitionFrequencyValues;

                case PulserPropertyRole.INDEXMAX:
                    // Yields -1 when the list is null, so an absent list reads as an empty range.
                    return (m_channel.PulseRepetitionFrequencyValues != null) ? (m_channel.PulseRepetitionFrequencyValues.Length - 1) : -1;

                default:
                    return null;
            }
        }

        protected Boolean SetPulseRepetitionFrequencyValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // DIRECT writes PRF from a boxed double; INDEX writes RawPRFDivisor from a boxed
            // Int32, and on a DPR500 the INDEXSUPPORTED gate rejects that path.
            if (role == PulserPropertyRole.DIRECT && value is double && Convert.ToBoolean(GetPulseRepetitionFrequencyValue(PulserPropertyRole.DIRECTSUPPORTED)))
            {
                m_channel.PRF = Convert.ToDouble(value);
                bRet = true;
            }
            else if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetPulseRepetitionFrequencyValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.RawPRFDivisor = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        protected Object GetHVSupplyValue(PulserPropertyRole role)
        {
            // Same dual continuous-and-indexed layout as Gain and PRF, backed by the pulser
            // voltage properties.
            switch (role)
            {
                case PulserPropertyRole.DIRECT:
                    return m_channel.PulserVoltage;

                case PulserPropertyRole.DIRECTSUPPORTED:
                    return true;

                case PulserPropertyRole.MIN:
                    return m_channel.PulserVoltageMin;

                case PulserPropertyRole.MAX:
                    return m_channel.PulserVoltageMax;

                case PulserPropertyRole.INDEX:
                    return m_channel.PulserVoltageIndex;

                case PulserPropertyRole.INDEXSUPPORTED:
                    // As with PRF, DPR500 channels report no index support regardless of the list
                    // contents.
                    return (!m_channel.IsDPR500 && m_channel.PulserVoltageValues != null && m_channel.PulserVoltageValues.Length > 0);

                case PulserPropertyRole.INDEXVALUES:
                    return m_channel.PulserVoltageValues;

                case PulserPropertyRole.INDEXMAX:
                    return (m_channel.PulserVoltageValues != null) ? (m_channel.PulserVoltageValues.Length - 1) : -1;

                default:
                    return null;
            }
        }

        /// <summary>
        /// DIRECT takes a boxed double for PulserVoltage and INDEX a boxed Int32 for
        /// PulserVoltageIndex; other types or roles return false.
        /// </summary>
        protected Boolean SetHVSupplyValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            if (role == PulserPropertyRole.DIRECT && value is double && Convert.ToBoolean(GetHVSupplyValue(PulserPropertyRole.DIRECTSUPPORTED)))
            {
                m_channel.PulserVoltage = Convert.ToDouble(value);
                bRet = true;
            }
            else if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetHVSupplyValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.PulserVoltageIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// List-backed like the filters; DIRECT is the damping name at the current index.
        /// </summary>
        protected Object GetDampingValue(PulserPropertyRole role)
        {
            // A null or empty DampingValues list makes every role return null.
            if (m_channel.DampingValues != null && m_channel.DampingValues.Length > 0)
            {
                if (role == PulserPropertyRole.INDEX)
                {
                    return m_channel.DampingIndex;
                }
                else if (role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    return true;
                }
                else if (role == PulserPropertyRole.INDEXVALUES)
                {
                    return m_channel.DampingValues;
                }
                else if (role == PulserPropertyRole.INDEXMAX)
                {
                    return m_channel.DampingValues.Length - 1;
                }
                else if (role == PulserPropertyRole.DIRECT)
                {
                    // Relies on DampingIndex being a valid position in DampingValues.
                    return m_channel.DampingValues[m_channel.DampingIndex];
                }
                else if (role == PulserPropertyRole.DIRECTSUPPORTED)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the INDEX role with a boxed Int32 writes DampingIndex.
        /// </summary>
        protected Boolean SetDampingValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetDampingValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.DampingIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Gated on EnergyIndexValueNames; DIRECT returns the name at EnergyIndex and
        /// DIRECTSUPPORTED is false.
        /// </summary>
        protected Object GetPulseEnergyValue(PulserPropertyRole role)
        {
            if (m_channel.EnergyIndexValueNames != null && m_channel.EnergyIndexValueNames.Length > 0)
            {
                if (role == PulserPropertyRole.INDEX)
                {
                    return m_channel.EnergyIndex;
                }
                else if (role == PulserPropertyRole.INDEXSUPPORTED)
                {
                    return true;
                }
                else if (role == PulserPropertyRole.INDEXVALUES)
                {
                    return m_channel.EnergyIndexValueNames;
                }
                else if (role == PulserPropertyRole.INDEXMAX)
                {
                    return m_channel.EnergyIndexValueNames.Length - 1;
                }
                else if (role == PulserPropertyRole.DIRECT)
                {
                    return m_channel.EnergyIndexValueNames[m_channel.EnergyIndex];
                }
                else if (role == PulserPropertyRole.DIRECTSUPPORTED)
                {
                    return false;
                }
            }
            return null;
        }

        protected Boolean SetPulseEnergyValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // Writes EnergyIndex only through INDEX with a boxed Int32 and a non-empty name list.
            if (role == PulserPropertyRole.INDEX && value is Int32 && Convert.ToBoolean(GetPulseEnergyValue(PulserPropertyRole.INDEXSUPPORTED)))
            {
                m_channel.EnergyIndex = Convert.ToInt32(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// The TriggerEnable setting is backed by the channel's PulserEnable flag.
        /// </summary>
        protected Object GetTriggerEnableValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.PulserEnable;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return true;
            }
            return null;
        }

        protected Boolean SetTriggerEnableValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // Unlike the other setters there is no support gate, only the DIRECT role and a boxed
            // Boolean; a boxed integer such as 1 is rejected.
            if (role == PulserPropertyRole.DIRECT && value is Boolean)
            {
                m_channel.PulserEnable = Convert.ToBoolean(value);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// INDEX and DIRECT both return the raw TriggerSource. SPECIFICVALUESUPPORTED allows 0 and
        /// 1 for every model and 2 only for DPR500, matching the length of the chosen name list.
        /// </summary>
        protected Object GetTriggerSourceValue(PulserPropertyRole role, Int32 idx)
        {
            // The name list is picked on every call from IsDPR500, so INDEXVALUES and INDEXMAX
            // follow the channel's model.
            String[] names = m_channel.IsDPR500 ? m_triggerSourceValueNamesDPR500 : m_triggerSourcevalueNamesDPR300;
            if (role == PulserPropertyRole.INDEX)
            {
                // INDEX and DIRECT return the same TriggerSource value, which the name lists index
                // by number.
                return m_channel.TriggerSource;
            }
            else if (role == PulserPropertyRole.INDEXSUPPORTED)
            {
                return true;
            }
            else if (role == PulserPropertyRole.INDEXVALUES)
            {
                return names;
            }
            else if (role == PulserPropertyRole.INDEXMAX)
            {
                return names.Length - 1;
            }
            else if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.TriggerSource;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return true;
            }
            else if (role == PulserPropertyRole.SPECIFICVALUESUPPORTED)
            {
                // For example, idx 2 returns true on a DPR500 and false otherwise; any idx outside
                // 0 to 2 is false.
                switch (idx)
                {
                    case 1: return true;
                    case 0: return true;
                    case 2: return m_channel.IsDPR500;
                    default: return false;
                }
            }
            return null;
        }

        protected Boolean SetTriggerSourceValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // The conversion runs before the role test, so a value that cannot be converted to
            // Int32 throws from Convert here instead of producing OPERATION_NOT_SUPPORTED.
            Int32 idx = Convert.ToInt32(value);
            // For example, writing 2 on a non-DPR500 channel fails SPECIFICVALUESUPPORTED and the
            // caller throws OPERATION_NOT_SUPPORTED.
            if (role == PulserPropertyRole.DIRECT && Convert.ToBoolean(GetTriggerSourceValue(PulserPropertyRole.SPECIFICVALUESUPPORTED, idx)))
            {
                // Like ReceiverMode, the boxed value itself is cast, so its runtime type must
                // unbox to TRIGGER_SOURCE.
                m_channel.TriggerSource = (TRIGGER_SOURCE)value;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// The MaxFrequency setting reports the channel's Bandwidth and is read-only.
        /// </summary>
        protected Object GetMaxFrequencyValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.Bandwidth;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// DIRECT always reads the channel's TriggerImpedance, but DIRECTSUPPORTED depends on the
        /// instrument rather than the channel.
        /// </summary>
        protected Object GetTriggerImpedanceValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.TriggerImpedance;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                // Support is reported only when the instrument's HardwareRevision equals 80; any
                // other revision reads false and blocks the setter.
                if (m_instrument.HardwareRevision == 80)
                {
                    return true;
                }

                return false;
            }
            return null;
        }

        /// <summary>
        /// The value is cast to TRIGGER_IMPEDANCE only after the DIRECTSUPPORTED gate passes, so on
        /// other revisions no cast is attempted.
        /// </summary>
        protected Boolean SetTriggerImpedanceValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // NULL is checked in the caller
            if (role == PulserPropertyRole.DIRECT && Convert.ToBoolean(GetTriggerImpedanceValue(PulserPropertyRole.DIRECTSUPPORTED)))
            {
                m_channel.TriggerImpedance = (TRIGGER_IMPEDANCE)value;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Writable only on non-DPR500 channels; DIRECTSUPPORTED and the setter gate both follow
        /// IsDPR500.
        /// </summary>
        protected Object GetPulserImpedanceValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                // DPR500 channels always report LAST_VAL instead of the stored impedance.
                return m_channel.IsDPR500 ? PULSER_IMPEDANCE.LAST_VAL : m_channel.PulserImpedance;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                // The inverse of IsDPR500, so a DPR500 reads false and SetPulserImpedanceValue
                // rejects every write.
                return !m_channel.IsDPR500;
            }
            return null;
        }

        /// <summary>
        /// Gated on DIRECTSUPPORTED, then casts the boxed value to PULSER_IMPEDANCE.
        /// </summary>
        protected Boolean SetPulserImpedanceValue(PulserPropertyRole role, Object value)
        {
            Boolean bRet = false;
            // NULL is checked in the caller
            if (role == PulserPropertyRole.DIRECT && Convert.ToBoolean(GetPulserImpedanceValue(PulserPropertyRole.DIRECTSUPPORTED)))
            {
                m_channel.PulserImpedance = (PULSER_IMPEDANCE)value;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// This and the helpers down to the end report read-only values: DIRECTSUPPORTED is false
        /// and instrumentSetValue has no case for them.
        /// </summary>
        protected Object GetEnergyPerPulseValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.EnergyPerPulse;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// The Info setting returns the channel's Info object as is.
        /// </summary>
        protected Object GetInfoValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.Info;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// DIRECT reads PulserIsPulsing from the channel on each call.
        /// </summary>
        protected Object GetPulserIsPulsingValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.PulserIsPulsing;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// DIRECT reads PulserPowerLimitStatus from the channel on each call.
        /// </summary>
        protected Object GetPulserPowerLimitStatusValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.PulserPowerLimitStatus;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// DIRECT always answers 0 without touching the channel.
        /// </summary>
        protected Object GetPulserTriggerCountValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return 0;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// DIRECT is a fixed true, so HVSupplyEnable is never read from the channel.
        /// </summary>
        protected Object GetHVSupplyEnableValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                // always enabled for DPR
                return true;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Backs the DIRECT role of the PulserModel custom setting read by the PulserModel
        /// property.
        /// </summary>
        protected Object GetPulserModelValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.PulserModelName;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Backs the DIRECT role of the ReceiverModel custom setting read by the ReceiverModel
        /// property.
        /// </summary>
        protected Object GetReceiverModelValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.ReceiverModelName;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }
        /// <summary>
        /// Backs IsPulserPresent from the channel's IsPulserConnected flag.
        /// </summary>
        protected Object GetIsPulserPresentValue(PulserPropertyRole role)
        {
            if (role == PulserPropertyRole.DIRECT)
            {
                return m_channel.IsPulserConnected;
            }
            else if (role == PulserPropertyRole.DIRECTSUPPORTED)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Maps each custom name added in the constructor to its DIRECT role; any other name goes
        /// to the base mapping.
        /// </summary>
        protected override SettingRoleNames.SettingId getCustomPulserPropertyValue(String strProp)
        {
            // Comparisons are exact and case-sensitive, so a name differing only in case goes to
            // the base mapping.
            if (strProp == "IsPulserPresent")
                return new SettingRoleNames.SettingId("IsPulserPresent", PulserPropertyRole.DIRECT);
            else if (strProp == "PulserModel")
                return new SettingRoleNames.SettingId("PulserModel", PulserPropertyRole.DIRECT);
            else if (strProp == "ReceiverModel")
                return new SettingRoleNames.SettingId("ReceiverModel", PulserPropertyRole.DIRECT);
            return base.getCustomPulserPropertyValue(strProp);
        }
    }
}
