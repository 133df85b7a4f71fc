/*
 * Represents an instrument by model name and serial number, with port and plugin name carried as
 * extra data. The constructors turn null or whitespace-only arguments into empty strings, so no
 * property starts out null. Every equality path (the operators, the three Equals overloads and the
 * object override) compares only ModelName and SerialNum, and GetHashCode mixes just those two.
 * Identities that differ only by port or plugin therefore count as equal.
 */
using System;
namespace ValroLio
{
    public class InstrumentIdentity : IInstrumentIdentity, IEquatable<IInstrumentIdentity>, IEquatable<string>,IEquatable<InstrumentIdentity>
    {
        /// <summary>
        /// Example: ("M1", "  ", null) gives ModelName "M1", SerialNum "" and Port "" rather than
        /// whitespace or null.
        /// </summary>
        public InstrumentIdentity(string modelName, string serialNum, string strPort ="" , string strPlugin="")
        {
            ModelName = string.IsNullOrWhiteSpace(modelName) ? string.Empty : modelName;
            SerialNum = string.IsNullOrWhiteSpace(serialNum) ? string.Empty : serialNum;
            Port = string.IsNullOrWhiteSpace(strPort) ? string.Empty : strPort;
            PluginName = string.IsNullOrWhiteSpace(strPlugin) ? string.Empty : strPlugin;
        }
        public InstrumentIdentity()
        {
            ModelName = string.Empty;
            SerialNum = string.Empty;
            Port = string.Empty;
            PluginName = string.Empty;
        }
        #region Properties

        public string ModelName  { get; protected set; }

        public string SerialNum  { get; protected set; }

        public virtual string Port  { get; protected set; }

        public virtual  string PluginName  { get; protected set; }
        #endregion
        #region operators 
        public static bool operator==(InstrumentIdentity x, InstrumentIdentity y)
        {
            // Casting y to the interface routes the call to the overload below, which holds the
            // null checks.
            return x == ((IInstrumentIdentity)y);
        }
        public static bool operator==( InstrumentIdentity x, IInstrumentIdentity y)
        {
            // Two nulls, or the same object twice, count as equal; one null alone does not.
            if(Object.ReferenceEquals(x, y))
            {
                return true;
            }
            if (Object.ReferenceEquals(x, null))
            {
                return false;
            }
            if (Object.ReferenceEquals(y, null))
            {
                return false;
            }
            return x.Equals(y) ;
        }

        public static bool operator !=(InstrumentIdentity x, IInstrumentIdentity y)
        {
            return (!(x == y));
        }
        public static bool operator !=(InstrumentIdentity x, InstrumentIdentity y)
        {
            return (!(x == (IInstrumentIdentity)y));
        }

        /// <summary>
        /// Built from the same two fields Equals compares, so equal identities get equal hashes;
        /// "M1"/"7" on COM3 and "M1"/"7" on COM4 hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ModelName.GetHashCode() ^ SerialNum.GetHashCode();
        }
        public string GetDescription()
        {
            return ModelName + " SN: " + SerialNum + " (" + Port + ")";
        }

        /// <summary>
        /// Equals(string) matches against this text, so changing the format changes which strings
        /// compare equal.
        /// </summary>
        public override string ToString()
        {
            return ModelName + " SN: " + SerialNum;
        }
        #endregion
        #region IEquitable<> Interface
        public bool Equals(IInstrumentIdentity Id)
        {
            bool Equal = false;
            if (Id != null)
            {
                Equal = (this.ModelName == Id.ModelName) && (this.SerialNum == Id.SerialNum);
            }
            return Equal;
        }

        public bool Equals(InstrumentIdentity Id)
        {
            bool Equal = false;
            // Goes through the != operator, which treats a null Id as unequal before any property
            // is read.
            if ((InstrumentIdentity)null != Id)
            {
                Equal = (this.ModelName == Id.ModelName) && (this.SerialNum == Id.SerialNum);
            }
            return Equal;
        }
        #endregion

        #region Object method overrides
        public override bool Equals(object obj)
        {
            // A non-null object that is not an IInstrumentIdentity becomes null here and so
            // compares unequal.
            return this.Equals(obj as IInstrumentIdentity);
        }
        public virtual bool Equals(string s )
        {
            bool Equal = false;
            if (s != null)
            {
                // Example: an identity with model "M1" and serial "7" equals only the string "M1
                // SN: 7"; the port plays no part.
                Equal = (s == ToString());
            }            
            return Equal;
        }
        #endregion
    }
}
