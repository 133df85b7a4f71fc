using System;
using System.Linq;
using ValroLio;

namespace JalviRo
{
    /// <summary>
    /// PulserReceiver_Diag Class
    /// </summary>
    public class PulserReceiver_Diag : PulserReceiverDiag
    {
        // Pulser/Receiver Custom Setting Names, to use in Get/SetCustomSettings()
        public const string CustomSettingName_TriggerSenseLevel    = "TriggerSenseLevel";
        public const string CustomSettingName_TriggerSenseLevelMin = "TriggerSenseLevelMin";
        public const string CustomSettingName_TriggerSenseLevelMax = "TriggerSenseLevelMax";

        protected static readonly double TRIGGER_LEVEL_MIN = 0.0;
        protected static readonly double TRIGGER_LEVEL_MAX = 5.0;

        protected PulserReceiverIdentity m_pulserReceiverId;

        protected FormPulserReceiver m_form;

        protected JalviRoLib m_parent;

        protected bool m_bStarted;             // Is the simulator fully Started
        protected bool m_bShowSimulatorWindow = true;
        protected bool m_bAttached;

        private int m_iSeedAnswer;

        protected double m_dblTriggerLevel     = 2.1;

        /// <summary>
        /// Only the main DiagLib should construct these PulserReceiver_Diand.
        /// Plugin and Client applications shold not even be able to see this call
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="id"></param>
        /// <param name="uniqueId"></param>
        protected internal PulserReceiver_Diag( JalviRoLib parent, PulserReceiverIdentity id, int uniqueId)
        {
            m_parent = parent;
            m_pulserReceiverId = id;
            // InstrumentIndex takes the uniqueId given by the parent, not a value derived from the
            // identity.
            InstrumentIndex = uniqueId;
        }

        /// <summary>
        /// Return the field: m_iSeed
        /// </summary>
        private int Seed
        {
            get { return m_iSeed; }
        }

        /// <summary>
        /// Check if m_iSeedAnswer passes the quick heuristic in SetFactoryMode()
        /// </summary>
        private bool IsFactoryMode
        {
            get { return (m_iSeedAnswer >> 3 ^ 6215079) == m_iSeed; }
        }

        /// <summary>
        ///  Backdoor - for enabling factory boot and setup infrastructure
        ///  This would get set by a QA panel to allow calibration and other
        ///  internal debugging on a device that is in factory mode.
        /// </summary>
        /// <param name="code"></param>
        private bool SetFactoryMode(int code)
        {
            m_iSeedAnswer = code;
            return IsFactoryMode;
        }

        /// <summary>
        /// Boolean logic to determine if the subForm is Visible (i.e. Static Property)
        /// </summary>
        internal bool ShowSimulatorWindow
        {
            get { return m_bShowSimulatorWindow; }
            // Before Start the value is only stored and Start applies it. While started, a change
            // shows or hides the window at once.
            set { m_bShowSimulatorWindow = value;
            if (m_bStarted) {
                FormVisible = value;
                }
            }
        }

        /// <summary>
        /// Exposes custom plugin settings.
        /// These are setting that apply only to THIS plugin.
        /// Core apps do not know about any contents within THIS plugin.
        /// </summary>
        /// <returns>array of strings (the names of the custom settings)</returns>
        public override string[] GetCustomSettings()
        {
            // Only TriggerSenseLevel is listed. The Min and Max setting names are not returned
            // here.
            return new string[] { CustomSettingName_TriggerSenseLevel, };
        }

        #region Internal/Private Methods


        /// <summary>
        /// Startup the little Red box
        /// </summary>
        internal void Start()
        {
            // Start does nothing on a second call while already started.
            if (!m_bStarted)
            {                
                m_bStarted = true;

                if (m_bShowSimulatorWindow)
                {
                    FormVisible = true; // Show/Create the dialog before we start
                }
        
            }
        }

        /// <summary>
        /// Shuts down the little Red box
        /// </summary>
        internal void Shutdown()
        {
            if (m_bStarted)
            {
                // The flag is cleared first, so ShowSimulatorWindow changes made during shutdown
                // no longer touch the form.
                m_bStarted = false;

                //Clean-up the attaching
                ForceDetach();
                // The form is closed only after ForceDetach, so its checkbox shows the detach.
                CloseForm();

            }
        }


        #endregion


        #region Public methods
        /// <summary>
        /// Returns the Identification structure for this pulser/receiver
        /// This is useful for a Pulser plugin to know what instruments
        /// are currently attached
        /// </summary>
         public override IPulserReceiverIdentity Id { get { return m_pulserReceiverId; }

         }

        /// <summary>
        /// Show or hide the choice dialog window
        /// </summary>
        public bool FormVisible
        {
            get
            {
                // The getter never creates a form; with no form the window counts as hidden.
                if (m_form == null)
                    return false;

                return m_form.Visible;
            }

            set
            {
                if (m_form == null)
                {
                    // Setting false with no form does nothing, so a form is never created just to
                    // hide it.
                    if (value) // Only create it if trying to set visible
                    {
                        m_form = new FormPulserReceiver(m_parent);

                        //if parent has a form, set this as the MDI child
                        if (m_parent.MdiParentForm != null)
                            m_form.MdiParent = m_parent.MdiParentForm;


                        m_form.PulserReceiver = this;

                    }
                }

                // The window is toggled only when the requested state differs, so repeated sets
                // neither log nor re-show.
                if ((m_form != null) && (value != m_form.Visible))
                {
                    if (m_form.Visible)
                    {
                        
                        JSRDotNET_Logger.logstrDefault(String.Format("Hiding window for diag pulser '{0}'", Id.ToString()));
                        m_form.Hide();
                    }
                    else
                    {

                        JSRDotNET_Logger.logstrDefault(String.Format("Showing window for diag pulser '{0}'", Id.ToString()));

                        m_form.Show();
                    }
                }
            }
        }


        /// <summary>
        /// Close the Diag Form, forget this call is thread safe. 
        /// If you call it from a non-UI thread, it releases the call (with BeginInvoke)
        /// and returns to the caller quickly. The code in PulserReceiver_Diag.cs takes
        /// the threading into account.
        /// </summary>
        public void CloseForm()
        {
            if (m_form != null)
            {
                if (m_form.InvokeRequired)
                {
                    // From a non-UI thread the close is queued and this returns at once; m_form
                    // stays non-null until the UI thread runs the queued call.
                    m_form.BeginInvoke(new Action(CloseForm));
                }
                else
                {
                    m_form.Close();
                    // Dropping the reference lets the next FormVisible = true build a fresh form.
                    m_form = null;
                }
            }
        }

        /// <summary>
        /// Inform the parent JalviRoLib what we attached/detached from
        /// </summary>
        /// <param name="attached"></param>
        public void InstrumentAttachedOrDetached(bool attached)
        {
            // With no parent the notification is dropped without error.
            if (m_parent != null)
                m_parent.AttachOrDetachInstrument(Id.InstrumentId, attached);
        }

        /// <summary>
        /// Method to forcibly close or detach - call after detach events
        /// </summary>
        public override void ForceDetach()
        {
            // base.ForceDetach runs only when attached.
            if (m_bAttached)
            {
                AttachedStateChanged(false);
                base.ForceDetach();
            }

        }
        /// <summary>
        /// Method to inform the form that is open to the user
        /// that the state of the 'attached' controls must change
        /// </summary>
        /// <param name="attached"></param>
        public void AttachedStateChanged( bool attached)
        {
            // m_bAttached follows every state, with or without a form, so a detach of a
            // simulator without a window still sends its disconnect notice.
            m_bAttached = attached;
            if (m_form != null)
            {
                if (m_form.InvokeRequired)
                {
                    // This re-enters the method on the UI thread with the same argument.
                    m_form.BeginInvoke(new Action<bool>(AttachedStateChanged),attached);
                }
                else
                {
                    m_form.Attached = attached;

                }
            }
        }
        #endregion

    }
}
