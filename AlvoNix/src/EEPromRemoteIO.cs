using ValroLio;



namespace AlvoNix
{
    public enum EEPROM_ERROR_CODE : int
    {
        unknown = 0,
        EEPROM_ERR_BAD_MAGIC = 200,        // Invalid or corrupted

        /// <summary>
        /// Device did not reply to read request in appropriate timeframe
        /// </summary>
        EEPROM_ERR_REPLY_TIMEOUT = 201,     // Timeout reading or writing 
        EEPROM_ERR_SENDPACKET_UNK_ERR = 202,
        EEPROM_ERR_UNCOMPRESS_OR_DECODE = 203,
        EEPROM_ERR_COMPRESS_OR_ENCODE = 204,
        EEPROM_ERR_HDR_WRT_RPLYSEQ_BAD = 205,
        EEPROM_ERR_DATA_WRT_SEQ_BAD = 206,
    }

    /// <summary>
    /// Block based access to a remote eeprom
    /// </summary>
    public interface IEEPromIO
    {
        int getMaxBlockNum();
        void writeBlock(int iBlockNum, byte[] thirtyTwoBytes);
        byte[] readBlock(int iBlockNum);
    }

    /// <summary>
    /// Header for remote eeprom files
    /// Sent out to identify the size of the blanks
    /// The amount of memory etc..
    /// 16 bytes
    /// </summary>
    public struct EEPromRemoteHeader
    {
        public int fileSize;        // The size of the file in the device
        public int bytesPerBlock;   // how many bytes are in each block
        public int nBlocks;         // How many blocks are in the file
        public int nBlksMax;        // Max blocks available to use
        public int magic;           // 0x42444845   "EHDB" in memory

        public int reserved2;
        public int reserved3;
        public int reserved4;

        public EEPromRemoteHeader(int nBytes, int maxNBlocks)
        {
            fileSize = nBytes;
            bytesPerBlock = 32;
            // Rounds up to whole 32-byte blocks: 32 bytes gives 1 block, 33 gives 2. Zero bytes
            // also gives 1 block here; the one-argument constructor is the one that yields 0.
            nBlocks = ((nBytes - 1) / bytesPerBlock) + 1;
            nBlksMax = maxNBlocks;
            magic = 0x42444845;      // "EHDB" in memory
            reserved2 = 0;
            reserved3 = 0;
            reserved4 = 0;
        }

        /// <summary>
        /// Construtor to init the header when there is no eerpom
        /// preset so that it is empty
        /// </summary>
        /// <param name="maxNBlocks"></param>
        public EEPromRemoteHeader(int maxNBlocks)
        {
            fileSize = 0;
            bytesPerBlock = 32;
            nBlocks = 0;
            nBlksMax = maxNBlocks;
            magic = 0x42444845;      // "EHDB" in memory
            reserved2 = 0;
            reserved3 = 0;
            reserved4 = 0;
        }

        /// <summary>
        /// Serializes into a 32-byte block, the size writeBlock takes, though only bytes 0-15 carry
        /// fields. Everything is little-endian, and the reserved fields are never written.
        /// </summary>
        public byte[] getBytes()
        {
            int q;
            byte[] buf = new byte[32];
            for(q=0;q<buf.Length;q++)
            {
                buf[q] = 0x00;
            }

            // little endian format
            buf[0] = (byte)(fileSize & 0xFF);
            buf[1] = (byte)((fileSize >> 8) & 0xFF);

            // bytesPerBlock gets a single byte, so it must stay below 256.
            buf[4] = (byte)bytesPerBlock;

            buf[8] = (byte)((nBlocks >> 0) & 0xFF);
            buf[9] = (byte)((nBlocks >> 8) & 0xFF);

            buf[10] = (byte)((nBlksMax >> 0) & 0xFF);
            buf[11] = (byte)((nBlksMax >> 8) & 0xFF);

            buf[12] = (byte)((magic >> 0) & 0xFF);
            buf[13] = (byte)((magic >> 8) & 0xFF);
            buf[14] = (byte)((magic >> 16) & 0xFF);
            buf[15] = (byte)((magic >> 24) & 0xFF);

            return buf;
        }

        /// <summary>
        /// This reverses getBytes, using the same offsets and widths. It needs at least 16 bytes,
        /// or it throws IndexOutOfRangeException, and it leaves the reserved fields as they were.
        /// </summary>
        public void setFromBytes(byte[] bytes)
        {
            fileSize = (int)bytes[0] | (int)((int)bytes[1] << 8);
            bytesPerBlock = (int)bytes[4];
            nBlocks = (int)bytes[8] | (int)((int)bytes[9] << 8);
            nBlksMax = (int)bytes[10] | (int)((int)bytes[11] << 8);
            // The magic is read back as a signed int, so it compares equal to the constant only
            // when all four bytes match.
            magic = (int)bytes[12] | (int)((int)bytes[13] << 8) | (int)((int)bytes[14] << 16) | (int)((int)bytes[15] << 24);

        }
    }
}
