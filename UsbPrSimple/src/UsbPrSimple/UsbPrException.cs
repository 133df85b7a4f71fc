/*
 * Exception type that counts each construction in UsbPrStats.m_nExceptions and logs the message as
 * significant when one is given.
 */
using System;
using ValroLio;

namespace UsbPrSimple
{
	public class UsbPrException : Exception
	{
		// Constructor for UsbPrException.
		public UsbPrException()
		{
			// The parameterless form only counts; with no message, nothing is logged.
			UsbPrStats.m_nExceptions++;
		}

		public UsbPrException(string msg) : base(msg)
		{
			UsbPrStats.m_nExceptions++;
			JSRDotNET_Logger.logstrSignificant("EXCEPTION : " + msg);
		}

		public UsbPrException(string msg, Exception innerExc) : base(msg, innerExc)
		{
			UsbPrStats.m_nExceptions++;
			JSRDotNET_Logger.logstrSignificant("EXCEPTION : " + msg);
		}
	}
}
