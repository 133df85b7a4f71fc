using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace UsbPrSimple
{
    public class UsbPrDevice : IEquatable<UsbPrDevice>
    {
        public enum USBPR_INITSTATUS
        {
            UNKNOWN,
            OK,
            WARN_UNKNOWN_HARDWARE_CONFIG,
            WARN_EEPROM_DATA_CORRUPTED_OR_MISSING,
            WARN_EEPROM_DATA_WRONG_FORMAT_VERSION,
            WARN_UNKNOWN_INIT_FAILURE,
            ERR_COMMUNICATION_FAIL
        }

        #region FIELDS
        private const int NFPGAREGS = 128;
        #endregion

        #region MEMBERS

        /// <summary>
        /// 178560 = 720 * 248, and 720 = 24 * 30.
        /// </summary>
        public const int VERSION_DIVISOR_HIGH = 178560;
        public const int VERSION_DIVISOR_LOW = 720;
        public const int YEAR_ZERO = 2013;
        public const int MONTH_ZERO = 1;
        public const int DAY_ZERO = 1;
        public const int NUM_MINUTES_PER_MINUTE = 1;
        public const int NUM_MINUTES_PER_HOUR = NUM_MINUTES_PER_MINUTE * 60;
        public const int NUM_MINUTES_PER_DAY = NUM_MINUTES_PER_HOUR * 24;
        /// <summary>
        /// Every month is counted as 31 days and a year as 12 of those months, so a year is 535680
        /// minutes, not a calendar year. Minute counts based on YEAR_ZERO therefore skip days in
        /// short months.
        /// </summary>
        public const int NUM_MINUTES_PER_MONTH = NUM_MINUTES_PER_DAY * 31;
        public const int NUM_MINUTES_PER_YEAR = NUM_MINUTES_PER_MONTH * 12;

        /// <summary>
        /// USB Device Driven Productid and Vendorid
        /// </summary>
        private ushort m_usVendorID;
        public ushort VendorID 
        {
            get 
            {
                return m_usVendorID;
            }
            set 
            {
                m_usVendorID = value;
            }
        }
        private ushort m_usProductID;
        public ushort ProductID 
        {
            get 
            {
                return m_usProductID;
            }
            set 
            {
                m_usProductID = value;
            }
        }

        /// <summary>
        /// USB Device Driven serial number - a unique identifier
        /// allocated during the EEPROM programing phase for this
        /// particular unit.
        /// </summary>
        private string m_strSerialNumber;
        public string SerialNumber 
        {
            get 
            {
                return m_strSerialNumber;
            }
            set 
            {
                m_strSerialNumber = value;
            }
        }

        /// <summary>
        /// Hash code used to uniquely identify a socket/interface association
        /// </summary>
        private int m_devHashCode;
        public int DevHashCode
        {
            get
            {
                return m_devHashCode;
            }
        }

        /// <summary>
        /// Description of the name of this type of device (pulsar, tracker, etc.)
        /// </summary>
        private string m_strModelName;
        public string ModelName
        {
            get 
            {
                return m_strModelName;
            }
            set 
            {
                m_strModelName = value;
            }
        }

        /// <summary>
        /// Meta-data property descriptions used to publish what properties can be
        /// controlled by this interface.
        /// </summary>
        private Dictionary<int, APIProperty> m_dictProps;
        public Dictionary<int, APIProperty> DictProps
        {
            get 
            {
                return m_dictProps;
            }
            set
            {
                m_dictProps = value;
            }
        }

        /// <summary>
        /// The last known fpga register contents, so we can inspect the
        /// state of the device at any point in time.
        /// </summary>
        private ushort[] m_curFpgaRegValues;
        /// <summary>
        /// The array itself is returned, so callers can change the cached register values directly.
        /// </summary>
        public ushort[] LastKnownFpgaRegContents
        {
            get 
            {
                return m_curFpgaRegValues;
            }
        }

        /// <summary>
        /// How many packets have we sent over this device? (assuming 128 byte packets for now)
        /// </summary>
        private long m_nPacketsSent;
        public long NumPacketsSent
        {
            get 
            {
                return m_nPacketsSent;
            }
            set
            {
                m_nPacketsSent = value;
            }
        }

        /// <summary>
        /// How many packets have we rcvd over this device? (assuming 128 byte packets for now)
        /// </summary>
        private long m_nPacketsRcvd;
        public long NumPacketsRcvd
        {
            get 
            {
                return m_nPacketsRcvd;
            }
            set
            {
                m_nPacketsRcvd = value;
            }
        }

        /// <summary>
        /// How many usb timeout retries were employed to get the current state of
        /// affairs for this device?
        /// </summary>
        private int m_nUsbRetries;
        public int NumUsbRetries
        {
            get
            {
                return m_nUsbRetries;
            }
            set
            {
                m_nUsbRetries = value;
            }
        }
        private int m_nUsbExceptions;
        public int NumUsbExceptions
        {
            get
            {
                return m_nUsbExceptions;
            }
            set
            {
                m_nUsbExceptions = value;
            }
        }

        /// <summary>
        /// Provide some information as to when this device was attached,
        /// so that we can differentiate between a device that just
        /// snuck in after a timeout, versus one that has been attached for
        /// a while.
        /// </summary>
        private DateTime m_timestampAttach;
        public DateTime TimeAttached
        {
            get
            {
                return m_timestampAttach;
            }
        }

        /// <summary>
        /// Error message can point out any problems in communication or initialization
        /// for the device.
        /// </summary>
        private String m_strInitErrorMessage;
        public String MessageErrorDuringInit
        {
            get
            {
                return m_strInitErrorMessage;
            }
            set 
            {
                m_strInitErrorMessage = value;
            }
        }

        /// <summary>
        /// Configuration of the device being transmitted from hardware, indicating
        /// basic device status, and whether or not any other necessary setup must
        /// be done in order to get the device working as intended.
        /// </summary>
        private USBPR_INITSTATUS m_initStatus;
        public USBPR_INITSTATUS InitStatus
        {
            get 
            {
                return m_initStatus;
            }
            set 
            {
                m_initStatus = value;
            }
        }

        #endregion

        #region OVERRIDES
        /// <summary>
        /// The hash depends only on the serial number while Equals also compares vendor and product
        /// ID. This keeps the contract that equal devices have equal hashes, because equal devices
        /// also share a serial number.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DevHashCode;
        }

        public override string ToString()
        {
            string strRetVal = "(none)";
            if (SerialNumber != null)
                strRetVal = SerialNumber;
            return "USBPR: " + strRetVal;
        }

        /// <summary>
        /// To make things easy and consistent: if a unit is easy to equate, then
        /// two USB interfaces must be having the same hardware attached, and can therefor
        /// be assumed to be touching the same unit (at least close enough for a preliminary
        /// test)
        /// </summary>
        public bool Equals(UsbPrDevice other)
        {
            // This throws when other is null or when this device's SerialNumber is null. Serial
            // numbers are compared case-sensitively.
            return (VendorID == other.VendorID) &&
            (ProductID == other.ProductID) &&
            (SerialNumber.Equals(other.SerialNumber));
        }

        public override bool Equals(object obj)
        {
            // A null obj fails the type test and returns false before reaching
            // Equals(UsbPrDevice).
            if (obj is UsbPrDevice)
            {
                UsbPrDevice device = obj as UsbPrDevice;
                return Equals(device);
            }
            return false;
        }
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        public UsbPrDevice(ushort vendorID, ushort productID, string serialNumber)
        {
            m_usVendorID = vendorID;
            m_usProductID = productID;
            m_strSerialNumber = serialNumber;
            // The hash is taken once here. Setting SerialNumber later does not update it, so a
            // device stored in a hashed collection has to keep its original serial number. A null
            // serialNumber throws at this line.
            m_devHashCode = m_strSerialNumber.GetHashCode();
            m_strModelName = null; 
            m_dictProps = null;
            m_curFpgaRegValues = new ushort[NFPGAREGS];
            m_nPacketsSent = 0; // Total hack, just trying to highlight post-attach device activity, not a performance meteric.
            m_nPacketsRcvd = 0;
            m_nUsbRetries = 0;
            m_nUsbExceptions = 0;
            // This uses local time, so it can jump when the clock changes or at daylight saving
            // changes.
            m_timestampAttach = DateTime.Now;
            m_strInitErrorMessage = "";
            m_initStatus = USBPR_INITSTATUS.UNKNOWN;

            // New ushort arrays already start at zero, so this loop only makes the zero state
            // explicit.
            for (int regIdx = 0; regIdx < NFPGAREGS; regIdx++)
            {
                m_curFpgaRegValues[regIdx] = 0;
            }
        }
        #endregion


    }// public class UsbPrDevice
}// namespace UsbPrSimple
