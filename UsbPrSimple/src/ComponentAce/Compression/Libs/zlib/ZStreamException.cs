using System;
using System.IO;

namespace ComponentAce.Compression.Libs.zlib 
{
	/// <summary>
	/// The ZStream exception.
	/// </summary>
	public class ZStreamException : IOException
	{
		// default constructor
		public ZStreamException() : base() {}
	
		// pass-through constructor
		public ZStreamException(String s) : base(s) {}

	}
}
