using System;
using ValroLio;

namespace ObdeFen
{
   public partial class DPR650_JSRHidPulserReceiver : PulserReceiverBase
   {
      /// <summary>
      /// Builds an index permutation that lists values in ascending order, leaving values itself
      /// untouched: arrRemap[k] is the position of the k-th smallest entry. It is a bubble sort
      /// that swaps indices rather than values. Example: values {3.0, 1.0, 2.0} start as {0,1,2};
      /// the first pass swaps twice to give {1,2,0}; the second pass swaps nothing, so the result
      /// is {1,2,0}. Equal values are never swapped, so ties keep their original order. An empty
      /// array returns an empty map, and a null array throws at values.Length.
      /// </summary>
      static private void SortAndMap(double[] values, out int[] arrRemap)
      {
         int i, j;
         bool swapped = false;
         // Starts as the identity map, so an array that is already sorted returns {0,1,...,n-1}
         // after one pass with no swaps.
         arrRemap = new int[values.Length];

         for (i= 0; i < values.Length; i++)
         {
            arrRemap[i] = i;
         }

         // Repeats full passes until one pass makes no swap. Each pass moves the largest remaining
         // value to the end, so at most n passes run.
         do
         {
            swapped = false;
            for (i = 0; i < (values.Length - 1); i++)
            {
               // Compares through the map, so the values are always read at their original
               // positions.
               if (values[arrRemap[i]] > values[arrRemap[i + 1]])
               {
                  swapped = true;
                  j = arrRemap[i + 1];
                  arrRemap[i + 1] = arrRemap[i];
                  arrRemap[i] = j;
               }
            }
         } while (swapped == true);
      }

      #region TriggerEdgePolarity
      [PulserSetting("TriggerEdgePolarity", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool TriggerEdgePolaritySupported
      {
         // True: support for TriggerEdgePolarity exists.  False: it does not
         get { return m_TriggerEdgePolaritySupported; }
      }

      [PulserSetting("TriggerEdgePolarity", PulserPropertyRole.DIRECT)]
      public override TRIGGER_POLARITY TriggerEdgePolarity
      {
         // The polarity always reads as RISING. The setter only validates the value and never
         // writes to the hardware.
         get { return TRIGGER_POLARITY.RISING; }
         set
         {
            string strPropName = "TriggerEdgePolarity";
            testNewValueForEnumSetting(strPropName, (int)value, 1);
         }
      }
      #endregion
      #region Pulse Repetition Frequency
      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool PulseRepetitionFrequencySupported
      {
         // True: support for PulseRepetitionFrequency exists.  False: it does not
         get { return m_PulseRepetitionFrequencySupported; }
      }

      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.DIRECT,
         Units = PROPERTY_UNITS.UNIT_HERTZ)]
      public override double PulseRepetitionFrequency
      {
         get
         {
            uint val;
            string strPropName = "PulseRepetitionFrequency";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            // Reads the frequency with the 32-bit transaction variant, unlike the other settings
            // in this class, which use do_GetSetInt_transaction.
            txRes = m_parentUsbDevice.do_GetSetInt32_transaction(m_prId.PulserReceiverIndex == 0,
               (byte)BULK_USB_COMMAND.GETSET_PULSER_PULSE_FREQUENCY, true, 0,
               out val, null);

            // A failed read throws instead of returning a stale value. The message includes val,
            // whatever the transaction left in it.
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " val: " + val.ToString() + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + val);
            // The device holds a whole number of hertz, so the returned double never has a
            // fractional part.
            return (double)val;
         }
         set
         {
            // The cast drops the fraction before sending, so 1000.7 is written as 1000. The
            // validation below still sees the original double.
            uint val = (uint)value;
            uint resval;
            string strPropName = "PulseRepetitionFrequency";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            // Validation runs before any USB traffic, so a rejected value never reaches the
            // device.
            testNewValueForSetting(strPropName, value);

            txRes = m_parentUsbDevice.do_GetSetInt32_transaction(m_prId.PulserReceiverIndex == 0,
               (byte)BULK_USB_COMMAND.GETSET_PULSER_PULSE_FREQUENCY, false, val,
               out resval, null);

            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " val: " + resval.ToString() + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  oldvalue uint32: " + resval.ToString() + " New Value: " + val.ToString());
            // Reading PulseRepetitionFrequency here performs another get transaction, so listeners
            // receive the value the device actually holds rather than the requested one.
            this.sendStatusChange(strPropName, PulseRepetitionFrequency, PulserPropertyDataType.DOUBLE);
         }
      }


      /// <summary>
      /// Packs a "major.minor" string into one int with the major number in the bits above the low
      /// 8: "2.5" gives (2 &lt;&lt; 8) | 5 = 517. Shift binds tighter than OR, so no extra
      /// parentheses are needed. Results compare in version order as long as minor stays below 256.
      /// Parts after the second dot are ignored. A string without a dot throws
      /// IndexOutOfRangeException, and a non-numeric part throws FormatException from int.Parse.
      /// </summary>
      public static int FirmwareVerToInt(string sFirmwareVer)
      {
         string[] strSplit = sFirmwareVer.Split('.');
         int major = int.Parse(strSplit[0]);
         int minor = int.Parse(strSplit[1]);
         int intFirmwareVer = (major << 8 | minor);

         return intFirmwareVer;
      }

      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.MAX,
         Units = PROPERTY_UNITS.UNIT_HERTZ)]
      public override double PulseRepetitionFrequencyMax
      {
         get
         {
            // Recomputes on every read and stores the result, so the change checks in the HVSupply
            // and PulseEnergy code compare against the last value any caller saw.
            m_PulseRepetitionFrequencyMax = recalculateMaxPRF();
            return m_PulseRepetitionFrequencyMax;
         }
      }

      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.MIN,
         Units = PROPERTY_UNITS.UNIT_HERTZ)]
      public override double PulseRepetitionFrequencyMin
      {
         get
         {
            // Not recomputed; it returns whatever the field currently holds.
            return m_PulseRepetitionFrequencyMin;
         }
      }

      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEXSUPPORTED)]
      public override bool PulseRepetitionFrequencyIndexSupported
      {
         get { return m_PulseRepetitionFrequencyIndexSupported; }
      }
      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEX)]
      public override int PulseRepetitionFrequencyIndex
      {
         // Frequency is set directly, not by index, so the index always reads as 0 and the setter
         // below only runs the index validation without writing anything.
         get { return 0; }
         set
         {
            string strPropName = "PulseRepetitionFrequency";
            testNewValueForIndexSetting(strPropName, value);
         }
      }
      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.INDEXMAX)]
      public override int PulseRepetitionFrequencyIndexMax
      {
         get
         {
            return m_PulseRepetitionFrequencyIndexMax;
         }
      }
      [PulserSetting("PulseRepetitionFrequency",
         PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_HERTZ)]
      public override double[] PulseRepetitionFrequencyValues
      {
         get
         {
            return m_PulseRepetitionFrequencyValues;
         }
      }
      [PulserSetting("PulseRepetitionFrequency", PulserPropertyRole.NUMERATOR)]
      public override int PulseRepetitionFrequencyNumerator
      {
         get { return m_PulseRepetitionFrequencyNumerator; }
      }
      #endregion

      #region HV Supply
      [PulserSetting("HVSupply", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool HVSupplySupported
      {
         // True: support for HVSupply exists.  False: it does not
         get { return m_HVSupplySupported; }
      }
      [PulserSetting("HVSupply", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_VOLTS)]
      public override double HVSupply
      {
         get
         {
            uint val;
            string strPropName = "HVSupply";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            // High voltage is addressed by a USBPACKET property id, whereas the other integer
            // settings here use BULK_GETSET_COMMAND codes.
            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, USBPACKET.PROPID_HVSUPPLY_VALUE,
               true, 0, out val, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " val: " + val.ToString() + " failure: " + txRes.ToString());
            }
            // Caches the device reading so m_HVSupply follows the hardware after every successful
            // read.
            m_HVSupply = (double)val;
            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + val);
            return (double)val;
         }
         set
         {
            // The fraction is dropped for the device write, but m_HVSupply is later set to the
            // unrounded value, so the cache can differ from the hardware by less than one volt
            // until the next read.
            uint val = (uint)value;
            uint resval;
            string strPropName = "HVSupply";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            testNewValueForSetting(strPropName, value);

            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, USBPACKET.PROPID_HVSUPPLY_VALUE,
               false, val, out resval, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " val: " + resval.ToString() + " failure: " + txRes.ToString());
            }
            // Updated only after a successful write. A failed transaction throws first and leaves
            // the cache as it was.
            m_HVSupply = value;
            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  uint32: " + resval.ToString());

            // Reads HVSupply again, which also refreshes m_HVSupply from the device before
            // listeners are notified.
            this.sendStatusChange(strPropName, HVSupply, PulserPropertyDataType.DOUBLE);
            // The PRF ceiling is recomputed only when a pulser is present, and it is broadcast
            // only when it differs from the cached value, so an unchanged limit produces no extra
            // event. Unlike the PulseEnergy setter, this path does not lower the current PRF.
            if (this.IsPulserPresent)
            {
               double lprf = recalculateMaxPRF();
               if (m_PulseRepetitionFrequencyMax != lprf)
               {
                  m_PulseRepetitionFrequencyMax = lprf;
                  this.sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
               }
            }

         }
      }

      [PulserSetting("HVSupply", PulserPropertyRole.MAX, Units = PROPERTY_UNITS.UNIT_VOLTS)]
      public override double HVSupplyMax
      {
         get
         {
            // With a pulser present the maximum comes from hvMax in m_rpEepromValues. Without one,
            // the last cached m_HVSupplyMax is returned unchanged.
            if (IsPulserPresent)
            {
               m_HVSupplyMax = m_rpEepromValues.hvMax;
            }
            return m_HVSupplyMax;
         }
      }

      [PulserSetting("HVSupply", PulserPropertyRole.MIN, Units = PROPERTY_UNITS.UNIT_VOLTS)]
      public override double HVSupplyMin
      {
         get
         {
            return m_HVSupplyMin;
         }
      }
      [PulserSetting("HVSupply", PulserPropertyRole.INDEXSUPPORTED)]
      public override bool HVSupplyIndexSupported
      {
         get { return m_HVSupplyIndexSupported; }
      }
      [PulserSetting("HVSupply", PulserPropertyRole.INDEX)]
      public override int HVSupplyIndex
      {
         // Voltage is set directly, so the index always reads 0 and the setter only validates.
         get { return 0; }
         set
         {
            string strPropName = "HVSupply";
            testNewValueForIndexSetting(strPropName, value);
         }
      }
      [PulserSetting("HVSupply", PulserPropertyRole.INDEXMAX)]
      public override int HVSupplyIndexMax
      {
         get
         {
            return m_HVSupplyIndexMax;
         }
      }
      [PulserSetting("HVSupply", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_VOLTS)]
      public override double[] HVSupplyValues
      {
         get
         {
            return m_HVSupplyValues;
         }
      }
      #endregion

      #region Damping
      [PulserSetting("Damping", PulserPropertyRole.INDEXSUPPORTED)]
      public override bool DampingIndexSupported
      {
         get { return m_DampingIndexSupported; }
      }

      [PulserSetting("Damping", PulserPropertyRole.INDEX)]
      public override int DampingIndex
      {
         get
         {
            // Starts at 0, so without a pulser the getter returns index 0 and makes no USB call.
            uint val = 0;
            if (IsPulserPresent)
            {
               string strPropName = "Damping";
               ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

               txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.DAMPING,
                  true, 0, out val, null);
               // A failed read is neither logged nor thrown. The getter still returns val as the
               // transaction left it.
               if (txRes == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
               {
                  JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + val);
               }
            }
            return (int)val;
         }
         set
         {
            // Without a pulser the assignment is ignored entirely, including validation, so an
            // out-of-range value raises nothing.
            if (IsPulserPresent)
            {
               uint val = (uint)value;
               uint resval;
               string strPropName = "Damping";
               ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

               testNewValueForIndexSetting(strPropName, value);

               txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.DAMPING,
                  false, val, out resval, null);
               if (txRes == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
               {
                  JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  uint32: " + resval);
                  // Notifies only on success, and re-reads DampingIndex so the event carries the
                  // device's value.
                  this.sendStatusChange("DampingIndex", DampingIndex, PulserPropertyDataType.INTEGER);
               }
            }

         }
      }
      [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool PulserEnergyCapacitorValuesSupported
      {
         get { return true; }
      }
      [PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
      public override double[] PulserEnergyCapacitorValues
      {
         get { return m_pulserEnergyCapacitorValues; }
      }
      [PulserSetting("MaximumPowerDissipation", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_WATTS)]
      public double PulserMaximumPowerDissipation
      {
         get { return m_pulserMaximumPowerDissipation; }

         // Assignments are accepted and discarded; the getter always returns the stored field.
         set
         {
         }
      }
      [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool PulserMaxPRFsSupported
      {
         get { return true; }
      }
      [PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
      public override double[] PulserMaxPRFs
      {
         get { return m_pulserMaxPRFs; }
      }
      [PulserSetting("Damping", PulserPropertyRole.INDEXMAX)]
      public override int DampingIndexMax
      {
         get
         {
            return m_DampingIndexMax;
         }
      }
      [PulserSetting("Damping", PulserPropertyRole.INDEXVALUES, Units = PROPERTY_UNITS.UNIT_OHMS)]
      public override double[] DampingValues
      {
         get
         {
            return m_DampingValues;
         }
      }
      #endregion

      #region Pulse Energy
      [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXSUPPORTED)]
      public override bool PulseEnergyIndexSupported
      {
         get { return m_PulseEnergyIndexSupported; }
      }

      [PulserSetting("PulseEnergy", PulserPropertyRole.INDEX)]
      public override int PulseEnergyIndex
      {
         get
         {
            // Without a pulser the getter returns 0 and none of the side effects below run.
            uint val = 0;
            if (IsPulserPresent)
            {
               string strPropName = "PulseEnergy";
               ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

               txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.PULSE_ENERGY,
                  true, 0, out val, null);
               if (txRes == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
               {
                  JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + val);
               }
               // Stored before recalculateMaxPRF is called, so any use of m_idxPulseEnergy there
               // sees the index just read.
               m_idxPulseEnergy = (int)val;
               // Reading the energy index can change state. When the PRF ceiling differs from the
               // cache, the new ceiling is stored and broadcast.
               double lnumiprf = recalculateMaxPRF();
               if (m_PulseRepetitionFrequencyMax != lnumiprf)
               {
                  m_PulseRepetitionFrequencyMax = lnumiprf;
                  this.sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
                  // When the ceiling dropped below the running rate, the rate is written down to
                  // the ceiling through the PRF setter, a USB write. Example: ceiling falls from
                  // 1000 to 500 Hz while the PRF reads 800 Hz, so 500 is written.
                  if (m_PulseRepetitionFrequencyMax < PulseRepetitionFrequency)
                  {
                     this.PulseRepetitionFrequency = m_PulseRepetitionFrequencyMax;
                  }
               }
            }
            return (int)val;
         }
         set
         {
            if (IsPulserPresent)
            {
               uint val = (uint)value;
               uint resval;
               string strPropName = "PulseEnergy";
               ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

               testNewValueForIndexSetting(strPropName, value);

               txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.PULSE_ENERGY,
                  false, val, out resval, null);
               // A failed write returns without throwing, logging or notifying, and
               // m_idxPulseEnergy keeps its previous index.
               if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
               {
                  return;
               }
               else
               {
                  // Stores the requested index, not resval, which the log line treats as the
                  // device's reply.
                  m_idxPulseEnergy = value;
                  JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  uint32: " + resval);
                  // Reading PulseEnergyIndex here runs the getter, which may already update and
                  // broadcast the PRF ceiling and clamp the PRF. In that case the comparison below
                  // finds no change and does nothing.
                  this.sendStatusChange("PulseEnergyIndex", PulseEnergyIndex, PulserPropertyDataType.INTEGER);
                  double lnumiprf = recalculateMaxPRF();
                  if (m_PulseRepetitionFrequencyMax != lnumiprf)
                  {
                     m_PulseRepetitionFrequencyMax = lnumiprf;
                     this.sendStatusChange("PulseRepetitionFrequencyMax", m_PulseRepetitionFrequencyMax, PulserPropertyDataType.DOUBLE);
                     // Same clamp as in the getter: a PRF above the new ceiling is written down to
                     // exactly the ceiling.
                     if (m_PulseRepetitionFrequencyMax < PulseRepetitionFrequency)
                     {
                        this.PulseRepetitionFrequency = m_PulseRepetitionFrequencyMax;
                     }
                  }
               }
            }

         }
      }

      [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXMAX)]
      public override int PulseEnergyIndexMax
      {
         get
         {
            return m_PulseEnergyIndexMax;
         }
      }
      [PulserSetting("PulseEnergy", PulserPropertyRole.INDEXVALUES)]
      public override string[] PulseEnergyValueNames
      {
         get
         {
            return m_PulseEnergyValueNames;
         }
      }

      #endregion

      #region TriggerEnable

      [PulserSetting("TriggerEnable", PulserPropertyRole.DIRECT, IsVolatile = true)]
      public override bool TriggerEnable
      {
         //if true, triggered pulses should be produced when the trigger occurs.
         get
         {
            uint triggerenable;
            string strPropName = "TriggerEnable";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;
            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_ENABLE,
                  true, 0, out triggerenable, null);

            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + triggerenable);
            // Any nonzero device value counts as enabled; only 0 reads as false.
            return (triggerenable == 0) ? false : true;
         }

         set
         {
            // Encodes the flag as 1 for true and 0 for false before validation and transmission.
            uint triggerenable = value ? (uint)1 : (uint)0;
            uint resttriggerenable;
            string strPropName = "TriggerEnable";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            testNewValueForBooleanSetting(strPropName, triggerenable);

            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_ENABLE,
                  false, triggerenable, out resttriggerenable, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  uint32: " + resttriggerenable);
            // Re-reads TriggerEnable from the device so the event reflects the hardware state.
            this.sendStatusChange("TriggerEnable", TriggerEnable, PulserPropertyDataType.BOOLEAN);
         }
      }
      #endregion
      #region TriggerSource
      [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)TRIGGER_SOURCE.EXTERNAL)]
      public override bool TriggerSourceExternalSupported
      {
         get { return m_TriggerSourceExternalSupported; }
      }
      [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)TRIGGER_SOURCE.INTERNAL)]
      public override bool TriggerSourceInternalSupported
      {
         get { return m_TriggerSourceInternalSupported; }
      }
      [PulserSetting("TriggerSource", PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)TRIGGER_SOURCE.SLAVE)]
      public override bool TriggerSourceSlaveSupported
      {
         get { return m_TriggerSourceSlaveSupported; }
      }

      [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEX)]
      public override int PulserTriggerSourceIndex
      {
         get
         {
            int triggerindexreturn = 0;
            string strPropName = "PulserTriggerSource";
            TRIGGER_SOURCE triggerstate;
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;
            uint devicetriggersrc;
            // This placeholder is always overwritten after a successful read, and a failed read
            // throws before it is used.
            triggerstate = TRIGGER_SOURCE.SLAVE;
            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_SOURCE,
                        true, 0, out devicetriggersrc, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }
            triggerstate = (TRIGGER_SOURCE)(int)devicetriggersrc;
            // The logged number is the device code XOR 1, which swaps only codes 0 and 1, while
            // the enum name is taken from the raw device code.
            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + (devicetriggersrc ^ 1) + " : " + triggerstate.ToString());
            // Converts the device code into the index used by PulserTriggerSourceValueNames:
            // device 0 becomes index 1, device 1 becomes index 0, device 2 stays 2, and any other
            // code falls back to index 0.
            switch (devicetriggersrc)
            {
               case 0:
                  triggerindexreturn = 1;
                  break;
               case 1:
                  triggerindexreturn = 0;
                  break;
               case 2:
                  triggerindexreturn = 2;
                  break;
               default:
                  {
                     triggerindexreturn = 0;
                     break;
                  }
            }
            return triggerindexreturn;
         }
         set
         {
            // Inverse of the getter's mapping: indices below 2 are XORed with 1, so index 0 sends
            // 1 and index 1 sends 0, while index 2 and higher are sent unchanged. A round trip
            // through set and get therefore returns the same index for 0, 1 and 2.
            uint triggerenable = (uint)((2 > value) ? ((uint)1 ^ value) : value);
            uint resttriggerenable;
            string strPropName = "PulserTriggerSource";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;
            JSRDotNET_Logger.logstrSignificant("Set: " + strPropName + " value: " + value + ", newValue: " + triggerenable);

            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_SOURCE,
                  false, triggerenable, out resttriggerenable, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  (unmapped) oldvalue: " + resttriggerenable + " newval: " + triggerenable);
            // Announces the index exactly as passed in, not a read-back, and then announces the
            // raw TriggerSource enum read fresh from the device.
            this.sendStatusChange("PulserTriggerSourceIndex", value, PulserPropertyDataType.INTEGER);
            this.sendStatusChange("TriggerSource", TriggerSource, PulserPropertyDataType.ENUM);
         }
      }
      [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
      public override int PulserTriggerSourceIndexMax
      {
         get
         {
            // Any configuration other than exactly one pulser-receiver on the parent device allows
            // a third source (index 2). A single board allows only indices 0 and 1.
            if (m_parentUsbDevice.ListOfPulserReceivers.Count != 1)
               return 2;
            else
               return 1;
         }
      }
      [PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
      public override string[] PulserTriggerSourceValueNames
      {
         get
         {
           bool isSingleBoardConfig = m_parentUsbDevice.ListOfPulserReceivers.Count == 1;
           string[] names = new string[] {
              "External",      //corresponds to PR based external
              "Internal",      // internal
              "Aux"            //corresponds to Aux 1
            };
           // The single-board list drops "Aux" so the names array stays exactly IndexMax + 1 long,
           // with names at positions 0 and 1 matching the index mapping above.
           if (isSingleBoardConfig)
              names = new string[]{"External", "Internal"};
           return names;
         }
      }

      [PulserSetting("TriggerSource", PulserPropertyRole.DIRECT)]
      public override TRIGGER_SOURCE TriggerSource
      {
         // gets and returns the trigger state (TRIGGER_SOURCE)
         get
         {
            uint devicetriggersrc;
            string strPropName = "TriggerSource";
            TRIGGER_SOURCE triggerstate;
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;
            triggerstate = TRIGGER_SOURCE.SLAVE;
            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_SOURCE,
               true, 0, out devicetriggersrc, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }
            // The raw device code is cast straight to the enum, without the 0/1 swap that
            // PulserTriggerSourceIndex applies, so the two properties report different numbers for
            // the same hardware state.
            triggerstate = (TRIGGER_SOURCE)(int)devicetriggersrc;
            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + devicetriggersrc + " : " + triggerstate.ToString());
            return (TRIGGER_SOURCE)(int)devicetriggersrc;
         }

         set
         {
            // Writes the enum's integer value directly as the device code, with no validation step
            // and no index remapping.
            uint devicetriggersrc = (uint)(int)value;
            uint resttriggerenable;
            string strPropName = "TriggerSource";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            // this is deprecated, use PulserTriggerSource instead.
            JSRDotNET_Logger.logException("DPR650 TriggerSource Propery is deprecated.  Please use PulserTriggerSource property instead.");

            // The deprecation is logged on every assignment, but the write still goes ahead.
            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_SOURCE,
                  false, devicetriggersrc, out resttriggerenable, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  oldvalue: " + resttriggerenable + " newval: " + devicetriggersrc);
            // Re-reads TriggerSource so the event carries the device code actually stored.
            // Listeners of PulserTriggerSourceIndex receive no event from this path.
            this.sendStatusChange("TriggerSource", TriggerSource, PulserPropertyDataType.ENUM);
         }
      }
      #endregion

      #region MaxFrequency

      [PulserSetting("MaxFrequency", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_MEGAHERTZ)]
      public override double MaxFrequency
      {
         get
         {
            return m_MaxFrequency;
         }
      }
      #endregion

      #region TriggerImpedance

      [PulserSetting("TriggerImpedance", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_OHMS)]
      public override TRIGGER_IMPEDANCE TriggerImpedance
      {
         get
         {
            uint stateSetting;
            TRIGGER_IMPEDANCE triggerimpedance = TRIGGER_IMPEDANCE.HIGH_Z;
            string strPropName = "TriggerImpedance";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_IMPEDANCE,
                  true, 0, out stateSetting, null);

            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("get " + strPropName + " succeeded.  uint32: " + stateSetting);
            // Only the exact 100K code reads as HIGH_Z. Every other code, including an unexpected
            // one, reads as LOW_Z.
            if (stateSetting == (uint)BULK_GETSET_COMMAND.TRIGGER_IMP_100K_VALUE)
            {
               triggerimpedance = TRIGGER_IMPEDANCE.HIGH_Z;
            }
            else
            {
               triggerimpedance = TRIGGER_IMPEDANCE.LOW_Z;
            }
            return triggerimpedance;
         }

         set
         {
            // LOW_Z is written as the 50 code. Any other enum value is written as the 100K code.
            uint newVal = (uint)(value == TRIGGER_IMPEDANCE.LOW_Z ? (byte)BULK_GETSET_COMMAND.TRIGGER_IMP_50_VALUE : (byte)BULK_GETSET_COMMAND.TRIGGER_IMP_100K_VALUE);
            uint returnVal;
            string strPropName = "TriggerImpedance";
            ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT txRes;

            // Validation runs after newVal is computed but before any transaction, so a rejected
            // enum value is never sent.
            testNewValueForEnumSetting(strPropName, (int)value, 1);

            txRes = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, (byte)BULK_GETSET_COMMAND.TRIGGER_IMPEDANCE,
                  false, newVal, out returnVal, null);
            if (txRes != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
            {
               throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_PROTOCOL_EXCHANGE,
                  "Error reading " + strPropName + " failure: " + txRes.ToString());
            }

            JSRDotNET_Logger.logstrSignificant("set " + strPropName + " succeeded.  uint32: " + returnVal);
            // Announces the impedance decoded from a fresh read, so a device that stored some
            // other code is reported as LOW_Z.
            this.sendStatusChange("TriggerImpedance", TriggerImpedance, PulserPropertyDataType.ENUM);
         }
      }

      [PulserSetting("TriggerImpedance", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool TriggerImpedanceSupported
      {
         get { return m_TriggerImpedanceSupported; }
      }
      #endregion

      #region PulserImpedance

      [PulserSetting("PulserImpedance", PulserPropertyRole.DIRECT)]
      public override PULSER_IMPEDANCE PulserImpedance
      {
         // Both accessors throw ERROR_UNSUPPORTED_FEATURE whatever m_PulserImpedanceSupported
         // holds, so callers must check that flag before touching this property.
         get { throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSUPPORTED_FEATURE, "Error, setting 'PulserImpedance' is not supported for this product."); }

         set { throw new ExceptionZALRAVEXDotNET(ERROR_CODE.ERROR_UNSUPPORTED_FEATURE, "Error, setting 'PulserImpedance' is not supported for this product."); }
      }
      [PulserSetting("PulserImpedance", PulserPropertyRole.DIRECTSUPPORTED)]
      public override bool PulserImpedanceSupported
      {
         get { return m_PulserImpedanceSupported; }
      }
      #endregion

      #region EnergyPerPulse

      [PulserSetting("EnergyPerPulse", PulserPropertyRole.DIRECT, IsVolatile = true, Units = PROPERTY_UNITS.UNIT_JOULES)]
      public override double EnergyPerPulse
      {
         get
         {
            // Always reports 0 joules; nothing is read from the device, even though the attribute
            // marks the value as volatile.
            return 0;
         }
      }
      #endregion
   }
}
