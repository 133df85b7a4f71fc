/*
 * Abstract serializable base for device configurations that holds a model and serial number,
 * copies them, formats them as text, and offers helpers that clamp an index into an array or
 * locate a value in an ascending array.
 */
using System;

namespace GalleLio
{
	[Serializable]
	abstract class DeviceConfigBase
	{
		#region "Properties / Fields"

		// Model and SN
		public string ModelNumber
		{ get; set; }
		public string SerialNumber
		{ get; set; }

		#endregion

		#region "Constructor"

		public DeviceConfigBase()
		{
			ModelNumber = "";
			SerialNumber = "";
		}
		public DeviceConfigBase(DeviceConfigBase copy)
		{
			this.ModelNumber = copy.ModelNumber;
			this.SerialNumber = copy.SerialNumber;
		}
		#endregion


		#region "Methods"

		public int GetArrayLength(Array array)
		{
			int retval = 0;

			// Verify that the array is defined and that it is indeed an array
			if (null != array && array.GetType().IsArray)
				retval = array.Length;

			return retval;
		}

		/// <summary>
		/// Joins the model with the serial in parentheses, skipping blank parts, e.g. "M(S)"; it is
		/// empty when both are blank.
		/// </summary>
		public override string ToString()
		{
			string retval = "";
			if (!String.IsNullOrWhiteSpace(this.ModelNumber))
				retval += this.ModelNumber;
			if (!String.IsNullOrWhiteSpace(this.SerialNumber))
				retval += "(" + this.SerialNumber + ")";
			return retval;
		}

		/// <summary>
		/// Default accepts every configuration; subclasses may override.
		/// </summary>
		public virtual bool Validate()
		{
			return true;
		}

		/// <summary>
		/// Clamps the index into the array, e.g. index 7 with length 5 gives 4; returns -1 for a
		/// null or empty array.
		/// </summary>
		public virtual int ValidateIndex(int index, Array array)
		{
			int retVal = -1;
			if (null != array && array.Length > 0)
			{
				if (index < 0)
					retVal = 0;
				else if (index >= array.Length)
					retVal = array.Length - 1;
				else
					retVal = index;
			}

			return retVal;
		}

		/// <summary>
		/// Returns the first index whose value is at least rawValue, e.g. 2.5 in {1,2,3} gives 2;
		/// out-of-range values give 0.
		/// </summary>
		public int FindClosestIndex(double rawValue, double[] values)
		{
			int retVal = 0;
			if (null != values && rawValue >= values[0] && rawValue <= values[values.Length - 1])
			{
				retVal = 0;
				for (; retVal < (values.Length - 1); retVal++)
				{
					if (rawValue <= values[retVal])
						break;
				}
			}

			// Assume failure if retVal here is >= Length, set to end of array
			if (null != values && retVal >= values.Length)
				retVal = values.Length - 1;

			return retVal;
		}

		#endregion
	}
}
