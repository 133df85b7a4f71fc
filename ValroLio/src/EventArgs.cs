using System;

namespace ValroLio
{
    /// <summary>
    /// A custom event argument class that transports:
    /// 1. a type of status change (property change, state change, non-PRI fault, or PRI fault)
    /// 2. The identity of the PR object that generated the change
    /// 3. In the case of a property change event, information about the property value change
    /// 4. In the case of a non-PRI fault event, information about the nature of the fault
    /// 5. Regardless of change type, the new state of the pulser/receiver.
    /// </summary>
    public class EventArgsStatusChange : EventArgs
    {
        //internal data
        private IPulserReceiverIdentity m_prIdentity;
        private STATUS_CHANGE m_statusChange;
        private string m_strProperty;
        private object m_oNewValue;
        private PulserPropertyDataType m_dataType;
        private ERROR_CODE m_errorCode;
        private string m_errorMessage;
        private ExceptionZALRAVEXDotNET m_exception;
        private PulserReceiverState m_prState;

        //-----Accessors and Mutators-----//
        /// <summary>
        /// Get the property name associated with this event, if this is a property change event. Otherwise returns String.Empty string.
        /// </summary>
        public string PulserProperty
        {
            get { return m_strProperty; }
        }
        /// <summary>
        /// Get the object's current state.
        /// </summary>
        public PulserReceiverState PulserState
        {
            get { return m_prState; }
        }
        /// <summary>
        /// Get the new value for the property that has changed value.
        /// </summary>
        public object NewValue
        {
            get { return m_oNewValue; }
            // The protected setters let a derived class replace the value and type after
            // construction; the other fields can only be set in the constructors.
            protected set { m_oNewValue = value; }
        }
        /// <summary>
        /// Get the data type associated with this event's property.
        /// </summary>
        public PulserPropertyDataType DataType
        {
            get { return m_dataType; }
            protected set { m_dataType = value; }
        }
        /// <summary>
        /// Get the type of change that has occurred.
        /// </summary>
        public STATUS_CHANGE ChangeType
        {
            get { return m_statusChange; }
        }
        /// <summary>
        /// Get the identity of the pulser/receiver for which this event is being generated.
        /// </summary>
        public IPulserReceiverIdentity PulserReceiverId
        {
            get { return m_prIdentity; }
        }
        /// <summary>
        /// Get the error message associated with this event. Only used for non-Pulser/Receiver faults.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }
        /// <summary>
        /// Get the error code associated with the operational fault.
        /// </summary>
        public ERROR_CODE ErrorCode
        {
            get { return m_errorCode; }
        }
        /// <summary>
        /// Get the exception object thrown by the fault.
        /// </summary>
        public ExceptionZALRAVEXDotNET ThrownException
        {
            get { return m_exception; }
        }
        //-----Constructors-----//

        /// <summary>
        /// Constructor used for Disconnect Event. Sets up the object to generate the disconnect event
        /// </summary>
        /// <param name="rpIdentity">The identity of the pulser/receiver we have become disconnected with.</param>
        public EventArgsStatusChange(IPulserReceiverIdentity rpIdentity)
        {
            // A disconnect leaves the error fields at SUCCESS and empty, so ChangeType is the only
            // field that tells it apart from other events.
            m_statusChange = STATUS_CHANGE.INSTRUMENT_DISCONNECT;
            m_prIdentity = rpIdentity;
            m_errorCode = ERROR_CODE.SUCCESS;
            m_errorMessage = String.Empty;
            m_strProperty = String.Empty;
            m_exception = null;
            m_oNewValue = null;
            m_dataType = PulserPropertyDataType.OTHER;
        }

        /// <summary>
        /// Constructor used for PROPERTY_CHANGE event. Sets up the object to generate the PROPERTY_CHANGE event
        /// </summary>
        /// <param name="strProp">The name of the changed property.</param>
        /// <param name="newValue">The property's new value.</param>
        /// <param name="dataType">The property's associated data type.</param>
        public EventArgsStatusChange(IPulserReceiverIdentity rpIdentity, string strProp, object newValue, PulserPropertyDataType dataType)
        {
            m_statusChange = STATUS_CHANGE.PROPERTY_CHANGE;
            m_prIdentity = rpIdentity;
            // The property name and value are stored without checks; a null name gives
            // PulserProperty a null value rather than String.Empty.
            m_strProperty = strProp;
            m_oNewValue = newValue;
            m_dataType = dataType;
            m_errorCode = ERROR_CODE.SUCCESS;
            m_errorMessage = String.Empty;
            m_exception = null;
        }
        /// <summary>
        /// Constructor used for Fault event thrown by a non-Pulser/Receiver component.
        /// Sets up the object to generate the OPERATIONAL_FAULT event.
        /// </summary>
        /// <param name="rpIdentity">The pulser/receiver object whose component has faulted.</param>
        /// <param name="errorCode">The error code associated with the fault.</param>
        /// <param name="errorMsg">The accompanying message detailing the fault that has occurred.</param>
        public EventArgsStatusChange(IPulserReceiverIdentity rpIdentity, ERROR_CODE errorCode, String errorMsg)
        {
            m_errorCode = errorCode;
            m_statusChange = STATUS_CHANGE.OPERATIONAL_FAULT;
            m_errorMessage = errorMsg;
            m_prIdentity = rpIdentity;
            m_strProperty = String.Empty;
            // Wraps the code and message in a fresh exception so ThrownException is non-null for
            // every fault event, whichever fault constructor built it.
            m_exception = new ExceptionZALRAVEXDotNET(errorCode, errorMsg);
            m_oNewValue = null;
            m_dataType = PulserPropertyDataType.OTHER;
        }

        /// <summary>
        /// Builds an operational fault from an existing exception, reusing its error code and
        /// message; a null exception throws NullReferenceException before any field is set.
        /// </summary>
        public EventArgsStatusChange(IPulserReceiverIdentity rpIdentity, ExceptionZALRAVEXDotNET exception )
        {
            m_errorCode = exception.ErrorCode;
            m_statusChange = STATUS_CHANGE.OPERATIONAL_FAULT;
            m_errorMessage = exception.Message;
            m_prIdentity = rpIdentity;
            m_exception = exception;
            m_strProperty = String.Empty;
            m_oNewValue = null;
            m_dataType = PulserPropertyDataType.OTHER;
        }

        /// <summary>
        /// Constructor used for STATE_CHANGE Event. Sets up the object to generate the STATE_CHANGE Event.
        /// </summary>
        /// <param name="rpIdentity">The pulser/receiver object that owns the changed state.</param>
        /// <param name="state">The new state that the pulser/receiver has changed to.</param>
        public EventArgsStatusChange(IPulserReceiverIdentity rpIdentity, PulserReceiverState state)
        {
            // Only this constructor assigns the state field; every other kind of event leaves it
            // at the enum's default until SetPulserState is called.
            m_statusChange = STATUS_CHANGE.STATE_CHANGE;
            m_prIdentity = rpIdentity;
            m_prState = state;
            m_errorCode = ERROR_CODE.SUCCESS;
            // Unlike the other constructors, this one leaves ErrorMessage null rather than
            // String.Empty, so callers reading it should allow for null.
            m_errorMessage = null;
            m_strProperty = String.Empty;
            m_exception = null;
            m_oNewValue = null;
            m_dataType = PulserPropertyDataType.OTHER;
        }

        /// <summary>
        /// Sets the m_prState data member field. Should not be used by clients.
        /// </summary>
        public void SetPulserState(PulserReceiverState currState)
        {
            // Overwrites the state after construction, so the PulserState of an event already
            // handed to subscribers can change if this is called later.
            this.m_prState = currState;
        }
    }

    /// <summary>
    /// Criteria which clients can use to specify a subset of property
    /// change events to receive.
    /// </summary>
    public class PropertyChangeEventCriteria
    {
        private System.Collections.Generic.List<String> m_listProperties;

        /// <summary>
        /// Default constructor.  For creating a 
        /// PropertyChangeEventCriteria object, clients use AddProperty() to add
        /// each property name of interest to the object.
        /// </summary>
        public PropertyChangeEventCriteria()
        {
            m_listProperties = new System.Collections.Generic.List<String>(); 
        }

        /// <summary>
        /// Copies the given names into a list of its own, so later changes to the array do not
        /// affect the criteria; a null array throws NullReferenceException at the Length check.
        /// </summary>
        public PropertyChangeEventCriteria(string[] properties)
        {
            m_listProperties = new System.Collections.Generic.List<string>();

            for (int i = 0; i < properties.Length; i++)
            {
                String propName = properties[i];
                // Duplicates and null names are kept as given; neither changes what IsPropInList
                // answers.
                m_listProperties.Add(propName);
            }
        }

        /// <summary>
        /// Adds to the current list any property that can be generated in property change events.
        /// </summary>
        /// <param name="strProp">The property name to add.</param>
        public void AddProperty(string strProp)
        {
            // No check for duplicates or null; adding a name twice only lengthens
            // PropertyNameList.
            m_listProperties.Add(strProp);
        }
        
        /// <summary>
        /// Get all of the individual properties that can generate change events.
        /// <para>NOTE: This accessor actually returns a new string[] for each invocation (as opposed to just a new enumerator object).</para>
        /// </summary>
        public String[] PropertyNameList
        {
            get
            {
                // Copies into a new array of the same size, so a caller that alters the result
                // leaves the criteria untouched. With three names added, each call returns a fresh
                // three-element array in the order they were added.
                String [] pNames = new String[m_listProperties.Count];

                int i = 0;
                foreach (String propName in m_listProperties)
                {
                   pNames[i] = propName;
                   i++;
                }

                return pNames;
            }
        }
        /// <summary>
        /// Checks to see if the given property is in the list of properties of interest.
        /// </summary>
        public bool IsPropInList(string strProp)
        {
            // Uses List.Contains, so the match is exact and case-sensitive ("Gain" does not match
            // "gain"), and the lookup cost grows with the list length.
            return (m_listProperties.Contains(strProp));
        }
    }
}
