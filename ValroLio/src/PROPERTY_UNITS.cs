/*
 * Unit codes for setting values; frequency has three separate scales: hertz, kilohertz and
 * megahertz.
 */
namespace ValroLio
{
    public enum PROPERTY_UNITS
    {
        UNIT_NONE = 0,
        UNIT_HERTZ = 1,
        UNIT_KILOHERTZ = 2,
        UNIT_MEGAHERTZ = 3,
        UNIT_MICROJOULES = 4,
        UNIT_JOULES = 5,
        UNIT_WATTS = 6,
        UNIT_DB = 7,
        UNIT_VOLTS = 8,
        UNIT_OHMS = 9,
        UNIT_PICOFARADS = 10
    }
}
