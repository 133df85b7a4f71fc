using System;
using System.Linq;

namespace ObdeFen
{
	class Crc32
	{
		/// <summary>
		/// This is the reflected form of the standard CRC-32 polynomial, so the table is built by
		/// shifting right.
		/// </summary>
		private const uint s_generator = 0xEDB88320u;  // EDB88320 is the defacto standard.

		readonly uint[] m_checksumTable;			// table is stored

		/// <summary>
		/// CRC 32 Contructor
		/// </summary>
		internal Crc32()
		{
			// Constructing the table at run time AVOIDS storing it.
			m_checksumTable = Enumerable.Range(0, 0xFF + 1).Select(
					// Iterate each possible 256 byte input
					delegate(int i)
					{   // Each Byte gets constructed on the fly.
						uint temp = (uint)i;
						// Eight shift-and-XOR steps per entry produce the CRC of one byte value,
						// for 256 entries.
						for (int j = 8; j > 0; j--)		// shift and XOR generator
						{
							if ((temp & 1) == 1)
							{
								temp = ((uint)(s_generator ^ (temp >> 1)));
							}
							else
							{
								temp >>= 1;
							}
						}
						return temp;
					}
				).ToArray<uint>();
		}


		/// <summary>
		/// Get the CRC from a stream of bytes
		/// </summary>
		/// <param name="byteStream">Byte stream.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		internal uint Get<T>(System.Collections.Generic.IEnumerable<T> byteStream)
		{
			// Starting at all ones and inverting at the end gives the standard CRC-32. The ASCII
			// bytes of "123456789" yield 0xCBF43926.
			uint FCS = 0xFFFFFFFF;			// 32-bit frame check sequence

			return ~byteStream.Aggregate(FCS,
					(checksumRegister, currentByte) =>
						m_checksumTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ checksumRegister >> 8

				);

		}


	}


}
