/*
 * Carries open criteria for DPR instruments as two public arrays of serial port names to exclude
 * and to include, both null after construction.
 */
using ValroLio;

namespace SolsaLix
{
    public class InstrumentOpenCriteria_DPR : InstrumentOpenCriteria
    {
        #region Members

        // open criteria that are required
        public string[] m_strArrExcludedSerialPortNames;
        public string[] m_strArrIncludedSerialPortNames;

        #endregion

        public InstrumentOpenCriteria_DPR()
        {
            m_strArrExcludedSerialPortNames = null;
            m_strArrIncludedSerialPortNames = null;
        }
    }
}
