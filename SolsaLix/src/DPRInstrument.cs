/*
 * Wraps one DPR pulser/receiver connection as an instrument with one channel (DPR300) or two
 * (DPR500). It turns high-level get and set calls for gain, filters, damping, energy, PRF, trigger
 * source, voltage and LED blink rate into raw queries and commands sent through DPRIOLib.Instance.
 * Channel calls usually start by fetching the channel's pulser or receiver config through
 * getPulserConfig or getReceiverConfig, which throw DEVICE_NOT_READY when given a label and that
 * side is not connected. Several settings are cached on the config as Last... values so the
 * energy, power-limit and pulsing checks can reuse them, re-reading when a value is unknown or the
 * channel has a front panel. A DPR500 packs damping, energy and echo/thru into one composite byte,
 * so changing any one of them is a read-modify-write through queryPulserFCmd and sendPulserFCmd.
 * Other models use a separate command for each setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ValroLio;

namespace SolsaLix
{
     internal class DPRInstrument
    {
        #region Private Variables

        /// <summary>
        /// Maps a channel index to its letter: index 0 is 'A' and index 1 is 'B', matching the
        /// IDX_CHAN_A/CHR_CHAN_A and IDX_CHAN_B/CHR_CHAN_B pairs below.
        /// </summary>
        public static char[] CHANNEL_CHAR = { 'A', 'B' };
  
        protected SolsaLix.DPRConnection m_connection;
        /// <summary>
        /// One slot per channel, sized to m_numChannels in the constructor. A slot stays null until
        /// GetChannel creates the channel or Initialize registers one, and SetTriggerSource scans
        /// it when checking for another subordinate channel.
        /// </summary>
        protected SolsaLix.DPRChannel[] m_channels;


        protected int m_numChannels;
        /// <summary>
        /// Set to false at the start of Initialize and to true whenever one of its steps throws;
        /// read and written through LastTransactionTimedOut.
        /// </summary>
        protected bool m_bLastTransactionTimedOut;

        /// <summary>
        /// Display labels for the LED blink rate. The position of each label is the blink rate
        /// index for both models, and the array length fixes GetPowerLEDBlinkRateIndexMax at 3.
        /// </summary>
        protected static String[] s_blinkRateValues = new String[] {
        "On", "Slow", "Medium", "Fast" };

        /// <summary>
        /// Byte sent with CMD_BLINKING on a DPR500, indexed by blink rate index in
        /// SetPowerLEDBlinkRateIndex.
        /// </summary>
        protected static byte[] s_blinkRatesDPR500 = new byte[] {
            0, 0x4c, 0xa0, 0xf0
        };

        /// <summary>
        /// Thresholds for turning a DPR500 blink reading back into an index:
        /// GetPowerLEDBlinkRateIndex advances the index while the reading is at or above the
        /// current entry, stopping at the last index.
        /// </summary>
        protected static byte[] s_blinkRateCompareDPR500 = new byte[]{
            32, 112, 192, 255
        };

        /// <summary>
        /// Byte sent with CMD_BLINKING on a non-DPR500 instrument, indexed the same way as
        /// s_blinkRateValues.
        /// </summary>
        protected static byte[] s_blinkRatesDPR300 = new byte[] { 
            0xff, 0xB4, 0xF0, 0xFC};

        /// <summary>
        /// Thresholds for the non-DPR500 reverse lookup in GetPowerLEDBlinkRateIndex. The first
        /// entry is tested before the loop and decides whether the search starts at index 0 or 1.
        /// </summary>
        protected static byte[] s_blinkRateCompareDPR300 = new byte[]{
            255, 200, 245, 255
        };

#endregion

        #region Public Constants

        /// <summary>
        /// Channel counts chosen once in the constructor from connection.IsDPR500. GetChannel
        /// rejects any index at or above the chosen count.
        /// </summary>
        public const int DPR500_MAX_NUM_CHANNELS = 2;
        public const int DPR300_MAX_NUM_CHANNELS = 1;
        /// <summary>
        /// IsDPR300RevC compares this character code with the connection's integer FirmwareRev.
        /// </summary>
        public const byte DPR300_FIRMWARE_REVC = (byte)'C';
        public const byte DPR300_FIRMWARE_REVE = (byte)'E';

        public const char CHR_CHAN_A = 'A';
        public const int IDX_CHAN_A = 0;
        public const char CHR_CHAN_B = 'B';
        public const int IDX_CHAN_B = 1;
#endregion

        #region Constructors
        /// <summary>
        /// Null connections are rejected before any field is set. The constructor only allocates
        /// the channel array: no channel object exists until GetChannel or Initialize supplies one.
        /// The poll timestamp starts at 0, so the first NeedsPolling call measures the current tick
        /// count against zero.
        /// </summary>
        public DPRInstrument(DPRConnection connection)
        {
            if (connection == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            if (connection.IsDPR500)
            {
                m_numChannels = DPR500_MAX_NUM_CHANNELS;
            }
            else
            {
                m_numChannels = DPR300_MAX_NUM_CHANNELS;
            }

            m_channels = new DPRChannel[m_numChannels];
            for (int x = 0; x < m_numChannels; x++)
                m_channels[x] = null;

            m_connection = connection;
            m_bLastTransactionTimedOut = false;
            m_lastPollTime = 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the cached channel for a valid index, creating and storing it on first use, so
        /// every later call with the same index gets the same instance. Valid indexes are 0-1 for a
        /// DPR500 and only 0 otherwise. Anything else throws INVALID_ARGUMENT; for example, index 1
        /// on a DPR300 reports 'Range: 0-0'.
        /// </summary>
        public DPRChannel GetChannel(int channelIdx)
        {
            DPRChannel channel = null;

            if ((channelIdx < 0) || (channelIdx >= NumChannels))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, String.Format("Invalid Channel Index: {0} Range: 0-{1}", channelIdx, NumChannels-1));
            }

            channel = m_channels[channelIdx];
            if (channel == null)
            {
                channel = new DPRChannel(this, channelIdx);
                m_channels[channelIdx] = channel;
            }

            return channel;
        }

        /// <summary>
        /// Runs channel setup with the pulser switched off. It reads the enable state without the
        /// ready check, because the pulser config may not exist yet. If the pulser is on, it sends
        /// a disable, then calls channel.Initialize, then turns pulsing back on only if it was on
        /// before. Each step catches its own exceptions, logs them and sets
        /// LastTransactionTimedOut, so one failing step does not stop the later ones. The return
        /// value reflects only channel.Initialize; a failed disable or re-enable does not change
        /// it.
        /// </summary>
        public bool Initialize(DPRChannel channel)
        {
            if (channel == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            // A channel whose slot is empty is registered. A different object already in the slot
            // is refused, so one index never maps to two channel objects. A ChannelIndex beyond
            // the array length throws IndexOutOfRangeException here.
            if (m_channels[channel.ChannelIndex] == null)
            {
                m_channels[channel.ChannelIndex] = channel;
            }
            else if (m_channels[channel.ChannelIndex] != channel)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, string.Format("{0}: DPR Channel is not valid for this DPR Instrument: {1}", this, channel));
            }


            
            // pulserReady starts true, so channel.Initialize is told the pulser is ready unless
            // the first enable read throws.
            bool pulserPresent = false;
            bool pulserReady = true;
            bool bOK = true;

            JSRDotNET_Logger.logstrVerbose("{0}: Initialize({1})", m_connection, channel.ChannelChar);
            LastTransactionTimedOut = false;

            try
            {
                pulserPresent = GetPulserEnable(channel, true);
                if (pulserPresent)
                {
                    JSRDotNET_Logger.logstrDefault("{0}: Initialize({1}): Disabling Pulser during init", m_connection, channel.ChannelChar);
                        // Sent as a raw command rather than through SetPulserEnable, because
                        // SetPulserEnable requires a connected pulser with a config and throws
                        // DEVICE_NOT_READY otherwise.
                        SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_PLSR_ENABLE, 0);
                }
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException("{0}: Initialize({1}): Exception during pulser disable, Pulser must not be connected", m_connection, channel.ChannelChar);
                pulserReady = false;

                // if we get an exception we force pulserPresent to false
                // so we don't get caught in the death spiral
                pulserPresent = false;
                LastTransactionTimedOut = true;
            }

            try
            {
                // at this point we attempt to initialize the channel,
                // which sets up the DPRPulserConfig or DPRReceiverConfig object
                bOK = channel.Initialize(pulserReady);
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException("{0}: Initialize({1}): Exception while initializing Channel", m_connection, channel.ChannelChar);
                bOK = false;
                LastTransactionTimedOut = true;
            }

            // Only a pulser that was read as pulsing is turned back on. After a failed read
            // pulserPresent is false, so no enable is sent for a pulser whose state is unknown.
            // SetPulserEnable still throws if the config is missing, and that case is caught
            // below.
            if (pulserPresent)
            {
                try
                {
                    JSRDotNET_Logger.logstrDefault("{0}: Initialize({1}): Re-enabling Pulser after init", m_connection, channel.ChannelChar);
                    SetPulserEnable(channel, true);
                }
                catch (Exception e)
                {
                    JSRDotNET_Logger.logException("{0}: Initialize({1}): Exception while re-enabling Pulser", m_connection, channel.ChannelChar);
                    pulserReady = false;
                    LastTransactionTimedOut = true;
                }
            }

            return bOK;
        }

        /// <summary>
        /// Used as the prefix in log and exception messages, for example by GetHasFrontPanel; it
        /// shows the connection and the channel count.
        /// </summary>
        public override string ToString()
        {
            if (m_connection != null)
            {
                return String.Format("{0}: {1} Channels", m_connection, NumChannels);
            }
            return GetType().Name;
        }


        /// <summary>
        /// Reads the poll time stored on the channel, not m_lastPollTime. An invalid index throws
        /// from GetChannel rather than returning -1.
        /// </summary>
        public int GetLastPollTime(int channelIdx)
        {
            int lastPollTime = -1;

            DPRChannel channel = GetChannel(channelIdx);
            if (channel != null)
                lastPollTime = channel.LastPollTime;

            return lastPollTime;
        }

#endregion

        #region Public Properties

        /// <summary>
        /// Public so callers can read or clear the flag after Initialize; Initialize itself writes
        /// it through this property.
        /// </summary>
        public bool LastTransactionTimedOut
        {
            get
            {
                return m_bLastTransactionTimedOut;
            }
            set
            {
                m_bLastTransactionTimedOut = value;
            }
        }


        /// <summary>
        /// Returns the index of the entry nearest to value, for a list ordered in either direction.
        /// A value below both ends or above both ends is clamped to the matching end without a
        /// scan: for {10, 20, 50}, 5 gives 0 and 80 gives 2, and for the descending {50, 20, 10}, 5
        /// gives 2. Otherwise every entry is scanned: 34 against {10, 20, 50} has distances 24, 14
        /// and 16, giving index 1. An empty array throws IndexOutOfRangeException at values[0].
        /// </summary>
        protected int findClosestIndex(double[] values, double value)
        {
            int lastIdx = values.Length - 1;
            double firstVal = values[0];
            double lastVal = values[lastIdx];
            bool increasing = firstVal < lastVal;

            // if the asked for value is outside the limits of values, return the appropriate limit index
            if(value < firstVal && value < lastVal)
            {
                return increasing ? 0 : lastIdx;
            }
            else if(value > firstVal && value > lastVal)
            {
                return increasing ? lastIdx : 0;
            }

            // otherwise find the closest value in our stock values array
            double delta = double.MaxValue;
            double tempDelta;
            // A NaN value fails both clamp tests and every distance comparison, so -1 comes back;
            // SetPRF and SetPulserVoltage turn that into INVALID_ARGUMENT.
            int closestIdx = -1;
            for(int i=0; i<values.Length; i++)
            {
                tempDelta = value - values[i];
                if (tempDelta < 0.0)
                    tempDelta = -tempDelta;

                // Only a strictly smaller distance replaces the best, so on a tie the earlier
                // index wins: 15 against {10, 20} gives 0.
                if(tempDelta < delta)
                {
                    delta = tempDelta;
                    closestIdx = i;
                }
            }

            return closestIdx;
        }


        internal string GainRangeString
        {
            get
              {
                  return m_connection.GainRangeString;
              }
        }
        
        /// <summary>
        /// FirmwareRevision and HardwareRevision return the connection's integer codes. GetInfo
        /// casts them to char for display, and the trigger impedance methods compare
        /// HardwareRevision numerically against 80 and 70.
        /// </summary>
        public int FirmwareRevision
        {
            get
            {
                return m_connection.FirmwareRev;
            }
        }

        public int HardwareRevision
        {
            get
            {
                return m_connection.HardwareRev;
            }
        }

        public String ModelName
        {
            get
            {
                return m_connection.ModelName;
            }
        }

        public String SerialNum
        {
            get
            {
                return m_connection.SerialNumber;
            }
        }


       public DPRConnection Connection
        {
            get
            {
                return m_connection;
            }
        }

        public bool IsDPR500
        {
            get
            {
                return m_connection.IsDPR500;
            }
        }

        /// <summary>
        /// True only for a non-DPR500 whose firmware code equals DPR300_FIRMWARE_REVC; any other
        /// DPR300 revision, DPR300_FIRMWARE_REVE included, gives false.
        /// </summary>
        public bool IsDPR300RevC
        {
            get
            {
                return (!m_connection.IsDPR500) && (m_connection.FirmwareRev == DPR300_FIRMWARE_REVC);
            }
        }

        public int NumChannels
        {
            get
            {
                return m_numChannels;
            }
        }

        /// <summary>
        /// Index-based lookup with no ready check. GetChannel validates the index and always yields
        /// a channel object, so the result is that channel's PulserConfig as is, which may be null.
        /// </summary>
        protected DPRPulserConfig GetPulserConfig(int channelIdx)
        {
            DPRPulserConfig config = null;
            DPRChannel channel = GetChannel(channelIdx);

            if (channel != null)
                config = channel.PulserConfig;

            return config;
        }


        /// <summary>
        /// Receiver-side twin of GetPulserConfig: returns null rather than throwing when the
        /// receiver has no config.
        /// </summary>
        protected DPRReceiverConfig GetReceiverConfig(int channelIdx)
        {
            DPRReceiverConfig config = null;
            DPRChannel channel = GetChannel(channelIdx);

            if (channel != null)
                config = channel.ReceiverConfig;

            return config;
        }

        
        /// <summary>
        /// Uses channel 0 for both models, the same channel SetPowerLEDBlinkRateIndex writes to.
        /// Returns -1 without any I/O when that channel is not connected.
        /// </summary>
        protected int queryBlinkRate()
        {
            DPRChannel channel = GetChannel(0);
            int blinkRate = -1;

            if(channel != null && channel.IsChannelConnected)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPowerLEDBlinkRateIndex()", channel);
                blinkRate = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_BLINKING);
            }

            return blinkRate;
        }

        /// <summary>
        /// Builds the single composite byte a DPR500 uses for damping, energy and echo/thru. Each
        /// index is shifted to its field position and then masked, so a value too wide for its
        /// field loses its high bits instead of spilling into a neighbour. For instance, with a
        /// field mask of 0x0C and a shift of 2, index 3 becomes 0x0C and index 5 becomes 0x04. All
        /// three fields are written at once, so callers must pass the current values of the fields
        /// they leave alone.
        /// </summary>
        protected void sendPulserFCmd(DPRChannel channel, int idxDamping, int idxEnergy, int idxEchoThru)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Send PulserFCmd");
            if (config != null)
            {
                // build the composite value
                byte val = 0;
                val |= (byte)(config.EchoThruBitMask & (idxEchoThru << config.EchoThruShift));
                val |= (byte)(config.EnergyBitMask & (idxEnergy << config.EnergyShift));
                val |= (byte)(config.DampingBitMask & (idxDamping << config.DampingShift));
                
                JSRDotNET_Logger.logstrVerbose("{0}: sendPulserFCmd({1}, {2}, {3}) => {4:X2}", 
                    channel, idxDamping, idxEnergy, idxEchoThru, val);

                // send the command
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_PULSER_FCMD, val);
             }
           else
            {
                JSRDotNET_Logger.logException("{0}: SendPulserFCmd() - No pulser connected", Connection);
            }
        }

        /// <summary>
        /// Reverse of sendPulserFCmd: one QUERY_PULSER_FCMD reply is split by masking each field
        /// and shifting it down. For example, reply 0x0D with mask 0x0C and shift 2 gives 3. The
        /// echo/thru field is decoded only when the pulser has a thru mode and is reported as 0
        /// otherwise.
        /// </summary>
        protected bool queryPulserFCmd(DPRChannel channel, out int idxDamping, out int idxEnergy, out int idxEchoThru)
        {
            bool success = false;
            idxDamping = idxEchoThru = idxEnergy = 0;

            DPRPulserConfig config = getPulserConfig(channel, "Query PulserFCmd");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: queryPulserFCmd()", channel);
                
                // The reply is cut to a byte, so only its low 8 bits take part in the field
                // extraction.
                byte fcmdVal = (byte)SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_PULSER_FCMD);
                idxDamping = (fcmdVal & config.DampingBitMask) >> config.DampingShift;
                idxEnergy = (fcmdVal & config.EnergyBitMask) >> config.EnergyShift;
                if (config.HasThru)
                    idxEchoThru = (fcmdVal & config.EchoThruBitMask) >> config.EchoThruShift;
                else
                    idxEchoThru = 0;
                
                JSRDotNET_Logger.logstrVerbose("{0}: queryPulserFCmd() Result:{1:X2} => {2}, {3}, {4}", 
                    channel, fcmdVal, idxDamping, idxEnergy, idxEchoThru);

                success = true;
            }
            else
            {
                JSRDotNET_Logger.logException("{0}: QueryPulserFCmd() - No pulser connected", Connection);
            }

            return success;
        }

        /// <summary>
        /// Turns the raw blink reading back into an index of s_blinkRateValues by walking the
        /// model's compare table. A reading of 0 or less (including -1 when channel 0 is not
        /// connected), or 255 and above, returns index 0 without a lookup. DPR500 example: 100
        /// passes 32 but not 112, giving 1; 200 passes 32, 112 and 192, giving 3.
        /// </summary>
        public int GetPowerLEDBlinkRateIndex()
        {
            int blinkRate = queryBlinkRate();
            int blinkIdx = 0;

            if ((blinkRate > 0) && (blinkRate < 255))
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPowerLEDBlinkRateIndex()", GetChannel(0));
                if (IsDPR500)
                {
                    for (; blinkIdx < (s_blinkRateCompareDPR500.Length - 1) &&
                        (blinkRate >= s_blinkRateCompareDPR500[blinkIdx]); blinkIdx++) { }

                }
                else
                {
                    // if the first entry is " lower" we begin using the min value
                    if (blinkRate < s_blinkRateCompareDPR300[0])
                        blinkIdx++;

                   
                    // Any reading that reaches this branch is below 255, so the first compare
                    // entry always moves the start to 1. The loop then advances while the reading
                    // is at or above the next entry: 100 stops at 1, 220 passes 200 and stops at
                    // 2, and 250 passes 200 and 245 and ends at 3.
                    for (; blinkIdx < (s_blinkRateCompareDPR300.Length - 1) &&
                        (blinkRate >= s_blinkRateCompareDPR300[blinkIdx]); blinkIdx++) { }
                }

            }

            return blinkIdx;
        }

        public string[] GetPowerLEDBlinkValues()
        {
            // display values are the same for DPR500 and DPR300
            return s_blinkRateValues;
        }

        /// <summary>
        /// Checks the index against 0..GetPowerLEDBlinkRateIndexMax() (0..3) before any I/O, then
        /// looks up the model's byte table and sends the byte on channel 0. The labelled receiver
        /// fetch sends the command only when channel 0's receiver is connected and throws
        /// DEVICE_NOT_READY otherwise.
        /// </summary>
        public void SetPowerLEDBlinkRateIndex(int value) 
        {           
            byte val = 0x7f;

            if ((value < 0) || (value > GetPowerLEDBlinkRateIndexMax()))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                    String.Format("{0}: Blink rate index must be between 0 and {1}", 
                    Connection, GetPowerLEDBlinkRateIndexMax()));
            }
            
            DPRChannel channel = GetChannel(0);
            DPRReceiverConfig config = getReceiverConfig(channel, "Set LEDBlinkRateIndex");
            if (config != null)
            {
                if (IsDPR500)
                {
                    val = s_blinkRatesDPR500[value];
                }
                else
                {
                    val = s_blinkRatesDPR300[value];
                }

                JSRDotNET_Logger.logstrVerbose("{0}: SetPowerLEDBlinkRateIndex({1})", channel, value);
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_BLINKING, val);
            }
        }

        public int GetPowerLEDBlinkRateIndexMax()
        {
            return s_blinkRateValues.Length - 1;
        }

        /// <summary>
        /// Returns the config's CapacitorsPF array. The empty array is only the starting value,
        /// since the labelled config fetch throws rather than returning null.
        /// </summary>
        public double[] GetPulserCapacitors(DPRChannel channel) 
        {
            double[] capacitorVal = new double[0];
            DPRPulserConfig config = getPulserConfig(channel, "Get PulserCapacitors");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserCapacitors()", channel);
                capacitorVal = config.CapacitorsPF;
            }

            return capacitorVal;
        }

        /// <summary>
        /// Fetches the config without a label, so a channel whose pulser config is null returns 0.0
        /// instead of throwing; a null channel still throws. Before calculating, it re-reads the
        /// cached voltage and energy index when they are unknown. On a non-DPR500 with a front
        /// panel it re-reads them every time, so the calculation never relies on the cache there. A
        /// false result from CalculateEnergyPerPulse becomes OPERATION_FAILED.
        /// </summary>
        public double GetEnergyPerPulse(DPRChannel channel) 
        {
            double energy = 0.0;
            DPRPulserConfig config = getPulserConfig(channel);
            if(config != null)
            {
                double cableFactor = 1; // DPR500 spec says: "assumes 50 Ohm system"
                bool hasFrontPanel = channel.HasFrontPanel;

                JSRDotNET_Logger.logstrVerbose("{0}: GetEnergyPerPulse()", channel);
                if (config.LastPulserVoltage == null || ((!IsDPR500) && hasFrontPanel))
                    GetPulserVoltage(channel);

                if (config.LastEnergyIndex == null || ((!IsDPR500) && hasFrontPanel))
                    GetEnergyIndex(channel);
                
                // may throw a exception
                if(!config.CalculateEnergyPerPulse(cableFactor, out energy))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, 
                        string.Format("{0}: Unable to calculate energy per pulse", channel));
                }
            }

            return energy;
        }

        /// <summary>
        /// Counts the gain steps between GainMin and GainMax. Both limits are cast to int before
        /// subtracting, so fractional limits are truncated first. With fractional gain, the
        /// whole-number span is divided by GainStepSize and rounded by Convert.ToInt32, ties to
        /// even. A span of 60 with step 0.5 gives 120; without fractional gain the span itself, 60,
        /// is the maximum index.
        /// </summary>
        public int GetGainIndexMax(DPRChannel channel)
        {
            int retVal = -1;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get GainIndexMax");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetGainIndexMax()", channel);

                retVal = (int)config.GainMax - (int)config.GainMin;
                if (config.HasFractionalGain)
                {
                    retVal = Convert.ToInt32(retVal / config.GainStepSize);
                }

                return retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Lists one gain per index from 0 to GetGainIndexMax inclusive. With GainMin 0, step 0.5
        /// and maximum index 120, that is 0, 0.5, ... 60 (121 entries); without fractional gain the
        /// entries are consecutive integers from GainMin. GetGainIndexMax fetches the receiver
        /// config with a label, so a disconnected receiver throws there even though this method's
        /// own fetch has none.
        /// </summary>
        public double[] GetGainValues(DPRChannel channel)
        {
            double[] gains = null;
            DPRReceiverConfig config = getReceiverConfig(channel);

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetGainValues()", channel);
                int count = GetGainIndexMax(channel) + 1;

                if (config.HasFractionalGain)
                {
                    double stepSize = config.GainStepSize;

                    gains = new double[count];
                    for(int i=0; i<count; i++)
                    {
                        gains[i] = config.GainMin + (stepSize * i);
                    }
                }
                else
                {
                    gains = new double[count];
                    for(int i=0; i<count; i++)
                    {
                        gains[i] = (double)((int)config.GainMin + i);
                    }
                }
            }

            return gains ?? new double[0];
        }

        /// <summary>
        /// Combines the coarse gain register and, with fractional gain, the fractional register
        /// into one flat index: coarse × GainNumSteps + fractional. For example, coarse 12,
        /// GainNumSteps 2 and fractional 1 give 25. SetGainIndex performs the inverse split.
        /// </summary>
        public int GetGainIndex(DPRChannel channel)
        {
            int retVal = -1;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get GainIndex");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetGainIndex()", channel);
                int idx = getRawGainValue(channel);
                if (config.HasFractionalGain)
                {
                    retVal = (idx * config.GainNumSteps) + getRawGainFractionalValue(channel);
                }
                else
                {
                    retVal = idx;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Splits a flat index back into coarse and fractional parts by integer division and
        /// remainder. For example, 25 with GainNumSteps 2 sends coarse 12 and then fractional 1.
        /// Here the coarse part is sent before the fractional part.
        /// </summary>
        public void SetGainIndex(DPRChannel channel, int value)
        {
            DPRReceiverConfig config = getReceiverConfig(channel, "Set GainValues");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetGainIndex({1})",
                    channel, value);

                if (config.HasFractionalGain)
                {
                    int idx = value / config.GainNumSteps;
                    int subIdx = value % config.GainNumSteps;

                    setRawGainValue(channel, idx);
                    setRawGainFractionalValue(channel, subIdx);
                }
                else
                {
                    setRawGainValue(channel, value);
                }
            }
        }

        /// <summary>
        /// Falls back to DPRReceiverConfig.DPR300_DEFAULT_STEPSIZE only when the receiver config is
        /// null. The unlabelled fetch does not check that the receiver is connected.
        /// </summary>
        public double GetGainStepSize(DPRChannel channel)
        {
            double retVal = DPRReceiverConfig.DPR300_DEFAULT_STEPSIZE;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetGainStepSize()", channel);
                retVal = config.GainStepSize;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the coarse register exactly as the instrument reports it, without adding
        /// GainMin. GetGain adds GainMin, while GetGainIndex uses the raw value directly as part of
        /// the index.
        /// </summary>
        protected int getRawGainValue(DPRChannel channel)
        {
            int retVal = -1;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get RawGainValue");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: getRawGainValue()", channel);
                retVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_RCVR_GAIN);
            }

            return retVal;
        }

        /// <summary>
        /// Sends the coarse register unchanged; SetGain and SetGainIndex work it out relative to
        /// GainMin before calling.
        /// </summary>
        protected void setRawGainValue(DPRChannel channel, int value)
        {
            
            DPRReceiverConfig config = getReceiverConfig(channel, "Set GainStepSize");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: setRawGainValue({1})", channel, value);
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_RCVR_GAIN, value);
            }
        }

        /// <summary>
        /// Throws OPERATION_NOT_SUPPORTED on a receiver without fractional gain, so GetGainIndex
        /// and GetGain call it only after checking HasFractionalGain.
        /// </summary>
        public int getRawGainFractionalValue(DPRChannel channel)
        {
            int retVal = 0;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get RawGainFractionalValue");

            if (config != null)
            {
                if (config.HasFractionalGain)
                {
                    retVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_RCVR_GAIN_FRACTIONAL);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: Instrument does not support Fractional Gain", channel));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Like the getter, this accepts only receivers with fractional gain; SetGain and
        /// SetGainIndex call it only inside their HasFractionalGain branch.
        /// </summary>
        public void setRawGainFractionalValue(DPRChannel channel, int value)
        {
            DPRReceiverConfig config = getReceiverConfig(channel, "Set RawGainFractionalValue");
            if (config != null)
            {
                if (config.HasFractionalGain)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: setRawGainFractionalValue({1})",
                        channel, value);
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_RCVR_GAIN_FRACTIONAL, value);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: Instrument does not support Fractional Gain", channel));
                }
            }
        }



        /// <summary>
        /// Turns the coarse register into a gain by adding GainMin; for example, raw 12 with
        /// GainMin 0 gives 12.0. With fractional gain, that whole value and the fractional register
        /// go to the config's GetGainFraction, and the amount it returns is added.
        /// </summary>
        public double GetGain(DPRChannel channel)
        {
            double retVal = 0.0;

            DPRReceiverConfig config = getReceiverConfig(channel, "Set RawGainFractionalValue");
            if (config != null)
            {
                retVal = Convert.ToDouble(getRawGainValue(channel)) + config.GainMin; 
                if (config.HasFractionalGain)
                {
                    int subVal = getRawGainFractionalValue(channel);
                    retVal = retVal + config.GetGainFraction(retVal, subVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Snaps the requested gain to the nearest fractional step, then splits it. With GainMin 0
        /// and GainNumSteps 2, 12.3 gives 24.6, which rounds to 25, so fractional 1 and coarse 12
        /// are sent. Math.Round rounds ties to even, so 12.25 gives 24.5, which snaps to 24. Here
        /// the fractional part is sent before the coarse part, the reverse of SetGainIndex.
        /// </summary>
        public void SetGain(DPRChannel channel, double value)
        {
            int intVal = 0;
            DPRReceiverConfig config = getReceiverConfig(channel, "Set RawGainFractionalValue");
            if (config != null)
            {
                if (config.HasFractionalGain)
                {
                    int snappedVal = Convert.ToInt32(Math.Round(config.GainNumSteps * (value - config.GainMin)));
                    int idx = snappedVal / config.GainNumSteps;
                    int subIdx = snappedVal % config.GainNumSteps;

                    intVal = idx;
                    setRawGainFractionalValue(channel, subIdx);
                }
                else
                {
                    // Without fractional gain, the offset from GainMin is rounded to the nearest
                    // integer, ties to even; for example, 12.6 above a GainMin of 0 sends 13.
                    intVal = Convert.ToInt32(value - config.GainMin);
                }
                
                setRawGainValue(channel, intVal);
            }
        }

        public bool GetHasFractionalGain(DPRChannel channel)
        {
            bool retVal = false;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                retVal = config.HasFractionalGain;
            }

            return retVal;
        }

        /// <summary>
        /// GetGainMax and GetGainMin report 0.0 when the receiver config is null, so 0.0 can mean
        /// either a real limit or no config.
        /// </summary>
        public double GetGainMax(DPRChannel channel)
        {
            
            double retVal = 0.0;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                retVal = config.GainMax;
            }

            return retVal;
        }

        public double GetGainMin(DPRChannel channel)
        {

            double retVal = 0.0;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                retVal = config.GainMin;
            }

            return retVal;
        }

        /// <summary>
        /// Returns "NONE" without a pulser config, the same placeholder GetInfo uses;
        /// GetReceiverModelName returns an empty string in the matching case.
        /// </summary>
        public String GetPulserModelName(DPRChannel channel)
        {
            String modelName = "NONE";
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserModelName()", channel);
                modelName = config.PulserModelName;
            }

            return modelName;
        }


        public String GetReceiverModelName(DPRChannel channel)
        {
            String modelName = String.Empty;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetReceiverModelName()", channel);
                modelName = config.ModelString;
            }

            return modelName;
        }

        /// <summary>
        /// Like the other list and limit getters, this reads a config property only and sends no
        /// query to the instrument.
        /// </summary>
        public double GetBandwidth(DPRChannel channel)
        {
            double bw = 0.0;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetBandwidth()", channel);
                bw = config.Bandwidth;
            }

            return bw;
        }

        /// <summary>
        /// GetDampingValues never returns null, so the result is Length - 1; a missing config gives
        /// an empty array and therefore -1.
        /// </summary>
        public int GetDampingIndexMax(DPRChannel channel)
        {
            double[] dampings = GetDampingValues(channel);
            if (dampings != null)
            {
                return dampings.Length - 1;
            }
            return -1;
        }

        public double[] GetDampingValues(DPRChannel channel)
        {
            double[] dampings = null;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetBandwidth()", channel);
                dampings = config.DampingValues;
            }

            return dampings ?? new double[0];
        }

        /// <summary>
        /// Reads damping from the composite byte on a DPR500 and with its own query on other
        /// models. Whatever is read, a pulser whose DampingCount is below 2 reports 0.
        /// </summary>
        public int GetDampingIndex(DPRChannel channel)
        {
            int index = -1;
            DPRPulserConfig config = getPulserConfig(channel, "Get DampingIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetDampingIndex()", channel);
                if (IsDPR500)
                {
                    int ei = 0, ti = 0;
                    if (!queryPulserFCmd(channel, out index, out ei, out ti))
                        index = -1;
                }
                else
                {
                    index = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_DAMPING);
                }

                // we always report a 1 dampingCount for Var PRF w/Step,
                //   so if the value is 0 we report 0;
                if (config.DampingCount < 2)
                {
                    index = 0;
                }
            }

            return index;
        }

        /// <summary>
        /// On a DPR500 this is a read-modify-write: the current composite byte is read so the
        /// energy and echo/thru fields go back unchanged with the new damping value. Bits outside
        /// the damping field are dropped by sendPulserFCmd's mask.
        /// </summary>
        public void SetDampingIndex(DPRChannel channel, int value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set DampingIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetDampingIndex({1})", channel, value);
                if (IsDPR500)
                {
                    int newVal;
                    int di = 0, ei = 0, ti = 0;

                    queryPulserFCmd(channel, out di, out ei, out ti);
                    newVal = value;
                    sendPulserFCmd(channel, newVal, ei, ti);
                }
                else
                {
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_DAMPING, value);
                }
            }
        }

        /// <summary>
        /// The reply bit is inverted: raw 1 reports LOW_Z and raw 0 reports HIGH_Z.
        /// SetPulserImpedance sends 1 for LOW_Z, so a set followed by a get gives back the same
        /// value. A DPR500 throws OPERATION_NOT_SUPPORTED.
        /// </summary>
        public PULSER_IMPEDANCE GetPulserImpedance(DPRChannel channel)
        {
            // The starting value of 1 means HIGH_Z is reported when there is no config.
            int iVal = 1;
            DPRPulserConfig config = getPulserConfig(channel, "Get PulserImpedance");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserImpedances()", channel);
                if (!IsDPR500)
                {
                    iVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_UNDAMPED_ZOUT);
                    // Only bit 0 of the reply counts: ~1 & 1 is 0 and ~0 & 1 is 1.
                    iVal = ~iVal & 0x0001;
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: DPR500 Instruments do not support PulserImpedance", channel));
                }
            }
            return (iVal == 0) ? PULSER_IMPEDANCE.LOW_Z : PULSER_IMPEDANCE.HIGH_Z;
        }

        public void SetPulserImpedance(DPRChannel channel, PULSER_IMPEDANCE value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set PulserImpedance");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetPulserImpedance({1})", channel, value);
                if (!IsDPR500)
                {
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_UNDAMPED_ZOUT, 
                        (value == PULSER_IMPEDANCE.LOW_Z) ? 1 : 0);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: DPR500 Instruments do not support PulserImpedance", channel));
                }
            }

        }

        /// <summary>
        /// Uses the same inverted bit as the pulser impedance, but only on non-DPR500 hardware with
        /// HardwareRevision 80 or higher. Lower revisions and every DPR500 throw
        /// OPERATION_NOT_SUPPORTED. SetTriggerImpedance accepts revision 70 and up, so revisions 70
        /// to 79 can be set but not read back here.
        /// </summary>
        public TRIGGER_IMPEDANCE GetTriggerImpedance(DPRChannel channel)
        {
            int iVal = 1;

            DPRReceiverConfig config = getReceiverConfig(channel, "Get TriggerImpedance");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetTriggerImpedance()", channel);
                if (!IsDPR500 && HardwareRevision >= 80)
                {
                    iVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_UNDAMPED_ZIN);
                    iVal = ~iVal & 0x0001;
                }
                else if(!IsDPR500 && HardwareRevision < 80)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: Installed DPR300 Hardware does not support TriggerImpedance", channel));
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: DPR500 Instruments do not support TriggerImpedance", channel));
                }
            }
            return (iVal == 0) ? TRIGGER_IMPEDANCE.LOW_Z : TRIGGER_IMPEDANCE.HIGH_Z;
        }


        /// <summary>
        /// Sends 1 for LOW_Z and 0 for HIGH_Z, the encoding GetTriggerImpedance inverts when
        /// reading.
        /// </summary>
        public void SetTriggerImpedance(DPRChannel channel, TRIGGER_IMPEDANCE value)
        {
            DPRReceiverConfig config = getReceiverConfig(channel, "Set TriggerImpedance");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetTriggerImpedance({1})", channel, value);
                if (!IsDPR500 && HardwareRevision >= 70)
                {
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_UNDAMPED_ZIN,
                        (value == TRIGGER_IMPEDANCE.LOW_Z) ? 1 : 0);
                }
                else if (!IsDPR500 && HardwareRevision < 70)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: Installed DPR300 Hardware does not support TriggerImpedance", channel));
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED,
                        String.Format("{0}: DPR500 Instruments do not support TriggerImpedance", channel));
                }
            }
        }

        /// <summary>
        /// Decides power limiting from three cached settings: energy index, PRF divisor and voltage
        /// index. Each is re-read when unknown, or on every call when the channel has a front
        /// panel. GetPulserVoltageIndex does not cache an index outside PulserVoltageValues. So an
        /// out-of-range voltage, like any value still unknown or a failed GetDPR300PowerLimit,
        /// throws OPERATION_FAILED instead of returning UNKNOWN.
        /// </summary>
        protected POWER_LIMIT getPowerLimitStatusDPR300(DPRChannel channel)
        {
            POWER_LIMIT retVal = POWER_LIMIT.UNKNOWN;

            DPRPulserConfig config = getPulserConfig(channel);

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: getPowerLimitStatusDPR300()", channel);
                // This check only applies to DPR300 pulsers whose maximum voltage is above 475 V.
                // All other pulsers report UNKNOWN.
                if (!IsDPR500 && config.PulserVoltageMax > 475.0)
                {
                    bool hasBoss = channel.HasFrontPanel;
                    bool powerLimited = false;
                    if (config.LastEnergyIndex == null || hasBoss)
                        GetEnergyIndex(channel);

                    if (config.LastPrfDivisor == null || hasBoss)
                        GetRawPRFDivisor(channel);

                    if (config.LastPulserVoltageIndex == null || hasBoss)
                        GetPulserVoltage(channel);

                    if(config.LastEnergyIndex != null && config.LastPrfDivisor != null && config.LastPulserVoltageIndex != null)
                    {
                        if (config.GetDPR300PowerLimit(out powerLimited))
                        {
                            retVal = (powerLimited) ?
                                POWER_LIMIT.OVER_LIMIT : 
                                POWER_LIMIT.WITHIN_LIMIT;
                        }
                        else
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED,
                                string.Format("{0}: Unable to determine power limit status", channel));
                        }
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED,
                            string.Format("{0}: Unable to determine power limit status", channel));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// DPR500 counterpart, using energy index and PRF. GetPRF caches LastPrf only for a
        /// positive divisor, so a divisor of 0 with no earlier PRF ends in OPERATION_FAILED.
        /// </summary>
        protected POWER_LIMIT getPowerLimitStatusDPR500(DPRChannel channel)
        {
            POWER_LIMIT retVal = POWER_LIMIT.UNKNOWN;
            DPRPulserConfig config = getPulserConfig(channel);

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: getPowerLimitStatusDPR500()", channel);
                if (IsDPR500)
                {
                    bool hasBoss = channel.HasFrontPanel;
                    bool powerLimited = false;
                    if (config.LastEnergyIndex == null || hasBoss)
                        GetEnergyIndex(channel);

                    if (config.LastPrf == null || hasBoss)
                        GetPRF(channel);


                    if (config.LastEnergyIndex != null && config.LastPrf != null)
                    {
                        if (config.GetDPR500PowerLimit(out powerLimited))
                        {
                            retVal = (powerLimited) ?
                                POWER_LIMIT.OVER_LIMIT :
                                POWER_LIMIT.WITHIN_LIMIT;
                        }
                        else
                        {
                            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED,
                                string.Format("{0}: Unable to determine power limit status", channel));
                        }
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED,
                            string.Format("{0}: Unable to determine power limit status", channel));
                    }
                }
            }

            return retVal;
        }


        public POWER_LIMIT GetPulserPowerLimitStatus(DPRChannel channel)
        {
            // presumably calculates status bit value, instead of calling 
            // the instrument to set and read the actual bit value like the 
            // older models do
            if (IsDPR500)
            {
                return getPowerLimitStatusDPR500(channel);
            }

            return getPowerLimitStatusDPR300(channel);
        }


        /// <summary>
        /// Refreshes the trigger source when it is unknown or on a non-DPR500 with a front panel.
        /// Only for INTERNAL does it query the enable state, through the public GetPulserEnable,
        /// which applies the pulser ready check.
        /// </summary>
        public IS_PULSING GetPulserIsPulsing(DPRChannel channel)
        {
            IS_PULSING retVal = IS_PULSING.UNKNOWN;
            DPRPulserConfig config = getPulserConfig(channel);
            
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserIsPulsing()", channel);
                if (config.LastTriggerSource == null || 
                    (!IsDPR500 && channel.HasFrontPanel)) // this inst has A backup timer but we want to avoid it using an extra query
                    GetTriggerSource(channel);
                
                if(config.LastTriggerSource != null)
                {
                    // Pulsing is only known for the internal trigger. External and subordinate
                    // triggers give UNKNOWN.
                    if (config.LastTriggerSource == TRIGGER_SOURCE.INTERNAL)
                    {
                        retVal = GetPulserEnable(channel) ? IS_PULSING.ACTIVE : IS_PULSING.INACTIVE;
                    }
                    else
                    {
                        // DPR interface does not handle external / subordinate
                        retVal = IS_PULSING.UNKNOWN;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Derived from the config's EnergyCount with no query; -1 when the config is null.
        /// </summary>
        public int GetEnergyIndexMax(DPRChannel channel)
        {
            int energyIdxMax = -1;
            DPRPulserConfig config = getPulserConfig(channel);
            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetEnergyIndexMax()", channel);
                energyIdxMax = config.EnergyCount - 1;
            }

            return energyIdxMax;
        }

        /// <summary>
        /// One label per energy index: a count of 1 gives "Fixed", 2 gives "Low" and "High", and
        /// any other count, such as 4, gives "Energy1" to "Energy4". A count of 0 or less,
        /// including no pulser config, gives an empty array.
        /// </summary>
        public String[] GetEnergyIndexValueNames(DPRChannel channel)
        {
            String[] energyIdxValueNames;
            int energyIdxMax = GetEnergyIndexMax(channel) + 1;
            if(energyIdxMax>0)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetEnergyIndexValueNames()", channel);
                energyIdxValueNames = new String[energyIdxMax];

                if(energyIdxMax ==1)
                {
                    energyIdxValueNames[0] = "Fixed";
                }
                else if(energyIdxMax==2)
                {
                    energyIdxValueNames[0] = "Low";
                    energyIdxValueNames[1] = "High";
                }
                else
                {
                    for(int i=0; i<energyIdxMax; i++)
                    {
                        energyIdxValueNames[i] = string.Format("Energy{0}", i+1);
                    }
                }

            }
            else
            {
                energyIdxValueNames = new String[0];
            }

            return energyIdxValueNames;
        }

        /// <summary>
        /// On a DPR500 the energy index comes from the composite byte; other models use
        /// QUERY_ENERGY. Only a non-negative result updates LastEnergyIndex, which the
        /// energy-per-pulse and power-limit checks read.
        /// </summary>
        public int GetEnergyIndex(DPRChannel channel)
        {
            int energyIdx = -1;
            DPRPulserConfig config = getPulserConfig(channel, "Get EnergyIndex");

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetEnergyIndex()", channel);
                if (IsDPR500)
                {
                    int di, ti;
                    if (!queryPulserFCmd(channel, out di, out energyIdx, out ti))
                        energyIdx = -1;
                }
                else
                {
                    energyIdx = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_ENERGY);
                }

                if (energyIdx > -1)
                {
                    config.LastEnergyIndex = energyIdx;
                }
            }

            return energyIdx;

        }

        /// <summary>
        /// Both models use only the low two bits of value, so 6 is sent as 2 and 5 as 1. On a
        /// DPR500 the queried energy is discarded, while the damping and echo/thru fields from the
        /// same query go back unchanged. The masked value is always 0 to 3, so LastEnergyIndex is
        /// updated after every send.
        /// </summary>
        public void SetEnergyIndex(DPRChannel channel, int value)
        {
            int energyIdx = -1;
            DPRPulserConfig config = getPulserConfig(channel, "Get EnergyIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetEnergyIndex({1})", channel, value);
                if (IsDPR500)
                {
                    int damping, thru;

                    queryPulserFCmd(channel, out damping, out energyIdx, out thru);

                    // DPR500 supports 2 or 4 energies, so mask off the unsupported bits
                    energyIdx = value & 0x3;

                    sendPulserFCmd(channel, damping, energyIdx, thru);
                }
                else
                {
                    energyIdx = value & 0x3;

                    // other instruments are straightforward
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_ENERGY, energyIdx);
                }

                if (energyIdx > -1)
                {
                    config.LastEnergyIndex = energyIdx;
                }
            }
        }

        public RECEIVER_MODE GetReceiverMode(DPRChannel channel)
        {
            RECEIVER_MODE mode = RECEIVER_MODE.ECHO;
            DPRPulserConfig config = getPulserConfig(channel, "Get ReceiverMode");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetReceiverMode()", channel);
                int modeValue = 0;
                if (IsDPR500)
                {
                    int di, energyIdx, ti;
                    queryPulserFCmd(channel, out di, out energyIdx, out ti);
                    modeValue = ti;
                }
                else
                {
                    // The reply is cut to a byte before the zero test.
                    modeValue = (byte)SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_ECHOTHRU);
                }

                // Any nonzero mode value reads as THRU and 0 as ECHO, so BOTH is never returned. A
                // DPR500 pulser without thru mode reports 0 for the field and so reads as ECHO.
                mode = (modeValue == 0) ? RECEIVER_MODE.ECHO : RECEIVER_MODE.THRU;
            }

            return mode;
        }

        /// <summary>
        /// BOTH is always rejected. THRU is rejected when the pulser has no thru mode.
        /// </summary>
        public void SetReceiverMode(DPRChannel channel, RECEIVER_MODE value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set ReceiverMode");
            if (config != null)
            {
                if ((value == RECEIVER_MODE.BOTH) ||
                    ((value == RECEIVER_MODE.THRU) && !config.HasThru))
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                        string.Format("{0}: Receiver mode not supported: {1}", channel, value));
                }

                JSRDotNET_Logger.logstrVerbose("{0}: SetReceiverMode({1})", channel, value);
                if (IsDPR500)
                {
                    int damping, energyIdx, thru;

                    // The thru field is rewritten only after the composite byte has been read, so
                    // damping and energy stay as they are; ECHO maps to 0 and THRU to 1.
                    if (queryPulserFCmd(channel, out damping, out energyIdx, out thru))
                    {
                        thru = (value == RECEIVER_MODE.ECHO) ? 0 : 1;

                        sendPulserFCmd(channel, damping, energyIdx, thru);
                    }
                }
                else
                {

                    // The enum value is sent as its raw integer, so this relies on ECHO and THRU
                    // having the integer values the instrument expects.
                    SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_ECHOTHRU, (int)value);
                }
            }
        }

        public bool GetHasThruMode(DPRChannel channel)
        {
            bool retVal = false;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetHasThruMode()", channel);
                retVal = config.HasThru;
            }
            return retVal;
        }

        /// <summary>
        /// The reply is ANDed with a mask sized for the filter list, so stray high bits are
        /// dropped: with four filters the mask is 3 and a reply of 6 reads as 2. A null filter list
        /// gives mask 0, so the index reads as 0.
        /// </summary>
        public int GetHighPassFilterIndex(DPRChannel channel)
        {
            int filterIdx = -1;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get HighPassFilterIndex");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetHighPassFilterIndex()", channel);
                filterIdx = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_HP_FILTER);
                filterIdx &= getIndexMask(config.HPFilterList);
            }

            return filterIdx;
        }
        /// <summary>
        /// The same mask limits the value sent: with four filters, 5 is sent as 1, and no error is
        /// raised for out-of-range input.
        /// </summary>
        public void SetHighPassFilterIndex(DPRChannel channel, int value)
        {
            DPRReceiverConfig config = getReceiverConfig(channel, "Set HighPassFilterIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetHighPassFilterIndex({1})", channel, value);
                value &= getIndexMask(config.HPFilterList);
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_HP_FILTER, value);
            }
        }

        public double[] GetHighPassFilterValues(DPRChannel channel)
        {
            double[] filters = null;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetHighPassFilterValues()", channel);
                filters = config.HPFilterList;
            }
            return filters ?? new double[0];
        }


        /// <summary>
        /// Builds the all-ones mask with just enough bits to hold Length - 1. Length 4: len 3
        /// shifts to 1 and then 0, so the mask goes 1, then 3. Length 5: len 4 takes three shifts,
        /// giving 7. For lengths that are not powers of two, the mask admits indices up to the next
        /// power of two minus one; a three-entry list also gets 3. A null array or a length of 0 or
        /// 1 gives 0.
        /// </summary>
        protected int getIndexMask(Array array)
        {
            int mask = 0;
            if(array != null)
            {
                int len = array.Length;
                len = len - 1; 
                while (len > 0)
                {
                    len = len >> 1;
                    mask = mask << 1;
                    mask |= 0x1;
                }
            }

            return mask;
        }

        /// <summary>
        /// Same masking as the high-pass filter, sized by LPFilterList.
        /// </summary>
        public int GetLowPassFilterIndex(DPRChannel channel)
        {
            int filterIdx = -1;
            DPRReceiverConfig config = getReceiverConfig(channel, "Get LowPassFilterIndex");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetLowPassFilterIndex()", channel);
                filterIdx = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_LP_FILTER);
                filterIdx &= getIndexMask(config.LPFilterList);
            }

            return filterIdx;
        }
        public void SetLowPassFilterIndex(DPRChannel channel, int value)
        {
            DPRReceiverConfig config = getReceiverConfig(channel, "Set LowPassFilterIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetLowPassFilterIndex({1})", channel, value);
                value &= getIndexMask(config.LPFilterList);
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_LP_FILTER, value);
            }
        }

        public double[] GetLowPassFilterValues(DPRChannel channel)
        {
            double[] filters = null;
            DPRReceiverConfig config = getReceiverConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetLowPassFilterValues()", channel);
                filters = config.LPFilterList;
            }
            return filters ?? new double[0];
        }

        /// <summary>
        /// The public form always applies the pulser ready check; Initialize calls the protected
        /// overload with skipReadyCheck set.
        /// </summary>
        public bool GetPulserEnable(DPRChannel channel)
        {
            return GetPulserEnable(channel, false);
        }

        /// <summary>
        /// With skipReadyCheck the config is never fetched, so the query goes out even when no
        /// pulser config exists, and LastPulserEnable is left untouched. Any positive reply counts
        /// as enabled.
        /// </summary>
        protected bool GetPulserEnable(DPRChannel channel, bool skipReadyCheck)
        {
            bool retVal = false;
            DPRPulserConfig config = null;
            if(!skipReadyCheck)
            {
                config = getPulserConfig(channel, "Get PulserEnable");
            }

            if(config != null || skipReadyCheck)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserEnable()", channel);
                int pulsingEnabled = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_PLSR_ENABLE);

                // can not just cast from int to bool
                retVal = pulsingEnabled > 0;

                if (config != null)
                {
                    config.LastPulserEnable = retVal;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sends 1 or 0 and records the requested state in LastPulserEnable without reading it
        /// back.
        /// </summary>
        public void SetPulserEnable(DPRChannel channel, bool value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set PulserEnable");

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetPulserEnable({1})", channel, value);
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_PLSR_ENABLE, value ? (byte)1 : (byte)0);
                config.LastPulserEnable = value;
            }
        }

        /// <summary>
        /// A negative reply is treated as a malformed response and throws RESP_INVALID_LENGTH. Any
        /// other value, including 0, is cached in LastPrfDivisor and returned.
        /// </summary>
        public int GetRawPRFDivisor(DPRChannel channel)
        {
            int divisor = -1;
            DPRPulserConfig config = getPulserConfig(channel, "Get RawPRFDivisor");

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetRawPRFDivisor()", channel);
                divisor = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_PRF_DIVISOR);

                if (divisor < 0)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RESP_INVALID_LENGTH,
                                   string.Format("{0}: Invalid response for RawPRFDivisor command", channel));
                }

                config.LastPrfDivisor = divisor;
            }

            return divisor;
        }

        /// <summary>
        /// Sends the divisor as given and caches it; SetPRF skips this call when the cached divisor
        /// already matches.
        /// </summary>
        public void SetRawPRFDivisor(DPRChannel channel, int value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set RawPRFDivisor");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetRawPRFDivisor({1})", channel, value);
                
                SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_PRF_DIVISOR, value);

                config.LastPrfDivisor = value;
            }
        }


        /// <summary>
        /// Reads the divisor first, which throws if the pulser is not ready. On a DPR500 the PRF is
        /// PrfNumerator divided by the divisor; for instance, a numerator of 10000 and divisor 50
        /// give 200, and only then is LastPrf cached. A divisor of 0 returns 0.0 and leaves LastPrf
        /// unchanged. On other models the divisor indexes PrfValues and is clamped to the first or
        /// last entry when out of range.
        /// </summary>
        public double GetPRF(DPRChannel channel)
        {
            double prf = 0.0;
            int prfIdx = GetRawPRFDivisor(channel);
            DPRPulserConfig config = getPulserConfig(channel, "Get PRF");
            if (config != null)
            {

                JSRDotNET_Logger.logstrVerbose("{0}: GetPRF()", channel);
                if (IsDPR500)
                {
                    if(prfIdx > 0)
                    {
                        prf = (double)config.PrfNumerator / (double)prfIdx;
                        config.LastPrf = prf;
                        config.LastPrfDivisor = prfIdx;
                    }
                }
                else
                {
                    double[] prfValues = config.PrfValues;
                    if (prfValues != null && prfValues.Length > 0)
                    {

                        if (prfIdx < 0)
                            prf = prfValues[0];
                        else if (prfIdx >= prfValues.Length)
                            prf = prfValues[prfValues.Length - 1];
                        else prf = prfValues[prfIdx];
                    }
                }
            }

            return prf;
        }

        /// <summary>
        /// On a DPR500 the divisor is DPR500_PRF_FACTOR / value, rounded to the nearest integer
        /// with ties to even. If that factor were 10000, a request of 300 would give 33.33 and send
        /// 33. A value of 0 or less leaves the index at -1 and throws INVALID_ARGUMENT. Other
        /// models take the nearest PrfValues entry through findClosestIndex, which clamps
        /// out-of-range requests to the ends.
        /// </summary>
        public void SetPRF(DPRChannel channel, double value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set PRF");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetPRF({1})", channel, value);
                int prfIdx = -1;

                if (IsDPR500)
                {
                    if (value > 0.0)
                    {
                        prfIdx = Convert.ToInt32(Math.Round(DPRPulserConfig.DPR500_PRF_FACTOR / value));
                    }
                }
                else
                {
                    prfIdx = findClosestIndex(config.PrfValues, value);
                }
                
                if(prfIdx < 0)
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                        string.Format("{0}: Unable to determine PRF Index value for {1}", channel, value));
                }

                // no need to set PRF if it's not going to be any different from the last one
                int val = prfIdx;
                // The send is skipped when the cached divisor already equals the new one, so this
                // relies on LastPrfDivisor matching the instrument.
                if (!config.LastPrfDivisor.HasValue || config.LastPrfDivisor != val)
                {
                    SetRawPRFDivisor(channel, prfIdx);

                    // store the new value just in case we never query for it
                    config.LastPrf = value;
                    // LastPrf holds the requested value, not the rate the rounded divisor gives;
                    // on a DPR500 the next GetPRF replaces it with the computed rate.
                    config.LastPrfDivisor = prfIdx;
                }
            }
        }

        /// <summary>
        /// On a DPR500 the minimum comes from the config's MinPrf. Other models report the first
        /// PrfValues entry, and 0.0 when there is no config or the list is empty.
        /// </summary>
        public double GetPRFMin(DPRChannel channel)
        {
            double prfMin = 0.0;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPRFMin()", channel);
                if (IsDPR500)
                {
                    prfMin = config.MinPrf;
                }
                else
                {
                    double[] prfVals = config.PrfValues;
                    if (prfVals != null && prfVals.Length > 0)
                    {
                        prfMin = prfVals[0];
                    }
                }
            }

            return prfMin;
        }

        /// <summary>
        /// Only a DPR500 has a numerator; other models and a missing config report 0.
        /// </summary>
        public int GetPRFNumerator(DPRChannel channel)
        {
            int retVal = 0;
            DPRPulserConfig config = getPulserConfig(channel);

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPRFNumerator()", channel);

                if (IsDPR500)
                {
                    retVal = config.PrfNumerator;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Mirror of GetPRFMin: MaxPrf on a DPR500, otherwise the last PrfValues entry, and 0.0
        /// when there is no config or the list is empty.
        /// </summary>
        public double GetPRFMax(DPRChannel channel)
        {
            double prfMax = 0.0;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPRFMax()", channel);
                if (IsDPR500)
                {
                    prfMax = config.MaxPrf;
                }
                else
                {
                    double[] prfVals = config.PrfValues;
                    if (prfVals != null && prfVals.Length > 0)
                    {
                        prfMax = prfVals[prfVals.Length - 1];
                    }
                }
            }

            return prfMax;
        }

        /// <summary>
        /// On a DPR500 a nonzero retrigger mode means SLAVE, and no trigger source query is sent.
        /// Otherwise, a trigger source reply of 0 is INTERNAL, 1 is EXTERNAL, and anything else
        /// throws OPERATION_FAILED. Non-DPR500 models never query the retrigger mode, so they never
        /// report SLAVE. The result is cached in LastTriggerSource.
        /// </summary>
        public TRIGGER_SOURCE GetTriggerSource(DPRChannel channel)
        {
            TRIGGER_SOURCE retVal = TRIGGER_SOURCE.EXTERNAL;
            DPRPulserConfig config = getPulserConfig(channel, "Get TriggerSource");

            if(config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetTriggerSource()", channel);
                int retrigVal = 0;
                if (IsDPR500)
                {
                    // this one is special. retrig is read only and will 
                    // tell us whether we are in 'Select mode'. in 'select mode'
                    // the JSRUI doesn't even show the trigger selection...
                    retrigVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_RETRIGGER_MODE);
                }

                if (retrigVal == 0)
                {
                    int temp = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_TRIGGER_SOURCE);
                    if (temp == 0)
                    {
                        retVal = TRIGGER_SOURCE.INTERNAL;
                    }
                    else if (temp == 1)
                    {
                        retVal = TRIGGER_SOURCE.EXTERNAL;
                    }
                    else
                    {
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED,
                               string.Format("{0}: Invalid Trigger Source value returned: {1}", channel, temp));
                    }
                }
                else
                {
                    retVal = TRIGGER_SOURCE.SLAVE;
                }

                config.LastTriggerSource = retVal;
            }

            return retVal;
        }


        /// <summary>
        /// The subordinate check runs before the pulser config is fetched, so it can throw even for
        /// a channel whose pulser is not ready. INTERNAL and EXTERNAL are sent as trigger source 0
        /// and 1. SLAVE is sent as retrigger mode 1 and is accepted only on a DPR500; any other
        /// combination throws INVALID_ARGUMENT.
        /// </summary>
        public void SetTriggerSource(DPRChannel channel, TRIGGER_SOURCE value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set TriggerSource");

            int trig = -1;
            int retrigVal = 0;
            
            // Only one channel may be subordinate. Only the first channel that differs from the
            // argument is checked, then the loop breaks. A null entry, a channel GetChannel never
            // made, is not subordinate.
            if(IsDPR500 && value == TRIGGER_SOURCE.SLAVE)
            {
                bool foundSlave = false;
                for(int i=0; i<m_channels.Length; i++)
                {
                    if(m_channels[i] != channel)
                    {
                        // Reads the other channel's m_lastKnownTriggerSource, a different field
                        // from the pulser config's LastTriggerSource that this method writes.
                        foundSlave = (m_channels[i] != null && m_channels[i].m_lastKnownTriggerSource == TRIGGER_SOURCE.SLAVE);
                        break;
                    }
                }

                if(foundSlave)
                {
                    JSRDotNET_Logger.logException("DPRInstrument.SetTriggerSource: Only 1 Chan can be set to Slave");
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                           string.Format("{0}: Only one channel may be set to slave/subordinate.", channel, value));
                }
            }

            if (config != null)
            {
                if (IsDPR500)
                {
                    // this one is special. retrig is read only and tells us
                    // whether we are even in 'select mode'.
                    retrigVal = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_RETRIGGER_MODE);
                }

                // Retrigger mode 0 means the channel is not subordinate, so INTERNAL or EXTERNAL
                // needs only the trigger source command here.
                if (retrigVal == 0)
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: SetTriggerSource({1})", channel, value);

                    if (value == TRIGGER_SOURCE.INTERNAL)
                    {
                        trig = 0;
                    }
                    else if (value == TRIGGER_SOURCE.EXTERNAL)
                    {
                        trig = 1;
                    }
                    else if ((value == TRIGGER_SOURCE.SLAVE) && IsDPR500)
                    {
                        trig = 2;
                    }

                    if (trig >= 0)
                    {
                        // Set ths trigger source 
                        if (trig < 2)
                        {
                            SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_TRIGGER_SOURCE, trig);
                        }
                        else // trig == 2
                        {
                            SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_RETRIGGER_MODE, 1);
                        }
                        
                        config.LastTriggerSource = value;
                    }
                    else
                    {
                        // invalid value
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                               string.Format("{0}: Invalid Trigger Source value: {1}", channel, value));
                    }
                }
                else
                {
                    JSRDotNET_Logger.logstrVerbose("{0}: SetTriggerSource({1})", channel, value);

                    if (value == TRIGGER_SOURCE.INTERNAL)
                    {
                        trig = 0;
                    }
                    else if (value == TRIGGER_SOURCE.EXTERNAL)
                    {
                        trig = 1;
                    }
                    else if ((value == TRIGGER_SOURCE.SLAVE) && IsDPR500)
                    {
                        trig = 2;
                    }

                    if (trig >= 0)
                    {
                        // Only a DPR500 reaches this branch, since other models keep retrigVal at
                        // 0. Retrigger mode is cleared first because GetTriggerSource reports
                        // SLAVE while that mode is nonzero. Sending only the trigger source would
                        // leave the channel reading back as SLAVE.
                        if (trig < 2)
                        {
                            SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_RETRIGGER_MODE, 0);
                            SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_TRIGGER_SOURCE, trig);
                        }
                        else // trig == 2
                        {
                            SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_RETRIGGER_MODE, 1);
                        }
                        
                        config.LastTriggerSource = value;
                    }
                    else
                    {
                        // invalid value
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT,
                               string.Format("{0}: Invalid Trigger Source value: {1}", channel, value));
                    }
                }
            }
        }

        public double[] GetPulserVoltageValues(DPRChannel channel)
        {
            double[] voltageValues = null;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserVoltageValues()", channel);
                voltageValues = config.PulserVoltageValues;
            }

            return voltageValues ?? new double[0];
        }

        public double GetPulserVoltageMax(DPRChannel channel)
        {
            double retVal = 0.0;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserVoltageMax()", channel);
                retVal = config.PulserVoltageMax;
            }
            return retVal;
        }

        public double GetPulserVoltageMin(DPRChannel channel)
        {
            double retVal = 0.0;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserVoltageMin()", channel);
                retVal = config.PulserVoltageMin;
            }
            return retVal;
        }

        /// <summary>
        /// On a DPR500 the voltage index is the voltage in volts. Other models use it to index
        /// PulserVoltageValues, and an index outside the list gives 0.0.
        /// </summary>
        public double GetPulserVoltage(DPRChannel channel)
        {
            double pulserVoltage = 0.0;
            DPRPulserConfig config = getPulserConfig(channel, "Get PulserVoltage");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserVoltage()", channel);
                int idx = GetPulserVoltageIndex(channel);

                if (IsDPR500)
                {
                    pulserVoltage = Convert.ToDouble(idx);
                }
                else
                {
                    double[] voltageVals = config.PulserVoltageValues;
                    if (idx >= 0 && voltageVals.Length > idx)
                    {
                        pulserVoltage = config.PulserVoltageValues[idx];
                    }
                }
            }

            return pulserVoltage;
        }


        /// <summary>
        /// On a DPR500 the request is range-checked, then rounded to whole volts by Convert.ToInt32
        /// with ties to even, so 42.5 sends 42 and 43.5 sends 44. Other models pick the nearest
        /// list entry. An index of -1 throws INVALID_ARGUMENT.
        /// </summary>
        public void SetPulserVoltage(DPRChannel channel, double value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set PulserVoltage");
            if (config != null)
            {
                int idx = -1;
                JSRDotNET_Logger.logstrVerbose("{0}: SetPulserVoltage({1})", channel, value);
                if (IsDPR500)
                {
                    // A value outside Min..Max leaves idx at -1 and is refused below.
                    if (value <= config.PulserVoltageMax && value >= config.PulserVoltageMin)
                    {
                        idx = Convert.ToInt32(value);
                    }
                }
                else
                {
                    idx = findClosestIndex(config.PulserVoltageValues, value);
                }

                if (idx >= 0)
                {
                    SetPulserVoltageIndex(channel, idx);
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, 
                        string.Format("{0}: Invalid Pulser Voltage: {1}", channel, value));
                }
            }
        }

        /// <summary>
        /// Always returns the raw reply. A DPR500 reply is cached as both index and volts without a
        /// range check; other models cache index and voltage only when the reply is a valid
        /// PulserVoltageValues index.
        /// </summary>
        public int GetPulserVoltageIndex(DPRChannel channel)
        {
            int idx = -1;
            DPRPulserConfig config = getPulserConfig(channel, "Get PulserVoltageIndex");

            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulserVoltageIndex()", channel);
                idx = SolsaLix.DPRIOLib.Instance.DPRSendQuery(channel, DPRProtocol.QUERY_VOLTAGE);
                if (IsDPR500)
                {
                    config.LastPulserVoltageIndex = idx;
                    config.LastPulserVoltage = Convert.ToDouble(idx);
                }
                else
                {
                    double[] voltageVals = config.PulserVoltageValues;
                    if (idx >= 0 && voltageVals.Length > idx)
                    {
                        config.LastPulserVoltageIndex = idx;
                        config.LastPulserVoltage = config.PulserVoltageValues[idx];
                    }
                }
            }

            return idx;
        }

        /// <summary>
        /// Values outside the allowed range are dropped: nothing is sent, no cache changes and no
        /// exception is raised. The DPR500 range is PulserVoltageMin..PulserVoltageMax rounded to
        /// integers; other models accept 0..PulserVoltageValues.Length - 1.
        /// </summary>
        public void SetPulserVoltageIndex(DPRChannel channel, int value)
        {
            DPRPulserConfig config = getPulserConfig(channel, "Set PulserVoltageIndex");
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: SetPulserVoltageIndex({1})", channel, value);
                if (IsDPR500)
                {
                    // Set 0 to 100 => value is volts on DPR500
                    if (value >= Convert.ToInt32(config.PulserVoltageMin) &&
                        value <= Convert.ToInt32(config.PulserVoltageMax))
                    {
                        SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_VOLTAGE, value);
                        config.LastPulserVoltageIndex = value;
                        config.LastPulserVoltage = Convert.ToDouble(value);
                    }
                }
                else
                {
                    double[] voltageVals = config.PulserVoltageValues;
                    // Set 0 to 6 => value is index on DPR300
                    if (value >= 0 && voltageVals.Length > value)
                    {
                        SolsaLix.DPRIOLib.Instance.DPRSendCommand(channel, DPRProtocol.CMD_VOLTAGE, value);
                        config.LastPulserVoltageIndex = value;
                        config.LastPulserVoltage = voltageVals[value];
                    }
                }
            }
        }

        /// <summary>
        /// A DPR500 always reports false; other models ask the connection. The per-channel
        /// HasFrontPanel that other methods read is a separate property.
        /// </summary>
        public bool GetHasFrontPanel()
        {
            bool retVal = false;

            JSRDotNET_Logger.logstrVerbose("{0}: GetHasFrontPanel()", this);
            if (!IsDPR500)
            {
                retVal = Connection.HasFrontPanel;
            }

            return retVal;
        }

        /// <summary>
        /// Only non-DPR500 models have a PRF list. A DPR500 throws OPERATION_NOT_SUPPORTED, since
        /// GetPRF derives its rate from a numerator and divisor instead.
        /// </summary>
        public double[] GetPulseRepetitionFrequencyValues(DPRChannel channel)
        {
            double[] prfValues = null;
            DPRPulserConfig config = getPulserConfig(channel);
            if (config != null)
            {
                JSRDotNET_Logger.logstrVerbose("{0}: GetPulseRepetitionFrequencyValues()", channel);
                if (!IsDPR500)
                {
                    prfValues = config.PrfValues;
                }
                else
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, 
                        string.Format("{0}: Instrument does not support a PRF Index Values", channel));
                }
            }
            return prfValues ?? new Double[0];
        }

        /// <summary>
        /// Returns a flat array of alternating keys and values, e.g. "InstrumentModel", model,
        /// "InstrumentSerialNum", serial. Revisions are integer character codes turned back into
        /// one-character strings. A missing pulser or receiver adds a single "NONE" value after its
        /// model key. The DPR500-only entries change the array length, so readers must walk the
        /// pairs rather than use fixed positions. InstrumentAddress is added twice. A null channel
        /// throws NullReferenceException.
        /// </summary>
        public string[] GetInfo(DPRChannel channel)
        {
            string[] info;
            List<string> tempList = new List<string>();

            tempList.Add("InstrumentModel");
            tempList.Add(ModelName);

            tempList.Add("InstrumentSerialNum");
            tempList.Add(SerialNum);

            tempList.Add("InstrumentAddress");
            tempList.Add(Connection.Address.ToString());

            tempList.Add("ReceiverFWVersion");
            tempList.Add(((char)m_connection.FirmwareRev).ToString());

            tempList.Add("InstrumentHWRevision");
            tempList.Add(((char)m_connection.HardwareRev).ToString());

            tempList.Add("PulserModel");
            DPRPulserConfig pConfig;
            if (channel.IsPulserConnected && channel.PulserConfig != null)
            {
                pConfig = channel.PulserConfig;
                tempList.Add(pConfig.PulserModelName);

                if (IsDPR500)
                {
                    tempList.Add("PulserSerialNum");
                    tempList.Add(pConfig.SerialNumber);

                    // The pulser hardware serial pair is added only when that serial has visible
                    // characters; the receiver hardware serial below is added on every DPR500.
                    if(!string.IsNullOrWhiteSpace(pConfig.HardwareSerialNumber))
                    {
                        tempList.Add("PulserHWSerialNum");
                        tempList.Add(pConfig.HardwareSerialNumber);
                    }
                }

                tempList.Add("PulserHWRevision");
                tempList.Add(((char)pConfig.HardwareRev).ToString());
            }
            else
            {
                tempList.Add("NONE");
            }

            tempList.Add("ReceiverModel");
            DPRReceiverConfig rConfig;
            if (channel.IsChannelConnected && channel.ReceiverConfig != null)
            {
                rConfig = channel.ReceiverConfig;
                tempList.Add(rConfig.ModelString);

                if (IsDPR500)
                {
                    tempList.Add("ReceiverHWSerialNum");
                    tempList.Add(rConfig.HardwareSerialNumber);
                }

                tempList.Add("ReceiverHWRevision");
                tempList.Add(((char)rConfig.HardwareRev).ToString());
            }
            else
            {
                tempList.Add("NONE");
            }


            tempList.Add("SerialPortName");
            tempList.Add(m_connection.SerialPortName);

            tempList.Add("InstrumentAddress");
            tempList.Add(m_connection.Address.ToString());

            tempList.Add("DaisyChainDepth");
            tempList.Add(m_connection.DaisyDepth.ToString());

            info = tempList.ToArray();

            return info;
        }

        /// <summary>
        /// When debugOp is null, a channel that is not connected returns its config as is, which
        /// may be null. Callers that pass no debugOp must therefore check for null. When debugOp is
        /// given, a missing config throws DEVICE_NOT_READY.
        /// </summary>
        protected DPRPulserConfig getPulserConfig(DPRChannel channel, String debugOp = null)
        {
            // A null channel throws whether or not debugOp is given. The message puts ": " after
            // debugOp only when debugOp has visible characters, giving "<channel>: Get PRF: Pulser
            // not ready".
            if (channel == null ||
                (((debugOp != null)) && (!channel.IsPulserConnected || channel.PulserConfig == null)))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY,
                    string.Format("{0}: {1}{2}Pulser not ready", 
                        (channel != null) ? channel.ToString() : Connection.ToString(), 
                        debugOp, (!String.IsNullOrWhiteSpace(debugOp))? ": " : ""));

            }

            return channel.PulserConfig;
        }

        /// <summary>
        /// Receiver counterpart of getPulserConfig, with the same null-channel and labelled checks.
        /// Here readiness means IsChannelConnected plus a non-null ReceiverConfig, and without a
        /// label a null ReceiverConfig is returned as is.
        /// </summary>
        protected DPRReceiverConfig getReceiverConfig(DPRChannel channel, String debugOp = null)
        {
            if ((channel == null) ||
                (((debugOp != null)) && (!channel.IsChannelConnected || channel.ReceiverConfig == null)))
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_READY,
                    string.Format("{0}: {1}{2}Receiver not ready",
                        (channel != null) ? channel.ToString() : Connection.ToString(), 
                        debugOp, (!String.IsNullOrWhiteSpace(debugOp)) ? ": " : ""));
            }

            return channel.ReceiverConfig;
        }


        /// <summary>
        /// Extracts model names from a SIM serial number string using the keys "PA=", "PB=", "RA="
        /// and "RB=". A name is P or R, then the upper-cased letter after the key (only L, H or U),
        /// then '0' and the next character. So "PA=h5" gives "PH05" and "RA=U3" gives "RU03". For
        /// PA and RA, the text "DPR300" after the key gives the name "DPR300". PA and RA must be
        /// present or ArgumentException is thrown. PB and RB are optional and give an empty string
        /// when absent.
        /// </summary>
        protected void parsePRModelNamesFromSerialNum(String serialNum,
            out String pulserNameA, out String rcvrNameA,
            out String pulserNameB, out String rcvrNameB)
        {
            int idx;

            StringBuilder pb = new StringBuilder();
            pb.Append("P");
            idx = serialNum.IndexOf("PA=");
            if (idx < 0)
            {
                throw new ArgumentException(string.Format("SIM serial number '{0}' missing keyword string 'PA='.", serialNum));
            }
           
            // caution the start string DPR300 eval for non NULL pulserA info
            if(serialNum.Substring(idx+3).StartsWith("DPR300"))
            {
                pulserNameA = "DPR300";
            }
            else
            {
                // don't know what the character could be "or else" so break out 
                // the bad values explicitly
                char c = char.ToUpper(serialNum[idx + 3]);
                switch (c)
                {
                    case 'L':
                        pb.Append("L");
                        break;
                    case 'H':
                        pb.Append("H");
                        break;
                    case 'U':
                        pb.Append("U");
                        break;
                    default:
                        throw new ArgumentException(string.Format("SIM serial number bad char (not l, h or u) in pulserA name '{0}' idx: {1}", serialNum, idx));
                }

                pb.Append("0");
                // The key must be followed by at least two characters; a serial number ending
                // right after the letter throws IndexOutOfRangeException here.
                pb.Append(serialNum[idx + 4]);

                pulserNameA = pb.ToString();
            }


            // reset stringBuilder & do B 
            pb = new StringBuilder();
            if (serialNum.Contains("PB="))
            {
                pb.Append("P");
                idx = serialNum.IndexOf("PB=");
                if (idx < 0)
                {
                    throw new ArgumentException(string.Format("SIM serial number '{0}' missing keyword string 'PB='.", serialNum));
                }

                // don't know what the character could be "or else" so break out 
                // the bad values explicitly
                char c = char.ToUpper(serialNum[idx + 3]);
                switch (c)
                {
                    case 'L':
                        pb.Append("L");
                        break;
                    case 'H':
                        pb.Append("H");
                        break;
                    case 'U':
                        pb.Append("U");
                        break;
                    default:
                        throw new ArgumentException(string.Format("SIM serial number bad char (not l, h or u) in pulserB name '{0}' idx: {1}", serialNum, idx));
                }

                pb.Append("0");
                pb.Append(serialNum[idx + 4]);
            }
            // Without "PB=", pb was never filled, so pulserNameB is an empty string; rcvrNameB
            // follows the same rule for "RB=".
            pulserNameB = pb.ToString();

            // reset stringBuilder & do rcvr A
            pb = new StringBuilder();
            pb.Append("R");

            idx = serialNum.IndexOf("RA=");
            if (idx < 0)
            {
                throw new ArgumentException(string.Format("SIM serial number '{0}' missing keyword string 'RA='.", serialNum));
            }
            // caution the start string DPR300 eval for non NULL pulserA info
            if (serialNum.Substring(idx+3).StartsWith("DPR300"))
            {
                rcvrNameA = "DPR300";
            }
            else
            {
                // don't know what the character could be "or else" so break out 
                // the bad values explicitly
                char c = char.ToUpper(serialNum[idx + 3]);
                switch (c)
                {
                    case 'L':
                        pb.Append("L");
                        break;
                    case 'H':
                        pb.Append("H");
                        break;
                    case 'U':
                        pb.Append("U");
                        break;
                    default:
                        throw new ArgumentException(string.Format("SIM serial number bad char (not l, h or u) in rvcrA name '{0}' idx: {1}", serialNum, idx));
                }

                pb.Append("0");
                pb.Append(serialNum[idx + 4]);
                rcvrNameA = pb.ToString();
            }

            // reset stringBuilder & do B 
            pb = new StringBuilder();
            if (serialNum.Contains("RB="))
            {
                pb.Append("R");
                idx = serialNum.IndexOf("RB=");
                if (idx < 0)
                {
                    throw new ArgumentException(string.Format("SIM serial number '{0}' missing keyword string 'RB='.", serialNum));
                }

                // don't know what the character could be "or else" so break out 
                // the bad values explicitly
                char c = char.ToUpper(serialNum[idx + 3]);
                switch (c)
                {
                    case 'L':
                        pb.Append("L");
                        break;
                    case 'H':
                        pb.Append("H");
                        break;
                    case 'U':
                        pb.Append("U");
                        break;
                    default:
                        throw new ArgumentException(string.Format("SIM serial number bad char (not l, h or u) in rcvrB name '{0}' idx: {1}", serialNum, idx));
                }

                pb.Append("0");
                pb.Append(serialNum[idx + 4]);
            }
            rcvrNameB = pb.ToString();
        }

        #endregion

        #region Polling
        /// <summary>
        /// Environment.TickCount value at the last PollingComplete; the constructor sets it to 0
        /// before any poll has run.
        /// </summary>
        protected int m_lastPollTime;

        /// <summary>
        /// True when more than pollInterval milliseconds have passed since the last
        /// PollingComplete. An argument of 0 or less means ZALRAVEXDotNET_DPR.PollingInterval is
        /// used. Example: last poll at 10000, now 10600, interval 500 gives 600 &gt; 500, so
        /// polling is due. In the default unchecked context the int subtraction stays correct when
        /// the tick counter wraps to negative, as long as the gap is under about 24.9 days.
        /// </summary>
        public bool NeedsPolling(int pollInterval = -1)
        {
            if(pollInterval <= 0)
            {
                pollInterval = ZALRAVEXDotNET_DPR.PollingInterval;
            }

            return ((Environment.TickCount - m_lastPollTime) > pollInterval);
        }

        /// <summary>
        /// Callers mark a poll as finished here, and NeedsPolling measures from this moment.
        /// </summary>
        public void PollingComplete(bool pulserPresent)
        {
            m_lastPollTime = Environment.TickCount;
        }
        #endregion
    }
}
