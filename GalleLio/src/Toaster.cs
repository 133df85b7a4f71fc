/*
 * Shows a stream of short text messages one at a time through a display callback, each for its own
 * timeout, and reports idle text when nothing is queued. MakeToast enqueues a message and starts a
 * periodic thread timer. Each tick, under a lock on the queue, advances the active message's
 * elapsed time, moves to the next queued message once it expires, or stops the timer when the
 * queue is empty. The callback receives the message type and text, with NONE marking idle text.
 * The queue is capped, and the oldest entries are dropped once it exceeds MaxQueueSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalleLio
{
    internal class Toaster
    {
        public const int DEFAULT_QUEUE_LENGTH = 10;
        public const int DEFAULT_TIMEOUT = 1000;    // in millisecs
        public const int DEFAULT_WARNING_TIMEOUT = 3000;    // in millisecs
        public const int TIMER_TICK = 250;          // in millisecs

        /// <summary>
        /// NONE is passed to the callback only for idle text; MakeToast rejects it.
        /// </summary>
        public enum MessageType { NONE, NORMAL, WARNING };
        /// <summary>
        /// Per-message state: after activation, Elapsed grows by the timer interval on each tick
        /// until it reaches Timeout.
        /// </summary>
        protected class ToastMessage
        {
            public MessageType Type { get; protected set; }
            public string Text { get; protected set; }
            public int Timeout { get; set; }
            public int Elapsed { get; set; }
            /// <summary>
            /// Set once the message has been handed to the callback, so the first tick after
            /// selection activates the message instead of counting time.
            /// </summary>
            public bool IsActive { get; protected set; }
            public bool IsExpired { get { return (Elapsed >= Timeout); } }

            public ToastMessage(MessageType type, string text, int timeout)
            {
                Text = text;
                Type = type;
                Timeout = timeout;
                Elapsed = 0;
                IsActive = false;
            }
            /// <summary>
            /// Adds the interval and reports expiry; e.g. a 1000 ms timeout with 250 ms ticks
            /// expires after four ticks.
            /// </summary>
            public bool Tick(int elapsed)
            {
                Elapsed += elapsed;
                return IsExpired;
            }
            public void Activate()
            {
                IsActive = true;
            }
        }   // ToastMessage

        protected Queue<ToastMessage> m_toastQueue;
        protected ToastMessage m_activeToast;
        /// <summary>
        /// Tracks whether the timer is scheduled, which makes repeated start and stop calls
        /// harmless.
        /// </summary>
        protected bool m_running;
        protected Timer m_tickTimer;
        protected string m_idleText;


        public Action<MessageType, string> DisplayCallback { get; set; }

        /// <summary>
        /// Setting this while no toast is running shows the new text at once; otherwise it appears
        /// when the queue drains.
        /// </summary>
        public string IdleText   // displayed when message queue is empty
        {
            get { return m_idleText; }
            set
            {
                m_idleText = value;
                if (!m_running)
                {
                    showIdleText();
                }
            }
        }

        public int DefaultTimeout { get; set; }     // in millisecs
        public int WarningTimeout { get; set; }     // in millisecs
        public int MaxQueueSize { get; set; }
        public int TimerInterval { get; set; }      // in millisecs

        public int MakeToast(string text)
        {
            return (MakeToast(MessageType.NORMAL, text));
        }
        public int MakeToast(string text, params object[] args)
        {
            return (MakeToast(MessageType.NORMAL, string.Format(text, args)));
        }
        public int MakeToastWarning(string text)
        {
            return (MakeToast(MessageType.WARNING, text));
        }
        public int MakeToastWarning(string text, params object[] args)
        {
            return (MakeToast(MessageType.WARNING, string.Format(text, args)));
        }
        /// <summary>
        /// A non-positive timeout, including the default -1, is replaced by WarningTimeout or
        /// DefaultTimeout when the message is selected. Returns the queue length after enqueueing,
        /// or -1 when the type is NONE, the text is blank or no callback is set.
        /// </summary>
        public int MakeToast(MessageType type, string text, int timeout = -1)
        {
            int count = -1;
            if (type != MessageType.NONE
                && !string.IsNullOrWhiteSpace(text))
            {
                count = start(new ToastMessage(type,text,timeout));
            }
            return count;
        }
        /// <summary>
        /// Discards the queued messages and the active one, then shows the idle text.
        /// </summary>
        public void Flush()
        {
            stop(true);
        }
        /// <summary>
        /// Clearing the callback first turns the idle-text call inside stop into a no-op and keeps
        /// later ticks from displaying anything; from then on MakeToast returns -1.
        /// </summary>
        public void Close()
        {
            DisplayCallback = null;
            stop(true);
        }

        public Toaster(Action<MessageType, string> displayCallback)
        {
            if (displayCallback == null)
            {
                throw (new ArgumentNullException("displayCallback", "Display Callback function cannot be null"));
            }
            m_activeToast = null;
            m_toastQueue = new Queue<ToastMessage>();
            m_running = false;
            // Timer(callback) starts unscheduled; it first fires when startTimer gives it a zero
            // due time.
            m_tickTimer = new Timer(toastTimerTick);
            stopTimer();

            DisplayCallback = displayCallback;
            m_idleText = string.Empty;

            TimerInterval = TIMER_TICK;
            MaxQueueSize = DEFAULT_QUEUE_LENGTH;
            DefaultTimeout = DEFAULT_TIMEOUT;
            WarningTimeout = DEFAULT_WARNING_TIMEOUT;
        }

        /// <summary>
        /// Enqueues under the lock, trims the queue to MaxQueueSize and starts the timer if it is
        /// idle. E.g. with MaxQueueSize 10 and 10 messages queued, an eleventh drops the oldest and
        /// the call returns 10.
        /// </summary>
        protected int start(ToastMessage message = null)
        {
            int count = -1;
            if (DisplayCallback != null)
            {
                lock (m_toastQueue)
                {
                    if (message != null)
                    {
                        m_toastQueue.Enqueue(message);
                    }
                    while (m_toastQueue.Count > MaxQueueSize)
                    {
                        m_toastQueue.Dequeue();  // remove oldest message
                    }
                    count = m_toastQueue.Count();
                    startTimer();
                }
            }
            return count;
        }

        /// <summary>
        /// Stops ticking and drops the active message. Without flush, the queued messages stay and
        /// resume on the next start. The idle text is shown after the lock is released.
        /// </summary>
        protected void stop(bool flush = false)
        {
            lock (m_toastQueue)
            {
                stopTimer();
                m_activeToast = null;
                if (flush)
                {
                    m_toastQueue.Clear();
                }
            }
            showIdleText();
        }

        protected void startTimer()
        {
            if (!m_running)
            {
                m_running = true;
                // A due time of 0 fires the first tick immediately, and that tick selects and
                // shows the first message.
                m_tickTimer.Change(0, TimerInterval);
            }
        }
        protected void stopTimer()
        {
            if (m_running)
            {
                m_running = false;
                // An infinite due time disables further callbacks, but a callback already running
                // still finishes, which is why the tick rechecks m_running.
                m_tickTimer.Change(Timeout.Infinite, 0);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the callback must marshal any UI work itself. Only
        /// state is changed under the lock; display happens after it is released.
        /// </summary>
        protected void toastTimerTick(object sender)
        {
            bool activate = false;
            bool shutdown = false;
            ToastMessage toShow = null;

            lock (m_toastQueue)
            {
                // A tick that races a stop sees m_running as false and does nothing.
                if (m_running)
                {
                    if (m_activeToast != null)
                    {
                        // A message that was selected but not yet shown is displayed now instead
                        // of counting time.
                        if (!m_activeToast.IsActive)
                        {
                            activate = true;
                        }
                        else
                        {
                            m_activeToast.Tick(TimerInterval);
                            if (m_activeToast.IsExpired)
                            {
                                m_activeToast = null;
                            }
                        }
                    }
                    // Reached both when nothing was active and when the active toast has just
                    // expired, so the next message is shown on the same tick with no blank gap.
                    if (m_activeToast == null)
                    {
                        if (selectNextMessage())
                        {
                            activate = true;
                        }
                        else
                        {
                            shutdown = true;
                            // Stopping here under the lock means a concurrent start then sees
                            // m_running as false and restarts the timer.
                            stopTimer();
                        }
                    }
                    if (activate)
                    {
                        toShow = activateToast();
                    }
                }
            }
            // Display calls run outside the lock, so a slow or re-entrant callback cannot block
            // MakeToast.
            if (shutdown)
            {
                showIdleText();
            }
            else if (toShow != null)
            {
                // The callback is copied to a local because Close may null the property between
                // the check and the call.
                Action<MessageType, string> callback = DisplayCallback;
                if (callback != null)
                {
                    callback(toShow.Type, toShow.Text);
                }
            }
        }

        /// <summary>
        /// Called only from the tick, under the lock. Dequeues until it finds a non-null message
        /// with non-blank text, discards the others, and fills in a default timeout: a warning with
        /// timeout -1 gets WarningTimeout (3000 ms by default) and a normal message gets
        /// DefaultTimeout (1000 ms). Returns false and leaves no active message when the queue
        /// empties or the callback is null.
        /// </summary>
        protected bool selectNextMessage()
        {
            bool newMessage = false;
            m_activeToast = null;
            if (DisplayCallback != null)
            {
                while (m_activeToast == null
                    && m_toastQueue.Count > 0)
                {
                    m_activeToast = m_toastQueue.Dequeue();
                    if (m_activeToast != null
                        && !string.IsNullOrWhiteSpace(m_activeToast.Text))
                    {
                        if (m_activeToast.Timeout <= 0)
                        {
                            m_activeToast.Timeout = (m_activeToast.Type == MessageType.WARNING)
                                ? WarningTimeout : DefaultTimeout;
                        }
                        newMessage = true;
                    }
                    else
                    {
                        m_activeToast = null;
                    }
                }
            }
            return newMessage;
        }

        /// <summary>
        /// Called under the lock; returns the message it activated, for the caller to display
        /// after releasing the lock, or null.
        /// </summary>
        protected ToastMessage activateToast()
        {
            ToastMessage activated = null;
            if (m_activeToast != null
                && !m_activeToast.IsActive
                && DisplayCallback != null)
            {
                m_activeToast.Activate();
                activated = m_activeToast;
            }
            return activated;
        }
        protected void showIdleText()
        {
            if (DisplayCallback != null)
            {
                // Runs on whichever thread called IdleText, Flush, Close or the tick, so the
                // callback must handle being invoked from any of them.
                DisplayCallback(MessageType.NONE, m_idleText);
            }
        }
    }   // class Toaster
}
