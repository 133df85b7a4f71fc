using System;
using System.Collections.Generic;
using ValroLio;

namespace AlvoNix
{
    /// <summary>
    /// The OpenOptions strings use the form "NAME:STATE,STATE" and should agree with the names and
    /// states passed to Configure in the constructor.
    /// </summary>
    [ExportZALRAVEXDotNETLib(typeof(JSRDotNET_PureViewHid),
        /* Descriptive Name That Appears On GUI */ "PureView USB Pulser Receiver",
        /* ConnectionTypes That Are Supported */ new CONNECTION_TYPE[] { CONNECTION_TYPE.USB },
        /* USB bus_type Previously Used And Expected */ new String[] { "PureViewHid" },
        "",
        OpenOptions = new string[] { "ALLOW_HWID_MISMATCH:ENABLE,DISABLE", "ALLOW_HARDCODED_JSON:ENABLE,DISABLE" }
        )]

    public class JSRDotNET_PureViewHid :  JSRHidLibrary
    {
        internal const int PRODUCT_ID_PUREVIEW_BRD = 0x0888;    // PureView Float Board

        // This builds the option table that the base library shows for each added monitor. Each
        // entry maps an option name to its list of states.
        public JSRDotNET_PureViewHid()
        {
            // This is a template that is copied each time a monitor is added
            // If there are any additional controls on the standard options page there needs
            // to to be a control structure added.
            Dictionary<string, List<String>> listOfOptions = new Dictionary<string, List<String>>();

            // Example of adding a checkbox
            List<String> activeEnabled = new List<String>();
            activeEnabled.Add("ENABLE");    // First State of checkbox
            activeEnabled.Add("DISABLE");   // Second State of checkbox
            // All three options share one list instance, so changing it changes the states for
            // every option.
            listOfOptions.Add("ALLOW_HWID_MISMATCH", activeEnabled);

            // Provides a way to override hard coded json if true.
            listOfOptions.Add("ALLOW_HARDCODED_JSON", activeEnabled);

            // Overwrite the eeprom w/o failing on a bad checksum
            listOfOptions.Add("ALLOW_CORRUPTED_EEPROM", activeEnabled);

            // The empty first argument matches the empty string given in the export attribute.
            this.Configure("", listOfOptions);
        }
    }
}
