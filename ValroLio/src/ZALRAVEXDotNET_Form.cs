/*
 * Hosts a small WinForms window on its own thread and uses it to carry discovery enable/disable
 * requests and shutdown notifications to subscribers on that thread. Run starts the thread, which
 * shows the form and enters its message loop, and waits until the form signals that its handle
 * exists or it has loaded. DiscoveryEnable and Shutdown marshal onto the form thread with Invoke
 * when needed and call the OnDiscoveryEnable or OnShutdown handler there. Any exception from a
 * handler is handed back and thrown on the caller's thread. The window is hidden unless the
 * constructor asks for it, and its labels show the call counts, the closing and show flags, and
 * the form thread's state.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace ValroLio
{
    internal class ZALRAVEXDotNET_Form : Form
    {
        /// <summary>
        /// Milliseconds Run waits for the form thread to signal start-up before returning false.
        /// </summary>
        private const int FORM_START_TIMEOUT = 2500;
        public event Action<object> OnShutdown;
        public event Action<object, bool > OnDiscoveryEnable;
        private System.ComponentModel.IContainer components;
        Label lblEnableCount = new Label();
        Label lblDisableCount = new Label();
        Label lblShowCalled = new Label();
        Label lblIsClosing = new Label();
        Label lblThreadState = new Label();                
        Label txtEnableCount = new Label();
        Label txtDisableCount = new Label();
        Label txtShowCalled = new Label();
        Label txtIsClosing = new Label();
        Label txtThreadState = new Label();

        bool m_showCalled = false;
        /// <summary>
        /// Set once by Shutdown and never cleared; after that, DiscoveryEnable, Shutdown and
        /// updateWindow return without doing anything.
        /// </summary>
        bool m_isClosing = false;
        bool m_showWindow = false;
        
        protected int m_nEnableCount = 0;
        protected int m_nDisableCount = 0;
        Thread m_formThread = null;
        /// <summary>
        /// Manual-reset, so once set by SetVisibleCore or the Load handler it stays signalled.
        /// </summary>
        System.Threading.ManualResetEvent m_formShownEvt = new System.Threading.ManualResetEvent(false);
        public ZALRAVEXDotNET_Form(bool showWindow = false) 
        {
            this.initializeComponent();
            this.setShowWindow(showWindow);
        }  
        #region Public Methods

        /// <summary>
        /// If the form has not been shown yet, Show runs here on the caller's thread; after that,
        /// the handler runs on whichever thread owns the form's handle.
        /// </summary>
        public void DiscoveryEnable( bool enable)
        {
            Exception e = null;
            if(m_isClosing)
            {
                return;
            }
            if (!m_showCalled)
            {
                Show();
            }
            if (this.InvokeRequired)
            {

                // Invoke blocks until discoveryEnable finishes on the form thread and returns its
                // captured exception as an object.
                e = (Exception)Invoke( new Func< bool, Exception >(this.discoveryEnable), enable);

            }
            else 
            {
                e = discoveryEnable(enable);
            }
            if (e != null)
            {
                // Rethrowing here makes a failure in a subscriber surface on the thread that asked
                // for the change instead of inside the form's message loop.
                throw e;
            }
        }
        /// <summary>
        /// Only the first call starts a thread and waits; later calls return true at once. It
        /// returns false if no start-up signal arrives within FORM_START_TIMEOUT, though the thread
        /// keeps running.
        /// </summary>
        public bool Run()
        {
            bool bReady = true;
            if (m_formThread == null)
            {

                m_formThread = new Thread(this.formThread);
                m_formThread.Name = "ZALRAVEXDotNET_Form Thread";
                m_formThread.Start();
                bReady  = m_formShownEvt.WaitOne(FORM_START_TIMEOUT);
            }
            return bReady;
        }
        public void Shutdown()
        {
            Exception e = null;
            if (m_isClosing)
            {
                return;
            }
            // Set before the close is dispatched, so any later DiscoveryEnable or Shutdown call
            // returns at once.
            m_isClosing = true;
            if (this.InvokeRequired)
            {
                e = (Exception)Invoke(new Func<Exception>(this.closeWindow));
                if (m_formThread != null)
                {
                    // Gives the message loop 500 ms to end after Close, then aborts the thread.
                    if(!m_formThread.Join(500))
                    {
                        m_formThread.Abort();
                    }
                    m_formThread = null; 
                }
            }
            else
            {
                // On the form thread itself, or before a handle exists, the close runs directly
                // and the form thread is not joined.
                e = this.closeWindow();
            }
            if (e != null)
            {
                throw e;
            }
        }

        #endregion
        #region Form Code
        /// <summary>
        /// Runs on the thread created by Run. Show triggers SetVisibleCore, which signals Run in
        /// hidden mode, and Application.Run then keeps the message loop alive until the form
        /// closes.
        /// </summary>
        protected virtual void formThread()
        {
            Show();
            updateWindow();
            Application.Run(this);
        }
        protected Exception closeWindow()
        {
            Exception e = null;
            // The handler is copied to a local so a concurrent unsubscribe cannot make it null
            // between the check and the call.
            Action < object > onShutdown = OnShutdown;
            updateWindow();
            try
            {
                if (onShutdown != null)
                {
                    // Subscribers are notified before Close, while the form and its handle still
                    // exist.
                    onShutdown(this);
                }
                Close();
                // Application.Exit is called only when a console window is attached, ending every
                // message loop in the process rather than just this form's.
                if (hasConsole())
                {
                    Application.Exit();
                }
            }
            catch (Exception err)
            {
                e = err;
            }
            return e;
        }
        protected Exception discoveryEnable(bool enable)
        {
            Exception e = null;
            Action<object, bool> discoveryEnable = OnDiscoveryEnable;
            // Nothing is counted unless a handler is subscribed. Counts rise before the handler
            // runs, so a call whose handler throws is still counted. Example: two enables and one
            // disable with a handler attached show 2 and 1.
            if (!m_isClosing &&  discoveryEnable != null)
            {

                if (enable)
                {
                    m_nEnableCount++;
                }
                else
                {
                    m_nDisableCount++;
                }
                updateWindow();

                try
                {
                    discoveryEnable(this, enable);
                }
                catch (Exception err)
                {
                    e = err;
                }
            }
            return e;
        }
        protected void updateWindow()
        {
            if (!m_isClosing)
            {
                // Called from another thread, it re-enters itself on the form thread through
                // Invoke and returns, since label text must be set by the thread that owns the
                // handle.
                if (this.InvokeRequired)
                {
                    Invoke(new Action(this.updateWindow));
                    return;
                }
                txtDisableCount.Text = m_nDisableCount.ToString();
                txtEnableCount.Text = m_nEnableCount.ToString();
                txtIsClosing.Text = m_isClosing ? "YES" : "NO";
                txtShowCalled.Text = m_showCalled ? "YES" : "NO";
                // Reads the state of the thread Run created, or shows "NULL" before Run or after
                // Shutdown has joined it.
                txtThreadState.Text = (m_formThread == null) ? "NULL" : m_formThread.ThreadState.ToString();
            }
            return;
        }
        #endregion

        #region Window Stuff
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();
        private bool hasConsole()
        {
            bool bret = false;
            // kernel32 exists only on Windows; elsewhere there is no console window to find.
            bret = (Environment.OSVersion.Platform == PlatformID.Win32NT) && (GetConsoleWindow() != System.IntPtr.Zero);
            return bret;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Every visibility change, including the one from Application.Run, passes through here. In
        /// hidden mode the handle is created so Invoke and InvokeRequired work, start-up is
        /// signalled directly, and the requested visibility is forced to false, so the window never
        /// appears.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            m_showCalled = true;
            if (!m_showWindow)
            {
                if (!this.IsHandleCreated) this.CreateHandle();
                m_formShownEvt.Set();
                value = false;
            }
            base.SetVisibleCore(value);
        }

        /// <summary>
        /// In visible mode this is what releases Run's wait, since SetVisibleCore only signals in
        /// hidden mode.
        /// </summary>
        public void form_onLoad(object sender, EventArgs args)
        {
                m_formShownEvt.Set();
        }

        private void initializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.lblEnableCount.AutoSize = true;
            this.lblEnableCount.Location = new System.Drawing.Point(18, 13);
            this.lblEnableCount.Name = "lblEnableCount";
            this.lblEnableCount.Size = new System.Drawing.Size(121, 13);
            this.lblEnableCount.TabIndex = 0;
            this.lblEnableCount.Text = "Enable Discovery Count";
            this.lblEnableCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblDisableCount.AutoSize = true;
            this.lblDisableCount.Location = new System.Drawing.Point(16, 47);
            this.lblDisableCount.Name = "lblDisableCount";
            this.lblDisableCount.Size = new System.Drawing.Size(123, 13);
            this.lblDisableCount.TabIndex = 1;
            this.lblDisableCount.Text = "Disable Discovery Count";
            this.lblDisableCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblShowCalled.AutoSize = true;
            this.lblShowCalled.Location = new System.Drawing.Point(76, 81);
            this.lblShowCalled.Name = "lblShowCalled";
            this.lblShowCalled.Size = new System.Drawing.Size(63, 13);
            this.lblShowCalled.TabIndex = 2;
            this.lblShowCalled.Text = "ShowCalled";
            this.lblShowCalled.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblIsClosing.AutoSize = true;
            this.lblIsClosing.Location = new System.Drawing.Point(90, 115);
            this.lblIsClosing.Name = "lblIsClosing";
            this.lblIsClosing.Size = new System.Drawing.Size(49, 13);
            this.lblIsClosing.TabIndex = 3;
            this.lblIsClosing.Text = "IsClosing";
            this.lblIsClosing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblThreadState.AutoSize = true;
            this.lblThreadState.Location = new System.Drawing.Point(70, 149);
            this.lblThreadState.Name = "lblThreadState";
            this.lblThreadState.Size = new System.Drawing.Size(69, 13);
            this.lblThreadState.TabIndex = 4;
            this.lblThreadState.Text = "Thread State";
            this.lblThreadState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.txtEnableCount.AutoSize = true;
            this.txtEnableCount.Location = new System.Drawing.Point(150, 13);
            this.txtEnableCount.Name = "txtEnableCount";
            this.txtEnableCount.Size = new System.Drawing.Size(43, 13);
            this.txtEnableCount.TabIndex = 5;
            this.txtEnableCount.Text = "<none>";
            this.txtEnableCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtDisableCount.AutoSize = true;
            this.txtDisableCount.Location = new System.Drawing.Point(150, 47);
            this.txtDisableCount.Name = "txtDisableCount";
            this.txtDisableCount.Size = new System.Drawing.Size(43, 13);
            this.txtDisableCount.TabIndex = 6;
            this.txtDisableCount.Text = "<none>";
            this.txtDisableCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtShowCalled.AutoSize = true;
            this.txtShowCalled.Location = new System.Drawing.Point(150, 81);
            this.txtShowCalled.Name = "txtShowCalled";
            this.txtShowCalled.Size = new System.Drawing.Size(43, 13);
            this.txtShowCalled.TabIndex = 7;
            this.txtShowCalled.Text = "<none>";
            this.txtShowCalled.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtIsClosing.AutoSize = true;
            this.txtIsClosing.Location = new System.Drawing.Point(150, 115);
            this.txtIsClosing.Name = "txtIsClosing";
            this.txtIsClosing.Size = new System.Drawing.Size(43, 13);
            this.txtIsClosing.TabIndex = 8;
            this.txtIsClosing.Text = "<none>";
            this.txtIsClosing.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtThreadState.AutoSize = true;
            this.txtThreadState.Location = new System.Drawing.Point(150, 149);
            this.txtThreadState.Name = "txtThreadState";
            this.txtThreadState.Size = new System.Drawing.Size(43, 13);
            this.txtThreadState.TabIndex = 9;
            this.txtThreadState.Text = "<none>";
            this.txtThreadState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(272, 196);
            this.Controls.Add(this.txtThreadState);
            this.Controls.Add(this.txtIsClosing);
            this.Controls.Add(this.txtShowCalled);
            this.Controls.Add(this.txtDisableCount);
            this.Controls.Add(this.txtEnableCount);
            this.Controls.Add(this.lblThreadState);
            this.Controls.Add(this.lblIsClosing);
            this.Controls.Add(this.lblShowCalled);
            this.Controls.Add(this.lblDisableCount);
            this.Controls.Add(this.lblEnableCount);
            this.Name = "ZALRAVEXDotNET_Form";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "ZALRAVEXDotNET_Form";
            // Wiring Load here is what lets a visible form signal Run.
            this.Load += new System.EventHandler(this.form_onLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Hidden mode also makes the form borderless, minimized and absent from the taskbar, on
        /// top of SetVisibleCore keeping it invisible.
        /// </summary>
        private void setShowWindow( bool show)
        {
            m_showWindow = show;
            ShowIcon = show;
            ShowInTaskbar = show;
            if (show)
            {
                FormBorderStyle = FormBorderStyle.FixedSingle;
                WindowState = FormWindowState.Normal;
            }
            else
            { 
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Minimized;
            }
            return;
        }
        #endregion
    }
}
