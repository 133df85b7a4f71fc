using System;

namespace ValroLio
{
    /// <summary>
    /// Bit flags that build on each other: READONLY (0x3) includes SUPPORTED (0x1), and FIXED (0x7)
    /// includes READONLY.
    /// </summary>
    public static class SettingAttributes
    {
        public const int NONE = 0x0;//   /*!< None */
        /// <summary>
        /// Equal to NONE, so testing for this flag with a bitwise AND always gives zero.
        /// </summary>
        public const int UNSUPPORTED = 0x0;//  /*!< Not supported */
        public const int SUPPORTED = 0x1;//  /*!< Supported */
        public const int READONLY = 0x3;//   /*!< Read only */
				public const int FIXED  = 0x7;
  			public const int INDEX_SUPPORTED = 0x9;//  /*!< Index is supported */
  			/// <summary>
  			/// 0x11 includes SUPPORTED and bit 0x10; RO_FIXED_DIRECT (0x13) adds the read only bit
  			/// to it.
  			/// </summary>
  			public const int DIRECT_SUPPORTED = 0x11;// /*!< Direct is supported */
  			public const int RO_FIXED_DIRECT = 0x13;
				/// <summary>
				/// 0x19 is INDEX_SUPPORTED (0x9) combined with DIRECT_SUPPORTED (0x11).
				/// </summary>
				public const int BOTH_SUPPORTED = 0x19;// /*!< Index and direct are supported */
				
				//These flags are to be logical ored with the above values.
				public const int VOLATILE = 32; //set only when autonomously modified by pulser
				/// <summary>
				/// 64 is bit 0x40, which none of the values above use, so it can be ored in without
				/// clashing.
				/// </summary>
				public const int FACTORY = 64; //set when only visible to factory user account
    }
}
