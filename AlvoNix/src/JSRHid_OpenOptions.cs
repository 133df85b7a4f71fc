using ValroLio;

namespace AlvoNix
{
    /// <summary>
    /// Filter for which USB HID devices count as instruments: a device matches when its vendor id
    /// is in one list and its product id is in the other, checked separately.
    /// </summary>
    public class JSRHid_OpenOptions
    {

        public static int DEFAULT_VENDOR_ID = 0x2301;
        public static int DEFAULT_PRODUCT_ID = 0x888;

        private int[] m_arrVendorIds=null;
        private int[] m_arrProductIds=null;

        public JSRHid_OpenOptions()
        {
            //default constructor used for Normal JSR Hid Based PulseReceivers
            m_arrVendorIds = new int[]{ DEFAULT_VENDOR_ID };
            m_arrProductIds = new int[]{ DEFAULT_PRODUCT_ID};
        }

        public JSRHid_OpenOptions(int minProductId, int maxProductId)
        {
            // The range is inclusive, e.g. 0x888 to 0x88A gives 3 ids. When max is below min the
            // count is zero or negative; a negative count throws OverflowException when the array
            // is made.
            int dimension = (maxProductId - minProductId + 1);
            if ( dimension > 1024)
            {
                throw new ExceptionZALRAVEXDotNET( ERROR_CODE.INTERNAL_SOFTWARE_FAULT,"More than 1024 product IDS not allowed.");
            }

            m_arrVendorIds = new int[] { DEFAULT_VENDOR_ID };
            m_arrProductIds = new int[dimension];
            for (int i = 0;i < dimension;i++)
            {
                m_arrProductIds[i] = i + minProductId;
            }
        }

        /// <summary>
        /// ProductIds - used together with the default VendorId
        /// </summary>
        public JSRHid_OpenOptions(int[] productIds)
        {
            m_arrVendorIds = new int[] { DEFAULT_VENDOR_ID };
            // The array is kept as given, not copied, so later changes by the caller change the
            // filter; null makes isVidAndPidAcceptable throw.
            m_arrProductIds = productIds;
        }

      

        /// <summary>
        /// VendorId array
        /// PorductId array- the programming model: any VendorId allowed with any productid allowed
        /// </summary>
        public JSRHid_OpenOptions(int[] vendorIds, int[] productIds)
        {

            m_arrVendorIds = vendorIds;
            m_arrProductIds = productIds;
        }

        /// <summary>
        /// Any listed vendor id combined with any listed product id is accepted; an empty list in
        /// either accepts nothing.
        /// </summary>
        public bool isVidAndPidAcceptable(int vid, int pid)
        {
            bool retVal = false;  // assume device is not acceptable
            //check vid
            for (int i = 0; i < m_arrVendorIds.Length; i++)
            {
                if (vid == m_arrVendorIds[i])
                {
                    //we found it, discontinue the search
                    retVal = true;
                    break;
                }
            }

            if (retVal)
            {
                //device is not acceptable unless we find a matching pid.. start by assuming not
                retVal = false;
                for (int i = 0; i < m_arrProductIds.Length; i++)
                {
                    if (pid == m_arrProductIds[i])
                    {
                        //we found it, discontinue the search
                        retVal = true;
                        break;
                    }
                }
            }


            return retVal;
        }
    }
}
