using System;
using System.Linq;
using System.Text;
using ValroLio;

namespace SolsaLix
{
    /// <summary>
    /// Describes the receiver of a DPR channel: model, filters and gain range
    /// </summary>
    class DPRReceiverConfig
    {
        /// <summary>
        /// Receiver Model Constants
        /// </summary>
        public const string sMODEL_RL1 = "RL01";
        public const string sMODEL_RL2 = "RL02";
        public const string sMODEL_RL3 = "RL03";
        public const string sMODEL_RL4 = "RL04";
        public const string sMODEL_RH1 = "RH01";
        public const string sMODEL_RH2 = "RH02";
        public const string sMODEL_RH3 = "RH03";
        public const string sMODEL_RH4 = "RH04";
        public const string sMODEL_RH5 = "RH05";
        public const string sMODEL_RU1 = "RU01";
        public const string sMODEL_RU2 = "RU02";
        public const string sMODEL_RU3 = "RU03";
        public const string sMODEL_RU4 = "RU04";
		public const string sMODEL_DPR300 = "DPR300";
        public const string sNO_RECEIVER = "NONE";

        /// <summary>
        /// Constants
        /// </summary>
        public const char cRECEIVER_TYPE_L = 'L';
        public const char cRECEIVER_TYPE_H = 'H';
        public const char cRECEIVER_TYPE_U = 'U';
        public const char cRECEIVER_TYPE_NONE = '?';

        /// <summary>
        /// DPR300 FW &lt; 69 and DPR500 do not have any fractional gain
        /// </summary>
        public static int DPR300_DEFAULT_NUMFRACTIONS = 1;
        /// <summary>
        /// Default DPR300 has no fractional gain steps
        /// </summary>
        public static double DPR300_DEFAULT_STEPSIZE = 1.0;

        /// <summary>
        /// DPR300E has 1/10ths of a dB fractional gain
        /// </summary>
        public static int DPR300_REVE_NUMFRACTIONS = 10;
        /// <summary>
        /// DPR300E has 1/10ths of a dB fractional gain steps
        /// </summary>
        public static double DPR300_REVE_STEPSIZE = 1.0 / DPR300_REVE_NUMFRACTIONS;

        /// <summary>
        /// Offset for fractional gains, steps for values 0 to 9
        /// </summary>
        public static double[] DPR300FracGainPositiveOffsets = { 0, 0.100000000000002, 0.200000000000003, 0.300000000000005, 0.400000000000003, 0.5, 0.600000000000004, 0.700000000000003, 0.800000000000005, 0.900000000000003 };
        /// <summary>
        /// Tenths of dB for negative gain values
        /// </summary>
        public static double[] DPR300FracGainNegativeOffsets = { 1.0, 0.9, 0.8, 0.700000000000001, 0.6, 0.5, 0.4, 0.3, 0.200000000000001, 0.1 };

        /// <summary>
        /// Support Objects
        /// </summary>
        protected static double[] DPR300HPFilterList  = {     0,     1,   2.5,     5,   7.5,  12.5 };
        protected static double[] DPR30060MHZLPFilterList = { 5,    10,    15,  22.5,    35,    60 };
        protected static double[] DPR30050MHZLPFilterList = { 5,    10,    15,  22.5,    35,    50 };
        protected static double[] DPR30035MHZLPFilterList = { 3,   7.5,    10,    15,  22.5,    35 };

        /// <summary>
        /// Gain Values
        /// </summary>
        protected const double m_gainBaseDPR500RH = -30.0;		//Default Min Gain
        protected const int m_gainStepsDPR500RH = 72;			//Number of gain steps

        protected const double m_gainBaseDPR500RL = -21.0;		//Default Min Gain
        protected const int m_gainStepsDPR500RL = 79;			//Number of gain steps

        /// <summary>
        /// Model specific data
        /// </summary>
        protected string m_modelString;
        protected char m_chrType;
        protected string m_serialNumber;
        protected int m_hardwareRev;
        protected string m_hardwareSerialNumber;
        protected int m_baseBandwidth;
        protected double[] m_LPFilterList;
        protected double[] m_HPFilterList;
        protected double m_gainMax;
        protected double m_gainMin;
        protected double m_gainStepSize;
        protected int m_gainNumSteps;
        protected bool m_fractionalGain;

        /// <summary>
        /// ...and the DPR connection we are using
        /// </summary>
        protected DPRChannel m_channel;
        protected double m_pulserPreampGain;        // pre-amp gain chosen on the pulser

        public bool IsDPR500 { get { return m_channel.IsDPR500; } }
        public string ModelString { get { return m_modelString; } }
        public char ChrType { get { return m_chrType; } }
        public char ChrChannel { get { return m_channel.ChannelChar; } }
        public string SerialNumber { get { return m_serialNumber; } }
        public int HardwareRev { get { return m_hardwareRev; } }
        public string HardwareSerialNumber { get { return m_hardwareSerialNumber; } }
        public int Bandwidth { get { return m_baseBandwidth; } }
        public double[] LPFilterList { get { return m_LPFilterList; } }
        public double[] HPFilterList { get { return m_HPFilterList; } }
        public double GainMax { get { return m_gainMax; } }
        public double GainMin { get { return m_gainMin; } }
        public double GainStepSize { get { return m_gainStepSize; } }
        public int GainNumSteps { get { return m_gainNumSteps; } }
        public double PreampGain { get { return m_pulserPreampGain; } }
        
        
        
        /// <summary>
        /// Creates the data structure needed to describe various models of 500H/500L receivers
        /// </summary>
        /// <param name="channel">the channel that owns us</param>
        /// <param name="pulserPreampGain">pre-amp gain chosen on the pulser</param>
        public DPRReceiverConfig(DPRChannel channel, double pulserPreampGain = 0.0)
        {
            if (channel== null)
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "DPR Channel cannot be NULL"); 
            
            //Init all 
            m_modelString      = sNO_RECEIVER; 
            m_chrType          = cRECEIVER_TYPE_NONE; 
            m_serialNumber     = "";
            m_hardwareRev      = 0;
            m_hardwareSerialNumber = "";
            m_baseBandwidth    = 0;
            // The filter lists start empty rather than null, so callers can enumerate them before
            // Initialize runs.
            m_LPFilterList     = new double[0];       
            m_HPFilterList     = new double[0];       
            m_gainMax          = 0; 
            m_gainMin          = 0; 
            // Step size 1.0 with one fraction means whole dB steps until a DPR300 with fractional
            // gain is configured.
            m_gainStepSize     = DPR300_DEFAULT_STEPSIZE;   
            m_gainNumSteps     = DPR300_DEFAULT_NUMFRACTIONS;    
            m_fractionalGain   = false;
            m_pulserPreampGain = pulserPreampGain;

            m_channel = channel;
        }

        /// <summary>
        /// Queries the receiver info from the instrument and configures the receiver for its model
        /// </summary>
        /// <returns>true if the receiver was found and configured</returns>
        public bool Initialize()
        {
            bool result = true;

            try
            {
                // Exceptions from the query are turned into false, but configureReceiver can still
                // throw for an unknown model.
                result = queryReceiverInfo();
            }
            catch (Exception)
            {
                result = false;
            }

            if (result)
            {
                result = configureReceiver();
            }

            return result;
        }

        /// <summary>
        /// Stores the pre-amp gain and reconfigures the gain range if the model is known
        /// </summary>
        /// <param name="preampGain"></param>
        public void SetPreampGain(double preampGain)
        {
            //Store the preampGain to remember what we set
            m_pulserPreampGain = preampGain;

            //Only if we have already configured our model type do we need to change our gain values based 
            //on the Preamp Gain
            if (m_modelString != sNO_RECEIVER)
            {
                this.configureReceiver();
            }
        }

        /// <summary>
        /// Configures the receiver for values that depend on model type.
        /// </summary>
        /// <returns></returns>
        public bool configureReceiver()
        {
            bool result = true;

            // Type U receivers have no settings here, so RU models are reported as not configured.
            switch (m_modelString.ToUpper())
            {
                case sMODEL_DPR300:
                    setModelDPR300();
                    break;

                case sMODEL_RU1:
                case sMODEL_RU2:
                case sMODEL_RU3:
                case sMODEL_RU4:
                case sNO_RECEIVER:
                    result = false;
                    break;

                case sMODEL_RL1:
                    setModelRL01();
                    break;

                case sMODEL_RL2:
                    setModelRL02();
                    break;

                case sMODEL_RL3:
                    setModelRL03();
                    break;

                case sMODEL_RL4:
                    setModelRL04();
                    break;

                case sMODEL_RH1:
                    setModelRH01();
                    break;

                case sMODEL_RH2:
                    setModelRH02();
                    break;

                case sMODEL_RH3:
                    setModelRH03();
                    break;

                case sMODEL_RH4:
                    setModelRH04();
                    break;

                case sMODEL_RH5:
                    setModelRH05();
                    break;

                default:
                    throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_RECEIVER_UNKNOWN,
                        String.Format("{0}: Unknown receiver model: '{1}'", m_channel, m_modelString), "");
            }

            return result;
        }

        /// <summary>
        /// True if this model uses fractional gain (very few do)
        /// </summary>
        public bool HasFractionalGain
        {
            get { return m_fractionalGain; }
        }

        /// <summary>
        /// Returns fractional validated gain offset based on sign of value
        /// </summary>
        /// <param name="gainVal"></param>
        /// <param name="fract"></param>
        /// <returns></returns>
        public double GetGainFraction(double gainVal, int fract)
        {
            // For negative gain, the offset is the complement of the tenth, so fract 3 gives 1.0 -
            // 0.7, or about 0.3. fract must be between 0 and 9, or the index is out of range.
            return (gainVal >= 0 ? DPR300FracGainPositiveOffsets[fract] : (1.0 - DPR300FracGainNegativeOffsets[fract]));
        }

        /// <summary>
        /// Sets the min and max gain from the receiver's base gain and number of gain steps,
        /// offset by the pre-amp gain
        /// </summary>
        protected void setMinAndMaxGain(double recGainBase, int recGainSteps)
        {
            m_gainMin = recGainBase + m_pulserPreampGain; // Min Gain includes the pre-amp gain
            // Each gain step is 1 dB. For an RH receiver with no pre-amp gain, the range is -30 to
            // 42 dB, and with 20 dB of pre-amp gain it is -10 to 62 dB.
            m_gainMax = m_gainMin + recGainSteps;  // Add the gain steps to get the Max Gain
        }

        protected void setModelRL01()
        {
            m_HPFilterList = new double[] { 0, 1, 2.5, 5, 7.5, 12.5 };
            m_LPFilterList = new double[] { 3, 7.5, 10, 15, 22.5, 50 };

            m_baseBandwidth = 50;

            // pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RL, m_gainStepsDPR500RL);
        }

        protected void setModelRL02()
        {
            // RL02, RL03 and RL04 all share the RL01 filters and gain range, which is -21 to 58 dB
            // before pre-amp gain.
            setModelRL01();
        }

        protected void setModelRL03()
        {
            setModelRL01();
        }

        protected void setModelRL04()
        {
            setModelRL02();
        }

        protected void setModelRH01()
        {
            m_HPFilterList = new double[] { 5, 30 };
            // RH low-pass lists run from high to low, unlike the DPR300 lists.
            m_LPFilterList = new double[] { 500, 300 };

            m_baseBandwidth = 500;

            // for ANY RH the pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RH, m_gainStepsDPR500RH);
        }

        protected void setModelRH02()
        {
            m_HPFilterList = new double[] { 5, 30 };
            m_LPFilterList = new double[] { 300, 150 };

            m_baseBandwidth = 300;

            // for ANY RH the pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RH, m_gainStepsDPR500RH);
        }

        protected void setModelRH03()
        {
            m_HPFilterList = new double[] { 1, 30 };
            m_LPFilterList = new double[] { 300, 150 };

            m_baseBandwidth = 300;

            // for ANY RH the pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RH, m_gainStepsDPR500RH);
        }

        protected void setModelRH04()
        {
            m_HPFilterList = new double[] { 1, 5 };
            m_LPFilterList = new double[] { 300, 150 };

            m_baseBandwidth = 300;
            
            // for ANY RH the pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RH, m_gainStepsDPR500RH);
        }

        protected void setModelRH05()
        {
            m_HPFilterList = new double[] { 1, 5 };
            m_LPFilterList = new double[] { 500, 300 };

            m_baseBandwidth = 500;

            // for ANY RH the pre-amp gain should be factored in
            setMinAndMaxGain(m_gainBaseDPR500RH, m_gainStepsDPR500RH);
        }

        protected void setModelDPR300()
        {
            if (IsDPR500)
			{
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT,
					String.Format("{0}: Trying to configure as DPR300", m_channel));
			}

            m_baseBandwidth = m_channel.Connection.DPR300Bandwidth;

            JSRDotNET_Logger.logstrSignificant("{0}: SetModelDPR300(isDPR300_G1_or_G2:{1}) DPR300 FW Rev: {2} - Bandwidth: {3}",
                m_channel, m_channel.IsDPR_G1_or_G2, m_channel.FirmwareRevision, m_baseBandwidth);
            
            // The shared static array is assigned here rather than a copy, so any change made
            // through HPFilterList alters it for every receiver.
            m_HPFilterList = DPR300HPFilterList;

            // Bandwidths other than 60 or 50 fall back to the 35 MHz list.
            if (60 == m_baseBandwidth)          
                m_LPFilterList = DPR30060MHZLPFilterList;
            else if (50 == m_baseBandwidth)
                m_LPFilterList = DPR30050MHZLPFilterList;
            else
                m_LPFilterList = DPR30035MHZLPFilterList;


            // These defaults apply when the instrument reports no gain range, and they stay in
            // place for any value that fails to parse.
            m_gainMax = 66;								// DPR 300 Max Gain (+66 dB)
            m_gainMin = -13.0;							// DPR 300 Min Gain (-13 dB)
            
            String gainRangeString = m_channel.Connection.GainRangeString; 
            
            // DPR300 reports "[minGain], [maxGain] \n"
            JSRDotNET_Logger.logstrSignificant(String.Format("Trying to parse gain rangine string from DPR300: '{0}'", gainRangeString));
            
            if (gainRangeString != String.Empty)
                {
                    // The response is expected to hold a minimum and a maximum separated by a
                    // comma. A reply without a comma leaves only one element, so reading the
                    // second element throws.
                    String[] response = gainRangeString.Split(',');
                    
                    // TryParse sets the out field to 0 when it fails, so a bad minimum leaves 0 in
                    // place rather than the -13 default.
                    if (!Double.TryParse(response[0].Trim(), out m_gainMin))
                        JSRDotNET_Logger.logstrSignificant(String.Format("Error Trying to parse minGain reported by DPR300: '{0}'",
                                                                          response[0].Trim()));
                        
                    // A leading plus sign is blanked out and trimmed off before the maximum is
                    // parsed.
                    String tmpVal = response[1].Replace('+', ' ').Trim();
                    if (!Double.TryParse(tmpVal, out m_gainMax))
                        JSRDotNET_Logger.logstrSignificant(String.Format("Error Trying to parse maxGain reported by DPR300: '{0}' or '{1}'",
                                                                          response[1], tmpVal));
                }

            // DPR300E
            m_fractionalGain = (!IsDPR500 && (m_channel.FirmwareRevision >= 69));

            // E versions of receivers HAVE fractional gain
            if (m_fractionalGain)
            {
                m_gainStepSize = DPR300_REVE_STEPSIZE;
                m_gainNumSteps = DPR300_REVE_NUMFRACTIONS;
            }
                // The older versions do NOT have any
            else
            {
                m_gainStepSize = DPR300_DEFAULT_STEPSIZE;
                m_gainNumSteps = DPR300_DEFAULT_NUMFRACTIONS;
            }
        }

        /// <summary>
        /// Reads the receiver model, serial numbers and revision from the instrument
        /// </summary>
        protected bool queryReceiverInfo()
        {
            DPRIOInterface dprIOLib = DPRIOLib.Instance;
            
            // The model defaults to DPR300, which this receiver never reports. A DPR500 overwrites
            // these values from its own replies.
            m_modelString = sMODEL_DPR300; // no serial data transaction with DP-300, set string manually
            m_chrType = cRECEIVER_TYPE_NONE;
            m_hardwareRev = 65; //65 == 'A': DPR300 Doesn't return a rev byte
            m_serialNumber = "000000";
            m_hardwareSerialNumber = "0000";

            JSRDotNET_Logger.logstrDefault("{0}: Receiver Config - Initialize", m_channel);

            //DPR 300 doesn't respond to this type of request
            if (IsDPR500)
            {
                //Read the Version String
                //DPR connection GETS the receiver chrType, model Name, serial Number, and hardware serial number and rev from its receiver
                byte[] b;
                try
                {
                    b = dprIOLib.DPRSendInquiry(m_channel, 0, 82);
                }
                catch (ExceptionZALRAVEXDotNET exception)
                {
                    JSRDotNET_Logger.logException(exception, "{0}: Exception querying Receiver Name", m_channel);
                    return false;
                }
                //Verify expected response length
                if (b == null || b.Length < 4)
                {
                    JSRDotNET_Logger.logException("{0}: Invalid response for Receiver Name", m_channel);
                    return false;
                }
                // The second byte of the reply gives the receiver type, and only L, H and U are
                // accepted.
                m_chrType = char.ToUpper((char)b[1]); // L, H or U
                JSRDotNET_Logger.logstrVerbose("{0}: Receiver Config - Receiver Type: '{1}'", m_channel, m_chrType);
                switch (m_chrType)
                {
                    case cRECEIVER_TYPE_H:
                    case cRECEIVER_TYPE_L:
                    case cRECEIVER_TYPE_U:
                        // ok - continue query
                        break;
                    default:
                        JSRDotNET_Logger.logException("{0}: Unrecognized Receiver Type: {1:X2}", m_channel, b[1]);
                        return false;
                }


                // The whole reply, including the type byte, becomes the model string, and only
                // whitespace is trimmed. configureReceiver compares it case-insensitively with the
                // model constants.
                m_modelString = Encoding.UTF8.GetString(b, 0, b.Length).Trim();		// RL02, RH02, etc..
                JSRDotNET_Logger.logstrVerbose("{0}: Receiver Config - Receiver Model: {1}", m_channel, m_modelString);


                //Query the serialNumber
                try
                {
                    b = dprIOLib.DPRSendInquiry(m_channel, 1, 82);
                }
                catch (ExceptionZALRAVEXDotNET exception)
                {
                    JSRDotNET_Logger.logException(exception, "{0}: Exception querying Receiver Serial Num", m_channel);
                    return false;
                }
                //Verify expected response length
                if (b == null || b.Length < 6)
                {
                    JSRDotNET_Logger.logException("{0}: Invalid response for Receiver Serial Num", m_channel);
                    return false;
                }
                m_serialNumber = Encoding.UTF8.GetString(b, 0, b.Length).Trim();
                JSRDotNET_Logger.logstrVerbose("{0}: Receiver Config - Receiver S/N: '{1}'", m_channel, m_serialNumber);


                //Query the hardware serial number
                try
                {
                    b = dprIOLib.DPRSendInquiry(m_channel, 3, 82);
                }
                catch (ExceptionZALRAVEXDotNET exception)
                {
                    JSRDotNET_Logger.logException(exception, "{0}: Exception querying Receiver HW Serial Num", m_channel);
                    return false;
                }
                //Verify expected response length
                if (b == null || b.Length < 6)
                {
                    JSRDotNET_Logger.logException("{0}: Invalid response for Receiver HW Serial Num", m_channel);
                    return false;
                }
                m_hardwareSerialNumber = Encoding.UTF8.GetString(b, 0, b.Length).Trim();
                JSRDotNET_Logger.logstrVerbose("{0}: Receiver Config - Receiver HW S/N: '{1}'", m_channel, m_hardwareSerialNumber);

                //Query the hardware revision
                try
                {
                    b = dprIOLib.DPRSendInquiry(m_channel, 2, 82);
                }
                catch (ExceptionZALRAVEXDotNET exception)
                {
                    JSRDotNET_Logger.logException(exception, "{0}: Exception querying Receiver HW Revision", m_channel);
                    return false;
                }
                //Verify expected response length
                if (b == null || b.Length < 1)
                {
                    JSRDotNET_Logger.logException("{0}: Invalid response for Receiver HW Revision", m_channel);
                    return false;
                }
                m_hardwareRev = (int)b[0];
                JSRDotNET_Logger.logstrVerbose("{0}: Receiver Config - Receiver Revision: '{1}'", m_channel, m_hardwareRev);
            }


            // Without an exception, this is false only if the reply decoded to the text NONE.
            return (m_modelString != sNO_RECEIVER);
        }
    }
}
