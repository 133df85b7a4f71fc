/*
 * Power limit status: within the limit, over it, or UNKNOWN (2).
 */
namespace ValroLio
{
public enum POWER_LIMIT
{
		WITHIN_LIMIT = 0,
		OVER_LIMIT   = 1,
		UNKNOWN      = 2
	} // end POWER_LIMIT
}
