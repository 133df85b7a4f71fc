using System;

namespace ValroLio
{
    /// <summary>
    /// Utility class used for mapping human readable text to enum values and visa versa.
    /// </summary>
    static public class EnumXlator
    {
        /// <summary>
        /// Dispatches by runtime enum type. Unknown types, including null, give "???" instead of an
        /// exception.
        /// </summary>
        static public string GetEnumText(object enumVal)
        {
            if (enumVal is PULSER_IMPEDANCE)
                return GetPulserImpedanceText((PULSER_IMPEDANCE)enumVal);
            else if (enumVal is RECEIVER_MODE)
                return GetReceiverModeText((RECEIVER_MODE)enumVal);
            else if (enumVal is TRIGGER_SOURCE)
                return GetTriggerSourceText((TRIGGER_SOURCE)enumVal);
            else if (enumVal is TRIGGER_IMPEDANCE)
                return GetTriggerImpedanceText((TRIGGER_IMPEDANCE)enumVal);
            else if (enumVal is TRIGGER_POLARITY)
                return GetTriggerPolarityText((TRIGGER_POLARITY)enumVal);
            else
                return "???";
        }

        /// <summary>
        /// Array of &lt;<see cref="PULSER_IMPEDANCE" />, Impedance Text&gt; items.
        /// </summary>
        static public ValueString<PULSER_IMPEDANCE>[] PulserImpedanceText =
                        { new ValueString<PULSER_IMPEDANCE>(PULSER_IMPEDANCE.LOW_Z, "Low Z"),
                          new ValueString<PULSER_IMPEDANCE>(PULSER_IMPEDANCE.HIGH_Z, "High Z")};
        
        /// <summary>
        /// Gets the text associated with the <see cref="PULSER_IMPEDANCE"/> enum value.
        /// </summary>
        /// <param name="enumVal">The value to map to text.</param>
        /// <returns>A string representation of the enum value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid string.</exception>
        static public string GetPulserImpedanceText(PULSER_IMPEDANCE enumVal)
        {
            // The first try assumes the table is ordered so that entry i holds the enum value i.
            // That gives a direct lookup.
            var enumIdx = (int)enumVal;
            // Values outside 0..Length-1 skip the scan entirely and throw. So a valid enum whose
            // number is beyond the table size is rejected even if a table entry holds it.
            if ((enumIdx >= 0) && (enumIdx < PulserImpedanceText.Length))
            {
                if (PulserImpedanceText[enumIdx].Value == enumVal)
                    return PulserImpedanceText[enumIdx];
                else
                {
                    // Ordering mismatch is only logged. The linear scan below still finds the
                    // entry.
                    Console.WriteLine($"::INFO:: GetPulserImpedanceText: PULSER_IMPEDANCE list is out of order");
                    for (int i = 0; i < PulserImpedanceText.Length; i++)
                    {
                        if (PulserImpedanceText[i].Value == enumVal)
                            return PulserImpedanceText[i];
                    }
                }
            }

            throw new ArgumentException($"GetPulserImpedanceText: Invalid value: {enumVal}");
        }

        /// <summary>
        /// Gets the <see cref="PULSER_IMPEDANCE"/> enum value associated with the text.
        /// </summary>
        /// <param name="enumTxt">The value to map to enum type.</param>
        /// <returns>The <see cref="PULSER_IMPEDANCE"/> value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid enum.</exception>
        static public PULSER_IMPEDANCE GetPulserImpedanceVal(string enumTxt)
        {
            // Exact, case-sensitive match on Text via the string conversion. A null enumTxt
            // matches nothing and throws.
            for (int x = 0; x < PulserImpedanceText.Length; x++)
            {
                if (enumTxt == PulserImpedanceText[x])
                    return PulserImpedanceText[x].Value;
            }
            throw new ArgumentException("Unknown PULSER_IMPEDANCE enum text: " + enumTxt);
        }

        /// <summary>
        /// Array of &lt;<see cref="RECEIVER_MODE" />, Mode Text&gt; items.
        /// </summary>
        static public ValueString<RECEIVER_MODE>[] ReceiverModeText =
                        { new ValueString<RECEIVER_MODE>(RECEIVER_MODE.ECHO, "Echo"),
                          new ValueString<RECEIVER_MODE>(RECEIVER_MODE.THRU, "Through"),
                          new ValueString<RECEIVER_MODE>(RECEIVER_MODE.BOTH, "Both")};

        /// <summary>
        /// Gets the text associated with the <see cref="RECEIVER_MODE"/> enum value.
        /// </summary>
        /// <param name="enumVal">The value to map to text.</param>
        /// <returns>A string representation of the enum value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid string.</exception>
        static public string GetReceiverModeText(RECEIVER_MODE enumVal)
        {
            // Same ordered-table lookup as GetPulserImpedanceText. ReceiverModeText must stay in
            // enum order, with ECHO at 0, for the direct hit.
            var enumIdx = (int)enumVal;
            if ((enumIdx >= 0) && (enumIdx < ReceiverModeText.Length))
            {
                if (ReceiverModeText[enumIdx].Value == enumVal)
                    return ReceiverModeText[enumIdx];
                else
                {
                    Console.WriteLine($"::INFO:: GetReceiverModeText: RECEIVER_MODE list is out of order");
                    for (int i = 0; i < ReceiverModeText.Length; i++)
                    {
                        if (ReceiverModeText[i].Value == enumVal)
                            return ReceiverModeText[i];
                    }
                }
            }

            throw new ArgumentException($"GetReceiverModeText: Invalid value: {enumVal}");
        }

        /// <summary>
        /// Gets the <see cref="RECEIVER_MODE"/> enum value associated with the text.
        /// </summary>
        /// <param name="enumTxt">The value to map to enum type.</param>
        /// <returns>The <see cref="RECEIVER_MODE"/> value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid enum.</exception>
        static public RECEIVER_MODE GetReceiverModeVal(string enumTxt)
        {
            // Text must match exactly, for example "Through" and not "Thru".
            for (int x = 0; x < ReceiverModeText.Length; x++)
            {
                if (enumTxt == ReceiverModeText[x])
                    return ReceiverModeText[x].Value;
            }
            throw new ArgumentException("Unknown RECEIVER_MODE enum text: " + enumTxt);
        }

        /// <summary>
        /// Array of &lt;<see cref="TRIGGER_SOURCE" />, SOrce Text&gt; items.
        /// </summary>
        static public ValueString<TRIGGER_SOURCE>[] TriggerSourceText =
                    { new ValueString<TRIGGER_SOURCE>(TRIGGER_SOURCE.EXTERNAL, "External"),
                      new ValueString<TRIGGER_SOURCE>(TRIGGER_SOURCE.INTERNAL, "Internal"),
                      new ValueString<TRIGGER_SOURCE>(TRIGGER_SOURCE.SLAVE, "Synchronize"),
                    };

        /// <summary>
        /// Gets the text associated with the <see cref="TRIGGER_SOURCE"/> enum value.
        /// </summary>
        /// <param name="enumVal">The value to map to text.</param>
        /// <returns>A string representation of the enum value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid string.</exception>
        static public string GetTriggerSourceText(TRIGGER_SOURCE enumVal)
        {
            // Same ordered-table lookup as the others. SLAVE maps to the text "Synchronize".
            var enumIdx = (int)enumVal;
            if ((enumIdx >= 0) && (enumIdx < TriggerSourceText.Length))
            {
                if (TriggerSourceText[enumIdx].Value == enumVal)
                    return TriggerSourceText[enumIdx];
                else
                {
                    Console.WriteLine($"::INFO:: GetTriggerSourceText: TRIGGER_SOURCE list is out of order");
                    for (int i = 0; i < TriggerSourceText.Length; i++)
                    {
                        if (TriggerSourceText[i].Value == enumVal)
                            return TriggerSourceText[i];
                    }
                }
            }

            throw new ArgumentException($"GetTriggerSourceText: Invalid value: {enumVal}");
        }

        /// <summary>
        /// Gets the <see cref="TRIGGER_SOURCE"/> enum value associated with the text.
        /// </summary>
        /// <param name="enumTxt">The value to map to enum type.</param>
        /// <returns>The <see cref="TRIGGER_SOURCE"/> value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid enum.</exception>
        static public TRIGGER_SOURCE GetTriggerSourceVal(string enumTxt)
        {
            // The name shown for SLAVE is "Synchronize", so "Slave" is rejected with an exception.
            for (int x = 0; x < TriggerSourceText.Length; x++)
            {
                if (enumTxt == TriggerSourceText[x])
                    return TriggerSourceText[x].Value;
            }
            throw new ArgumentException("Unknown TRIGGER_SOURCE enum text: " + enumTxt);
        }

        /// <summary>
        /// Array of &lt;<see cref="TRIGGER_IMPEDANCE" />, Mode Text&gt; items.
        /// </summary>
        static public ValueString<TRIGGER_IMPEDANCE>[] TriggerImpedanceText =
                    { new ValueString<TRIGGER_IMPEDANCE>(TRIGGER_IMPEDANCE.LOW_Z, "50 Ohms"),
                      new ValueString<TRIGGER_IMPEDANCE>(TRIGGER_IMPEDANCE.HIGH_Z, "High Z"),
                    };

        /// <summary>
        /// Gets the text associated with the <see cref="TRIGGER_IMPEDANCE"/> enum value.
        /// </summary>
        /// <param name="enumVal">The value to map to text.</param>
        /// <returns>A string representation of the enum value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid string.</exception>
        static public string GetTriggerImpedanceText(TRIGGER_IMPEDANCE enumVal)
        {
            // Same ordered-table lookup as the others, depending on the table order matching the
            // enum numbers.
            var enumIdx = (int)enumVal;
            if ((enumIdx >= 0) && (enumIdx < TriggerImpedanceText.Length))
            {
                if (TriggerImpedanceText[enumIdx].Value == enumVal)
                    return TriggerImpedanceText[enumIdx];
                else
                {
                    Console.WriteLine($"::INFO:: GetTriggerImpedanceText: TRIGGER_IMPEDANCE list is out of order");
                    for (int i = 0; i < TriggerImpedanceText.Length; i++)
                    {
                        if (TriggerImpedanceText[i].Value == enumVal)
                            return TriggerImpedanceText[i];
                    }
                }
            }

            throw new ArgumentException($"GetTriggerImpedanceText: Invalid value: {enumVal}");
        }

        /// <summary>
        /// Gets the <see cref="TRIGGER_IMPEDANCE"/> enum value associated with the text.
        /// </summary>
        /// <param name="enumTxt">The value to map to enum type.</param>
        /// <returns>The <see cref="TRIGGER_IMPEDANCE"/> value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid enum.</exception>
        static public TRIGGER_IMPEDANCE GetTriggerImpedanceVal(string enumTxt)
        {
            for (int x = 0; x < TriggerImpedanceText.Length; x++)
            {
                if (enumTxt == TriggerImpedanceText[x])
                    return TriggerImpedanceText[x].Value;
            }
            throw new ArgumentException("Unknown TRIGGER_IMPEDANCE enum text: " + enumTxt);
        }

        /// <summary>
        /// Array of &lt;<see cref="TRIGGER_POLARITY" />, Polarity Text&gt; items.
        /// </summary>
        static public ValueString<TRIGGER_POLARITY>[] TriggerPolarityText =
                    { new ValueString<TRIGGER_POLARITY>(TRIGGER_POLARITY.RISING, "Rising"),
                      new ValueString<TRIGGER_POLARITY>(TRIGGER_POLARITY.FALLING, "Falling"),
                    };

        /// <summary>
        /// Gets the text associated with the <see cref="TRIGGER_POLARITY"/> enum value.
        /// </summary>
        /// <param name="enumVal">The value to map to text.</param>
        /// <returns>A string representation of the enum value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid string.</exception>
        static public string GetTriggerPolarityText (TRIGGER_POLARITY enumVal)
        {
            // Same ordered-table lookup, with RISING expected at index 0.
            var enumIdx = (int)enumVal;
            if ((enumIdx >= 0) && (enumIdx < TriggerPolarityText.Length))
            {
                if (TriggerPolarityText[enumIdx].Value == enumVal)
                    return TriggerPolarityText[enumIdx];
                else
                {
                    Console.WriteLine($"::INFO:: GetTriggerPolarityText: TRIGGER_POLARITY list is out of order");
                    for (int i = 0; i < TriggerPolarityText.Length; i++)
                    {
                        if (TriggerPolarityText[i].Value == enumVal)
                            return TriggerPolarityText[i];
                    }
                }
            }

            throw new ArgumentException($"GetTriggerPolarityText: Invalid value: {enumVal}");
        }

        /// <summary>
        /// Gets the <see cref="TRIGGER_POLARITY"/> enum value associated with the text.
        /// </summary>
        /// <param name="enumTxt">The value to map to enum type.</param>
        /// <returns>The <see cref="TRIGGER_POLARITY"/> value.</returns>
        /// <exception cref="ArgumentException">If the value doesn't map to a valid enum.</exception>
        static public TRIGGER_POLARITY GetTriggerPolarityVal(string enumTxt)
        {
            // Exact, case-sensitive match against "Rising" or "Falling". Anything else throws
            // ArgumentException.
            for (int x = 0; x < TriggerPolarityText.Length; x++)
            {
                if (enumTxt == TriggerPolarityText[x])
                    return TriggerPolarityText[x].Value;
            }
            throw new ArgumentException("Unknown TRIGGER_POLARITY enum text: " + enumTxt);
        }

    }
}
