using System;
using System.Linq;
using System.Text;
using ValroLio;

namespace SolsaLix
{
	/// <summary class="ValroLio_API">
	/// <para>A class in the JSR.NET SDK.</para>
	/// <para>Contains information regarding a pulser model's
	/// electronic settings (PRF, capacitors, voltage, damping).
	/// </para>
	/// </summary>
    internal class DPRPulserConfig
    {
		#region Constants

		/// <summary>
		/// The PRF Numerator value for DPR300 models.
		/// </summary>
        public const int iPRF_NUMERATOR = 12000000;
		/// <summary>
		/// The PRF Numerator value for DPR300 models.
		/// </summary>
		public const double dblPRF_NUMERATOR = 12000000.0;
		/// <summary>
		/// DPR500: PRF = DPR500_PRF_FACTOR / raw divisor, the numerator GetPRF reads back with.
		/// </summary>
		public const double DPR500_PRF_FACTOR = dblPRF_NUMERATOR;
		/// <summary>
		/// The maximum 'raw' PRF value for DPR500 models.
		/// </summary>
		/// <remarks>
		/// <para>The DPR500 models compute their PRF values in a different manner.
		/// In this case, the Raw PRF value represents the number of times per minute
		/// the pulser will trigger.</para>
		/// </remarks>
        public const int iMAX_RAW_PRF_DPR500 = 65535;
		/// <summary>
		/// String constant for NO pulsers.
		/// </summary>
		/// <remarks>
		/// <para>This value is returned for DPR300 and when no DPR500 pulser is connected.</para>
		/// <para>This is a string constant; hence it is shown as a field, but must be accessed as a property.</para>
		/// </remarks>
		public const string sNO_PULSER = "NONE";
		/// <summary>
		/// The 'model' constant for the DPR300
		/// </summary>
		public const string sMODEL_DPR300 = "DPR300";
		/// <summary>
		/// A string constant representing the RP-U1 model
		/// </summary>
		public const string sMODEL_RPU1 = "RP-U1";
		/// <summary>
		/// A string constant representing the RP-U2 model
		/// </summary>
		public const string sMODEL_RPU2 = "RP-U2";
		/// <summary>
		/// A string constant representing the RP-U3 model
		/// </summary>
		public const string sMODEL_RPU3 = "RP-U3";
		/// <summary>
		/// A string constant representing the RP-U4 model
		/// </summary>
		public const string sMODEL_RPU4 = "RP-U4";
		/// <summary>
		/// A string constant representing the RP-U5 model
		/// </summary>
		public const string sMODEL_RPU5 = "RP-U5";
		/// <summary>
		/// A string constant representing the RP-U6 model
		/// </summary>
		public const string sMODEL_RPU6 = "RP-U6";
		/// <summary>
		/// A string constant representing the RP-H1 model
		/// </summary>
		public const string sMODEL_RPH1 = "RP-H1";
		/// <summary>
		/// A string constant representing the RP-H2 model
		/// </summary>
		public const string sMODEL_RPH2 = "RP-H2";
		/// <summary>
		/// A string constant representing the RP-H3 model
		/// </summary>
		public const string sMODEL_RPH3 = "RP-H3";
		/// <summary>
		/// A string constant representing the RP-H4 model
		/// </summary>
		public const string sMODEL_RPH4 = "RP-H4";
		/// <summary>
		/// A string constant representing the RP-H6 model
		/// </summary>
		public const string sMODEL_RPH6 = "RP-H6";
		/// <summary>
		/// A string constant representing the RP-L1 model
		/// </summary>
		public const string sMODEL_RPL1 = "RP-L1";
		/// <summary>
		/// A string constant representing the RP-L2 model
		/// </summary>
		public const string sMODEL_RPL2 = "RP-L2";
		/// <summary>
		/// A string constant representing the RP-L3 model
		/// </summary>
		public const string sMODEL_RPL3 = "RP-L3";
		/// <summary>
		/// A string constant representing the RP-L4 model
		/// </summary>
		public const string sMODEL_RPL4 = "RP-L4";
		/// <summary>
		/// A string constant representing the RP-L6 model
		/// </summary>
		public const string sMODEL_RPL6 = "RP-L6";
		/// <summary>
		/// A string constant representing the RP-L7 model
		/// </summary>
		public const string sMODEL_RPL7 = "RP-L7";
		/// <summary>
		/// Character constant for the Water-immersion pulser
		/// </summary>
		public const char cPULSER_TYPE_L = 'L';
		/// <summary>
		/// Character constant for the Immersion pulser
		/// </summary>
		public const char cPULSER_TYPE_H = 'H';
		/// <summary>
		/// Character constant for the Contact pulsers
		/// </summary>
		public const char cPULSER_TYPE_U = 'U';
		/// <summary>
		/// Character constant for 'no pulser' or an uninitialized state
		/// </summary>
		public const char cPULSER_TYPE_NONE = '?';
		protected const int ECHO_ONLY_SUPPORTED = 1;
		protected const int ECHO_THRU_SUPPORTED = 2;
		//
		protected const int ECHO_ONLY_BIT_MASK = 0;
		protected const int ECHO_THRU_BIT_MASK = 0x40; //00000000 01000000
		protected const int ECHO_BIT_SHIFT = 6; //Right-bits to shift to preserve only 1 bit (00000000 000000xy where x=HasThru, y=HasEcho)
		protected const int DAMPING_BIT_MASK = 0x30; //00000000 00110000
		protected const int DAMPING_BIT_SHIFT = 4; //Right-bits to shift to preserve only 1 bit(00000000 000000xy)
		protected const int ENERGY_BIT_MASK = 0x80; //00000000 10000000
		protected const int ENERGY_BIT_SHIFT = 7; //Right-bits to shift to preserve only 1 bit (00000000 0000000x) (z=Low/High energy setting = Index 0 or 1)
		//
		protected const int DPR300_ENERGY_LEVELS = 4; //Number of energy settings
		/// <summary>
		/// The gain for "Pulser Voltage"
		/// </summary>
		protected const double DEFAULT_PREAMP_GAIN = 8.0;

		/// <summary>
		/// The DPR channel this pulser configuration belongs to.
		/// </summary>
		protected DPRChannel m_channel;
		/// <summary>
		/// String representing the Pulser Model (i.e. "DPR300")
		/// </summary>
		protected string m_modelString;
		/// <summary>
		/// char representing the pulser's type (i.e. 'U', 'H', 'L')
		/// </summary>
		protected char m_chrType;
		/// <summary>
		/// String representing the pulser's Serial Number.
		/// </summary>
		protected string m_serialNumber;
		/// <summary>
		/// Hardware Revision (0x41 = 'A', 0x42 = 'B', etc). Only relevant for DPR300.
		/// </summary>
		protected int m_hardwareRev;
		/// <summary>
		/// String representing the pulser's hardware Serial Number.
		/// </summary>
		protected string m_hardwareSerialNumber;
		/// <summary>
		/// The total count of damping settings available.
		/// </summary>
		protected int m_dampingCount;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_dampingBitMask;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_dampingShift;
		/// <summary>
		/// Array of all damping values.
		/// </summary>
		protected double[] m_dampingValues;
		/// <summary>
		/// Array of the 4 damping limits.
		/// </summary>
		/// <remarks>
		/// <para>All values are equal for DPR300 and are returned from the DPRGetPluserConfig.</para>
		/// <para>For DPR500 models, these are the 4 maximum PRF values (one for
		/// each damping setting) corresponding to Energy Level #1 (e.g. low or high).</para>
		/// <para>Only DPR500 accessor function "DPRGetPluserConfig" reads this information from the device.</para>
		/// <para>It is possible, however, for the limits to change if the Energy is changed
		/// on the DPR500 (depending on the value).  In that case, this value may not be correct
		/// until the pulser is queried again using the "DPRGetPulserConfig" function.</para>
		/// </remarks>
		protected double[] m_prfLimits;
		/// <summary>
		/// Minimum acceptable PRF for this model.
		/// </summary>
		protected double m_minPrf;
		/// <summary>
		/// A list of the acceptable PRF values for the pulser (only pertains to DPR300).
		/// </summary>
		/// <remarks>
		/// <para>These values are found by dividing Pulser::PRF_NUMERATOR (12000000) by
		/// the list of values obtained in DPR300's Transfer String (from Get Pulser Config).</para>
		/// <para>This value will remain empty if the model is DPR500.</para>
		/// </remarks>
		protected double[] m_prfValues;
		/// <summary>
		/// Preamplifier gain value for Pulser Voltage.
		/// </summary>
		protected double m_preampGain;
		/// <summary>
		/// Count of the number of different Energy Settings for this model.
		/// </summary>
		protected int m_energyCount;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_energyBitMask;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_energyShift;
		/// <summary>
		/// Array of Capacitor values.
		/// </summary>
		protected double[] m_capacitorsPF;
		/// <summary>
		/// Indicates whether the current model supports ECHO/THRU mode.
		/// </summary>
		protected bool m_bHasThru;
		/// <summary>
		/// Indicates whether the current model supports ECHO only mode.
		/// </summary>
		protected bool m_bHasEcho;
		/// <summary>
		/// Represents the count of the number of ECHO/THRU settings (1 or 2).
		/// </summary>
		protected int m_echoThruCount;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_echoThruShift;
		/// <summary>
		/// Used by DPR300 to preserve and shift bits.
		/// </summary>
		protected int m_echoThruBitMask;
		/// <summary>
		/// For DPR300 models, the minimum Pulser Voltage (from device pulser configuration).
		/// </summary>
		protected double m_voltsMin;
		/// <summary>
		/// For DPR300 models, the maximum Pulser Voltage (from device pulser configuration).
		/// </summary>
		protected double m_voltsMax;
		/// <summary>
		/// Array of all discrete pulser voltage configurations.
		/// </summary>
		protected double[] m_pulserVoltageValues;
		/// <summary>
		/// Value for the last voltage for which the device was configured.
		/// </summary>
		protected double? m_lastVoltage;
		/// <summary>
		/// Index into the voltage array for the last Voltage setting to the device.
		/// </summary>
		protected int? m_lastVoltageIdx;
		/// <summary>
		/// Index into the energy array for the last Energy setting given to the device.
		/// </summary>
		protected int? m_lastEnergyIdx;
		/// <summary>
		/// The last PRF frequency value given to the device.
		/// </summary>
		protected double? m_lastPrf;
		/// <summary>
		/// The last PRF 'divisor value given' to the device.
		/// </summary>
		protected int? m_lastPrfDivisor;
		/// <summary>
		/// Stores the last Trigger Source that was set for DPR500.
		/// </summary>
		protected TRIGGER_SOURCE? m_lastTrigSource;
		/// <summary>
		/// Stores the last Pulser Enable/Disable flag that was given to device.
		/// </summary>
		protected bool? m_lastPulserEnable;

		/// <summary>
		/// DPR channel character corresponding to the DPR Channel (e.g. a, b, c, d)
		/// </summary>
		public char ChannelChar { get { return m_channel.ChannelChar; } }
		/// <summary>
		/// The PRF Numerator (12000000) as an integer.
		/// </summary>
		public int PrfNumerator { get { return DPRPulserConfig.iPRF_NUMERATOR; } }
		/// <summary>
		/// The PRF Numerator (12000000) as a double.
		/// </summary>
		public double PrfNumeratorDouble { get { return Convert.ToDouble(DPRPulserConfig.iPRF_NUMERATOR); } }
		/// <summary>
		/// String representing the model of this pulser.
		/// </summary>
		public string ModelString
		{
			get { return this.m_modelString; }
		}
		/// <summary>
		/// Obtains the character representing the type of the pulser.
		/// </summary>
		/// <remarks>
		/// <para>There are only types:</para>
		/// <list type="number">
		/// <item>'L' Water Emersion (Dual)</item>
		/// <item>'H' Immersion (Single or Dual)</item>
		/// <item>'U' Contact (Single)</item>
		/// </list>
		/// </remarks>
		public char ChrType
		{
			get { return this.m_chrType; }
		}
		/// <summary>
		/// String representing the Serial Number of the pulser.
		/// </summary>
		public string SerialNumber
		{
			get { return this.m_serialNumber; }
		}
		/// <summary>
		/// Integer representing the hardware revision of the pulser.
		/// </summary>
		/// <remarks>
		/// <para>Only of use in the DPR300.</para>
		/// </remarks>
		public int HardwareRev
		{
			get { return this.m_hardwareRev; }
		}
		/// <summary>
		/// String representing the Serial Number of the hardware.
		/// </summary>
		/// <remarks>
		/// <para>Only of use in the DPR300.</para>
		/// </remarks>
		public string HardwareSerialNumber
		{
			get { return this.m_hardwareSerialNumber; }
		}
		/// <summary>
		/// Count of the number of damping settings for the current device.
		/// </summary>
		public int DampingCount
		{
			get { return this.m_dampingCount; }
		}
		/// <summary>
		/// Integer Bit-mask used by DPR300 devices to set damping bits in the set pulser configuration command bits.
		/// </summary>
		public int DampingBitMask
		{
			get { return this.m_dampingBitMask; }
		}
		/// <summary>
		/// Integer representing the bit shift for the Damping bit.
		/// </summary>
		/// <remarks>
		/// <para>This value is used by the DPR300 when setting pulser configuration commands.</para>
		/// </remarks>
		public int DampingShift
		{
			get { return this.m_dampingShift; }
		}
		/// <summary>
		/// Array of all damping values.
		/// </summary>
		public double[] DampingValues
		{
			get { return this.m_dampingValues; }
		}
		/// <summary>
		/// The maximum PRF for this model.  
		/// </summary>
		public double MaxPrf
		{
			// The first limit entry is the maximum PRF. For a DPR500 this is the energy-index-0
			// limit.
			get { return this.m_prfLimits[0]; }
		}
		/// <summary>
		/// The minimum PRF for this model.
		/// </summary>
		public double MinPrf
		{
			get { return this.m_minPrf; }
		}
		/// <summary>
		/// Array of values representing the PRF settings of the current pulser.
		/// </summary>
		public double[] PrfValues
		{
			get { return this.m_prfValues; }
		}
		/// <summary>
		/// Count of the number of Energy settings for the pulser.
		/// </summary>
		public int EnergyCount
		{
			get { return this.m_energyCount; }
		}
		/// <summary>
		/// Integer Bit-mask used by DPR300 devices to set energy bits in the set pulser configuration command bits.
		/// </summary>
		public int EnergyBitMask
		{
			get { return this.m_energyBitMask; }
		}
		/// <summary>
		/// Integer representing the bit shift for the Energy bit.
		/// </summary>
		/// <remarks>
		/// <para>This value is used by the DPR300 when setting pulser configuration commands.</para>
		/// </remarks>
		public int EnergyShift
		{
			get { return this.m_energyShift; }
		}
		/// <summary>
		/// Property that determines whether the model geometry:
		/// particularly, whether the device can receive dual transducer signals or not.
		/// </summary>
		public bool HasThru
		{
			get { return this.m_bHasThru; }
		}
		/// <summary>
		/// Property that indicates whether the pulser has an ECHO mode or not (if HasThru = TRUE).
		/// </summary>
		public bool HasEcho
		{
			get { return this.m_bHasEcho; }
		}
		/// <summary>
		/// Count of the number of Echo/Thru mode settings the current pulser supports.
		/// </summary>
		public int EchoThruCount
		{
			get { return this.m_echoThruCount; }
		}
		/// <summary>
		/// Integer representing the bit shift for the Echo/Thru bit.
		/// </summary>
		/// <remarks>
		/// <para>This value is used by the DPR300 when setting pulser configuration commands.</para>
		/// </remarks>
		public int EchoThruShift
		{
			get { return this.m_echoThruShift; }
		}
		/// <summary>
		/// Integer Bit-mask used by DPR300 devices to set Echo/Thru bits in the set pulser configuration command bits.
		/// </summary>
		public int EchoThruBitMask
		{
			get { return this.m_echoThruBitMask; }
		}
		/// <summary>
		/// The Preamplifier gain value for Pulser Voltage (for current model).
		/// </summary>
		public double PreampGain
		{
			get { return this.m_preampGain; }
		}
		/// <summary>
		/// Pulser's Minimum voltage (dependent upon current damping value for DPR500).
		/// </summary>
		public double PulserVoltageMin
		{
			get { return this.m_voltsMin; }
		}
		/// <summary>
		/// Pulser's Maximum Voltage.
		/// </summary>
		public double PulserVoltageMax
		{
			get { return this.m_voltsMax; }
		}
		/// <summary>
		/// Array of Pulser Voltage settings for the current model.
		/// </summary>
		public double[] PulserVoltageValues
		{
			get { return this.m_pulserVoltageValues; }
		}
		/// <summary>
		/// Array of all capacitance values for the current pulser.
		/// </summary>
		public double[] CapacitorsPF
		{
			get { return this.m_capacitorsPF; }
		}
		/// <summary>
		/// Accessor function to determine whether device belongs to family DPR500.
		/// </summary>
		public bool IsDPR500
		{
			get { return m_channel.IsDPR500; }
		}
		/// <summary>
		/// String representing the current pulser model for the device.
		/// </summary>
		/// <remarks>
		/// <para>For DPR500 models, if a pulser is connected to the DPR.  If it isn't
		/// this will return NO_PULSER.</para>
		/// <para>For DPR300, this will always return an empty string.</para>
		/// </remarks>
		public string PulserModelName
		{
			get
			{
				if (IsDPR500)
				{
					if (!m_channel.IsPulserConnected)
						return sNO_PULSER;

					// The model is only re-read while the pulser is disabled, matching
					// GetPulserModelName, which skips the query for an enabled pulser.
					if (!m_channel.PulserEnable)
					{
						//Recheck the pulser
						string newModel = GetPulserModelName(m_channel);
						// The comparison is against the cached model string. A change to or from
						// "NONE" also triggers re-initialization.
						if (newModel != this.m_modelString) //Attached to our device
						{
							ValroLio.JSRDotNET_Logger.logstrDefault("{0}: Pulser Name changed: {1} => {2} - Reinitializing", m_channel, m_modelString, newModel);
							// Re-initializing resets all the last-sent values to null. Power-limit
							// checks then report false until new settings are sent.
							this.Initialize(newModel != sNO_PULSER);
						}
					}
					return this.m_modelString;
				}
				else
				{
					return String.Empty;
				}
			}
		}
		/// <summary>
		/// The last voltage given to the pulser.
		/// </summary>
		public double? LastPulserVoltage
		{
			get { return m_lastVoltage; }
			set { m_lastVoltage = value; }
		}
		/// <summary>
		/// Index into voltage array for last voltage value given to device.
		/// </summary>
		public int? LastPulserVoltageIndex
		{
			get { return m_lastVoltageIdx; }
			set { m_lastVoltageIdx = value; }
		}
		/// <summary>
		/// The last Energy index given to the device.
		/// </summary>
		public int? LastEnergyIndex
		{
			get { return m_lastEnergyIdx; }
			set { m_lastEnergyIdx = value; }
		}
		/// <summary>
		/// Last PRF value[frequency] given to the device.
		/// </summary>
		public double? LastPrf
		{
			get { return m_lastPrf; }
			set { m_lastPrf = value; }
		}
		/// <summary>
		/// Last PRF divisor value[frequency divisor] given to the device.
		/// </summary>
		public int? LastPrfDivisor
		{
			get { return m_lastPrfDivisor; }
			set { m_lastPrfDivisor = value; }
		}
		/// <summary>
		/// Last 'Trigger Source' value given to the DPR500 device.
		/// </summary>
		public TRIGGER_SOURCE? LastTriggerSource
		{
			get { return m_lastTrigSource; }
			set { m_lastTrigSource = value; }
		}
		/// <summary>
		/// Last enable config given to the device.
		/// </summary>
		public bool? LastPulserEnable
		{
			get { return m_lastPulserEnable; }
			set { m_lastPulserEnable = value; }
		}
		#endregion

		#region Public Getters/Utility Methods

		/// <summary>
		/// Constructor ensures that a valid channel is provided.
		/// </summary>
		/// <param name="channel">DPR Channel Family Member Device</param>
		/// <exception cref="ExceptionZALRAVEXDotNET"></exception>
		public DPRPulserConfig(DPRChannel channel)
		{
			// A null channel is rejected, since every property and query dereferences m_channel.
			if (channel == null)
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");

			this.m_channel = channel;
			resetValues();
		}

		/// <summary>
		/// Resets all pulser information to uninitialized state.
		/// </summary>
		protected void resetValues()
		{
			m_modelString = sNO_PULSER;
			m_chrType = cPULSER_TYPE_NONE;
			m_serialNumber = "";
			m_hardwareRev = 0; //NONE
			m_hardwareSerialNumber = "";
			// Damping - how the pulse bursts get constructed
			m_dampingCount = 0;
			m_dampingBitMask = 0;
			m_dampingShift = 0;
			m_dampingValues = new double[] { };
			// Prf
			m_prfLimits = new double[] { 10000, 10000, 10000, 10000 };
			// This default is 12000000/65535 + 1 ≈ 184.1. For a DPR300, setModelDPR300 later
			// overwrites it with the first table PRF.
			m_minPrf = dblPRF_NUMERATOR / iMAX_RAW_PRF_DPR500 + 1.0;
			m_prfValues = new double[] { };
			m_preampGain = DEFAULT_PREAMP_GAIN;
			// Energy - capacitors, throughput settings
			m_energyCount = 0;
			m_energyBitMask = 0;
			m_energyShift = 0;
			m_capacitorsPF = new double[] { };
			// Echo/Thru mode - 1 or 2 throughput modes
			m_bHasThru = false;
			m_bHasEcho = true;
			m_echoThruCount = 0;
			m_echoThruShift = 0;
			m_echoThruBitMask = 0;
			// Puser settings
			m_voltsMin = 100; // DPR-300 values (also connected DPR-500)
			m_voltsMax = 100;
			m_pulserVoltageValues = new double[] { };
			m_lastVoltage = null;
			m_lastVoltageIdx = null;
			m_lastEnergyIdx = null;
			m_lastPrf = null;
			m_lastPrfDivisor = null;
			m_lastTrigSource = null;
		}

		/// <summary>
		/// Initializes all values for the current pulser model based on the type of pulser connected.
		/// </summary>
		/// <param name="isConnected">Whether a pulser is connected or not.</param>
		/// <remarks>
		/// <para>Initializes all values for the current pulser model based on the type of pulser connected.</para>
		/// <para>All values are set based on whether the DPR board is a DPR300 or DPR500.</para>
		/// </remarks>
		public bool Initialize(bool isConnected = true)
		{
			// Everything is reset first, so no values from a previous model survive a model
			// change. This includes the last-sent voltage, energy and PRF.
			resetValues(); //Reset everything

			//If 'isConnected' passed in, verify that DPR Unit is indeed connected
			if (isConnected)
			{
				try
				{
					// A failed query, or any exception during it, is treated as no pulser. The
					// channel then falls back to the disconnected defaults instead of propagating
					// the error.
					isConnected = queryPulserInfo(); //Query device for pulser configuration
				}
				catch (Exception)
				{
					isConnected = false;
				}
			}

			// Initialize returns false in two cases: when the caller passes false, and when the
			// device reports no pulser. Either way the disconnected defaults are applied after
			// resetValues.
			if (!isConnected || m_modelString == sNO_PULSER)
			{
				ValroLio.JSRDotNET_Logger.logstrDefault("{0}: Pulser is not connected", m_channel);
				isConnected = false;
				initializeDisconnected();
			}
			else
			{
				ValroLio.JSRDotNET_Logger.logstrDefault("{0}: Pulser Config - Initialize({1}{2})", m_channel, m_modelString, 
					m_channel.IsDPR_G1_or_G2 ? "-RevGx, " : "" );

				//First, Pulser Model
				switch (m_modelString.ToUpper()) //Check DPR model 
				{
					case sMODEL_DPR300: setModelDPR300(); break;
					case sMODEL_RPU1: setModelPU01(); break;
					case sMODEL_RPU2: setModelPU02(); break;
					case sMODEL_RPU3: setModelPU03(); break;
					case sMODEL_RPU4: setModelPU04(); break;
					case sMODEL_RPU5: setModelPU05(); break;
					case sMODEL_RPU6: setModelPU06(); break;
					case sMODEL_RPH1: setModelPH01(); break;
					case sMODEL_RPH2: setModelPH02(); break;
					case sMODEL_RPH3: setModelPH03(); break;
					case sMODEL_RPH4: setModelPH04(); break;
					case sMODEL_RPH6: setModelPH06(); break;
					case sMODEL_RPL1: setModelPL01(); break;
					case sMODEL_RPL2: setModelPL02(); break;
					case sMODEL_RPL3: setModelPL03(); break;
					case sMODEL_RPL4: setModelPL04(); break;
					case sMODEL_RPL6: setModelPL06(); break;
					case sMODEL_RPL7: setModelPL07(); break;
					default:
						throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_PULSER_UNKNOWN, 
							String.Format("{0}: Unknown pulser model: '{1}'", m_channel, m_modelString), "");
				}				
			}

			return isConnected;
		}

		/// <summary>
		/// Checks PRF solely for DPR300 to determine whether the preset PRF is over the preset limit.
		/// </summary>
		/// <param name="overLimit">OUTPUT parameter, becomes true if the energy divisor is too high.</param>
		/// <returns>Returns TRUE if the test is successful.</returns>
		public bool GetDPR300PowerLimit(out bool overLimit)
		{
			//Default
			bool bRet = false;
			overLimit = false;

			if (!IsDPR500) //DPR300
			{
				// All three last-sent values must be known. Before the first set of voltage,
				// energy and PRF, the check reports false rather than guessing.
				if (m_lastEnergyIdx.HasValue && m_lastPrfDivisor.HasValue && m_lastVoltageIdx.HasValue)
				{
					// A -1 result means the indices were out of range or the device is not a
					// DPR300. In that case bRet stays false, and overLimit stays false.
					int prfLimit = GetDPR300PRFLimit(m_lastEnergyIdx.Value, m_lastVoltageIdx.Value);
					if (prfLimit >= 0)
					{
						// The table value is compared against the PRF divisor index, not a
						// frequency in hertz. A divisor greater than the table entry counts as
						// over the limit.
						overLimit = (m_lastPrfDivisor.Value > prfLimit);
						bRet = true;
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Retrieves the maximum PRF for a DPR300 given specified voltage and energy indices.
		/// </summary>
		/// <param name="energyIndex">Energy Index (0 or 1)</param>
		/// <param name="voltageIndex">Voltage Index [0-15]</param>
		/// <returns>Returns the maximum limiting Prf for the DPR300.</returns>
		/// <remarks>
		/// <para>The maximum PRF for a DPR300 is limited throughout the voltage range in each energy level.</para>
		/// <para>This function retrieves the limit for a single voltage/energy condition.</para>
		/// <para>EnergyIndex may be 0 or 1, but only first row of index is used for Voltage &lt; 500V.</para>
		/// </remarks>
		public int GetDPR300PRFLimit(int energyIndex, int voltageIndex)
		{
			//Valid for DPR300 only
			if (!IsDPR500)  //DPR300
			{
				if (energyIndex >= 0 && energyIndex < m_energyCount
					&& voltageIndex >= 0 && voltageIndex < m_pulserVoltageValues.Length)
				{
					// Dpr300_900VPrfLimits is read as a flat row-major table of 16 columns per
					// energy row. For example, energyIndex 2 and voltageIndex 5 read element
					// 16*2+5 = 37. There are only 4 rows, so m_energyCount must not exceed 4, and
					// m_pulserVoltageValues must not exceed 16 entries, or the index runs past the
					// table.
					return Dpr300_900VPrfLimits[DPRPulserConfig.HIGH_VOLTAGE_PRF_COLS * energyIndex + voltageIndex];
				}
			}

			return -1;
		}

		/// <summary>
		/// Checks PRF to determine whether the currently assigned PRF for DPR500 exceeds the preset limit
		/// corresponding to the currently assigned Energy.
		/// </summary>
		/// <param name="overLimit">OUTPUT parameter, becomes true if the PRF over the limit.</param>
		/// <returns>Returns TRUE if the test is successful.</returns>
		public bool GetDPR500PowerLimit(out bool overLimit)
		{
			bool bRet = false;
			overLimit = false;

			if (IsDPR500)
			{
				if (m_lastEnergyIdx.HasValue && m_lastPrf.HasValue)
				{
					double prfLimit = GetDPR500PRFLimit(m_lastEnergyIdx.Value);
					if (prfLimit >= 0)
					{
						overLimit = m_lastPrf.Value > prfLimit;
						bRet = true;
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Retrieves the maximum PRF for a DPR500 given specified energy index.
		/// </summary>
		/// <param name="energyIndex">Energy Index (0 or 1)</param>
		/// <returns>Returns the maximum limiting Prf for the specified Energy Index (for DPR500).</returns>
		/// <remarks>
		/// <para>The maximum PRF for a DPR500 is limited according to the energy index.</para>
		/// <para>This function retrieves the appropriate PRF for the given Energy index.</para>
		/// </remarks>
		public double GetDPR500PRFLimit(int energyIndex)
		{
			if (IsDPR500)
			{
				if(energyIndex >= 0 && energyIndex < m_energyCount)
					return m_prfLimits[energyIndex];
			}

			return -1;
		}
		#endregion //Public Getters

		#region Protected Setters

		/// <summary>
		/// Sets the pulser model-specific damping settings
		/// </summary>
		/// <param name="values">Array of damping values</param>
		protected void setDamping(double[] values)
		{
			// A null or empty array leaves an empty array with a count of 0, never null. This
			// keeps the Length reads elsewhere valid.
			if (values != null && values.Length > 0)
			{
				m_dampingCount = values.Length;
				m_dampingValues = values;
			}
			else
			{
				m_dampingCount = 0;
				m_dampingValues = new double[] { };
			}

			// The mask and shift are assigned even when the damping array is empty. They are fixed
			// protocol constants, independent of the values.
			m_dampingBitMask = DPRPulserConfig.DAMPING_BIT_MASK;
			m_dampingShift = DPRPulserConfig.DAMPING_BIT_SHIFT;
		}

		/// <summary>
		/// Sets the pulser model-specific high-low energy setting.
		/// </summary>
		/// <param name="count">The count of available energy settings (either 2 or 4)</param>
		protected void setEnergy(int count)
		{
			m_energyCount = count;
			m_energyBitMask = DPRPulserConfig.ENERGY_BIT_MASK;
			m_energyShift = DPRPulserConfig.ENERGY_BIT_SHIFT;
		}

		/// <summary>
		/// Sets the preset array of capacitor values.
		/// </summary>
		/// <param name="capValues"></param>
		protected void setCapacitors(double[] capValues)
		{
			// A null or empty input is stored as an empty array, never null.
			if (capValues != null && capValues.Length > 0)
				m_capacitorsPF = capValues;
			else
				m_capacitorsPF = new double[] { };
		}

		/// <summary>
		/// Sets the pulser model-specific Single transducer (Echo) or Dual transcuder (Echo or Thru)
		/// setting.
		/// </summary>
		/// <param name="count">The count of echo/thru settings available (either 1 or 2)</param>
		/// <remarks>
		/// <para>This checks to see whether the inputted value is
		/// at least 2 (at least 2 echo/thru settings), and
		/// sets the value of the "HasThru" flag to true.</para>
		/// <para>Subclasses who use this setting should always call with 'Count' = 2 if they
		/// have ECHO/THRU support, and 'Count' = 1 if ECHO only.</para>
		/// </remarks>
		protected void setEchoThru(int count)
		{
			m_echoThruCount = count;
			//Has ECHO always
			m_bHasEcho = true;
			//Has THRU if count = 2
			m_bHasThru = count > 1;

			m_echoThruShift = DPRPulserConfig.ECHO_BIT_SHIFT;
			if (m_bHasThru)
				m_echoThruBitMask = DPRPulserConfig.ECHO_THRU_BIT_MASK;
			else
				m_echoThruBitMask = DPRPulserConfig.ECHO_ONLY_BIT_MASK;
		}
		

		/// <summary>
		/// Sets the pulser model-specific minimum and maximum voltage settings (in volts).
		/// </summary>
		/// <param name="iMin">Minimum voltage</param>
		/// <param name="iMax">Maximum voltage</param>
		/// <remarks>
		/// <para>This function sets voltage values for DPR500 models.  (Uses the inputted minimum and maximum volt values
		/// to construct an array containing ALL voltages in between 'iMin' and 'iMax'.</para>
		/// </remarks>
		protected void setDPR500Volts(int iMin, int iMax)
		{
			//Take 2 volts and calculate the range...
			int count = iMax - iMin + 1;

			//Min, Max volt values
			m_voltsMax = iMax;
			m_voltsMin = iMin;

			//Full array of voltage values the device accepts
			m_pulserVoltageValues = new double[count];
			for (int i = 0; i < count; ++i)
				m_pulserVoltageValues[i] = Convert.ToDouble(iMin + i);
		}
		
		/// <summary>
		/// Sets the value of 'm_voltsMax' based on the inputted value for the (DPR300's)
		/// maximum pulser voltage.
		/// </summary>
		/// <param name="iMax">Maximum Pulser Voltage for DPR300, either 475 or 900 volts</param>
		/// <remarks>
		/// <para>This function only affects DPR300 models.</para>
		/// </remarks>
		protected void setDPR300Volts(int iMax)
		{
			int iMaxVolt = iMax;

			// Only the two known maximums are accepted. The minimum is then the first table entry,
			// 100 V in both tables.
			switch (iMaxVolt)
			{
				case DPRPulserConfig.HIGH_VOLTAGE:
					//Max voltage of 900 volts
					m_pulserVoltageValues = DPRPulserConfig.s_DPR300VoltageValues900;
					break;
				case DPRPulserConfig.LOW_VOLTAGE:
					//Max voltage of 475 volts
					m_pulserVoltageValues = DPRPulserConfig.s_DPR300VoltageValues475;
					break;
				default:
					//This shouldn't happen, but just in case
					throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_BAD_VALUE_FROM_DEVICE,
					    String.Format("{0}: Invalid DPR300 Max Volts: {1}", m_channel, iMax), "");
			}

			m_voltsMax = Convert.ToDouble(iMax);
			m_voltsMin = m_pulserVoltageValues[0];
		}
		#endregion //Protected Setters

		#region Protected Models

		//
		//Here, we define methods corresponding to each pulser model.
		//Each model needs different settings with regard to:
		// PRF Limits
		// Damping
		// Energy Capacitors
		// Pulser Voltages
		// Echo/Thru
		// Voltage
		// Preamp Gain
		//
		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U1
		/// </summary>
		protected void setModelPU01()
		{
			// Damping
			double[] damping = { 100, 50, 21, 17 };
			// Energy
			double[] capacitors = { 293.4, 782.4 };
			// Prf
			double[] prfLimits = { 20000, 20000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_ONLY_SUPPORTED);
			setDPR500Volts(143, 143);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U2
		/// </summary>
		protected void setModelPU02()
		{
			// RP-U2 uses exactly the RP-U1 settings.
			setModelPU01();
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U3
		/// </summary>
		protected void setModelPU03()
		{
			// Damping
			double[] damping = { 50 };
			// Energy
			double[] capacitors = { 293.4 };
			// Prf
			double[] prfLimits = { 20000, 20000, 0, 0 };

			setDamping(damping);
			// There is one capacitor, so the energy count is 1. Only m_prfLimits[0] is reachable
			// through GetDPR500PRFLimit.
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_ONLY_SUPPORTED);
			setDPR500Volts(143, 143);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U4
		/// </summary>
		protected void setModelPU04()
		{
			// Damping
			double[] damping = { 100, 50, 21, 17 };
			// Energy
			double[] capacitors = { 293.4, 782.4 };
			// Prf
			double[] prfLimits = { 50000, 50000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_ONLY_SUPPORTED);
			setDPR500Volts(143, 155);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U5
		/// </summary>
		protected void setModelPU05()
		{
			// Damping
			double[] damping = { 100, 50, 23, 19 };
			// Energy
			double[] capacitors = { 247 };
			// Prf
			double[] prfLimits = { 50000, 50000, 0, 0 };

			setDamping(damping);
			// There is one capacitor, so the energy count is 1. Only m_prfLimits[0] is reachable
			// through GetDPR500PRFLimit.
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_ONLY_SUPPORTED);
			setDPR500Volts(138, 145);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 14;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-U6
		/// </summary>
		protected void setModelPU06()
		{
			// Damping
			double[] damping = { 100, 50, 21, 17 };
			// Energy
			double[] capacitors = { 293.4, 782.4 };
			// Prf
			double[] prfLimits = { 50000, 50000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_ONLY_SUPPORTED);
			setDPR500Volts(143, 155);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 20;
		}
		
		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-H1
		/// </summary>
		protected void setModelPH01()
		{
			// Damping
			double[] damping = { 100, 50, 33, 25 };
			// Energy
			double[] capacitors = { 47, 147 };
			// Prf
			double[] prfLimits = { 20000, 10000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_THRU_SUPPORTED);
			setDPR500Volts(330, 400);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-H2
		/// </summary>
		protected void setModelPH02()
		{
			// RP-H2 uses exactly the RP-H1 settings.
			setModelPH01();
		}
		
		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-H3
		/// </summary>
		protected void setModelPH03()
		{
			setModelPH04();
			// This must follow setModelPH04, which sets the gain to 8. This line overrides it.
			m_preampGain = 20;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-H4
		/// </summary>
		protected void setModelPH04()
		{
			// Damping
			double[] damping = { 100, 50, 33, 25 };
			// Energy
			double[] capacitors = { 47, 147 };
			// Prf
			double[] prfLimits = { 50000, 50000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_THRU_SUPPORTED);
			setDPR500Volts(330, 380);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-H6
		/// </summary>
		protected void setModelPH06()
		{
			setModelPH04();
			// This must follow setModelPH04, which sets the gain to 8. This line overrides it.
			m_preampGain = 20;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L1
		/// </summary>
		protected void setModelPL01()
		{
			// Damping
			double[] damping = { 330, 104, 44, 34 };
			// Energy
			double[] capacitors = { 330, 2530 };
			// Prf
			double[] prfLimits = { 5000, 5000, 0, 0 };

			setDamping(damping);
			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_THRU_SUPPORTED);
			setDPR500Volts(275, 500);
			m_prfLimits = prfLimits;
			setCapacitors(capacitors);
			m_preampGain = 8;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L2
		/// </summary>
		protected void setModelPL02()
		{
			setModelPL01();
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L7
		/// </summary>
		protected void setModelPL07()
		{
			setModelPL01();
			// This reuses every RP-L1 setting and only widens the voltage range. The call must
			// come after setModelPL01, or the range would be overwritten.
			setDPR500Volts(100, 500);
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L3
		/// </summary>
		protected void setModelPL03()
		{
			setModelPL02();
			// This must follow setModelPL02, which sets the gain to 8. This line overrides it.
			m_preampGain = 15;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L4
		/// </summary>
		protected void setModelPL04()
		{
			// RP-L4 uses exactly the RP-L2 settings, which are the RP-L1 settings.
			setModelPL02();
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the model RP-L6
		/// </summary>
		protected void setModelPL06()
		{
			setModelPL02();
			// This must follow setModelPL02, which sets the gain to 8. This line overrides it.
			m_preampGain = 20;
		}

		/// <summary>
		/// Sets the values of various properties corresponding to the DPR300.
		/// </summary>
		protected void setModelDPR300()
		{
			// DPR-300 Pulser Model Settings:
			// Energy
			double[] capacitors = { 310, 620, 1300, 2600 };
			
			//Set based on the hardware revision.
			if (m_channel.IsDPR_G1_or_G2)
				setDamping(DPRPulserConfig.dampingsForDPR300_G1_or_G2);
			else
				setDamping(DPRPulserConfig.dampingsForHWRevAorB);

			setEnergy(capacitors.Length);
			setEchoThru(DPRPulserConfig.ECHO_THRU_SUPPORTED);
			setCapacitors(capacitors);
			// The voltage table depends on the maximum volts the connection reports. Any value
			// other than 900 or 475 throws, so the DPR configuration must already have been read.
			setDPR300Volts(m_channel.Connection.DPR300MaxVolts); //Get from DPR, if properly set by Get DPR Configuration
			//
			m_prfValues = DPRPulserConfig.s_DPR300PRFValues;
			//End DPR-300 Pulser Model Settings
			m_preampGain = 8;
			// All four limits are the last table entry, 5000. m_minPrf becomes the first entry,
			// 100. This relies on s_DPR300PRFValues being non-empty and sorted ascending.
			double lastPRF = m_prfValues[m_prfValues.Length - 1];
			m_prfLimits = new double[] { lastPRF, lastPRF, lastPRF, lastPRF };
			m_minPrf = m_prfValues[0];
		}
		#endregion //Protected Models

		#region Protected Utilities

		/// <summary>
		/// Calculates the energy per pulse for the current settings.
		/// </summary>
		/// <param name="correctionMultiplier">Multiplier input variable [actual energy = input * calculated value]</param>
		/// <param name="microJoules">Output variable will contain energy directly calculated from settings.</param>
		/// <returns>Returns TRUE if the device is properly set up to give "Energy Per Pulse".</returns>
		/// <remarks>
		/// <para>This method calculates the energy per pulse by getting the last energy value given to the device.</para>
		/// <para>If the energy value has not yet been presented to the device, this method will return FALSE.</para>
		/// </remarks>
		public bool CalculateEnergyPerPulse(double correctionMultiplier, out double microJoules)
		{
			bool bRet = false;
			microJoules = 0;

			// This only checks the upper bound of the energy index. The capacitor array length
			// must equal m_energyCount, which setEnergy(capacitors.Length) in every model setter
			// keeps true.
			if (m_lastVoltage.HasValue && m_lastEnergyIdx.HasValue && m_capacitorsPF != null && m_lastEnergyIdx.Value < m_energyCount)
			{
				//Get last Voltage set value
				double lastVoltage = m_lastVoltage.Value;

				//Get last Energy index
				int energyIdx = m_lastEnergyIdx.Value;

				//Obtain energy value in picofarads
				double capacitanceF = m_capacitorsPF[energyIdx];
				// The capacitor values are picofarads; multiplying by 1E-12 gives farads, despite
				// the local name. With E = 0.5*C*V^2 the result is in joules, and the next step
				// scales it to microjoules. For example, 310 pF at 100 V with multiplier 1 gives
				// 0.5*310e-12*100*100 = 1.55e-6 J, which is 1.55 µJ.
				double capacitanceUF = capacitanceF * 1E-12;

				double calcEnergy = 0.5 * capacitanceUF * lastVoltage * lastVoltage * correctionMultiplier;
				microJoules = calcEnergy * 1E6;
				bRet = true;
			}

			return bRet;
		}

		/// <summary>
		/// Static utility method to determine the appropriate string to identify the connected pulser model.
		/// </summary>
		/// <param name="channel">DPR Channel being queried</param>
		/// <returns>Returns a string that represents the model of the currently connected pulser.
		/// Returns string "NONE" if no pulser is connected, or "DPR300" if this is a DPR300 model.</returns>
		/// <exception cref="ExceptionZALRAVEXDotNET"></exception>
		/// <exception cref="ExceptionDPRIO"></exception>
		/// <remarks>
		/// <para>Returns string "DPR300" for DPR300, or "NONE" if no pulser is connected.</para>
		/// <para>For DPR500, uses DPRIOInterface implementation to retrieve a pulser model name string.</para>
		/// </remarks>
		public static string GetPulserModelName(DPRChannel channel)
		{
			DPRIOInterface dpr = DPRIOLib.Instance;
			byte[] buf = null;

			// Any channel that is not a DPR500 reports "DPR300" without any device query.
			string model = DPRPulserConfig.sMODEL_DPR300; //Initialize as the DPR300 by default
			if (channel == null)
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");

			if (channel.IsDPR500) //Only querying if it's a DPR500
			{
				bool pulserEnable = false;
				bool bPulserPresent = dpr.DPRIsPulserPresent(channel, out pulserEnable);
				if (!bPulserPresent) //No pulser is connected to the device at all
					return DPRPulserConfig.sNO_PULSER;
				else if(pulserEnable) //If the pulser is enabled, we can just retrieve+cache the model name
					return channel.PulserModelName; //Return cached model name instead of querying device

				//Otherwise we need to query...
				buf = dpr.DPRReadPulserModel(channel);
				if (buf == null || buf.Length < 4)
				{
					throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_PULSER_UNKNOWN, 
						String.Format("{0}: Pulser Model Name Response was invalid.", channel), "");
				}

				// Byte 1 of the model response holds the pulser type letter, and byte 3 holds the
				// model digit. This is why at least 4 bytes are required above. The letter is
				// upper-cased so that lower-case replies still match the type constants and the
				// model string switch.
				char chr = Char.ToUpper((char)buf[1]);
				switch (chr) //Check the pulser Character type
				{
					case DPRPulserConfig.cPULSER_TYPE_H:
					case DPRPulserConfig.cPULSER_TYPE_L:
					case DPRPulserConfig.cPULSER_TYPE_U:
						//Format: "RP-L1"
						model = String.Format("RP-{0}{1}", chr, (char)Char.ToUpper((char)buf[3]));
						break;
					default:
						ValroLio.JSRDotNET_Logger.logstrDefault("{0}: GetPulserModelName: Unrecognized Pulser Type: {1:X2}", channel, chr);
						throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_PULSER_UNKNOWN,
							String.Format("{0}: Unrecognized Pulser Type: {1:X2}", channel, chr), "");

				}
			}

			ValroLio.JSRDotNET_Logger.logstrDefault("{0}: GetPulserModelName: '{1}'", channel, model);
			return model;
		}

		#endregion
		
		/// <summary>
		/// Initializes device in the situation that nothing is connected, clearing all values.
		/// </summary>
		/// <remarks>
		/// <para>Sets 'modelString' to sNO_PULSER, hardware revision to 'A', and serial numbers to zeros.</para>
		/// </remarks>
		protected void initializeDisconnected()
		{
			//Initialize Disconnected
			m_modelString = sNO_PULSER;
			m_chrType = cPULSER_TYPE_NONE;
			//Only used by DPR300
			m_hardwareRev = 0x41; //'A' By default
			m_serialNumber = "000000";
			m_hardwareSerialNumber = "000000";

			ValroLio.JSRDotNET_Logger.logstrDefault("{0}: Pulser Config - Disconnected", m_channel);
		}

		/// <summary>
		/// Requests/obtains information about the connected pulser from the DPR device.
		/// </summary>
		/// <remarks>
		/// <para>Obtains the following information by querying the device:</para>
		/// <list type="number">
		/// <item>Connected pulser model</item>
		/// <item>Pulser serial number</item>
		/// <item>Pulser hardware serial number</item>
		/// <item>Hardware Revision number</item>
		/// </list>
		/// </remarks>
		protected bool queryPulserInfo()
		{
			DPRIOInterface dpr = DPRIOLib.Instance;
			//
			// This returned the current pulser model and hardware revision.
			m_hardwareRev = 0x41; //'A' By Default
			m_modelString = sNO_PULSER;
			m_chrType = cPULSER_TYPE_NONE;
			m_serialNumber = "000000";
			m_hardwareSerialNumber = "0000";

			ValroLio.JSRDotNET_Logger.logstrDefault("{0}: Pulser Config - Initialize", m_channel);

			byte[] buf;
			try
			{
				// Only ExceptionZALRAVEXDotNET is caught here. Other exceptions propagate to
				// Initialize, which treats them as disconnected.
				this.m_modelString = DPRPulserConfig.GetPulserModelName(m_channel); 
				ValroLio.JSRDotNET_Logger.logstrVerbose("{0}: Pulser Config - Pulser Model: '{1}'", m_channel, m_modelString);
			}
			catch (ExceptionZALRAVEXDotNET ex)
			{
				//Got an error back when querying the device
				ValroLio.JSRDotNET_Logger.logException(ex, "{0}: Exception querying Pulser Model Name", m_channel);
				return false;
			}

			// Serial numbers and the revision are only read from a connected DPR500. A DPR300
			// keeps the default placeholders set above.
			if (IsDPR500 && m_modelString != sNO_PULSER) //Querying a connected DPR500
			{
				try
				{
					// Inquiry 1 returns the pulser serial number. A reply of 5 bytes or fewer
					// counts as invalid, and the whole query then reports no pulser.
					buf = dpr.DPRSendInquiry(m_channel, 1, 80); //Serial Number Inquiry
					if (buf != null && buf.Length > 5)
						m_serialNumber = System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length).Trim();
					else
					{
						ValroLio.JSRDotNET_Logger.logException("{0}: Invalid response for Pulser Serial", m_channel);
						return false;
					}

					ValroLio.JSRDotNET_Logger.logstrVerbose("{0}: Pulser Config - Pulser S/N: {1}", m_channel, m_serialNumber);
				}
				catch (ExceptionZALRAVEXDotNET ex)
				{
					ValroLio.JSRDotNET_Logger.logException(ex, "{0}: Exception querying Pulser Serial", m_channel);
					return false;
				}

				try
				{
					// Inquiry 3 returns the hardware serial number. A reply of 5 bytes or fewer
					// counts as invalid.
					buf = dpr.DPRSendInquiry(m_channel, 3, 80);  //Hardware Serial Number
					if(buf != null && buf.Length > 5)
						m_hardwareSerialNumber = System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length).Trim();
					else
					{
						ValroLio.JSRDotNET_Logger.logException("{0}: Invalid response for Pulser HW Serial", m_channel);
						return false;
					}

					ValroLio.JSRDotNET_Logger.logstrVerbose("{0}: Pulser Config - Pulser HW S/N: {1}", m_channel, m_hardwareSerialNumber);
				}
				catch (ExceptionZALRAVEXDotNET ex)
				{
					ValroLio.JSRDotNET_Logger.logException(ex, "{0}: Exception querying Pulser HW Serial", m_channel);
					return false;
				}

				try
				{
					// Inquiry 2 returns the hardware revision. Only the first byte is kept, as a
					// character code such as 0x41.
					buf = dpr.DPRSendInquiry(m_channel, 2, 80);  //HW Revision Inquiry
					if (buf != null && buf.Length > 0)
						m_hardwareRev = buf[0];
					else
					{
						ValroLio.JSRDotNET_Logger.logException("{0}: Invalid response for Pulser HW Revision", m_channel);
						return false;
					}

					ValroLio.JSRDotNET_Logger.logstrVerbose("{0}: Pulser Config - Pulser Revision: {1}", m_channel, m_hardwareRev);
				}
				catch (ExceptionZALRAVEXDotNET ex)
				{
					ValroLio.JSRDotNET_Logger.logException(ex, "{0}: Exception querying Pulser HW Revision", m_channel);
					return false;
				}
			} //end if 'IsDPR500()'

			return m_modelString != DPRPulserConfig.sNO_PULSER; //Indicates valid pulser is connected.
		}

		#region Constant Arrays

		/// <summary>
		/// Array of PRF values for DPR300 separated from the other Get Config stuff
		/// To calculate PRF values, divide iPRF_NUMERATOR by this value.
		/// </summary>
		protected static double[] s_DPR300PRFValues = { 100.0, 200.0, 400.0, 600.0, 800.0, 1000.0, 1250.0, 1500.0, 1750.0, 2000.0, 2500.0, 3000.0, 3500.0, 4000.0, 4500.0, 5000.0 };
		/// <summary>
		/// Array of voltage values for the DPR300 with a max voltage of 475 Volts
		/// </summary>
		protected static double[] s_DPR300VoltageValues475 = { 100.0, 125.0, 150.0, 175.0, 200.0, 225.0, 250.0, 275.0, 300.0, 325.0, 350.0, 375.0, 400.0, 425.0, 450.0, 475.0 };
		/// <summary>
		/// Values of voltage for the 900V DPR300
		/// </summary>
		protected static double[] s_DPR300VoltageValues900 = { 100.0, 153.0, 207.0, 260.0, 313.0, 367.0, 420.0, 473.0, 527.0, 580.0, 633.0, 687.0, 740.0, 793.0, 847.0, 900.0 };
		/// <summary>
		/// Damping values for DPR300 Device Revisions A and B
		/// </summary>
		protected static double[] dampingsForHWRevAorB = { 331.0, 198.0, 142.0, 110.0, 92.0, 77.0, 67.0, 59.0, 52.0, 47.0, 43.0, 39.0, 37.0, 34.0, 32.0, 30.0 };
		/// <summary>
		/// Damping values for DPR300 Device Revisions G1 and G2
		/// </summary>
		protected static double[] dampingsForDPR300_G1_or_G2 = { 996.0, 449.1, 287.9, 213.0, 161.1, 134.6, 115.3, 101.0, 90.6, 81.6, 74.1, 67.9, 61.6, 57.3, 53.5, 50.2 };

		//Referenced in GetDPR300PRFLimit and setDPR300Volts...
		protected const int HIGH_VOLTAGE_PRF_COLS = 16;
		protected const int HIGH_VOLTAGE = 900;
		protected const int LOW_VOLTAGE = 475;

		/// <summary>
		/// Static array used by both GetDPR300PowerLimit and GetDPR300PRFLimit.
		/// </summary>
		/// <remarks>
		/// <para>This static array is used to determine whether Pulser's PRF value
		/// is currently exceeding the threshold specified by the voltage and energy settings
		/// currently set on the DPR.</para>
		/// <para>There are 64 elements, arranged 16 per row (one per voltage setting),
		/// with 4 rows, each row corresponding to an energy setting.</para>
		/// </remarks>
		protected static int[] Dpr300_900VPrfLimits = { 15,15,15,15,15,15,15,15,15,15,15,15,15,15,12,11,
												         15,15,15,15,15,15,15,15,15,15,15,15,15,13,11, 9,
														 15,15,15,15,15,15,15,15,15,13,12,11,10, 9, 8, 7,
														 15,15,15,15,15,15,13,12,10, 9, 8, 7, 6, 5, 4, 4 };
		#endregion Constant Arrays
	}
}
