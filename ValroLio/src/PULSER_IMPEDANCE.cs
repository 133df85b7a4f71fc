/*
 * Pulser output impedance, low or high; LAST_VAL (2) follows the two real values.
 */
namespace ValroLio
{
    public enum PULSER_IMPEDANCE
{
		LOW_Z		= 0,
		HIGH_Z		= 1,
		LAST_VAL	= 2
	} // end PULSER_IMPEDANCE
}
