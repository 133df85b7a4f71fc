/*
 * Names one pulser receiver by its instrument identity and index, and compares equal to identities
 * or strings.
 */
using System;

namespace ValroLio
{
    public interface IPulserReceiverIdentity : IEquatable<IPulserReceiverIdentity>, IEquatable<String>
    {
        IInstrumentIdentity InstrumentId
        {
            get;
        }

        int PulserReceiverIndex
        {
            get;
        }

        String GetDescription();

        string ToString();
    }
}
