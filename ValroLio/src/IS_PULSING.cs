/*
 * Pulsing status values, with UNKNOWN (2) beside INACTIVE and ACTIVE.
 */
namespace ValroLio
{
public enum IS_PULSING
    {
        INACTIVE = 0,
        ACTIVE = 1,
        UNKNOWN = 2
    } // end IS_PULSING
}
