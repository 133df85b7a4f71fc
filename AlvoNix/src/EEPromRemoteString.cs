/*
 * Stores a string in a run of EEPROM blocks as GZip-compressed UTF-8 and reads it back. The block
 * at the start index holds a header with a magic value, the compressed size, the block count and
 * the block sizing. The data blocks follow it in order. Reading checks the header, rebuilds the
 * compressed bytes from the blocks, then decompresses them. Writing compresses first, then writes
 * the header, then the data blocks. Both paths share the current-block fields, and a successful
 * read replaces the configured block size and block maximum with the header's values, which later
 * writes and checks then use.
 */
using System.IO;
using System.Text;
using System.IO.Compression;

using ValroLio;

namespace AlvoNix
{
    public class EEPromRemoteString
    {

        public const int MAGIC = 0x42444845;
        public const string sMTString = "";

        /// <summary>
        /// Index of the header block; data block i sits at m_iStartBlock + 1 + i.
        /// </summary>
        protected internal int m_iStartBlock;
        protected internal IEEPromIO m_eeprom;
        protected internal int m_nMsecTimeout;
        protected internal int m_iBytesPerBlock;
        protected internal int m_nMaxBlocks;
        /// <summary>
        /// Compressed byte count taken from the header, not the decoded string length; it sizes the
        /// read buffer.
        /// </summary>
        protected internal int m_nBytesOriginalFile;

        /// <summary>
        /// Index of the data block being processed, counted from the first data block; each read or
        /// write loop resets it to 0.
        /// </summary>
        protected internal int m_iCurrentBlock;
        protected internal int m_nCurrentBlocks;

        protected internal string m_lastStringRead;
        public string LastStringRead { get { return m_lastStringRead; } }
        /// <summary>
        /// Returns true only when the header passes, each needed block is long enough and
        /// decompression gives a non-empty string. Otherwise errCode is 200 (bad magic), 201
        /// (inconsistent header), 202 (short block) or 203 (decompression failed or gave nothing),
        /// and sOutString is empty or null.
        /// </summary>
        public bool readStringFromEEProm(out string sOutString, out int errCode, out string sOutErrorMessage)
        {
            bool fRet = false;
            sOutString = "";
            errCode = 0;
            sOutErrorMessage = "";
            byte[] dataBytes;
            EEPromRemoteHeader hdr = new EEPromRemoteHeader(m_nMaxBlocks);

            fRet = true;
            dataBytes = m_eeprom.readBlock(m_iStartBlock);
            if (fRet && errCode == 0)
            {
                hdr.setFromBytes(dataBytes);
                fRet = (hdr.magic == MAGIC);
                if (!fRet)
                {
                    errCode = 200;
                    sOutErrorMessage = "EEPromRemoteString.readStringFromEEProm() failed because header from 1st eeprom block had a bad magic number";
                }
                JSRDotNET_Logger.logstrSignificant("EEPROM header found.  Compressed sz: " + hdr.fileSize);
            }

            // The consistency check runs before any header field is stored, so a corrupt header
            // cannot size the buffer or the loop.
            if (fRet && !isHeaderConsistent(hdr))
            {
                errCode = 201;
                sOutErrorMessage = "EEPromRemoteString.readStringFromEEProm() failed because header from 1st eeprom block had an invalid size or block count";
                fRet = false;
            }

            if (fRet)
            {
                // Header values replace the constructor settings, so later writes and consistency
                // checks use the sizing found on the device.
                m_nMaxBlocks = hdr.nBlksMax;
                m_nBytesOriginalFile = hdr.fileSize;
                m_iBytesPerBlock = hdr.bytesPerBlock;
                m_nCurrentBlocks = hdr.nBlocks;
               
                byte[] tmpFileBytes;

                tmpFileBytes = new byte[m_nBytesOriginalFile];
                m_iCurrentBlock = 0;


                while (fRet && (m_nCurrentBlocks > m_iCurrentBlock))
                {
                    fRet = true;
                    dataBytes = m_eeprom.readBlock(m_iCurrentBlock + 1 + m_iStartBlock);
                    if (fRet && errCode == 0)
                    {

                        // Bytes still owed from this block on, capped at one block. For example,
                        // fileSize 100 at 32 bytes per block copies 32, 32 and 32 bytes, then 4
                        // bytes from the fourth block.
                        int nBytesToCopy = m_nBytesOriginalFile - (m_iCurrentBlock * m_iBytesPerBlock);

                        if (nBytesToCopy > m_iBytesPerBlock)
                            nBytesToCopy = m_iBytesPerBlock;

                        // Stops early when the header lists more blocks than the size needs, so
                        // the trailing blocks are never read.
                        if (nBytesToCopy <= 0)
                            break;

                        // Only the needed prefix of the block must be present; any padding past it
                        // is ignored.
                        if (dataBytes == null || dataBytes.Length < nBytesToCopy)
                        {
                            errCode = 202;
                            sOutErrorMessage = "EEPromRemoteString.readStringFromEEProm() failed because an eeprom data block was shorter than expected";
                            fRet = false;
                            break;
                        }

                        System.Array.Copy(dataBytes, 0, tmpFileBytes, m_iCurrentBlock * m_iBytesPerBlock, nBytesToCopy);
                    }
                    else
                    {
                        if (errCode == 0)
                            errCode = 202;
                        fRet = false;
                    }

                    m_iCurrentBlock++;
                }

                if (fRet)
                {
                    try
                    {
                        /** START UNCOMPRESS BLOCK **/
                        JSRDotNET_Logger.logstrSignificant("Uncompressed number of bytes: " + tmpFileBytes.Length);

                        sOutString = uncompressStringFromBytes(tmpFileBytes);
                        m_lastStringRead = sOutString;
                    }

                    catch (System.Exception e)
                    {
                        sOutErrorMessage = "EEPromRemoteString.readStringFromEEProm() failed to decompress and encode xml data.  Msg: " + e.Message;
                        errCode = 203;
                        sOutString = null;
                        fRet = false;
                    }

                    // An empty result counts as a failure, so a string written empty cannot later
                    // be read back successfully.
                    if (fRet && sOutString.Length == 0)
                    {
                        sOutErrorMessage = "EEPromRemoteString.readStringFromEEProm() failed to decompress, resulting length is zero";
                        errCode = 203;
                        sOutString = null;
                        fRet = false;
                    }
                }

            }

            return fRet;
            
        }

        private bool isHeaderConsistent(EEPromRemoteHeader hdr)
        {
            // Rejects negative counts, a block count above either the header's maximum or this
            // object's maximum, and a size that fits neither in the blocks claimed nor in this
            // object's whole area.
            if (hdr.bytesPerBlock <= 0 || hdr.nBlocks < 0 || hdr.fileSize < 0)
                return false;
            if (hdr.nBlocks > hdr.nBlksMax || hdr.nBlocks > m_nMaxBlocks)
                return false;
            // The products are widened to long so that a large block count times the block size
            // cannot wrap past int and pass the check.
            if ((long)hdr.fileSize > (long)hdr.nBlocks * hdr.bytesPerBlock)
                return false;
            // Uses this object's current block size, which is the constructor value until a read
            // replaces it.
            if ((long)hdr.fileSize > (long)m_nMaxBlocks * m_iBytesPerBlock)
                return false;
            return true;
        }

        /// <summary>
        /// Copies until Read returns 0 at the stream end, through a 1024-byte buffer; each Write
        /// gets only the count actually read.
        /// </summary>
        private void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[1024];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        private byte[] compressStringIntoBytes(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // The GZip stream must be disposed before ToArray, because disposing writes its
                // final data and trailer into mso; reading mso sooner would give an incomplete
                // stream.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }

        private string uncompressStringFromBytes(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }

        /// <summary>
        /// Writes the header before any data block. Any exception, including one from the device
        /// calls, is caught and reported as errCode 204 with its message.
        /// </summary>
        public bool writeStringToEEProm(string sInString, out int errCode, out string sOutErrorMessage)
        {
            bool fRet = false;

            errCode = 0;
            sOutErrorMessage = "";

            try
            {
                int compressLength;
                byte[] bCompressedBytes = compressStringIntoBytes(sInString);
                compressLength = bCompressedBytes.Length;

                JSRDotNET_Logger.logstrSignificant("EEPROM strong of " + sInString.Length + " chars compressed into " + compressLength + " bytes.");

                // The loop below writes hdr.nBlocks data blocks, so this header, built from the
                // compressed length, decides how many blocks receive data.
                EEPromRemoteHeader hdr = new EEPromRemoteHeader(compressLength, m_nMaxBlocks);
                m_eeprom.writeBlock(this.m_iStartBlock, hdr.getBytes());
                fRet = true;

                if (fRet && errCode == 0)
                {
                    if (fRet)
                    {
                        m_iCurrentBlock = 0;


                        m_nCurrentBlocks = hdr.nBlocks;

                        while (fRet && m_iCurrentBlock < hdr.nBlocks)
                        {
                            byte[] blockBytes;

                            // A fresh zeroed buffer is used for each block, so the tail of the
                            // last block is zero-padded. For example, 70 compressed bytes at 32
                            // per block, with a header listing 3 blocks, write 32 bytes, 32 bytes,
                            // then 6 bytes followed by 26 zeros.
                            blockBytes = new byte[m_iBytesPerBlock];

                            int nBytesToWrite;

                            nBytesToWrite = bCompressedBytes.Length - m_iCurrentBlock * m_iBytesPerBlock;

                            if (nBytesToWrite > m_iBytesPerBlock)
                                nBytesToWrite = m_iBytesPerBlock;

                            System.Array.Copy(bCompressedBytes, m_iCurrentBlock * m_iBytesPerBlock, blockBytes, 0, nBytesToWrite);

                            m_eeprom.writeBlock(m_iCurrentBlock + 1 + this.m_iStartBlock, blockBytes);
                            fRet = true;
                            m_iCurrentBlock++;
                        }
                    }
                }
                else
                {
                    if (errCode == 0)
                        errCode = 202;
                    fRet = false;
                }


            }
            catch (System.Exception e)
            {
                sOutErrorMessage = "EEPromRemoteString.writeStringToEEProm() failed with exception.  Msg: " + e.Message;
                errCode = 204;
                fRet = false;
            }
            return fRet;
        }



        /// <summary>
        /// No device I/O happens here; m_lastStringRead stays null until a read succeeds.
        /// </summary>
        public EEPromRemoteString(int iStartBlock, int nBytesPerBlock, int nMaxBlocks, IEEPromIO eeprom)
        {
            this.m_iStartBlock = iStartBlock;
            this.m_iBytesPerBlock = nBytesPerBlock;
            this.m_nMaxBlocks = nMaxBlocks;

            this.m_nCurrentBlocks = 0;

            this.m_eeprom = eeprom;
            this.m_lastStringRead = null;

        }


    }
}
