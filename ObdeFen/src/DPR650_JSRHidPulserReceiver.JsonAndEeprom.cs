/*
 * Brings a remote pulser up after it attaches, and gives factory tooling access to the JSON and
 * settings EEPROM of both the pulser and the receiver. handlePulserAttachInitialization first asks
 * the receiver for an overheat status. It then reads the pulser's 32-byte EEPROM block, forwards
 * it to the receiver, loads the pulser JSON, clamps HV and gain to the new limits and republishes
 * the visible properties through sendStatusChange. The factory methods each check m_bFactoryMode
 * and share m_rpJson, m_dpr650Json, m_rpEepromValues and m_eepromValues with the attach path.
 * EEPROM_Values packs the receiver's 24 calibration bytes, which rawWriteEEPromSettings writes as
 * two 16-byte rows, polling the device after each.
 */
#region

using System;
using System.Threading;
using ValroLio;
using Newtonsoft.Json;

#endregion

namespace ObdeFen
{
	public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
	{
		/// <summary>
		/// Drives PulserState through the attach sequence. A nonzero overheat status can end it
		/// early as OVERHEATED or INITIALIZED; otherwise it goes to INITIALIZING and then
		/// INITIALIZED or ERROR. With no pulser present it goes straight to ERROR. Exceptions are
		/// logged rather than rethrown.
		/// </summary>
		private void handlePulserAttachInitialization()
		{
			// Stays true unless a known overheat code stops the sequence; an exception during the
			// overheat check leaves it true, so initialization still runs.
			bool bProceedWithInit = true;

			if (IsPulserPresent)
			{
				try
				{
					uint uResult = 0;
					uint uFirmwareVer = (uint)FirmwareVerToInt(PulserFirmwareVer);
					// The overheat query runs only on newer firmware; the version packs the major
					// number in the high byte and the minor in the low byte, as the log below
					// prints.
					if (uFirmwareVer >= 0x086)
					{
						// Register 0x40 on the primary or secondary channel returns the pulser's
						// overheat status in uResult.
						m_parentUsbDevice.do_GetSetInt_transaction(
							m_prId.PulserReceiverIndex == 0,
							0x40,
							true,
							0,
							out uResult);

						JSRDotNET_Logger.logstrSignificant(
							string.Format("Remote Pulser Overheat status: {0}", uResult.ToString()));
						if (uResult != 0)
						{
							// A nonzero status is acted on only when pulser JSON has already been
							// loaded; with an empty JSON buffer the status is just logged and
							// normal initialization goes ahead.
							if (m_rpJson.JsonCompressedBytes.Length > 0)
							{
								sendOperationalFault(
									ERROR_CODE.RP_INIT_FAILED_OVERHEAT,
									string.Format("Remote Pulser Overheated.  Status Code: {0}", uResult));
								// Only the two low bits select the outcome: 0 lets initialization
								// proceed after the fault is sent, 1 and 3 stop it as OVERHEATED,
								// and 2 stops it but reports INITIALIZED with the cached
								// properties.
								switch (uResult & 0x03)
								{
									case 0:
										break;
									case 1:
										PulserState = PulserInitState.OVERHEATED;
										bProceedWithInit = false;
										break;
									case 2:
										PulserState = PulserInitState.INITIALIZED;
										bProceedWithInit = false;
										// Setup some basic pulser info so overheated pulsers still show
										// what kind of pulser is plugged in
										m_strPulserModel = m_rpJson.m_dict_properties["PulserModel"];
										sendStatusChange(CustomSettingName_IsPulserPresent, IsPulserPresent, PulserPropertyDataType.BOOLEAN);
										sendStatusChange("PulserModel", PulserModelName, PulserPropertyDataType.STRING);
										sendStatusChange("PulserHWRev", PulserHWRev, PulserPropertyDataType.STRING);
										sendStatusChange("PulserSerialNum", PulserSerialNum, PulserPropertyDataType.STRING);
										sendStatusChange("PulserFirmwareVer", PulserFirmwareVer, PulserPropertyDataType.STRING);
										sendStatusChange("DampingIndex", DampingIndex, PulserPropertyDataType.INTEGER);
										sendStatusChange("PulseEnergyIndex", PulseEnergyIndex, PulserPropertyDataType.INTEGER);
										sendStatusChange("ReceiverMode", ReceiverMode, PulserPropertyDataType.ENUM);
										sendStatusChange("Info", Info, PulserPropertyDataType.STRING_ARRAY);

										// This branch does not read the EEPROM again, so the
										// limits are whatever m_rpEepromValues last held.
										m_HVSupplyMax = m_rpEepromValues.hvMax;
										m_HVSupplyMin = m_rpEepromValues.hvMin;
										sendStatusChange("HVSupplyMax", m_HVSupplyMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("HVSupplyMin", m_HVSupplyMin, PulserPropertyDataType.DOUBLE);

										sendStatusChange("Gain", Gain, PulserPropertyDataType.DOUBLE);
										sendStatusChange("GainMin", GainMin, PulserPropertyDataType.DOUBLE);
										sendStatusChange("GainMax", GainMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("pulserGainAtten", PulserAtten, PulserPropertyDataType.INTEGER);
										break;
									case 3:
										PulserState = PulserInitState.OVERHEATED;
										bProceedWithInit = false;
										break;
								}
							}
						}
					}
					else
					{
						JSRDotNET_Logger.logstrSignificant(
							string.Format(
								"handlePulserAttachInitialization skipping overheat check because firmware too old: {0}.{1}",
								uFirmwareVer >> 8,
								uFirmwareVer & 0xFF));
					}
				}
				catch (Exception e)
				{
					// A failure in the overheat check is only logged; bProceedWithInit keeps the
					// value it had, so initialization normally continues.
					JSRDotNET_Logger.logException(e, "Exception happened in handlePulserAttachInitialization");
				}

				if (bProceedWithInit)
				{
					PulserState = PulserInitState.INITIALIZING;

					try
					{
						// Sized to RP_EEPROM_Values.NBYTES, the whole 32-byte pulser block
						// starting at 0x7E0.
						byte[] aCmd = new byte[32];
						JSRDotNET_Logger.logstrSignificant(string.Format("Pulser Detected on {0} Reading EEPROM Values: ", Id.ToString()));

						readRpEEPromBytes(RP_EEPROM_Values.EEPROM_ADDR, aCmd);

						// Rechecked because the pulser can drop off during the EEPROM read; in
						// that case the block is neither decoded nor forwarded.
						if (IsPulserPresent)
						{
							m_rpEepromValues.fromBytes(aCmd);

							#region Log EEPROM Values

							JSRDotNET_Logger.logstrSignificant("RP EEPROM VALUES");
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM HV MIN      : {0}", m_rpEepromValues.hvMin));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM HV MAX      : {0}", m_rpEepromValues.hvMax));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM Gain Type   : {0}", m_rpEepromValues.gainType));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM Gain Cal    : {0} ({1}dB)", m_rpEepromValues.gainCal, m_rpEepromValues.gainCal / 512.0f));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM Bridge CWid : {0}", m_rpEepromValues.bridgeCWidth));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM SW Ctr Wid  : {0}", m_rpEepromValues.swControlWidth));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM hwRev       : {0}", m_rpEepromValues.hwRev));
							JSRDotNET_Logger.logstrSignificant(string.Format("RP EEPROM serial num  : {0}", m_rpEepromValues.SerialNum));

							#endregion

							m_strRPHWRev = HWRevEncoding.ByteToString(m_rpEepromValues.hwRev);
							m_strRPSerialNum = m_rpEepromValues.SerialNum;

							// Inform the hardware that we have a new pulser
							JSRDotNET_Logger.logstrSignificant(string.Format("{0} Informing Rcvr of Pulser EEPROM Settings", Id.ToString()));
							// The raw 32-byte block goes to the receiver unchanged, so the
							// receiver gets the same bytes that were decoded into
							// m_rpEepromValues.
							m_parentUsbDevice.do_SetPulser_transaction(m_bIsPrimary, aCmd);

							if (IsPulserPresent)
							{
								string strErrMsg;
								string strReceiver = (Id.PulserReceiverIndex == 0) ? "Primary" : "Secondary";
								JSRDotNET_Logger.logstrSignificant(string.Format("{0} is attempting to read Remote Pulser JSON data.", strReceiver));
								// The true argument selects the remote pulser's JSON; the result
								// stays in m_eeResultRPJson.
								m_eeResultRPJson = readEEPromJsonData(true, out strErrMsg);

								// A content error may go on to the hardcoded-JSON check and
								// SUCCESS proceeds normally. Any other result is fatal unless
								// AllowCorruptedEEProm is set, in which case it goes on to the
								// normal apply path.
								if ((m_eeResultRPJson != EEPROM_RESULT.EEPROM_CONTENT_ERROR) &&							// not an error where we can proceed
									(m_eeResultRPJson != EEPROM_RESULT.SUCCESS) &&								// not an error where we can proceed
									(m_lib.AllowCorruptedEEProm == false))												// user hasn't forced us to ignore error
								{
									JSRDotNET_Logger.logException(string.Format("Channel {0} error: Missing or corrupted JSON data on remote pulser", strReceiver));
									PulserState = PulserInitState.ERROR;
								}
								else
								{
									bool bApplySettings;
									// A content error never runs setPropertyInfoFromRPJson. With
									// AllowHardcodedJson set, settings are applied using the
									// property info already in place; otherwise the pulser ends in
									// ERROR.
									if (m_eeResultRPJson == EEPROM_RESULT.EEPROM_CONTENT_ERROR)
									{
										JSRDotNET_Logger.logException(string.Format("Channel {0} error: Content error in Remote Pulser JSON data.", strReceiver));
										bApplySettings = m_lib.AllowHardcodedJson;
										if (bApplySettings == false)
										{
											PulserState = PulserInitState.ERROR;
										}
									}
									else if (IsPulserPresent) // Recheck in case subsequent call caused pulser to go offline
									{
										#region Get info from RP JSON

										setPropertyInfoFromRPJson();
										// The PRF ceiling depends on the properties just loaded,
										// so it must be recalculated after
										// setPropertyInfoFromRPJson.
										m_PulseRepetitionFrequencyMax = recalculateMaxPRF();

										#endregion

										bApplySettings = true;
									}
									else
									{
										// The pulser went away during the JSON read; PulserState
										// stays at INITIALIZING and nothing is published.
										bApplySettings = false;
									}

									if (bApplySettings)
									{
										m_HVSupplyMax = m_rpEepromValues.hvMax; 
										m_HVSupplyMin = m_rpEepromValues.hvMin;   
										PulserState = PulserInitState.INITIALIZED;

										// Clamps the current HV into the new pulser's range and
										// publishes the change; for example a setting of 475 with
										// hvMax 300 becomes 300.
										if (HVSupply > m_HVSupplyMax)
										{
											HVSupply = m_HVSupplyMax;
											sendStatusChange("HVSupply", m_HVSupplyMax, PulserPropertyDataType.DOUBLE);
										}
										if (HVSupply < m_HVSupplyMin)
										{
											HVSupply = m_HVSupplyMin;
											sendStatusChange("HVSupply", m_HVSupplyMin, PulserPropertyDataType.DOUBLE);
										}

										// Gain is clamped silently here; the corrected value goes
										// out with the "Gain" status below.
										if (Gain < GainMin) Gain = GainMin;
										if (Gain > GainMax) Gain = GainMax;

										// need to ensure things are the same as before
										sendStatusChange(CustomSettingName_IsPulserPresent, IsPulserPresent, PulserPropertyDataType.BOOLEAN);
										sendStatusChange("PulserModel", PulserModelName, PulserPropertyDataType.STRING);
										sendStatusChange("PulserHWRev", PulserHWRev, PulserPropertyDataType.STRING);
										sendStatusChange("PulserFirmwareVer", PulserFirmwareVer, PulserPropertyDataType.STRING);
										sendStatusChange("PulserSerialNum", PulserSerialNum, PulserPropertyDataType.STRING);
										sendStatusChange("DampingIndex", DampingIndex, PulserPropertyDataType.INTEGER);
										sendStatusChange("Info", Info, PulserPropertyDataType.STRING_ARRAY);

										sendStatusChange("HVSupplyMax", m_HVSupplyMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("HVSupplyMin", m_HVSupplyMin, PulserPropertyDataType.DOUBLE);
										sendStatusChange("Gain", Gain, PulserPropertyDataType.DOUBLE);
										sendStatusChange("GainMin", GainMin, PulserPropertyDataType.DOUBLE);
										sendStatusChange("GainMax", GainMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
										sendStatusChange("pulserGainAtten", PulserAtten, PulserPropertyDataType.INTEGER);
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						JSRDotNET_Logger.logException(e, "during handlePulserAttach");
						// Any failure after INITIALIZING, including EEPROM or USB transaction
						// errors, leaves the pulser in ERROR.
						PulserState = PulserInitState.ERROR;
					}
				}
			}
			else
			{
				PulserState = PulserInitState.ERROR;
			}
		}

		/// <summary>
		/// Factory-only reload of the pulser JSON; outside factory mode it throws NO_FACTORY_MODE.
		/// It starts from a new DPR650Json, so the previously loaded JSON is discarded even if the
		/// read fails. On success it republishes the model and limits, but HVSupply and Gain are
		/// not re-clamped.
		/// </summary>
		public void refreshJsonData()
		{
			if (m_bFactoryMode)
			{
				m_rpJson = new DPR650Json();
				string strErrMsg;
				string strReceiver = (Id.PulserReceiverIndex == 0) ? "Primary" : "Secondary";
				JSRDotNET_Logger.logstrSignificant(string.Format("{0} is attempting to read Remote Pulser JSON data.", strReceiver));
				m_eeResultRPJson = readEEPromJsonData(true, out strErrMsg);
				// Unlike the attach path, a content error counts as failure here and is only
				// logged.
				if (m_eeResultRPJson != EEPROM_RESULT.SUCCESS)
				{
					JSRDotNET_Logger.logException("refreshJsonData() failed: " + strErrMsg);
				}
				else
				{
					#region Get info from RP JSON

					setPropertyInfoFromRPJson();
					m_PulseRepetitionFrequencyMax = recalculateMaxPRF();
					sendStatusChange("PulserModel", PulserModelName, PulserPropertyDataType.STRING);

					#endregion

					// The EEPROM block is not reread here, so the HV limits come from the values
					// read at attach.
					m_HVSupplyMax = m_rpEepromValues.hvMax;
					m_HVSupplyMin = m_rpEepromValues.hvMin;

					sendStatusChange("HVSupplyMax", m_HVSupplyMax, PulserPropertyDataType.DOUBLE);
					sendStatusChange("HVSupplyMin", m_HVSupplyMin, PulserPropertyDataType.DOUBLE);
					sendStatusChange("GainMin", GainMin, PulserPropertyDataType.DOUBLE);
					sendStatusChange("GainMax", GainMax, PulserPropertyDataType.DOUBLE);
					sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
				}
			}
			else
			{
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NO_FACTORY_MODE, "Factory Operation Failed");
			}
		}


		/// <summary>
		/// Loads JSON text from file s into the pulser JSON (bIsRP true) or the receiver JSON;
		/// outside factory mode it does nothing.
		/// </summary>
		public void readJ(bool bIsRP, string s)
		{
			if (m_bFactoryMode)
			{
				if (bIsRP) m_rpJson.readJsonFromFile(s);
				else m_dpr650Json.readJsonFromFile(s);
			}
		}


		/// <summary>
		/// Logs the selected JSON text one line at a time, split on Environment.NewLine; silent
		/// outside factory mode.
		/// </summary>
		public void dumpJ(bool bIsRP)
		{
			if (m_bFactoryMode)
			{
				DPR650Json json = (bIsRP) ? m_rpJson : m_dpr650Json;
				string[] aLines = json.JsonTextString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
				foreach (string s in aLines)
				{
					JSRDotNET_Logger.logstrSignificant(s);
				}
			}
		}


		/// <summary>
		/// Returns the selected JSON text, or an empty string outside factory mode.
		/// </summary>
		public string getJ(bool bIsRP)
		{
			string s = string.Empty;
			if (m_bFactoryMode)
			{
				DPR650Json json = (bIsRP) ? m_rpJson : m_dpr650Json;
				s = json.JsonTextString;
			}
			return s;
		}


		/// <summary>
		/// Returns the selected JSON's compressed bytes, or null outside factory mode, so callers
		/// must handle null.
		/// </summary>
		public byte[] getBJ(bool bIsRP)
		{
			byte[] aByte = null;
			if (m_bFactoryMode)
			{
				DPR650Json json = (bIsRP) ? m_rpJson : m_dpr650Json;
				aByte = json.JsonCompressedBytes;
			}
			return aByte;
		}


		/// <summary>
		/// Reads JSON from the pulser (bIsRP true) or the receiver EEPROM, passing funcUpdateLog
		/// through for progress. Any result other than SUCCESS throws, reusing the NO_FACTORY_MODE
		/// code with the result and message in the text. Outside factory mode it returns without
		/// reading.
		/// </summary>
		public void JFromDevice(bool bIsRP, del_logUpdate funcUpdateLog = null)
		{
			if (m_bFactoryMode)
			{
				string strErrMsg = string.Empty;
				EEPROM_RESULT result = readEEPromJsonData(bIsRP, out strErrMsg, funcUpdateLog);
				if (result != EEPROM_RESULT.SUCCESS)
				{
					throw new ExceptionZALRAVEXDotNET(
						ERROR_CODE.NO_FACTORY_MODE,
						string.Format("Error reading json. Result: {0}, err msg: {1}", result.ToString(), strErrMsg));
				}
			}
		}


		/// <summary>
		/// Writes the selected JSON back to the device, with the same throw-on-failure rule and
		/// silent no-op outside factory mode as JFromDevice.
		/// </summary>
		public void JToDevice(bool bIsRP, del_logUpdate funcUpdateLog = null)
		{
			if (m_bFactoryMode)
			{
				string strErrMsg = string.Empty;
				EEPROM_RESULT result = writeEEPromJsonData(bIsRP, out strErrMsg, funcUpdateLog);
				if (result != EEPROM_RESULT.SUCCESS)
				{
					throw new ExceptionZALRAVEXDotNET(
						ERROR_CODE.NO_FACTORY_MODE, 
						string.Format("Error writing json. Result: {0}, err msg: {1}", result.ToString(), strErrMsg));
				}
			}
		}


		/// <summary>
		/// True when every character is an uppercase ASCII letter; an empty string returns true. In
		/// the default unchecked context the byte cast keeps only the low 8 bits, so U+0141 is
		/// tested as 0x41.
		/// </summary>
		private bool isAthruZ(string ser)
		{
			bool bResult = true;
			foreach (char c in ser)
			{
				byte b = (byte)c;
				if (b < (byte)'A') { bResult = false; break; }
				if (b > (byte)'Z') { bResult = false; break; }
			}

			return bResult;
		}


		/// <summary>
		/// Accepts only printable ASCII, 0x20 through 0x7E; empty input passes, and the same
		/// low-8-bit cast applies.
		/// </summary>
		private bool hasLegalChars(string ser)
		{
			bool bResult = true;
			foreach (char c in ser)
			{
				byte b = (byte)c;
				if (b < 0x20) { bResult = false; break; }
				if (b > 0x7E) { bResult = false; break; }
			}

			return bResult;
		}


		/// <summary>
		/// Checks in order: non-empty, no leading space, no trailing space, length within 16 for a
		/// pulser or 7 for a receiver, then printable characters only. The first failing rule sets
		/// strErrMsg. The limits match RP_EEPROM_Values.NBYTES_SERNUM and
		/// EEPROM_Values.NBYTES_SERNUM. For example, "AB12 " fails on the trailing space before its
		/// length is checked.
		/// </summary>
		private bool validateSerialNum(bool bIsRP, string ser, out string strErrMsg)
		{
			bool bResult = true;
			strErrMsg = string.Empty;

			if (ser.Length < 1)
			{
				bResult = false;
				strErrMsg = string.Format("{0} serial number rejected. Serial Num cannot be blank", (bIsRP ? "Pulser" : "Rcvr"), ser);
			}
			else if (ser.StartsWith(" "))
			{
				bResult = false;
				strErrMsg = string.Format("{0} serial number rejected because '{1}' starts with a space", (bIsRP ? "Pulser" : "Rcvr"), ser);
			}
			else if (ser.EndsWith(" "))
			{
				bResult = false;
				strErrMsg = string.Format("{0} serial number rejected because '{1}' ends with a space", (bIsRP ? "Pulser" : "Rcvr"), ser);
			}
			else if (ser.Length > (bIsRP ? 16 : 7))
			{
				bResult = false;
				strErrMsg = string.Format(
					"{0} serial number rejected. length of '{1}' is {2}, larger than max allowed ({3})",
					(bIsRP ? "Pulser" : "Rcvr"), ser, ser.Length, (bIsRP ? 16 : 7));
			}
			else if (!hasLegalChars(ser))
			{
				bResult = false;
				strErrMsg = string.Format("{0} serial number rejected because '{1}' contains an illegal character", (bIsRP ? "Pulser" : "Rcvr"), ser);
			}

			return bResult;
		}


		/// <summary>
		/// Writes each byte to its own pulser EEPROM address starting at 0x7E0, so a 32-byte array
		/// covers 0x7E0 to 0x7FF. Whenever it returns, it reports true with an empty message;
		/// errors from writeRpEEPromByte propagate as exceptions.
		/// </summary>
		private bool rawWriteRPEEPROMSettings(byte[] bytes, out string strErrMsg)
		{
			for (int iii = 0; iii < bytes.Length; iii++)
			{
				writeRpEEPromByte(RP_EEPROM_Values.EEPROM_ADDR + iii, bytes[iii]);
			}
			strErrMsg = string.Empty;
			return true;
		}


		public partial class RP_EEPROM_Values
		{
			/// <summary>
			/// The OEM area sits 16 bytes before the settings block, and the 32-byte settings block
			/// at 0x7E0 runs to 0x7FF.
			/// </summary>
			public const int EEPROM_OEMDATA_ADDR = 2000;	// 0x7D0;
			public const int EEPROM_ADDR = 2016;			// 0x7E0
			public const int NBYTES = 32;
			public const int NBYTES_SERNUM = 16;

			/// <summary>
			/// Codes stored in gainType.
			/// </summary>
			public const byte RP_GAIN_TYPE_UNKNOWN	= 0x00;
			public const byte RP_GAIN_TYPE_FIXED	= 0x01;
			public const byte RP_GAIN_TYPE_VARIABLE = 0x02;

			public int hvMin = 0;
			public int hvMax = 0;
			public byte gainType = 0;
			/// <summary>
			/// Logged as dB after dividing by 512, so a stored 1024 reads as 2 dB.
			/// </summary>
			public ushort gainCal = 0;
			public byte bridgeCWidth = 0;
			public byte swControlWidth = 0;
			public byte hwRev = 0;
			public byte[] serialNum = new byte[NBYTES_SERNUM];
		}


		/// <summary>
		/// Factory-only write of the hardware revision and serial number into the pulser (bIsRp
		/// true) or receiver settings EEPROM. The revision string is encoded first, and any text
		/// that step leaves in strErrMsg stops the write. The serial number must then pass
		/// validateSerialNum before the block is serialized and written. Outside factory mode it
		/// returns false with an empty message.
		/// </summary>
		public bool WriteEEPROMSettings(bool bIsRp, out string strErrMsg)
		{
			bool bResult = false;
			strErrMsg = string.Empty;
			if (m_bFactoryMode)
			{
				if (bIsRp)
				{
					if (IsPulserPresent)
					{
						// Cleared first so that if StringToByte throws, hwRev holds 0 rather than
						// the old revision.
						m_rpEepromValues.hwRev = 0;
						m_rpEepromValues.hwRev = HWRevEncoding.StringToByte(PulserHWRev, out strErrMsg);
						// Success here follows the error text, not the returned byte.
						bResult = (strErrMsg == string.Empty);

						if (bResult)
						{
							string sernum = PulserSerialNum;
							if (validateSerialNum(bIsRp, sernum, out strErrMsg))
							{
								m_rpEepromValues.SerialNum = sernum;
								bResult = rawWriteRPEEPROMSettings(m_rpEepromValues.toBytes(), out strErrMsg);
							}
						}
					}
					else
					{
						strErrMsg = "ERROR: Cannot write Pulser EEPROM settings because no Pulser Connected";
					}
				}
				else
				{
					JSRDotNET_Logger.logstrSignificant("Writing Recvr EEPROM Settings");

					m_eepromValues.hwRev = 0;
					m_eepromValues.hwRev = HWRevEncoding.StringToByte(ReceiverHWRev, out strErrMsg);
					bResult = (strErrMsg == string.Empty);

					if (bResult)
					{
						string sernum = ReceiverSerialNum;
						if (validateSerialNum(bIsRp, sernum, out strErrMsg))
						{
							JSRDotNET_Logger.logstrSignificant("Serial number validated.  Writing EEPROM Settings.");

							m_eepromValues.SerialNum = sernum;
							// Throws if the device does not report each row write finished in
							// time; the exception is not caught here.
							rawWriteEEPromSettings(m_eepromValues.toBytes());
							bResult = true;
						}
						else
						{
							JSRDotNET_Logger.logException("ERROR: Not writing EEPROM settings because serial number is invalid.");
						}
					}

				}
			}
			return bResult;
		}


		/// <summary>
		/// Writes the receiver's 24 settings bytes, which belong at 0x7E8 to 0x7FF, as two 16-byte
		/// EEPROM rows. The first row starts at 0x7E0, so its first 8 bytes are read back and kept,
		/// and settings bytes 0–7 fill the rest. The second row at 0x7F0 takes bytes 8–23. Any
		/// other length throws BAD_DATA.
		/// </summary>
		private void rawWriteEEPromSettings(byte[] bytes)
		{
			int iLen = bytes.Length;
			if (iLen == 0x18)
			{
				int jjj;

				byte[] bRow = new byte[8];
				byte usbApxAddr = 0x2C;
				readRcvrEEPromBytes(0x7E0, bRow);

				// Used as one 16-byte row: the copies fill indexes 0–15, and the second row reads
				// bytes 8–23.
				byte[] bTopHalf = new byte[NUM_HV_CAL_VOLTAGES];

				// copy bRow data to first half of top row
				for (jjj = 0; jjj < 8; jjj++) bTopHalf[jjj] = bRow[jjj];

				// copy data to top row
				for (jjj = 0; jjj < 8; jjj++) bTopHalf[jjj + 8] = bytes[jjj];

				JSRDotNET_Logger.logstrSignificant("Rcvr EEPROM settings: Writing first row of settings 0x7E0.");

				writeRcvrEEPromRow(0x7E0, bTopHalf);
				jjj = 0;
				const int msecWaitTime = 20;
				uint retVal;
				// Polls register 0x2C every 20 ms until it reads nonzero, which is taken as the
				// row write being done. The counter throws EEPROM_CONTENT_ERROR on the 52nd poll,
				// after about 1 s, without checking that poll's result.
				do
				{
					Thread.Sleep(msecWaitTime);
					m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary, usbApxAddr, true, 0, out retVal);
					if (jjj++ > 50)
					{
						string strErrMsg = "JSRHidPulserReceiver.writeEEPromJsonData timed over 50 times (20 msec each) waiting for EEPROM (Json Header) write row to finish.";
						JSRDotNET_Logger.logException(strErrMsg);
						ExceptionZALRAVEXDotNET e = new ExceptionZALRAVEXDotNET(ERROR_CODE.EEPROM_CONTENT_ERROR, strErrMsg);
						throw e;
					}
				}
				while (retVal == 0);
				JSRDotNET_Logger.logstrSignificant("Rcvr EEPROM settings: Writing first row of settings COMPLETE.");

				JSRDotNET_Logger.logstrSignificant("Wrote first block of EEPROM data to 0x7e0");

				JSRDotNET_Logger.logstrSignificant("Writing 2nd row of EEPROM settings to 0x7f0");
				// Reuses the same buffer; all 16 bytes are overwritten, so nothing from the first
				// row carries over.
				for (jjj = 0; jjj < NUM_HV_CAL_VOLTAGES; jjj++) bTopHalf[jjj] = bytes[jjj + 8];
				writeRcvrEEPromRow(0x7F0, bTopHalf);
				jjj = 0;
				do
				{
					Thread.Sleep(msecWaitTime);
					m_parentUsbDevice.do_GetSetInt_transaction(m_bIsPrimary, usbApxAddr, true, 0, out retVal);
					if (jjj++ > 50)
					{
						string strErrMsg = "JSRHidPulserReceiver.writeEEPromJsonData timed over 50 times (20 msec each) waiting for EEPROM (Json Header) write row to finish.";
						JSRDotNET_Logger.logException(strErrMsg);
						ExceptionZALRAVEXDotNET e = new ExceptionZALRAVEXDotNET(ERROR_CODE.EEPROM_CONTENT_ERROR, strErrMsg);
						throw e;
					}
				}
				while (retVal == 0);
				JSRDotNET_Logger.logstrSignificant("Wrote 2nd block of EEPROM data to 0x7f0");
			}
			else
			{
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_DATA,
					"rawWriteEEPromSettings() Expecting a settings length of 0x18, instead was: " + iLen.ToString());
			}
		}


		/// <summary>
		/// Mixes a 32-bit value with xor-shifts of 6 left, 21 right and 13 left. Working unsigned
		/// makes the right shift logical, and bits shifted past 32 drop. For input 1: 1^64 = 65,
		/// 65&gt;&gt;21 is 0, and 65^(65&lt;&lt;13) = 65^532480 = 532545.
		/// </summary>
		private int FactHash(int input)
		{
			uint uHash = (uint)input;
			uHash ^= uHash << 6;
			uHash ^= uHash >> 21;
			uHash ^= uHash << 13;
			return (int)uHash;
		}


		#region SubClass
		/// <summary>
		/// Receiver settings EEPROM image. The address constants are absolute; EEPROM_ADDR equals
		/// EEP_HV_DAC_100V_LO, and the NBYTES block at 2024 ends at 2047. fromBytes and toBytes map
		/// the fields to offsets 0–23 of that block.
		/// </summary>
		public class EEPROM_Values
		{
			public const int EEP_UNIT_SERIALNUM = 1968;
			public const int EEP_UNIT_MODELNUM = 1936;
			public const int EEP_UNIT_OEMVALUE = 1960;

			public const int EEP_HV_DAC_LOOKUP_TABLE = 1992;

			/// <summary>
			/// Each HV calibration value is a little-endian 16-bit pair at offsets 0–1, 2–3, 4–5
			/// and 6–7 of the block.
			/// </summary>
			public const int EEP_HV_DAC_100V_LO = 2024;
			public const int EEP_HV_DAC_100V_HI = 2025;
			public const int EEP_HV_DAC_475V_LO = 2026;
			public const int EEP_HV_DAC_475V_HI = 2027;
			public const int EEP_HV_ADC_100V_LO = 2028;
			public const int EEP_HV_ADC_100V_HI = 2029;
			public const int EEP_HV_ADC_475V_LO = 2030;
			public const int EEP_HV_ADC_475V_HI = 2031;
			public const int EEPROM_ADDR = 2024;

			public const int NBYTES = 24;

			public const int NBYTES_SERNUM = 7;
			public const int NBYTES_UNIT_SERNUM = 16;
			public const int NBYTES_UNIT_MODELNUM = 32;

			public int eep_hv_dac_100v;
			public int eep_hv_dac_475v;
			public int eep_hv_adc_100v;
			public int eep_hv_adc_475v;

			public byte gainCalStage2and3Lo;
			public byte gainCalStage2and3Hi;
			public byte gainCalStage4Hi;
			public byte gainCalStage4Lo;

			/// <summary>
			/// Fixed point with 8 fraction bits: Hi is the whole part and Lo the 1/256 fraction, so
			/// 42.5 stores Hi 42 and Lo 128. The setter truncates, and values of 256 or more lose
			/// their high bits.
			/// </summary>
			public float GainCalStage2and3
			{
				get
				{
					return (gainCalStage2and3Hi + (gainCalStage2and3Lo / (float)256));
				}
				set
				{
					gainCalStage2and3Hi = (byte)(int)value;
					gainCalStage2and3Lo = (byte)((int)(value * 256) & 0xFF);
				}
			}

			/// <summary>
			/// Same encoding as GainCalStage2and3, but this pair is stored Hi first at offset 10
			/// and Lo at offset 11.
			/// </summary>
			public float GainCalStage4
			{
				get
				{
					return (gainCalStage4Hi + (gainCalStage4Lo / (float)256));
				}
				set
				{
					gainCalStage4Hi = (byte)(int)value;
					gainCalStage4Lo = (byte)((int)(value * 256) & 0xFF);
				}
			}

			public byte fineGainMaxAttenLo;
			public byte fineGainMaxAttenHi;
			public byte fineGainMidpointCorrect;
			public byte hwRev;

			/// <summary>
			/// A 16-bit value with 8 fraction bits; the defaults 0x1F and 0x3B give 0x1F3B = 7995,
			/// which reads as about 31.23. The setter truncates toward zero.
			/// </summary>
			public float FineGainMaxAtten
			{
				get
				{
					return ((uint)((fineGainMaxAttenHi << 8) + fineGainMaxAttenLo) / (float)256);
				}
				set
				{
					uint i = (uint)(value * 256);
					fineGainMaxAttenLo = (byte)(i & 0xFF);
					fineGainMaxAttenHi = (byte)(i >> 8);
				}
			}

			/// <summary>
			/// Maps the byte 0–255 linearly onto 0–0.2: the default 31 reads as about 0.0243, and
			/// setting 0.1 stores 127 after truncation. The setter throws BAD_PARAMETER_VALUE below
			/// 0 or above 0.2.
			/// </summary>
			public float FineAttenMidptCorrection
			{
				get
				{
					return ((uint)fineGainMidpointCorrect) * 0.2f / 255;
				}
				set
				{
					if ((value < 0.0) || (value > 0.2f))
					{
						throw new ExceptionZALRAVEXDotNET(ERROR_CODE.BAD_PARAMETER_VALUE,
							string.Format("Cannot set FineAttenMidptCorrection to '{0}' Must be a value <0 or > 0.2.", value));
					}
					fineGainMidpointCorrect = (byte)(value * 255 / 0.2f);
				}
			}

			public byte[] serialNum;
			public byte bootflag;

			/// <summary>
			/// Expects at least 24 bytes and a 7-byte serialNum array, as the constructor creates;
			/// shorter input throws IndexOutOfRangeException.
			/// </summary>
			internal void fromBytes(byte[] b)
			{
				eep_hv_dac_100v = b[0] + (b[1] << 8);
				eep_hv_dac_475v = b[2] + (b[3] << 8);
				eep_hv_adc_100v = b[4] + (b[5] << 8);
				eep_hv_adc_475v = b[6] + (b[7] << 8);
				gainCalStage2and3Lo = b[8];
				gainCalStage2and3Hi = b[9];
				gainCalStage4Hi = b[10];
				gainCalStage4Lo = b[11];
				fineGainMaxAttenLo = b[12];
				fineGainMaxAttenHi = b[13];
				fineGainMidpointCorrect = b[14];
				hwRev = b[15];
				for (int i = 0; i < 7; i++) serialNum[i] = b[16 + i];
				bootflag = b[23];
			}

			/// <summary>
			/// Inverse of fromBytes; each HV value keeps only its low 16 bits.
			/// </summary>
			internal byte[] toBytes()
			{
				byte[] aRV = new byte[NBYTES];
				aRV[0] = (byte)(eep_hv_dac_100v & 0xFF);
				aRV[1] = (byte)(eep_hv_dac_100v >> 8);
				aRV[2] = (byte)(eep_hv_dac_475v & 0xFF);
				aRV[3] = (byte)(eep_hv_dac_475v >> 8);
				aRV[4] = (byte)(eep_hv_adc_100v & 0xFF);
				aRV[5] = (byte)(eep_hv_adc_100v >> 8);
				aRV[6] = (byte)(eep_hv_adc_475v & 0xFF);
				aRV[7] = (byte)(eep_hv_adc_475v >> 8);
				aRV[8] = gainCalStage2and3Lo;
				aRV[9] = gainCalStage2and3Hi;
				aRV[10] = gainCalStage4Hi;
				aRV[11] = gainCalStage4Lo;
				aRV[12] = fineGainMaxAttenLo;
				aRV[13] = fineGainMaxAttenHi;
				aRV[14] = fineGainMidpointCorrect;
				aRV[15] = hwRev;
				for (int i = 0; i < 7; i++)
					aRV[16 + i] = serialNum[i];
				aRV[23] = bootflag;

				return aRV;
			}

			/// <summary>
			/// Converts until the first byte outside 0x20–0x7F, so a zero byte ends the string and
			/// later bytes are ignored.
			/// </summary>
			public static string BytesToString(byte[] bytes)
			{
				string str = string.Empty;

				for (int iii = 0; iii < bytes.Length; iii++)
				{
					byte b = bytes[iii];
					if ((b < (byte)0x20) || (b > 0x7F)) break;
					char c = (char)b;
					str += c;
				}

				return str;
			}


			/// <summary>
			/// Zero-fills byteArr, then copies characters up to its length, truncating longer
			/// strings and keeping only the low byte of each character. It returns the same array
			/// it was given.
			/// </summary>
			public static byte[] StringToBytes(string str, byte[] byteArr)
			{
				int jjj;
				for (jjj = 0; jjj < byteArr.Length; jjj++) byteArr[jjj] = 0;
				int jjjMax = str.Length;
				if (jjjMax > byteArr.Length) jjjMax = byteArr.Length;
				for (jjj = 0; jjj < jjjMax; jjj++)
				{
					byteArr[jjj] = (byte)str[jjj];
				}
				return byteArr;
			}


			/// <summary>
			/// Property pulserSerialNum.  Holds a serial number, up to 7 alphanumeric characters long.  Some non-standard values may be allowed.
			/// </summary>
			public string SerialNum
			{
				get
				{
					string str = string.Empty;

					// Applies the same stop rule as BytesToString to the 7 serial bytes, so an
					// all-zero serial reads as an empty string.
					for (int iii = 0; iii < 7; iii++)
					{
						byte b = serialNum[iii];
						if ((b < (byte)0x20) || (b > 0x7F)) break;
						char c = (char)b;
						str += c;
					}

					return str;
				}
				set
				{
					// Writes exactly 7 bytes: characters past the seventh are dropped and shorter
					// values are zero-padded.
					for (int jjj = 0; jjj < 7; jjj++)
					{
						if (jjj < value.Length)
						{
							char c = value[jjj];
							serialNum[jjj] = (byte)c;
						}
						else
						{
							serialNum[jjj] = 0;
						}
					}
				}
			}

			public byte BootFlag
			{
				get
				{
					return bootflag;
				}
				set
				{
					bootflag = value;
				}
			}

			/// <summary>
			/// The defaults give both gain calibrations 42.0 and an empty SerialNum, since
			/// serialNum[0] is 0.
			/// </summary>
			public EEPROM_Values()
			{
				eep_hv_dac_100v = 0x960;
				eep_hv_dac_475v = 0x514;
				eep_hv_adc_100v = 0x12C;
				eep_hv_adc_475v = 0x6A4;

				gainCalStage2and3Lo = 0;
				gainCalStage2and3Hi = 42;
				gainCalStage4Hi = 42;
				gainCalStage4Lo = 0;
				fineGainMaxAttenLo = 0x3B;
				fineGainMaxAttenHi = 0x1F;
				fineGainMidpointCorrect = 0x1F;
				hwRev = 0x5A;

				serialNum = new byte[7];
				serialNum[0] = 0x00;

				bootflag = 0x52;
			}
		}

		#endregion
	}
}
