/*
 * Keeps one JSON document in two forms, its UTF-8 text and a gzip-compressed copy with a CRC over
 * the compressed bytes, and keeps them in step whichever form is set. Compressed data is framed by
 * a 16-byte header holding magic bytes, body length and CRC, and moved in fixed-size blocks whose
 * progress lives in a State object; setUpForReading derives the block layout from a header that
 * must already be filled. parseJsonText turns objects shaped as {"name": ..., "value": ...} into a
 * name-to-value dictionary that getProperty looks up. A separate options class holds vendor and
 * product ID lists and accepts a device only when both of its IDs are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

using Newtonsoft.Json;


namespace ObdeFen
{
    //***************************************************
    class DPR650Json
    {
        /// <summary>
        /// Shared by every instance; the stored CRC and JsonCompressedCrc both come from its Get
        /// over the compressed bytes, never over the text.
        /// </summary>
        static private Crc32 g_crcCalculator = new Crc32();

        /// <summary>
        /// Upper bound on the body length that fromBytes accepts; a header length of 1984 or more
        /// makes it return false.
        /// </summary>
        internal const int MAX_NBYTES = 1984;
        internal const int EEPROM_ROW_SIZE = 16;

        //IMPORTANT: MUST be same as C/C++ code. Header (padded out to 16 bytes): 2 magic bytes, Length (2 bytes)
        //of the JSON body, followed by a UINT32 CRC of the JSON body (not the header).
        internal class JsonHeader 
        {
            /// <summary>
            /// The header fills exactly one 16-byte EEPROM row, so the body that follows starts on
            /// a row boundary.
            /// </summary>
            internal const int   NBYTES_JSON_HDR = 16; //MUST be multiple of EEPROM_ROW_SIZE
            internal const byte  magic1 = 0x4A;
            internal const byte  magic2 = 0x48;

            internal UInt16 m_len;
            internal UInt32 m_crc32;

            //---------------------------------------------
            internal byte[] toBytes()
            {
                byte[] ret = new byte[NBYTES_JSON_HDR];
                // BitConverter follows the host byte order, so on a little-endian machine the CRC
                // is stored least significant byte first, like the length below.
                var crcbytes = System.BitConverter.GetBytes(m_crc32);

                ret[0] = magic1;
                ret[1] = magic2;
                // Length is stored little-endian: m_len 300 (0x012C) gives byte 2 = 0x2C and byte
                // 3 = 0x01.
                ret[2] = (byte)(m_len & 0xFF);
                ret[3] = (byte)((m_len >> 8) & 0xFF);
                ret[4] = crcbytes[0];
                ret[5] = crcbytes[1];
                ret[6] = crcbytes[2];
                ret[7] = crcbytes[3];
                // Bytes 8 to 15 carry no data and are filled with 0xFF.
                for (int i = 8; i < 16; ++i)
                {
                    ret[i] = 0xFF;
                }

                return ret;
            }

            //---------------------------------------------
            internal bool fromBytes(byte[] b)
            {
                // Returns true only when both magic bytes match and the length is below
                // MAX_NBYTES; on a magic mismatch neither field is changed. b must hold at least 8
                // bytes.
                bool ret = false;
                if ( (b[0] == magic1) && (b[1] == magic2) )
                {
                    var blen = b[2] + ((UInt32)b[3] << 8);
                    m_len = (UInt16)blen;
                    // With a length that is too large, m_len and m_crc32 are still updated, but
                    // false is returned.
                    if (m_len < MAX_NBYTES) ret = true;
                    m_crc32 = System.BitConverter.ToUInt32(b,4);
                }
                return ret;
            }

            internal JsonHeader()
            {
                m_len = 0;
                m_crc32 = 0;
            }
        }

        internal enum StateEnum
        {
            IDLE       = 0,
            HDR_WAIT   = 1,
            BLK_WAIT   = 2,
            BLK_WRITEWAIT = 3,
            BLK_WRITEQUERY = 4,
        }

        internal class State
        {
            internal StateEnum stateEnum;
            internal JsonHeader hdr;
            /// <summary>
            /// Bytes per transfer block: 16 (one EEPROM row) when writing, 45 when reading.
            /// </summary>
            internal int  blkSize;
            internal int  nBlks;
            /// <summary>
            /// Size of the final block, which can be shorter than blkSize.
            /// </summary>
            internal int  nBytesLastBlock;
            internal int  curBlock;
            internal byte[] bytes;
            internal byte device_id;
            internal byte acmd_cmd_read;
            internal byte acmd_cmd_write;
            internal int nBytesRead;

            internal void clear(bool bSetupForWriting)
            {
                stateEnum = StateEnum.IDLE;
                hdr = new JsonHeader();
                blkSize = (bSetupForWriting) ? DPR650Json.EEPROM_ROW_SIZE : 45; //as currently defined on this test, we write in 1 eeprom rows, we read in 45-byt blocks.
                nBlks = 0;
                nBytesLastBlock = 0;
                curBlock = 0;
                bytes = new byte[0];
                device_id = 0;
                acmd_cmd_read = 0; //and actual acmd command not initialized
                acmd_cmd_write = 0;
                nBytesRead = 0;
            }

            internal State()
            {
                // A new State starts IDLE and is set up for writing in 16-byte rows.
                clear(true);
            }
            
            internal void setUpForReading()
            {
                // hdr must be filled first, for example by fromBytes; a zero length is taken to
                // mean no header was read.
                if (hdr.m_len == 0) 
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.JSRDOTNET_ERROR_INTERNAL, "JSON Header Not Initialized");
                }
                blkSize = 45;
                // Ceiling division: m_len 100 with blkSize 45 gives nBlks (99/45)+1 = 3 and
                // nBytesLastBlock 100 - 90 = 10; m_len 90 gives 2 blocks with a full 45-byte last
                // block.
                nBlks = ((hdr.m_len - 1) / blkSize) + 1;
                nBytesLastBlock = hdr.m_len - (blkSize  * (nBlks-1));

                ValroLio.JSRDotNET_Logger.logstrSignificant(String.Format("########### Json Hdr Read successful. nCompBytes: {0} BlkSz: {1} nBlks: {2} nBytesLastBlk: {3}", hdr.m_len, blkSize, nBlks, nBytesLastBlock));
                curBlock = 0; 
                nBytesRead = 0;
                // The buffer is sized to the whole compressed body and the counters are reset, so
                // a read restarts from block 0.
                bytes = new byte[hdr.m_len];
                stateEnum = StateEnum.BLK_WAIT;
            }
        }



        //instance vars
        private string m_sJsonFile; //the uncompressed unadulterated JSON text
        /// <summary>
        /// gzip-compressed form of the UTF-8 text; m_crc is computed over these bytes.
        /// </summary>
        private byte[] m_baJsonCompressed;
        private UInt32 m_crc;
        private State m_state;

        //supported properties, keyed by "name"
        internal Dictionary<string, string> m_dict_properties;
        /// <summary>
        /// Last name taken by readProperty, quoted in parse error messages to help locate the
        /// failure.
        /// </summary>
        string m_strLastParsedPropertyName = "(unknown)"; //we use this for exception messages

        //====================================================================================
        internal DPR650Json()
        {
            m_sJsonFile = string.Empty;
            m_baJsonCompressed = new byte[0];
            m_crc = 0;
            m_state = new State();
            m_dict_properties = new Dictionary<string,string>();
        }

        //====================================================================================
        internal State XferState {  get { return m_state; } }
        /// <summary>
        /// The ID lives in the transfer state, so State.clear sets it back to 0.
        /// </summary>
        internal byte DeviceID {  get { return m_state.device_id; } set { m_state.device_id = value; } }
        internal byte[] JsonCompressedBytes 
        {  
            get { return m_baJsonCompressed; } 
            
            //as convenient, we prefer to load the compressed JSON from binary file, rather than parsing from JSON text.
            set 
            {
                // Setting bytes replaces the text by decompressing them and recomputes the CRC; an
                // empty array clears text and CRC instead of throwing.
                m_baJsonCompressed = value;
                if (m_baJsonCompressed.Length == 0)
                {
                    m_crc = 0;
                    m_sJsonFile = string.Empty;
                    return;
                }
                decompressFromBytes(); //will throw on error
            }
        }
        internal UInt32 JsonCompressedCrc { get { return m_crc; } }

        //====================================================================================
        internal UInt32 CalculateCRC(byte [] bytes)
        {
            var crc = g_crcCalculator.Get(bytes);
            return crc;
        }


        //logic for pulling a property per loop in parsing 
        bool readProperty(JsonTextReader reader)
        {
            // After a StartObject, expects exactly four tokens: PropertyName "name", a string,
            // PropertyName "value", a string. Any other token or end of input throws, naming the
            // last property parsed. On success the pair is added and the result of the last Read,
            // true on this path, is returned.
            bool bRet = reader.Read();
            if (!bRet)
            {
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse unexpected EOF prev propname: " + m_strLastParsedPropertyName);
            }
            if (JsonToken.PropertyName    != reader.TokenType) 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected PropertyName prev propname: " + m_strLastParsedPropertyName); 
            }
            if (reader.Value.ToString()   != "name") 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected PropertyName 'name' prev propname: " + m_strLastParsedPropertyName); 
            }

            //now must get the propertyvalue
            bRet = reader.Read();
            if (!bRet)
            {
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse unexpected EOF prev propname: " + m_strLastParsedPropertyName);
            }
            if (JsonToken.String != reader.TokenType) 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected string prev propname: " + m_strLastParsedPropertyName);
            }
            var propName = reader.Value.ToString();
            m_strLastParsedPropertyName = propName;

            //
            //now has name, parse out the rest of this property
            //
            bRet = reader.Read();
            if (!bRet)
            {
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse unexpected EOF after propname: " + propName);
            }
            if (JsonToken.PropertyName != reader.TokenType) 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected PropertyName value in " + propName); 
            }
            if (reader.Value.ToString() != "value") 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected PropertyName 'value' after " + propName); 
            }

            //now must get the propertyvalue
            bRet = reader.Read();
            if (!bRet)
            {
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse unexpected EOF after " + propName);
            }
            if (JsonToken.String != reader.TokenType) 
            { 
                throw new ExceptionJson(MY_ERROR_CODE.DEVICE_DISCOVERY_ERROR, "JSON Parse expected string after " + propName);
            }
            var propVal = reader.Value.ToString();
            // Dictionary.Add throws if the same name occurs twice in one parse.
            m_dict_properties.Add(propName, propVal);

            return bRet;
        }

        //------------------------------------------------------------------------
        internal void parseJsonText()
        {
            // Each StartObject is handed to readProperty, which consumes its name/value pair;
            // other tokens, such as a surrounding array or the EndObject, are skipped by this
            // loop, so an array of such objects yields one entry per object.
            JsonTextReader reader = new JsonTextReader(new StringReader(m_sJsonFile));

            // Emptied first so a reparse does not hit duplicate-key errors from an earlier parse.
            m_dict_properties.Clear();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.StartObject)
                {
                    if (!readProperty(reader)) return;
                }
            }
        }

        //-------------------------------------------------------------------------
        internal string getProperty(string name)
        {
            // Returns null rather than throwing when the name was not parsed.
            string ret = null;
            if (m_dict_properties.ContainsKey(name))
            {
                ret = m_dict_properties[name];
            }
            return ret;
        }


        //-------------------------------------------------------------------------
        internal string JsonTextString
        {
            get { return m_sJsonFile; }
            set 
            { 
                // Setting the text recompresses it and recomputes the CRC, keeping the three
                // fields consistent; parseJsonText must still be called separately to refresh the
                // properties.
                m_sJsonFile = value;

                //now compress up
                var jsonBytes = System.Text.Encoding.UTF8.GetBytes(m_sJsonFile);
                using(var msIn = new MemoryStream(jsonBytes))
                {
                    using (var msOut = new MemoryStream())
                    {
                        using (var gzipStream = new System.IO.Compression.GZipStream(msOut, System.IO.Compression.CompressionMode.Compress))
                        {
                            msIn.CopyTo(gzipStream);
                        }
                        // Read after the gzip stream is disposed, since disposal flushes the last
                        // compressed data and gzip trailer; MemoryStream.ToArray still works after
                        // the gzip stream has closed msOut.
                        m_baJsonCompressed = msOut.ToArray();
                    }
                }
                //and crc
                m_crc = g_crcCalculator.Get(m_baJsonCompressed);
            }
        }


        //-------------------------------------------------------------------------
        internal void readJsonFromFile(string fullpath)
        {
            //read the file in to a string, unadulterated.
            m_sJsonFile = System.IO.File.ReadAllText(fullpath);

            //and now create our compressed bytearray
            FileInfo json = new FileInfo(fullpath);
            // Compresses the raw file bytes rather than the decoded text, so a byte-order mark
            // that ReadAllText drops from the string still ends up in the compressed data and its
            // CRC.
            using (FileStream fsIn = json.OpenRead())
            {
                using (MemoryStream msOut = new MemoryStream())
                {
                    using (System.IO.Compression.GZipStream gzp = new System.IO.Compression.GZipStream(msOut, System.IO.Compression.CompressionMode.Compress))
                    {
                        //pump dat compression
                        fsIn.CopyTo(gzp);
                    }

                    //voila, we have a compressed buf
                    m_baJsonCompressed = msOut.ToArray();
                }
            }
            //and crc
            m_crc = g_crcCalculator.Get(m_baJsonCompressed);
        }

        //--------------------------------------------------------
        internal void decompressFromBytes()
        {
            // Unlike the JsonCompressedBytes setter, a direct call with no data throws; bytes that
            // are not valid gzip data make GZipStream throw.
            if (m_baJsonCompressed.Length == 0) throw new Exception("ERROR cannot decompress empty JSON data");

            using (var memIn = new MemoryStream(m_baJsonCompressed))
            {
                using (var memOut = new MemoryStream())
                {
                    using (var unzipper = new System.IO.Compression.GZipStream(memIn, System.IO.Compression.CompressionMode.Decompress))
                    {
                        unzipper.CopyTo(memOut);
                        var bytes = memOut.ToArray();
                        m_sJsonFile = Encoding.UTF8.GetString(bytes);
                    }
                }
            }
            //and crc
            m_crc = g_crcCalculator.Get(m_baJsonCompressed);
        }
    }

    //*******************************************************
    public class JSRHid_OpenOptions
    {
        /// <summary>
        /// Accepts only the single default vendor and product pair.
        /// </summary>
        public JSRHid_OpenOptions()
        {
            m_arrVendorIds = new int[1] { DEFAULT_VENDOR_ID };
            m_arrProductIds = new int[1] { DEFAULT_PRODUCT_ID };
        }

        public JSRHid_OpenOptions(int minProductId, int maxProductId)
        {
            // Inclusive range: min 0x10 and max 0x13 give 4 IDs, 0x10 to 0x13; a range of more
            // than 1024 IDs throws.
            int nIds = maxProductId - minProductId + 1;
            if (nIds > 1024)
            {
                throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.JSRDOTNET_ERROR_INTERNAL, "More than 1024 product IDS not allowed.");
            }
            m_arrVendorIds = new int[1] { DEFAULT_VENDOR_ID };
            m_arrProductIds = new int[nIds];
            for (int i = 0; i < nIds; ++i)
            {
                m_arrProductIds[i] = i + minProductId;
            }
        }

        public JSRHid_OpenOptions(int[] productIds)
        {
            m_arrVendorIds = new int[1] { DEFAULT_VENDOR_ID };
            // The caller's array is kept by reference, so later changes to it change what is
            // accepted.
            m_arrProductIds = productIds;
        }

        public JSRHid_OpenOptions(int[] vendorIds, int[] productIds)
        {
            m_arrVendorIds = vendorIds;
            m_arrProductIds = productIds;
        }

        /// <summary>
        /// True only if vid is in the vendor list and pid is in the product list; the lists are
        /// matched independently, so any listed vendor pairs with any listed product, and an empty
        /// list accepts nothing.
        /// </summary>
        public bool isVidAndPidAcceptable(int vid, int pid)
        {
            bool bRet = false;
            for (int i = 0; i < m_arrVendorIds.Length; ++i)
            {
                if (vid == m_arrVendorIds[i])
                {
                    bRet = true;
                    break;
                }
            }
            if (bRet)
            {
                bRet = false;
                for (int i = 0; i < m_arrProductIds.Length; ++i)
                {
                    if (pid == m_arrProductIds[i])
                    {
                        bRet = true;
                        break;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Public static and not readonly, so a change here affects every options object
        /// constructed afterwards with the default IDs.
        /// </summary>
        public static int DEFAULT_VENDOR_ID = 0x2301;
        public static int DEFAULT_PRODUCT_ID = 0x7882;

        int[] m_arrVendorIds;
        int[] m_arrProductIds;
    }
}
