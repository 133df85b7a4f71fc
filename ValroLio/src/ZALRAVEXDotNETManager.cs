using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;

namespace ValroLio {
	public class ZALRAVEXDotNETManager : PulserReceiverBase, IPluginManager {

		#region Fields
		/// <summary>
		/// ManagerState moves NOT_STARTED, then PLUGINS_LOADED after LoadPlugins, then RUNNING once
		/// discovery is toggled; Shutdown passes through SHUTTING_DOWN and ends at NOT_STARTED.
		/// </summary>
		public enum MANAGER_STATE {
			NOT_STARTED = 0,              // default state
			PLUGINS_LOADED = 1,           // plugins loaded - (after LoadPlugins)
			RUNNING = 2,                  // manager is running - commands will be executed.  Else no
			SHUTTING_DOWN = 3,            // manager is shutting down - all APIs will fail.
			// no external way to set this state.  Get only
		}

		public MANAGER_STATE ManagerState { get; protected set; }

		// dictionary that records the state of each plugin assembly
		internal class PluginStatus {
			internal DiscoveryStateFlags LatestDiscoverState { get; set; } = DiscoveryStateFlags.NONE;
			internal bool HaveReceivedComplete { get; set; } = false;
			internal PluginStatus() {
			}
		}
		private Dictionary<string, PluginStatus> m_dictLibStatus;

		private bool m_bPluginsAvailable;
		public bool ArePluginsAvailable { get { return m_bPluginsAvailable; } }

		public bool PluginsLoaded { get {
			return ((m_pluginHelper != null) && (m_pluginHelper.PluginsLoaded));
		} }

		// helper private class
		private ZalravexPluginHelper m_pluginHelper;


		// use by API object's Get/Set to determine if ok to write property
		// The library that controls the 'current active' pulser
		private IJSRDotNET m_curLib = null;

		// The 'current active' pulser
		private IPulserReceiver m_curPR = null;

		// The 'current active' pulser's id
		// save this to reduce need to call across assembly boundaries
		private IPulserReceiverIdentity m_curPRID = null;

		private static readonly int TIMEOUT = 2000;

		private object m_oLastExceptionLock = new object();
		public Exception LastExceptionOrNull {
			get {
				Exception eeReturn = null;
				lock (m_oLastExceptionLock) {
					eeReturn = m_lastExceptionOrNull;
				}
				return eeReturn;
			}
			// Only the first exception is kept; later assignments are ignored until the program
			// clears it by setting null.
			set {  // PERMIT ONLY WRITE ONCE semantics
				lock (m_oLastExceptionLock) {
					if (m_lastExceptionOrNull == null || value == null) {
						m_lastExceptionOrNull = value;
					}
				}
			}
		}
		public string LastExceptionContextMessage { get; internal set; }

		// We will maintain 2 dictionaries here in the Manager
		// Dictionary key's are in the format   "model, serialNum, prIdx"
		private Dictionary<string, IJSRDotNET> m_ManagedLibs;
		// one for Pulser/Receiver-specific info
		private Dictionary<string, IJSRDotNET> m_dictPRLibs;
		// one for the 'accessible' Pulser Receivers - intended for external access
		private Dictionary<string, IPulserReceiver> m_dictPRs;

		// use this with Pulser/Rcvr dictionary to track which pulsers have detached
		private List<string> m_listDetachedPRs;

		//////////////////////////////////////////////////////
		//
		//      Threads & Notifications/Requests
		//
		private bool m_bKillRequestThread;
		private bool m_bKillNotificationThread;
		private AutoResetEvent m_evtRequestQueued;
		private AutoResetEvent m_evtNotificationQueued;
		private Thread m_threadRequest;
		private Thread m_threadNotify;
		//
		///////////////////////////////////////////////////////
		private AutoResetEvent m_evtPulserSelectComplete;

		// for the background discovery enable thread
		private ZALRAVEXDotNET_Form uiThreadForm;

		// 'Simple' members - accessed only by this class
		private Exception m_lastExceptionOrNull;
		// JULY 2022 list of pulsers we have recieved new instrument notifies from but we have not added yet
		// These pulsers may be still in the process of waiting for connections to 'open' before
		// sending notification that we can end the discovery process
		private List<IPulserReceiverIdentity> m_listPendingPRs;

		// Request queue
		private Queue<EventArgsManagerRequest> m_requestQueue;

		// Notify queue
		private Queue<EventArgsManagerNotify> m_notifyQueue;

		// properties for Plugin Helper:
		public string PluginPath { get; set; } = null;

		// Manager has its own manual state machine to separate the
		// acquisition functions from the applications thread, maintaining
		// compatibility with the V2 implementation

		// MANAGER READ/WRITE
		// Because Manager can receive ja ZALRAVEXException from a plugin, that errored-out
		// during a manager request (discovery, notification), the Manager itself will
		// store the ja exception as LastExceptionOrNull

		// MANAGER READ ONLY
		// The code to proces REQUEST_TYPE.PROPERTY_READ/WRITE needs these
		// they are accessed only internally - writing to them has no external effect
		internal Queue<PropReadWriteInfo> m_queuePropRead;

		#endregion /////////////////////////////////////////////////////////////

		#region Notification Event //////////////////////////////

		// From Main Manager  AFTER receiving Request (PROPERTY_READ, ADD_PULSER...)
		//         along with PulserReceiver With which to send the Notification
		public event EventHandler<EventArgsManagerNotify> NotifyEventHandler;

		/// <summary>
		/// Builds the dictionary key "model, serialNum, prIdx", for example ("DPR", "1234", 0)
		/// gives "DPR, 1234, 0". Returns "" for a null identity, a null InstrumentId, a blank model
		/// or serial, or a negative index.
		/// </summary>
		public static string MakeIdString(IPulserReceiverIdentity prId) {
			if ((prId == null) || (prId.InstrumentId == null)) return "";
			return MakeIdString(prId.InstrumentId.ModelName, prId.InstrumentId.SerialNum, prId.PulserReceiverIndex);
		}
		public static string MakeIdString(string model, string serialNum, int idxPR) {
			if (String.IsNullOrWhiteSpace(model) || String.IsNullOrWhiteSpace(serialNum) || (idxPR < 0)) return "";
			// Model and serial are trimmed so that keys built from padded inputs still match.
			// ParseIdString relies on a comma being the separator, so a model or serial that
			// contains a comma would not parse back.
			return string.Format("{0}, {1}, {2}", model.Trim(), serialNum.Trim(), idxPR);
		}
		/// <summary>
		/// Inverse of MakeIdString. It throws on blank input, on any count of comma-separated parts
		/// other than 3, or on a non-integer index, so "DPR, 1234, 0" gives ("DPR", "1234", 0).
		/// </summary>
		public static void ParseIdString(string sID, out string model, out string serialNum, out int idxPR) {
			model = ""; serialNum = ""; idxPR = -1;
			if (String.IsNullOrWhiteSpace(sID)) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "ZALRAVEXDotNETManager.ParseIdString sID string is null/empty");
			}
			string[] words= sID.Split(',');
			if (words.Length != 3) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("ZALRAVEXDotNETManager.ParseIdString expected id string with 3 words. Instead got {0}.  String: '{1}'", words.Length, sID));
			}
			model = words[0].Trim();
			serialNum = words[1].Trim();
			if (!Int32.TryParse(words[2].Trim(), out idxPR)) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.VALUE_OUT_RANGE, String.Format("ZALRAVEXDotNETManager.ParseIdString could not parse idxPR integer '{0}' into number", words[2]));
			}
			return;
		}
		#endregion //////// Notification Event ////////////////

		#region Constructors ////////////////////////////////////
		// GENERAL USE CONSTRUCTOR
		//		optional 'plugin path' override
		public ZALRAVEXDotNETManager(string strPluginPath = null) : base() {

			// Fields and both worker threads are created before PluginPath is set; the threads
			// start running as soon as the object is constructed.
			createFieldsAndStartThreads();
			PluginPath = strPluginPath;
		} // end constructor() //////////////////////////////
		#endregion Constructors ///////////////////////////////////


		#region Access plugins ///////////////////////////////////
		// return metadata of each plugin currently 'loaded'
		public string[] GetPluginNames() {
			if (PluginsLoaded) return m_pluginHelper.GetPluginNames();
			else return new string[0];
		}
		// return each plugin currently 'loaded'
		public IJSRDotNET GetPluginLibraryInstance(string strPluginName) {
			if (PluginsLoaded) return m_pluginHelper.GetPluginLibraryInstance(strPluginName);
			else return null;
		}
		// return the plugin name for a plugin - as it was exported (without type exten "ZALRAVEXDotNETLib")
		public string GetPluginNameFromLibraryInstance(IJSRDotNET lib) {
			if (PluginsLoaded) return m_pluginHelper.GetPluginNameFromLibraryInstance(lib);
			else return String.Empty;
		}
		public IJSRDotNETLibMetadata GetPluginLibraryMetadata(string strPluginName) {
			if (PluginsLoaded) return m_pluginHelper.GetPluginLibraryMetadata(strPluginName);
			else return new ExportZALRAVEXDotNETLibAttribute();	// IJSRDotNETLibMetadata instance with default values
		}
		#endregion Access plugins ///////////////////////////////

		#region Entry /////////////

		/// <summary>
		/// Discovery is disabled on every library before the worker threads are stopped, so
		/// libraries stop raising new discovery events into queues that are about to be cleared.
		/// </summary>
		public void Shutdown() {
			// NOTE - this should stop all processing, and clear all manager fields to the
			// 'startup' values
			// by default, discovery is enabled
			ManagerState = MANAGER_STATE.SHUTTING_DOWN;
			m_bPluginsAvailable = false;
			foreach (IJSRDotNET lib in m_ManagedLibs.Values) {
				// shutdown discovery threads, at least
				lib.InstrumentDiscoveryEnable = false;
			}

			lock (m_queuePropRead) { m_queuePropRead.Clear(); }
			m_bKillRequestThread = true;
			m_bKillNotificationThread = true;
			// Both kill flags are set before the events are signalled, so each thread wakes and
			// sees its flag. Without the Set calls, a thread blocked in WaitOne would never return
			// and Join would time out.
			m_evtNotificationQueued.Set();
			m_evtRequestQueued.Set();
			// Each thread gets up to 2000 ms to exit on its own before it is aborted.
			if (!m_threadRequest.Join(2000)) m_threadRequest.Abort();
			if (!m_threadNotify.Join(2000)) m_threadNotify.Abort();

			// Clear all the main dictionaries and list and selection flags
			m_ManagedLibs.Clear();
			m_dictLibStatus.Clear();
			m_dictPRLibs.Clear();
			m_dictPRs.Clear();
			m_curLib = null;
			m_curPR = null;
			m_curPRID = null;
			m_listPendingPRs.Clear();

			// Clear request / notify queues
			m_requestQueue.Clear();
			m_notifyQueue.Clear();

			// We now create UI thread on-demand, but no need to take up resources if we never
			// enabled this
			if (uiThreadForm != null) {
				uiThreadForm.Shutdown();
				uiThreadForm = null;
			}
			// clear plugin helper last - this should remove all instruments
			if (m_pluginHelper != null) {
				m_pluginHelper.Shutdown();
				m_pluginHelper = null;
			}
			// Now we can allow new commands to go through
			ManagerState = MANAGER_STATE.NOT_STARTED;
		}

		public Dictionary<string, List<string>> GetPluginLibOpenOptions(string strPluginName) {
			// return the available 'open options' for the currently loaded plugin with 'opening criteria'
			Dictionary<string, List<string>> dictReturn = null;
			if (PluginsLoaded) {
				m_pluginHelper.ConvertPluginType(strPluginName);
				IJSRDotNET lib = m_pluginHelper.GetPluginLibraryInstance(strPluginName);
				if ((lib != null) && (lib.InstrumentOpenCriteria != null)) {
					dictReturn = lib.InstrumentOpenCriteria.GetOpenOptionsSpec();
				}
			}
			if (dictReturn == null) dictReturn = new Dictionary<string, List<string>>();
			return dictReturn;
		}


		// The 'opening criteria' and other optional criteria is available if one wants to set it
		public InstrumentOpenCriteria GetPluginOpenOptions(string strPluginName) {
			InstrumentOpenCriteria critReturn = null;
			if (!PluginsLoaded) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PLUGINS_NOT_LOADED, "Plugins not loaded - Open Options not available.");
			string key = m_pluginHelper.ConvertPluginType(strPluginName);
			if (m_ManagedLibs.ContainsKey(key)) {
				IJSRDotNET lib = m_ManagedLibs[key];
				critReturn = lib.InstrumentOpenCriteria;
			}
			return critReturn;
		}
		// convenient forwards ///////////////
		public void AddPluginOpenOption(string strPluginName, string optionName, string optionValue) {
			InstrumentOpenCriteria crit=GetPluginOpenOptions(strPluginName);
			if (crit == null) return;
			crit.AddOpenOption(optionName, optionValue);
		}
		public void RemoveAllOpenOptions(string strPluginName) {
			InstrumentOpenCriteria crit = GetPluginOpenOptions(strPluginName);
			if (crit == null) return;
			crit.RemoveAllOpenOptions();
		}

		////////////////////////////////////////////////////////////////////
		//
		//		Detection   enable / disable 
		public void SetDiscoveryEnable(bool bEnable) {
			// check if UI thread is running - if not, start it now and WAIT till its running
			// THEN request to start Discovery (don't need to wait for this)
			// Mono's X11 driver shares one event queue among UI threads: a second message loop steals the
			// events the program's own UI thread waits for and hangs it, so there discovery runs inline.
			if (uiThreadForm == null && !Application.MessageLoop && Environment.OSVersion.Platform == PlatformID.Win32NT) {
				uiThreadForm = new ZALRAVEXDotNET_Form(false);
				uiThreadForm.OnDiscoveryEnable += setDiscoveryEnable;
				uiThreadForm.Run();
			}
			if (uiThreadForm != null) {
				uiThreadForm.DiscoveryEnable(bEnable);
			} else {
				setDiscoveryEnable(null, bEnable);
			}
		}
		// the 'actual' callback
		protected void setDiscoveryEnable(object sender, bool bEnable) {
			bool bIsEnabled = true;
			ManagerState = MANAGER_STATE.RUNNING;
			foreach (IJSRDotNET lib in m_ManagedLibs.Values) {
				bIsEnabled = bIsEnabled && lib.InstrumentDiscoveryEnable;
				if (!lib.InstrumentDiscoveryEnable) {
					// we are not already enabled: update the discover state
					string sPluginName = GetPluginNameFromLibraryInstance(lib);
					if ((sPluginName.Length > 0) && m_dictLibStatus.ContainsKey(sPluginName)) {
						PluginStatus ss = m_dictLibStatus[sPluginName];
						ss.LatestDiscoverState = DiscoveryStateFlags.NONE;
					}
				}
				lib.InstrumentDiscoveryEnable = bEnable;
			}
			if (!bIsEnabled) {
				EventHandler<EventArgsManagerNotify> evtNotify = NotifyEventHandler;
				if (evtNotify != null) {
					evtNotify(this, EventArgsManagerNotify.CreateDiscoveryStartedEvent(String.Empty,DiscoveryStateFlags.ACTIVE|DiscoveryStateFlags.PENDING));
				}
			}
		}
		//	 End Detection enable/disable ///
		/////////////////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////
		//
		// READ/WRITE:
		// Property source: for GET/SET PROPERTIES,   Dummy notification handler sets value  /////////////////////////////////////////
		private object requestPropertyRead(IPulserReceiverIdentity id, string strProp) {
			// Before any pulser is selected the id is null: that is refused as not selected.
			if (id == null) CheckSelected(strProp);
			JSRDotNET_Logger.logMessage("******** requestPropertyRead name: " + strProp + " id: " + id.ToString());
			string model = id.InstrumentId.ModelName;
			string serial = id.InstrumentId.SerialNum;
			int idxPR = id.PulserReceiverIndex;
			string sPR = MakeIdString(model, serial, idxPR);
			bool bDetached;
			lock (m_listDetachedPRs) { bDetached = m_listDetachedPRs.Contains(sPR); }
			if (bDetached) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not read property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
			}
			CheckSelected(strProp);
			// lock until data is available and 'wait obj' is set
			PropReadWriteInfo info = (new PropReadWriteInfo(id, strProp));
			EventArgsManagerRequest args = EventArgsManagerRequest.CreatePropReadEvent(id, strProp);
			// The info is enqueued before the request is posted so the request thread always finds
			// an entry to dequeue; posting first could let the handler see an empty queue and
			// return without ever signalling m_evtDone, leaving the caller to time out.
			lock (m_queuePropRead) { m_queuePropRead.Enqueue(info); }
			PostRequest(this, args);
			// The caller blocks for at most TIMEOUT (2000 ms) on the request thread; a read that
			// takes longer still completes later, but its result is discarded because nothing
			// waits for that info any more.
			if (!((info.m_evtDone).WaitOne(TIMEOUT))) {
				// wait time out
				// check if detached before reporting time-out error
				lock (m_listDetachedPRs) { bDetached = m_listDetachedPRs.Contains(sPR); }
				if (bDetached) {
					if (bDetached) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not read property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
				} else {
					throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, "ZALRAVEXDotNETManager.requestPropertyRead timed out while trying to read prop: " + strProp);
				}
			}
			// The request thread stores failures in info.m_exception instead of throwing, so the
			// exception is rethrown here on the caller's thread.
			if (info.m_exception != null) {
				bool bDetached2;
				lock (m_listDetachedPRs) { bDetached2 = m_listDetachedPRs.Contains(sPR); }
				if (bDetached2) {
					throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not read property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
				}
				throw info.m_exception;
			}
			return info.m_result;
		}
		private void requestPropertyWrite(IPulserReceiverIdentity id, string strProp, object data) {
			// Before any pulser is selected the id is null: that is refused as not selected.
			if (id == null) CheckSelected(strProp);
			JSRDotNET_Logger.logstr(JSRDotNET_Logger.LOGLEVEL.MESSAGE, "strProp = " + strProp);
			string model = id.InstrumentId.ModelName;
			string serial = id.InstrumentId.SerialNum;
			int idxPR = id.PulserReceiverIndex;
			JSRDotNET_Logger.logstr(JSRDotNET_Logger.LOGLEVEL.MESSAGE, "idxPR = " + idxPR.ToString());
			string sPR = MakeIdString(model, serial, idxPR);
			bool bDetached;
			lock (m_listDetachedPRs) { bDetached = m_listDetachedPRs.Contains(sPR); }
			if (bDetached) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not write property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
			// write property triggers a notification - to the async manager to write it
			CheckSelected(strProp);
			PropReadWriteInfo info = (new PropReadWriteInfo(id, strProp, data));
			EventArgsManagerRequest args = EventArgsManagerRequest.CreatePropWriteEvent(id, strProp);
			lock (m_queuePropRead) { m_queuePropRead.Enqueue(info); }
			PostRequest(this, args);
			if (!((info.m_evtDone).WaitOne(TIMEOUT))) {
				lock (m_listDetachedPRs) { bDetached = m_listDetachedPRs.Contains(sPR); }
				if (bDetached) {
					if (bDetached) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not write property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
				} else {
					throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, "ZALRAVEXDotNETManager.requestPropertyWrite timed out while trying to write prop: " + strProp);
				}
			}
			if (info.m_exception != null) {
				// if pulser exists, get the details, else, use the pre-stored info
				lock (m_listDetachedPRs) { bDetached = m_listDetachedPRs.Contains(sPR); }
				if (bDetached) {
					if (bDetached) throw new ExceptionZALRAVEXDotNET(ERROR_CODE.DEVICE_NOT_FOUND, "Error: Could not write property '" + strProp + "' from '" + id.ToString() + "' because device has detached.");
				} else throw info.m_exception;
			}
		}

		/// <summary>
		/// With no arguments it clears the selection and posts PRChanged with a null id. Selecting
		/// the pulser that is already selected does nothing and posts nothing. An id found in
		/// neither dictionary throws NOT_FOUND.
		/// </summary>
		private void rawSelectPulserReceiver(string sModel = "", string sSerialNum = "", int idxPR = -1) {
			// set all the current pointers to null/empty

			if (String.IsNullOrWhiteSpace(sModel) && String.IsNullOrWhiteSpace(sSerialNum) && (idxPR < 0)) {
				m_curLib = null;
				m_curPR = null;
				m_curPRID = null;
				PostNotification(EventArgsManagerNotify.CreatePRChangedEvent("", null));
				return;
			} else {
				string sTarget = MakeIdString(sModel, sSerialNum, idxPR);

				// see if we can find the pair corresp to these args in either dictionary
				IPulserReceiver prTest = findPulserReceiver(sModel, sSerialNum, idxPR);
				IJSRDotNET libFound = findLibrary(sModel, sSerialNum);

				// keep a tally of names found matching sModel and sSerialNum (Should be unique, but if not,
				//		then check index
				string libName = String.Empty;
				if ((prTest != null) && (libFound != null)) {
					if (m_curPR != null)
						if (m_curPRID.Equals(prTest.Id)) {
							// it's the same pulser - do nothing
							return;
						}
					m_curLib = libFound;
					m_curPR = prTest;
					m_curPRID = prTest.Id;
					// reverse-map the instance to the library name
					if (m_curLib != null) libName = GetPluginNameFromLibraryInstance(m_curLib);
					//
					if (m_curPR != null) PostNotification(EventArgsManagerNotify.CreatePRChangedEvent(libName, m_curPRID));
				} else {
					// JULY 2022 - user should not attempt to select a pluser if it's not exposed via interface
					throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, String.Format("ZALRAVEXDotNETManager.SelectPulserReceiver('{0}', '{1}', {2}) could not find pulser receiver", sModel, sSerialNum, idxPR));
				}
			}
		}
		public IInstrumentIdentity[] GetInstruments(string pluginName = "") {
			List<IInstrumentIdentity> listReturn = new List<IInstrumentIdentity>();
			if (String.IsNullOrWhiteSpace(pluginName)) {
				foreach (IJSRDotNET lib in m_ManagedLibs.Values) {
					listReturn.AddRange(lib.InstrumentIdentities);
				}
			} else {
				if (m_ManagedLibs.ContainsKey(pluginName)) {
					listReturn.AddRange(m_ManagedLibs[pluginName].InstrumentIdentities);
				}
			}
			return listReturn.ToArray();
		}
		public IPulserReceiverIdentity[] GetPulserReceivers(IInstrumentIdentity instrId = null) {
			// This forward to library is the equivalent of delegating the search to library
			List<IPulserReceiverIdentity> listReturn = new List<IPulserReceiverIdentity>();
			foreach (IPulserReceiver pr in m_dictPRs.Values) {
				if ((instrId == null) || (pr.Id.InstrumentId.Equals(instrId)))
					listReturn.Add(pr.Id);
			}
			return listReturn.ToArray();
		}
		public IPulserReceiver GetPulserReceiver(IPulserReceiverIdentity prID) {
			if ((prID == null) || (prID.InstrumentId == null)) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "ZALRAVEXDotNETManager.GetPulserReceiver - prID is null");
			}
			return findPulserReceiver(prID.InstrumentId.ModelName, prID.InstrumentId.SerialNum, prID.PulserReceiverIndex);
		}
		private IPulserReceiver findPulserReceiver(string sModel, string sSerialNum, int idxPR) {
			string sTarget = MakeIdString(sModel,sSerialNum,idxPR);
			IPulserReceiver prReturn = null;
			lock (m_dictPRs) {
				if (m_dictPRs.ContainsKey(sTarget)) {
					prReturn = m_dictPRs[sTarget];
				}
			}
			return prReturn;
		}

		/// <summary>
		/// Returns the first managed library that reports pulsers for the model and serial;
		/// Dictionary enumeration order decides which one wins when two libraries both claim the
		/// same serial.
		/// </summary>
		private IJSRDotNET findLibrary(string sModel, string sSerialNum) {
			IJSRDotNET libReturn = null;
			foreach (IJSRDotNET lib in m_ManagedLibs.Values) {
				IPulserReceiver[] prs = lib.GetPulserReceivers(sModel, sSerialNum);
				if (prs.Length > 0) {
					libReturn = lib;
					break;
				}
			}
			return libReturn;
		}

		public void AddPluginType(string pluginType) {
			if (String.IsNullOrWhiteSpace(pluginType)) return;
			ZalravexPluginHelper.AddPluginType(pluginType);
		}
		/// <summary>
		///		Get list of 'pluginNames' - we specify these as a list - but we could add a 'filter' for this first.
		///			(We'll leave this for later - and simply pass these on to the path--path points to DLLs which are plugins)
		///			Of all available DLLs, only those with 'ZALRAVEXDotNETLib' exports are considered to be 'plugins'
		///		'Gets' are done on demand after 'Load' instruction, and 'Attach Pulser' instruction
		///		Notifications are sent as Pulsers are discovered / disconnect etc, along with a 'pointer'
		///		to the pulser class - which should provide enough information to assemble a list for the user to select from	
		/// </summary>
		/// 
		public void LoadPlugins(string pluginPath = null) {
			// After Shutdown the worker threads have ended: they start again, with the fields
			// that Shutdown cleared, as at construction.
			if (!m_threadRequest.IsAlive) createFieldsAndStartThreads();
			// save this to load assemblies later
			if (!String.IsNullOrWhiteSpace(pluginPath)) {
				PluginPath = pluginPath;
			}

			if (m_pluginHelper == null) {
				// for first time - use this form
				m_pluginHelper = ZalravexPluginHelper.LoadPlugins(PluginPath);
			} else {
				// for 'repeated' used - only assemble components if needed
				// by definition, do not create new composition container and do not discover exports
				m_pluginHelper.PluginPath = PluginPath;
				m_pluginHelper.AssembleComponents();
			}
			if (PluginsLoaded) ManagerState = MANAGER_STATE.PLUGINS_LOADED;
		}
		/// <summary>
		///		Use these methods after LoadPlugins(), in applications that need to check components prior to the manager actually
		///		using them in managed mode.  Start managed mode with AddManagedPlugin(), bypass it with RemoveManagedPlugin()
		/// </summary>
		public string[] GetManagedPluginNames() {
			return m_ManagedLibs.Keys.ToArray();
		}
		public void AddManagedPlugin(string pluginName) {
			IJSRDotNET newLib = null;

			if (!PluginsLoaded || String.IsNullOrWhiteSpace(pluginName)) return;
			try {
				// instantiate the library slot - use metadata 'type' to build this
				// per library: save / overwrite plugin and state
				// Access pulsers and add to separate dictionary
				newLib = GetPluginLibraryInstance(pluginName);
				if ((newLib != null) && !m_ManagedLibs.ContainsKey(pluginName)) {
					m_ManagedLibs.Add(pluginName, newLib);
					if (!m_dictLibStatus.ContainsKey(pluginName)) m_dictLibStatus.Add(pluginName, new PluginStatus());
					addManagedPulserReceivers(newLib);
					newLib.InstrumentDiscoveredEventHandler += HandlerForDiscoveryEvent;
					m_bPluginsAvailable = true;
				}
			} catch (ExceptionZALRAVEXDotNET eePlugin) {
				LastExceptionOrNull = eePlugin;
				throw;
			}
		}
		public void RemoveManagedPlugin(string pluginName = "") {
			// remove libraries from specified named plug-ins, or if plug-in name is empty, remove all managed libraries
			if (!PluginsLoaded || (m_ManagedLibs.Count <= 0)) return;
			if (String.IsNullOrWhiteSpace(pluginName)) {
				// proceed recursively through all plugins in case key is for 'all libraries'
				string[] aNames = m_ManagedLibs.Keys.ToArray();
				foreach (string name in aNames) {
					if (!String.IsNullOrWhiteSpace(name)) RemoveManagedPlugin(name);
				}
				return;
			} else {
				// try it - may not find it
				try {
					// instantiate the library slot - use metadata 'type' to build this
					// per library: save / overwrite plugin and state
					// Access pulsers and add to separate dictionary
					IJSRDotNET libRem = GetPluginLibraryInstance(pluginName);
					if ((libRem != null) && m_ManagedLibs.ContainsKey(pluginName)) {
						m_ManagedLibs.Remove(pluginName);
						libRem.InstrumentDiscoveredEventHandler -= HandlerForDiscoveryEvent;
						removeManagedPulserReceivers(libRem);
					}
				} catch (ExceptionZALRAVEXDotNET eePlugin) {
					LastExceptionOrNull = eePlugin;
					throw;
				}
			}
		}
		/// <summary>
		/// Registers every pulser the library already knows about under its id key and clears any
		/// detached mark for it, so a re-added library's pulsers become accessible again.
		/// </summary>
		protected void addManagedPulserReceivers(IJSRDotNET lib) {
			if (lib == null) return;
			foreach (IInstrumentIdentity instr in lib.InstrumentIdentities) {
				foreach (IPulserReceiver pr in lib.GetPulserReceivers(instr)) {
					string sPulserID = MakeIdString(pr.Id);
					lock (m_dictPRLibs) {
						if (!m_dictPRLibs.ContainsKey(sPulserID)) m_dictPRLibs.Add(sPulserID, lib);
						if (!m_dictPRs.ContainsKey(sPulserID)) m_dictPRs.Add(sPulserID, pr);	// Interface to be accessed externally
					}
					lock (m_listDetachedPRs) {
						if (m_listDetachedPRs.Contains(sPulserID)) m_listDetachedPRs.Remove(sPulserID);
					}
				}
			}
		}

		/// <summary>
		/// The reverse of adding: the current selection is cleared if it belongs to this library,
		/// and each pulser is then marked detached so any read or write still pending on it fails
		/// as detached.
		/// </summary>
		protected void removeManagedPulserReceivers(IJSRDotNET lib) {
			if (lib == null) return;
			// by definition, if current pulser's from library being removed, 'detach' the pulser before removing
			foreach (IInstrumentIdentity instr in lib.InstrumentIdentities) {
				foreach (IPulserReceiver pr in lib.GetPulserReceivers(instr)) {
					if ((m_curPRID != null) && m_curPRID.Equals(pr.Id)) {
						rawSelectPulserReceiver("", "", -1);
					}
					string sPulserID = MakeIdString(pr.Id);
					lock (m_dictPRLibs) {
						if (m_dictPRLibs.ContainsKey(sPulserID)) m_dictPRLibs.Remove(sPulserID);
						if (m_dictPRs.ContainsKey(sPulserID)) m_dictPRs.Remove(sPulserID);	// Interface to be accessed externally
					}
					lock (m_listDetachedPRs) {
						if (!m_listDetachedPRs.Contains(sPulserID)) m_listDetachedPRs.Add(sPulserID);
					}
				}
			}
		}
		// Use by API - queues a Request for the Async Manager
		public void SetCurrentPulserReceiver(IPulserReceiverIdentity prID = null) {
			EventArgsManagerRequest args = EventArgsManagerRequest.CreateSelectPREvent(prID);
			PostRequest(this, args);
			if (!((m_evtPulserSelectComplete).WaitOne(TIMEOUT))) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, "ZALRAVEXDotNETManager.SetCurrentPulserReceiver() timed out");
			}
		}
		// Alternate version - special 'diesirable' in case same serial number entry
		// found in two different libraries
		public void SetCurrentPulserReceiver(string model, string serialNum, int idxPR) {
			IPulserReceiver pr = findPulserReceiver(model, serialNum, idxPR);
			if (pr == null) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, String.Format("ZALRAVEXDotNETManager.SelectPulserReceiver('{0}', '{1}', {2}) could not find pulser receiver", model, serialNum, idxPR));
			}
			SetCurrentPulserReceiver(pr.Id);
		}

		// Get the info strings of the pulser/receiver
		public string[] GetPulserReceiverInfo(IPulserReceiverIdentity id) {
			if (id != null && id.InstrumentId != null) {
				return GetPulserReceiverInfo(id.InstrumentId.ModelName, id.InstrumentId.SerialNum, id.PulserReceiverIndex);
			} else {
				return new string[0];
			}
		}

		public string[] GetPulserReceiverInfo(string model, string serialNum, int idxPR) {
			IPulserReceiver pr = findPulserReceiver(model,serialNum,idxPR);
			if (pr == null) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, String.Format("ZALRAVEXDotNETManager.GetPulserReceiverInfo('{0}', '{1}', {2}) could not find pulser receiver", model, serialNum, idxPR));
			}
			return pr.Info;
		}

		//-----------------------------------------------------------------------------------
		//
		//		Handle discovery notification from libraries
		private void HandlerForDiscoveryEvent(object sender, EventArgsInstrumentDiscovered args) {
			int i;
			IJSRDotNET lib = null;
			PluginStatus pluginStatus = null;
			string sPluginName = String.Empty;
			if (sender is IJSRDotNET) {
				lib = (IJSRDotNET)sender;
				sPluginName = GetPluginNameFromLibraryInstance(lib);
				if (m_dictLibStatus.ContainsKey(sPluginName)) {
					pluginStatus = m_dictLibStatus[sPluginName];
					pluginStatus.LatestDiscoverState = args.DiscoverState;
				}
			}
			//
			switch (args.NotifyType) {
				case DiscoveryEventType.NEW_INSTRUMENT: {
						// Handle any and all Pulser/Receivers that are reported in the notification
						for (i = 0; i < args.PulserReceiverIds.Length; i++) {
							lock (m_listPendingPRs) { m_listPendingPRs.Add(args.PulserReceiverIds[i]); }
							PostRequest(this, EventArgsManagerRequest.CreateAddPREvent(args.PulserReceiverIds[i]));
						}
						break;
					}
				case DiscoveryEventType.DISCOVERY_STARTED: {
						break;
					}
				case DiscoveryEventType.DISCOVERY_COMPLETE: {
						bool allplugins = true;
						if (pluginStatus != null) pluginStatus.HaveReceivedComplete = true;
						string[] plugins = GetPluginNames();
						foreach (string plugin in plugins) {
							// Discovery is complete only when every loaded plugin that has a
							// status entry has reported completion. Loaded plugins without an
							// entry are not counted.
							if (m_dictLibStatus.ContainsKey(plugin) && !m_dictLibStatus[plugin].HaveReceivedComplete) {
								allplugins = false; break;
							}
						}
						if (allplugins) {
							// wait until any pending pulser/rceivers send their notify-and-add messages
							// before sending the 'end discovery' message
							Thread t = new Thread(WaitForPendingPulserReceiversToNotifyThenSendComplete);
							t.Name = "sendCompleteNotifyThread";
							t.Priority = ThreadPriority.BelowNormal;
							t.Start();
						}
						break;
					}
				default: {
						// any other discovery state is reported to the app as an error notification
						string sErrorType = "";
						string sStackTrace = "";
						string sContext = "Discovery Notifystate: " + args.NotifyType.ToString();
						if (args.ZALRAVEXException != null) {
							sContext = args.ZALRAVEXException.Message;
							if (args.ZALRAVEXException.InnerException != null) {
								sErrorType = String.Format("Err: {0} base excptn: {1}", args.ZALRAVEXException.ErrorCode, args.ZALRAVEXException.GetBaseException().GetType().ToString());
								sStackTrace = args.ZALRAVEXException.GetBaseException().ToString();
							} else {
								sErrorType = String.Format("Errorcode: {0} occurred", args.ZALRAVEXException.ErrorCode);
								sStackTrace = args.ZALRAVEXException.ToString();
							}
						}
						PostNotification(EventArgsManagerNotify.CreateErrorEvent(sPluginName, sErrorType, sContext, sStackTrace, args.DiscoverState));
						break;
					}
			}
		}
		/// <summary>
		/// Polls the pending list every 250 ms and posts DiscoveryComplete once it is empty. If the
		/// request thread is being killed, it exits without posting.
		/// </summary>
		private void WaitForPendingPulserReceiversToNotifyThenSendComplete() {
			int iPendingCount = 0;
			while (!m_bKillRequestThread) {
				iPendingCount = 0; lock (m_listPendingPRs) { iPendingCount = m_listPendingPRs.Count; }
				if (iPendingCount == 0) {
					PostNotification(EventArgsManagerNotify.CreateDiscoveryCompleteEvent(String.Empty, DiscoveryStateFlags.ACTIVE));
					return;
				}
				Thread.Sleep(250);
			}
		}

		//		End notification from libraries
		//
		///////////////////////////////////////////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////////
		//			Primary request HANDLERS
		//

		// Async Manager (ZALRAVEXDotNETManager) executes ADD_PULSER_RCVR
		private void handle_ADD_PULSER_RCVR(EventArgsManagerRequest args) {
			string sModel = args.Model;
			string sSerialNum = args.Serial;
			int idxPR = args.PRIndex;
			bool bIsNewPulserReceiver = true;
			string sPulserID = MakeIdString(sModel, sSerialNum, idxPR);
			// tracking Pulser/Receivers added using an available library.
			// unlike V2, Pulser/Receivers are only added after being reported
			// as 'available' by the discovery thread
			IJSRDotNET newLib = findLibrary(sModel, sSerialNum);
			IPulserReceiver newPulser = null;
			if (newLib == null) {
				RemovePulserReceiverFromPendingList(sModel, sSerialNum, idxPR);
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, String.Format("HandlerForDiscoveryEvent (lib==null)  model = '{0}' and serialNum= '{1}'", sModel, sSerialNum));
			} else {
				// get a reference to pulser
				newPulser = newLib.GetPulserReceiver(args.PulserReceiverId);
				if (newPulser == null) {
					RemovePulserReceiverFromPendingList(sModel, sSerialNum, idxPR);
					throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NOT_FOUND, String.Format("HandlerForDiscoveryEvent (pulser==null)  model = '{0}' and serialNum= '{1}', idx= {2}", sModel, sSerialNum, idxPR));
				}
			}
			// Add Pulser & Receiver Combo to dictionary
			lock (m_dictPRLibs) {
				lock (m_listDetachedPRs) { if (m_listDetachedPRs.Contains(sPulserID)) m_listDetachedPRs.Remove(sPulserID); }
				if (m_dictPRLibs.ContainsKey(sPulserID)) {
					bIsNewPulserReceiver = false;
				} else {
					m_dictPRLibs.Add(sPulserID, newLib);
				}
				if (m_dictPRs.ContainsKey(sPulserID)) {
					bIsNewPulserReceiver = false;
				} else {
					m_dictPRs.Add(sPulserID, newPulser);
				}
			}
			// Interface to be accessed externally; use this to evaluate 'ADD new'
			newPulser.StatusChangeEventHandler += HandlePulserNotifications;
			// A discovery notification is posted only for pulsers not already in either
			// dictionary.
			if (bIsNewPulserReceiver) {
				// get the external name of the library
				string sLibraryName = GetPluginNameFromLibraryInstance(newLib);
				JSRDotNET_Logger.logstrSignificant("ZALRAVEXDotNETManager Discovery from plugin '" + sLibraryName + "' Device: " + sPulserID);
				EventArgsManagerNotify notify2 = EventArgsManagerNotify.CreateDiscoveryEvent(sLibraryName, newPulser.Id, newPulser.Info, newPulser.MaxFrequency, newPulser.State, DiscoveryStateFlags.ACTIVE);
				PostNotification(notify2);
			}
			RemovePulserReceiverFromPendingList(sModel, sSerialNum, idxPR);
		}
		private void RemovePulserReceiverFromPendingList(string model, string serialNum, int idxPR) {

			lock (m_listPendingPRs) {
				int idx = -1;
				IPulserReceiverIdentity id;
				for (int i = 0; (i < m_listPendingPRs.Count); i++) {
					id = m_listPendingPRs[i];
					if (id.InstrumentId.ModelName == model && id.InstrumentId.SerialNum == serialNum && id.PulserReceiverIndex == idxPR) {
						idx = i;
						break;
					}
				}
				if (0 <= idx) m_listPendingPRs.RemoveAt(idx);
			}

		}
		private void handle_SELECT_PULSER_RECEIVER(EventArgsManagerRequest args) {
			// 'select' has additional significance:	compute the library
			try {
				if (args.PulserReceiverId != null) {
					string sModel = args.Model;
					string sSerialNum = args.Serial;
					int idxPR = args.PRIndex;
					rawSelectPulserReceiver(sModel, sSerialNum, idxPR);
				} else {
					// NULL pulser id passed in to deselect any current pulser
					rawSelectPulserReceiver("", "", -1);
				}
			} finally {
				// in ALL cases set 'confimation received signal' (an error still goes on to the notify handler)
				m_evtPulserSelectComplete.Set();
			}
		}
		// Async Manager (ZALRAVEXDotNETManager) executes SEND_PROP_CHANGE_NOTIFICATION
		private void handle_SEND_PROP_CHANGE_NOTIFICATION(EventArgsManagerRequest args) {
			string sLibraryName = String.Empty;
			if (m_curLib != null) sLibraryName = GetPluginNameFromLibraryInstance(m_curLib);
			EventArgsManagerNotify newNotify = EventArgsManagerNotify.CreatePropertyChangeEvent(sLibraryName, args.PulserReceiverId
				, args.PropertyName, args.NewValue, args.DataType);
			PostNotification(newNotify);
		}
		/// <summary>
		/// When the detached pulser is the current one, m_curPR and m_curLib are cleared, but
		/// m_curPRID keeps the old id; IsPulserReceiverSelected then reads false.
		/// </summary>
		private void handle_SEND_PULSER_RCVR_DETACH_NOTIFICATION(EventArgsManagerRequest args) {
			string sPulserID = MakeIdString(args.Model, args.Serial, args.PRIndex);
			bool bUsePulser = false;
			// check if this is current pulser - so we can set 'flag' for app
			IJSRDotNET libToRemove = null;
			if ((m_curPR != null) && (m_curPRID.Equals(args.PulserReceiverId))) {
				// Update state to remove current selection
				m_curPR = null;
				m_curLib = null;
				bUsePulser = true;
			}
			// Mark as detached
			lock (m_listDetachedPRs) {
				if (!m_listDetachedPRs.Contains(sPulserID)) m_listDetachedPRs.Add(sPulserID);
				// handle 'app notify' - but don't send yet
			}
			lock (m_dictPRLibs) {
				IPulserReceiver prRem;
				if (m_dictPRs.ContainsKey(sPulserID)) {
					prRem = m_dictPRs[sPulserID];
					prRem.StatusChangeEventHandler -= HandlePulserNotifications;
				}
				if (m_dictPRLibs.ContainsKey(sPulserID) && m_dictPRs.ContainsKey(sPulserID)) {
					// Remove detached pulser from 'associated library', in library dictionary
					//		(We cannot call 'plugin.removePulserReceiver' because plugin is not
					//		affected by unplugging the pulser, if this was detection of existing attached pulser
					libToRemove = m_dictPRLibs[sPulserID];
					m_dictPRLibs.Remove(sPulserID);
					m_dictPRs.Remove(sPulserID);
				}
			}
			string sLibraryName = String.Empty;
			if (libToRemove != null) sLibraryName = GetPluginNameFromLibraryInstance(libToRemove);
			EventArgsManagerNotify newNotify = EventArgsManagerNotify.CreateDetachEvent(sLibraryName, args.PulserReceiverId, bUsePulser);
			PostNotification(newNotify);
		}
		//		end Primary request HANDLERS
		///////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////
		//			Intermediate - PROPERTY_READ / PROPERTY_WRITE
		// In this case we simply call 'direct function' as this should happen within the time-out period
		private bool isPulserReceiverConnected(string sID) {
			bool bIsAttached;
			lock (m_listDetachedPRs) { bIsAttached = !m_listDetachedPRs.Contains(sID); }
			if (bIsAttached) {
				lock (m_dictPRLibs) { bIsAttached = m_dictPRLibs.ContainsKey(sID); }
			} else {
				bIsAttached = false;
			}
			return bIsAttached;
		}
		/// <summary>
		/// Sets a property on the pulser by reflection, by name, on the IPulserReceiver interface.
		/// Errors raised by the setter are wrapped as OPERATION_FAILED; a name with no public
		/// setter gives OPERATION_NOT_SUPPORTED.
		/// </summary>
		private void write_property(IPulserReceiver pulser, string strProp, object objToWrite) {

			JSRDotNET_Logger.logMessage("IN WRITE_PROPERTY, strProp: " + strProp);
			JSRDotNET_Logger.logMessage("IN WRITE_PROPERTY, objToWrite: " + (objToWrite.ToString()));
			JSRDotNET_Logger.logMessage("IN WRITE_PROPERTY, objToWrite TYPE: " + (objToWrite.GetType()));
			PropertyInfo pi = null;
			try {
				pi = (typeof(IPulserReceiver)).GetProperty(strProp);
				if (pi != null) {
					MethodInfo mi = pi.GetSetMethod();
					if (mi != null) {
						mi.Invoke(pulser, new object[] { objToWrite });
					}
				}

			} catch (Exception eee) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, String.Format("ZALRAVEXDotNETManager.writeProperty: Error retrieving property: '{0}'", strProp), eee);
			}
			// Checked after the try block so a missing property is reported as not supported, not
			// wrapped as a failed operation.
			if (pi == null || pi.GetSetMethod() == null) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_NOT_SUPPORTED, String.Format("ZALRAVEXDotNETManager.writeProperty: Property Not Found: '{0}'", strProp));
			}
		}

		/// <summary>
		/// Runs on the request thread. Takes the oldest queued PropReadWriteInfo, and m_evtDone is
		/// set in the finally block on every path that dequeued one, so the waiting caller is
		/// released even when the read or write throws.
		/// </summary>
		private void handle_PROPERTY_READ_or_WRITE(EventArgsManagerRequest args) {

			// the receiver thread is asking us to carry this out
			// we use a 'wait' mechanism to avoid busy waiting - for a max time
			PropReadWriteInfo info = null;
			lock (m_queuePropRead) {
				if (m_queuePropRead.Count > 0) info = m_queuePropRead.Dequeue();
			}
			// An empty queue means there is nothing to answer; no event is set and the request is
			// dropped.
			if (info == null) return;
			string sLibraryName = String.Empty;

			try {
				// check if pulser has detached - return error if this is the case
				// otherwise, proceed with read/write
				if (isPulserReceiverConnected(info.m_sID)) {
					string model, serialNum;
					int idxPulser;
					ParseIdString(info.m_sID, out model, out serialNum, out idxPulser);
					IPulserReceiver pulser = findPulserReceiver(model, serialNum, idxPulser);
					switch (info.m_readOrWrite) {
						case REQUEST_TYPE.PROPERTY_READ:
							// we treat reads of 'direct properties' as 'normal properties'
							info.m_result = pulser.GetPulserPropertyValue(info.m_property);
							break;
						case REQUEST_TYPE.PROPERTY_WRITE:
							// For writes, m_result carries the value to write, supplied when the
							// info was constructed.
							write_property(pulser, info.m_property, info.m_result);
							break;
					}
				}
			} catch (ExceptionZALRAVEXDotNET eeXX) {
				sLibraryName = "Lib: " + GetPluginNameFromLibraryInstance(m_curLib) + ", ";
				info.m_exception = eeXX;  // either to keep, or to 're-throw'
				LastExceptionOrNull = eeXX; //                                  saves first exception seen
				switch (info.m_readOrWrite) {
					case REQUEST_TYPE.PROPERTY_READ:
						sLibraryName += "Excptn reading prop: " + info.m_property;
						break;
					case REQUEST_TYPE.PROPERTY_WRITE:
						sLibraryName += "Excptn writing prop: " + info.m_property;
						break;
				}
				LastExceptionContextMessage = sLibraryName;
				// It's up to the app to check the result...
			} catch (Exception eee) {
				LastExceptionOrNull = eee;
				info.m_exception = new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "Exception of type " + eee.GetType().ToString() + " occurred during " + info.m_readOrWrite.ToString() + " of prop: " + info.m_property.ToString(), eee);
				sLibraryName = "Lib: " + GetPluginNameFromLibraryInstance(m_curLib) + ", ";
				switch (info.m_readOrWrite) {
					case REQUEST_TYPE.PROPERTY_READ:
						sLibraryName += "Excptn reading prop: " + info.m_property;
						break;
					case REQUEST_TYPE.PROPERTY_WRITE:
						sLibraryName += "Excptn writing prop: " + info.m_property;
						break;
				}
				LastExceptionContextMessage = sLibraryName;
				// we DONT 'rethrow' - let caller find exception in the InfoRead structure referenced by this
				//		request event.
			} finally {
				// under all circumstances, set this to signal 'complete'
				info.m_evtDone.Set();
			}

		} // end PROPERTY_READ_or_WRITE
		//
		//			end Primary request HANDLERS
		////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////
		//			Secondary request HANDLERS

		// Async Manager (ZALRAVEXDotNETManager) executes SET_DISCOVER_ENABLE
		private void handle_SET_DISCOVER_ENABLE(EventArgsManagerRequest args) {
			// enable/disable discovery
			bool bIsEnabled = true;
			bIsEnabled = args.DiscoverEnable;
			foreach (IJSRDotNET lib in m_ManagedLibs.Values) {
				lib.InstrumentDiscoveryEnable = bIsEnabled;
			}
		}
		private void handle_STATE_CHANGE(EventArgsManagerRequest args) {
			string sLibName = String.Empty;
			if (m_curLib != null) sLibName = GetPluginNameFromLibraryInstance(m_curLib);
			EventArgsManagerNotify notify = EventArgsManagerNotify.CreateStateChangeEvent(sLibName, args.PulserReceiverId, (PulserReceiverState)args.NewValue);
			PostNotification(notify);
		}
		//		end Secondary request HANDLERS
		//                  END Primary & Second Handlers
		/////////////////////////////////////////////////////////////////////


		internal void sendExceptionNotification(Exception ee, string strContextMessage, IPulserReceiverIdentity pulserId) {
			JSRDotNET_Logger.logException(ee, strContextMessage);
			EventArgsManagerNotify eNotify;
			// this is executed in the context of the Manager Async Thread
			EventHandler<EventArgsManagerNotify> eMngrNotifyHandler = NotifyEventHandler;
			if (eMngrNotifyHandler == null) return;
			string sExceptionType = ee.GetBaseException().GetType().ToString();
			string sExceptionContext = strContextMessage;
			if (ee.GetBaseException().Message != null) sExceptionContext += "\r\n base exc msg: " + ee.GetBaseException().Message;
			if (ee.Message != null) sExceptionContext += "\r\n exc Msg: " + ee.Message;
			string sExcptnStackTrace = ee.GetBaseException().ToString();
			LastExceptionOrNull = ee;
			LastExceptionContextMessage = strContextMessage;
			// use base exception to reveal exception thrown within plugin code
			eNotify = EventArgsManagerNotify.CreateErrorEvent(GetPluginNameFromLibraryInstance(m_curLib)
				, sExceptionType,
				sExceptionContext,
				sExcptnStackTrace, pulserId);
			// No need to queue this - in fact, if there's an exception, we don't want to queue it as the 'notified from exception' might not be able to'get to it'
			try {
				eMngrNotifyHandler(this, eNotify);
			} catch (Exception ee2) {
				JSRDotNET_Logger.logException(ee2, "Excptn in user's Manager Notify error handler");
			}
		}
		//////////////////////////////////////////////////////////////////////
		//
		//		Primary Threads:	Notifications + Requests
		//
		public void NotifyThreadProc() {
			// Monitors a queue for incoming notify requests:
			// If confirmed by libraries, the Async manager will handle thses requests and send notifications
			bool bInLoop = false;
			EventArgsManagerNotify argsNotify = null;
			while (!m_bKillNotificationThread) {
				// feed the application notify event one at a time - this avoids 
				// clouding this pass-through from the Manager
				// and potentially the plugin access thread - this should stay responsive
				//
				// NOTE - there is a possibility that the notification handler takes a LONG time
				// to process the notification - in that case, we would NOT want this thread to
				// wait for it to complete - we should simply keep queueing the notifications until
				// the next access
				bInLoop = false;
				argsNotify = null;
				try {
					bInLoop = m_evtNotificationQueued.WaitOne();
				} catch (Exception) {
					m_bKillNotificationThread = true;
				}
				while (bInLoop && !m_bKillNotificationThread) {
					// in enclosing-method context:
					// Assume that by the time this 'wait' message is received, there's at least
					// one notify in the queue - if not, we're done, and return to waiting
					bInLoop = false;
					argsNotify = null;
					// try to pull a notify out of the queue - must be thread safe
					lock (m_notifyQueue) {
						if (m_notifyQueue.Count > 0) {
							bInLoop = true;
							argsNotify = m_notifyQueue.Dequeue();
						}
					}
					string exceptionType = String.Empty;
					string exceptionContext = String.Empty;
					string excptnStackTrace = String.Empty;
					string libraryName = String.Empty;
					EventHandler<EventArgsManagerNotify> events = NotifyEventHandler;
					// The handler is read into a local before the call so a concurrent unsubscribe
					// cannot null it out between the check and the call.
					if (argsNotify != null && events != null) {
						try {
							events(this, argsNotify);
						} catch (Exception eeXXXXX) {
							string sExceptionContext = "Excptn in Usr App Notify Handler (" + argsNotify.NotifyType.ToString() + ")";
							LastExceptionOrNull = eeXXXXX.GetBaseException();
							LastExceptionContextMessage = sExceptionContext;
							JSRDotNET_Logger.logException(eeXXXXX, sExceptionContext);
							// When an app handler throws, an error notification goes straight to
							// that handler, unless the failing notice was itself an error. Either
							// way, the notify thread then stops for good and later notices are
							// never delivered.
							if (argsNotify.NotifyType != NOTIFY_TYPE.ERROR) {
								// by default 'kill notification thread', except in this case:
								try {
									// in this case, the app code failed - send it an error message: (Recursion: the app code will get
									// the message to handle an error that was previously thrown
									exceptionType = eeXXXXX.GetBaseException().GetType().ToString();
									exceptionContext = eeXXXXX.Message;
									if (eeXXXXX.InnerException != null && eeXXXXX.GetBaseException().Message != null) exceptionContext += ", " + eeXXXXX.GetBaseException().Message;
									excptnStackTrace = eeXXXXX.GetBaseException().ToString();
									events(this, EventArgsManagerNotify.CreateErrorEvent(String.Empty,
										exceptionType,
										exceptionContext,
										excptnStackTrace, argsNotify.PulserReceiverId));
								} catch (Exception eeYY) {
									JSRDotNET_Logger.logException(eeYY, "Exception in user app error notify handler");
								}
							}
							// In all cases, Kill the notify thread since there's an error that the app didn't deal with
							m_bKillNotificationThread = true;
						}
					}  // end while queue has notifys to process
				} // end while bInLoop
			} // end while !m_bKillNotificationThread
		}
		/// <summary>
		/// Processes requests one at a time in FIFO order, so property reads and writes queued
		/// through m_queuePropRead are answered in posting order.
		/// </summary>
		public void RequestThreadProc() {
			// this thread waits for incoming requests
			// The notification thread also has its handler execute JUST after this so that we don't miss
			// any notifications.
			bool bInLoop = false;
			EventArgsManagerRequest argsRequest = null;
			while (!m_bKillRequestThread) {
				bInLoop = false;
				argsRequest = null;
				try {
					bInLoop = m_evtRequestQueued.WaitOne();	// blocks here until request is queued
				} catch (Exception) {
					m_bKillRequestThread = true;
				}
				while (bInLoop && !m_bKillRequestThread) {
					// in enclosing-method context:
					// Assume that by the time this 'wait' message is received, there's at least
					// one notify in the queue - if not, we're done, and return to waiting
					bInLoop = false;
					argsRequest = null;
					// try to pull a notify out of the queue - must be thread safe
					lock (m_requestQueue) {
						if (m_requestQueue.Count > 0) {
							bInLoop = true;
							argsRequest = m_requestQueue.Dequeue();
						}
					}
					if (argsRequest != null) {
						RequestHandler(argsRequest);
					}  // end while queue has notifys to process
				} // end while bInLoop
			} // end while !m_bKillRequestThread
		}
		#region Request & Notify post Definitions //////////////////////////
		private void PostRequest(object sender, EventArgsManagerRequest args) {
			// thread-friendly queueing mechanism
			lock (m_requestQueue) {
				m_requestQueue.Enqueue(args);
				m_evtRequestQueued.Set();
			}
		}
		private void PostNotification(EventArgsManagerNotify args) {
			// thread-friendly queueing mechanism
			lock (m_notifyQueue) {
				m_notifyQueue.Enqueue(args);
				m_evtNotificationQueued.Set();
			}
		}
		#endregion ///// Request & Notify post Definitions //////////////////////////

		//////////////////////////////////////////////////////////////////////
		//
		//		Handle status change notifications from pulser/receivers
		//
		private void handlePulserPropChangeNotification(EventArgsStatusChange args) {
			EventArgsManagerRequest request = EventArgsManagerRequest.CreatePropChangeEvent(args.PulserReceiverId, args.PulserProperty, args.NewValue, args.DataType);
			PostRequest(this, request);
		}
		private void handlePulserStateChangeNotification(EventArgsStatusChange args) {
			EventArgsManagerRequest request = EventArgsManagerRequest.CreateStateChangeEvent(args.PulserReceiverId, args.PulserState);
			PostRequest(this, request);
		}
		private void handleInstrumentDisconnectNotification(EventArgsStatusChange args) {
			EventArgsManagerRequest request = EventArgsManagerRequest.CreateDetachPREvent(args.PulserReceiverId);
			PostRequest(this, request);
		}
		private void handlePulserOperationalFaultNotification(object sender, EventArgsStatusChange args) {
			string sLibraryName = String.Empty;
			if (sender is IJSRDotNET) {
				IJSRDotNET lib = (IJSRDotNET)sender;
				sLibraryName = GetPluginNameFromLibraryInstance(lib);
			}
			EventArgsManagerNotify notify = EventArgsManagerNotify.CreateErrorEvent(sLibraryName, "Errorcode: " + args.ThrownException.ErrorCode.ToString(), args.ThrownException.Message, args.ThrownException.ToString(), args.PulserReceiverId);
			PostNotification(notify);
		}
		private void HandlePulserNotifications(object sender, EventArgsStatusChange args) {
			switch (args.ChangeType) {
				case STATUS_CHANGE.INSTRUMENT_DISCONNECT:
					handleInstrumentDisconnectNotification(args);
					break;
				case STATUS_CHANGE.PROPERTY_CHANGE:
					handlePulserPropChangeNotification(args);
					break;
				case STATUS_CHANGE.OPERATIONAL_FAULT:
					handlePulserOperationalFaultNotification(sender, args);
					break;
				case STATUS_CHANGE.STATE_CHANGE:
					handlePulserStateChangeNotification(args);
					break;
			}
			// forward to the app's status handler when the sender is the current pulser
			IPulserReceiver pr = sender as IPulserReceiver;
			EventHandler<EventArgsStatusChange> evtStatus = StatusChangeEventHandler;
			// The sender's Id is compared by reference to m_curPRID, so only events whose Id is
			// the very object stored as the current id are forwarded to the app.
			if ((pr == null) || !Object.ReferenceEquals(pr.Id, m_curPRID) || (evtStatus == null)) return;
			evtStatus(this, args);
		}
		////////////////////////////////////////////////////////////////////////////////////
		#region Thread for Request Handler //////////////////////////////////////////////////
		//
		//		These methods are mostly static (though it is really no harm to reference the
		//		members)
		//
		private void RequestHandler(EventArgsManagerRequest args) {
			// This thread responds to all the events sent to it.
			// Most of the events [except some specific notifications] are the result of receiver-library threads
			// acquiring incoming data from connected Pulser/Receiver.
			// The responses configure the main ZALRAVEX DLL class to know which pulser/receivers are available
			// And specifically, which pulser/receiver is 'currently active'
			//
			// The Notification thread tracks a message sent from this thread, containing the args for the notification to the app
			// Thread exception messaging architecture:  ALL exceptions that are not already routed to the entry-point or the
			// applications' event hanlder should be sent to the 'notify handler'.
			// Exceptions that are in the request handler are 'async exceptions', and so will be routed via 'async notifications'
			try {
				switch (args.RequestType) {
					case REQUEST_TYPE.ADD_PULSER_RCVR:
						handle_ADD_PULSER_RCVR(args);
						break;
					case REQUEST_TYPE.SELECT_PULSER_RCVR:
						handle_SELECT_PULSER_RECEIVER(args);
						break;
					case REQUEST_TYPE.SEND_PROP_CHANGE_NOTIFICATION:
						handle_SEND_PROP_CHANGE_NOTIFICATION(args);
						break;
					case REQUEST_TYPE.SEND_PULSER_RCVR_DETACH_NOTIFICATION:
						handle_SEND_PULSER_RCVR_DETACH_NOTIFICATION(args);
						break;
					case REQUEST_TYPE.PROPERTY_READ:
						handle_PROPERTY_READ_or_WRITE(args);
						break;
					// Reads and writes share one handler because each request only signals that
					// work is queued; the handler dequeues the oldest PropReadWriteInfo from
					// m_queuePropRead, so requests and infos must stay in matching order.
					case REQUEST_TYPE.PROPERTY_WRITE:
						handle_PROPERTY_READ_or_WRITE(args);
						break;
					case REQUEST_TYPE.SET_DISCOVER_ENABLE:
						handle_SET_DISCOVER_ENABLE(args);
						break;
					case REQUEST_TYPE.STATE_CHANGE:
						// This is basically a copy of the notification event
						// maintained here to take advantage of the 'manager notification' mechanism
						// that is the 'passage' for sending notifications rather than the receiver
						// thread
						handle_STATE_CHANGE(args);
						break;
				}
			} catch (Exception eeXYZ) {
				// convert to manager notification
				sendExceptionNotification(eeXYZ, "excptn in Manager.RequestHandler. Typ: " + args.RequestType.ToString(), args.PulserReceiverId);
			}
		}
		#endregion // end Thread for Request_handler

		/// <summary>
		/// A pulser is selected only while plugins are available too; after Shutdown this returns
		/// false.
		/// </summary>
		public bool IsPulserReceiverSelected { get { return (m_curPR != null) && ArePluginsAvailable; } }
		private void CheckSelected(string name) {
			if (m_curPR == null) {
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.NO_PULSER_RCVR_SELECTED, "ZALRAVEXDotNETManager." + name + " could not access property because no pulser receiver was selected.");
			}
		}
		#endregion ////////// Notification & Request Threads ///////////////////////////////

		#region PRIVATE methods //////////////////////////////////

		/// <summary>
		/// The request thread is started before the notify thread. Both must exist before any
		/// method that posts requests or notifications is called.
		/// </summary>
		private void createFieldsAndStartThreads() {
			m_bPluginsAvailable = false;
			ManagerState = MANAGER_STATE.NOT_STARTED;
			LastExceptionOrNull = null;
			m_listPendingPRs = new List<IPulserReceiverIdentity>();
			m_dictLibStatus = new Dictionary<string, PluginStatus>();
			m_ManagedLibs = new Dictionary<string, IJSRDotNET>();
			m_dictPRLibs = new Dictionary<string, IJSRDotNET>();
			m_dictPRs = new Dictionary<string, IPulserReceiver>();
			m_listDetachedPRs = new List<string>();
			m_queuePropRead = new Queue<PropReadWriteInfo>();

			// several wait flags:
			m_evtPulserSelectComplete = new AutoResetEvent(false);

			////////////////////////////////////////////////////////
			// define current pointers
			m_curLib = null;
			m_curPR = null;
			m_curPRID = null;

			// Create and start threads
			// Request first, then Notification for thread-handling of Events
			// Request queue - clears on its own
			// Thread signal
			m_requestQueue = new Queue<EventArgsManagerRequest>();
			m_evtRequestQueued = new AutoResetEvent(false);
			// kill switch / thread  startup
			m_bKillRequestThread = false;
			m_threadRequest = new Thread(RequestThreadProc);
			m_threadRequest.Name = "ZALRAVEXDotNETManager.RequestThread";
			m_threadRequest.Start();

			// Notify queue - clears on its own
			// Thread signal
			m_notifyQueue = new Queue<EventArgsManagerNotify>();
			m_evtNotificationQueued = new AutoResetEvent(false);
			// kill switch / thread  startup
			m_bKillNotificationThread = false;
			m_threadNotify = new Thread(NotifyThreadProc);
			m_threadNotify.Name = "ZALRAVEXDotNETManager.NotifyThread";
			m_threadNotify.Start();
		}

		#endregion ////////////

		#region PulserReceiverBase implementation

		/// <summary>
		/// Returns null unless a pulser is currently selected, even though m_curPRID may still hold
		/// the id of a detached one.
		/// </summary>
		public override IPulserReceiverIdentity Id { get {
				if (m_curPR == null) return null;
				return m_curPRID;
			} }

		
		#region LED
		public override bool LEDBlinkModeIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "LEDBlinkModeIndexSupported"); } }

		public override int LEDBlinkModeIndex { get { return (int)requestPropertyRead(m_curPRID, "LEDBlinkModeIndex"); }
			set { requestPropertyWrite(m_curPRID, "LEDBlinkModeIndex", value); } }


		public override int LEDBlinkModeIndexMax { get { return (int)requestPropertyRead(m_curPRID, "LEDBlinkModeIndexMax"); } }

		public override string[] LEDBlinkModeValues { get { return (string[])requestPropertyRead(m_curPRID, "LEDBlinkModeValues"); } }
		#endregion

		public override bool HasManualControls { get { return (bool)requestPropertyRead(m_curPRID, "HasManualControls"); } }

		public override double Gain { get { return ((double)requestPropertyRead(m_curPRID, "Gain")); }
			set {
				JSRDotNET_Logger.logstr(JSRDotNET_Logger.LOGLEVEL.MESSAGE, "TRYING TO SET GAIN");
				requestPropertyWrite(m_curPRID, "Gain", value);
			}
		}
		public override double GainMin { get {
				JSRDotNET_Logger.logMessage("** GETTING GainMin **");
				// The property is read twice, once for the log and once for the return value, so
				// each get makes two round trips to the request thread.
				double fff = (double)requestPropertyRead(m_curPRID, "GainMin");
				JSRDotNET_Logger.logMessage("** \tGainMin = " + fff.ToString());
				return (double)requestPropertyRead(m_curPRID, "GainMin");
			}
		}
		public override double GainMax { get { return (double)requestPropertyRead(m_curPRID, "GainMax"); } }

		public override double GainStepSize { get { return (double)requestPropertyRead(m_curPRID, "GainStepSize"); } }

		public override bool GainStepSizeSupported { get { return (bool)requestPropertyRead(m_curPRID, "GainStepSizeSupported"); } }

		public override bool GainIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "GainIndexSupported"); } }

		public override int GainIndex { get { return (int)requestPropertyRead(m_curPRID, "GainIndex"); }
			set { requestPropertyWrite(m_curPRID, "GainIndex", value); }
		}
		public override int GainIndexMax { get { return (int)requestPropertyRead(m_curPRID, "GainIndexMax"); } }

		public override double[] GainValues { get { return (double[])requestPropertyRead(m_curPRID, "GainValues"); } }

		//
		public override bool ReceiverModeEchoSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverModeEchoSupported"); } }

		public override bool ReceiverModeThruSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverModeThruSupported"); } }

		public override bool ReceiverModeBothSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverModeBothSupported"); } }

		public override RECEIVER_MODE ReceiverMode { get { return (RECEIVER_MODE)requestPropertyRead(m_curPRID, "ReceiverMode"); }
			set { requestPropertyWrite(m_curPRID, "ReceiverMode", value); }
		}


		//
		public override int LowPassFilterIndex { get { return (int)requestPropertyRead(m_curPRID, "LowPassFilterIndex"); }
			set { requestPropertyWrite(m_curPRID, "LowPassFilterIndex", value); }
		}
		public override int LowPassFilterIndexMax { get { return (int)requestPropertyRead(m_curPRID, "LowPassFilterIndexMax"); } }

		public override int HighPassFilterIndex { get { return (int)requestPropertyRead(m_curPRID, "HighPassFilterIndex"); }
			set { requestPropertyWrite(m_curPRID, "HighPassFilterIndex", value); }
		}
		public override int HighPassFilterIndexMax { get { return (int)requestPropertyRead(m_curPRID, "HighPassFilterIndexMax"); } }

		public override double[] LowPassFilterValues { get { return (double[])requestPropertyRead(m_curPRID, "LowPassFilterValues"); } }

		public override double[] HighPassFilterValues { get { return (double[])requestPropertyRead(m_curPRID, "HighPassFilterValues"); } }

		//
		public override bool TriggerEdgePolaritySupported { get { return (bool)requestPropertyRead(m_curPRID, "TriggerEdgePolaritySupported"); } }

		public override TRIGGER_POLARITY TriggerEdgePolarity { get { return (TRIGGER_POLARITY)requestPropertyRead(m_curPRID, "TriggerEdgePolarity"); }
			set { requestPropertyWrite(m_curPRID, "TriggerEdgePolarity", value); }
		}

		public override double PulseRepetitionFrequency { get { return (double)requestPropertyRead(m_curPRID, "PulseRepetitionFrequency"); }
			set { requestPropertyWrite(m_curPRID, "PulseRepetitionFrequency", value); }
		}
		public override double PulseRepetitionFrequencyMax { get { return (double)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyMax"); } }

		public override double PulseRepetitionFrequencyMin { get { return (double)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyMin"); } }

		public override bool PulseRepetitionFrequencyIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyIndexSupported"); } }

		public override int PulseRepetitionFrequencyIndex { get { return (int)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyIndex"); }
			set { requestPropertyWrite(m_curPRID, "PulseRepetitionFrequencyIndex", value); }
		}
		public override int PulseRepetitionFrequencyIndexMax { get { return (int)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyIndexMax"); } }

		public override double[] PulseRepetitionFrequencyValues { get { return (double[])requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyValues"); } }

		public override int PulseRepetitionFrequencyNumerator { get { return (int)requestPropertyRead(m_curPRID, "PulseRepetitionFrequencyNumerator"); } }

		//
		public override bool HVSupplySupported { get { return (bool)requestPropertyRead(m_curPRID, "HVSupplySupported"); } }

		public override double HVSupply { get { return (double)requestPropertyRead(m_curPRID, "HVSupply"); }
			set { requestPropertyWrite(m_curPRID, "HVSupply", value); }
		}
		public override double HVSupplyMax { get { return (double)requestPropertyRead(m_curPRID, "HVSupplyMax"); } }

		public override double HVSupplyMin { get { return (double)requestPropertyRead(m_curPRID, "HVSupplyMin"); } }

		public override bool HVSupplyIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "HVSupplyIndexSupported"); } }

		public override int HVSupplyIndex { get { return (int)requestPropertyRead(m_curPRID, "HVSupplyIndex"); }
			set { requestPropertyWrite(m_curPRID, "HVSupplyIndex", value); }
		}
		public override int HVSupplyIndexMax { get { return (int)requestPropertyRead(m_curPRID, "HVSupplyIndexMax"); } }

		public override double[] HVSupplyValues { get { return (double[])requestPropertyRead(m_curPRID, "HVSupplyValues"); } }

		//
		public override bool DampingIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "DampingIndexSupported"); } }

		public override int DampingIndex { get { return (int)requestPropertyRead(m_curPRID, "DampingIndex"); }
			set { requestPropertyWrite(m_curPRID, "DampingIndex", value); }
		}
		public override int DampingIndexMax { get { return (int)requestPropertyRead(m_curPRID, "DampingIndexMax"); } }

		public override double[] DampingValues { get { return (double[])requestPropertyRead(m_curPRID, "DampingValues"); } }

		//
		public override bool PulseEnergyIndexSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulseEnergyIndexSupported"); } }

		public override int PulseEnergyIndex { get {
				return (int)requestPropertyRead(m_curPRID, "PulseEnergyIndex");
			}
			set { requestPropertyWrite(m_curPRID, "PulseEnergyIndex", value); }
		}
		public override int PulseEnergyIndexMax { get { return (int)requestPropertyRead(m_curPRID, "PulseEnergyIndexMax"); } }

		public override string[] PulseEnergyValueNames { get { return (string[])requestPropertyRead(m_curPRID, "PulseEnergyValueNames"); } }

		//
		public override bool TriggerEnable { get { return (bool)requestPropertyRead(m_curPRID, "TriggerEnable"); }
			set { requestPropertyWrite(m_curPRID, "TriggerEnable", value); }
		}

		//
		public override bool TriggerSourceExternalSupported { get { return (bool)requestPropertyRead(m_curPRID, "TriggerSourceExternalSupported"); } }

		public override bool TriggerSourceInternalSupported { get { return (bool)requestPropertyRead(m_curPRID, "TriggerSourceInternalSupported"); } }

		public override bool TriggerSourceSlaveSupported { get { return (bool)requestPropertyRead(m_curPRID, "TriggerSourceSlaveSupported"); } }

		[PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEX)]
		public override int PulserTriggerSourceIndex { get { return (int)requestPropertyRead(m_curPRID, "PulserTriggerSourceIndex"); }
			set { requestPropertyWrite(m_curPRID, "PulserTriggerSourceIndex", value); }
		}
		[PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXMAX)]
		public override int PulserTriggerSourceIndexMax { get { return (int)requestPropertyRead(m_curPRID, "PulserTriggerSourceIndexMax"); } }

		[PulserSetting("PulserTriggerSource", PulserPropertyRole.INDEXVALUES)]
		public override string[] PulserTriggerSourceValueNames { get { return (string[])requestPropertyRead(m_curPRID, "PulserTriggerSourceValueNames"); } }

		public override TRIGGER_SOURCE TriggerSource { get { return (TRIGGER_SOURCE)requestPropertyRead(m_curPRID, "TriggerSource"); }
			set { requestPropertyWrite(m_curPRID, "TriggerSource", value); }
		}
		[PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool UnitSerialNumSupported { get { return (bool)requestPropertyRead(m_curPRID, "UnitSerialNumSupported"); } }

		[PulserSetting("UnitModelName", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool UnitModelNameSupported { get { return (bool)requestPropertyRead(m_curPRID, "UnitModelNameSupported"); } }

		[PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverOEMDataSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverOEMDataSupported"); } }

		[PulserSetting("PulserOEMData", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserOEMDataSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserOEMDataSupported"); } }

		[PulserSetting("UnitSerialNum", PulserPropertyRole.DIRECT)]
		public override string UnitSerialNum { get { return (string)requestPropertyRead(m_curPRID, "UnitSerialNum"); }
			set { return; }
		}
		[PulserSetting("UnitModelName", PulserPropertyRole.DIRECT)]
		public override string UnitModelName { get { return (string)requestPropertyRead(m_curPRID, "UnitModelName"); }
			set { return; }
		}
		[PulserSetting("HVMeasurement", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
		public override bool HVMeasurementSupported { get {
				return IsPulserSettingSupported("HVMeasurement");
			}
		}
		[PulserSetting("HVMeasurement", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
		public override double HVMeasurement {
			get { return (double)requestPropertyRead(m_curPRID, "HVMeasurement"); }
		}

		[PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECTSUPPORTED, IsFactoryProperty = false)]
		public override bool IsPulserPresentSupported { get { return true; } }
		[PulserSetting("IsPulserPresent", PulserPropertyRole.DIRECT, IsFactoryProperty = false)]
		public override bool IsPulserPresent { get { return (bool)requestPropertyRead(m_curPRID, "IsPulserPresent"); } }

		[PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserMaxPRFsSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserMaxPRFsSupported"); } }

		[PulserSetting("PulserMaxPRFs", PulserPropertyRole.DIRECT, Units = PROPERTY_UNITS.UNIT_HERTZ)]
		public override double[] PulserMaxPRFs { get { return (double[])requestPropertyRead(m_curPRID, "PulserMaxPRFs"); } }

		[PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserEnergyCapacitorValuesSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserEnergyCapacitorValuesSupported"); } }

		[PulserSetting("PulserEnergyCapacitorValues", PulserPropertyRole.DIRECT)]
		public override double[] PulserEnergyCapacitorValues { get { return (double[])requestPropertyRead(m_curPRID, "PulserEnergyCapacitorValues"); } }

		[PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECT)]
		public override string[] ReceiverSupplyVoltages { get { return (string[])requestPropertyRead(m_curPRID, "ReceiverSupplyVoltages"); } }

		[PulserSetting("ReceiverSupplyVoltages", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverSupplyVoltagesSupported { get {
				return IsPulserSettingSupported("ReceiverSupplyVoltages");
			}
		}
		[PulserSetting("ReceiverOEMData", PulserPropertyRole.DIRECT)]
		public override byte[] ReceiverOEMData { get { return (byte[])requestPropertyRead(m_curPRID,"ReceiverOEMData"); }
			set { return; }
		}
		[PulserSetting("PulserOEMData", PulserPropertyRole.DIRECT)]
		public override byte[] PulserOEMData { get { return (byte[])requestPropertyRead(m_curPRID,"PulserOEMData"); }
			set { return; }
		}
		[PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverModelNameSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverModelNameSupported"); } }

		[PulserSetting("ReceiverModelName", PulserPropertyRole.DIRECT)]
		public override string ReceiverModelName { get { return (string)requestPropertyRead(m_curPRID, "ReceiverModelName"); }
			set { return; }
		}
		[PulserSetting("PulserModelName", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserModelNameSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserModelNameSupported"); } }

		[PulserSetting("PulserModelName", PulserPropertyRole.DIRECT)]
		public override string PulserModelName { get { return (string)requestPropertyRead(m_curPRID, "PulserModel"); }
			set { return; }
		}
		[PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECT)]
		public override string ReceiverSerialNum { get { return (string)requestPropertyRead(m_curPRID, "ReceiverSerialNum"); }
			set { return; }
		}
		[PulserSetting("ReceiverSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverSerialNumSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverSerialNumSupported"); } }

		[PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECT)]
		public override string PulserSerialNum { get { return (string)requestPropertyRead(m_curPRID, "PulserSerialNum"); }
			set { return; }
		}
		[PulserSetting("PulserSerialNum", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserSerialNumSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserSerialNumSupported"); } }

		[PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverHWRevSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverHWRevSupported"); } }

		[PulserSetting("ReceiverHWRev", PulserPropertyRole.DIRECT)]
		public override string ReceiverHWRev { get { return (string)requestPropertyRead(m_curPRID, "ReceiverHWRev"); }
			set { return; }
		}
		[PulserSetting("PulserHWRev", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserHWRevSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserHWRevSupported"); } }

		[PulserSetting("PulserHWRev", PulserPropertyRole.DIRECT)]
		public override string PulserHWRev { get { return (string)requestPropertyRead(m_curPRID, "PulserHWRev"); }
			set { return; }
		}
		[PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool ReceiverFirmwareVerSupported { get { return (bool)requestPropertyRead(m_curPRID, "ReceiverFirmwareVerSupported"); } }

		[PulserSetting("ReceiverFirmwareVer", PulserPropertyRole.DIRECT)]
		public override string ReceiverFirmwareVer { get { return (string)requestPropertyRead(m_curPRID, "ReceiverFirmwareVer"); } }

		[PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECTSUPPORTED)]
		public override bool PulserFirmwareVerSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserFirmwareVerSupported"); } }

		[PulserSetting("PulserFirmwareVer", PulserPropertyRole.DIRECT)]
		public override string PulserFirmwareVer { get { return (string)requestPropertyRead(m_curPRID, "PulserFirmwareVer"); } }

		public override double MaxFrequency { get { return (double)requestPropertyRead(m_curPRID, "MaxFrequency"); } }

		public override TRIGGER_IMPEDANCE TriggerImpedance { get { return (TRIGGER_IMPEDANCE)requestPropertyRead(m_curPRID, "TriggerImpedance"); }
			set { requestPropertyWrite(m_curPRID, "TriggerImpedance", value); }
		}
		public override bool TriggerImpedanceSupported { get { return (bool)requestPropertyRead(m_curPRID, "TriggerImpedanceSupported"); } }

		/// <summary>
		/// The pulser impedance is carried through the request path as an int and converted at both
		/// ends.
		/// </summary>
		public override PULSER_IMPEDANCE PulserImpedance { get { return (PULSER_IMPEDANCE)((int)requestPropertyRead(m_curPRID, "PulserImpedance")); }
			set { requestPropertyWrite(m_curPRID, "PulserImpedance", (int)value); }
		}
		public override bool PulserImpedanceSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserImpedanceSupported"); } }

		public override double EnergyPerPulse { get { return (double)requestPropertyRead(m_curPRID, "EnergyPerPulse"); } }

		public override string[] Info { get { return (string[])requestPropertyRead(m_curPRID, "Info"); } }
		//  Use with property access
		public override IS_PULSING PulserIsPulsing {
			get {
				// workaround for xmit side:
				// due to a known issue inthe xmit thread that returns pulse status as int,
				// convert basd on type of return value
				IS_PULSING sp = IS_PULSING.UNKNOWN;
				object oo = requestPropertyRead(m_curPRID, "PulserIsPulsing");
				if (oo != null) {
					if (oo is int) {
						sp = (IS_PULSING)((int)oo);
					} else if (oo is IS_PULSING) {
						sp = (IS_PULSING)oo;
					}
				}
				return sp;
			}
		}
	
		public override POWER_LIMIT PulserPowerLimitStatus { get { return (POWER_LIMIT)requestPropertyRead(m_curPRID, "PulserPowerLimitStatus"); } }

		public override int PulserTriggerCount { get { return (int)requestPropertyRead(m_curPRID, "PulserTriggerCount"); } }

		public override bool PulserTriggerCountSupported { get { return (bool)requestPropertyRead(m_curPRID, "PulserTriggerCountSupported"); } }

		public override bool HVSupplyEnable { get { return (bool)requestPropertyRead(m_curPRID, "HVSupplyEnable"); }
			set { requestPropertyWrite(m_curPRID, "HVSupplyEnable", value); }
		}
		public override bool HVSupplyEnableSupported { get { return (bool)requestPropertyRead(m_curPRID, "HVSupplyEnableSupported"); } }




		// setting access by strings.  Mapped to PulserSettings - see below
		public override object GetPulserPropertyValue(string strProp) { return requestPropertyRead(m_curPRID, strProp); }
		public override void SetPulserPropertyValue(string strProp, object value) { requestPropertyWrite(m_curPRID, strProp, value); }

		public override object GetPulserPropertyValue(string settingName, PulserPropertyRole role) {
			CheckSelected("GetPulserPropertyValue");
			string propname = PulserSettingInfo.MakePropertyName(settingName, role);
			if (!String.IsNullOrWhiteSpace(propname))
				return requestPropertyRead(m_curPRID, propname);
			else
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, String.Format("ZALRAVEXDotNETManager.GetPulserPropertyValue invalid arguments: {0}, {1}",settingName,role.ToString()));
		}
		/// <summary>
		/// These setting-metadata calls go straight to the current pulser on the caller's thread,
		/// bypassing the request queue and the detach check.
		/// </summary>
		public override int GetPulserPropertyAttributes(string settingName) {
			CheckSelected("GetPulserPropertyAttributes");
			return m_curPR.GetPulserPropertyAttributes(settingName);
		}
		public override PROPERTY_UNITS GetPulserPropertyUnits(string settingName) {
			CheckSelected("GetPulserPropertyUnits");
			return m_curPR.GetPulserPropertyUnits(settingName);
		}
		public override string GetPulserPropertyUnitsAsString(string settingName, bool useShort = false) {
			CheckSelected("GetPulserPropertyUnitsAsString");
			return m_curPR.GetPulserPropertyUnitsAsString(settingName, useShort);
		}
		public override PulserSettingInfo GetPulserSettingInfo(string settingName) {
			CheckSelected("GetPulserSettingInfo");
			return m_curPR.GetPulserSettingInfo(settingName);
		}
		public override void SetPulserPropertyValue(string settingName, PulserPropertyRole role, object value) {
			CheckSelected("SetPulserPropertyValue");
			string propname = PulserSettingInfo.MakePropertyName(settingName, role);
			if (!String.IsNullOrWhiteSpace(propname))
				requestPropertyWrite(m_curPRID,propname, value);
			else
				throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, String.Format("ZALRAVEXDotNETManager.SetPulserPropertyValue invalid arguments: {0}, {1}", settingName, role.ToString()));
		}
		public override bool IsPulserSettingSupported(string settingName) {
			CheckSelected("IsPulserSettingSupported");
			return m_curPR.IsPulserSettingSupported(settingName);
		}
		public override IEnumerable<PulserSettingInfo> PulserSettings {
			get {
				CheckSelected("PulserSettings");
				return m_curPR.PulserSettings;
			}
		}

		public override PropertyChangeEventCriteria StatusChangePropertyCriteria {
			get {
				CheckSelected("StatusChangePropertyCriteria");
				return (PropertyChangeEventCriteria)requestPropertyRead(m_curPRID, "StatusChangePropertyCriteria");
			}
			set {
				CheckSelected("StatusChangePropertyCriteria");
				requestPropertyWrite(m_curPRID, "StatusChangePropertyCriteria", value);
			}
		}

		public override event EventHandler<EventArgsStatusChange> StatusChangeEventHandler;

		/// <summary>
		/// Called directly on the current pulser, not through the request thread.
		/// </summary>
		public override void ForceDetach() {
			CheckSelected("ForceDetach");
			m_curPR.ForceDetach();
		}
		#endregion // end Manager's PulserReceiverBase Implementation
	} // end class ZALRAVEXDotNETManager
} // end namespace ValroLio
