using System;
using System.Collections.Generic;
using System.Linq;
using ValroLio;

namespace SolsaLix
{
    /// <summary>
	/// Parses the input queue from the serial port
	/// Handles finding packets for commands and responses
	/// </summary>
	internal class DPRIOParser
	{
		#region ENUMS

		public enum PARSERSTATE
		{
			CLOSED	= 0,
			FIND	= 1,
			NORMAL	= 2,
		}
		/// <summary>
		/// A packet moves from SEARCHING to PAYLOAD to COMPLETE, and returns to SEARCHING once it
		/// has been handed out.
		/// </summary>
		protected enum SEARCH_STATE
		{
			SEARCHING,
			PAYLOAD,
			COMPLETE
		}

		#endregion

		#region EVENTARGS

		/// <summary>
		/// EventArgs class 
		/// </summary>
		public class EventArgsPacketArrived : EventArgs
		{
			protected DPRPacket m_packet;

			public DPRPacket Packet { get { return m_packet; } }

			public EventArgsPacketArrived(DPRPacket packet)
			{
				m_packet = packet;
			}
		}

		#endregion

        #region CONSTANTS

        protected const int BUFSZ = 1024;
        /// <summary>
        /// Address 0x00 means not yet assigned and is never handed out.
        /// </summary>
        public const byte DPR_UNINIT_ADDRESS = 0x00;
        public const byte DPR_STARTING_ADDRESS = 0x01;
        public const byte DPR_MAX_ADDRESS = 0xFF;

        #endregion

        #region MEMBERS

		// parser mode good when connecting to existing port / changing operating mode
		protected PARSERSTATE m_state;

		// searching - looking for start of an attribute/property record
		// payload - found the start of a record, accumulating bytes until we find all those we are expecting
		// complete - we have found a complete record
		protected SEARCH_STATE m_search;

		// length of the packet being accumulated
        protected int m_pktLen;
        
        /// <summary>
        /// The clients are keyed by their one-byte address, so each address can map to at most one
        /// client.
        /// </summary>
        protected SortedList<Byte, DPRIOParserClient> m_listClients;

        /// <summary>
        /// The serial port we are reading from
        /// </summary>
        protected DPRSerialPort m_port;

        /// <summary>
		/// Stream of all rx data is added to this buffer
		/// </summary>
		protected List<Byte> m_inputQueue;

        /// <summary>
		/// Bytes of the CURRENT packet being accumulated
		/// </summary>
		protected List<Byte> m_currPkt;

        /// <summary>
        /// Next address to assign to a client
        /// </summary>
        protected Byte m_nextPortAddress;
        #endregion
       
        #region PROPERTIES

        public PARSERSTATE Mode { get { return m_state; } }
        public String PortName { get { return (m_port == null ? "NULL" : m_port.PortName); } }

        #endregion

        #region METHODS

        /// <summary>
        /// Next available address index
        /// </summary>
        /// <returns></returns>
        protected byte getNextAddress()
        {
            Byte newAddr;

            lock (m_listClients)
            {
                // 0x00 means no address has been assigned and 0xFF is never handed out, so
                // addresses run from 0x01 to 0xFE.
                if (m_nextPortAddress < DPR_MAX_ADDRESS)
                {
                    //Skip the addresses already in use
                    for (newAddr = m_nextPortAddress++; (newAddr < DPR_MAX_ADDRESS) && m_listClients.ContainsKey(newAddr);)
                        newAddr = m_nextPortAddress++;

                    if (newAddr < DPR_MAX_ADDRESS)
                        return newAddr;
                }
            }

            throw new ExceptionZALRAVEXDotNET(ERROR_CODE.RESP_ADDRESS_MISMATCH, String.Format("{0}: Maximum instrument address reached", PortName));
        }

        /// <summary>
        /// Find a connection based on its address if it is installed in our parser
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        protected DPRIOParserClient findDPRConnection(Byte address)
        {
            DPRIOParserClient connection = null;

            lock (m_listClients)
            {
                if (!m_listClients.TryGetValue(address, out connection))
                {
                    JSRDotNET_Logger.logException("{0}: Could not find connection @ {1:X2}", this, address);
                }
            }
            return connection;
        }
        
        /// <summary>
        /// Reads the serial port byte by byte until a packet for the client is found
        /// </summary>
        /// <param name="client"></param>
        /// <param name="command"></param>
        /// <returns>DPR packet found or NULL on error</returns>
        public DPRPacket SearchForPacket(DPRIOParserClient client, Byte command = 0)
        {
            DPRPacket packet = null;

            try
            {
                // Each received byte triggers a full parse, and the loop ends when a packet is
                // found or the parser is closed. The read blocks, so closing the parser takes
                // effect only after the next byte arrives.
                while (packet == null && m_state != PARSERSTATE.CLOSED)
                {
                    // blocking read on serial port
                    Byte rxByte = (Byte)m_port.ReadByte();
                   
                    lock (m_inputQueue)
                    {
                        m_inputQueue.Add(rxByte);
                        // The parse throws if the address has no registered client, and that throw
                        // ends the search as described above.
                        packet = parseInputQueue(client.Address, command);
                    }
                }
            }
            catch (InvalidOperationException ioe)
            {
                JSRDotNET_Logger.logException(ioe, "{0}: Exception waiting for packet", this);
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Exception waiting for packet", PortName), ioe);
            }
            catch (Exception) { packet = null; }
            
            return packet;
        }

        /// <summary>
        /// Looks for a complete packet for the address (and command, if not 0) in the input queue
        /// </summary>
        /// <param name="address"></param>
        /// <param name="command"></param>
        /// <returns>Packet that matches conditions passed in when complete, 
        /// otherwise NULL if not found</returns>
        protected DPRPacket parseInputQueue(Byte address, Byte command)
        {
            if (m_state == PARSERSTATE.CLOSED)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.COMMUNICATION_FAILURE, String.Format("{0}: Parser is closed", PortName));
            }

            DPRIOParserClient dprConnection = findDPRConnection(address);

            if (dprConnection == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, String.Format("{0}: Unknown DPR Parser Client @ address: {1:X2}", PortName, address));
            }

            lock(m_inputQueue)
            {
                // The loop stops as soon as a packet completes. Bytes after it stay queued for the
                // next call, so one call returns at most one packet.
                while (this.m_inputQueue.Count > 0 && m_search != SEARCH_STATE.COMPLETE)
                {
                    if (m_search == SEARCH_STATE.SEARCHING)
                    {
                        // At least four bytes must be queued before a header is judged, which is
                        // one byte more than the three header bytes removed on a match.
                        if (m_inputQueue.Count < 4)
                            break; // To get out of loop and return NULL to caller if not enough rxBytes

                        //HDR: address Size Type
                        // find start of record
                        Byte currAddr = m_inputQueue[0];
                        Byte currSize = m_inputQueue[1];	//<-This is the size of DPR payload in packet and doesn't include the two header bytes
                        Byte currCmd = m_inputQueue[2];
                        
						// Only sizes from 2 to 30 are accepted for this address; anything else is
						// treated as noise, and one head byte is dropped before the next try.
						if (currAddr == address && currSize >= 2 && currSize <= 30)
                        {
                            if (command == 0 || currCmd == command)
	                        {
	                        	// copy header
	                            m_currPkt.Add(currAddr);
	                            m_currPkt.Add(currSize);
	                            m_currPkt.Add(currCmd);
	                            //Remove the header from the input buffer and add to the packet data buffer
	                            m_inputQueue.RemoveRange(0, 3);
	                            m_search = SEARCH_STATE.PAYLOAD;
							    // The full packet length is the size byte plus the address and
							    // size header bytes, so a size of 5 means 7 bytes in total, and
							    // the command byte counts as part of the payload size.
							    m_pktLen = currSize + 2; // Size of full packet is Payload + the two header bytes
							    continue;
                            }
						}
                        //Assume we are out of sync and drop the head byte
                        m_search = SEARCH_STATE.SEARCHING;
                        // The parser drops only one byte at a time, so a valid header that starts
                        // inside the discarded bytes is still found on a later pass.
                        m_inputQueue.RemoveAt(0);
                    }
                    
                    // start to fill out payload
                    if (m_search == SEARCH_STATE.PAYLOAD && m_inputQueue.Count > 0)
                    {
                        m_currPkt.Add(m_inputQueue[0]);
                        m_inputQueue.RemoveAt(0);
                        
                        // found everything? packet is complete
                        if (m_currPkt.Count == m_pktLen)
						{
							// The length is cleared here and again after the packet is built, so a
							// stale length is never compared with a fresh packet.
							m_pktLen = 0; // reset the packet length
							m_search = SEARCH_STATE.COMPLETE;
						}
                    }
                }
            }
                
            // return the DPR Packet back to the caller
            DPRPacket packet = null;
            if (m_search == SEARCH_STATE.COMPLETE)
            {
                // The packet is built from a copy of the accumulated bytes, and the buffer is then
                // cleared and the search reset for the next header.
                packet = new DPRPacket(dprConnection, m_currPkt.ToArray());
                m_currPkt.Clear();
                m_pktLen = 0;
                m_search = SEARCH_STATE.SEARCHING;
            }
            
            return packet;
        }

        /// <summary>
        /// Stops the parser and stops processing any more byte
        /// </summary>
        public void Close()
        {
            // The input queue is cleared while its lock is held, so no parse runs partway through
            // closing. The half-built packet and search state are not reset here.
            lock (m_inputQueue)
            {
                Clear();
                m_state = PARSERSTATE.CLOSED;
                m_listClients.Clear();
            }
        }
        
        /// <summary>
        /// Clears all the bytes in the receive buffer, useful for removing 
        /// unwanted junk while a DPR is starting
        /// </summary>
        /// <param name="msecToWait"></param>
        public void Clear(Int32 msecToWait = -1)
        {
            // A zero or negative wait clears the queue right away.
            if (msecToWait > 0)
            {
                System.Threading.Thread.Sleep(msecToWait);
            }

            lock (m_inputQueue)
            {
                m_inputQueue.Clear();
            }
        }

		/// <summary>
		/// These overloads do nothing, so bytes reach the queue only through SearchForPacket.
		/// </summary>
		public void AddBytesToQueueAndParse(Byte rxData)
		{
		}
		public void AddBytesToQueueAndParse(Byte[] rxData)
		{
		}


        /// <summary>
        /// Registers a client to receive packets, assigning it the next available address if it has none
        /// </summary>
        /// <param name="dprConnection"></param>
        public void AddParserClient(DPRIOParserClient dprConnection)
        {
            if (dprConnection == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "DPR Connection cannot be NULL");
            }

            // A closed parser ignores new clients without reporting it.
            if (m_state != PARSERSTATE.CLOSED)
            {
                lock (m_listClients)
                {
                    // Registering the same client object twice does nothing. A client that already
                    // has an address is kept at that address, provided the address is free.
                    if (!m_listClients.ContainsValue(dprConnection))
                    {
                        if (dprConnection.Address == DPR_UNINIT_ADDRESS)
                        {
                            //Assign it the next available address
                            dprConnection.SetInstrumentAddress(getNextAddress());
                        }
                        else if (m_listClients.ContainsKey(dprConnection.Address))
                        {
                            throw new ExceptionDPRIO(ExceptionDPRIO.DPRERROR.DPR_INTERNAL_SOFTWARE_ERROR,
                                String.Format("{0}: DPR Address already assigned: {1:X2}", PortName, dprConnection.Address), "");
                        }

                        //Add client
                        m_listClients.Add(dprConnection.Address, dprConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Stops listening for packets for the client
        /// </summary>
        /// <param name="dprConnection"></param>
        public void RemoveParserClient(DPRIOParserClient dprConnection)
        {
            if (dprConnection == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "DPR Connection cannot be NULL");
            }

            // A client with no address was never added, so there is nothing to remove.
            if (dprConnection.Address != DPR_UNINIT_ADDRESS && m_state != PARSERSTATE.CLOSED)
            {
                lock (m_listClients)
                {
                    if (m_listClients.ContainsKey(dprConnection.Address))
                    {
                        m_listClients.Remove(dprConnection.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a parser reading from the given serial port
        /// </summary>
        /// <param name="port"></param>
		public DPRIOParser(DPRSerialPort port)
		{
			this.m_port = port;
			// The capacity is only an initial size, and the list grows past 1024 if bytes are not
			// consumed.
			this.m_inputQueue = new List<Byte>(BUFSZ);
            this.m_listClients = new SortedList<Byte, DPRIOParserClient>();
			this.m_state = PARSERSTATE.FIND;
            this.m_nextPortAddress = DPR_STARTING_ADDRESS;
			this.m_search = SEARCH_STATE.SEARCHING;
            // 32 bytes covers the largest accepted packet, a size of 30 plus the two header bytes.
            this.m_currPkt = new List<Byte>(32);
            this.m_pktLen = 0;
        }

        public override string ToString()
        {
            return (PARSERSTATE.CLOSED == m_state)
                ? String.Format("DPRIOParser[{0}] - CLOSED", PortName)
                : String.Format("DPRIOParser[{0}] - {1} Connections - NextAddress: {2}", PortName, m_listClients.Count, m_nextPortAddress);
        }
		#endregion
    }
}
