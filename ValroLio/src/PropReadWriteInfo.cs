/*
 * Holds one pending property read or write for a single pulser receiver. The request carries the
 * receiver's id string, the property name, a value slot, an unsignaled AutoResetEvent and an
 * exception slot. Read requests start with a null value, while write requests start with the data
 * to send. Identity-based constructors build the id string with ZALRAVEXDotNETManager.MakeIdString
 * from the model name, serial number and pulser receiver index.
 */
using System;
using System.Threading;

namespace ValroLio
{
    class PropReadWriteInfo
    {
      internal REQUEST_TYPE m_readOrWrite;
      internal string m_property;
      /// <summary>
      /// For a write this slot holds the outgoing data. For a read it stays null until a result is
      /// stored here.
      /// </summary>
      internal object m_result;
      /// <summary>
      /// The event is created unsignaled, so a thread waiting on it blocks until Set is called.
      /// Each Set then releases a single waiter and resets automatically.
      /// </summary>
      internal AutoResetEvent m_evtDone;
      internal string m_sID;
      internal ExceptionZALRAVEXDotNET m_exception;
      
      internal PropReadWriteInfo(string sID, string strProp)
      {
        m_sID = sID;
        m_property = strProp;
        m_result = null;
        m_evtDone = new AutoResetEvent(false);
        m_readOrWrite = REQUEST_TYPE.PROPERTY_READ;
        m_exception = null;
      }


      internal PropReadWriteInfo(IPulserReceiverIdentity prid, string strProp)
      {
        // prid and its InstrumentId are dereferenced without a check here, so a null identity
        // throws NullReferenceException before any field is set.
        String model = prid.InstrumentId.ModelName;
        String serial = prid.InstrumentId.SerialNum;
        int prIndex = prid.PulserReceiverIndex;

        m_sID = ZALRAVEXDotNETManager.MakeIdString(model, serial, prIndex);
        m_property = strProp;
        m_result = null;
        m_readOrWrite = REQUEST_TYPE.PROPERTY_READ;
        m_evtDone = new AutoResetEvent(false);
        m_exception = null;
      }


      internal PropReadWriteInfo(string sID, string strProp, object data)
      {
        m_sID = sID;
        m_property = strProp;
        m_result = data;
        m_readOrWrite = REQUEST_TYPE.PROPERTY_WRITE;
        m_evtDone = new AutoResetEvent(false);
        m_exception = null;
      }

      internal PropReadWriteInfo(IPulserReceiverIdentity prid, string strProp, object data)
      {
        String model = prid.InstrumentId.ModelName;
        String serial = prid.InstrumentId.SerialNum;
        int prIndex = prid.PulserReceiverIndex;

        m_sID = ZALRAVEXDotNETManager.MakeIdString(model, serial, prIndex);
        m_property = strProp;
        m_result = data;
        m_readOrWrite = REQUEST_TYPE.PROPERTY_WRITE;
        m_evtDone = new AutoResetEvent(false);
        m_exception = null;
      }

    }
}
