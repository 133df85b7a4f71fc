/*
 * Implements the receiver-side and gain properties of the pulser-receiver. Each property carries a
 * PulserSettingAttribute that names the setting and its role, such as value, index, maximum or
 * supported flag. Properties backed by the device go through
 * m_parentUsbDevice.do_GetSetInt_transaction with a numeric selector, a read/write flag and
 * PulserReceiverIndex == 0 as the first argument. Gain is worked out in half-dB steps from
 * calibration in m_rpEepromValues (pulser stage) and m_eepromValues (three receiver attenuators).
 * The Gain setter spreads a target over the pulser attenuator and then the receiver attenuators in
 * a fixed order. Filter indexes are translated through remap tables, and successful writes of
 * receiver mode, filters and gain publish sendStatusChange.
 */
using System;

namespace ObdeFen
{
    /// <summary>
    /// Defines a interface class that presents a generic unified interface to control HID pulser-receivers.
    /// </summary>
    public partial class DPR650_JSRHidPulserReceiver : ValroLio.PulserReceiverBase
    {
        #region Gain

        /// <summary>
        /// Reads and writes the blink mode as a raw index through transaction selector 6, passing
        /// true for reads and false for writes.
        /// </summary>
        [ValroLio.PulserSettingAttribute("LEDBlinkMode", ValroLio.PulserPropertyRole.INDEX)]
        public override int LEDBlinkModeIndex
        {
            get
            {
                uint dwValue;
                string funcName = "LEDBlinkMode";

                // The out value is the device's current setting, and its uint is cast straight to
                // int on return, with none of the remapping the filter indexes use.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 6, true, 0, out dwValue);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }
                ValroLio.JSRDotNET_Logger.logstrSignificant("get " + funcName + " succeeded.  uint32: " + dwValue);

                return (int)dwValue;
            }

            [ValroLio.PulserSettingAttribute("LEDBlinkMode", ValroLio.PulserPropertyRole.INDEX)]
            set
            {
                uint dwValue = (uint)value;
                uint prevVal;
                string funcName = "LEDBlinkMode";
                // Validation runs before the transaction, so an index it rejects never reaches the
                // device.
                testNewValueForIndexSetting(funcName, value);

                // On a write, the out parameter receives the value the device reports back, and
                // the success log prints it. No status change is sent for this property, unlike
                // the filters.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 6, false, dwValue, out prevVal);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }
                ValroLio.JSRDotNET_Logger.logstrSignificant("set " + funcName + " succeeded.  uint32: " + prevVal);
            }

        }

        /// <summary>
        /// The upper bound and the name table for the blink-mode index come from fields and do not
        /// query the device.
        /// </summary>
        [ValroLio.PulserSettingAttribute("LEDBlinkMode", ValroLio.PulserPropertyRole.INDEXMAX)]
        public override int LEDBlinkModeIndexMax
        {
            get
            {
                return m_LEDBlinkModeIndexMax;
            }
        }

        [ValroLio.PulserSettingAttribute("LEDBlinkMode", ValroLio.PulserPropertyRole.INDEXVALUES)]
        public override string[] LEDBlinkModeValues
        {
            get
            {
                return m_LEDBlinkModeValues;
            }
        }
        #endregion

        #region HasManualControls
        //
        // IsManualControlsSupported
        //
        [ValroLio.PulserSettingAttribute("HasManualControls", ValroLio.PulserPropertyRole.DIRECT)]
        public override bool HasManualControls
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region gainPropSet

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool GainSupported
        {
            get
            {
                return m_GainSupported;
            }
        }


        /// <summary>
        /// The four gain limits are plain stored fields with no validation. GainMin and GainMax add
        /// the pulser and receiver limits together, so changing any one of them shifts the reported
        /// range.
        /// </summary>
        [ValroLio.PulserSettingAttribute("MinRcvrGain", ValroLio.PulserPropertyRole.DIRECT, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public double MinRcvrGain
        {
            get
            {
                return m_MinRcvrGain;
            }
            set
            {
                m_MinRcvrGain = value;
            }
        }

        [ValroLio.PulserSettingAttribute("MaxRcvrGain", ValroLio.PulserPropertyRole.DIRECT, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public double MaxRcvrGain
        {
            get
            {
                return m_MaxRcvrGain;
            }
            set
            {
                m_MaxRcvrGain = value;
            }
        }

        [ValroLio.PulserSettingAttribute("MinPulserGain", ValroLio.PulserPropertyRole.DIRECT, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public double MinPulserGain
        {
            get
            {
                return m_MinPulserGain;
            }
            set
            {
                m_MinPulserGain = value;
            }
        }

        [ValroLio.PulserSettingAttribute("MaxPulserGain", ValroLio.PulserPropertyRole.DIRECT, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public double MaxPulserGain
        {
            get
            {
                return m_MaxPulserGain;
            }
            set
            {
                m_MaxPulserGain = value;
            }
        }

        /// <summary>
        /// Helper function to calculate the gain value from the current atten values
        /// </summary>
        /// <param name="iGainStage1">stage 1 gain</param>
        /// <param name="iAttens">array of three elements containing the three attenuator values in downstream stages 2,3,4</param>
        /// <returns></returns>
        private double calcGainFromAttens(int iGainStage1, int[] iAttens)
        {
            // Repeats the Gain getter's arithmetic on a given set of attenuations instead of
            // reading them from the device, so the setter can report the gain its new attenuators
            // produce. It takes the pulser's fractional calibration from m_rpEepromValues without
            // checking IsPulserPresent.
            double currentGain = 0.0;
            int iGainSum;
            double dExcessFracGain = 0.0;

            // gainCal holds the calibration with 8 fractional bits, so dividing by 256 and
            // truncating splits it into parts. For example, 4736 gives 18.5, which makes stage1 18
            // and excessFracGain1 0.5.
            float gainCal = (float)m_rpEepromValues.gainCal / ((int)(1 << 8));
            int stage1 = (int)gainCal;
            float excessFracGain1 = gainCal - stage1;

            iGainSum = iGainStage1;
            // Each receiver stage adds its integer calibration minus its attenuation, all in
            // half-dB steps. Stages 2 and 3 share GainCalStage2and3, so that term appears twice.
            iGainSum += (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[0]);
            iGainSum += (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[1]);
            iGainSum += (int)m_eepromValues.GainCalStage4 - ((int)iAttens[2]);


            // The shared fraction is doubled because it counts once for stage 2 and once for stage
            // 3.
            float excessFracGain2and3 = 2.0f * (m_eepromValues.GainCalStage2and3 - (int)(m_eepromValues.GainCalStage2and3));
            float excessFracGain4 = m_eepromValues.GainCalStage4 - (int)(m_eepromValues.GainCalStage4);

            // Some arithmetic gymnastics to normalize everyting to one decimal place, then sum that with the integer sum and finall average
            dExcessFracGain = excessFracGain1 + excessFracGain2and3 + excessFracGain4;

            // Math.Round goes to the nearest integer with ties to even, and halving turns half-dB
            // steps into dB. A sum of 81.3 gives 81 and so 40.5 dB, while 80.5 gives 80 and so 40
            // dB.
            currentGain = Math.Round(dExcessFracGain + iGainSum) / 2.0;

            return (currentGain);
        }


        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.DIRECT, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public override double Gain
        {
            /** getter *must* return the total gain, thus summing the attenuation to match gain **/
            get
            {
                double currentGain = 0.0;
                // ReceiverAttens yields the receiver attenuator settings for stages 2 to 4 at
                // indexes 0 to 2. The code reads up to index 2, so the array needs at least three
                // elements.
                int[] iAttens = ReceiverAttens;
                double dExcessFracGain = 0.0;
                int iGainStage1 = 0;

                int stage1 = 0;
                int vMinusVmax = 0;
                float excessFracGain1 = 0;


                // if we don't support a pulser, it can't contribute to the gain variable, thus it is set to zero by default
                if (IsPulserPresent)
                {
                    // Uses the same 8-fraction-bit split of the pulser calibration as
                    // calcGainFromAttens.
                    float gainCal = (float)m_rpEepromValues.gainCal / ((int)(1 << 8));
                    stage1 = (int)gainCal;
                    excessFracGain1 = gainCal - stage1;

                    // Gains can either be based off range or be based off attenuation
                    // the following check takes care of the conversion for range type gains
                    if (m_rpEepromValues.gainType == 1)
                    {
                        // test integer of stage 1
                        if ((stage1 == 0) || (stage1 > 63))
                        {
                            // For gain type 1, a calibration integer of 0 or above 63 is replaced
                            // by NUM_HV_CAL_VOLTAGES before it becomes the stage 1 gain. The
                            // getter applies this substitution only for this gain type.
                            stage1 = NUM_HV_CAL_VOLTAGES;
                        }

                        iGainStage1 = stage1;
                    }
                    // Otherwise this is the attenuation based gain
                    else if (m_rpEepromValues.gainType == 2)
                    {
                        // For gain type 2 the pulser contributes its calibrated gain less the
                        // current pulser attenuation. For example, stage1 18 with PulserAtten 4
                        // gives 14.
                        vMinusVmax = PulserAtten;

                        iGainStage1 = stage1 - vMinusVmax;
                    }
                    else
                    {
                        // With an unknown gain type iGainStage1 stays 0, but excessFracGain1 was
                        // already set above and still enters the fractional sum.
                        ValroLio.JSRDotNET_Logger.logstrSignificant("WARNING!!!!! Unknown pulser gain type: " + m_rpEepromValues.gainType.ToString());
                    }
                }

                // These log lines change no state. vMinusVmax is logged as the stage 1 attenuation
                // and stays 0 unless the gain type is 2.
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | IntCal stage1: {0}, stage2: {1}, stage3: {2}, stage4: {3}", stage1, (int)m_eepromValues.GainCalStage2and3, (int)m_eepromValues.GainCalStage2and3, (int)m_eepromValues.GainCalStage4));
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | Attens stage1: {0}, stage2: {1}, stage3: {2}, stage4: {3}", vMinusVmax, iAttens[0], iAttens[1], iAttens[2]));

                // Builds the integer half-dB total: the pulser stage plus each receiver
                // calibration minus its attenuation. With no pulser, calibrations 30, 30, 20 and
                // attenuations 0, 20, 20, the sum is 0 + 30 + 10 + 0 = 40.
                int iGainSum = iGainStage1;
                iGainSum += (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[0]);
                iGainSum += (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[1]);
                iGainSum += (int)m_eepromValues.GainCalStage4 - ((int)iAttens[2]);

                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | (cal gains minus attens) iGainStage1: {0}, stage2: {1}, stage3: {2} stage4: {3}", iGainStage1, (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[0]), (int)m_eepromValues.GainCalStage2and3 - ((int)iAttens[1]), (int)m_eepromValues.GainCalStage4 - ((int)iAttens[2])));
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | Sum of integer part of gains iGainSum: {0}", iGainSum));

                float excessFracGain2and3 = 2.0f * (m_eepromValues.GainCalStage2and3 - (int)(m_eepromValues.GainCalStage2and3));
                float excessFracGain4 = m_eepromValues.GainCalStage4 - (int)(m_eepromValues.GainCalStage4);

                // Some arithmetic gymnastics to normalize everyting to one decimal place, then sum that with the integer sum and finall average
                dExcessFracGain = excessFracGain1 + excessFracGain2and3 + excessFracGain4;

                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | excsFracGain1: {0}, excsFracGain2&&3: {1}, excsFragGain4: {2}", excessFracGain1, excessFracGain2and3, excessFracGain4));
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ | Sum of excessFractionalGain {0}, and integer of that is: {1}", dExcessFracGain, (int)(dExcessFracGain + 0.5)));

                // Continuing the example with no fractional calibration, 40 half-dB steps becomes
                // 20 dB.
                currentGain = Math.Round(dExcessFracGain + iGainSum) / 2.0;

                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN READ |  dRet: {0}", currentGain));
                return (currentGain);
            }
            /** setter *must* set the attenuation to achieve the requested gain, thus subtracting via the attens **/
            set
            {
                // Works in half-dB steps and spreads the target greedily. The pulser attenuator
                // goes first (gain type 2 only), then the three receiver attenuators in order.
                // Each absorbs as much of the remaining difference as its 0 to 63 range allows and
                // passes the rest to the next.
                double targetGain = value;

                // Rounds with ties to even, so 40.25 dB becomes 80.5 and then 80 steps, while
                // 40.75 becomes 81.5 and then 82.
                int targetGainInHalfDbSteps = (int)Math.Round(targetGain * 2.0);
                int iGainStage1 = 0;
                int pulserGain;
                int pulserAttenStage = 0;
                // Despite their names, stage1 and stage2 both start at the stage 2 and 3
                // calibration and stage3 at the stage 4 calibration. They hold the three receiver
                // attenuator values, and the pulser is handled separately.
                int stage1 = (int)m_eepromValues.GainCalStage2and3;
                int stage2 = (int)m_eepromValues.GainCalStage2and3;
                int stage3 = (int)m_eepromValues.GainCalStage4;
                int[] theAttens = new int[3];

                // Compute all the relevant excess gains
                float excessFracGain1 = 0;
                float excessFracGain2and3 = 2.0f * (m_eepromValues.GainCalStage2and3 - stage1);
                float excessFracGain4 = m_eepromValues.GainCalStage4 - stage3;

                // Records, as 1 to 3, the first receiver stage whose new attenuation lands below
                // 60, with -1 meaning none so far. It appears only in log output.
                int iGainToleranceIndex = -1; // invalid ID 

                float excessFracGains = excessFracGain1 + excessFracGain2and3 + excessFracGain4;
                // Adding 0.5f and truncating rounds halves up for non-negative sums, so 1.5 gives
                // 2. Without a pulser, excessFracGain1 is 0 in this sum.
                int excessGainRounded = (int)(excessFracGains + 0.5f);

                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN SET | Before Pulser Check excsFracGain1: {0}, excsFracGain2&&3: {1}, excsFragGain4: {2}", excessFracGain1, excessFracGain2and3, excessFracGain4));
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN SET | Before Sum of excessFractionalGain {0}, and integer of that is: {1}", excessFracGains, (int)(excessFracGains + 0.5f)));

                if (IsPulserPresent)
                {
                    float gainCal = (float)m_rpEepromValues.gainCal / ((int)(1 << 8));
                    int pulserStage1 = (int)gainCal;
                    excessFracGain1 = gainCal - pulserStage1;
                    // With a pulser present, the fractional sum and its rounding are recomputed to
                    // include the pulser's fraction, which shifts every later attenuator target.
                    excessFracGains = excessFracGain1 + excessFracGain2and3 + excessFracGain4;
                    excessGainRounded = (int)(excessFracGains + 0.5f);

                    ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN SET | After Pulser Check excsFracGain1: {0}, excsFracGain2&&3: {1}, excsFragGain4: {2}", excessFracGain1, excessFracGain2and3, excessFracGain4));
                    ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN SET | After Sum of excessFractionalGain {0}, and integer of that is: {1}", excessFracGains, (int)(excessFracGains + 0.5f)));

                    // make sure we have a valid gain value
                    if (pulserStage1 == 0 || pulserStage1 > 63)
                    {
                        // Here the substitution comes before the gain type is checked, so it
                        // applies to gain type 2 as well, unlike in the getter.
                        pulserStage1 = NUM_HV_CAL_VOLTAGES;    // 16
                    }

                    if (m_rpEepromValues.gainType == 1)
                    {
                        iGainStage1 = pulserStage1;
                        ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN | PulserGainType: {0}, Cal Gain(x2) from EEPROM 0x7f5: {1} excessFracGain: {2}",
                                    this.m_rpEepromValues.gainType, m_rpEepromValues.gainCal, excessFracGain1));
                    }
                    else if (m_rpEepromValues.gainType == 2)
                    {
                        pulserAttenStage = pulserStage1;
                        pulserGain = 0;

                        int newAtten = 0;
                        // vMinusVmax is the signed gap between the pulser's running gain, which
                        // starts at 0, and the target less the rounded excess. Adding it to the
                        // calibration gives the attenuation that closes the gap. With calibration
                        // 18, target 20 and excess 1: 0 - 19 = -19, then 18 - 19 = -1, clamped to
                        // 0.
                        int vMinusVmax = pulserGain - (targetGainInHalfDbSteps - excessGainRounded);
                        int tmpAtten = pulserAttenStage + vMinusVmax;

                        // clamp between 0 and 63
                        if (tmpAtten < 0)
                        {
                            tmpAtten = 0;
                        }
                        if (tmpAtten > 63)
                        {
                            tmpAtten = 63;
                        }

                        newAtten = tmpAtten;

                        ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN | PulserGainType: {0}, Cal Gain from EEPROM 0x7f5: {1} newAtten: {2} excessFracGain {3} iStageExcess: {4}", this.m_rpEepromValues.gainType, (float)m_rpEepromValues.gainCal / ((int)(1 << 8)), newAtten, excessFracGain1, iGainToleranceIndex));
                        // The pulser's gain is its calibration minus the chosen attenuation, 18 -
                        // 0 = 18 in the example. That value becomes the starting point for the
                        // receiver stages.
                        pulserGain += pulserAttenStage - newAtten;
                        pulserAttenStage = newAtten;

                        // The new pulser attenuation is written both through the PulserAtten
                        // property and into the m_pulserAtten field.
                        PulserAtten = newAtten;
                        this.m_pulserAtten = newAtten;

                        iGainStage1 = pulserGain;
                    }
                    else
                    {
                        ValroLio.JSRDotNET_Logger.logstrSignificant("WARNING!!!!! Unknown pulser gain type: " + m_rpEepromValues.gainType.ToString());
                    }
                }
                else
                {
                    // no pulser was detected
                    ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN | NoPulserPresent so iGainStage1 = 0, excessFracGain= 0.0"));
                    iGainStage1 = 0;
                }

                int iAttenDeltas;

                // pulserGain now carries the running gain total. It starts at the pulser
                // contribution, which is 0 without a pulser or with an unknown gain type.
                pulserGain = iGainStage1;

                // iAttenDeltas is the running gain minus the remaining target. A negative value
                // means more gain is needed, so the attenuator is set below its calibration value.
                iAttenDeltas = pulserGain - (targetGainInHalfDbSteps - excessGainRounded);

                // stage 2 and 3 can support the exact same gain so we can treat them indentically as always
                int newAttenStage2 = stage1 + iAttenDeltas;
                int newAttenStage3;

                // make sure the value is between 0 and 63 
                if (newAttenStage2 < 0)
                {
                    newAttenStage2 = 0;
                }
                // Here the below-60 check runs before the upper clamp, while stage 2's runs after
                // it. Since 63 is above 60, the outcome is the same.
                if (newAttenStage2 < 60 && iGainToleranceIndex < 0)
                {
                    iGainToleranceIndex = 1;
                }
                if (newAttenStage2 > 63)
                {
                    newAttenStage2 = 63;
                }

                // modify our running total of gain
                pulserGain += stage1 - newAttenStage2;

                // assign this stages atten value
                stage1 = newAttenStage2;

                // Recomputed after each stage, so the next attenuator covers only what the
                // previous one could not. Take calibrations 30, 30, 20, target 40 and no pulser:
                // the first stage wants -10, is clamped to 0 and leaves 10 steps. The second stage
                // is then set to 20, and the third stays at 20.
                iAttenDeltas = pulserGain - (targetGainInHalfDbSteps - excessGainRounded);

                newAttenStage2 = stage2 + iAttenDeltas;

                // clamp to between 0 and 63
                if (newAttenStage2 < 0)
                {
                    newAttenStage2 = 0;
                }
                if (newAttenStage2 > 63)
                {
                    newAttenStage2 = 63;
                }
                if (newAttenStage2 < 60 && iGainToleranceIndex < 0)
                {
                    iGainToleranceIndex = 2;
                }

                // modify our running total of gain
                pulserGain += stage2 - newAttenStage2;

                // assign this stages atten value
                stage2 = newAttenStage2;


                // This is the same logic
                iAttenDeltas = pulserGain - (targetGainInHalfDbSteps - excessGainRounded);
                // The last stage uses the stage 4 calibration, and any difference it cannot absorb
                // within 0 to 63 remains. A target outside the reachable range therefore ends with
                // attenuators pinned at 0 or 63.
                newAttenStage3 = stage3 + iAttenDeltas;
                if (newAttenStage3 < 0)
                {
                    newAttenStage3 = 0;
                }
                if (newAttenStage3 < 60 && iGainToleranceIndex < 0)
                {
                    iGainToleranceIndex = 3;
                }
                if (newAttenStage3 > 63)
                {
                    newAttenStage3 = 63;
                }

                // modify our running total of gain
                pulserGain += stage3 - newAttenStage3;

                // assign this stages atten value
                stage3 = newAttenStage3;

                // theAttens keeps the stage 2, 3, 4 order that the getter reads back from
                // ReceiverAttens.
                theAttens[0] = stage1;
                theAttens[1] = stage2;
                theAttens[2] = stage3;

                // The receiver attenuators are applied as one array, after all three have been
                // computed.
                ReceiverAttens = theAttens;

                // The status change carries the gain recalculated from the new attenuations by the
                // calibration formula, not the requested value. A clamped request therefore
                // reports the gain these attenuations yield.
                sendStatusChange("Gain", calcGainFromAttens(iGainStage1, theAttens), ValroLio.PulserPropertyDataType.DOUBLE);

                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("GAIN Property results. PulserGainType: {0}, PulserAtten: {1}, Atten2: {2}, Atten3: {3}, Atten4: {4}", m_rpEepromValues.gainType, pulserAttenStage, stage1, stage2, stage3));


            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.MIN, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public override double GainMin
        {
            get
            {
                // Pulser and receiver minimums add up, and with a pulser present
                // m_PulserGainVariance narrows the range at both ends. For example, minimums 0 and
                // -10 with variance 1 give -9, and maximums 10 and 80 give 89.
                double dRet = m_MinPulserGain + m_MinRcvrGain + (IsPulserPresent ? m_PulserGainVariance : 0);
                return (dRet);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.MAX, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public override double GainMax
        {
            get
            {
                double dRet = m_MaxPulserGain + m_MaxRcvrGain - (IsPulserPresent ? m_PulserGainVariance : 0);
                return (dRet);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.STEPSIZE, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public override double GainStepSize
        {
            get
            {
                return (m_GainStepSize);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.STEPSIZESUPPORTED)]
        public override bool GainStepSizeSupported
        {
            get
            {
                return (m_GainStepSizeSupported);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.INDEXSUPPORTED)]
        public override bool GainIndexSupported
        {
            get
            {
                return (m_GainIndexSupported);
            }
        }

        /// <summary>
        /// The index form always reads 0, and setting it only runs validation without touching the
        /// device.
        /// </summary>
        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.INDEX)]
        public override int GainIndex
        {
            get
            {
                return 0;
            }
            set
            {
                testNewValueForIndexSetting("Gain", value);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.INDEXMAX)]
        public override int GainIndexMax
        {
            get
            {
                return (m_GainIndexMax);
            }
        }

        [ValroLio.PulserSettingAttribute("Gain", ValroLio.PulserPropertyRole.INDEXVALUES, Units = ValroLio.PROPERTY_UNITS.UNIT_DB)]
        public override double[] GainValues
        {
            get
            {
                return (m_GainValues);
            }
        }

        #endregion

        #region receiverModeImpl

        /// <summary>
        /// The supported flags for specific receiver modes return fields set elsewhere in the
        /// class.
        /// </summary>
        [ValroLio.PulserSettingAttribute("ReceiverMode", ValroLio.PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)ValroLio.RECEIVER_MODE.ECHO)]
        public override bool ReceiverModeEchoSupported
        {
            get
            {
                return (m_ReceiverModeEchoSupported);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverMode", ValroLio.PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)ValroLio.RECEIVER_MODE.THRU)]
        public override bool ReceiverModeThruSupported
        {
            get
            {
                bool bRet = m_ReceiverModeThruSupported;
                return (bRet);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverModelName", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverModelNameSupported
        {
            get
            {
                return (true);
            }
        }

        /// <summary>
        /// The model-name setters are empty, so assignments are ignored.
        /// </summary>
        [ValroLio.PulserSettingAttribute("ReceiverModelName", ValroLio.PulserPropertyRole.DIRECT)]
        public override string ReceiverModelName
        {
            get
            {
                return (m_strReceiverModel);
            }
            set
            {

            }
        }

        [ValroLio.PulserSettingAttribute("PulserModelName", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserModelNameSupported
        {
            get
            {
                return (true);
            }
        }
        [ValroLio.PulserSettingAttribute("PulserModelName", ValroLio.PulserPropertyRole.DIRECT)]
        public override string PulserModelName
        {
            get
            {
                return (m_strPulserModel);
            }
            set
            {

            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverSerialNum", ValroLio.PulserPropertyRole.DIRECT)]
        public override string ReceiverSerialNum
        {
            get
            {
                string strRetVal = string.Empty;

                strRetVal = m_strRcvrSerialNum;
                return (strRetVal);
            }
            set
            {
                // The length check runs before the factory-mode check, so a serial longer than
                // seven characters throws even when it would not be stored, and a null value fails
                // on Length. Outside factory mode a valid assignment is silently ignored.
                if (value.Length > 7) // Serial numbers are seven characters
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.OUT_OF_BOUNDS, string.Format("DPR650_JSRHidPulserReceiver.ReceiverSerialNum.Set: SN '{0}' has {1} chars but can only hold {2} chars", value, value.Length, 7));
                }

                if (m_bFactoryMode)
                {
                    m_strRcvrSerialNum = value;
                }
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverSerialNum", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverSerialNumSupported
        {
            get
            {
                return (true);
            }
        }

        [ValroLio.PulserSettingAttribute("PulserSerialNum", ValroLio.PulserPropertyRole.DIRECT)]
        public override string PulserSerialNum
        {
            get
            {
                string strRetVal = string.Empty;

                strRetVal = m_strRPSerialNum;
                return (strRetVal);
            }
            // Unlike the receiver serial, no length limit is checked here, and the value is stored
            // only in factory mode.
            set
            {
                if (m_bFactoryMode)
                {
                    m_strRPSerialNum = value;
                }
            }
        }

        [ValroLio.PulserSettingAttribute("PulserSerialNum", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserSerialNumSupported
        {
            get
            {
                return (true);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverHWRev", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverHWRevSupported
        {
            get
            {
                return (true);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverHWRev", ValroLio.PulserPropertyRole.DIRECT)]
        public override string ReceiverHWRev
        {
            get
            {
                return (m_strRcvrHWRev);
            }
            set
            {
                if (m_bFactoryMode)
                {
                    m_strRcvrHWRev = value;
                }
            }
        }

        [ValroLio.PulserSettingAttribute("PulserHWRev", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserHWRevSupported
        {
            get
            {
                return (true);
            }
        }

        [ValroLio.PulserSettingAttribute("PulserHWRev", ValroLio.PulserPropertyRole.DIRECT)]
        public override string PulserHWRev
        {
            get
            {
                string strRetVal = string.Empty;
                // Without a pulser the stored revision is withheld and an empty string is
                // returned.
                if (IsPulserPresent)
                {
                    strRetVal = m_strRPHWRev;
                }

                return (strRetVal);
            }
            set
            {
                if (m_bFactoryMode)
                {
                    m_strRPHWRev = value;
                }
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverFirmwareVer", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool ReceiverFirmwareVerSupported
        {
            get
            {
                return (false);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverFirmwareVer", ValroLio.PulserPropertyRole.DIRECT)]
        public override string ReceiverFirmwareVer
        {
            get
            {
                uint dwValue;
                string funcName = "ReceiverFirmwareVer";

                // query the device only until the version has been cached
                if (string.Empty == m_receiverFirmwareVersion)
                {
                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 22, true, 0, out dwValue);

                    if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                    }
                    ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  version:{1}.{2} ", funcName, ((dwValue) >> ((int)8)), ((dwValue) & 0xff)));
                    // The bits above the low byte form the major part and the low byte the minor
                    // part, so 0x0203 yields "2.3".
                    m_receiverFirmwareVersion = string.Format("{0}.{1}", ((dwValue) >> ((int)8)), ((dwValue) & 0xff));
                }
                return (m_receiverFirmwareVersion);
            }
        }

        [ValroLio.PulserSettingAttribute("PulserFirmwareVer", ValroLio.PulserPropertyRole.DIRECTSUPPORTED)]
        public override bool PulserFirmwareVerSupported
        {
            get
            {
                return (true);
            }
        }

        [ValroLio.PulserSettingAttribute("PulserFirmwareVer", ValroLio.PulserPropertyRole.DIRECT)]
        public override string PulserFirmwareVer
        {
            get
            {
                // Queried on every call with no caching. Without a pulser, dwValue stays 0 and the
                // result is "0.0".
                uint dwValue = 0;
                if (IsPulserPresent)
                {
                    string funcName = "PulserFirmwareVer";

                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 46, true, 0, out dwValue);

                    if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                    }
                    ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  version:{1}.{2} ", funcName, ((dwValue) >> 8), ((dwValue) & 0xff)));
                }

                return (string.Format("{0}.{1}", ((dwValue) >> ((int)8)), ((dwValue) & 0xff)));
            }
        }
        #endregion


        #region receiverPropsSet

        [ValroLio.PulserSettingAttribute("ReceiverMode", ValroLio.PulserPropertyRole.SPECIFICVALUESUPPORTED, IndexValue = (int)ValroLio.RECEIVER_MODE.BOTH)]
        public override bool ReceiverModeBothSupported
        {
            get
            {
                return (m_ReceiverModeBothSupported);
            }
        }

        [ValroLio.PulserSettingAttribute("ReceiverMode", ValroLio.PulserPropertyRole.DIRECT)]
        public override ValroLio.RECEIVER_MODE ReceiverMode
        {
            get
            {
                // Starts at 0 so that, without a pulser, the getter returns the RECEIVER_MODE
                // whose value is 0.
                uint dwValue = 0;

                if (IsPulserPresent)
                {
                    string funcName = "ReceiverMode";

                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 11, true, 0, out dwValue);

                    // A failed read is only left out of the log and is not thrown. The getter
                    // returns whatever the transaction left in dwValue.
                    if (result == ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        ValroLio.JSRDotNET_Logger.logstrSignificant("get " + funcName + " succeeded.  uint32: " + dwValue);
                    }
                }

                return ((ValroLio.RECEIVER_MODE)dwValue);
            }

            set
            {
                // Without a pulser the assignment is ignored and no error is raised.
                if (IsPulserPresent)
                {
                    uint dwValue = (uint)value;
                    uint prevValue;
                    string funcName = "ReceiverMode";

                    // testNewValueForEnumSetting gets 2 as its third argument and runs before the
                    // write.
                    testNewValueForEnumSetting(funcName, (int)value, 2);

                    ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 11, false, dwValue, out prevValue);

                    if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                    {
                        // A failed write returns with no exception and no status change, unlike
                        // the filter setters, which throw.
                        return;
                    }

                    ValroLio.JSRDotNET_Logger.logstrSignificant("set " + funcName + " succeeded.  uint32: " + prevValue);
                    // The status change re-reads ReceiverMode from the device, so it reports the
                    // mode the device now holds.
                    sendStatusChange("ReceiverMode", ReceiverMode, ValroLio.PulserPropertyDataType.ENUM);
                }
            }
        }
        #endregion

        #region LowPassFIlterImpl
        //
        // LowPassFilter
        //
        [ValroLio.PulserSettingAttribute("LowPassFilter", ValroLio.PulserPropertyRole.INDEXSUPPORTED)]
        public override bool LowPassFilterIndexSupported
        {
            get
            {
                return (m_LowPassFilterIndexSupported);
            }
        }

        [ValroLio.PulserSettingAttribute("LowPassFilter", ValroLio.PulserPropertyRole.INDEX)]
        public override int LowPassFilterIndex
        {
            get
            {
                // 1. Get the embedded select index, which may be out of order
                // 2. Convert the embedded index to the 'human' or 'gui' friendly index
                uint dwValue;
                int returnMe;
                string funcName = "LowPassFilter";
                // The device stores filter selections in its own order. m_arrLPFIndexRemap maps a
                // display index to the raw device index, and arrIndexOf reverses that mapping,
                // returning -1 when the raw value is not in the table.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 4, true, 0, out dwValue);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }

                returnMe = arrIndexOf(m_arrLPFIndexRemap, (int)dwValue);
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  Unmapped raw idx: {1}   Returning idx: {2}", funcName, dwValue, returnMe));

                return (returnMe);
            }

            set
            {
                // Convert the human index to the embedded select index before sending it
                testNewValueForIndexSetting("LowPassFilter", value);
                uint prevValue;

                string funcName = "LowPassFilter";

                // Validation must run first because value indexes the remap array directly. With a
                // remap of {2, 0, 1}, display index 0 sends raw 2, and a raw read of 0 comes back
                // as display index 1.
                uint dwValue = (uint)m_arrLPFIndexRemap[value];
                ValroLio.JSRDotNET_Logger.logstrSignificant("setting " + funcName + " to index: " + value + " Remapped to raw index: " + dwValue);

                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 4, false, dwValue, out prevValue);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }

                ValroLio.JSRDotNET_Logger.logstrSignificant("set " + funcName + " succeeded.  prev raw idx: " + prevValue);
                // Reading LowPassFilterIndex does a fresh device read, so the published index
                // reflects the device. If that read fails, it throws even though the write
                // succeeded.
                sendStatusChange("LowPassFilterIndex", LowPassFilterIndex, ValroLio.PulserPropertyDataType.INTEGER);
            }
        }

        [ValroLio.PulserSettingAttribute("LowPassFilter", ValroLio.PulserPropertyRole.INDEXMAX)]
        public override int LowPassFilterIndexMax
        {
            get
            {
                return (m_LowPassFilterIndexMax);
            }
        }

        [ValroLio.PulserSettingAttribute("LowPassFilter", ValroLio.PulserPropertyRole.INDEXVALUES, Units = ValroLio.PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public override double[] LowPassFilterValues
        {
            get
            {
                // Present the values in human order using the index remap
                double[] returnMe = new double[m_LowPassFilterValues.Length];
                // Entry i is the value at raw position m_arrLPFIndexRemap[i], so the list lines up
                // with the display indexes. The remap must be at least as long as the value table.
                for (int i = 0; i < m_LowPassFilterValues.Length; i++)
                {
                    returnMe[i] = (m_LowPassFilterValues[m_arrLPFIndexRemap[i]]);
                }
                return (returnMe);
            }
        }
        #endregion LowPassFilter

        #region HighPassFIlterImpl
        //
        // HighPassFilter
        //
        [ValroLio.PulserSettingAttribute("HighPassFilter", ValroLio.PulserPropertyRole.INDEXSUPPORTED)]
        public override bool HighPassFilterIndexSupported
        {
            get
            {
                return (m_HighPassFilterIndexSupported);
            }
        }

        [ValroLio.PulserSettingAttribute("HighPassFilter", ValroLio.PulserPropertyRole.INDEX)]
        public override int HighPassFilterIndex
        {
            get
            {
                // 1. Get the embedded select index, which may be out of order
                // 2. Convert the embedded index to the 'human' or 'gui' friendly index
                uint dwValue;
                int returnMe;
                string funcName = "HighPassFilter";

                // Uses the same remap scheme as the low-pass filter, with selector 3 and
                // m_arrHPFIndexRemap.
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 3, true, 0, out dwValue);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }

                returnMe = arrIndexOf(m_arrHPFIndexRemap, (int)dwValue);
                ValroLio.JSRDotNET_Logger.logstrSignificant(string.Format("get {0} succeeded.  Unmapped raw idx: {1}   Returning idx: {2}", funcName, dwValue, returnMe));

                return (returnMe);
            }

            set
            {
                testNewValueForIndexSetting("HighPassFilter", value);
                uint prevValue;

                string funcName = "HighPassFilter";

                uint dwValue = (uint)m_arrHPFIndexRemap[value];
                ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT result = m_parentUsbDevice.do_GetSetInt_transaction(m_prId.PulserReceiverIndex == 0, 3, false, dwValue, out prevValue);

                // This log line runs after the transaction but before the result is checked, so it
                // appears even when the write failed.
                ValroLio.JSRDotNET_Logger.logstrSignificant("setting " + funcName + " to index: " + value + " Remapped to raw index: " + dwValue);

                if (result != ZALRAVEXDotNET_Dpr650.TRANSACTIONRESULT.SUCCESS)
                {
                    throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.READ_FAILED, "Error reading " + funcName + " failure: " + result.ToString());
                }

                ValroLio.JSRDotNET_Logger.logstrSignificant("set " + funcName + " succeeded.  prev Raw idx: " + prevValue);

                // Re-reads through the getter, as the low-pass setter does, so a failing read
                // throws after a successful write.
                sendStatusChange("HighPassFilterIndex", HighPassFilterIndex, ValroLio.PulserPropertyDataType.INTEGER);
            }
        }

        [ValroLio.PulserSettingAttribute("HighPassFilter", ValroLio.PulserPropertyRole.INDEXMAX)]
        public override int HighPassFilterIndexMax
        {
            get
            {
                return (m_HighPassFilterIndexMax);
            }
        }

        [ValroLio.PulserSettingAttribute("HighPassFilter", ValroLio.PulserPropertyRole.INDEXVALUES, Units = ValroLio.PROPERTY_UNITS.UNIT_MEGAHERTZ)]
        public override double[] HighPassFilterValues
        {
            get
            {
                // Present the values in human order using the index remap
                double[] returnMe = new double[m_HighPassFilterValues.Length];
                for (int i = 0; i < m_HighPassFilterValues.Length; i++)
                {
                    // Reorders the raw value table into display order through m_arrHPFIndexRemap.
                    returnMe[i] = (m_HighPassFilterValues[m_arrHPFIndexRemap[i]]);
                }
                return (returnMe);
            }
        }
        #endregion HighPassFilter

        #region SupportInternals

        /// <summary>
        /// Linear search that returns the position of the first element equal to idx, or -1 when
        /// none matches. With duplicate entries the earliest one wins.
        /// </summary>
        private static int arrIndexOf(int[] arr, int idx)
        {
            int iLen = arr.Length;
            int indexFound = -1;

            for (int idx2 = 0; idx2 < iLen; idx2++)
            {
                if (arr[idx2] == idx)
                {
                    indexFound = idx2;
                    break;
                }
            }
            return (indexFound);
        }
        #endregion SupportIterals
    }

}
