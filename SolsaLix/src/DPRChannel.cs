using System;
using System.Collections.Generic;
using System.Threading;
using ValroLio;

namespace SolsaLix {

	internal class DPRChannel
	{
		#region private fields

		protected DPRInstrument		  m_dprDevice;

		protected DPRPulserConfig     m_pulserConfig;
		protected bool                m_pulserReady;
		protected DPRReceiverConfig   m_receiverConfig;

		protected bool				  m_initInProgress;
		protected bool				  m_refreshInProgress;
		protected bool				  m_receiverReady;
		protected int				  m_channelIdx;
		protected char				  m_channelChar;
		protected int				  m_lastPollTime;
		protected bool				  m_bLastTransactionTimedOut;
		protected Action<PulserReceiverState> m_stateCallback;


		#endregion

		// to help make sure that the trigger source gets set on the hardware when refreshed
		//  we store the last known value of trigger from here (as opposed to on the receiver config)
		internal TRIGGER_SOURCE m_lastKnownTriggerSource = TRIGGER_SOURCE.INTERNAL;


		public DPRChannel(DPRInstrument dprDevice, int channelIdx)
		{
			if (dprDevice == null)
				throw new ExceptionZALRAVEXDotNET(
						ERROR_CODE.INVALID_ARGUMENT,
						"DPR Instrument cannot be NULL");

			// The index must fall within CHANNEL_CHAR, which also supplies the letter used in log
			// and ToString output.
			if (channelIdx >= 0 &&
				channelIdx < DPRInstrument.CHANNEL_CHAR.Length)
			{
				m_dprDevice = dprDevice;
				m_channelIdx = channelIdx;
				m_channelChar = DPRInstrument.CHANNEL_CHAR[channelIdx];
			}
			else
				throw new ExceptionZALRAVEXDotNET(
						ERROR_CODE.INVALID_ARGUMENT,
						string.Format("Invalid channel index: {0}", channelIdx));

			m_initInProgress			= false;
			m_refreshInProgress			= false;
			m_pulserConfig				= null;
			m_pulserReady				= false;
			m_receiverConfig			= null;
			m_receiverReady				= false;
			m_lastPollTime				= Environment.TickCount;

			m_stateCallback				= null;

			JSRDotNET_Logger.logstrDefault("{0}: new channel[{1}]", Connection, m_channelChar);
		}

		public void SetStateCallback(Action<PulserReceiverState> callback)
		{
			m_stateCallback = callback;
		}

		// trigger an initialize (equivalent of DF protocol Refresh)
		public bool Refresh()
		{
			bool result = false;
			// Only the flag test-and-set is locked; the device call runs outside the lock so
			// Initialize can take the same lock.
			lock (this)
			{
				if (m_refreshInProgress)
					return false;
				m_refreshInProgress = true;
			}
			if (m_dprDevice != null)
			{
				result = m_dprDevice.Initialize(this);
			}
			else
				m_refreshInProgress = false;
			return result;
		}

		public bool Initialize(bool pulserConnected = false)
		{
			// A re-entrant or concurrent call returns false without touching state, so the
			// callback sees INITIALIZING only once per cycle.
			lock (this)
			{
				if (m_initInProgress)
				{
					JSRDotNET_Logger.logException("{0}: Initialize - Called while init in progress", this);

					return false;
				}
				m_initInProgress = true;
			}

			// A callback exception is logged, as the one at the end is, so m_initInProgress is
			// still cleared there.
			try
			{
				if (m_stateCallback != null)
					m_stateCallback(PulserReceiverState.INITIALIZING);
			}
			catch (Exception ex)
			{
				JSRDotNET_Logger.logException(ex, "{0}: Initialize - Exception during State Callback", this);
			}
			// All configs are dropped first, so IsPulserConnected and IsChannelConnected report
			// false until each part succeeds again.
			m_pulserReady = pulserConnected;
			m_pulserConfig = null;
			m_receiverReady = false;
			m_receiverConfig = null;
			try
			{
				if (initializeReceiverConfig())
				{
					try
					{
						// The receiver is marked ready before the pulser init, so a pulser failure
						// still leaves the channel usable and reported as NO_PULSER.
						m_receiverReady = true;
						m_pulserReady = initializePulserConfig(pulserConnected);

						// IMPORTANT: any pulser settings that depend on knowing both Pulser and Receiver
						//	  MUST be called after both are initalized
						//    call the method to finish off the Gain and TVG settings
						m_receiverConfig.SetPreampGain(m_pulserConfig.PreampGain);
					}
					catch (Exception ex)	// failed to contact pulser within retries
					{
						// Covers the SetPreampGain step too, so a failure there also leaves the
						// pulser marked not ready while the receiver stays ready.
						JSRDotNET_Logger.logException(ex, "{0}: Initialize - Exception during Pulser Init", this);
						m_pulserReady = false;
					}
				}
			}
			catch (Exception ex)
			{
				JSRDotNET_Logger.logException(ex, "{0}: Initialize - Exception during Receiver Init", this);
				m_receiverReady = false;
			}

			try
			{
				// Callback exceptions are caught so the in-progress flags below are always
				// cleared; otherwise every later init and refresh would be refused.
				if (m_stateCallback != null)
				{
					if (m_receiverReady)
					{
						if (m_pulserReady)
							m_stateCallback(PulserReceiverState.READY);
						else
							m_stateCallback(PulserReceiverState.NO_PULSER);
					}
					else
						m_stateCallback(PulserReceiverState.ERROR);
				}
			}
			catch (Exception ex)
			{
				JSRDotNET_Logger.logException(ex, "{0}: Initialize - Exception during State Callback", this);
			}

			// Clears both flags, ending a cycle started by either Refresh or startRefresh.
			lock (this)
			{
				m_initInProgress   = false;
				m_refreshInProgress = false;
			}
			// The result reflects only the receiver; a channel with no pulser still counts as
			// initialized.
			return m_receiverReady;
		}

		protected bool initializePulserConfig(bool pulserConnected)
		{
			JSRDotNET_Logger.logstrDefault("{0}: Initialize pulser config", this);
			m_pulserConfig = new DPRPulserConfig(this);

			return m_pulserConfig.Initialize(pulserConnected);
		}

		protected bool initializeReceiverConfig()
		{
			JSRDotNET_Logger.logstrDefault("{0}: Initialize receiver config", this);
			// The receiver config is always built with channel 0, regardless of m_channelIdx.
			double channel = 0d;
			m_receiverConfig = new DPRReceiverConfig(this, channel);

			return m_receiverConfig.Initialize();
		}

		public override string ToString()
		{
			if (m_dprDevice != null && m_dprDevice.Connection != null)
				return string.Format("{0} CHAN {1}", m_dprDevice.Connection, m_channelChar);
			return GetType().Name;
		}

		#region exposed properties

		public class DPRChannelComparer : IComparer<DPRChannel>
		{
			public int Compare(DPRChannel x, DPRChannel y)
			{
				// Orders channels by last poll time, oldest first. Raw TickCount values wrap about
				// every 24.9 days, so the order can invert across a wrap.
				return (x.LastPollTime.CompareTo(y.LastPollTime));
			}
		}

		public DPRPulserConfig PulserConfig { 
			get {return m_pulserConfig;}
		}

		public DPRReceiverConfig ReceiverConfig { 
			get {return m_receiverConfig;}
		}

		public bool IsPulserConnected
		{
			get
			{
				return ( IsChannelConnected &&
						m_pulserConfig != null && m_pulserReady);
			}
		}

		public bool IsChannelConnected
		{
			get { return (  m_receiverConfig != null && m_receiverReady ); }
		}

		public DPRInstrument Instrument
		{
			get {return m_dprDevice;}
		}

		public DPRConnection Connection
		{
			get {return m_dprDevice.Connection;}
		}

		public string PortName
		{
			get {return m_dprDevice.Connection.SerialPortName; }
		}

		public int LastPollTime
		{
			get { return (m_lastPollTime); }
		}

		public bool LastTransactionTimedOut
		{
			get { return (m_bLastTransactionTimedOut); }
			set { m_bLastTransactionTimedOut = value; }
		}

		public int FirmwareRevision
		{
			get { return m_dprDevice.FirmwareRevision; }
		}

		public int HardwareRevision
		{
			get { return m_dprDevice.HardwareRevision; }
		}

		public string ModelName
		{
			get { return m_dprDevice.ModelName; }
		}

		public string SerialNum
		{
			get { return m_dprDevice.SerialNum; }
		}

		public int ChannelIndex
		{
			get { return m_channelIdx; }
		}

		public char ChannelChar
		{
			get { return m_channelChar; }
		}

		public bool IsDPR500
		{
			get { return m_dprDevice.IsDPR500; }
		}

		// this seems to be the best we can do to detect G3 vs. G1/G2
		public bool IsDPR_G1_or_G2
		{
			get
			{
				bool result = false;
				if (!IsDPR500)
				{
					// The serial number is checked for "DF" or "DH" prefixes only on non-DPR500
					// units; DPR500 units always report false.
					string upper = m_dprDevice.SerialNum.ToUpperInvariant();
					result = (null != upper) &&
						(upper.StartsWith("DF") || upper.StartsWith("DH"));
				}
				return (result);
			}
		}

		public int PowerLEDBlinkRateIndex
		{
			get
			{
				return (m_dprDevice.GetPowerLEDBlinkRateIndex());
			}
			set
			{
				m_dprDevice.SetPowerLEDBlinkRateIndex(value);
			}
		}

		public string[] PowerLEDBlinkValues
		{
			get
			{
				return (m_dprDevice.GetPowerLEDBlinkValues());
			}
		}

		public double[] PulserCapacitors
		{
			get
			{
				return (m_dprDevice.GetPulserCapacitors(this));
			}
		}

		public double EnergyPerPulse
		{
			get
			{
				return (m_dprDevice.GetEnergyPerPulse(this));
			}
		}

		public int GainIndexMax
		{
			get
			{
				return (m_dprDevice.GetGainIndexMax(this));
			}
		}

		public double[] GainValues
		{
			get
			{
				return (m_dprDevice.GetGainValues(this));
			}
		}

		public int GainIndex
		{
			get
			{
				return (m_dprDevice.GetGainIndex(this));
			}
			set
			{
				m_dprDevice.SetGainIndex(this, value);
			}
		}

		public double GainStepSize
		{
			get { return m_dprDevice.GetGainStepSize(this); }
		}

		public double Gain
		{
			get
			{
				return (m_dprDevice.GetGain(this));
			}
			set
			{
				m_dprDevice.SetGain(this, value);
			}
		}

		public bool HasFractionalGain
		{
			get
			{
				return m_dprDevice.GetHasFractionalGain(this);
			}
		}

		public double GainMax
		{
			get
			{
				return (m_dprDevice.GetGainMax(this));
			}
		}

		public double GainMin
		{
			get
			{
				return (m_dprDevice.GetGainMin(this));
			}
		}

		public string PulserModelName
		{
			get
			{
				return (m_dprDevice.GetPulserModelName(this));
			}
		}

		public string ReceiverModelName
		{
			get
			{
				return (m_dprDevice.GetReceiverModelName(this));
			}
		}

		public double Bandwidth
		{
			get
			{
				return (m_dprDevice.GetBandwidth(this));
			}
		}

		public double[] DampingValues
		{
			get
			{
				return (m_dprDevice.GetDampingValues(this));
			}
		}

		public int DampingIndex
		{
			get
			{
				return (m_dprDevice.GetDampingIndex(this));
			}
			set
			{
				m_dprDevice.SetDampingIndex(this, value);
			}
		}

		public PULSER_IMPEDANCE PulserImpedance
		{
			get
			{
				return (m_dprDevice.GetPulserImpedance(this));
			}
			set
			{
				m_dprDevice.SetPulserImpedance(this, value);
			}
		}

		public TRIGGER_IMPEDANCE TriggerImpedance
		{
			get
			{
				return (m_dprDevice.GetTriggerImpedance(this));
			}
			set
			{
				m_dprDevice.SetTriggerImpedance(this, value);
			}
		}

			// indicates whether or not power limit (aka technician) mode is on
		public POWER_LIMIT PulserPowerLimitStatus
		{
			get
			{
				return (m_dprDevice.GetPulserPowerLimitStatus(this));
			}
		}

		// indicates whether or not the pulser is currently pulsing
		public IS_PULSING PulserIsPulsing
		{
			get
			{
				return (m_dprDevice.GetPulserIsPulsing(this));
			}
		}

		public string[] EnergyIndexValueNames
		{
			get
			{
				return (m_dprDevice.GetEnergyIndexValueNames(this));
			}
		}

		public int EnergyIndex
		{
			get
			{
				return (m_dprDevice.GetEnergyIndex(this));
			}
			set
			{
				m_dprDevice.SetEnergyIndex(this, value);
			}
		}

		public RECEIVER_MODE ReceiverMode
		{
			get
			{
				return (m_dprDevice.GetReceiverMode(this));
			}
			set
			{
				m_dprDevice.SetReceiverMode(this, value);
			}
		}

		public bool HasThruMode
		{
			get
			{
				return (m_dprDevice.GetHasThruMode(this));
			}
		}

		public int HighPassFilterIndex
		{
			get
			{
				return (m_dprDevice.GetHighPassFilterIndex(this));
			}
			set
			{
				m_dprDevice.SetHighPassFilterIndex(this, value);
			}
		}

		public double[] HighPassFilterValues
		{
			get
			{
				return (m_dprDevice.GetHighPassFilterValues(this));
			}
		}

		public int LowPassFilterIndex
		{
			get
			{
				return (m_dprDevice.GetLowPassFilterIndex(this));
			}
			set
			{
				m_dprDevice.SetLowPassFilterIndex(this, value);
			}
		}

		public double[] LowPassFilterValues
		{
			get
			{
				return (m_dprDevice.GetLowPassFilterValues(this));
			}
		}

		public bool PulserEnable
		{
			get
			{
				return (m_dprDevice.GetPulserEnable(this));
			}
			set
			{
				m_dprDevice.SetPulserEnable(this, value);
			}
		}


		public int RawPRFDivisor
		{
			get
			{
				return (m_dprDevice.GetRawPRFDivisor(this));
			}
			set
			{
				m_dprDevice.SetRawPRFDivisor(this, value);
			}
		}

		public double PRF
		{
			get
			{
				return (m_dprDevice.GetPRF(this));
			}
			set
			{
				m_dprDevice.SetPRF(this, value);
			}
		}

		public double PRFMin
		{
			get { return (m_dprDevice.GetPRFMin(this)); }
		}

		public int PRFNumerator
		{
			get {return (m_dprDevice.GetPRFNumerator(this));}
		}

		public double PRFMax
		{
			get { return (m_dprDevice.GetPRFMax(this)); }
		}

		public TRIGGER_SOURCE TriggerSource
		{
			get
			{
				// Each read also refreshes the cached source that is kept for reapplying on
				// refresh.
				m_lastKnownTriggerSource = m_dprDevice.GetTriggerSource(this);
				return (m_lastKnownTriggerSource);
			}
			set
			{
				m_dprDevice.SetTriggerSource(this, value);
				// The cache is updated only after the device call returns, so a failed set leaves
				// the previous value.
				m_lastKnownTriggerSource = value;
			}
		}

		public double[] PulserVoltageValues
		{
			get
			{
				return (m_dprDevice.GetPulserVoltageValues(this));
			}
		}

		public double PulserVoltageMax
		{
			get
			{
				return (m_dprDevice.GetPulserVoltageMax(this));
			}
		}

		public double PulserVoltageMin
		{
			get
			{
				return (m_dprDevice.GetPulserVoltageMin(this));
			}
		}

		public double PulserVoltage
		{
			get
			{
				return (m_dprDevice.GetPulserVoltage(this));
			}
			set
			{
				m_dprDevice.SetPulserVoltage(this, value);
			}
		}

		public int PulserVoltageIndex
		{
			get
			{
				return (m_dprDevice.GetPulserVoltageIndex(this));
			}
			set
			{
				m_dprDevice.SetPulserVoltageIndex(this, value);
			}
		}

		public bool HasFrontPanel
		{
			get
			{
				return (m_dprDevice.GetHasFrontPanel());
			}
		}

		public double[] PulseRepetitionFrequencyValues
		{
			get
			{
				return (m_dprDevice.GetPulseRepetitionFrequencyValues(this));
			}
		}

		public string[] Info
		{
			get
			{
				return (m_dprDevice.GetInfo(this));
			}
		}

		#endregion

		public bool CheckIfPulserIsConnected()
		{
			bool result = false;

			try {
				if (IsDPR500)
				{
					// first, check whether we believe a pulser is connected
					if (IsPulserConnected)
					{
						// then if a pulser seems to be connected, make sure we can get an answer from it
						string name = DPRPulserConfig.GetPulserModelName(this);
						// A pulser counts as present only if the model-name query answers with
						// something other than "NONE"; an exception counts as absent.
						result = (name != "NONE");
					}
				}
				else
				{
					// on G3, this requires a trip to the pulser
					//  so it is a decent way to check if the pulser is connected on this channel

					m_dprDevice.GetPowerLEDBlinkRateIndex();
					result = true;
				}
			}
			catch (Exception ex)
			{
				JSRDotNET_Logger.logException(ex, "{0}: {1} exception during Pulser Check", this, ex.GetType().Name);
				result = false;
			}
			// Always reports pulsing as false here, so a check from this path clears
			// LastPulserEnable when the pulser is still present.
			PollingComplete(result, false);
			return result;
		}

		public bool NeedsPolling(int pollInterval = -1)
		{
			bool result = false;

			lock (this)
			{
				// No polling happens while an init or refresh is running, which keeps poll results
				// from racing the reinitialization.
				if (!m_refreshInProgress &&
					!m_initInProgress)
				{
					// A non-positive interval selects a default: 2000 ms while either part is not
					// ready, so recovery is detected sooner, otherwise the global polling
					// interval.
					if (pollInterval <= 0)
					{
						if (!m_receiverReady || !m_pulserReady)
							pollInterval = 2000;
						else
							pollInterval = ZALRAVEXDotNET_DPR.PollingInterval;
					}
					// The subtraction stays correct across a TickCount wrap; for example
					// int.MinValue + 10 minus int.MaxValue - 10 gives 21.
					if ((Environment.TickCount - m_lastPollTime) > pollInterval)
						result = true;
				}
			}

			return(result);
		}

		public void PollingComplete(bool pulserPresent, bool pulserPulsing)
		{
			// The poll time is stamped before the init check, so NeedsPolling backs off even when
			// this result is discarded.
			m_lastPollTime = Environment.TickCount;

			// check to see if we are in the process of getting initialized
			lock (this)
			{
				if (m_refreshInProgress || m_initInProgress)
					return;     // if we got initialized, no reason to check here -
								//   particularly because our pulser info is in an intermediate (and possibly bogus) state
			}

			// Runs only after the init check above, so a poll result never overwrites pulser state
			// that an in-flight Initialize is rebuilding. A poll reporting no pulser triggers a
			// refresh only when one was previously connected.
			if (IsPulserConnected && (null != m_pulserConfig))
			{
				// previously detected a pulser and had some communications with it

				// check that it is still there (on G3, this will also check the pulsing status
				//   for safety interlock, because that same response includes that info
				if (!pulserPresent)
				{
					JSRDotNET_Logger.logException("{0}: !!!Pulser not found!!!", this);

					// pulser not detected, mark as not present
					// start init cycle
					startRefresh(false);
				}
				else
				{
					// pulser present update what we know about safety interlock
					// NOTE: IT IS IMPORTANT THAT THIS IS ONE OF THE FIRST
					//   THINGS DONE ON POLLING and must be done quickly and without breaking into a thread to
					//   trigger a refresh.  Otherwise, Pulser Off may be false, and someone could end up touching
					//   a live LEMO cable.
					m_pulserConfig.LastPulserEnable = pulserPulsing;
				}
			}
			// just detected a pulser
			else if (pulserPresent)
			{
				// Always true when reached, because the branch above already handled the connected
				// case; a first detection queues a full re-initialize on the thread pool.
				if (!IsPulserConnected || (null == m_pulserConfig))
				{
					// first pulser detect kick off init
					startRefresh(true);
				}
			}
		}

		/// <summary>
		/// Only one refresh can be pending at a time; a second call while one is in progress does
		/// nothing. The flag set here is cleared at the end of Initialize.
		/// </summary>
		protected void startRefresh(bool present)
		{
			lock (this)
			{
				if (m_refreshInProgress)
					return;
				m_refreshInProgress = true;
			}

			// On loss the channel is marked not ready and the listener is told immediately, rather
			// than waiting for the queued initialize to finish.
			if (!present)
			{
				m_pulserReady = false;

				// tell the state machine to go back to NO_PULSER; a callback exception is logged so
				// the initialize below is still queued and clears m_refreshInProgress
				try
				{
					if (m_stateCallback != null)
						m_stateCallback(PulserReceiverState.NO_PULSER);
				}
				catch (Exception ex)
				{
					JSRDotNET_Logger.logException(ex, "{0}: startRefresh - Exception during State Callback", this);
				}
			}

			// The queued work always passes true, whatever the caller reported; the present
			// argument only decides whether readiness is dropped first.
			ThreadPool.QueueUserWorkItem((obj) =>
				{
					WorkItem_Initialize(true);
				});
		}

		/// <summary>
		/// If the device were null the flag would be cleared here; otherwise it stays set until
		/// Initialize resets it.
		/// </summary>
		protected void WorkItem_Initialize(bool pulserConnected)
		{
			if (m_dprDevice != null)
			{
				m_dprDevice.Initialize(this);
			}
			else
				m_refreshInProgress = false;
		}
	}

}
