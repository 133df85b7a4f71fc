/*
 * Extends SerialPort with 4800-baud 8N1 defaults and a packet parser that lives alongside the
 * port. Connections register with the parser through AddParserClient, and WaitForPacket asks it to
 * search the buffered input for a packet that belongs to a given connection. Most I/O members are
 * hidden with 'new' so that each call is written to the protocol log, and Close, Open and
 * DiscardInBuffer also manage the parser. Because these members hide the base ones rather than
 * override them, calls made through a SerialPort-typed reference skip both the logging and the
 * parser handling.
 */
using System;
using System.IO.Ports;

 using ValroLio;

namespace SolsaLix
{
    /// <summary>
    /// Wrapper for a SerialPort that is specialized
    /// </summary>
    internal class DPRSerialPort : SerialPort
    {
        #region Public Defaults
        public const int DEFAULT_BAUDRATE = 4800;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const int DEFAULT_DATABITS = 8;
        public const StopBits DEFAULT_STOPBITS = StopBits.One;
        #endregion

        /// <summary>
        /// Serial port with a packet parser attached.
        /// </summary>
        /// <param name="portName">Name of port</param>
        /// <param name="baudRate">Baud rate for the connection</param>
        /// <param name="parity">Parity for the serial port</param>
        /// <param name="dataBits">Number of data bits</param>
        /// <param name="stopBits">Number of stop bits</param>
        public DPRSerialPort(String portName,
            int baudRate = DEFAULT_BAUDRATE,
            Parity parity = DEFAULT_PARITY,
            int dataBits = DEFAULT_DATABITS,
            StopBits stopBits = DEFAULT_STOPBITS
            )
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
           // The parser is created with the port, before Open, so clients can register before the
           // port is opened.
           Parser = new DPRIOParser(this);
        }

        /// <summary>
        /// Becomes null after Close and is recreated by Open. The protected setter keeps outside
        /// code from replacing it.
        /// </summary>
        public DPRIOParser Parser
        { get; protected set; }


        /// <summary>
        /// WaitForPacket parses the incoming buffered data for a packet
        /// </summary>
        /// <param name="conn">Connection the packet belongs to</param>
        /// <param name="txCommand">Command responding to, 0 doesn't look for transmit command</param>
        /// <returns>Null or an incoming packet</returns>
        public DPRPacket WaitForPacket(DPRConnection conn, byte txCommand = 0)
        {
            DPRPacket packet = null;
            // Parser is null after Close until Open runs again, and that case is reported as an
            // internal fault instead of returning null.
            if (Parser == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT,  "Parser is NULL");
            }
            if (conn == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "DPR Connection cannot be NULL");
            }

            // Whether nothing matching yields null at once or after waiting is decided by
            // SearchForPacket, not here.
            packet = Parser.SearchForPacket(conn, txCommand);

            return packet;
        }

        /// <summary>
        /// AddPacketClient adds packet client to a parser
        /// </summary>
        /// <param name="client">Client to add to parser</param>
        public void AddParserClient(DPRIOParserClient client)
        {
            // Registering on a closed port, where there is no parser, is dropped silently with no
            // error.
            if (Parser != null)
            {
                Parser.AddParserClient(client);
            }
        }

        /// <summary>
        /// Remove client from packet connection
        /// </summary>
        /// <param name="client">Client to remove from packet </param>
        public void RemoveParserClient(DPRIOParserClient client)
        {
            if (Parser != null)
            {
                Parser.RemoveParserClient(client);
            }
        }

        #region Wrapper Methods

        public new void Close()
        {
            JSRDotNET_Logger.logProtocol("{0} - Close", PortName);
            // The port is closed first; then the parser is closed and discarded along with every
            // registered client. The fresh parser that a later Open builds starts with no clients,
            // so they must register again.
            base.Close();
            if(Parser!=null)
            {
                Parser.Close();
                Parser = null;
            }
        }

        public new void DiscardInBuffer()
        {
            JSRDotNET_Logger.logProtocol("{0} - DiscardInBuffer", PortName);
            base.DiscardInBuffer();
            if (Parser != null)
            {
                // Also clears the parser's own state, so data it already took from the driver is
                // dropped together with the driver's input buffer.
                Parser.Clear(-1);
            }
        }

        public new void DiscardOutBuffer()
        {
            JSRDotNET_Logger.logProtocol("{0} - DiscardOutBuffer", PortName);
            base.DiscardOutBuffer();
        }

        public new void Open()
        {
            JSRDotNET_Logger.logProtocol("{0} - Open", PortName);
            try
            {
                // Any failure from the base Open, such as a missing or busy port, is rethrown as
                // PORT_OPEN_FAILED with the original exception kept as the inner one.
                base.Open();
                // A fresh parser is created only if Close dropped the previous one, so clients
                // registered on the existing parser are kept.
                if (Parser == null)
                {
                    Parser = new DPRIOParser(this);
                }
            }
            catch (Exception ioe)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, string.Format("[{0}]: Unable to open port", this.PortName), ioe);
            }
        }

        public new int Read(byte[] buffer, int offset, int count)
        {
            // Logging happens only after the base read returns, so a read that times out or throws
            // leaves no log entry. The whole buffer is passed to the logger together with the
            // offset and count.
            int bytesRead = base.Read(buffer, offset, count);
            JSRDotNET_Logger.logProtocol(buffer, "{0} - Read(byte[], {1}, {2})", PortName, offset, count );
            return bytesRead;
        }

        public new int Read(char[] buffer, int offset, int count)
        {
            int bytesRead = base.Read(buffer, offset, count);
            JSRDotNET_Logger.logProtocol(buffer, "{0} - Read(char[], {1}, {2})", PortName, offset, count);
            return bytesRead;
        }

        public new int ReadByte()
        {
            int readByte = base.ReadByte();
            JSRDotNET_Logger.logProtocol("{0} - ReadByte() -> {1:X}", PortName, readByte);
            return readByte;
        }

        public new int ReadChar()
        {
            int readByte = base.ReadChar();
            JSRDotNET_Logger.logProtocol("{0} - ReadChar() -> {1:X}", PortName, readByte);
            return readByte;
        }

        public new char[] ReadExisting()
        {
            string result = base.ReadExisting();
            // Unlike SerialPort.ReadExisting, this returns a char array, so callers get a
            // different type here than through the base class; ReadLine and ReadTo do the same.
            char[] bytesRead = result.ToCharArray();
            JSRDotNET_Logger.logProtocol(bytesRead, "{0} - ReadExisting()", PortName);
            return bytesRead;
        }

        public new char[] ReadLine()
        {
            string result = base.ReadLine();
            char[] bytesRead = result.ToCharArray();
            JSRDotNET_Logger.logProtocol(bytesRead, "{0} - ReadLine()", PortName);
            return bytesRead;
        }

        public new char[] ReadTo(string value)
        {
            string result = base.ReadTo(value);
            char[] bytesRead = result.ToCharArray();
            JSRDotNET_Logger.logProtocol(bytesRead, "{0} - ReadTo('{1}')", PortName, value);
            return bytesRead;
        }

        public new void Write(string text)
        {
            // Writes are logged before the base write runs, so a write that then fails still
            // appears in the protocol log.
            JSRDotNET_Logger.logProtocol("{0} - Write('{1}')", PortName, text);
            base.Write(text);
        }

        public new void Write(byte[] buffer, int offset, int count)
        {
            JSRDotNET_Logger.logProtocol(buffer,"{0} - Write(byte[], {1}, {2})", PortName, offset, count);
            base.Write(buffer, offset, count);            
        }

        public new void Write(char[] buffer, int offset, int count)
        {
            JSRDotNET_Logger.logProtocol(buffer, "{0} - Write(char[], {1}, {2})", PortName, offset, count);
            base.Write(buffer, offset, count);
        }

        public new void WriteLine(string text)
        {
            JSRDotNET_Logger.logProtocol("{0} - WriteLine({1})", PortName, text);
            base.WriteLine(text);
        }
        #endregion

         public override string ToString()
        {
             // Example: an open COM1 gives "COM1:", and a closed one gives "COM1:CLOSED:".
             if(IsOpen)
             {
                 return PortName + ":";
             }
             else
             {
                 return string.Format("{0}:CLOSED:", PortName);
             }
        }
    }
}
