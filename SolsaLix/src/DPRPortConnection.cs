/*
 * Runs all traffic on one serial port through a single worker thread, so device I/O never
 * overlaps. Callers wrap each request in a CommandOp, and queueAction enqueues it and wakes the
 * worker. The worker runs the request through the DPRIOLib Port* methods and completes the op.
 * Blocking callers wait on the op's event, while asynchronous callers get a callback on the worker
 * thread and then call EndAsync or EndDetectAsync. When the queue is empty, the worker polls
 * registered channels that report they are due. Open must succeed before any request is accepted,
 * and Close stops and joins the worker, drops pending polls and closes the port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValroLio;
using System.IO.Ports;
using System.Threading;

namespace SolsaLix
{
    /// <summary>
    /// ZALRAVEX_DPR_IO wrapper object used for communicating via a selected serial port.
    /// </summary>
    /// <remarks>
    /// Commands can be executed synchronously or asynchronously via the Async/EndAsync methods.
    /// 
    /// A background thread is spawned upon a successful call to Open(). This thread processes queued
    /// commands and polls registered devices. This thread is terminated by the call to Close().
    /// </remarks>
    internal class DPRPortConnection : DPRIOInterface
    {
        #region Constants
        /// <summary>
        /// These four settings are passed to DPRSerialPort in the constructor and are not changed
        /// by later code in this class.
        /// </summary>
        public const int DPR_SERIAL_BAUD = 4800;
        public const Parity DPR_SERIAL_PARITY = Parity.None;
        public const int DPR_SERIAL_DATABITS = 8;
        public const StopBits DPR_SERIAL_STOPBITS = StopBits.One;
        #endregion
        #region Members
        /// <summary>
        /// Every device operation the worker runs goes through this library's Port* methods;
        /// detection also receives this connection object.
        /// </summary>
        protected DPRIOLib m_lib;

        protected DPRSerialPort m_port;
        protected string m_portName;

        /// <summary>
        /// Holds the worker running taskLoop. It is null until the first Open and is kept after
        /// Close, which is why IsRunning also checks m_isRunning.
        /// </summary>
        protected Thread m_commandThread;

        /// <summary>
        /// FIFO of pending operations. This object is also the lock that serializes Open, Close,
        /// queueAction and the worker's choice of the next operation.
        /// </summary>
        protected Queue<CommandOp> m_commandQueue;
        /// <summary>
        /// Channels registered for polling. Add, remove, doPollingCheck and Close all lock on this
        /// list before touching it.
        /// </summary>
        protected List<DPRChannel> m_pollDevices;
        /// <summary>
        /// Channels that doPollingCheck found due and the worker has not yet polled. Being a set
        /// under the channel comparer, a channel is held at most once; the worker takes the first
        /// one in comparer order.
        /// </summary>
        protected SortedSet<DPRChannel> m_devicesToPoll;
        
        /// <summary>
        /// Set by Open before the worker starts and cleared by Close. The worker loop and
        /// queueAction both read it to decide whether to go on.
        /// </summary>
        protected bool m_isRunning;

        /// <summary>
        /// Wakes the worker from its idle wait. queueAction sets it for each new operation, and
        /// Close sets it so the worker sees the stop request at once instead of after
        /// PollCheckInterval.
        /// </summary>
        protected AutoResetEvent m_signal;

        public DPRSerialPort Port
        {
            get
            {
                return m_port;
            }
        }

        public bool IsRunning
        {
            // After a Close the thread object remains but the flag is false, so this reports false
            // until the next Open.
            get { return m_commandThread != null && m_isRunning; }
        }
        #endregion

        #region Static
        /// <summary>
        /// Channel operations take PortName from their channel's connection, and detect operations
        /// from the constructor argument. Any other IAsyncResult gives an empty string.
        /// </summary>
        public static string GetPortName(IAsyncResult asyncResult)
        {
            if( asyncResult is CommandOp)
            {
                return ((CommandOp)asyncResult).PortName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Validates the arguments and builds the port object without opening it; no command is
        /// accepted until Open starts the worker.
        /// </summary>
        public DPRPortConnection( DPRIOLib lib, string serialPortName )
        {
            if ( lib == null )
            {
                throw new ExceptionZALRAVEXDotNET( ERROR_CODE.INVALID_ARGUMENT, "DPRIO Lib cannot be NULL" );
            }
            if ( string.IsNullOrWhiteSpace(serialPortName) )
            {
                throw new ExceptionZALRAVEXDotNET( ERROR_CODE.INVALID_ARGUMENT, "DPR Serial Port cannot be NULL" );
            }

            // A failure in either step is logged and rethrown as PORT_OPEN_FAILED, with the
            // original exception kept as the inner exception.
            try
            {
                SerialPortFixer.Execute(serialPortName);
                m_port = new DPRSerialPort( serialPortName, DPR_SERIAL_BAUD, DPR_SERIAL_PARITY, DPR_SERIAL_DATABITS, DPR_SERIAL_STOPBITS );
            }
            catch (Exception e)
            {
                JSRDotNET_Logger.logException( "{0}: Initialize Serial Port failed", serialPortName);
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, string.Format("{0}: Initialize Serial Port failed", serialPortName), e );
            }
            m_portName = serialPortName;

            m_lib = lib;
            m_commandThread = null;
            m_commandQueue = new Queue<CommandOp>();

            m_pollDevices = new List<DPRChannel>();
            m_devicesToPoll = new SortedSet<DPRChannel>( new DPRChannel.DPRChannelComparer() );

            m_signal = new AutoResetEvent(false);
            m_isRunning = false;
        }

        public string PortName
        {
            get
            {
                return m_port == null ? m_portName : m_port.PortName;
            }
        }

        public void Open()
        {
            /// Lock collections.
            lock (m_commandQueue)
            {
                // The read and write timeouts are applied only right after a successful open; an
                // already open port keeps the values it has.
                if (!m_port.IsOpen)
                {
                    try
                    {
                        m_port.Open();
                        m_port.ReadTimeout = ZALRAVEXDotNET_DPR.ReadTimeout;
                        m_port.WriteTimeout = ZALRAVEXDotNET_DPR.WriteTimeout;
                    }
                    catch (Exception e)
                    {
                        JSRDotNET_Logger.logException("Port {0} open failed: {1}", m_port.PortName, e.Message);
                        throw new ExceptionZALRAVEXDotNET(ERROR_CODE.PORT_OPEN_FAILED, string.Format("Unable to open Port: {0}", m_port.PortName), e);
                    }
                }

                // Open can be called again on an open connection. A worker is started only when
                // none is running: on the first call, or on the first after a Close.
                if (m_commandThread == null || !m_commandThread.IsAlive)
                {
                    JSRDotNET_Logger.logProtocol("{0} - Starting Command Thread", m_port.PortName);

                    // Clearing before the flag is raised drops anything still in the queue from an
                    // earlier run, so the new worker starts empty.
                    m_commandQueue.Clear();
                    // The flag must be true before Start, or the new thread's loop condition would
                    // fail at once and the thread would exit.
                    m_isRunning = true;
                    m_commandThread = new Thread(new ThreadStart(this.taskLoop));
                    m_commandThread.Start();
                }
            }
        }

        public void Close()
        {           
            lock (m_commandQueue)
            {
                // The stop request and queue clear happen under the queue lock so no new command
                // is enqueued between them. Cleared operations are never completed, so their
                // waiters end by timeout. A connection never opened has no worker to stop.
                if (m_commandThread != null && m_commandThread.IsAlive)
                {
                    JSRDotNET_Logger.logProtocol("{0} - Stopping Command Thread", m_port.PortName);

                    m_isRunning = false;
                    m_commandQueue.Clear();
                    m_signal.Set();
                }
            }
                
            // The join happens outside the queue lock because the worker takes that lock on each
            // pass; holding it here could leave both threads waiting on each other.
            if (m_commandThread != null)
            {
                m_commandThread.Join();
            }

            // The worker has stopped by this point, so clearing both poll collections cannot race
            // with a poll it is building.
            lock (m_pollDevices)
            {
                m_pollDevices.Clear();
                m_devicesToPoll.Clear();
            }
            
            // The worker also closes the port when its loop ends, and this check skips a port that
            // is already closed.
            if (m_port.IsOpen)
            {          
                m_port.Close();
            }
        }

        public bool Abort
        {
            get
            {
                return m_port.IsOpen;
            }
        }

        public void AddDeviceToPoll(DPRChannel channel)
        {
            // Registration only: the channel is queued for a poll later, by doPollingCheck, once
            // its NeedsPolling reports it due.
            if ( channel == null )
            {
                throw new ExceptionZALRAVEXDotNET( ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }
            
            JSRDotNET_Logger.logstrVerbose("{0}: AddDeviceToPoll({1})", PortName, channel);
            lock(m_pollDevices)
            {
                // Duplicate registrations are ignored, judged by the list's equality check on the
                // channel.
                if( !m_pollDevices.Contains(channel) )
                {
                    m_pollDevices.Add(channel);
                }
            }
        }

        public void RemoveDeviceToPoll(DPRChannel channel)
        {
            if( channel == null)
            {
                throw new ExceptionZALRAVEXDotNET( ERROR_CODE.INVALID_ARGUMENT, "DPR Channel cannot be NULL");
            }

            JSRDotNET_Logger.logstrVerbose("{0}: RemoveDeviceToPoll({1})", PortName, channel);
            lock(m_pollDevices)
            {
                // Only the registration is removed. A channel already placed in m_devicesToPoll
                // stays there until the worker takes it or Close clears the set.
                if( m_pollDevices.Contains(channel) )
                {
                    m_pollDevices.Remove(channel);
                }
            }
        }
        #endregion

        #region Execute Methods

        /*!
        @brief  Returns List of DPR Connections that responded to a broadcast poll

        Returns List of DPR Connections that responded to a broadcast poll
        @param strSerialPortName COM Port name to send poll on
        @return List of DPRConnections objects with valid relationship between PULSER and DPR connections
        */
        public List<DPRConnection> DPRDetectDevices(string strSerialPortName)
        {
            // Detection runs only when the requested name matches this connection's port; any
            // other name gives an empty list, never null.
            List<DPRConnection> lConnections = null;
            if (strSerialPortName == m_port.PortName)
            {
                CommandOp op = new CommandOp(m_port.PortName);
                JSRDotNET_Logger.logstrVerbose("{0}: DPRDetectDevices()", PortName );
                // When the worker is not running, nothing is queued and an empty list comes back.
                // Otherwise WaitDetect blocks for up to DetectTimeout and throws on timeout or
                // failure.
                if (queueAction(op))
                {
                    lConnections = op.WaitDetect();
                }
                else
                {
                    lConnections = new List<DPRConnection>();
                }
            }

            return lConnections == null ? new List<DPRConnection>() : lConnections;
        }

        /*!     
        @brief  Sends a command to a selected channel

        @param channel DPR channel
        @param command Command to send
        @param value Value of command
        @return true on success, false on failure
        */
        public bool DPRSendCommand(DPRChannel channel, int command, int value)
        {
            // Convert.ToBoolean turns a null result into false, which is what Execute returns when
            // the command could not be queued. Errors from the worker are thrown by WaitCommand
            // rather than returned.
            return Convert.ToBoolean( Execute(channel, Command.SEND_COMMAND, new int[] { command, value }) );
        }

        public int DPRSendQuery(DPRChannel channel, int command)
        {
            // A query that could not be queued yields null, which Convert.ToInt32 turns into 0.
            return Convert.ToInt32( Execute(channel, Command.SEND_QUERY, new int[] { command }) );
        }

        /*!
        @brief  Sends an inquiry command to a DPR instrument

        Sends an inquiry command to a DPR instrument
        @param channel DPR channel
        @param type The inquiry type to send
        @param target The inquiry target
        @return the response, or null on failure
        */
        public byte[] DPRSendInquiry(DPRChannel channel, int type, int target = 0x4F)
        {
            // Gives null both when the command was not queued and when the worker's result is not
            // a byte array.
            return Execute(channel, Command.SEND_INQUIRY, new int[] { type, target }) as byte[];
        }

        public bool DPRIsPulserPresent(DPRChannel channel, out bool pulserEnabled)
        {
            bool pulserPresent = false;
            pulserEnabled = false;

            // For POLL_DEVICE the worker returns two bytes, present first and enabled second. A
            // null or shorter result leaves both outputs false.
            byte[] result = Execute(channel, Command.POLL_DEVICE) as byte[];
            if (result != null && result.Length >= 2)
            {
                pulserPresent = Convert.ToBoolean(result[0]);
                pulserEnabled = Convert.ToBoolean(result[1]);
            }
            return pulserPresent;
        }

        public byte[] DPRReadPulserModel(DPRChannel channel)
        {
            // Never returns null: a result that was not queued or is not a byte array becomes an
            // empty array.
            return Execute(channel, Command.GET_PULSER_NAME) as byte[] ?? new byte[0];
        }

        #endregion

        #region ASync

        public IAsyncResult DetectAsync( Action<IAsyncResult, object> callback, object args )
        {
            // The op is flagged asynchronous before it is queued, so the worker can fire the
            // callback as soon as it completes it. A null return means the worker was not running,
            // and the callback is never called.
            CommandOp op = new CommandOp(m_port.PortName);
            op.MakeAsynchronous(callback, args);

            if (!queueAction(op))
            {
                op = null;
            }

            return op;
        }

        #endregion

        #region ASync

        /// <summary>
        /// Synchronous Execution
        /// </summary>
        /// <param name="channel">DPR Channel</param>
        /// <param name="cmd">Command</param>
        /// <returns>Result of the command, or null if the command could not be queued.</returns>
        public object Execute( DPRChannel channel, Command cmd )
        {
            // Passing null makes the op's Params null, so commands that need parameters fail in
            // processAction with INVALID_ARGUMENT.
            return Execute( channel, cmd, null );
        }

        /// <summary>
        /// Blocks for up to CommandTimeout. Returns null only when the command could not be queued;
        /// a timeout or worker failure is thrown as ExceptionZALRAVEXDotNET.
        /// </summary>
        public object Execute( DPRChannel channel, Command cmd, params int[] param )
        {
            object result = null;
            CommandOp call = new CommandOp( channel, cmd, param );
            if (queueAction(call))
            {
                result = call.WaitCommand();
            }
            return result;
        }

        public IAsyncResult ExecuteAsync( DPRChannel channel, Command cmd, Action<IAsyncResult, object> callback, object args )
        {
            return ExecuteAsync(channel, cmd, callback, args, null);
        }

        public IAsyncResult ExecuteAsync( DPRChannel channel, Command cmd, Action<IAsyncResult, object> callback, object args, params int[] param)
        {
            // The callback, if set, runs on the worker thread after the result is stored, so
            // EndAsync called from inside it returns without blocking.
            CommandOp call = new CommandOp( channel, cmd, param );

            call.MakeAsynchronous(callback, args);

            if ( !queueAction(call) )
            {
                call = null;
            }

            return call;
        }

        /// <summary>
        /// Rejects a null result, a foreign IAsyncResult, and an op not made asynchronous, since
        /// CompletedSynchronously stays true until MakeAsynchronous clears it. The wait uses
        /// CommandTimeout and returns the raw result object.
        /// </summary>
        public object EndAsync( IAsyncResult ar ) 
        {
            CommandOp call = ar as CommandOp;
            if (ar == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "AsyncResult object cannot be NULL");
            }
            else if (call == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, string.Format( "AsyncResult type is invalid: {0}", ar.GetType().Name ) );
            }
            else if (ar.CompletedSynchronously)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "EndAsync: AsyncResult object was completed Synchronously");
            }
            return call.WaitCommand();
        }

        /// <summary>
        /// End an Asynchronous Detect call.
        /// </summary>
        /// <param name="ar">IAsyncResult object.</param>
        /// <returns></returns>
        public List<DPRConnection> EndDetectAsync( IAsyncResult ar ) 
        {
            // Applies the same checks as EndAsync and also requires a DETECT op, then waits with
            // DetectTimeout and returns an empty list instead of a non-list result.
            CommandOp call = ar as CommandOp;
            if (ar == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, "AsyncResult object cannot be NULL");
            }
            else if (call == null)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INVALID_ARGUMENT, string.Format( "AsyncResult type is invalid: {0}", ar.GetType().Name ) );
            }
            else if (ar.CompletedSynchronously)
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "EndDetectAsync: AsyncResult object was completed Synchronously");
            }
            else if (call.Command != Command.DETECT )
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.INTERNAL_SOFTWARE_FAULT, "AsyncResult is not for DETECT operation");
            }
            return call.WaitDetect();
        }
        #endregion

        #region Private Functions

        protected bool queueAction( CommandOp action )
        {
            // Returns false without enqueuing when the worker is not running; callers turn that
            // into a null or empty result.
            bool result = false;
            if ( m_isRunning )
            {
                lock(m_commandQueue)
                {
                    m_commandQueue.Enqueue( action );
                    // Wakes the worker right away, so a new command does not wait out the idle
                    // interval.
                    m_signal.Set();
                    result = true;
                }
            }
            return result;
        }

        protected void taskLoop()
        {
            CommandOp op = null;
            bool isCommandWaiting = false;
            JSRDotNET_Logger.logProtocol("{0} - TaskLoop Started", m_port.PortName );
            // The loop also ends when the library reports it is aborted, even while m_isRunning is
            // still true.
            while( m_isRunning && !DPRIOLib.IsAborted() )
            {
                // Lock Collections
                lock(m_commandQueue)
                {
                    op = null;
                    // Queued commands always come before polls, so a poll is built only when no
                    // caller is waiting for a command.
                    if( m_commandQueue.Count > 0 )
                    {
                        // get an command and call it.
                        op = m_commandQueue.Dequeue();
                    }
                    else if( m_devicesToPoll.Count > 0 )
                    {
                        // The chosen channel is removed before its poll runs; it is queued again
                        // only when a later doPollingCheck finds it due.
                        DPRChannel channel = m_devicesToPoll.ElementAt(0);
                        m_devicesToPoll.Remove(channel);

                        if (channel != null)
                        {
                            op = new CommandOp(channel, Command.POLL_DEVICE);
                        }
                    }
                }

                if( op == null )
                {
                    // The worker sleeps only when nothing is due. A set signal ends the wait
                    // early, and otherwise it lasts PollCheckInterval. While channels still await
                    // polling it loops at once.
                    if (!isCommandWaiting)
                    {
                        m_signal.WaitOne( ZALRAVEXDotNET_DPR.PollCheckInterval );
                    }
                    // else dont sleep.
                }
                else
                {
                    processAction( op );
                }

                if (m_isRunning)
                {
                    // Skipped once Close has cleared the flag, so no new polls are queued during
                    // shutdown.
                    isCommandWaiting = doPollingCheck();                    
                }
            }
            JSRDotNET_Logger.logProtocol("{0} - TaskLoop Terminated", m_port.PortName );
            // The worker closes the port on its way out, which also covers a loop ended by the
            // library abort without a Close call.
            if (m_port.IsOpen)
            {
                m_port.Close();
            }
        }

        /// <summary>
        /// Response method
        /// </summary>
        /// <returns></returns>
        protected void processAction( CommandOp action )
        {
            // Each outcome is mapped onto the op: a non-null result completes it, and a thrown
            // exception, a parameter error or an empty result each become an exception that the
            // waiter sees.
            object result = null;
            Exception exn = null;
            ERROR_CODE error = ERROR_CODE.UNKNOWN;

            if (action != null)
            {
                try
                {
                    if (action.Command == Command.DETECT)
                    {
                        JSRDotNET_Logger.logstrVerbose("{0}: ProcessAction: {1}", action.PortName, action.Command );
                        // Detection takes no channel; the library is handed this connection so it
                        // can send on this port.
                        result = m_lib.PortDetectAllDPRInstruments(this);
                    }
                    else if (action.Channel != null)
                    {
                        JSRDotNET_Logger.logstrVerbose("{0}: ProcessAction: {1}", action.Channel, action.Command);
                        switch (action.Command)
                        {
                            case Command.GET_PULSER_NAME:
                            {
                                result = m_lib.PortReadPulserModel(action.Channel);
                                break;
                            }
                            case Command.POLL_DEVICE:
                            {
                                bool pulserEnabled = false;
                                bool pulserPresent = m_lib.PortIsPulserPresent(action.Channel, out pulserEnabled);

                                // The channel's polling state is updated here, even for
                                // worker-made polls that no caller waits on and whose result is
                                // dropped.
                                action.Channel.PollingComplete(pulserPresent, pulserEnabled);

                                // Packed as present then enabled, the order DPRIsPulserPresent
                                // reads back.
                                result = new byte[] { Convert.ToByte(pulserPresent), Convert.ToByte(pulserEnabled) };
                                break;
                            }
                            case Command.SEND_COMMAND:
                            {
                                // Parameter counts are checked here rather than at queue time, so
                                // a short array becomes an INVALID_ARGUMENT exception delivered
                                // through the operation.
                                if (action.Params != null && action.Params.Length >= 2)
                                {
                                    result = m_lib.PortSendCommand(action.Channel, action.Params[0], action.Params[1]);
                                }
                                else
                                {
                                    error = ERROR_CODE.INVALID_ARGUMENT;
                                }
                                break;
                            }
                            case Command.SEND_QUERY:
                            {
                                if (action.Params != null && action.Params.Length >= 1)
                                {
                                    result = m_lib.PortSendQuery(action.Channel, action.Params[0]);
                                }
                                else
                                {
                                    error = ERROR_CODE.INVALID_ARGUMENT;
                                }
                                break;
                            }
                            case Command.SEND_INQUIRY:
                            {
                                if (action.Params != null && action.Params.Length >= 2)
                                {                      
                                    result = m_lib.PortSendInquiry(action.Channel, action.Params[0], action.Params[1]);
                                }
                                else
                                {
                                    error = ERROR_CODE.INVALID_ARGUMENT;
                                }
                                break;
                            }
                            default:
                            {
                                // The op is only logged here and never completed, so a waiter ends
                                // through the timeout in wait. This covers NONE as well.
                                JSRDotNET_Logger.logException("{0}: ProcessAction - Invalid command: {1}", action.Channel, action.Command );
                                return;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    exn = e;
                }

                // Order of precedence: a result wins, then a caught exception, then a parameter
                // error. A non-DETECT op without a channel, or a Port* call that returned null,
                // falls through to OPERATION_FAILED.
                if (result != null)
                {
                    // Complete runs any callback on this worker thread, so the next queued command
                    // waits until the callback returns.
                    action.Complete(result);
                }
                else if (exn != null)
                {
                    action.ExceptionOccurred(exn);
                }
                else if (error != ERROR_CODE.UNKNOWN)
                {
                    action.ExceptionOccurred(new ExceptionZALRAVEXDotNET(error, string.Format("{0}: {1} error occurred during {2} command", action.Channel, error, action.Command ) ) );
                }
                else
                {
                    action.ExceptionOccurred(new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, string.Format("{0}: Error occurred during {1} command", action.Channel, action.Command)));
                }
            }
        }
                
        /// <summary>
        /// Moves every registered channel that reports itself due into m_devicesToPoll. The return
        /// value tells taskLoop whether to skip its idle wait.
        /// </summary>
        protected bool doPollingCheck()
        {
            /// Poll to see if any channels need checking
            /// Lock collections
            bool isCommandWaiting = false;
            lock(m_pollDevices)
            {
                foreach( DPRChannel channel in m_pollDevices )
                {
                    // The Contains check against the sorted set means a channel still waiting from
                    // an earlier check is not added twice.
                    if( channel.NeedsPolling(-1) && !m_devicesToPoll.Contains(channel))
                    {
                        m_devicesToPoll.Add( channel );
                    }
                }
                isCommandWaiting = m_devicesToPoll.Count > 0;
            }

            return isCommandWaiting;
        }
        #endregion

        #region Classes
        /// <summary>
        /// Commands used in Call class
        /// </summary>
        public enum Command 
        {
            /// <summary>
            /// DETECT is the only command run without a channel. NONE is the default set by the
            /// parameterless CommandOp constructor and reaches the default case in processAction.
            /// </summary>
            NONE = 0,
            DETECT = 1,
            SEND_COMMAND = 2,
            SEND_QUERY = 3,
            SEND_INQUIRY = 4,
            POLL_DEVICE = 5,
            GET_PULSER_NAME = 6
        };

        /// <summary>
        /// Container class for DPR commands.
        /// </summary>
        protected class CommandOp : IAsyncResult
        {
            /// <summary>
            /// A manual-reset event stays set after completion, so every later wait, including
            /// repeated End calls, returns at once.
            /// </summary>
            protected ManualResetEvent m_complete;

            /// <summary>
            /// Set by the constructors; the worker sets Result or Exception, and wait may also set
            /// Exception on timeout.
            /// </summary>
            public Command Command { get; protected set; }
            public DPRChannel Channel { get; protected set; }
            public string PortName { get; protected set; }
            public int[] Params { get; protected set; }
            public object Result { get; protected set; }
            public Exception Exception { get; protected set; }

            /// <summary>
            /// Written under lock(this) together with Result or Exception, so wait's early check
            /// never sees the flag without the value.
            /// </summary>
            public bool IsCompleted { get; protected set; }
            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    return m_complete;
                }
            }

            public object AsyncState { get; protected set; }
            public Action<IAsyncResult, object> Callback { get; protected set; }
            public bool CompletedSynchronously { get; protected set; }

            /// <summary>
            /// A negative timeout, the default, is turned into CommandTimeout inside wait.
            /// </summary>
            public object WaitCommand( int timeout = -1 )
            {
                return wait(timeout);
            }

            public List<DPRConnection> WaitDetect(int timeout = -1)
            {
                // Detection has its own default timeout, DetectTimeout, instead of the
                // CommandTimeout used for other commands.
                if (timeout < 0)
                {
                    timeout = ZALRAVEXDotNET_DPR.DetectTimeout;
                }
                object result = wait(timeout);

                // A result that is not a list, for example a null one, becomes an empty list;
                // errors were already thrown by wait.
                return result as List<DPRConnection> ?? new List<DPRConnection>();
            }

            /// <summary>
            /// Must run before the op is queued: once it is queued, the worker may complete the op
            /// and read Callback.
            /// </summary>
            public void MakeAsynchronous( Action<IAsyncResult, object> callback, object asyncState )
            {
                CompletedSynchronously = false;
                AsyncState = asyncState;
                Callback = callback;
            }

            /// <summary>
            /// The event is set before the callback runs, so a blocked caller may resume while the
            /// callback is still running on the worker thread.
            /// </summary>
            public void Complete( object result )
            {
                lock(this)
                {
                    Result = result;
                    IsCompleted = true;
                }
                m_complete.Set();
                if (Callback != null)
                {
                    Callback( this, AsyncState );
                }
            }

            /// <summary>
            /// Same sequence as Complete, but stores the exception that processResult will later
            /// throw to the waiter.
            /// </summary>
            public void ExceptionOccurred( Exception ex )
            {
                lock (this)
                {
                    Exception = ex;
                    IsCompleted = true;
                }
                m_complete.Set();
                if (Callback != null)
                {
                    Callback(this, AsyncState);
                }
            }

            /// <summary>
            /// Every op starts as synchronous and incomplete with an empty parameter array; the
            /// other constructors then overwrite the fields they need.
            /// </summary>
            public CommandOp()
            {
                Command = Command.NONE;
                Channel = null;
                PortName = string.Empty;
                Params = new int[0];
                Result = null;

                IsCompleted = false;
                m_complete = new ManualResetEvent(false);
                AsyncState = null;
                Callback = null;
                CompletedSynchronously = true;
                Exception = null;
            }

            /// <summary>
            /// Detect ops carry the port name directly because they have no channel to take it
            /// from.
            /// </summary>
            public CommandOp(string portName) : this()
            {
                Command = Command.DETECT;
                PortName = portName;
            }

            /// <summary>
            /// PortName is left empty when the channel or its connection is null.
            /// </summary>
            public CommandOp( DPRChannel channel, Command cmd ) : this()
            {
                Command = cmd;
                Channel = channel;
                if (channel != null && channel.Connection != null)
                {
                    PortName = channel.Connection.SerialPortName;
                }
            }

            public CommandOp( DPRChannel channel, Command cmd, int param) : this()
            {
                Command = cmd;
                Channel = channel;
                Params = new int[]{ param };
                if (channel != null && channel.Connection != null)
                {
                    PortName = channel.Connection.SerialPortName;
                }
            }

            /// <summary>
            /// The array is stored as given, so a null array stays null and is checked again in
            /// processAction.
            /// </summary>
            public CommandOp( DPRChannel channel, Command cmd, int[] param) : this()
            {
                Command = cmd;
                Channel = channel;
                Params = param;
                if (channel != null && channel.Connection != null)
                {
                    PortName = channel.Connection.SerialPortName;
                }
            }

            /// <summary>
            /// Blocks until the worker completes the op or the timeout passes, then returns the
            /// result or throws the stored exception through processResult.
            /// </summary>
            protected object wait( int timeout = -1 )
            {
                if (timeout < 0)
                {
                    timeout = ZALRAVEXDotNET_DPR.CommandTimeout;
                }

                lock(this)
                {
                    // An op that is already complete returns at once without touching the event.
                    if (IsCompleted)
                    {
                        return processResult();
                    }
                }
                
                // Example: with a CommandTimeout of 2000, a worker that has not completed the op
                // within 2 s makes WaitOne return false. A TIMEOUT exception is then stored and
                // thrown by processResult. The op may still complete later, but this call has
                // already thrown.
                if (!m_complete.WaitOne(timeout) || !IsCompleted)
                {
                    // Timeout occurred
                    if ( Command == Command.DETECT || Channel == null )
                    {
                        // Detect ops and ops without a channel name the port; the others name the
                        // channel's connection.
                        Exception = new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, string.Format("{0}: {1} operation timed out", PortName, Command));
                    }
                    else
                    {
                        Exception = new ExceptionZALRAVEXDotNET(ERROR_CODE.TIMEOUT, string.Format("{0}: {1} operation timed out", Channel.Connection, Command));
                    }
                }

                return processResult();
            }

            protected object processResult() 
            {
                // Each stored exception is wrapped in a new ExceptionZALRAVEXDotNET on every call,
                // so the caller gets a fresh stack with the original as the inner exception.
                if (Exception != null)
                {
                    ExceptionZALRAVEXDotNET exn = Exception as ExceptionZALRAVEXDotNET;
                    if (exn != null)
                    {
                        // Library exceptions keep their error code. For example, a stored TIMEOUT
                        // is thrown again as TIMEOUT.
                        throw new ExceptionZALRAVEXDotNET(exn.ErrorCode, exn.Message, exn);
                    }
                    // Any other exception type, such as an I/O error from the port, is reported as
                    // OPERATION_FAILED with its message copied.
                    throw new ExceptionZALRAVEXDotNET(ERROR_CODE.OPERATION_FAILED, Exception.Message, Exception);
                } 
                return Result;
            }
        }
        #endregion
    }
}
