using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UsbPrSimple
{
    /// <summary>
    /// Meta-data describing a single API-controllable property for a unit
    /// (e.g., "Amplifier Gain", or "Temperature Sensor", or "Operating mode" for a device)
    /// </summary>
    public class APIProperty
    {
        /// <summary>
        /// Describes whether this property is a "Datablock", which means it is either
        /// 
        ///	(1) Intrinsically too large to pass over the USB serial interface (e.g., it might
        ///	    represent a list of Trace Viewer colors in one property)
        ///	(2) Too large to fit in the existing USB i/o supported by our existing USB
        ///	    interface chips (1-128 bytes)
        ///	(3) An entire file (e.g., a bitfile to download to an FPGA for custom
        ///	    Functionality, or an executable to upgrade the embedded code of a PIC)
        ///	    which will likely require its own special handling consistent with
        /// the underlying device firmware in use on the USBPR board
        ///	    device distributed with this software, except to provide a special
        ///	    bitfile to that device to cause it to recognize many product-specific
        ///	    low-level and possibly timing-critical operations to that device
        ///	    
        ///	usually the setting of that entire entire property datablock will cause
        ///	some completion activity to occur when the entire contents are set, for
        ///	example a firmware upgrade might cause the PIC to be told to factory_default
        ///	itself, or to refresh all its properties to default status.
        /// </summary>
        public enum ATTRBITS
        {
            /// <summary>
            /// Specifies whether the design of this API intended for this particular property
            /// to consist of a small (e.g., 128 byte) data structure that is "Datablocked" 
            /// to it's own FPGA register bank in a packet-streaming encapsulation facility.
            /// These datablock properties are NOT part of the network command packets, but
            /// rather they are part of a secondary serial command protocol in which 128 bytes
            /// are transferred from the PC to the ZALRAVEX USB board, and waits (indefinitely) until
            /// ready to transmit or receive another 128 bytes until it is dequeued by the API
            /// command
            /// </summary>
            IsDatablock = 1 << 9, // = 512
            /// <summary>
            /// Specifies that this property is a hardware interface of some kind, whether this
            /// is a data structure that is required for network communication, or just to turn
            /// on the botton, the call still needs to be made on the hardware interface using
            /// these properties descriptors, because they encode information such that the
            /// generic UsbPrSimple() object, when passed an arry of these descriptors, knows what
            /// structures of bits on what FPGAs to change within the library, in order
            /// to effect the command requested by the user)
            /// </summary>
            IsHardware = 1 << 14, // = 16384
        }

        /// <summary>
        /// Both tables are built lazily on first access with no locking, so two threads reading the
        /// properties for the first time can each build and assign their own instance; the last
        /// assignment wins.
        /// </summary>
        private static Dictionary<int, APIProperty> g_dictDefaultAPIProps;
        private static APIProperty g_defaultAPIProp;

        /// <summary>
        /// Returns a default APIProperty, in case the real one isn't found for any particular
        /// ID.
        /// </summary>
        public static APIProperty DefaultAPIProperty
        {
            get
            {
                if (null == g_defaultAPIProp)
                { 
                    // Built with element type 3 (INT32), one element, zero limits, no hardware
                    // flag and a single default of 0. Callers can use it for an unknown ID without
                    // a null check.
                    g_defaultAPIProp = new APIProperty(
                        0,
                        "",
                        "",
                        0,
                        3, // INT32
                        1,
                        0.0d,
                        0.0d,
                        false,
                        0);
                }

                // The same shared instance is always returned, so changing its fields changes the
                // fallback for every caller that gets it afterwards.
                return g_defaultAPIProp;
            }
        }

        /// <summary>
        /// Return table that can be passed as an "initial" argument to JSR_Simple,
        /// to get a base USB ZALRAVEX object with which a call can be made to obtain initial
        /// hardware configurations and display strings
        /// </summary>
        public static Dictionary<int, APIProperty> DefaultAPIProperties
        {
            get
            {
                // The common list is filled before the USB_H list. If both add the same ID, the
                // second call decides whether that is an error or an overwrite, so keep this
                // order.
                if (g_dictDefaultAPIProps == null)
                {
                    g_dictDefaultAPIProps = new Dictionary<int, APIProperty>();
                    JSR_Simple.initPropertyListsCommon(g_dictDefaultAPIProps);
                    JSR_Simple.initPropertyListsUSB_H(g_dictDefaultAPIProps);
                }

                // The cached dictionary itself is returned, not a copy, so entries added or
                // removed by a caller remain in the shared default table.
                return g_dictDefaultAPIProps;
            }
        }

        #region INSTANCE_METHODS
        /// <summary>
        /// ID of this particular property
        /// </summary>
        /// 
        private int m_propertyID;
        public int PropID
        {
            get { return m_propertyID; }
            set { m_propertyID = value; }
        }

        /// <summary>
        /// Display text for this property label in the user interface
        /// </summary>
        private string m_displayText;
        public string DisplayText
        {
            get { return m_displayText; }
            set { m_displayText = value; }
        }

        /// <summary>
        /// Variable name for this property, the same as the API variable name,
        /// if it is documented as one.
        /// </summary>
        private string m_name;
        public string Name
        {
            get			{  return m_name;	        }
            set			{  m_name = value;	        }
        }

        /// <summary>
        /// Bit field attributes of this property
        /// </summary>
        private int m_attribs;
        /// <summary>
        /// Holds ATTRBITS flags such as IsDatablock (512) and IsHardware (16384), together with any
        /// other bits the caller passes in. The constructors only ever add IsHardware and never
        /// clear a bit.
        /// </summary>
        public int Attribs
        {
            get { return m_attribs; }
            set { m_attribs = value; }
        }

        /// <summary>
        /// Attributes of this property (UI element table type [e.g., double or integer]
        /// hardware only property, FpgaRegMapping, FpgaBitfield, FpgaScaling, etc.)
        /// </summary>
        private int m_elementType;
        /// <summary>
        /// The codes used in this class are 1 for double, 2 for string and 3 for INT32. The
        /// constructor overload chosen does not check this field, so it can disagree with the array
        /// that actually holds the defaults.
        /// </summary>
        public int ElementType
        {
            get			{  return m_elementType;	  }
            set			{  m_elementType = value;	  }
        }

        /// <summary>
        /// Number of elements supported by this attribute
        /// </summary>
        private int m_elementCount;
        public int ElementCount
        {
            get			{  return m_elementCount;	  }
            set			{  m_elementCount = value;	  }
        }

        /// <summary>
        /// FloatingPoint Upper and lower permissive bound for floats
        ///	defined in this property. Only one per property is allowed
        ///	in the current state of this specification.
        /// </summary>
        private double m_limitHi;
        public double LimitHi
        {
            get { return m_limitHi; }
            set { m_limitHi = value; }
        }
        private double m_limitLo;
        public double LimitLo
        {
            get { return m_limitLo; }
            set { m_limitLo = value; }
        }

        /// <summary>
        /// In case this property description refers specifically to a single
        /// hardware FPGA or PIC control, the register to be mapped
        /// </summary>
        private byte m_fpgaReg;
        public byte FpgaReg
        {
            get { return m_fpgaReg; }
            set { m_fpgaReg = value; }
        }

        /// <summary>
        /// Bitfield start within this register if the register is to be
        /// partially controlled
        /// </summary>
        private byte m_bitFieldStart;
        public byte BitFieldStart
        {
            get { return m_bitFieldStart; }
            set { m_bitFieldStart = value; }
        }

        /// <summary>
        /// Bitfield length if this value will only control a portion of
        /// the specified fpga register
        /// </summary>
        private byte m_bitFieldLen;
        public byte BitFieldLen
        {
            get { return m_bitFieldLen; }
            set { m_bitFieldLen = value; }
        }

        /// <summary>
        /// For FPGA linear multiplier to project to hardware,
        /// multiply hardware value by this amount before sending value
        /// to the hardware interface.
        /// </summary>
        private sbyte m_fpgaMultiplier;
        /// <summary>
        /// This is a signed byte, so the multiplier is limited to -128..127. Every constructor that
        /// is not given register mapping sets it to 1 so that the scaling has no effect, and 0
        /// would wipe the value.
        /// </summary>
        public sbyte FpgaMultiplier
        {
            get { return m_fpgaMultiplier; }
            set { m_fpgaMultiplier = value; }
        }

        /// <summary>
        /// For FPGA linear offset to project to hardware, add 
        /// this amount before sending value to the hardware interface.
        /// </summary>
        private sbyte m_fpgaOffset;
        /// <summary>
        /// This is a signed byte, so the offset is limited to -128..127. It defaults to 0.
        /// </summary>
        public sbyte FpgaOffset
        {
            get { return m_fpgaOffset; }
            set { m_fpgaOffset = value; }
        }

        private string[] m_stringValues;
        public string[] StringValues
        {
            get { return m_stringValues; }
            set { m_stringValues = value; }
        }
        private int[] m_intValues;
        public int[] Int32Values
        {
            get { return m_intValues; }
            set { m_intValues = value; }
        }
        private double[] m_doubleValues;
        public double[] DoubleValues
        {
            get { return m_doubleValues; }
            set { m_doubleValues = value; }
        }
        #endregion

        #region ADDITIONAL_PROPERTIES
        /// <summary>
        /// This is derived from Attribs and is not serialized, so after a JSON round trip it
        /// depends only on the restored Attribs bits.
        /// </summary>
        [JsonIgnore]
        public bool IsHardware
        {
            // True when bit 14 (16384) is set in Attribs, whatever the other bits are.
            get { return !(0 == (m_attribs & (int)APIProperty.ATTRBITS.IsHardware)); }
        }

        [JsonIgnore]
        public bool IsInt32
        {
            // These three checks compare ElementType against the codes 3, 1 and 2. A different
            // code makes all of them return false.
            get { return 3 == m_elementType; } // INT32
        }

        [JsonIgnore]
        public bool isDouble
        {
            get { return 1 == m_elementType; } // DOUBLE
        }

        [JsonIgnore]
        public bool isString
        {
            get { return 2 == m_elementType; } // STRING
        }
        #endregion

        #region CTORS
        /// <summary>
        /// Int32, without Fpga eeprom precalc field
        /// </summary>
        /// 
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, int[] defaultValues)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            // bHardware can only set the IsHardware bit. If the bit is already in attribs, passing
            // false leaves it set.
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;

            // The caller's array is stored by reference, not copied, so later changes to that
            // array change this property's defaults. The other value arrays get one-element
            // placeholders so that reading index 0 never throws.
            m_intValues = defaultValues;
            m_doubleValues = new double[1];
            m_stringValues = new string[1] { "" };
        }

        /// <summary>
        /// Int32, with Fpga eeprom precalc field
        /// </summary>
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, int[] defaultValues,
            byte fpgaReg, byte bitFieldLen, byte bitFieldStart, sbyte fpgaMultiplier, sbyte fpgaOffset)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            // A nonzero register number marks the property as hardware even when bHardware is
            // false. Register 0 cannot cause this by itself.
            if (fpgaReg != 0 || bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            m_fpgaReg = fpgaReg;
            m_bitFieldLen = bitFieldLen;
            m_bitFieldStart = bitFieldStart;
            m_fpgaMultiplier = fpgaMultiplier;
            m_fpgaOffset = fpgaOffset;

            m_intValues = defaultValues;
            m_doubleValues = new double[1];
            m_stringValues = new string[1] { "" };
        }

        // Convenient constructor that does not require an array for default values
        // if the value is only single valued.
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, int defaultValue)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;

            // The single value is wrapped in a one-element array, so Int32Values[0] is always
            // present here.
            m_intValues = new int[1] { defaultValue };
            m_doubleValues = new double[1];
            m_stringValues = new string[1] { "" };
        }

        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, double defaultValue)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            // This overload takes a double default but never looks at elementType, so a caller can
            // pass a code other than 1 with a double value.
            m_doubleValues = new double[1] { defaultValue };
            m_intValues = new int[1];
            m_stringValues = new string[1] { "" };

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;
        }

        /// <summary>
        /// Double, without Fpga eeprom precalc field
        /// </summary>
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, double[] defaultValues)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            // This array is stored by reference, the same as with the int[] overloads.
            m_doubleValues = defaultValues;
            m_intValues = new int[1];
            m_stringValues = new string[1] { "" };

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;
        }

        /// <summary>
        /// Double, with Fpga eeprom precalc field
        /// </summary>
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, double[] defaultValues,
            byte fpgaReg, byte bitFieldLen, byte bitFieldStart, sbyte fpgaMultiplier, sbyte fpgaOffset)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (fpgaReg != 0 || bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            m_doubleValues = defaultValues;
            m_intValues = new int[1];
            m_stringValues = new string[1] { "" };

            m_fpgaReg = fpgaReg;
            m_bitFieldLen = bitFieldLen;
            m_bitFieldStart = bitFieldStart;
            m_fpgaMultiplier = fpgaMultiplier;
            m_fpgaOffset = fpgaOffset;
        }

        /// <summary>
        /// String, without Fpga eeprom precalc field
        /// </summary>
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, string defaultValue)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            // The string must fit CompressedBinaryWriter.MAX_STR_LEN (254 characters) if it is
            // ever written with that writer.
            m_stringValues = new string[1] { defaultValue };
            m_intValues = new int[1];
            m_doubleValues = new double[1];

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;
        }

        /// <summary>
        /// String array, without Fpga eeprom precalc field
        /// </summary>
        public APIProperty(int propID, string name, string displayText,
            int attribs, int elementType,
            int elementCount, double limitLo, double limitHi, bool bHardware, string[] defaultValues)
        {
            m_propertyID = propID;
            m_name = name;
            m_displayText = displayText;
            m_attribs = attribs;
            m_elementType = elementType;
            m_elementCount = elementCount;

            m_limitHi = limitHi;
            m_limitLo = limitLo;
            if (bHardware)
                m_attribs |= (int)APIProperty.ATTRBITS.IsHardware;

            // This array is stored by reference. A null argument leaves StringValues null, while
            // every other constructor gives it a one-element array.
            m_stringValues = defaultValues;
            m_intValues = new int[1];
            m_doubleValues = new double[1];

            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;
        }

        /// <summary>
        /// Exists to allow setting up defaults dynamically before calling when the library is done being loaded
        /// </summary>
        public APIProperty()
        {
            m_propertyID = 0;
            m_name = "";
            m_displayText = "";
            m_attribs = 0;
            // ElementType 0 matches none of IsInt32, isDouble or isString until it is set. Unlike
            // DefaultAPIProperty, this instance has no usable element type.
            m_elementType = 0;
            m_elementCount = 0;
            m_limitHi = 0;
            m_limitLo = 0;
            m_fpgaReg = 0;
            m_bitFieldLen = 0;
            m_bitFieldStart = 0;
            m_fpgaMultiplier = 1;
            m_fpgaOffset = 0;

            m_intValues = new int[1];
            m_doubleValues = new double[1];
            m_stringValues = new string[1] { "" };
        }
        #endregion
    }
}
