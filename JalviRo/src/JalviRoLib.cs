/*
 * Simulates pulser-receiver instruments as a software plugin library for the ValroLio host
 * framework. When discovery is enabled, it reads the open options and checks their ranges. It then
 * builds one Instrument_Diag per simulated instrument, each owning its PulserReceiver_Diag
 * objects, and starts them. It can also attach each instrument, which raises discovery events
 * through the base class. Lookups by identity search the shared m_instruments list. Reset and
 * shutdown close every receiver's form, empty that list and clear the stored open options.
 * Defaults come from the constructor and are overridden by parseOpenOptions on each discovery.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalviRo
{
    /// <summary>
    /// The attribute registers the library as a software-connected simulator with model "SimPR".
    /// Each OpenOptions entry is "NAME:int|min|max" or "NAME:NO,YES", and the advertised ranges
    /// 1..2 and 1..4 agree with MAX_NUM_PULSER_RECEIVERS and MAX_NUM_INSTRUMENTS.
    /// </summary>
    [ValroLio.ExportZALRAVEXDotNETLib(typeof(JalviRoLib), "Generic Simulator", new ValroLio.CONNECTION_TYPE[] { ValroLio.CONNECTION_TYPE.SOFTWARE }, new string[] { "SimPR" }, "",
                                   OpenOptions = new string[] { "NUM_PULSERS_PER_SIM:int|1|2", "NUM_SIMULATED_INSTRUMENTS:int|1|4", "SHOW_SIMULATOR_WINDOWS:NO,YES", "CONNECT_ON_OPEN:NO,YES" })]
    public class JalviRoLib : ValroLio.JSRDotNET
    {
        //----------------------------
        //------------- CONSTANTS ----
        //----------------------------
        private const string OPTION_STG_CONNECT_ON_OPEN = "CONNECT_ON_OPEN";
        // These keys must match the names in the attribute's OpenOptions, because parseOpenOptions
        // looks the values up by these exact strings.
        private const string OPTION_STG_SHOW_SIM_WIN = "SHOW_SIMULATOR_WINDOWS";
        private const string OPTION_STG_NUM_INSTRUMENTS = "NUM_SIMULATED_INSTRUMENTS";
        private const string OPTION_STG_PULSERS_PER_SIM = "NUM_PULSERS_PER_SIM";

        // Copied into TimeoutMSec by the constructor.
        const int DEFAULT_TIMEOUT_MSEC = 2000;
        
        // Starting values only; parseOpenOptions may replace them and then checks the counts
        // against the MAX values.
        const int DEFAULT_NUM_INSTRUMENTS = 2;
        const int MAX_NUM_INSTRUMENTS = 4;
        const int DEFAULT_NUM_PULSER_RECEIVERS = 2;
        const int MAX_NUM_PULSER_RECEIVERS = 2;
        const bool DEFAULT_SHOW_SIM_WINDOWS = true;
        const bool DEFAULT_CONNECT_ON_OPEN = false;

        //----------------------------
        //------------- MEMBERS      -
        //----------------------------
        private List<Instrument_Diag> m_instruments;
        // Can be set freely; the 1..NumInstrumentsMax range is enforced only when discovery parses
        // options.
        public int NumInstruments { get; set; }
        public int NumInstrumentsMax { get { return MAX_NUM_INSTRUMENTS; } }
        public int NumPulserReceiversPerInstrument { get; set; }
        public int NumPulserReceiversPerInstrumentMax { get { return MAX_NUM_PULSER_RECEIVERS; } }

        // When this ends up false after parsing, ConnectOnOpen is forced to true.
        private bool m_showSimulatorWindowsOnStartup;
        public bool ConnectOnOpen { get; set; }

        
        public Form MdiParentForm { get; set; }
        
        //----------------------------
        protected override void enableInstrumentDiscovery(bool enable, ValroLio.InstrumentOpenCriteria ioc, bool validated)
        {
            // Logged on every call, including repeated or disabling calls.
            ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::InstrumentDiscoveryEnable: " + enable.ToString());
            // Instruments are created only on a change from disabled to enabled with validated
            // true. A second enable call therefore builds nothing and adds no duplicates, and all
            // other calls only store the flag below.
            if(enable && (!m_DiscoveryEnable) && (validated!=false))
            {
                // Started is sent before the options are parsed, so a bad option still produces a
                // Started event followed by an Error event.
                base.sendEvent(ValroLio.EventArgsInstrumentDiscovered.CreateStartedEvent());
                try
                {
                    //- get needed input options
                    parseOpenOptions(ioc);

                    //- create/add each instrument
                    for (int iInstr = 0; iInstr < NumInstruments; iInstr++)
                    {
                        //- add new instrument to local list
                        Instrument_Diag inst = new Instrument_Diag(iInstr, NumPulserReceiversPerInstrument, this);
                        // The instrument joins m_instruments before it is attached, so identity
                        // lookups can already find it when attach events go out.
                        m_instruments.Add(inst);

                        // Every receiver gets the window flag before Start. After that, with
                        // ConnectOnOpen the instrument is attached, and each one except the last
                        // is flagged as more pending. For example, with 3 instruments, indices 0
                        // and 1 send ACTIVE|PENDING and index 2 sends ACTIVE.
                        foreach (PulserReceiver_Diag pr in inst.PulserReceiverList)
                        {
                            pr.ShowSimulatorWindow = m_showSimulatorWindowsOnStartup;
                            pr.Start();
                        }

                        //- attach instrument if required
                        if (ConnectOnOpen)
                            attachInstrument(inst, iInstr < NumInstruments - 1);

                    }//for (int iInstr

                    // Count covers the whole list, not only instruments made in this call.
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::InstrumentDiscoveryEnable - Created " + this.m_instruments.Count + " instrument(s)");
                    base.sendEvent(ValroLio.EventArgsInstrumentDiscovered.CreateCompleteEvent(
                                            InstrumentDiscoveryEnable ? ValroLio.DiscoveryStateFlags.ACTIVE : ValroLio.DiscoveryStateFlags.NONE));
                }
                catch (Exception ex)
                {
                    // Any exception lands here, including INVALID_ARGUMENT and VALUE_OUT_RANGE
                    // from parseOpenOptions. It is reported as a DEVICE_DISCOVERY_ERROR event, and
                    // instruments created before the failure stay in the list.
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::InstrumentDiscoveryEnable - Error: " + ex.Message); 
                    base.sendEvent(ValroLio.EventArgsInstrumentDiscovered.CreateErrorEvent(
                        new ValroLio.ExceptionZALRAVEXDotNET((ValroLio.ERROR_CODE)ValroLio.ERROR_CODE.DEVICE_DISCOVERY_ERROR, ex.Message, ex),
                        ValroLio.DiscoveryStateFlags.ACTIVE));
                }
            }
            // Stored in all cases; disabling tears nothing down here, which is left to Reset.
            m_DiscoveryEnable = enable;
        }//InstrumentDiscoveryEnable

        //------------------
        protected void parseOpenOptions(ValroLio.InstrumentOpenCriteria ioc)
        {
            // With a null ioc no option is read, but the range checks and the hidden-window rule
            // below still run on the current property values.
            if (ioc != null)
            {
                // Only the exact string "YES" gives true, so "yes" or "NO" both give false; a
                // blank or missing value keeps the current setting.
                string strOpenOption = ioc.GetOpenOption(OPTION_STG_CONNECT_ON_OPEN);
                if (!String.IsNullOrWhiteSpace(strOpenOption))
                {
                    ConnectOnOpen = (strOpenOption == "YES");
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_CONNECT_ON_OPEN + "' = '" + strOpenOption + "' => " +
                                          (ConnectOnOpen ? "TRUE" : "FALSE"));
                }
                else
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_CONNECT_ON_OPEN + "' = '' => " +
                                          (ConnectOnOpen ? "TRUE" : "FALSE"));


                // Same rule as CONNECT_ON_OPEN: exact "YES" is true, any other non-blank text is
                // false, and blank keeps the current value.
                strOpenOption = ioc.GetOpenOption(OPTION_STG_SHOW_SIM_WIN);
                if (!String.IsNullOrWhiteSpace(strOpenOption))
                {
                    m_showSimulatorWindowsOnStartup = (strOpenOption == "YES");
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_SHOW_SIM_WIN + "' = '" + strOpenOption + "' => " +
                                          (m_showSimulatorWindowsOnStartup ? "TRUE" : "FALSE"));
                }
                else
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_SHOW_SIM_WIN + "' = '' => " +
                                          (m_showSimulatorWindowsOnStartup ? "TRUE" : "FALSE"));


                // A non-blank value that is not an integer throws INVALID_ARGUMENT; a blank one
                // keeps the current count.
                strOpenOption = ioc.GetOpenOption(OPTION_STG_NUM_INSTRUMENTS);
                int optVal;
                if (!String.IsNullOrWhiteSpace(strOpenOption))
                {
                    optVal = NumInstruments;
                    // TryParse accepts values such as "0" or "-3"; whether the number is in range
                    // is checked only after every option has been read.
                    if (Int32.TryParse(strOpenOption, out optVal))
                    {
                        NumInstruments = optVal;
                        ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_NUM_INSTRUMENTS + "' = '" + strOpenOption + "' => " +
                                              NumInstruments);
                    }
                    else
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.INVALID_ARGUMENT, "JalviRoLib - Could not parse " +
                            OPTION_STG_NUM_INSTRUMENTS + " value: '" + strOpenOption + "'");
                }
                else
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_NUM_INSTRUMENTS + "' = '' => " +
                                          NumInstruments);

                // Parsed like the instrument count: non-numeric text throws, and blank keeps the
                // current value.
                strOpenOption = ioc.GetOpenOption(OPTION_STG_PULSERS_PER_SIM);
                if (!String.IsNullOrWhiteSpace(strOpenOption))
                {
                    optVal = NumPulserReceiversPerInstrument;
                    if (Int32.TryParse(strOpenOption, out optVal))
                    {
                        NumPulserReceiversPerInstrument = optVal;
                        ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_PULSERS_PER_SIM + "' = '" + strOpenOption + "' => " +
                                              NumPulserReceiversPerInstrument);
                    }
                    else
                        throw new ValroLio.ExceptionZALRAVEXDotNET(ValroLio.ERROR_CODE.INVALID_ARGUMENT, "JalviRoLib - Could not parse " +
                            OPTION_STG_PULSERS_PER_SIM + " value: '" + strOpenOption + "'");
                }
                else
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib open option '" + OPTION_STG_PULSERS_PER_SIM + "' = '' => " +
                                          NumPulserReceiversPerInstrument);


            }
            
            // Both counts are checked on both ends.
            if (NumInstruments < 1 || (NumInstruments > NumInstrumentsMax))
            {
                // Example: NUM_SIMULATED_INSTRUMENTS "5" parses to 5 and fails here with "Must be
                // 1 to 4". The exception reaches the catch in enableInstrumentDiscovery.
                ValroLio.ERROR_CODE err = (ValroLio.ERROR_CODE)ValroLio.ERROR_CODE.VALUE_OUT_RANGE;
                throw new ValroLio.ExceptionZALRAVEXDotNET(err, "JalviRoLib - Invalid value for " + OPTION_STG_NUM_INSTRUMENTS + ": " + NumInstruments + 
                                " - Must be 1 to " + NumInstrumentsMax);
            }
            // The receiver count must be within 1..NumPulserReceiversPerInstrumentMax, checked
            // after any option value has been applied.
            if (NumPulserReceiversPerInstrument < 1 || (NumPulserReceiversPerInstrument > NumPulserReceiversPerInstrumentMax))
            {
                ValroLio.ERROR_CODE err = (ValroLio.ERROR_CODE)ValroLio.ERROR_CODE.VALUE_OUT_RANGE;
                throw new ValroLio.ExceptionZALRAVEXDotNET(err, "JalviRoLib - Invalid value for " + OPTION_STG_PULSERS_PER_SIM + ": " + NumPulserReceiversPerInstrument + 
                                " - Must be 1 to " + NumPulserReceiversPerInstrumentMax);
            }
            
            // connect on startup when simulator windows are hidden
            if (!m_showSimulatorWindowsOnStartup)
                ConnectOnOpen = true;
        }//parseOpenOptions

        //----------------------------
        //--------- these methods are ISystemManager APIs
        //----------------------------
        public override ValroLio.IPulserReceiver GetPulserReceiver(ValroLio.IPulserReceiverIdentity id)
        {
            // The identity's instrument is looked up first, and then only that instrument's
            // receivers are scanned.
            ValroLio.IPulserReceiver[] prs = this.GetPulserReceivers(id.InstrumentId);
            ValroLio.IPulserReceiver pr = null;
            if (prs != null)
            {
                foreach (ValroLio.IPulserReceiver p in prs)
                {
                    // Both operands are interface-typed, so == compares references: a match needs
                    // the very identity object held by the receiver. If none matches, the method
                    // returns null.
                    if (p.Id == id)
                    {
                        pr = p;
                        break;
                    }
                }// foreach
            }//if (prs != null)
            return pr;
        }//GetPulserReceiver

        public override ValroLio.IInstrumentIdentity[] InstrumentIdentities
        {
            get
            {
                // Returns a new array, so later changes to m_instruments do not alter an array
                // already handed out.
                ValroLio.IInstrumentIdentity[] instIds = new ValroLio.IInstrumentIdentity[m_instruments.Count];
                for (int iInst = 0; iInst < m_instruments.Count; iInst++)
                    instIds[iInst] = m_instruments[iInst].Id;
                return instIds;
            }
        }//InstrumentIdentities

        public override ValroLio.IPulserReceiver[] GetPulserReceivers(ValroLio.IInstrumentIdentity instId)
        {
            ValroLio.IPulserReceiver[] prs = null;
            foreach (Instrument_Diag inst in m_instruments)
            {
                // Unlike GetPulserReceiver and getInstrument, this match uses Equals rather than
                // ==.
                if (instId.Equals(inst.Id))
                {
                    // ToArray returns a copy, so callers cannot change the instrument's own list.
                    prs = inst.PulserReceiverList.ToArray();
                    break;
                }
            }

            // An unknown instrument yields an empty array, never null.
            if (prs == null)
                prs = new ValroLio.IPulserReceiver[0];
            return prs;
        }//GetPulserReceivers(id)

        public override ValroLio.IPulserReceiver[] GetPulserReceivers(string modelName, string serialNum)
        {
            // Builds a throwaway identity from the model and serial, with index -1 and empty
            // strings. Whether it matches depends on how the stored identities' Equals compares
            // it.
            return GetPulserReceivers(new InstrumentId_Diag(modelName, serialNum, -1, "", ""));
        }//GetPulserReceivers(mdl,sn)

        //------------------------
        protected override void doShutdown()
        {
            ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::Shutdown");
            // Shutdown performs exactly the same teardown as Reset.
            Reset();
        }//doShutdown()

        //------------------
        public override bool Reset()
        {
            ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::Reset - releasing " + this.m_instruments.Count + "instruments");

            // Discovery is turned off first, so a later enable is seen as a fresh change and
            // builds the instruments again.
            this.InstrumentDiscoveryEnable = false;

            // Each instrument closes its receivers' forms before the list is emptied.
            foreach (Instrument_Diag inst in this.m_instruments)
                inst.Shutdown();

            m_instruments.Clear();

            // Only the stored open options are cleared. NumInstruments, the receiver count and the
            // flags keep their last values into the next discovery unless new options replace
            // them.
            m_OpenCriteria.RemoveAllOpenOptions();

            // Reports success unconditionally.
            return true;
        }//Reset()

        //----------------------------
        //--------- begin SIMULATOR-SPECIFIC METHODS
        //----------------------------
        internal void RemovePulserReceiver(PulserReceiver_Diag prInst)
        {
            ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib::RemovePulserReceiver - removing: " + prInst.Id.ToString());
            // The owning instrument is found from the receiver's InstrumentId; if no instrument
            // matches, nothing is shut down.
            Instrument_Diag instr = getInstrument(prInst.Id.InstrumentId);
            if(instr != null)
                instr.ShutdownPulserReceiver(prInst);

        }//RemovePulserReceiver

        // A null identity is ignored. An unknown one makes getInstrument return null, which both
        // attach and detach then ignore.
        internal void AttachOrDetachInstrument(ValroLio.IInstrumentIdentity instrId, bool attached)
        {
            if (instrId != null)
            {
                if (attached)
                    attachInstrument(getInstrument(instrId));
                else
                    detachInstrument(getInstrument(instrId));
            }
        }//AttachOrDetachInstrument

        //------------------
        protected Instrument_Diag getInstrument(ValroLio.IInstrumentIdentity instrId)
        {
            // Returns null when no instrument's identity is the same object as instrId.
            Instrument_Diag instr = null;
            foreach (Instrument_Diag inst in m_instruments)
            {
                if (inst.Id == instrId)
                {
                    instr = inst;
                    break;
                }
            }//foreach (Instrument_Diag inst in m_instruments)
            return instr;
        }//getInstrument

        //------------------
        protected void attachInstrument(Instrument_Diag instr, bool bMorePending = false)
        {
            if (instr != null)
            {
                // Each receiver is marked attached, and its identity is collected in list order
                // for the new-instrument event. Called without bMorePending, as from
                // AttachOrDetachInstrument, the event carries ACTIVE only.
                List<ValroLio.IPulserReceiverIdentity> prIds = new List<ValroLio.IPulserReceiverIdentity>();
                //- attach each PR
                foreach (PulserReceiver_Diag pr in instr.PulserReceiverList)
                {
                    pr.AttachedStateChanged(true);
                    prIds.Add(pr.Id);
                }
                //- fire new instrument event
                base.sendEvent(ValroLio.EventArgsInstrumentDiscovered.CreateNewInstrumentEvent(instr.Id, prIds.ToArray(),
                    bMorePending
                        ? ValroLio.DiscoveryStateFlags.ACTIVE | ValroLio.DiscoveryStateFlags.PENDING
                        : ValroLio.DiscoveryStateFlags.ACTIVE));
            }
        }//attachInstrument

        //------------------
        protected void detachInstrument(Instrument_Diag instr)
        {
            if (instr != null)
            {
                // Only forces each receiver to detach; unlike attaching, no discovery event is
                // sent from here.
                foreach (PulserReceiver_Diag pr in instr.PulserReceiverList)
                    pr.ForceDetach();
            }
        }//detachInstrument

        //----------------------------
        //--------- END SIMULATOR-SPECIFIC METHODS
        //----------------------------

        //========================
        //=== Library Class / Constructor
        //========================
        //----------------------------
        //--------- Constructor
        //----------------------------
        protected internal JalviRoLib()
        {
            MdiParentForm = null; //<-- READ THIS: if the using App wants MDI window-child management, 
                                  // supply their MDI-Parent form (not necessarily a Main-Form) before setting OpenOptions
            ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib object constructed");
            // The criteria and the list are created before any other member can use them; Reset
            // and every lookup depend on both being non-null.
            m_OpenCriteria = new ValroLio.InstrumentOpenCriteria();
            m_instruments = new List<Instrument_Diag>();

            // Defaults are applied first so the standard-input check below can override two of
            // them.
            NumInstruments = DEFAULT_NUM_INSTRUMENTS;
            NumPulserReceiversPerInstrument = DEFAULT_NUM_PULSER_RECEIVERS;
            m_showSimulatorWindowsOnStartup = DEFAULT_SHOW_SIM_WINDOWS;
            ConnectOnOpen = DEFAULT_CONNECT_ON_OPEN;

            TimeoutMSec = DEFAULT_TIMEOUT_MSEC;

            // When standard input is not Stream.Null, windows start hidden and ConnectOnOpen is
            // set. Open options can still change both later, though hidden windows force
            // ConnectOnOpen back to true.
            if (Console.OpenStandardInput() != Stream.Null)
            {
                //- reset defaults for automation simulators
                m_showSimulatorWindowsOnStartup = false;
                ConnectOnOpen = true;
            }

        }//constructor

        //============================================
        //========================
        //=== Instrument Class
        //========================
        protected internal class Instrument_Diag
        {
            //----------------------------
            public ValroLio.IInstrumentIdentity Id { get; protected set; }
            /// <summary>
            /// Receivers are only appended in the constructor and removed one at a time by
            /// ShutdownPulserReceiver.
            /// </summary>
            public List<PulserReceiver_Diag> PulserReceiverList { get; protected set; }

            //------------------
            public Instrument_Diag(int instrIdx, int numPulserReceivers,
                                   JalviRoLib lib)
            {
                //- setup instr ID
                Id = new InstrumentId_Diag(instrIdx, lib.PluginName);

                this.PulserReceiverList = new List<PulserReceiver_Diag>();

                // Gives each receiver an index across all instruments: instrIdx *
                // numPulserReceivers + i. For example, instrument 1 with 2 receivers gives indices
                // 2 and 3, which stay distinct because discovery uses one count for every
                // instrument.
                var baseIndex = instrIdx * numPulserReceivers;
                for (int i = 0; i < numPulserReceivers; i++)
                {
                    ValroLio.JSRDotNET_Logger.logstrSignificant("JalviRoLib.Instrument constructor creating pulser receiver # " + i);
                    // The receiver identity itself uses the local index i, so instrument 1's
                    // receivers are identified as 0 and 1 under its Id.
                    PulserReceiverList.Add(new PulserReceiver_Diag(lib, new ValroLio.PulserReceiverIdentity(Id, i), baseIndex++));
                }

            }//constructor

            public void Shutdown()
            {
                // The loop runs over a copy, so any change to PulserReceiverList while forms close
                // cannot break the enumeration.
                foreach (PulserReceiver_Diag pr in PulserReceiverList.ToArray())
                {
                    pr.CloseForm();
                }//foreach (PulserReceiver_Diag pr in PulserReceiverList)

            }//Shutdown
            
            //------------------
            public void ShutdownPulserReceiver(PulserReceiver_Diag prInst)
            {
                // The receiver is shut down before it leaves the list, so it is still listed while
                // its Shutdown runs.
                prInst.Shutdown();
                PulserReceiverList.Remove(prInst);
            }//ShutdownPulserReceiver
            
        }//class Instrument

    }//class JalviRoLib
}//namespace JalviRo
