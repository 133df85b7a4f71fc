/*
 * Identifies one pulser-receiver channel as an instrument identity plus a channel index, and gives
 * it value equality. Equality compares model name, serial number and index only, so the port and
 * plugin passed to the constructors play no part in it. The == and != operators handle reference
 * identity and nulls first, then defer to Equals. Comparing with a string matches against the
 * ToString text.
 */
using System;

namespace ValroLio 
{
    public class PulserReceiverIdentity : IPulserReceiverIdentity, IEquatable<IPulserReceiverIdentity>, IEquatable<string>, IEquatable<PulserReceiverIdentity>
    {
        public IInstrumentIdentity InstrumentId { get; private set; }
        public int PulserReceiverIndex { get; private set; }

        public string GetDescription()
        {
            // Produces the instrument description, then " CHAN# ", then the index. For index 3 the
            // text ends in " CHAN# 3".
            return InstrumentId.GetDescription() + " CHAN# " + PulserReceiverIndex;

        }

        public override string ToString()
        {
            // Equals(string) compares against exactly this text, so changing this format changes
            // string equality.
            return InstrumentId.ToString() + " CHAN# " + PulserReceiverIndex;

        }

        public PulserReceiverIdentity(IInstrumentIdentity id, int prIdx)
        {
            this.InstrumentId = id;
            this.PulserReceiverIndex = prIdx;
        }

        public PulserReceiverIdentity(string modelName, string serialNum, int prIdx, string strPlugin = "")
        {
            // The port is passed as empty. Because equality ignores the port, this identity equals
            // one built with a port when the model, serial and index match.
            this.InstrumentId = new InstrumentIdentity(modelName, serialNum, "", strPlugin);
            this.PulserReceiverIndex = prIdx;
        }

        public PulserReceiverIdentity(string modelName, string serialNum, string port, int prIdx, string strPlugin = "")
        {
            this.InstrumentId = new InstrumentIdentity(modelName, serialNum, port, strPlugin);
            this.PulserReceiverIndex = prIdx;
        }

        /////////////// Comparison operators ////////////////
        public static bool operator ==(PulserReceiverIdentity x, PulserReceiverIdentity y)
        {
            // The cast selects the interface overload below. Without it, this operator would call
            // itself.
            return x == (IPulserReceiverIdentity)y;
        }

        public static bool operator ==(PulserReceiverIdentity x, IPulserReceiverIdentity y)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(x, y))
                return true;

            // If one is null, but not both, return false.
            if (System.Object.ReferenceEquals(x, null))
                return false;
            if (System.Object.ReferenceEquals(y, null))
                return false;

            // Return true if the fields match:
            return x.Equals(y);
        }

        public static bool operator !=(PulserReceiverIdentity x, IPulserReceiverIdentity y)
        {
            return !(x == y);
        }

        public static bool operator !=(PulserReceiverIdentity x, PulserReceiverIdentity y)
        {
            return !(x == (IPulserReceiverIdentity)y);
        }

        public override int GetHashCode()
        {
            return InstrumentId.GetHashCode() ^ PulserReceiverIndex.GetHashCode();
        }

        public bool Equals(IPulserReceiverIdentity Id)
        {
            bool rVal = false;
            // A null argument, or one with no instrument identity, compares unequal instead of
            // throwing. This instance's own InstrumentId is dereferenced without a check.
            if (null != Id && null != Id.InstrumentId)
            {
                rVal = (InstrumentId.ModelName == Id.InstrumentId.ModelName) && (InstrumentId.SerialNum == Id.InstrumentId.SerialNum) && (PulserReceiverIndex == Id.PulserReceiverIndex);
            }
            return rVal;
        }

        public bool Equals(PulserReceiverIdentity Id)
        {
            bool rVal = false;
            if (null != Id && null != Id.InstrumentId)
            {
                rVal = (InstrumentId.ModelName == Id.InstrumentId.ModelName) && (InstrumentId.SerialNum == Id.InstrumentId.SerialNum) && (PulserReceiverIndex == Id.PulserReceiverIndex);
            }
            return rVal;
        }

        public override bool Equals(object obj)
        {
            // Objects that do not implement the interface become null here and so compare false.
            return Equals(obj as IPulserReceiverIdentity);
        }

        public virtual bool Equals(string s)
        {
            bool rVal = false;
            if (null != s)
            {
                // Only the exact ToString text matches, so case and the instrument's own string
                // form both matter.
                rVal = (s == ToString());             
            }
            return rVal;
        }
    }
}
