/*
 * Gives channel command codes readable names by aliasing DPRPacket's constants, so each code value
 * is defined in only one place. DPRProtocol pairs every set command with a query constant of the
 * same 7-bit code, while DPRForm3Protocol wraps the address-mode codes and several DPR300 codes in
 * a byte-backed enum that casts directly to a command byte.
 */
namespace SolsaLix
{
    /// <summary>
    /// Channel command codes sent by DPRInstrument. A QUERY_x is the same 7-bit code as its CMD_x:
    /// DPRIOLib.PortSendQuery sets the query bit (0x80) itself.
    /// </summary>
    internal static class DPRProtocol
    {
        /// <summary>
        /// Some aliases share a value, e.g. CMD_PULSER_FCMD and CMD_RCVR_GAIN_FRACTIONAL are both
        /// 0x66 and CMD_RETRIGGER_MODE matches DPR300 MODE at 0x6D, so a switch cannot list both
        /// members of such a pair as cases.
        /// </summary>
        public const byte CMD_BLINKING              = DPRPacket.CMD_DPR_BLINKRATE;
        public const byte CMD_DAMPING               = DPRPacket.CMD_DPR300_DAMPING;
        public const byte CMD_ENERGY                = DPRPacket.CMD_DPR300_ENERGY;
        public const byte CMD_PULSER_FCMD           = DPRPacket.CMD_DPR500_PULSER_F;
        public const byte CMD_RCVR_GAIN_FRACTIONAL  = DPRPacket.CMD_DPR300_FRAC_GAIN;
        public const byte CMD_RCVR_GAIN             = DPRPacket.CMD_DPR_RAW_GAIN;
        public const byte CMD_HP_FILTER             = DPRPacket.CMD_DPR_HIGH_PASS_FILTER;
        public const byte CMD_LP_FILTER             = DPRPacket.CMD_DPR_LOW_PASS_FILTER;
        public const byte CMD_RETRIGGER_MODE        = DPRPacket.CMD_DPR500_MASTER_SLAVE;
        public const byte CMD_PLSR_ENABLE           = DPRPacket.CMD_DPR_PULSER_ENABLE;
        public const byte CMD_PRF_DIVISOR           = DPRPacket.CMD_DPR_RAW_PRF;
        public const byte CMD_ECHOTHRU              = DPRPacket.CMD_DPR300_RECEIVERMODE;
        public const byte CMD_TRIGGER_SOURCE        = DPRPacket.CMD_DPR_TRIGGER_SOURCE;
        public const byte CMD_VOLTAGE               = DPRPacket.CMD_DPR_PULSER_VOLTAGE;
        public const byte CMD_UNDAMPED_ZIN          = DPRPacket.CMD_DPR300_TRIGGER_IMPEDANCE;
        public const byte CMD_UNDAMPED_ZOUT         = DPRPacket.CMD_DPR300_PULSER_IMPEDANCE;

        /// <summary>
        /// Each QUERY_ constant equals its CMD_ counterpart and does not include the 0x80 query
        /// bit, e.g. QUERY_VOLTAGE is 0x76, not 0xF6.
        /// </summary>
        public const byte QUERY_BLINKING             = CMD_BLINKING;
        public const byte QUERY_DAMPING              = CMD_DAMPING;
        public const byte QUERY_ENERGY               = CMD_ENERGY;
        public const byte QUERY_PULSER_FCMD          = CMD_PULSER_FCMD;
        public const byte QUERY_RCVR_GAIN_FRACTIONAL = CMD_RCVR_GAIN_FRACTIONAL;
        public const byte QUERY_RCVR_GAIN            = CMD_RCVR_GAIN;
        public const byte QUERY_HP_FILTER            = CMD_HP_FILTER;
        public const byte QUERY_LP_FILTER            = CMD_LP_FILTER;
        public const byte QUERY_RETRIGGER_MODE       = CMD_RETRIGGER_MODE;
        public const byte QUERY_PLSR_ENABLE          = CMD_PLSR_ENABLE;
        public const byte QUERY_PRF_DIVISOR          = CMD_PRF_DIVISOR;
        public const byte QUERY_ECHOTHRU             = CMD_ECHOTHRU;
        public const byte QUERY_TRIGGER_SOURCE       = CMD_TRIGGER_SOURCE;
        public const byte QUERY_VOLTAGE              = CMD_VOLTAGE;
        public const byte QUERY_UNDAMPED_ZIN         = CMD_UNDAMPED_ZIN;
        public const byte QUERY_UNDAMPED_ZOUT        = CMD_UNDAMPED_ZOUT;
    }

    /// <summary>
    /// Address-mode (daisy-chain detection) commands and the DPR300 command codes whose replies
    /// DPRIOLib parses specially.
    /// </summary>
    internal static class DPRForm3Protocol
    {
        /// <summary>
        /// The enum is byte-backed so a member casts straight to the command byte; its eight values
        /// are all distinct, so converting a byte back to a member names exactly one command.
        /// </summary>
        public enum COMMANDS : byte
        {
            AM_SET_ADDRESS          = DPRPacket.ADDR_SET_ADDRESS,
            AM_BEGIN_DETECT         = DPRPacket.ADDR_START_DETECT,
            AM_EXIT_ADDRESSMODE     = DPRPacket.ADDR_END_DETECT,
            SC_SET_GAIN             = DPRPacket.CMD_DPR_RAW_GAIN,
            SC_INQUIRY              = DPRPacket.CMD_DPR_INFO_QUERY,
            SC_SET_UCARTHRESHOLD    = DPRPacket.CMD_DPR300_MODE,
            SC_SET_MODE             = DPRPacket.CMD_DPR300_RECEIVERMODE,
            SC_SET_MAXVOLTAGE       = DPRPacket.CMD_DPR_PULSER_VOLTAGE
        }
    }
}
