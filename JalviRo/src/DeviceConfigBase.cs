using System;

namespace JalviRo
{
    /// <summary>
    /// This is a base from which all other objects herein are derived.
    /// It has two items: ModelNumber, and SerialNumber as string fields.
    /// It is used by the Simulator Plugin to construct a simulated QABoard.
    /// </summary>
    [Serializable]
    abstract class DeviceConfigBase
    {
        /// <summary>
        /// ModelNumber is used to indicate whether or not the model name
        /// of a device under test is legit
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// SerialNumber uniquely identifies the device.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// GetArrayLength returns the length of the array, or zero if
        /// there is no array.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public int GetArrayLength(Array array)
        {
            var result = 0;

            // A null array gives 0.
            if ((array != null) && array.GetType().IsArray)
            {
                result = array.Length;
            }

            return result;
        }

        /// <summary>
        /// default ctor
        /// </summary>
        public DeviceConfigBase()
        {
            ModelNumber = "";
            SerialNumber = "";
        }

        /// <summary>
        /// copying ctor
        /// </summary>
        /// <param name="copy"></param>
        public DeviceConfigBase(DeviceConfigBase copy)
        {
            // A null copy throws NullReferenceException.
            ModelNumber = copy.ModelNumber;
            SerialNumber = copy.SerialNumber;
        }

        /// <summary>
        /// default ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var result = "";

            // Blank parts are skipped. "UT1" with "42" gives "UT1(42)", a blank model gives
            // "(42)", and both blank give "".
            if (!String.IsNullOrWhiteSpace(ModelNumber))
            {
                result += ModelNumber;
            }

            if (!String.IsNullOrWhiteSpace(SerialNumber))
            {
                result += "(" + SerialNumber + ")";
            }

            return result;
        }

        /// <summary>
        /// Always returns true for the Base Class; Extended classes
        /// should override this method with their own more specific
        /// validation.
        /// </summary>
        /// <returns></returns>
        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Used to make sure that the index is not beyond the array.
        /// </summary>
        /// <param name="index">an index</param>
        /// <param name="array">array to validate the index against</param>
        /// <returns>same index as input, if index within array bounds;
        /// the highest array index if index is too big; zero if index
        /// is less than zero.</returns>
        public virtual int ValidateIndex(int index, Array array)
        {
            // -1 is returned for a null or empty array. Otherwise the index is clamped: with
            // length 4, -3 gives 0, 9 gives 3 and 2 stays 2.
            var result = -1;

            if ((array != null) && (array.Length > 0))
            {
                if (index < 0)
                {
                    result = 0;
                }
                else if (index >= array.Length)
                {
                    result = array.Length - 1;
                }
                else
                {
                    result = index;
                }
            }

            return result;
        }

        /// <summary>
        /// Used to determine the closest index to a rawValue in an
        /// ascending double array.  The array parameter must be sorted
        /// before this function is called.
        /// </summary>
        /// <param name="rawValue">starting distance of sample bin,
        /// subsurface point, and so forth.</param>
        /// <param name="values">sorted double array of rawValues
        /// at which and depth at which a dynamic sensor/technique
        /// changes state</param>
        /// <returns>index, i, into array of dynamic sensor/technique
        /// state transitions corresponding to closest state to rawValue</returns>
        public int FindClosestIndex(double rawValue, double[] values)
        {
            var result = 0;

            // A non-null array must hold at least one element, since values[0] is read unguarded.
            if (values != null)
            {
                // Values outside the first..last range give 0, even above the top. Inside the
                // range the first index whose value is at or above rawValue is returned, not
                // always the nearest. With {1, 3, 5}: 1.1 gives 1, 5 gives 2, and 6 gives 0.
                if ((rawValue >= values[0]) && (rawValue <= values[values.Length - 1]))
                {
                    // use a sorted left-to-right linear search to find the
                    // transition starting at or to the right of the point
                    // under consideration.
                    for (result = 0; result < values.Length - 1; result++)
                    {
                        if (rawValue <= values[result])
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
