/*
 * Which facet of a named setting a member exposes: value, support flag, bounds, step, index, index
 * table or numerator.
 */
namespace ValroLio
{
    public enum PulserPropertyRole
    {
        DIRECT = 0,
        DIRECTSUPPORTED = 1,
        SPECIFICVALUESUPPORTED = 2,
        DIRECTVALUES = 3,
        STEPSIZE = 4,
        STEPSIZESUPPORTED = 5,
        INDEX = 6,
        INDEXMAX = 7,
        INDEXSUPPORTED = 8,
        MAX = 9,
        MIN = 10,
        INDEXVALUES = 11,
        NUMERATOR = 12,
        OTHER = 13
    }
}
