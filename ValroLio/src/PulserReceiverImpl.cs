using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ValroLio
{
    /// <summary>
    /// Pulser/receiver implementation class
    /// </summary>
    /// <remarks>
    /// Provides the actual implementation of the <see cref="IPulserReceiver"/> interface
    /// and will be subclassed depending on the the available connectivity to each instrument.
    /// </remarks>
    public abstract class PulserReceiverImpl : IPulserReceiver
    {
        /// <summary>
        /// Cache "Mode" enum
        /// </summary>
        public enum CacheMode
        {
            /// <summary>
            /// Nothing will be cached
            /// </summary>
            NONE,
            /// <summary>
            /// Only caches property values that represent pulser/receiver parameters and NOT instrument scale values (ex: LPF)
            /// </summary>
            PARAMETERS,
            /// <summary>
            /// Caches all property values.
            /// </summary>
            ALL
        }
        #region Constants
        /// <summary>
        /// Mutex timeout used when accessing shared variables
        /// </summary>
        protected const int CACHE_MUTEX_TIMEOUT = 1000;
        private event EventHandler<EventArgsStatusChange> m_StatusEventHandler;
        #endregion Constants

        #region Attributes
        /// <summary>
        /// Identity of pulser/receiver. This member must be set by subclasses
        /// </summary>
        protected IPulserReceiverIdentity m_prId;
        #endregion Attributes

        #region Members
        /// <summary>
        /// State of Pulser/Receiver state machine
        /// </summary>
        protected PulserReceiverState m_state;
        /// <summary>
        /// Mode for the cache
        /// </summary>
        private CacheMode m_cacheMode;
        /// <summary>
        /// Mutex to gate changes to the status map
        /// </summary>
        private Mutex m_statusMutex;
        /// <summary>
        /// Used to cache cross thread exceptions
        /// </summary>
        private ExceptionZALRAVEXDotNET m_exception;
        /// <summary>
        /// List of members (instrument specific) which to process to disallow setting
        /// </summary>
        /// <remarks>
        /// This member must be filled in by the <see cref="buildSettingsList"/> 
        /// method each time state changes to READY or NO_PULSER.
        /// </remarks>
        protected Dictionary<string, PulserSettingInfo> m_listSettingInfo;
        /// <summary>
        /// List of Custom Settings
        /// </summary>
        protected List<string> m_customSettingsList;
        /// <summary>
        /// List of state updates
        /// </summary>
        protected List<EventArgsStatusChange> m_statusEvents;
        /// <summary>
        /// Event to signal event thread activity
        /// </summary>
        protected AutoResetEvent m_statusEvent;
        /// <summary>
        /// Receiver event thread
        /// </summary>
        protected Thread m_eventThread;
        /// <summary>
        /// Event thread running flag
        /// </summary>
        protected bool m_eventThreadRunning;
        /// <summary>
        /// Cache lock for internal use
        /// </summary>
        protected object m_cacheLock;
        protected object m_stateLock;

        protected bool? m_LEDBlinkModeIndexSupported;
        protected string[] m_LEDBlinkModeValues;

        protected int? m_LEDBlinkModeIndex;

        protected bool? m_HasManualControls;

        protected bool? m_GainSupported;
        protected double? m_Gain;
        protected double? m_GainMin;
        protected double? m_GainMax;
        protected double? m_GainStepSize;
        protected bool? m_GainStepSizeSupported;
        protected bool? m_GainIndexSupported;
        protected int? m_GainIndex;
        protected double[] m_GainIndexValues;

        protected bool? m_ReceiverModeEchoSupported;
        protected bool? m_ReceiverModeThruSupported;
        protected bool? m_ReceiverModeBothSupported;
        protected RECEIVER_MODE? m_ReceiverMode;

        protected bool? m_LowPassFilterIndexSupported;
        protected int? m_LowPassFilterIndex;
        protected double[] m_LowPassFilterValues;

        protected bool? m_HighPassFilterIndexSupported;
        protected int? m_HighPassFilterIndex;
        protected double[] m_HighPassFilterValues;

        protected bool? m_TriggerEdgePolaritySupported;
        protected TRIGGER_POLARITY? m_TriggerEdgePolarity;

        protected bool? m_PulseRepetitionFrequencySupported;
        protected double? m_PulseRepetitionFrequency;
        protected double? m_PulseRepetitionFrequencyMin;
        protected double? m_PulseRepetitionFrequencyMax;
        protected int? m_PulseRepetitionFrequencyNumerator;
        protected bool? m_PulseRepetitionFrequencyIndexSupported;
        protected int? m_PulseRepetitionFrequencyIndex;
        protected double[] m_PulseRepetitionFrequencyIndexValues;

        protected bool? m_HVSupplySupported;
        protected double? m_HVSupply;
        protected double? m_HVSupplyMax;
        protected double? m_HVSupplyMin;
        protected bool? m_HVSupplyIndexSupported;
        protected int? m_HVSupplyIndex;
        protected double[] m_HVSupplyValues;

        protected bool? m_DampingIndexSupported;
        protected int? m_DampingIndex;
        protected double[] m_DampingValues;

        protected bool? m_PulseEnergyIndexSupported;
        protected int? m_PulseEnergyIndex;
        protected string[] m_PulseEnergyValueNames;

        protected string[] m_PulserTriggerSourceValueNames;

        protected TRIGGER_SOURCE? m_TriggerSource; 
        protected bool? m_TriggerSourceExternalSupported;
        protected bool? m_TriggerSourceInternalSupported;
        protected bool? m_TriggerSourceSlaveSupported;
        protected double? m_MaxFrequency;

        protected bool? m_TriggerImpedanceSupported;
        protected TRIGGER_IMPEDANCE? m_TriggerImpedance;

        protected bool? m_PulserImpedanceSupported;
        protected PULSER_IMPEDANCE? m_PulserImpedance;
        protected string[] m_PulserInfo;
        protected bool? m_PulserTriggerCountSupported;
        protected bool? m_HVSupplyEnableSupported;
        protected bool? m_HVSupplyEnable;

        #endregion Members

        #region Instrument Access
        /// <summary>
        /// Reads a setting value from the instrument
        /// </summary>
        protected abstract object instrumentGetValue(string settingName, PulserPropertyRole role, int idx);
        /// <summary>
        /// Writes a setting value to the instrument
        /// </summary>
        protected abstract void instrumentSetValue(string settingName, PulserPropertyRole role, int idx, object value);
        /// <summary>
        /// Detaches the instrument immediately
        /// </summary>
        protected abstract void instrumentForceDetach();
        /// <summary>
        /// Requests the instrument to refresh its state
        /// </summary>
        protected abstract void instrumentRefresh();
        #endregion Instrument Access

        #region Meta-Data: Property Settings
        #region Basic Properties
        /// <summary>
        /// Returns PulserReceiver state
        /// </summary>
        /// <remarks>This is a Direct-Value read-only property (<see cref="ValroLio.PulserSetting"/>)</remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.STATE, PulserPropertyRole.DIRECT)]
        public virtual PulserReceiverState State
        {
            get
            {
                return (m_state);
            }
        }

        /// <summary>
        /// Returns identity of pulser/receiver
        /// </summary>
        [PulserSetting(PROP_NAMES.ID, PulserPropertyRole.DIRECT)]
        public virtual IPulserReceiverIdentity Id
        {
            get
            {
                return (m_prId);
            }
        }
        #endregion Basic Properties

        #region PROP_NAMES.LEDBLINKMODE
        #region LEDBlinkModeIndexSupported
        /// <summary>
        /// Reports whether the LEDBlinkModeIndex setting is supported or not
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool LEDBlinkModeIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    // NONE re-reads every time. PARAMETERS and ALL keep the first "supported"
                    // answer until the cache is cleared.
                    if ((m_cacheMode == CacheMode.NONE) || (!m_LEDBlinkModeIndexSupported.HasValue))
                    {
                        m_LEDBlinkModeIndexSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEXSUPPORTED));
                    }

                    retVal = (m_LEDBlinkModeIndexSupported.HasValue ? m_LEDBlinkModeIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion LEDBlinkModeIndexSupported

        #region LEDBlinkModeIndex
        /// <summary>
        /// This is the getter/setter to get the index of the LED Blink Mode value 
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current LED Blink Mode</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEX)]
        public virtual int LEDBlinkModeIndex
        {
            get
            {
                // -1 signals "not supported", as opposed to a real index.
                int retVal = -1;
                if (LEDBlinkModeIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        // Only ALL caches the current index. PARAMETERS re-reads it every time
                        // because it is a live instrument value, not a capability.
                        if ((m_cacheMode != CacheMode.ALL) || (!m_LEDBlinkModeIndex.HasValue))
                        {
                            m_LEDBlinkModeIndex = Convert.ToInt32(this.getValue(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_LEDBlinkModeIndex.HasValue ? m_LEDBlinkModeIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!LEDBlinkModeIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "LEDBlinkModeIndex Not Supported");
                }
                else if ((value < 0) || (value > LEDBlinkModeIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("LEDBlinkModeIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // The cache is cleared before the write. If the write throws, the next
                        // read fetches the real device value instead of a stale one.
                        m_LEDBlinkModeIndex = null;
                        this.setValue(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEX, value);

                        notifyStatusChange(PROP_NAMES.LEDBLINKMODE + PROP_NAMES.INDEX);
                    }
                }
            }
        }
        #endregion LEDBlinkModeIndex

        #region LEDBlinkModeIndexMax
        /// <summary>
        /// This is the getter to get the maximum possible value for the Index
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEXMAX)]
        public virtual int LEDBlinkModeIndexMax
        {
            get
            {
                string[] values = LEDBlinkModeValues;
                // Example: three names give a maximum index of 2. The values getter never returns
                // null, so the -1 branch applies only if an override returns null.
                return (values == null) ? (-1) : (values.Length - 1);
            }
        }
        #endregion LEDBlinkModeIndexMax

        #region LEDBlinkModeValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>List of possible LEDBlink Modes</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEXVALUES)]
        public virtual string[] LEDBlinkModeValues
        {
            get
            {
                Object tempValues = null;
                string[] retVal = null;

                lock (m_cacheLock)
                {
                    // Value lists are cached under both PARAMETERS and ALL.
                    if ((m_cacheMode == CacheMode.NONE) || (m_LEDBlinkModeValues == null))
                    {
                        tempValues = this.getValue(PROP_NAMES.LEDBLINKMODE, PulserPropertyRole.INDEXVALUES);
                        // A reply that is not a string array is not stored. An empty array is then
                        // returned, and the instrument is asked again on the next call.
                        if (tempValues.GetType().IsArray && (tempValues.GetType().GetElementType() == typeof(string)))
                        {
                            m_LEDBlinkModeValues = (string[])tempValues;
                        }
                    }
                    {
                        // Callers always get an array, possibly empty, never null.
                        retVal = (m_LEDBlinkModeValues != null) ? m_LEDBlinkModeValues : new string[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached LED blink mode values
        /// </summary>
        protected void resetLEDBlinkModeCache()
        {
            // The current value, the support flag and the value list are reset together, so after
            // a reset every one of them is fetched again.
            lock (m_cacheLock)
            {
                m_LEDBlinkModeIndex = null;
                m_LEDBlinkModeIndexSupported = null;
                m_LEDBlinkModeValues = null;
            }
        }
        #endregion LEDBlinkModeValues
        #endregion PROP_NAMES.LEDBLINKMODE

        #region N600

        #region HasManualControls

        /// <summary>
        /// This is the getter method for HasManualControls.
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Only property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HASMANUALCONTROLS, PulserPropertyRole.DIRECT)]
        public virtual bool HasManualControls
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HasManualControls.HasValue))
                    {
                        m_HasManualControls = Convert.ToBoolean(this.getValue(PROP_NAMES.HASMANUALCONTROLS, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_HasManualControls.HasValue ? m_HasManualControls.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion

        #region GAIN

        #region GainSupported
        /// <summary>
        /// This is the getter method for GainSupported
        /// </summary>
        /// <remarks>
        /// This is a Direct Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool GainSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_GainSupported.HasValue))
                    {
                        m_GainSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_GainSupported.HasValue ? m_GainSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion GainSupported

        #region Gain
        /// <summary>
        /// This is the getter/setter to get or set the gain values 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Gain value</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_DB)]
        public virtual double Gain
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    // The gain value follows the same rule as indices: it is cached only in ALL
                    // mode.
                    if ((m_cacheMode != CacheMode.ALL) || (!m_Gain.HasValue))
                    {
                        m_Gain = Convert.ToDouble(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_Gain.HasValue ? m_Gain.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
            set
            {
                // Gain has no support check of its own. It depends on GainMin and GainMax, and
                // when both read 0.0 only 0.0 passes.
                if ((value < GainMin) || (value > GainMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("Gain - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // Gain and GainIndex describe the same hardware setting, so writing either
                        // one invalidates both cached fields.
                        m_Gain = null;
                        m_GainIndex = null;

                        this.setValue(PROP_NAMES.GAIN, PulserPropertyRole.DIRECT, value);
                        // Both the direct and the index names are announced, because subscribers
                        // may watch either form of gain.
                        notifyStatusChange(PROP_NAMES.GAIN);
                        notifyStatusChange(PROP_NAMES.GAIN + PROP_NAMES.INDEX);
                    }
                }
            }
        }
        #endregion Gain

        #region GainMin
        /// <summary>
        /// This is the getter method for minimum gain value
        /// </summary>
        /// <remarks>
        /// This is a Minimum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.MIN, Units=PROPERTY_UNITS.UNIT_DB)]
        public virtual double GainMin
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_GainMin.HasValue))
                    {
                        m_GainMin = Convert.ToDouble(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.MIN));
                    }

                    retVal = (m_GainMin.HasValue ? m_GainMin.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion GainMin

        #region GainMax
        /// <summary>
        /// This is the getter method for maximum gain value
        /// </summary>
        /// <remarks>
        /// This is a Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.MAX, Units=PROPERTY_UNITS.UNIT_DB)]
        public virtual double GainMax
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_GainMax.HasValue))
                    {
                        m_GainMax = Convert.ToDouble(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.MAX));
                    }

                    retVal = (m_GainMax.HasValue ? m_GainMax.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion GainMax

        #region GainStepSizeSupported
        /// <summary>
        /// This is the getter method for whether Gain StepSize supported or not
        /// </summary>
        /// <remarks>
        /// This is a Standard Support Read-Only property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.STEPSIZESUPPORTED)]
        public virtual bool GainStepSizeSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_GainStepSizeSupported.HasValue))
                    {
                        m_GainStepSizeSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.STEPSIZESUPPORTED));
                    }

                    retVal = (m_GainStepSizeSupported.HasValue ? m_GainStepSizeSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion GainStepSizeSupported

        #region GainStepSize
        /// <summary>
        /// This is the getter method for gain step size
        /// </summary>
        /// <remarks>
        /// This is a Step Size setting Standard Read-Only property (<see cref="ValroLio.PulserSetting"/>).
        /// </remarks>
        /// <value>Gain step size</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.STEPSIZE, Units=PROPERTY_UNITS.UNIT_DB)]
        public virtual double GainStepSize
        {
            get
            {
                double retVal = 0.0;
                // The step size is read only when supported. Otherwise it is 0.0 and the
                // instrument is not queried.
                if (this.GainStepSizeSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode == CacheMode.NONE) || (!m_GainStepSize.HasValue))
                        {
                            m_GainStepSize = Convert.ToDouble(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.STEPSIZE));
                        }

                        retVal = (m_GainStepSize.HasValue ? m_GainStepSize.GetValueOrDefault() : 0.0);
                    }
                }
                return (retVal);
            }
        }
        #endregion GainStepSize

        #region GainIndex

        #region GainIndexSupported
        /// <summary>
        /// This is the getter method to report whether the gain index setting supported or not.
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool GainIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_GainIndexSupported.HasValue))
                    {
                        m_GainIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.INDEXSUPPORTED)));
                    }

                    retVal = (m_GainIndexSupported.HasValue ? m_GainIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion GainIndexSupported

        #region GainIndex
        /// <summary>
        /// This is the getter/setter to get or to perform the action on Gain Index
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write property (<see cref="ValroLio.PulserSetting"/>).
        /// </remarks>
        /// <value>Sets and Gets the corresponding index from the list</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.INDEX)]
        public virtual int GainIndex
        {
            get
            {
                int retVal = -1;
                if (GainIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode != CacheMode.ALL) || (!m_GainIndex.HasValue))
                        {
                            m_GainIndex = Convert.ToInt32(this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_GainIndex.HasValue ? m_GainIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!GainIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "GainIndex Not Supported");
                }
                else if ((value < 0) || (value > GainIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("GainIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // An index write also changes the direct gain value, so both caches are
                        // cleared and both names notified.
                        m_Gain = null;
                        m_GainIndex = null;
                        this.setValue(PROP_NAMES.GAIN, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.GAIN + PROP_NAMES.INDEX);
                        notifyStatusChange(PROP_NAMES.GAIN);
                    }
                }
            }
        }
        #endregion GainIndex

        #region GainIndexMax
        /// <summary>
        /// This is the getter to get maximum index value
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.INDEXMAX)]
        public virtual int GainIndexMax
        {
            get
            {
                double[] values = GainValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion GainIndexMax

        #region GainValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>List of possible gains</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.GAIN, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_DB)]
        public virtual double[] GainValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_GainIndexValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.GAIN, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_GainIndexValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_GainIndexValues != null) ? m_GainIndexValues : new double[0];
                    }
                }
                return (retVal);
            }
        }
        #endregion GainValues
        #endregion GainIndex

        /// <summary>
        /// Resets the cached gain values
        /// </summary>
        protected void resetGainCache()
        {
            lock (m_cacheLock)
            {
                m_GainSupported = null;
                m_Gain = null;
                m_GainIndex = null;
                m_GainMin = null;
                m_GainMax = null;
                m_GainStepSize = null;
                m_GainStepSizeSupported = null;
                m_GainIndexSupported = null;
                m_GainIndexValues = null;
            }
        }
        #endregion GAIN

        #region ReceiverMode
        #region ReceiverModeEchoSupported
        /// <summary>
        /// This is the getter to report whether ECHO receive mode supported or not
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=(int)RECEIVER_MODE.ECHO)]
        public virtual bool ReceiverModeEchoSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_ReceiverModeEchoSupported.HasValue))
                    {
                        // The value support flags are queried with the enum's integer value as the
                        // index argument.
                        m_ReceiverModeEchoSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, (int)RECEIVER_MODE.ECHO));
                    }

                    // Unlike the other support flags, the fallback here is true. Only ECHO is
                    // assumed to be available when nothing is known.
                    retVal = (m_ReceiverModeEchoSupported.HasValue ? m_ReceiverModeEchoSupported.GetValueOrDefault() : true);
                }
                return (retVal);
            }
        }
        #endregion ReceiverModeEchoSupported

        #region ReceiverModeThruSupported
        /// <summary>
        /// This is the getter to report whether THRU receive mode supported or not
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=(int)RECEIVER_MODE.THRU)]
        public virtual bool ReceiverModeThruSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_ReceiverModeThruSupported.HasValue))
                    {
                        m_ReceiverModeThruSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, (int)RECEIVER_MODE.THRU));
                    }

                    retVal = (m_ReceiverModeThruSupported.HasValue ? m_ReceiverModeThruSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion ReceiverModeThruSupported

        #region ReceiverModeBothSupported
        /// <summary>
        /// This is the getter to report whether BOTH receive mode is supported or not
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=(int)RECEIVER_MODE.BOTH)]
        public virtual bool ReceiverModeBothSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_ReceiverModeBothSupported.HasValue))
                    {
                        m_ReceiverModeBothSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.SPECIFICVALUESUPPORTED, (int)RECEIVER_MODE.BOTH));
                    }

                    retVal = (m_ReceiverModeBothSupported.HasValue ? m_ReceiverModeBothSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }

        #endregion ReceiverModeBothSupported

        #region ReceiverMode
        /// <summary>
        /// This is the getter/setter for getting and setting the receiver mode value
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current receiver mode</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.DIRECT)]
        public virtual RECEIVER_MODE ReceiverMode
        {
            get
            {
                RECEIVER_MODE retVal = RECEIVER_MODE.ECHO;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_ReceiverMode.HasValue))
                    {
                        // A direct cast: the instrument must return a boxed RECEIVER_MODE or its
                        // exact underlying type, otherwise the cast throws InvalidCastException.
                        m_ReceiverMode = (RECEIVER_MODE)this.getValue(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.DIRECT);
                    }

                    retVal = (m_ReceiverMode.HasValue ? (RECEIVER_MODE)m_ReceiverMode.GetValueOrDefault() : RECEIVER_MODE.ECHO);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = false;

                // Values outside ECHO, THRU and BOTH fall through with valueSupported still false,
                // and are rejected below.
                if (value == RECEIVER_MODE.ECHO)
                {
                    valueSupported = this.ReceiverModeEchoSupported;
                }
                else if (value == RECEIVER_MODE.THRU)
                {
                    valueSupported = this.ReceiverModeThruSupported;
                }
                else if (value == RECEIVER_MODE.BOTH)
                {
                    valueSupported = this.ReceiverModeBothSupported;
                }

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("ReceiverMode - Invalid Value: {0}", value.ToString()));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_ReceiverMode = null;
                        this.setValue(PROP_NAMES.RECEIVERMODE, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.RECEIVERMODE);
                    }
                }
            }
        }
        #endregion ReceiverMode

        /// <summary>
        /// Resets the cached receiver mode values
        /// </summary>
        protected void resetReceiverModeCache()
        {
            lock (m_cacheLock)
            {
                m_ReceiverMode = null;
                m_ReceiverModeBothSupported = null;
                m_ReceiverModeEchoSupported = null;
                m_ReceiverModeThruSupported = null;
            }
        }
        #endregion ReceiverMode

        #region Low pass filter
        #region LowPassFilteresSupported
        /// <summary>
        /// This is the getter method to report whether Low pass filter supported or not.
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool LowPassFilterIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_LowPassFilterIndexSupported.HasValue))
                    {
                        m_LowPassFilterIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEXSUPPORTED)));
                    }
                    retVal = (m_LowPassFilterIndexSupported.HasValue ? m_LowPassFilterIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion LowPassFilteresSupported

        #region LowPassFilterIndex
        /// <summary>
        /// This is the getter/setter to get/set the Low pass filter index value
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current Low pass filter index</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEX)]
        public virtual int LowPassFilterIndex
        {
            get
            {
                // Unlike the other index getters, this one has no support check. It always queries
                // the instrument, and the fallback is -1.
                int retVal = (-1);

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_LowPassFilterIndex.HasValue))
                    {
                        m_LowPassFilterIndex = Convert.ToInt32(this.getValue(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEX));
                    }

                    retVal = (m_LowPassFilterIndex.HasValue ? m_LowPassFilterIndex.GetValueOrDefault() : (-1));
                }
                return (retVal);
            }
            set
            {
                // The low-pass and high-pass index setters validate only the range. An empty
                // values list makes the maximum -1, which rejects every index.
                if ((value < 0) || (value > LowPassFilterIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("LowPassFilterIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_LowPassFilterIndex = null;
                        this.setValue(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.LOWPASSFILTER + PROP_NAMES.INDEX);
                    }
                }
            }
        }
        #endregion LowPassFilterIndex

        #region LowPassFilterIndexMax
        /// <summary>
        /// This is the getter to get the maximum value of low pass filter index 
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEXMAX)]
        public virtual int LowPassFilterIndexMax
        {
            get
            {
                double[] values = LowPassFilterValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion LowPassFilterIndexMax

        #region LowPassFilterValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>list of possible Low pass filter values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public virtual double[] LowPassFilterValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_LowPassFilterValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.LOWPASSFILTER, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_LowPassFilterValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_LowPassFilterValues != null) ? m_LowPassFilterValues : new double[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached low pass filter values
        /// </summary>
        protected void resetLowPassFilterCache()
        {
            lock (m_cacheLock)
            {
                m_LowPassFilterIndexSupported = null;
                m_LowPassFilterIndex = null;
                m_LowPassFilterValues = null;
            }
        }
        #endregion LowPassFilterValues
        #endregion Low pass filter

        #region High pass filter
        #region HighPassFilterIndexSupported
        /// <summary>
        /// This is the getter method to report whether the high pass filter index is supported or not.
        /// </summary>
        /// <remarks>
        ///  This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool HighPassFilterIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HighPassFilterIndexSupported.HasValue))
                    {
                        m_HighPassFilterIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEXSUPPORTED)));
                    }

                    retVal = (m_HighPassFilterIndexSupported.HasValue ? m_HighPassFilterIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion HighPassFilterIndexSupported

        #region HighPassFilterIndex
        /// <summary>
        /// This is the getter/setter to get/set the high pass filter index value.
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current high pass filter index</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEX)]
        public virtual int HighPassFilterIndex
        {
            get
            {
                int retVal = -1;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_HighPassFilterIndex.HasValue))
                    {
                        m_HighPassFilterIndex = Convert.ToInt32(this.getValue(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEX));
                    }

                    retVal = (m_HighPassFilterIndex.HasValue ? m_HighPassFilterIndex.GetValueOrDefault() : 0);
                }
                return (retVal);
            }
            set
            {
                // Same range-only check as the low-pass filter. An unsupported filter whose values
                // list is empty rejects every index.
                if ((value < 0) || (value > HighPassFilterIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("HighPassFilter - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_HighPassFilterIndex = null;
                        this.setValue(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.HIGHPASSFILTER + PROP_NAMES.INDEX);
                    }
                }
            }
        }
        #endregion HighPassFilterIndex

        #region HighPassFilterIndexMax
        /// <summary>
        /// This is the getter to get the maximum value of high pass filter index 
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEXMAX)]
        public virtual int HighPassFilterIndexMax
        {
            get
            {
                double[] values = HighPassFilterValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion HighPassFilterIndexMax

        #region HighPassFilterValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>list of all possible high pass filter index values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public virtual double[] HighPassFilterValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_HighPassFilterValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.HIGHPASSFILTER, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_HighPassFilterValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_HighPassFilterValues != null) ? m_HighPassFilterValues : new double[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached high pass filter values
        /// </summary>
        protected void resetHighPassFilterCache()
        {
            lock (m_cacheLock)
            {
                m_HighPassFilterIndexSupported = null;
                m_HighPassFilterIndex = null;
                m_HighPassFilterValues = null;
            }
        }
        #endregion HighPassFilterValues
        #endregion High pass filter

        #region TriggerEdgePolarity
        #region TriggerEdgePolaritySupported
        /// <summary>
        /// This is the getter method to report whether Edge polarity setting is supported or not
        /// </summary>
        /// <remarks>
        /// This is a Direct Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGEREDGEPOLARITY, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool TriggerEdgePolaritySupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_TriggerEdgePolaritySupported.HasValue))
                    {
                        m_TriggerEdgePolaritySupported = Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGEREDGEPOLARITY, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_TriggerEdgePolaritySupported.HasValue ? m_TriggerEdgePolaritySupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion TriggerEdgePolaritySupported

        #region TriggerEdgePolarity
        /// <summary>
        /// This is getter/setter to get or set the trigger edge polarity value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current trigger edge polarity setting</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGEREDGEPOLARITY, PulserPropertyRole.DIRECT)]
        public virtual TRIGGER_POLARITY TriggerEdgePolarity
        {
            get
            {
                TRIGGER_POLARITY retVal = TRIGGER_POLARITY.RISING;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_TriggerEdgePolarity.HasValue))
                    {
                        m_TriggerEdgePolarity = (TRIGGER_POLARITY)this.getValue(PROP_NAMES.TRIGGEREDGEPOLARITY, PulserPropertyRole.DIRECT);
                    }

                    retVal = (m_TriggerEdgePolarity.HasValue ? (TRIGGER_POLARITY)m_TriggerEdgePolarity.GetValueOrDefault() : TRIGGER_POLARITY.RISING);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = this.TriggerEdgePolaritySupported;

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "TriggerEdgePolarity Not Supported");
                }
                else if ((value != TRIGGER_POLARITY.RISING) && (value != TRIGGER_POLARITY.FALLING))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("TriggerEdgePolarity - Invalid Value: {0}", value.ToString()));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_TriggerEdgePolarity = null;
                        this.setValue(PROP_NAMES.TRIGGEREDGEPOLARITY, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.TRIGGEREDGEPOLARITY);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cached trigger edge polarity values
        /// </summary>
        protected void resetTriggerEdgePolarityCache()
        {
            lock (m_cacheLock)
            {
                m_TriggerEdgePolarity = null;
                m_TriggerEdgePolaritySupported = null;
            }
        }
        #endregion TriggerEdgePolarity
        #endregion TriggerEdgePolarity

        #region Pulse Repetition frequency
        #region PulseRepetitionFrequencySupported
        /// <summary>
        /// This is the getter method to report PRF supported or not
        /// </summary>
        /// <remarks>
        /// This is a Direct Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulseRepetitionFrequencySupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseRepetitionFrequencySupported.HasValue))
                    {
                        m_PulseRepetitionFrequencySupported = Convert.ToBoolean(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_PulseRepetitionFrequencySupported.HasValue ? m_PulseRepetitionFrequencySupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion PulseRepetitionFrequencySupported

        #region PulseRepetitionFrequency
        /// <summary>
        /// This is the getter/setter to get or set the pulse repetition frequency value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current pulse repetition frequency</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_HERTZ)]
        public virtual double PulseRepetitionFrequency
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_PulseRepetitionFrequency.HasValue))
                    {
                        m_PulseRepetitionFrequency = Convert.ToDouble(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_PulseRepetitionFrequency.HasValue ? m_PulseRepetitionFrequency.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
            set
            {
                // The range is checked against the current Min and Max. With caching off, each set
                // costs two extra instrument reads.
                if ((value < PulseRepetitionFrequencyMin) || (value > PulseRepetitionFrequencyMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("PulseRepetitionFrequency - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_PulseRepetitionFrequency = null;
                        m_PulseRepetitionFrequencyIndex = null;

                        this.setValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.PULSEREPETITIONFREQUENCY);
                        notifyStatusChange(PROP_NAMES.PULSEREPETITIONFREQUENCY+PROP_NAMES.INDEX);
                        // The repetition rate feeds into energy per pulse, so that derived value
                        // is also announced.
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }
        #endregion PulseRepetitionFrequency

        #region PulseRepetitionFrequencyMin
        /// <summary>
        /// This is the getter method for minimum PRF value
        /// </summary>
        /// <remarks>
        /// This is a Minimum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.MIN, Units=PROPERTY_UNITS.UNIT_HERTZ)]
        public virtual double PulseRepetitionFrequencyMin
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseRepetitionFrequencyMin.HasValue))
                    {
                        m_PulseRepetitionFrequencyMin = Convert.ToDouble(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.MIN));
                    }

                    retVal = (m_PulseRepetitionFrequencyMin.HasValue ? m_PulseRepetitionFrequencyMin.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion PulseRepetitionFrequencyMin

        #region PulseRepetitionFrequenceMax
        /// <summary>
        /// This is the getter method for maximum PRF value
        /// </summary>
        /// <remarks>
        /// This is a Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.MAX, Units=PROPERTY_UNITS.UNIT_HERTZ)]
        public virtual double PulseRepetitionFrequencyMax
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseRepetitionFrequencyMax.HasValue))
                    {
                        m_PulseRepetitionFrequencyMax = Convert.ToDouble(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.MAX));
                    }

                    retVal = (m_PulseRepetitionFrequencyMax.HasValue ? m_PulseRepetitionFrequencyMax.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion PulseRepetitionFrequencyMax

        #region PulseRepetitionFrequencyNumerator
        /// <summary>
        /// This is the getter method for PRF numerator value
        /// </summary>
        /// <remarks>
        /// This is a PRF Numerator Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.NUMERATOR)]
        public virtual int PulseRepetitionFrequencyNumerator
        {
            get
            {
                int retVal = 0;

                lock (m_cacheLock)
                { 
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseRepetitionFrequencyNumerator.HasValue))
                    {
                        // The numerator is cached together with the limits, so it is treated as
                        // fixed for the device until the cache is cleared.
                        m_PulseRepetitionFrequencyNumerator = Convert.ToInt32(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.NUMERATOR));
                    }

                    retVal = (m_PulseRepetitionFrequencyNumerator.HasValue ? m_PulseRepetitionFrequencyNumerator.GetValueOrDefault() : 0);
                }
                return (retVal);
            }
        }
        #endregion PulseRepetitionFrequencyNumerator

        #region PulseRepetitionFrequencyIndexSupported
        /// <summary>
        /// This is the getter method to report whether the PRF Index is supported or not 
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool PulseRepetitionFrequencyIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseRepetitionFrequencyIndexSupported.HasValue))
                    {
                        m_PulseRepetitionFrequencyIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEXSUPPORTED)));
                    }

                    retVal = (m_PulseRepetitionFrequencyIndexSupported.HasValue ? m_PulseRepetitionFrequencyIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion PulseRepetitionFrequencyIndexSupported

        #region PulseRepetitionFrequencyIndex
        /// <summary>
        /// This is the getter/setter to get or set the PRF Index. 
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current PRF index</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEX)]
        public virtual int PulseRepetitionFrequencyIndex
        {
            get
            {
                int retVal = -1;
                if (this.PulseRepetitionFrequencyIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode != CacheMode.ALL) || (!m_PulseRepetitionFrequencyIndex.HasValue))
                        {
                            m_PulseRepetitionFrequencyIndex = Convert.ToInt32(this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_PulseRepetitionFrequencyIndex.HasValue ? m_PulseRepetitionFrequencyIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!this.PulseRepetitionFrequencyIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "PulseRepetitionFrequencyIndex Not Supported");
                }
                else if ((value < 0) || (value > PulseRepetitionFrequencyIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("PulseRepetitionFrequencyIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // The direct and index rate fields are cleared together, because one
                        // hardware setting backs both.
                        m_PulseRepetitionFrequency = null;
                        m_PulseRepetitionFrequencyIndex = null;
                        this.setValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.PULSEREPETITIONFREQUENCY + PROP_NAMES.INDEX);
                        notifyStatusChange(PROP_NAMES.PULSEREPETITIONFREQUENCY);
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }
        #endregion PulseRepetitionFrequencyIndex

        #region PulseRepetitionFrequencyIndexMax
        /// <summary>
        /// This is the getter to get the maximum value of PRF Index
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEXMAX)]
        public virtual int PulseRepetitionFrequencyIndexMax
        {
            get
            {
                double[] values = PulseRepetitionFrequencyValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion PulseRepetitionFrequencyIndexMax

        #region PulseRepetitionFrequencyValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>List of possible all PRF Values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_HERTZ)]
        public virtual double[] PulseRepetitionFrequencyValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_PulseRepetitionFrequencyIndexValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.PULSEREPETITIONFREQUENCY, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_PulseRepetitionFrequencyIndexValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_PulseRepetitionFrequencyIndexValues != null) ? m_PulseRepetitionFrequencyIndexValues : new double[0];
                    }
                }
                return (retVal);
            }
        }
        /// <summary>
        /// Resets the cached pulse repetition frequency values
        /// </summary>
        protected void resetPulseRepetitionFreqencyCache()
        {
            lock (m_cacheLock)
            {
                m_PulseRepetitionFrequencySupported = null;
                m_PulseRepetitionFrequency = null;
                m_PulseRepetitionFrequencyIndex = null;
                m_PulseRepetitionFrequencyMin = null;
                m_PulseRepetitionFrequencyMax = null;
                m_PulseRepetitionFrequencyNumerator = null;
                m_PulseRepetitionFrequencyIndexSupported = null;
                m_PulseRepetitionFrequencyIndexValues = null;
            }
        }
        #endregion PulseRepetitionFrequencyValues
        #endregion Pulse Repetition frequency

        #region HV Supply
        #region HVSupplySupported
        /// <summary>
        /// This is the getter method to report whether the HV Supply is supported or not 
        /// </summary>
        /// <remarks>
        /// This is a Direct Support Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool HVSupplySupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HVSupplySupported.HasValue))
                    {
                        m_HVSupplySupported = Convert.ToBoolean(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_HVSupplySupported.HasValue ? m_HVSupplySupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion HVSupplySupported

        #region HVSupply
        /// <summary>
        /// This is the getter/setter to get or to perform the action on HV Supply value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current HV supply value</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_VOLTS)]
        public virtual double HVSupply
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_HVSupply.HasValue))
                    {
                        m_HVSupply = Convert.ToDouble(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_HVSupply.HasValue ? m_HVSupply.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
            set
            {
                // Unlike Gain, HV supply checks support before checking the range.
                if (!HVSupplySupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "HVSupply Not Supported");
                }
                if ((value < HVSupplyMin) || (value > HVSupplyMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("HVSupply - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // The supply voltage affects energy per pulse, so the direct value, the
                        // index and the energy are all invalidated or announced.
                        m_HVSupply = null;
                        m_HVSupplyIndex = null;
                        this.setValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.HVSUPPLY);
                        notifyStatusChange(PROP_NAMES.HVSUPPLY+PROP_NAMES.INDEX);
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }
        #endregion HVSupply

        #region HVSupplyMin
        /// <summary>
        /// This is the getter method to get minimum value of HV supply
        /// </summary>
        /// <remarks>
        /// This is an Minimum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting
        /// </remarks>
        /// <value>Minimum HV Supply</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.MIN, Units=PROPERTY_UNITS.UNIT_VOLTS)]
        public virtual double HVSupplyMin
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HVSupplyMin.HasValue))
                    {
                        m_HVSupplyMin = Convert.ToDouble(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.MIN));
                    }

                    retVal = (m_HVSupplyMin.HasValue ? m_HVSupplyMin.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion HVSupplyMin

        #region HVSupplyMax
        /// <summary>
        /// This is the getter method to get maximum value of HV supply
        /// </summary>
        /// <remarks>
        /// This is an Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting
        /// </remarks>
        /// <value>Maximum HV Supply</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.MAX, Units=PROPERTY_UNITS.UNIT_VOLTS)]
        public virtual double HVSupplyMax
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HVSupplyMax.HasValue))
                    {
                        m_HVSupplyMax = Convert.ToDouble(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.MAX));
                    }

                    retVal = (m_HVSupplyMax.HasValue ? m_HVSupplyMax.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }
        }
        #endregion HVSupplyMax

        #region HVSupplyIndexSupported
        /// <summary>
        /// This is the getter method to report whether the HV supply index setting is supported or not.
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting HV supply Index.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool HVSupplyIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HVSupplyIndexSupported.HasValue))
                    {
                        m_HVSupplyIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEXSUPPORTED)));
                    }   

                    retVal = (m_HVSupplyIndexSupported.HasValue ? m_HVSupplyIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion HVSupplyIndexSupported

        #region HVSupplyIndex
        /// <summary>
        /// This is the getter/setter to get or to perform the action on HV Supply index 
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write property (<see cref="ValroLio.PulserSetting"/>).
        /// </remarks>
        /// <value>Gets and Sets the corresponding index from the list</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEX)]
        public virtual int HVSupplyIndex
        {
            get
            {
                int retVal = -1;
                if (this.HVSupplyIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode != CacheMode.ALL) || (!m_HVSupplyIndex.HasValue))
                        {
                            m_HVSupplyIndex = Convert.ToInt32(this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_HVSupplyIndex.HasValue ? m_HVSupplyIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!this.HVSupplyIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "HVSupplyIndex Not Supported");
                }
                else if ((value < 0) || (value > HVSupplyIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("HVSupplyIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_HVSupply = null;
                        m_HVSupplyIndex = null;
                        // Both forms of the supply setting are cleared before the write, so a read
                        // afterwards fetches the value the device accepted.
                        this.setValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.HVSUPPLY + PROP_NAMES.INDEX);
                        notifyStatusChange(PROP_NAMES.HVSUPPLY);
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }
        #endregion HVSupplyIndex

        #region HVSupplyIndexMax
        /// <summary>
        /// This is the getter method to get maximum index value for HV supply
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting HV supply values
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEXMAX)]
        public virtual int HVSupplyIndexMax
        {
            get
            {
                double[] values = HVSupplyValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion HVSupplyIndexMax

        #region HVSupplyValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices for HV supply
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting HV supply values
        /// </remarks>
        /// <value>List of possible all HV Supply values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_VOLTS)]
        public virtual double[] HVSupplyValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_HVSupplyValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.HVSUPPLY, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_HVSupplyValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_HVSupplyValues != null) ? m_HVSupplyValues : new double[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached HV supply values
        /// </summary>
        protected void resetHVSupplyCache()
        {
            lock (m_cacheLock)
            {
                m_HVSupply = null;
                m_HVSupplyIndex = null;
                m_HVSupplyMin = null;
                m_HVSupplyMax = null;
                m_HVSupplySupported = null;
                m_HVSupplyIndexSupported = null;
                m_HVSupplyValues = null;
            }
        }
        #endregion HVSupplyValues
        #endregion HV Supply

        #region Damping
        #region DampingIndexSupported
        /// <summary>
        /// This is the getter method to report whether the damping setting supported or not.
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.DAMPING, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool DampingIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_DampingIndexSupported.HasValue))
                    {
                        m_DampingIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.DAMPING, PulserPropertyRole.INDEXSUPPORTED)));
                    }

                    retVal = (m_DampingIndexSupported.HasValue ? m_DampingIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion DampingIndexSupported

        #region DampingIndex
        /// <summary>
        /// This is the getter/setter to get/set the receiver damping index value.
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current damping index</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.DAMPING, PulserPropertyRole.INDEX)]
        public virtual int DampingIndex
        {
            get
            {
                int retVal = -1;
                if (DampingIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode != CacheMode.ALL) || (!m_DampingIndex.HasValue))
                        {
                            m_DampingIndex = Convert.ToInt32(this.getValue(PROP_NAMES.DAMPING, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_DampingIndex.HasValue ? m_DampingIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!DampingIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "DampingIndex Not Supported");
                }
                else if ((value < 0) || (value > DampingIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("DampingIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_DampingIndex = null;
                        this.setValue(PROP_NAMES.DAMPING, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.DAMPING + PROP_NAMES.INDEX);
                    }
                }
            }
        }
        #endregion DampingIndex

        #region DampingIndexMax
        /// <summary>
        /// This is the getter to get the maximum value of damping index 
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.DAMPING, PulserPropertyRole.INDEXMAX)]
        public virtual int DampingIndexMax
        {
            get
            {
                double[] values = DampingValues;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion DampingIndexMax

        #region DampingValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>List of all possible Damping values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.DAMPING, PulserPropertyRole.INDEXVALUES, Units=PROPERTY_UNITS.UNIT_OHMS)]
        public virtual double[] DampingValues
        {
            get
            {
                Object tempVals = null;
                double[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_DampingValues == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.DAMPING, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(Double)))
                        {
                            m_DampingValues = (double[])tempVals;
                        }
                    }
                    {
                        retVal = (m_DampingValues != null) ? m_DampingValues : new double[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached damping values
        /// </summary>
        protected void resetDampingCache()
        {
            lock (m_cacheLock)
            {
                m_DampingIndex = null;
                m_DampingIndexSupported = null;
                m_DampingValues = null;
            }
        }
        #endregion DampingValues
        #endregion Damping

        #region Pulse Energy
        #region PulseEnergyIndexSupported
        /// <summary>
        /// This is the getter method to report whether pulse energy setting supported or not.
        /// </summary>
        /// <remarks>
        /// This is an Index Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEXSUPPORTED)]
        public virtual bool PulseEnergyIndexSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulseEnergyIndexSupported.HasValue))
                    {
                        m_PulseEnergyIndexSupported = (Convert.ToBoolean(this.getValue(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEXSUPPORTED)));
                    }

                    retVal = (m_PulseEnergyIndexSupported.HasValue ? m_PulseEnergyIndexSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion PulseEnergyIndexSupported

        #region PulseEnergyIndex
        /// <summary>
        /// This is the getter/setter to get the pulse energy index value.
        /// </summary>
        /// <remarks>
        /// This is an Index Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting.
        /// </remarks>
        /// <value>Current Pulse Energy Index</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEX)]
        public virtual int PulseEnergyIndex
        {
            get
            {
                int retVal = -1;
                if (this.PulseEnergyIndexSupported)
                {
                    lock (m_cacheLock)
                    {
                        if ((m_cacheMode != CacheMode.ALL) || (!m_PulseEnergyIndex.HasValue))
                        {
                            m_PulseEnergyIndex = Convert.ToInt32(this.getValue(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEX));
                        }

                        retVal = (m_PulseEnergyIndex.HasValue ? m_PulseEnergyIndex.GetValueOrDefault() : 0);
                    }
                }
                return (retVal);
            }
            set
            {
                if (!this.PulseEnergyIndexSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "PulseEnergyIndex Not Supported");
                }
                else if ((value < 0) || (value > PulseEnergyIndexMax))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("PulseEnergyIndex - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_PulseEnergyIndex = null;
                        // Changing the pulse energy index changes energy per pulse, so that value
                        // is notified as well.
                        this.setValue(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEX, value);
                        notifyStatusChange(PROP_NAMES.PULSEENERGY + PROP_NAMES.INDEX);
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }
        #endregion PulseEnergyIndex

        #region PulseEnergyIndexMax
        /// <summary>
        /// This is the getter to get maximum value for Pulse energy index 
        /// </summary>
        /// <remarks>
        /// This is an Index Maximum Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting for Pulse energy index values
        /// </remarks>
        /// <value>Max Index</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEXMAX)]
        public virtual int PulseEnergyIndexMax
        {
            get
            {
                string[] values = this.PulseEnergyValueNames;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }
        #endregion PulseEnergyIndexMax

        #region PulseEnergyValues
        /// <summary>
        /// This is the getter to get set of possible values at corresponding indices for pulse energy
        /// </summary>
        /// <remarks>
        /// This is an Index Values Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Index setting for Pulse energy index values
        /// </remarks>
        /// <value>List of all possible Pulse energy values</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEXVALUES)]
        public virtual string[] PulseEnergyValueNames
        {
            get
            {
                Object tempVals = null;
                string[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_PulseEnergyValueNames == null))
                    {
                        tempVals = this.getValue(PROP_NAMES.PULSEENERGY, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(string)))
                        {
                            m_PulseEnergyValueNames = (string[])tempVals;
                        }
                    }
                    {
                        retVal = (m_PulseEnergyValueNames != null) ? m_PulseEnergyValueNames : new string[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// The index view of trigger source shares the m_TriggerSource cache and the TRIGGERSOURCE
        /// instrument setting with the TriggerSource property. Writing either one clears the
        /// other's cached value.
        /// </summary>
        [PulserSetting(PROP_NAMES.PULSERTRIGGERSOURCE, PulserPropertyRole.INDEX)]
        public virtual int PulserTriggerSourceIndex
        {
            get
            {
                TRIGGER_SOURCE retVal = TRIGGER_SOURCE.EXTERNAL;
                Object tempVal;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_TriggerSource.HasValue))
                    {
                        tempVal = this.getValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.DIRECT);
                        // The instrument must return a boxed TRIGGER_SOURCE or its exact
                        // underlying type for this unboxing cast to succeed.
                        m_TriggerSource = (TRIGGER_SOURCE)tempVal;
                    }

                    retVal = (m_TriggerSource.HasValue ? (TRIGGER_SOURCE)m_TriggerSource.GetValueOrDefault() : TRIGGER_SOURCE.EXTERNAL);
                }
                return ((int)retVal);
            }
            set
            {
                bool valueSupported = false;

                // The index is compared against the enum's integer values. Any integer outside the
                // three known sources is rejected.
                if (value == (int)TRIGGER_SOURCE.EXTERNAL)
                {
                    valueSupported = this.TriggerSourceExternalSupported;
                }
                else if (value == (int)TRIGGER_SOURCE.INTERNAL)
                {
                    valueSupported = this.TriggerSourceInternalSupported;
                }
                else if (value == (int)TRIGGER_SOURCE.SLAVE)
                {
                    valueSupported = this.TriggerSourceSlaveSupported;
                }

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("PulserTriggerSource - Invalid Value: {0}", value));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_TriggerSource = null;
                        // The raw integer is written, while TriggerSource writes the enum. The
                        // subclass receives either type for the same setting.
                        this.setValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.PULSERTRIGGERSOURCE+PROP_NAMES.INDEX);
                        // Changing the trigger source can start or stop pulsing, so the pulsing
                        // status is announced too.
                        notifyStatusChange(PROP_NAMES.PULSERISPULSING);
                    }
                }
            }
        }

        [PulserSetting(PROP_NAMES.PULSERTRIGGERSOURCE, PulserPropertyRole.INDEXMAX)]
        public virtual int PulserTriggerSourceIndexMax
        {
            get
            {
                string[] values = this.PulserTriggerSourceValueNames;
                return ((values == null) ? (-1) : values.Length - 1);
            }
        }

        [PulserSetting(PROP_NAMES.PULSERTRIGGERSOURCE, PulserPropertyRole.INDEXVALUES)]
        public virtual string[] PulserTriggerSourceValueNames
        {
            get
            {
                Object tempVals = null;
                string[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_PulserTriggerSourceValueNames == null))
                    {
                        // The value names are read under the PULSERTRIGGERSOURCE name, while the
                        // value itself lives under TRIGGERSOURCE.
                        tempVals = this.getValue(PROP_NAMES.PULSERTRIGGERSOURCE, PulserPropertyRole.INDEXVALUES);
                        if (tempVals.GetType().IsArray && (tempVals.GetType().GetElementType() == typeof(string)))
                        {
                            m_PulserTriggerSourceValueNames = (string[])tempVals;
                        }
                    }
                    {
                        retVal = (m_PulserTriggerSourceValueNames != null) ? m_PulserTriggerSourceValueNames : new string[0];
                    }
                }
                return (retVal);
            }
        }
        /// <summary>
        /// Resets the cached pulse energy values
        /// </summary>
        protected void resetPulseEnergyCache()
        {
            lock (m_cacheLock)
            {
                m_PulseEnergyIndexSupported = null;
                m_PulseEnergyIndex = null;
                m_PulseEnergyValueNames = null;
            }
        }
        #endregion PulseEnergyValues
        #endregion Pulse Energy

        #region Trigger Enable
        /// <summary>
        /// This is the getter/setter to get or set the enable trigger value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>).
        /// This setting is volatile, NO Caching is performed regardless of cache setting.
        /// </remarks>
        /// <value>Current enable trigger value</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGERENABLE, PulserPropertyRole.DIRECT, IsVolatile=true)]
        public virtual bool TriggerEnable
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    // Volatile: read on every call, whatever the cache mode. The lock still
                    // serialises it with other instrument access.
                    retVal = Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGERENABLE, PulserPropertyRole.DIRECT));
                }
                return (retVal);
            }
            set
            {
                lock (m_cacheLock)
                {
                    this.setValue(PROP_NAMES.TRIGGERENABLE, PulserPropertyRole.DIRECT, value);
                    // Enabling or disabling the trigger also changes the pulsing state, so both
                    // are announced.
                    notifyStatusChange(PROP_NAMES.TRIGGERENABLE);
                    notifyStatusChange(PROP_NAMES.PULSERISPULSING);
                }
            }
        }
        #endregion Trigger Enable
      
        #region Trigger Source
        /// <summary>
        /// This is the getter method to get whether EXTERNAL trigger source supported or not.
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=0)]
        public virtual bool TriggerSourceExternalSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_TriggerSourceExternalSupported.HasValue))
                    {
                        m_TriggerSourceExternalSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.
                            SPECIFICVALUESUPPORTED, 0));
                    }

                    // As with ECHO, EXTERNAL is the only source assumed to be available when
                    // nothing is cached.
                    retVal = (m_TriggerSourceExternalSupported.HasValue ? m_TriggerSourceExternalSupported.GetValueOrDefault() : true);
                }
                return (retVal);
            }
        }

        /// <summary>
        /// This is the getter method to get whether Internal trigger source supported or not.
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=1)]
        public virtual bool TriggerSourceInternalSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_TriggerSourceInternalSupported.HasValue))
                    {
                        m_TriggerSourceInternalSupported =
                            Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.SPECIFICVALUESUPPORTED, 1));
                    }

                    retVal = (m_TriggerSourceInternalSupported.HasValue ? m_TriggerSourceInternalSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        /// <summary>
        /// This is the getter method to get whether Slave trigger source supported or not.
        /// </summary>
        /// <remarks>
        /// This is a Specific Value Supported (SVS) Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue=2)]
        public virtual bool TriggerSourceSlaveSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_TriggerSourceSlaveSupported.HasValue))
                    {
                        m_TriggerSourceSlaveSupported =
                            Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.SPECIFICVALUESUPPORTED, 2));
                    }

                    retVal = (m_TriggerSourceSlaveSupported.HasValue ? m_TriggerSourceSlaveSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }

        /// <summary>
        /// This is the getter/setter to get or set the trigger source 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current Trigger Source</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.DIRECT)]
        public virtual TRIGGER_SOURCE TriggerSource
        {
            get
            {
                TRIGGER_SOURCE retVal = TRIGGER_SOURCE.EXTERNAL;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_TriggerSource.HasValue))
                    {
                        // Same unboxing rule as the index view. A reply of a different integer
                        // type throws.
                        m_TriggerSource = (TRIGGER_SOURCE)(this.getValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_TriggerSource.HasValue ? (TRIGGER_SOURCE)m_TriggerSource.GetValueOrDefault() : TRIGGER_SOURCE.EXTERNAL);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = false;

                if (value == TRIGGER_SOURCE.EXTERNAL)
                {
                    valueSupported = this.TriggerSourceExternalSupported;
                }
                else if (value == TRIGGER_SOURCE.INTERNAL)
                {
                    valueSupported = this.TriggerSourceInternalSupported;
                }
                else if (value == TRIGGER_SOURCE.SLAVE)
                {
                    valueSupported = this.TriggerSourceSlaveSupported;
                }

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("TriggerSource - Invalid Value: {0}", value.ToString()));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        // Clearing this field also invalidates the cached
                        // PulserTriggerSourceIndex, which reads the same field.
                        m_TriggerSource = null;
                        this.setValue(PROP_NAMES.TRIGGERSOURCE, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.TRIGGERSOURCE);
                        notifyStatusChange(PROP_NAMES.PULSERISPULSING);
                    }
                }
            }
        }
        #endregion Trigger Source

        #endregion N600

        #region Unit Serial Number and Model Name
        #region UnitSerialNumSupported
        /// <summary>
        /// These fixed "unsupported" flags keep the settings list from offering the matching direct
        /// properties unless a subclass overrides them.
        /// </summary>
        [PulserSetting(PROP_NAMES.UNITSERIALNUM, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool UnitSerialNumSupported
        {
            get
            {
                // The identification and OEM members below are fixed defaults for subclasses to
                // override. Their setters ignore the value.
                return (false);
            }

        }
        #endregion UnitSerialNumSupported

        #region UnitModelNameSupported
        [PulserSetting(PROP_NAMES.UNITMODELNAME, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool UnitModelNameSupported
        {
            get
            {
                return (false);
            }

        }
        #endregion UnitModelNameSupported

        #region ReceiverOEMDataSupported
        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverOEMDataSupported
        {
            get
            {
                return (false);
            }

        }
        #endregion ReceiverOEMDataSupported

        #region PulserOEMDataSupported
        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserOEMDataSupported
        {
            get
            {
                return (false);
            }

        }
        #endregion PulserOEMDataSupported
        #region UnitSerialNum
        [PulserSetting(PROP_NAMES.UNITSERIALNUM, PulserPropertyRole.DIRECT)]
        public virtual string UnitSerialNum
        {
            get
            {
                return (String.Empty);
            }
            set
            {
            }
        }
        #endregion UnitSerialNum

        #region UnitModelName
        [PulserSetting(PROP_NAMES.UNITMODELNAME, PulserPropertyRole.DIRECT)]
        public virtual string UnitModelName
        {
            get
            {
                return (String.Empty);
            }
            set
            {
            }
        }
        #endregion UnitModelName
        #endregion Unit Serial Number and Model Name

        #region Pulser Presence and Max PRFs
        #region IsPulserPresentSupported
        [PulserSetting(PROP_NAMES.ISPULSERPRESENT, PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty=false)]
        public virtual bool IsPulserPresentSupported
        {
            get
            {
                // The base class reports a pulser as always present. Subclasses that can detect a
                // missing pulser override this.
                return (true);
            }

        }
        #endregion IsPulserPresentSupported

        #region IsPulserPresent
        [PulserSetting(PROP_NAMES.ISPULSERPRESENT, PulserPropertyRole.DIRECT, IsFactoryProperty=false)]
        public virtual bool IsPulserPresent
        {
            get
            {
                return (true);
            }
        }
        #endregion IsPulserPresent

        #region PulserMaxPRFsSupported
        [PulserSetting(PROP_NAMES.PULSERMAXPRFS, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserMaxPRFsSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion PulserMaxPRFsSupported

        #region PulserMaxPRFs
        [PulserSetting(PROP_NAMES.PULSERMAXPRFS, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_HERTZ)]
        public virtual double[] PulserMaxPRFs
        {
            get
            {
                return (new double[0]);
            }
        }
        #endregion PulserMaxPRFs
        #endregion Pulser Presence and Max PRFs

        #region Energy Capacitor
        #region PulserEnergyCapacitorValuesSupported
        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserEnergyCapacitorValuesSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion PulserEnergyCapacitorValuesSupported

        #region PulserEnergyCapacitorValues
        [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
        public virtual double[] PulserEnergyCapacitorValues
        {
            get
            {
                return (new double[0]);
            }
        }
        #endregion PulserEnergyCapacitorValues
        #endregion  Energy Capacitor

        #region HV Measurement
        #region HVMeasurementSupported
        [PulserSetting(PROP_NAMES.HVMEASUREMENT, PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty=false)]
        public virtual bool HVMeasurementSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion HVMeasurementSupported

        #region HVMeasurement
        [PulserSetting(PROP_NAMES.HVMEASUREMENT, PulserPropertyRole.DIRECT, IsFactoryProperty=false)]
        public virtual double HVMeasurement
        {
            get
            {
                return (0.0);
            }
        }
        #endregion HVMeasurement
        #endregion HV Measurement

        #region Receiver Supply voltages
        [PulserSetting(PROP_NAMES.RECEIVERSUPPLYVOLTAGES, PulserPropertyRole.DIRECT)]
        public virtual String[] ReceiverSupplyVoltages
        {
            get
            {
                return (new String[0]);
            }
            
        }

        #region ReceiverSupplyVoltagesSupported
        [PulserSetting(PROP_NAMES.RECEIVERSUPPLYVOLTAGES, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverSupplyVoltagesSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion ReceiverSupplyVoltagesSupported
        #endregion Receiver Supply voltages

        #region User OEM Data
        #region ReceiverOEMData
        [PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECT)]
        public virtual byte[] ReceiverOEMData
        {
            get
            {
                // A fresh 8-byte zero array is returned on each call, so callers may change it
                // without affecting later reads.
                return (new byte[8]);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion ReceiverOEMData

        #region PulserOEMData
        [PulserSetting("PulserOEMData", PulserPropertyRole.DIRECT)]
        public virtual byte[] PulserOEMData
        {
            get
            {
                return (new byte[8]);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion PulserOEMData
        #endregion User OEM Data

        #region Identification
        #region ReceiverModelNameSupported
        [PulserSetting(PROP_NAMES.RECEIVERMODELNAME, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverModelNameSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion ReceiverModelNameSupported

        #region ReceiverModelName
        [PulserSetting(PROP_NAMES.RECEIVERMODELNAME, PulserPropertyRole.DIRECT)]
        public virtual String ReceiverModelName
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion ReceiverModelName

        #region PulserModelNameSupported
        [PulserSetting(PROP_NAMES.PULSERMODELNAME, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserModelNameSupported
        {
            get
            {
                return (false);
            }
         
        }
        #endregion PulserModelNameSupported

        #region PulserModelName
        [PulserSetting(PROP_NAMES.PULSERMODELNAME, PulserPropertyRole.DIRECT)]
        public virtual String PulserModelName
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion PulserModelName

        #region ReceiverSerialNum
        [PulserSetting(PROP_NAMES.RECEIVERSERIALNUM, PulserPropertyRole.DIRECT)]
        public virtual String ReceiverSerialNum
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }

        #region ReceiverSerialNumSupported
        [PulserSetting(PROP_NAMES.RECEIVERSERIALNUM, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverSerialNumSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion ReceiverSerialNumSupported
        #endregion ReceiverSerialNum

        #region PulserSerialNum
        [PulserSetting(PROP_NAMES.PULSERSERIALNUM, PulserPropertyRole.DIRECT)]
        public virtual String PulserSerialNum
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }
        #region PulserSerialNumSupported
        [PulserSetting(PROP_NAMES.PULSERSERIALNUM, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserSerialNumSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion PulserSerialNumSupported
        #endregion PulserSerialNum

        #region ReceiverHWRevSupported
        [PulserSetting(PROP_NAMES.RECEIVERHWREV, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverHWRevSupported
        {
            get
            {
                return (false);
            }
        }
        #endregion ReceiverHWRevSupported

        #region ReceiverHWRev
        [PulserSetting(PROP_NAMES.RECEIVERHWREV, PulserPropertyRole.DIRECT)]
        public virtual String ReceiverHWRev
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion ReceiverHWRev

        #region PulserHWRevSupported
        [PulserSetting(PROP_NAMES.PULSERHWREV, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserHWRevSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion PulserHWRevSupported

        #region PulserHWRev
        [PulserSetting(PROP_NAMES.PULSERHWREV, PulserPropertyRole.DIRECT)]
        public virtual String PulserHWRev
        {
            get
            {
                return (String.Empty);
            }
            set
            {
                // Unsupported operation
            }
        }
        #endregion PulserHWRev

        #region ReceiverFirmwareVerSupported
        [PulserSetting(PROP_NAMES.RECEIVERFIRMWAREVER, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool ReceiverFirmwareVerSupported
        {
            get
            {
                return (false);
            }
        }
        #endregion ReceiverFirmwareVerSupported

        #region ReceiverFirmwareVer
        [PulserSetting(PROP_NAMES.RECEIVERFIRMWAREVER, PulserPropertyRole.DIRECT)]
        public virtual String ReceiverFirmwareVer
        {
            get
            {
                return (String.Empty);
            }
        }
        #endregion ReceiverFirmwareVer

        #region PulserFirmwareVerSupported
        [PulserSetting(PROP_NAMES.PULSERFIRMWAREVER, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserFirmwareVerSupported
        {
            get
            {
                return (false);
            }
            
        }
        #endregion PulserFirmwareVerSupported

        #region PulserFirmwareVer
        [PulserSetting(PROP_NAMES.PULSERFIRMWAREVER, PulserPropertyRole.DIRECT)]
        public virtual String PulserFirmwareVer
        {
            get
            {
                return (String.Empty);
            }
        }
        #endregion PulserFirmwareVer
        #endregion Identification

        #region resetTriggerSourceCache
        /// <summary>
        /// Resets the cached trigger source values
        /// </summary>
        protected void resetTriggerSourceCache()
        {
            lock (m_cacheLock)
            {
                m_TriggerSource = null;

                m_TriggerSourceExternalSupported = null;
                m_TriggerSourceInternalSupported = null;
                m_TriggerSourceSlaveSupported = null;
            }
        }
        #endregion resetTriggerSourceCache

        #region  MaxFrequency
        [PulserSetting(PROP_NAMES.MAXFREQUENCY, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public virtual double MaxFrequency
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    // The maximum frequency is treated as a device constant. It is cleared only
                    // with the pulser info group.
                    if ((m_cacheMode == CacheMode.NONE) || (!m_MaxFrequency.HasValue))
                    {
                        m_MaxFrequency = System.Convert.ToDouble(this.getValue(PROP_NAMES.MAXFREQUENCY, PulserPropertyRole.DIRECT));
                    }

                    retVal = (m_MaxFrequency.HasValue ? m_MaxFrequency.GetValueOrDefault() : 0.0);
                }
                return (retVal);
            }

        }
        #endregion Max Frequency

        #region TriggerImpedance
        #region TriggerImpedanceSupported
        [PulserSetting(PROP_NAMES.TRIGGERIMPEDANCE, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool TriggerImpedanceSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_TriggerImpedanceSupported.HasValue))
                    {
                        m_TriggerImpedanceSupported = System.Convert.ToBoolean(this.getValue(PROP_NAMES.TRIGGERIMPEDANCE, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_TriggerImpedanceSupported.HasValue ? m_TriggerImpedanceSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }

        }
        #endregion TriggerImpedanceSupported
        [PulserSetting(PROP_NAMES.TRIGGERIMPEDANCE, PulserPropertyRole.DIRECT, Units=PROPERTY_UNITS.UNIT_OHMS)]
        public virtual TRIGGER_IMPEDANCE TriggerImpedance
        {
            get
            {
                TRIGGER_IMPEDANCE retVal = TRIGGER_IMPEDANCE.LOW_Z;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_TriggerImpedance.HasValue))
                    {
                        // Same unboxing rule as the other enum getters.
                        m_TriggerImpedance = (TRIGGER_IMPEDANCE)this.getValue(PROP_NAMES.TRIGGERIMPEDANCE, PulserPropertyRole.DIRECT);
                    }

                    retVal = (m_TriggerImpedance.HasValue ? (TRIGGER_IMPEDANCE)m_TriggerImpedance.GetValueOrDefault() : TRIGGER_IMPEDANCE.LOW_Z);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = this.TriggerImpedanceSupported;

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "TriggerImpedance Not Supported");
                }
                else if (value != TRIGGER_IMPEDANCE.LOW_Z && value != TRIGGER_IMPEDANCE.HIGH_Z)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("TriggerImpedance - Invalid Value: {0}", value.ToString()));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_TriggerImpedance = null;
                        this.setValue(PROP_NAMES.TRIGGERIMPEDANCE, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.TRIGGERIMPEDANCE);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cached trigger impedance values
        /// </summary>
        protected void resetTriggerImpedanceCache()
        {
            lock (m_cacheLock)
            {
                m_TriggerImpedance = null;
                m_TriggerImpedanceSupported = null;
            }
        }
        #endregion TriggerImpedance

        #region PulserImpedance
        #region PulserImpedanceSupported
        [PulserSetting(PROP_NAMES.PULSERIMPEDANCE, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserImpedanceSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulserImpedanceSupported.HasValue))
                    {
                        m_PulserImpedanceSupported = System.Convert.ToBoolean(this.getValue(PROP_NAMES.PULSERIMPEDANCE, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_PulserImpedanceSupported.HasValue ? m_PulserImpedanceSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }

        }
        #endregion PulserImpedanceSupported
        [PulserSetting(PROP_NAMES.PULSERIMPEDANCE, PulserPropertyRole.DIRECT)]
        public virtual PULSER_IMPEDANCE PulserImpedance
        {
            get
            {
                PULSER_IMPEDANCE retVal = PULSER_IMPEDANCE.LOW_Z;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_PulserImpedance.HasValue))
                    {
                        m_PulserImpedance = (PULSER_IMPEDANCE)this.getValue(PROP_NAMES.PULSERIMPEDANCE, PulserPropertyRole.DIRECT);
                    }

                    retVal = (m_PulserImpedance.HasValue ? (PULSER_IMPEDANCE)m_PulserImpedance.GetValueOrDefault() :PULSER_IMPEDANCE.LOW_Z);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = this.PulserImpedanceSupported;

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "PulserImpedance Not Supported");
                }
                else if ((PULSER_IMPEDANCE.LOW_Z != value) && (PULSER_IMPEDANCE.HIGH_Z != value))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, 
                        String.Format("PulserImpedance - Invalid Value: {0}", value.ToString()));
                }
                else
                {
                    lock (m_cacheLock)
                    {
                        m_PulserImpedance = null;
                        this.setValue(PROP_NAMES.PULSERIMPEDANCE, PulserPropertyRole.DIRECT, value);
                        notifyStatusChange(PROP_NAMES.PULSERIMPEDANCE);
                        // Pulser impedance feeds energy per pulse, so that value is announced as
                        // well.
                        notifyStatusChange(PROP_NAMES.ENERGYPERPULSE);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cached pulser impedance values
        /// </summary>
        protected void resetPulserImpedanceCache()
        {
            lock (m_cacheLock)
            {
                m_PulserImpedance = null;
                m_PulserImpedanceSupported = null;
            }
        }
        #endregion PulserImpedance

        #region EnergyPerPulse
        /// <summary>
        /// This is the getter method to get the energy applied per pulse
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Only property (<see cref="ValroLio.PulserSetting"/>).
        /// This setting is volatile, NO Caching is performed regardless of cache setting.
        /// </remarks>
        /// <value>Energy per pulse</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.ENERGYPERPULSE, PulserPropertyRole.DIRECT, IsVolatile=true, Units=PROPERTY_UNITS.UNIT_MICROJOULES)]
        public virtual double EnergyPerPulse
        {
            get
            {
                double retVal = 0.0;

                lock (m_cacheLock)
                {
                    // Volatile: energy per pulse is never cached, so it always reflects the
                    // current rate, voltage, impedance and energy settings.
                    retVal = System.Convert.ToDouble(this.getValue(PROP_NAMES.ENERGYPERPULSE, PulserPropertyRole.DIRECT));
                }
                return (retVal);
            }
        }
        #endregion EnergyPerPulse

        /// <summary>
        /// This is the getter method to get information string array
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Only property (<see cref="ValroLio.PulserSetting"/>).
        /// </remarks>
        /// <value>pulser info</value>
        /// <seealso cref="ValroLio.PulserSetting"/>
        #region Info
        [PulserSetting(PROP_NAMES.INFO, PulserPropertyRole.DIRECT)]
        public virtual string[] Info
        {
            get
            {
                string[] retVal = null;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (m_PulserInfo == null))
                    {
                        // This is a direct cast, unlike the value lists, which are type-checked. A
                        // reply that is not a string array throws InvalidCastException.
                        m_PulserInfo = (string[])this.getValue(PROP_NAMES.INFO, PulserPropertyRole.DIRECT);
                    }
                    {
                        retVal = (m_PulserInfo != null) ? m_PulserInfo : new string[0];
                    }
                }
                return (retVal);
            }
        }

        /// <summary>
        /// Resets the cached pulser information values
        /// </summary>
        protected void resetPulserInfoCache()
        {
            lock (m_cacheLock)
            {
                // The info group also holds the manual-controls flag, the maximum frequency and
                // the trigger-count support flag, which have no reset methods of their own.
                m_HasManualControls = null;
                m_MaxFrequency = null;
                m_PulserInfo = null;
                m_PulserTriggerCountSupported = null;
            }
        }
        #endregion Info

        /// <summary>
        /// PulserIsPulsing getter member
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Only Property (<see cref="ValroLio.PulserSetting"/>).
        /// This setting is volatile, NO Caching is performed regardless of cache setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        #region PulserIsPulsing
        [PulserSetting(PROP_NAMES.PULSERISPULSING, PulserPropertyRole.DIRECT, IsVolatile = true)]
        public virtual IS_PULSING PulserIsPulsing
        {
            get
            {
                IS_PULSING retVal = IS_PULSING.UNKNOWN;

                lock (m_cacheLock)
                {
                    // Volatile: pulsing status is always read live.
                    retVal = (IS_PULSING)this.getValue(PROP_NAMES.PULSERISPULSING, PulserPropertyRole.DIRECT);
                }
                return (retVal);
            }
        }
        #endregion PulserIsPulsing

        /// <summary>
        /// PulserPowerLimitStatus getter member
        /// </summary>
        /// <remarks>
        /// This is a Direct-Value Read-Only Property (<see cref="ValroLio.PulserSetting"/>).
        /// This setting is volatile, NO Caching is performed regardless of cache setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        #region PulserPowerLimitStatus
        [PulserSetting(PROP_NAMES.PULSERPOWERLIMITSTATUS, PulserPropertyRole.DIRECT, IsVolatile = true)]
        public virtual POWER_LIMIT PulserPowerLimitStatus
        {
            get
            {
                POWER_LIMIT retVal = POWER_LIMIT.UNKNOWN;

                lock (m_cacheLock)
                {
                    retVal = (POWER_LIMIT)this.getValue(PROP_NAMES.PULSERPOWERLIMITSTATUS, PulserPropertyRole.DIRECT);
                }
                return (retVal);
            }
        }
        #endregion PulserPowerLimitStatus

        #region Pulser Trigger Count
        #region PulserTriggerCountSupported
        /// <summary>
        /// This is the getter method to report whether trigger count setting supported or not.
        /// </summary>
        /// <remarks>
        /// This is a Direct Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSERTRIGGERCOUNT, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool PulserTriggerCountSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_PulserTriggerCountSupported.HasValue))
                    {
                        m_PulserTriggerCountSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.PULSERTRIGGERCOUNT, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_PulserTriggerCountSupported.HasValue ? m_PulserTriggerCountSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion PulserTriggerCountSupported

        #region PulserTriggerCount
        /// <summary>
        /// This is the getter to get the trigger count value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current trigger count value</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.PULSERTRIGGERCOUNT, PulserPropertyRole.DIRECT, IsVolatile=true)]
        public virtual int PulserTriggerCount
        {
            get
            {
                int retVal = -1;

                lock (m_cacheLock)
                {
                    // The support check runs inside the lock. Unsupported devices get -1 without a
                    // count query.
                    if (this.PulserTriggerCountSupported)
                    {
                        retVal = Convert.ToInt32(this.getValue(PROP_NAMES.PULSERTRIGGERCOUNT, PulserPropertyRole.DIRECT));
                    }
                }
                return (retVal);
            }
        }
        #endregion PulserTriggerCount

        #endregion Pulser Trigger Count

        #region HV Supply Enable
        #region HVSupplyEnableSupported
        /// <summary>
        /// This is the getter method to report whether HV supply enable setting supported or not.
        /// </summary>
        /// <remarks>
        /// This is a Direct Supported Read-Only Property (<see cref="ValroLio.PulserSetting"/>)
        /// and only applies to the Direct-Value setting.
        /// </remarks>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLYENABLE, PulserPropertyRole.DIRECTSUPPORTED)]
        public virtual bool HVSupplyEnableSupported
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode == CacheMode.NONE) || (!m_HVSupplyEnableSupported.HasValue))
                    {
                        m_HVSupplyEnableSupported = Convert.ToBoolean(this.getValue(PROP_NAMES.HVSUPPLYENABLE, PulserPropertyRole.DIRECTSUPPORTED));
                    }

                    retVal = (m_HVSupplyEnableSupported.HasValue ? m_HVSupplyEnableSupported.GetValueOrDefault() : false);
                }
                return (retVal);
            }
        }
        #endregion HVSupplyEnableSupported

        #region HVSupplyEnable
        /// <summary>
        /// This is the getter/setter to get or set the hv supply enable value 
        /// </summary>
        /// <remarks>
        /// This is an Direct Value Read-Write Property (<see cref="ValroLio.PulserSetting"/>)
        /// </remarks>
        /// <value>Current HV Supply enable value</value>
        /// <exception cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.ExceptionZALRAVEXDotNET"/>
        /// <seealso cref="ValroLio.PulserSetting"/>
        [PulserSetting(PROP_NAMES.HVSUPPLYENABLE, PulserPropertyRole.DIRECT)]
        public virtual bool HVSupplyEnable
        {
            get
            {
                bool retVal = false;

                lock (m_cacheLock)
                {
                    if ((m_cacheMode != CacheMode.ALL) || (!m_HVSupplyEnable.HasValue))
                    {
                        m_HVSupplyEnable = Convert.ToBoolean(this.getValue(PROP_NAMES.HVSUPPLYENABLE, PulserPropertyRole.DIRECT));
                    }

                    // When nothing is cached, the fallback is enabled (true). Any completed read
                    // stores the device value first.
                    retVal = (m_HVSupplyEnable.HasValue ? m_HVSupplyEnable.GetValueOrDefault() : true);
                }
                return (retVal);
            }
            set
            {
                bool valueSupported = this.HVSupplyEnableSupported;

                if (!valueSupported)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, "HVSupplyEnable Not Supported");
                }
                else
                {
                    // Unlike the other setters, this write sends no status notification.
                    lock (m_cacheLock)
                    {
                        m_HVSupplyEnable = null;
                        this.setValue(PROP_NAMES.HVSUPPLYENABLE, PulserPropertyRole.DIRECT, value);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cached HV supply enable values
        /// </summary>
        protected void resetHVSupplyEnableCache()
        {
            lock (m_cacheLock)
            {
                m_HVSupplyEnable = null;
                m_HVSupplyEnableSupported = null;
            }
        }
        #endregion HVSupplyEnable
        #endregion HV Supply Enable

        #endregion Meta-Data: Property Settings

        #region Meta-Data Capabilities API: Interface Implementation

        #region GetPropertyInfo
        /// <summary>
        /// Returns the pulser/receiver setting properties of this instrument
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <returns>Pulser/Receiver setting info object or NULL if unavailable</returns>
        public virtual PulserSettingInfo GetPulserSettingInfo(string settingName)
        {
            // Returns null for a name not in the list. The Attributes and Units methods below turn
            // that into 0, UNIT_NONE or an empty string.
            PulserSettingInfo retVal = null;

            this.buildSettingsList();

            if (m_listSettingInfo.ContainsKey(settingName))
            {
                retVal = m_listSettingInfo[settingName];
            }
            return (retVal);
        }
        #endregion GetPropertyInfo

        #region GetPropertyValue
        /// <summary>
        /// Getter method to report the value associated with the requested setting without applying cache logic
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <param name="role">Setting value role: DIRECT or INDEX (<see cref="PulserPropertyRole"/>)</param>
        /// <returns>Property Value</returns>
        /// <exception cref="ExceptionZALRAVEXDotNET"/>
        public virtual object GetPulserPropertyValue(string settingName, PulserPropertyRole role)
        {
            // -1 is the "no index" value passed down for DIRECT and INDEX roles.
            return (this.GetPulserPropertyValue(settingName, role, -1));
        }

        /// <summary>
        /// Getter method to report the value associated with the requested setting without applying cache logic
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <param name="role">Setting value role: SPECIFICVALUESUPPORTED (<see cref="PulserPropertyRole"/>)</param>
        /// <param name="index">Setting value index corresponding to index setting (SPECIFICVALUESUPPORTED role case)</param>
        /// <returns>Property Value</returns>
        /// <exception cref="ExceptionZALRAVEXDotNET"/>
        public virtual object GetPulserPropertyValue(string settingName, PulserPropertyRole role, int index)
        {
            object retVal = null;

            // Reads through this method always reach the instrument and never fill or consult the
            // cache fields.
            lock (m_cacheLock)
            {
                retVal = this.getValue(settingName, role, index);
            }
            return (retVal);
        }
        #endregion GetPropertyValue

        #region GetPropertyAttributes
        /// <summary>
        /// Reports the attributes associated with the property/setting in the form of a bit
        /// flags bit-field.
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <returns>Bit-field attributes flags (<see cref="ValroLio.PulserSacFlags"/>)</returns>
        public virtual int GetPulserPropertyAttributes(string settingName)
        {
            int retVal = 0;
            PulserSettingInfo info = this.GetPulserSettingInfo(settingName);

            if (info != null)
            {
                retVal = info.AttributeFlags;
            }
            return (retVal);
        }
        #endregion GetPropertyAttributes

        #region Units
        /// <summary>
        /// Reports the units code associated with the requested setting/property
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <returns>Property Unit Code</returns>
        public virtual PROPERTY_UNITS GetPulserPropertyUnits(string settingName)
        {
            PROPERTY_UNITS retVal = PROPERTY_UNITS.UNIT_NONE;
            PulserSettingInfo info = this.GetPulserSettingInfo(settingName);

            if (info != null)
            {
                retVal = info.Units;
            }
            return (retVal);
        }

        /// <summary>
        /// Reports the units associated with the requested setting/property
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <param name="useShort"><see cref="PROPERTY_UNITS_USAGE"/></param>
        /// <returns>Property units string or empty string if unavailable</returns>
        public virtual string GetPulserPropertyUnitsAsString(string settingName, bool useShort=false)
        {
            string retVal = String.Empty;
            PulserSettingInfo info = this.GetPulserSettingInfo(settingName);

            if (info != null)
            {
                retVal = info.GetUnitsAsString(useShort);
            }
            return (retVal);
        }
        #endregion Units
        #endregion Meta-Data Capabilities API: Interface Implementation

        #region property fun strings
        /// <summary>
        /// Getter method to report the value associated with the requested setting without applying cache logic
        /// </summary>
        /// <param name="strProp">Formatted String: "PropertyName:PropertyRole:Index"</param>
        /// <returns>Property Value</returns>
        /// <exception cref="ExceptionZALRAVEXDotNET"/>
        public virtual object GetPulserPropertyValue(string strProp)
        {
            // Accepts custom properties as well, through getSettingInfo.
            SettingRoleNames.SettingId setting = getSettingInfo(strProp);

            // An unrecognised string throws INVALID_ARGUMENT instead of returning null.
            if (!setting.IsValid)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, 
                    String.Format("GetPulserPropertyValue: Invalid property string: '{0}'", strProp));
            }

            return (this.GetPulserPropertyValue(setting.Name, setting.Role, setting.Index));
        }

        protected SettingRoleNames.SettingId getSettingInfo(string strProp)
        {
            // Built-in names are tried first. A subclass can only add names that SettingRoleNames
            // does not already recognise.
            SettingRoleNames.SettingId retVal = SettingRoleNames.GetSettingInfo(strProp);
            if (!retVal.IsValid)
            {                                // Not a recognized instrument property
                // Returns an empty, invalid id unless a subclass overrides
                // getCustomPulserPropertyValue.
                retVal = this.getCustomPulserPropertyValue(strProp);
            }
            return (retVal);
        }

        /// <summary> 
        /// Resolves a custom (instrument specific) property string.
        /// </summary>
        /// <param name="strProp">Formatted property string</param>
        /// <returns>Empty setting id unless overridden</returns>
        protected virtual SettingRoleNames.SettingId getCustomPulserPropertyValue(string strProp)
        {
            return SettingRoleNames.SettingId.MakeEmpty();
        }

        /// <summary>
        /// Setter method to perform the value-setter operation for the specific property
        /// </summary>
        /// <param name="strProp">Formatted String: "PropertyName:PropertyRole:Index"</param>
        /// <param name="value">Property value</param>
        /// <exception cref="ExceptionZALRAVEXDotNET"/> 
        public virtual void SetPulserPropertyValue(string strProp, object value)
        {
            // Only names that SettingRoleNames knows are resolved here. The custom lookup is not
            // consulted, and the parsed index is not forwarded.
            SettingRoleNames.SettingId setting = SettingRoleNames.GetSettingInfo(strProp);

            if (String.IsNullOrWhiteSpace(setting.Name))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, 
                    String.Format("SetPulserPropertyValue: Invalid property string: '{0}'", strProp));
            }

            // This overload writes straight to the instrument. It skips the range checks, the
            // cache invalidation and the notifications that the typed setters perform.
            this.SetPulserPropertyValue(setting.Name, setting.Role, value);
        }

        #endregion property fun strings

        #region Internal
        /// <summary>
        /// Setter method to perform the value-setter operation for the specific propert
        /// </summary>
        /// <param name="settingName">Setting name (without trailing VALUE tag)</param>
        /// <param name="role">Setting value role: DIRECT or INDEX (<see cref="PulserPropertyRole"/>)</param>
        /// <param name="value">Property value</param>
        /// <exception cref="ExceptionZALRAVEXDotNET"/> 
        public virtual void SetPulserPropertyValue(string settingName, PulserPropertyRole role, object value)
        {
            // The write holds the cache lock but leaves the cached fields untouched. A value
            // cached under ALL can stay stale until the next cache clear.
            lock (m_cacheLock)
            {
                this.setValue(settingName, role, value);
            }
        }
        /// <summary>
        /// Rethrows the given exception as an <see cref="ExceptionZALRAVEXDotNET"/> if it is not null
        /// </summary>
        /// <param name="ex">Exception to check</param>
        protected void checkException(Exception ex)
        {
            // A null exception is a no-op. A non-null one is always rethrown, and the original
            // becomes the inner exception.
            if (ex != null)
            {
                ExceptionZALRAVEXDotNET exZalravex = ex as ExceptionZALRAVEXDotNET;
                if (exZalravex != null)
                {
                    // This library's error code is preserved. Any other exception becomes
                    // OPERATION_FAILED.
                    throw new ExceptionZALRAVEXDotNET(exZalravex.ErrorCode, exZalravex.Message, ex);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// This method determines whether the uses can use the property given as string
        /// </summary> 
        /// <param name="settingName">Property Name</param>  
        /// <returns>true if setting supported otherwise false</returns>
        public virtual bool IsPulserSettingSupported(String settingName)
        {
            // Membership is by exact key in the settings list. Names that are listed but report
            // Supported=false still return true.
            this.buildSettingsList();
            return (m_listSettingInfo.ContainsKey(settingName));
        }

        /// <summary>
        /// This method retrieves all available custom properties for the instrument
        /// </summary>
        /// <returns>List of Custom properties</returns>
        public String[] GetCustomSettings()
        {
            // Returns a copy, so callers cannot change the stored list through it.
            return m_customSettingsList.ToArray();
        }

        /// <summary>  
        /// This method performs immediate request to hardware refresh for current states without considering the alloted cache lifetime
        /// </summary>
        public virtual bool Refresh()
        {
            // Refresh needs a subclass that eventually calls refreshComplete. Otherwise the state
            // stays INITIALIZING.
            JSRDotNET_Logger.logstrVerbose("{0}: REFRESH", m_prId);
            lock (m_cacheLock)
            {
                // Any state except DETACHED, including ERROR, may be refreshed. This is the way
                // out of ERROR.
                if (m_state != PulserReceiverState.DETACHED)
                {
                    // Entering INITIALIZING clears the cache and queues a state update before the
                    // instrument is asked to refresh.
                    setState(PulserReceiverState.INITIALIZING);
                    try
                    {
                        instrumentRefresh();
                    }
                    catch (Exception ex)
                    {
                        this.refreshComplete(false, new ExceptionZALRAVEXDotNET(
                            ERROR_CODE.DEVICE_NOT_READY, String.Format("{0}: Exception during refresh", m_prId), ex));
                    }
                }
                else
                {
                    JSRDotNET_Logger.logException("{0}: REFRESH - Device Not Ready ({1})", 
                        m_prId, m_state);
                    // The format string uses only {1}, so the identity argument does not appear in
                    // this message.
                    throw (new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY, 
                        String.Format("Refresh: Device Not Ready (State:{1})", m_prId, m_state)));
                }
            }
            // The state is read after the lock is released. true means the refresh is pending or
            // done, and false means it failed into ERROR or was detached meanwhile.
            return ((m_state == PulserReceiverState.INITIALIZING) || (m_state == PulserReceiverState.READY) || (m_state == PulserReceiverState.NO_PULSER));
        }

        /// <summary>
        /// Detaches unconditionally. The DETACHED event is sent and the event thread stopped before
        /// the subclass drops the connection.
        /// </summary>
        public virtual void ForceDetach()
        {
            JSRDotNET_Logger.logstrVerbose("{0}: FORCE DETACH", m_prId);
            lock (m_cacheLock)
            {
                // The state is set before instrumentForceDetach, so concurrent getValue and
                // setValue calls fail fast instead of reaching a closing connection.
                setState(PulserReceiverState.DETACHED);
                instrumentForceDetach();
            }
        }
        #endregion Internal

        #region Pulser/Receiver Event API

        #region StatusChangePropertyCriteria
        /// <summary>
        /// A replaceable criteria object. Setting it to null silences all property-change events,
        /// but state and fault events still go out.
        /// </summary>
        public virtual PropertyChangeEventCriteria StatusChangePropertyCriteria { get; set; }
        #endregion StatusChangePropertyCriteria

        #region Pulser/Receiver Object API

        /// <summary>
        /// Returns instrument settings for GUI generation
        /// </summary>
        /// <remarks>
        /// Subclass must implement method and build settings list if needed
        /// </remarks>
        /// <value>List of PulserSettingInfo objects</value>
        /// <seealso cref="ValroLio.PulserSettingInfo"/>
        public virtual IEnumerable<PulserSettingInfo> PulserSettings
        {
            get
            {
                // Returns the dictionary's live value collection. A later forced rebuild replaces
                // the dictionary, but a collection obtained earlier keeps showing the old one.
                this.buildSettingsList();
                return (m_listSettingInfo.Values);
            }
        }

        /// <summary>
        /// Builds the list of pulser/receiver settings exposed by this instrument.
        /// </summary>
        /// <remarks>
        /// The list is extracted from the <see cref="ValroLio.PulserSetting"/> attributes of this object
        /// and is only rebuilt when it does not exist yet or when <paramref name="force"/> is set.
        /// </remarks>
        protected void buildSettingsList(bool force=false)
        {
            // The list is built once and then reused. Only force, used by initialize(), rebuilds
            // it. Callers that test membership therefore see the settings that existed when it was
            // last built.
            if ((m_listSettingInfo == null) || (force))
            {
                // Extraction works on this object's PulserSetting attributes, so overriding
                // properties in a subclass changes what is listed.
                m_listSettingInfo = PulserSettingInfo.ExtractPulserProperties(this);
                JSRDotNET_Logger.logstrVerbose("{0}: BUILD SETTINGS LIST: {1} Settings", m_prId,
                    m_listSettingInfo.Count);
            }
        }

        /// <summary>
        /// Adds/Removes Event handler for pulser receiver events. Subclasses can override.
        /// </summary>
        /// <value> Event Handler Object/NULL</value>
        /// <seealso cref="ValroLio.EventArgsStatusChange"/>
        public virtual event EventHandler<EventArgsStatusChange> StatusChangeEventHandler
        {
            add
            {
                // Subscribing alone sends nothing. StatusChangePropertyCriteria must also list the
                // property for property changes to be queued.
                m_StatusEventHandler += value;
            }
            remove
            {
                m_StatusEventHandler -= value;
            }
        }
        #endregion Pulser/Receiver Object API
        #endregion Pulser/Receiver Event API

        #region Construction and State
        /// <summary>
        /// Creates the pulser/receiver implementation for the given identity
        /// </summary>
        /// <param name="prId">Identity of pulser/receiver</param>
        /// <param name="cacheMode">Cache mode</param>
        /// <exception cref="ArgumentNullException"/>
        protected PulserReceiverImpl(IPulserReceiverIdentity prId, CacheMode cacheMode = CacheMode.ALL)
        {
            // A null identity is rejected up front because the identity is used as the log prefix,
            // the mutex name and the source of every event.
            if (prId == null)
            {
                throw new ArgumentNullException("prId", "Pulser Receiver Identity cannot be NULL");
            }
            JSRDotNET_Logger.logstrVerbose("{0}: NEW PULSER RECEIVER IMPL", prId);
            m_prId = prId;
            // The object starts in READY without going through setState, so initialize() has not
            // run yet. The settings list is then built lazily on first use by buildSettingsList().
            m_state = PulserReceiverState.READY;
            m_cacheMode = cacheMode;
            m_cacheLock = new object();
            m_stateLock = new object();
            // The mutex is named from the identity's string form, so two instances whose
            // identities format the same share one mutex.
            m_statusMutex = new Mutex(false, String.Format("STATUS: {0}", prId));
            m_exception = null;
            m_listSettingInfo = null;
            StatusChangePropertyCriteria = new PropertyChangeEventCriteria();
            m_customSettingsList = new List<string>();
            m_statusEvents = new List<EventArgsStatusChange>();
            m_statusEvent = new AutoResetEvent(false);
            // The thread is only created here. eventThreadPost starts it on the first queued
            // event.
            m_eventThread = new Thread(new ThreadStart(eventThreadTaskLoop));
            m_eventThread.IsBackground = true;
            // This stays false until the first post. The event loop checks it before every wait,
            // and eventThreadStop clears it to end the loop.
            m_eventThreadRunning = false;
        }

        /// <summary>
        /// Clears the cache and rebuilds the settings list
        /// </summary>
        protected virtual void initialize()
        {
            // The cache is cleared before the list is rebuilt, because extracting the settings
            // list may read properties through the getters.
            clearCache();
            buildSettingsList(true);
        }

        /// <summary>
        /// Changes the state of the pulser/receiver state machine and notifies listeners
        /// </summary>
        /// <param name="newState">New state</param>
        protected void setState(PulserReceiverState newState)
        {
            // The log line reads m_state outside the lock, so it can show an older state than the
            // one actually changed.
            JSRDotNET_Logger.logstrVerbose("{0}: SET STATE: {1} -> {2}", m_prId, m_state, newState);
            lock (m_cacheLock)
            {
                // Setting the current state again is a no-op, so clearing the cache and sending
                // events happen only on a real transition.
                if (newState != m_state)
                {
                    m_state = newState;
                    // Every transition empties the cache before events go out. Subscribers that
                    // read properties while handling the event therefore get fresh instrument
                    // values.
                    clearCache();
                    switch (newState)
                    {
                        // DETACHED stops the event thread. Every later getValue or setValue throws
                        // DEVICE_NOT_READY.
                        case PulserReceiverState.DETACHED:
                            sendDetachedEvent();
                            break;
                        // m_exception must be set before entering ERROR. refreshComplete assigns
                        // it just before the call.
                        case PulserReceiverState.ERROR:
                            sendFaultEvent(m_exception);
                            break;
                        // Entering READY or NO_PULSER rebuilds the settings list, because
                        // supported settings can differ once the instrument is re-read.
                        case PulserReceiverState.READY:
                        case PulserReceiverState.NO_PULSER:
                            // initialize() clears the cache a second time. This is harmless
                            // because every reset only nulls fields.
                            initialize();
                            sendStateUpdate();
                            break;
                        default:
                            sendStateUpdate();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Completes a refresh request
        /// </summary>
        /// <param name="success">true if the refresh succeeded</param>
        /// <param name="exZalravex">Exception describing the failure</param>
        protected void refreshComplete(bool success = true, ExceptionZALRAVEXDotNET exZalravex = null)
        {
            // Called by subclasses when an instrumentRefresh finishes, and by Refresh itself when
            // instrumentRefresh throws.
            JSRDotNET_Logger.logstrVerbose("{0}: REFRESH COMPLETE", m_prId);
            lock (m_cacheLock)
            {
                // A completion that arrives after detach is ignored, so the object never leaves
                // DETACHED through this path.
                if (m_state != PulserReceiverState.DETACHED)
                {
                    if (success)
                    {
                        // Only INITIALIZING moves to READY on success. A success reported in ERROR
                        // or NO_PULSER leaves the state unchanged.
                        if (m_state == PulserReceiverState.INITIALIZING)
                        {
                            setState(PulserReceiverState.READY);
                        }
                    }
                    else if ((m_state == PulserReceiverState.READY) || (m_state == PulserReceiverState.INITIALIZING) || (m_state == PulserReceiverState.UNKNOWN))
                    {
                        m_exception = exZalravex;
                        setState(PulserReceiverState.ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Mode for the cache
        /// </summary>
        protected CacheMode cacheMode
        {
            // Changing the mode does not clear the cache. Values cached under ALL survive a switch
            // to PARAMETERS until the next clearCache.
            get
            {
                return (m_cacheMode);
            }
            set
            {
                m_cacheMode = value;
            }
        }

        /// <summary>
        /// Clears all cached values
        /// </summary>
        protected void clearCache()
        {
            // The resets are called one after another, each taking m_cacheLock separately. A
            // reader on another thread can therefore see some groups cleared and others not,
            // unless the caller already holds the lock, as setState does.
            JSRDotNET_Logger.logstrVerbose("{0}: CLEAR CACHE", m_prId);
            resetDampingCache();
            resetGainCache();
            resetHighPassFilterCache();
            resetHVSupplyCache();
            resetHVSupplyEnableCache();
            resetLEDBlinkModeCache();
            resetLowPassFilterCache();
            resetPulseEnergyCache();
            resetPulseRepetitionFreqencyCache();
            resetPulserImpedanceCache();
            resetPulserInfoCache();
            resetReceiverModeCache();
            resetTriggerEdgePolarityCache();
            resetTriggerImpedanceCache();
            resetTriggerSourceCache();
            lock (m_cacheLock)
            {
                // The subclass hook runs last, after every base-class group has been reset.
                instrumentClearCache();
            }
        }

        /// <summary>
        /// Clears instrument specific cached values. Subclasses can override.
        /// </summary>
        protected virtual void instrumentClearCache()
        {
        }
        #endregion Construction and State

        #region Value Access
        /// <summary>
        /// Reads a setting value from the instrument
        /// </summary>
        protected object getValue(string settingName, PulserPropertyRole role)
        {
            // -1 means "no index". Only SPECIFICVALUESUPPORTED lookups pass a real value index.
            return (getValue(settingName, role, -1));
        }

        /// <summary>
        /// Reads a setting value from the instrument
        /// </summary>
        /// <exception cref="ExceptionZALRAVEXDotNET"/>
        protected object getValue(string settingName, PulserPropertyRole role, int idx)
        {
            // Every instrument read goes through here. Any exception is rethrown as
            // ExceptionZALRAVEXDotNET, so callers catch only that type.
            object retVal = null;
            // m_state is read without a lock here. Callers that hold m_cacheLock see a stable
            // state.
            if (m_state != PulserReceiverState.DETACHED)
            {
                try
                {
                    retVal = instrumentGetValue(settingName, role, idx);
                }
                catch (ExceptionZALRAVEXDotNET exZalravex)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: GETVALUE({1}:{2}) - threw {3} ZALRAVEXDotNET exception",
                        m_prId, settingName, role, exZalravex.ErrorCode);
                    // A fresh exception is thrown with the same error code, and the original is
                    // kept as the inner exception.
                    throw new ExceptionZALRAVEXDotNET(exZalravex.ErrorCode, exZalravex.Message, exZalravex);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: GETVALUE({1}:{2}) - threw {3} exception",
                        m_prId, settingName, role, ex.GetType().Name);
                    // Exceptions that are not from this library all map to OPERATION_FAILED.
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, ex.Message, ex);
                }
            }
            else
            {
                JSRDotNET_Logger.logException("{0}: GETVALUE({1}:{2}) - Device Not Ready ({3})",
                    m_prId, settingName, role, m_state);
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY,
                    String.Format("GetValue: Device Not Ready (State:{0})", m_state));
            }
            return (retVal);
        }

        /// <summary>
        /// Writes a setting value to the instrument
        /// </summary>
        protected void setValue(string settingName, PulserPropertyRole role, object value)
        {
            // -1 is passed as the "no index" value for ordinary writes.
            setValue(settingName, role, -1, value);
        }

        /// <summary>
        /// Writes a setting value to the instrument
        /// </summary>
        /// <exception cref="ExceptionZALRAVEXDotNET"/>
        protected void setValue(string settingName, PulserPropertyRole role, int idx, object value)
        {
            // Writes have the same detached guard and exception mapping as getValue.
            if (m_state != PulserReceiverState.DETACHED)
            {
                try
                {
                    instrumentSetValue(settingName, role, idx, value);
                }
                catch (ExceptionZALRAVEXDotNET exZalravex)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: SETVALUE({1}:{2}) - threw {3} ZALRAVEXDotNET exception",
                        m_prId, settingName, role, exZalravex.ErrorCode);
                    throw new ExceptionZALRAVEXDotNET(exZalravex.ErrorCode, exZalravex.Message, exZalravex);
                }
                catch (Exception ex)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: SETVALUE({1}:{2}) - threw {3} exception",
                        m_prId, settingName, role, ex.GetType().Name);
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, ex.Message, ex);
                }
            }
            else
            {
                JSRDotNET_Logger.logException("{0}: SETVALUE({1}:{2}) - Device Not Ready ({3})",
                    m_prId, settingName, role, m_state);
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY,
                    String.Format("SetValue: Device Not Ready (State:{0})", m_state));
            }
        }
        #endregion Value Access

        #region Status Events
        /// <summary>
        /// Sends a status change event for the given property if a listener registered for it
        /// </summary>
        /// <param name="prProp">Property string</param>
        /// <returns>true if the event was sent</returns>
        protected bool notifyStatusChange(string prProp)
        {
            // Returns true only when an event was actually queued for a registered property.
            // Unregistered or blank names cost no instrument read.
            bool retVal = false;
            if (!String.IsNullOrWhiteSpace(prProp) && isStatusChangeRegistered(prProp))
            {
                // The name is resolved with the custom lookup as well, so instrument-specific
                // properties can be reported too.
                SettingRoleNames.SettingId setting = getSettingInfo(prProp);
                if (setting.IsValid)
                {
                    try
                    {
                        // The setting's data type comes from the settings list. A setting missing
                        // from that list makes info null, and the resulting exception is caught
                        // and logged below.
                        PulserSettingInfo info = GetPulserSettingInfo(setting.Name);
                        // The value sent is read back from the instrument rather than taken from
                        // the setter's argument. In a READY state with caching enabled, the setter
                        // has just cleared the cache, so this read reaches the device.
                        object value = getValue(setting.Name, setting.Role, setting.Index);
                        sendStatusChange(new EventArgsStatusChange(m_prId, prProp, value, info.DataType));
                        retVal = true;
                    }
                    catch (Exception ex)
                    {
                        JSRDotNET_Logger.logException(ex, "{0}: Exception sending status for '{1}'", m_prId, prProp);
                    }
                }
            }
            return (retVal);
        }

        /// <summary>
        /// Builds the canonical property string with index -1, the same form notifyStatusChange
        /// receives.
        /// </summary>
        protected bool isStatusChangeRegistered(string settingName, PulserPropertyRole role)
        {
            return (isStatusChangeRegistered(SettingRoleNames.GetPropertyName(settingName, role, -1)));
        }

        protected bool isStatusChangeRegistered(string strProp)
        {
            bool retVal = false;
            // With no subscriber or no criteria object, every property counts as unregistered.
            if (!String.IsNullOrWhiteSpace(strProp) && (m_StatusEventHandler != null) && (StatusChangePropertyCriteria != null))
            {
                retVal = StatusChangePropertyCriteria.IsPropInList(strProp);
            }
            return (retVal);
        }

        /// <summary>
        /// Property changes are filtered against the subscriber criteria a second time under the
        /// queue lock. Every other change type is queued unconditionally.
        /// </summary>
        protected void sendStatusChange(EventArgsStatusChange args)
        {
            if (args.ChangeType == STATUS_CHANGE.PROPERTY_CHANGE)
            {
                lock (m_statusEvents)
                {
                    // Registration can change between notifyStatusChange and this point, so the
                    // check is repeated while the queue is locked.
                    if (isStatusChangeRegistered(args.PulserProperty))
                    {
                        eventThreadPost(args);
                    }
                }
            }
            else
            {
                eventThreadPost(args);
            }
        }

        /// <summary>
        /// The detached notice is raised directly on the calling thread, because the event thread
        /// is stopped just before it.
        /// </summary>
        protected void sendDetachedEvent()
        {
            lock (m_statusEvents)
            {
                // The event thread is stopped first so no queued property change can arrive after
                // the detached notice.
                eventThreadStop();
                // The handler is copied into the delegate test and called under the queue lock. A
                // subscriber that posts from here simply gets false back, because the thread is
                // gone.
                if (m_StatusEventHandler != null)
                {
                    m_StatusEventHandler(this, new EventArgsStatusChange(m_prId));
                }
            }
        }

        /// <summary>
        /// On a fault, pending events are dropped so the fault is the next thing subscribers
        /// receive.
        /// </summary>
        protected void sendFaultEvent(ExceptionZALRAVEXDotNET exception)
        {
            lock (m_statusEvents)
            {
                eventThreadClear();
                // A null exception still clears the queue but queues no fault event. m_exception
                // is null unless refreshComplete stored one.
                if (exception != null)
                {
                    // The fault goes to the front of the queue.
                    eventThreadPost(new EventArgsStatusChange(m_prId, exception), true);
                }
            }
        }

        /// <summary>
        /// State updates bypass the registration filter and always go to the front of the queue.
        /// </summary>
        protected void sendStateUpdate()
        {
            JSRDotNET_Logger.logstrDefault("{0}: Sending State update: {1}", m_prId, State);
            eventThreadPost(new EventArgsStatusChange(m_prId, State), true);
        }

        protected void eventThreadClear()
        {
            lock (m_statusEvents)
            {
                m_statusEvents.Clear();
            }
        }

        /// <summary>
        /// Tears the event thread down for good. After this, eventThreadPost refuses every event.
        /// </summary>
        protected void eventThreadStop()
        {
            lock (m_statusEvents)
            {
                // The m_eventThreadRunning check keeps a second stop, or a stop before any event
                // was ever posted, from touching a thread that never started.
                if (m_eventThreadRunning && (m_eventThread != null))
                {
                    // The flag is cleared and the queue emptied before the signal. The woken loop
                    // therefore exits instead of delivering what is left.
                    m_eventThreadRunning = false;
                    m_statusEvents.Clear();
                    m_statusEvent.Set();
                    // Join waits for the loop to finish any handler call in progress. This happens
                    // while m_statusEvents, and on a detach m_cacheLock, are held; a handler that
                    // reads a property or posts an event waits for them, so the wait ends after
                    // 2000 ms, as the manager's thread stops do, and that handler finishes later.
                    m_eventThread.Join(2000);
                    // A null thread is what makes eventThreadPost reject all later events.
                    m_eventThread = null;
                }
            }
        }

        /// <summary>
        /// Queues an event for the event thread, starting the thread if needed
        /// </summary>
        /// <param name="args">Event arguments</param>
        /// <param name="postFront">true to queue the event ahead of pending events</param>
        /// <returns>true if the event was queued</returns>
        protected bool eventThreadPost(EventArgsStatusChange args, bool postFront = false)
        {
            // Returns false, and nothing is queued, when args is null, when the thread has been
            // stopped and released, or when the object is detached.
            bool retVal = false;
            lock (m_statusEvents)
            {
                // After eventThreadStop sets m_eventThread to null, no further events are
                // accepted. A Thread object can only be started once, so a stopped thread cannot
                // be restarted here.
                if ((args != null) && (m_eventThread != null) && (State != PulserReceiverState.DETACHED))
                {
                    // Each event is stamped with the state at the moment it is queued, not the
                    // state at the moment it is delivered.
                    args.SetPulserState(State);
                    // State updates and faults go to the front, so a subscriber sees the new state
                    // before any property changes still waiting behind it.
                    if (postFront)
                    {
                        m_statusEvents.Insert(0, args);
                    }
                    else
                    {
                        m_statusEvents.Add(args);
                    }
                    retVal = true;
                    // The thread is started lazily on the first queued event. The running flag is
                    // set before Start so the loop condition holds as soon as the thread runs.
                    if (!m_eventThreadRunning)
                    {
                        m_eventThreadRunning = true;
                        m_eventThread.Start();
                    }
                    // The signal is raised after the insert, so the woken thread always finds the
                    // new entry.
                    m_statusEvent.Set();
                }
            }
            return (retVal);
        }

        /// <summary>
        /// Event thread loop delivering queued events to the listeners
        /// </summary>
        protected void eventThreadTaskLoop()
        {
            // args doubles as a "keep draining" flag. While the last pass dequeued an event, the
            // loop skips the wait and takes the next one. This matters because an AutoResetEvent
            // folds several Set calls into one wake-up: three posts before the thread wakes cost
            // one wait but need three passes.
            EventArgsStatusChange args = null;
            // The loop ends either when eventThreadStop clears the running flag or when the state
            // reaches DETACHED.
            while (m_eventThreadRunning && (State != PulserReceiverState.DETACHED))
            {
                if (args == null)
                {
                    // The loop blocks only when the previous pass found the queue empty.
                    m_statusEvent.WaitOne();
                }
                // eventThreadStop sets the flag to false and then signals, so a woken thread has
                // to re-check the flag before touching the queue.
                if (!m_eventThreadRunning)
                {
                    break;
                }
                // Once detached, the loop returns without delivering anything still queued.
                if (State == PulserReceiverState.DETACHED)
                {
                    return;
                }
                // The queue is locked only for the dequeue. The handler runs outside the lock, so
                // a subscriber that calls back into this object can post new events without
                // blocking on this thread.
                lock (m_statusEvents)
                {
                    args = null;
                    // When the queue is empty, args stays null and the next pass waits again.
                    if (m_statusEvents.Count > 0)
                    {
                        args = m_statusEvents[0];
                        m_statusEvents.RemoveAt(0);
                    }
                }
                // A subscriber may have unsubscribed after the event was queued, so the handler is
                // tested again just before delivery.
                EventHandler<EventArgsStatusChange> handler = m_StatusEventHandler;
                if ((args != null) && (handler != null))
                {
                    // Handlers always run on the event thread, never on the thread that changed
                    // the setting. A Windows Forms subscriber has to marshal back to its own UI
                    // thread.
                    handler(this, args);
                }
            }
        }
        #endregion Status Events
    }
}
