/*
 * Reads and writes a compressed JSON block kept in the EEPROM of either the remote pulser or the
 * receiver, and reacts to changes in the receiver's reported state. The JSON is stored as a
 * 16-byte header at address 0, holding the length and CRC, followed by fixed-size blocks starting
 * at address NUM_HV_CAL_VOLTAGES. Both directions keep their progress in the chosen DPR650Json's
 * XferState. Each row written is followed by polling a status command until it reports non-zero,
 * then by a read-back compare. State-change handling compares a locked snapshot of m_rcvrState
 * with m_oldRcvrState and sends notifications for what differs. When a pulser appears it starts a
 * background attach thread, and when the pulser is removed it stops that thread and resets the
 * pulser-dependent limits.
 */
using ValroLio;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace ObdeFen
{
    public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
    {
        // Try to reconnect to pulser and reinitialize pulser parameters.
        // Use when a pulser gets attached while the DPR main power is on.
        //
        public void reInitializeRP()
        {
            // Nothing happens unless FactoryModeEnabled is true; the JSON buffer is emptied before
            // the attach initialization runs again.
            if (FactoryModeEnabled)
            {
                m_rpJson.JsonCompressedBytes = new byte[0];   // Clear current Pulser Json setup parameters.
                handlePulserAttachInitialization();     // Try to talk to the pulser and load parameters.
            }
        }

        /// <summary>
        /// Polls command 45 every 10 ms until it returns a non-zero status. The method returns
        /// nothing either way, so a timeout leaves only the logged message behind.
        /// </summary>
        public void waitForRP_EEPromWriteToFinish(string errMsgOnFailure)
        {
            int nTimeout = 0;
            unchecked
            {
                uint status;

                do
                {
                    // The sleep comes before each poll, so the device gets at least 10 ms before
                    // the first status query.
                    System.Threading.Thread.Sleep(10);

                    m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary,
                        (byte)45,
                        true, 0x00000000, out status);

                    // nTimeout is tested before it is incremented, so the check first passes when
                    // it was 51, on the 52nd poll, after roughly 520 ms of sleeps plus transaction
                    // time.
                    if (nTimeout++ > 50)
                    {
                        string strError = $"({errMsgOnFailure}) JSRHidPulserReceiver.writeEEPromJsonData timeout waiting for EEPROM (Json Header) write row to finish.";
                        JSRDotNET_Logger.logException(strError);
                        return;
                    }
                }
                while (0 == status);
            }
        }

        /// <summary>
        /// Writes one row to the remote pulser EEPROM with command 41. The primary flag is derived
        /// from PulserReceiverIndex being 0 rather than from m_bIsPrimary. Outside m_bFactoryMode
        /// it throws instead of writing.
        /// </summary>
        public void writeRpEEPromRow(int eepromAddress        // EEPROM Address
                        , byte[] bytes)    // Bytes
        {
            // Only use this function to write Remote Pulser memory in Factory Mode
            if (m_bFactoryMode)
            {
                unchecked
                {
                    m_parentUsbDevice.do_EEPROM_transaction((byte)41, 
                                                            (m_prId.PulserReceiverIndex == (byte)0), 
                                                            eepromAddress, 
                                                            bytes);
                }
            }
            else
            {
                unchecked
                {
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "writeRpEEPromRow requires Factory Mode");
                }
            }
        }

        public int getMaxBlockNum()
        {
            // Returns m_iEEPromSize unchanged.
            return m_iEEPromSize;
        }

        /// <summary>
        /// Rebuilds the stored JSON from EEPROM. It reads the 16-byte header at address 0, checks
        /// the length, reads each block into state.bytes, compares the CRC with the header, and
        /// then parses the text. Each stage runs only while strErrMsg is still empty, so the first
        /// failure decides both the message and the result code. funcUpdateLog is accepted but this
        /// method never calls it.
        /// </summary>
        EEPROM_RESULT readEEPromJsonData(bool bIsRemotePulser, out string strErrMsg, del_logUpdate funcUpdateLog = null)
        {
            EEPROM_RESULT retval = EEPROM_RESULT.SUCCESS;
            byte[] eepromTemp = new byte[16];

            // The same code serves both devices; the flag picks the JSON object, and with it the
            // XferState that holds the header, the block counters and the byte buffer.
            DPR650Json json = bIsRemotePulser ? m_rpJson : m_dpr650Json;
            strErrMsg = string.Empty;
            var state = json.XferState;

            if (bIsRemotePulser)
            {
                readRpEEPromBytes(0, eepromTemp);
            }
            else
            {
                readRcvrEEPromBytes(0, eepromTemp);
            }

            // If the header cannot be decoded, reading stops here with EEPROM_CONTENT_ERROR.
            if (!state.hdr.fromBytes(eepromTemp))
            {
                strErrMsg = $"Missing or Corrupted JSON Header";
                retval = EEPROM_RESULT.EEPROM_CONTENT_ERROR;
            }

            if (string.Empty == strErrMsg)
            {
                // A zero length, or any length of 1984 or more, is rejected before any block reads
                // are attempted.
                if (state.hdr.m_len == 0 || state.hdr.m_len >= 1984)
                {
                    strErrMsg = $"Error in JSON Header: Illegal data length: {state.hdr.m_len.ToString()}";
                    retval = EEPROM_RESULT.EEPROM_CONTENT_ERROR;
                }
            }

            if (string.Empty == strErrMsg)
            {
                // The loop below relies on blkSize, nBlks, nBytesLastBlock and bytes being set for
                // the header's m_len after this call.
                state.setUpForReading();
                byte[] jsonTemp = new byte[state.blkSize];
                do
                {
                    // Only the final block uses a shorter buffer, so earlier blocks always read a
                    // full blkSize. For example, with a blkSize of 16 and an m_len of 40, blocks 0
                    // and 1 read 16 bytes each and block 2 reads 8.
                    if (state.curBlock == state.nBlks - 1)
                    {
                        jsonTemp = new byte[state.nBytesLastBlock];
                    }

                    // Block n lives at NUM_HV_CAL_VOLTAGES + n * blkSize, the same layout
                    // writeEEPromJsonData uses.
                    int addr = NUM_HV_CAL_VOLTAGES + state.curBlock * state.blkSize;
                    try
                    {
                        if (bIsRemotePulser)
                        {
                            readRpEEPromBytes(  addr,jsonTemp);
                        }
                        else
                        {
                            readRcvrEEPromBytes(addr, jsonTemp);
                        }
                    }
                    catch(ExceptionZALRAVEXDotNET e)
                    {
                        // A failed read ends the loop with break, and the non-empty message then
                        // skips the CRC check and the parse.
                        retval = EEPROM_RESULT.EEPROM_READ_FAILURE;
                        strErrMsg = e.Message;
                        if(null == strErrMsg)
                        {
                            strErrMsg = @"(null)";
                        }

                        JSRDotNET_Logger.logException((bIsRemotePulser ? @"Remote Pulser" : @"RCVR")
                                                      + @" EEPROM Read failure while trying to read JSON data"
                                                        + strErrMsg);
                        break;
                    }

                    // nBytesRead is only used in the log lines here; the CRC below runs over all
                    // of state.bytes.
                    state.nBytesRead += jsonTemp.Length;
                    JSRDotNET_Logger.logstrSignificant("Read JSON block # " + state.curBlock.ToString()
                                                      + " nBytesReadSoFar: " + state.nBytesRead.ToString());

                    for (int i = 0; i < jsonTemp.Length; i++)
                    {
                        // The offset is based on the full blkSize even for the last, shorter
                        // block, so the bytes land directly after the previous full blocks.
                        state.bytes[i + state.curBlock * state.blkSize] = jsonTemp[i];
                    }
                    state.curBlock++;
                }
                while (state.nBlks > state.curBlock);
            }

            if (string.Empty == strErrMsg)
            {
                unchecked
                {
                    // The CRC is calculated over the whole reassembled buffer and must equal the
                    // m_crc32 stored in the header before the data is handed to the JSON object.
                    uint crc = json.CalculateCRC(state.bytes);
                    JSRDotNET_Logger.logstrSignificant(string.Format("Checking json nReadBytes: {1} m_len: {2}, hdrCrc: 0x{3:x4}, calcCrc: 0x{4:x4}",
                        m_prId.ToString(),
                        state.nBytesRead,
                        state.bytes.Length,
                        state.hdr.m_crc32,
                        crc));

                    if (crc != state.hdr.m_crc32)
                    {
                        strErrMsg = $"ERROR - Json CRC does not match the CRC in the header";
                        JSRDotNET_Logger.logException(strErrMsg);
                        retval = EEPROM_RESULT.EEPROM_CONTENT_ERROR;
                    }
                    else
                    {
                        JSRDotNET_Logger.logstrSignificant((bIsRemotePulser ? @"Remote Pulser" : @"RCVR") + " JSON CRC matched.");
                    }
                }
            }

            if (string.Empty == strErrMsg)
            {
                // The bytes are assigned before parsing, so they stay in JsonCompressedBytes even
                // if parseJsonText throws.
                json.JsonCompressedBytes = state.bytes;
                try
                {
                    json.parseJsonText();
                    JSRDotNET_Logger.logstrSignificant((bIsRemotePulser ? @"Remote Pulser" : @"RCVR") + " JSON Parse Success.");
                }
                catch (Exception e)
                {
                    strErrMsg = $"ERROR PARSING JSON FILE!   ErrorMsg: {e.Message}";
                    JSRDotNET_Logger.logException(strErrMsg);
                    retval = EEPROM_RESULT.PARSE_FAILURE;
                }
            }

            // Makes sure a non-empty error message is never returned together with SUCCESS.
            if ((string.Empty != strErrMsg) && (EEPROM_RESULT.SUCCESS == retval))
            {
                retval = EEPROM_RESULT.EEPROM_READ_FAILURE;
            }

            return retval;
        }

        /// <summary>
        /// Writes the JSON object's compressed bytes to EEPROM. It writes the header first and then
        /// one 16-byte row per block. After each row it polls the write-status command and reads
        /// the row back for comparison. The first timeout or mismatch returns EEPROM_WRITE_FAILURE
        /// at once, so a partial write can be left behind. funcUpdateLog, when given, is called
        /// between steps as a progress hook.
        /// </summary>
        internal EEPROM_RESULT writeEEPromJsonData(bool bIsRemotePulser, out string strErrMsg, del_logUpdate funcUpdateLog = null)
        {
            EEPROM_RESULT retval = EEPROM_RESULT.SUCCESS;
            byte[]  eepromBuffer = new byte[16];
            int     desiredAddress = 0;

            DPR650Json json = bIsRemotePulser ? m_rpJson : m_dpr650Json;
            // The same command number is used only to poll for write completion: 45 for the pulser
            // and 44 for the receiver.
            byte writeEEPROMCommand = bIsRemotePulser ? (byte)45 : (byte)44;

            strErrMsg = string.Empty;

            var state = json.XferState;
            // XferState is reset before use, so counters left over from an earlier read or write
            // do not affect this one.
            state.clear(true);
            if(bIsRemotePulser)
            {
                // device_id is 17 or 18 for the pulser and 1 or 2 for the receiver, depending on
                // m_bIsPrimary; in this method it only appears in log messages.
                state.device_id = (byte)(m_bIsPrimary ? 17 : 18);
            }
            else
            {
                state.device_id = (byte)(m_bIsPrimary ? 1 : 2);
            }
            state.stateEnum = DPR650Json.StateEnum.BLK_WRITEWAIT;
            // m_len is a ushort, so the compressed length is truncated to 16 bits here.
            state.hdr.m_len = (ushort)json.JsonCompressedBytes.Length;
            state.hdr.m_crc32 = json.JsonCompressedCrc;
            // Rounds the block count up. For example, with an m_len of 40 and a blkSize of 16:
            // nBlks = 39 / 16 + 1 = 3, and nBytesLastBlock = 40 - 16 * 2 = 8.
            state.nBlks = (state.hdr.m_len - 1) / state.blkSize + 1;
            state.nBytesLastBlock = state.hdr.m_len - (state.blkSize * (state.nBlks - 1));
            state.curBlock = 0;

            // ----------------------------------------------------------------------
            // 1. Write JSON Header
            // ----------------------------------------------------------------------
            uint status = 0;
            // The header bytes replace the 16-byte array allocated above, and the read-back buffer
            // is sized to match them.
            eepromBuffer = state.hdr.toBytes();
            byte[] eepromTemp = new byte[eepromBuffer.Length];

            JSRDotNET_Logger.logstrSignificant(string.Format("############ Writing JSON header to device id [0x{0:x2}] writing row {1} bytes",
                                                             state.device_id, eepromBuffer.Length));

            if (bIsRemotePulser)
            {
                writeRpEEPromRow(desiredAddress, eepromBuffer);
            }
            else
            {
                writeRcvrEEPromRow(desiredAddress, eepromBuffer);
            }

            // Wait until EEPROM write has completed
            JSRDotNET_Logger.logstrSignificant(@"waiting for EEPROM write of JSON Hdr to finish.");

            if(null != funcUpdateLog)
            {
                funcUpdateLog();
            }

            // Same polling rule as waitForRP_EEPromWriteToFinish: a 10 ms sleep, then a status
            // query, with a timeout on the 52nd poll. Here the timeout returns
            // EEPROM_WRITE_FAILURE before any data block is written.
            int nTimeout = 0;
            unchecked
            {
                do
                {
                    System.Threading.Thread.Sleep(10);

                    m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary, writeEEPROMCommand, true, 0x00000000, out status);

                    if (nTimeout++ > 50)
                    {
                        strErrMsg = $"JSRHidPulserReceiver.writeEEPromJsonData timeout waiting for EEPROM (Json Header) write row to finish.";
                        JSRDotNET_Logger.logException(strErrMsg);
                    
                        return EEPROM_RESULT.EEPROM_WRITE_FAILURE;
                    }
                }
                while (0 == status);

                // Read the JSON Header back and verify that the header and format
                // was written successfully.
                if (bIsRemotePulser)
                {
                    // Read-back only happens after the status poll reports that the write has
                    // finished, so the comparison sees the stored row.
                    readRpEEPromBytes(desiredAddress, eepromTemp);
                }
                else
                {
                    readRcvrEEPromBytes(desiredAddress, eepromTemp);
                }

                // The header bytes are rebuilt from state.hdr so that the expected values come
                // from the same source that was written.
                eepromBuffer = state.hdr.toBytes();

                int nLimit = eepromBuffer.Length;
                // Every header byte must match; the first difference aborts the whole write.
                for (int byteIndex = 0; (byteIndex < nLimit); byteIndex++)
                {
                    if (eepromBuffer[byteIndex] != eepromTemp[byteIndex])
                    {
                        strErrMsg = $"JSRHidPulserReceiver.writeEEPromJsonData readback verification failed for JSON header.";
                        JSRDotNET_Logger.logException(strErrMsg);
                        return EEPROM_RESULT.EEPROM_WRITE_FAILURE;
                    }
                }
            }

            JSRDotNET_Logger.logstrSignificant(@"JSRHidPulserReceiver.writeEEPromJsonData JSON Header written successfully");

            if (null != funcUpdateLog)
            {
                funcUpdateLog();
            }

            // ----------------------------------------------------------------------
            // 2. Write JSON data in blocks
            // ----------------------------------------------------------------------
            eepromTemp = new byte[16];

            {
                // nBytesRead is reused here as the offset into JsonCompressedBytes for the next
                // row to copy.
                state.nBytesRead = 0;
                do
                {
                    desiredAddress = NUM_HV_CAL_VOLTAGES + state.curBlock * state.blkSize;
                    // Every row is written as 16 bytes, and only the last block limits how many of
                    // them come from the JSON data.
                    int nBytesToWrite = 16;
                    if (state.curBlock == (state.nBlks - 1))
                    {
                        nBytesToWrite = (int)state.nBytesLastBlock;
                    }

                    // Copy the data to update for this row
                    for (int i1 = 0; i1 < eepromTemp.Length; i1++)
                    {
                        // Positions past nBytesToWrite are filled with zero, so the last row is
                        // padded rather than reading past the source array. eepromBuffer keeps a
                        // copy of the row because eepromTemp is overwritten by the read-back.
                        eepromTemp[i1] = (byte)((i1 < nBytesToWrite) ? json.JsonCompressedBytes[state.nBytesRead + i1] : 0);
                        eepromBuffer[i1] = eepromTemp[i1];
                    }

                    // The offset advances by the full row length even on the last block; the loop
                    // ends right after that block, so the overshoot is never used.
                    state.nBytesRead += eepromTemp.Length;

                    JSRDotNET_Logger.logstrSignificant(string.Format("############ Writing JSON blk {0}", state.curBlock));
                    if (null != funcUpdateLog)
                    {
                        funcUpdateLog();
                    }

                    if (bIsRemotePulser)
                    {
                        writeRpEEPromRow(desiredAddress, eepromTemp);
                    }
                    else
                    {
                        writeRcvrEEPromRow(desiredAddress, eepromTemp);
                    }

                    // Wait until EEPROM write has completed
                    JSRDotNET_Logger.logstrSignificant(@"waiting for EEPROM write of JSON data block to finish."); 

                    if (null != funcUpdateLog)
                    {
                        funcUpdateLog();
                    }

                    nTimeout = 0;

                    do
                    {
                        System.Threading.Thread.Sleep(10);

                        // Polls the same completion command as the header write, with nTimeout
                        // reset for each block.
                        m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary, writeEEPROMCommand, true, 0x00000000, out status);

                        if (nTimeout++ > 50)
                        {
                            strErrMsg = $"JSRHidPulserReceiver.writeEEPromJsonData timeout waiting for EEPROM data write row to finish.";
                            JSRDotNET_Logger.logException(strErrMsg);
                            return EEPROM_RESULT.EEPROM_WRITE_FAILURE;
                        }
                    }
                    while (0 == status);

                    // Read the JSON data back and verify that the data format
                    // was written successfully.
                    if (bIsRemotePulser)
                    {
                        // The read-back goes into eepromTemp and is compared against the copy
                        // saved in eepromBuffer, including the zero padding.
                        readRpEEPromBytes(desiredAddress, eepromTemp);
                    }
                    else
                    {
                        readRcvrEEPromBytes(desiredAddress, eepromTemp);
                    }

                    int nLimit = eepromBuffer.Length;
                    for (int byteIndex = 0; (byteIndex < nLimit); byteIndex++)
                    {
                        if (eepromBuffer[byteIndex] != eepromTemp[byteIndex])
                        {
                            strErrMsg = string.Format($"JSRHidPulserReceiver.writeEEPromJsonData readback verify fail in block {state.curBlock}.");
                            JSRDotNET_Logger.logException(strErrMsg);
                            return EEPROM_RESULT.EEPROM_WRITE_FAILURE;
                        }
                    }

                    JSRDotNET_Logger.logstrSignificant(string.Format(@"JSRHidPulserReceiver.writeEEPromJsonData wrote block {0} successfully", state.curBlock));
                    if (null != funcUpdateLog)
                    {
                        funcUpdateLog();
                    }

                    // The do-while loop writes at least one block; because m_len is 0, nBlks
                    // becomes 1, and nBytesToWrite is then 0, so an all-zero row is written.
                    state.curBlock++;
                }
                while (state.curBlock < state.nBlks);
            }
            JSRDotNET_Logger.logstrSignificant(string.Format("############ Writing JSON file to device id [0x{0:x2}] complete", state.device_id));

            return retval;
        }

        /// <summary>
        /// Turns differences between the current receiver state and m_oldRcvrState into status
        /// notifications. This method does not update m_oldRcvrState; apart from m_oldPulserAtten,
        /// every comparison here is against whatever value it already holds.
        /// </summary>
        internal void sendNotificationsFromRcvrStateChange()
        {
            uint returnValue = 0;

            RCVRSTATE rcvrStateCopy = new RCVRSTATE();
            // The firmware version as an integer selects the scale used for the high-voltage
            // reading below.
            uint generationTransducerTypeGlobal = (uint)FirmwareVerToInt(ReceiverFirmwareVer);

            // The copy is taken under the lock so that every comparison below works on one
            // consistent set of values.
            lock (m_rcvrState) { rcvrStateCopy.CopyFrom(m_rcvrState); }
            // Gain is re-sent when any of the four attenuator values or the pulser attenuation has
            // changed.
            if ((rcvrStateCopy.rcvr_Atten_1_Data != m_oldRcvrState.rcvr_Atten_1_Data)
                || (rcvrStateCopy.rcvr_Atten_2_Data != m_oldRcvrState.rcvr_Atten_2_Data)
                || (rcvrStateCopy.rcvr_Atten_3_Data != m_oldRcvrState.rcvr_Atten_3_Data)
                || (rcvrStateCopy.rcvr_Atten_4_Data != m_oldRcvrState.rcvr_Atten_4_Data)
                || (m_pulserAtten != m_oldPulserAtten))
            {
                sendStatusChange(nameof(Gain), Gain, PulserPropertyDataType.DOUBLE);
                // Only the pulser attenuation has its old value stored here, so the next call no
                // longer sees it as a change.
                if (m_pulserAtten != m_oldPulserAtten)
                {
                    m_oldPulserAtten = m_pulserAtten;
                }
                if (FactoryModeEnabled)
                {
                    sendStatusChange(@"atten1", rcvrStateCopy.rcvr_Atten_1_Data, PulserPropertyDataType.INTEGER);
                    sendStatusChange(@"atten2", rcvrStateCopy.rcvr_Atten_2_Data, PulserPropertyDataType.INTEGER);
                    sendStatusChange(@"atten3", rcvrStateCopy.rcvr_Atten_3_Data, PulserPropertyDataType.INTEGER);
                    sendStatusChange(@"atten4", rcvrStateCopy.rcvr_Atten_4_Data, PulserPropertyDataType.INTEGER);
                    sendStatusChange(@"pulserGainAtten", PulserAtten, PulserPropertyDataType.INTEGER);
                }
            }

            if (FactoryModeEnabled)
            {
                if ((rcvrStateCopy.rcvr_HV_HiByte != m_oldRcvrState.rcvr_HV_HiByte)
                    || (rcvrStateCopy.rcvr_HV_LoByte != m_oldRcvrState.rcvr_HV_LoByte))
                {
                    // The raw reading is LoByte + HiByte * 256. For example, HiByte 0x01 and
                    // LoByte 0x2C give 300, which is reported as 30.0 below firmware value 0x91
                    // and as 9.375 from 0x91 onwards.
                    if (generationTransducerTypeGlobal < 0x91)
                    {
                        sendStatusChange(nameof(HVMeasurement),
                            (rcvrStateCopy.rcvr_HV_LoByte + (rcvrStateCopy.rcvr_HV_HiByte << 8)) * 1.0 / 10,
                            PulserPropertyDataType.DOUBLE);
                    }
                    else
                    {
                        sendStatusChange(nameof(HVMeasurement),
                            (rcvrStateCopy.rcvr_HV_LoByte + (rcvrStateCopy.rcvr_HV_HiByte << 8)) * 1.0 / 32,
                            PulserPropertyDataType.DOUBLE);
                    }
                }
            }

            if (rcvrStateCopy.rcvr_Trig_Active != m_oldRcvrState.rcvr_Trig_Active)
            {
                sendStatusChange(nameof(PulserIsPulsing), (rcvrStateCopy.rcvr_Trig_Active != 0), PulserPropertyDataType.BOOLEAN);
            }

            // Acts only on the change from no error flags to some error flags, so the fault is
            // reported once rather than on every call while the flags remain set.
            if ((0 != rcvrStateCopy.rcvr_Error_Flags) && (0 == m_oldRcvrState.rcvr_Error_Flags))
            {
                sendOperationalFault(ERROR_CODE.DEVICE_NOT_READY, @"HV Supply Overloaded.  Automatically Disabled");
                // After the fault is reported, command 0x41 is sent with the flag false and the
                // value 0; the primary flag comes from PulserReceiverIndex being 0.
                m_parentUsbDevice.do_GetSetInt_transaction(this.m_prId.PulserReceiverIndex == (byte)0, (byte)0x41, false, 0, out returnValue);
            }

            // HV enable is re-sent when it changes, and also when the error flags change to a
            // non-zero value while HV reads as disabled.
            if ((rcvrStateCopy.hv_enabled != m_oldRcvrState.hv_enabled)
                || ((rcvrStateCopy.rcvr_Error_Flags != m_oldRcvrState.rcvr_Error_Flags)
                    && (0 != rcvrStateCopy.rcvr_Error_Flags)
                    && (0 == rcvrStateCopy.hv_enabled)))
            {
                sendStatusChange(nameof(HVSupplyEnable), (rcvrStateCopy.hv_enabled != 0), PulserPropertyDataType.BOOLEAN);
            }

            if (rcvrStateCopy.led_blink != m_oldRcvrState.led_blink)
            {
                sendStatusChange(nameof(LEDBlinkModeIndex), rcvrStateCopy.led_blink, PulserPropertyDataType.INTEGER);
            }

            // Pulser Attached or Removed State
            if ((rcvrStateCopy.rcvr_RP_Present != m_oldRcvrState.rcvr_RP_Present) ||
                (PulserState == PulserInitState.ERROR))
            {
                // Presence, or an ERROR init state, starts a fresh attach thread, which replaces
                // the stored reference in m_threadPulserAttach.
                if (rcvrStateCopy.rcvr_RP_Present != 0)
                {
                    // The kill flag is cleared before the thread starts, otherwise the new
                    // thread's wait loop would exit at once.
                    m_bKillPulserAttachThread = false;
                    m_threadPulserAttach = new System.Threading.Thread(new System.Threading.ThreadStart(this.threadProcPulserAttach));
                    m_threadPulserAttach.Name = string.Format(@"{0}PRIdx{1}PulserAttach", Id.InstrumentId.SerialNum, Id.PulserReceiverIndex);
                    m_threadPulserAttach.Priority = System.Threading.ThreadPriority.BelowNormal;
                    m_threadPulserAttach.Start();
                }
                else  // PULSER REMOVED
                {
                    // The state changes before the thread is stopped, and the thread's outer loop
                    // continues only while the state is OVERHEATED.
                    PulserState = PulserInitState.NO_PULSER_PRESENT;
                    KillPulserAttachThread();

                    if (true == HVSupplyEnable)
                    {
                        HVSupplyEnable = false;
                        sendStatusChange(nameof(HVSupplyEnable), false, PulserPropertyDataType.BOOLEAN);
                    }

                    m_strPulserModel = string.Empty;
                    m_strPulserRev = string.Empty;
                    m_strPulserSerialNum = string.Empty;
                    m_idxPulseEnergy = 0;

                    // Without a pulser, the HV limits fall back to the receiver's own limits and
                    // the pulser gain range collapses to 0..0.
                    m_HVSupplyMax = m_RcvrHVSupplyMax;
                    m_HVSupplyMin = m_RcvrHVSupplyMin;
                    m_MinPulserGain = 0;
                    m_MaxPulserGain = 0;

                    // HVSupply is clamped into the restored range before the new limits are
                    // announced.
                    if (HVSupply > m_HVSupplyMax)
                    {
                        HVSupply = m_HVSupplyMax;
                    }
                    if (HVSupply < m_HVSupplyMin)
                    {
                        HVSupply = m_HVSupplyMin;
                    }

                    sendStatusChange(CustomSettingName_IsPulserPresent, false, PulserPropertyDataType.BOOLEAN);
                    sendStatusChange("PulserModel", m_strPulserModel, PulserPropertyDataType.STRING);

                    // All other Pulser Details become zero when a pulser gets removed
                    sendStatusChange(nameof(DampingIndex), 0, PulserPropertyDataType.INTEGER);
                    sendStatusChange(nameof(PulseEnergyIndex), 0, PulserPropertyDataType.INTEGER);
                    sendStatusChange(nameof(ReceiverMode), default(RECEIVER_MODE), PulserPropertyDataType.ENUM);

                    sendStatusChange(nameof(PulserHWRev), string.Empty, PulserPropertyDataType.STRING);
                    sendStatusChange(nameof(PulserSerialNum), string.Empty, PulserPropertyDataType.STRING);
                    sendStatusChange(nameof(PulserFirmwareVer), string.Empty, PulserPropertyDataType.STRING);

                    sendStatusChange(nameof(HVSupplyMax), m_HVSupplyMax, PulserPropertyDataType.DOUBLE);
                    sendStatusChange(nameof(HVSupplyMin), m_HVSupplyMin, PulserPropertyDataType.DOUBLE);

                    sendStatusChange(nameof(Gain), Gain, PulserPropertyDataType.DOUBLE);
                    sendStatusChange(nameof(GainMin), GainMin, PulserPropertyDataType.DOUBLE);
                    sendStatusChange(nameof(GainMax), GainMax, PulserPropertyDataType.DOUBLE);

                    // "pulserGainAtten" is sent as -1 on removal.
                    sendStatusChange("pulserGainAtten", -1, PulserPropertyDataType.INTEGER);

                    // The PRF maximum is reset and announced only when it differs from the
                    // receiver's value, so no notification is sent if nothing changes.
                    if (m_PulseRepetitionFrequencyMax != m_RcvrPulseRepetitionFrequencyMax)
                    {
                        m_PulseRepetitionFrequencyMax = m_RcvrPulseRepetitionFrequencyMax;
                        sendStatusChange(nameof(PulseRepetitionFrequencyMax), m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the attach thread. It sets WAIT_BEFORE_INIT, waits while the pulser stays
        /// present, then runs handlePulserAttachInitialization. The whole sequence repeats only
        /// while the pulser is present and the resulting state is OVERHEATED.
        /// </summary>
        private void threadProcPulserAttach()
        {
            int nTimeout = 0;

            PulserState = PulserInitState.WAIT_BEFORE_INIT;

            do
            {
                JSRDotNET_Logger.logstrSignificant(@"In threadProcPulserAttach. PulserState: " + PulserState.ToString());

                // Waits up to VOLTS_BETWEEN_CAL_VOLTAGES intervals of
                // MSEC_PULSER_ATTACH_THREAD_LOOP_INTERVAL. The wait ends early if the kill flag is
                // set or the pulser disappears.
                while ((false == m_bKillPulserAttachThread) &&
                       (IsPulserPresent) && ((nTimeout++) < DPR650_JSRHidPulserReceiver.VOLTS_BETWEEN_CAL_VOLTAGES))
                {
                    System.Threading.Thread.Sleep(DPR650_JSRHidPulserReceiver.MSEC_PULSER_ATTACH_THREAD_LOOP_INTERVAL);
                }

                // Both conditions are checked again because the wait above may have ended for
                // either reason.
                if ((false == m_bKillPulserAttachThread) && (IsPulserPresent))
                {
                    handlePulserAttachInitialization();
                }

                // Resetting the count gives each OVERHEATED retry the full wait again.
                nTimeout = 0;   // Reset timeout to re-init for next repetition of the do loop

            } while (IsPulserPresent && (PulserState == PulserInitState.OVERHEATED));
        }

        /// <summary>
        /// Stops the attach thread by setting the kill flag that its wait loop polls, then
        /// escalates if needed. Any exception is swallowed, and the flag and thread reference are
        /// always cleared afterwards.
        /// </summary>
        internal void KillPulserAttachThread()
        {
            bool fDoThreadExitOK = false;

            if (null != m_threadPulserAttach)
            {
                m_bKillPulserAttachThread = true;
                try
                {
                    if (System.Threading.ThreadState.Running == m_threadPulserAttach.ThreadState)
                    {
                        // The thread is given up to 3 seconds to see the flag and exit; Interrupt
                        // is tried only if the join timed out.
                        fDoThreadExitOK = m_threadPulserAttach.Join(3000);
                        if (false == fDoThreadExitOK)
                        {
                            m_threadPulserAttach.Interrupt();
                        }

                        if (System.Threading.ThreadState.Running == m_threadPulserAttach.ThreadState)
                        {
                            m_threadPulserAttach.Abort();
                        }
                    }
                }
                catch (Exception)
                {
                }
                // The flag is cleared once the thread reference is dropped, so that a later attach
                // thread starts with its wait loop enabled.
                m_bKillPulserAttachThread = false;
                m_threadPulserAttach = null;
            }
        }
    }
}
