/*
 * Holds the helper types nested in the main form: a plugin record with a callback, two records
 * describing a pulser/receiver by model, serial and index, a combo box entry that shows a double
 * at a set precision, and an enum of PRF modes. PulserReceiverItem keeps a reference to the
 * RefreshableListBox that shows it. When its NoPulserPresent or ErrorReported flag changes, it
 * repaints that box, moving to the UI thread with BeginInvoke when needed. Items are found in the
 * box by reference, not by value. The connection, bandwidth and pulser model strings are turned
 * from null into empty, so code that reads them gets no null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using ValroLio;

namespace GalleLio
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Pairs a name, a type and an optional command-line switch with a callback; CheckAction
        /// decides whether the callback runs.
        /// </summary>
        public class CustomPlugin: IEquatable<string>
        {
            public string PluginName { get; protected set; }
            
            public string PluginType { get; protected set; }
            
            public string CommandLine { get; protected set; }
            
            public Action<CustomPlugin> Action { get; protected set; }

            /// <summary>
            /// Returns true when no switch is set (null, empty or whitespace) or when the exact
            /// string is one of the process arguments. The match is exact and case-sensitive, so
            /// "-Sim" does not satisfy a switch of "-sim". The array's first element is the program
            /// path.
            /// </summary>
            public bool CheckCommandLine()
            {
                string[] args = Environment.GetCommandLineArgs();
                return (string.IsNullOrWhiteSpace(this.CommandLine) || args.Contains(this.CommandLine));
            }

            /// <summary>
            /// Runs Action with this plugin only when all three checks pass: an action exists, the
            /// name is blank or is in names, and CheckCommandLine succeeds. A blank PluginName
            /// means the plugin runs whatever names holds. names is read only when the name is
            /// non-blank, so it may be null only in that blank case.
            /// </summary>
            public void CheckAction(IEnumerable<string> names)
            {
                if (this.Action != null)
                {
                    if (string.IsNullOrWhiteSpace(this.PluginName) || names.Contains(this.PluginName))
                    {
                        if (this.CheckCommandLine())
                        {
                            this.Action(this);
                        }
                    }
                }
            }
            
            public CustomPlugin(string pluginName, string pluginType, string cmdLine, Action<CustomPlugin> action)
            {
                this.PluginName = pluginName;
                this.PluginType = pluginType;
                this.CommandLine = cmdLine;
                this.Action = action;
            }
            
            /// <summary>
            /// Uses string.Equals, an ordinal, case-sensitive comparison of PluginName with the
            /// given string.
            /// </summary>
            public bool Equals(string other)
            {
                return PluginName.Equals(other);
            }
        }

        /// <summary>
        /// Read-only record of model, serial and index set once by the constructor; ToString gives
        /// "model, serial index", e.g. ("M1", "S9", 2) gives "M1, S9 2".
        /// </summary>
        public class PulserReceiverSpec
        {
            private string m_serialNum;
            private string m_modelNum;
            private int m_prIndex;
            public string SerialNum { get { return m_serialNum; } }
            public string ModelNum { get { return m_modelNum; } }
            public int PRIndex { get { return m_prIndex; } }

            public override string ToString()
            {
                return string.Format("{0}, {1} {2}", this.m_modelNum, this.m_serialNum, this.m_prIndex);
            }


            public PulserReceiverSpec(string modelNum, string serialNum, int prIndex)
            {
                this.m_serialNum = serialNum;
                this.m_modelNum = modelNum;
                this.m_prIndex = prIndex;
            }
        } //class PulserReceiverSpec

        /// <summary>
        /// List box entry for one pulser/receiver. The identity fields (model, serial, index) are
        /// fixed at construction, while the descriptive strings and the two status flags can change
        /// later.
        /// </summary>
        public class PulserReceiverItem
        {
            private string m_model;
            private string m_serial;
            private int m_prIndex;
            private string m_connectionInfo;
            private string m_strBandwidth;
            private string m_pulserModel;
            private bool m_bNoPulser;
            private bool m_bErrorReported;
            /// <summary>
            /// The box this item is shown in; if null, flag changes repaint nothing.
            /// </summary>
            private RefreshableListBox m_listBox;

            private IPulserReceiverIdentity m_prId;

            public string Model
            {
                get
                {
                    return this.m_model;
                }
            }

            public string Serial
            {
                get
                {
                    return this.m_serial;
                }
            }

            public int PRIndex
            {
                get
                {
                    return this.m_prIndex;
                }
            }

            public IPulserReceiverIdentity PRId
            {
                get
                {
                    return this.m_prId;
                }
            }

            public bool NoPulserPresent
            {
                get
                {
                    return this.m_bNoPulser;
                }
                set
                {
                    // Repaints only on a real change, so setting the same value again causes no
                    // invalidate.
                    bool bChanged = this.m_bNoPulser != value;
                    this.m_bNoPulser = value;
                    if (bChanged)
                    {
                        this.updateListBox();
                    }
                }
            }

            /// <summary>
            /// Linear search of the box's Items by reference identity; entries of other types are
            /// skipped, and -1 means this instance is not in the box. Another item with equal
            /// fields does not count.
            /// </summary>
            private int findMyIndex()
            {
                int idx;
                int found = -1;
                for (idx = 0; idx < this.m_listBox.Items.Count; ++idx)
                {
                    Object lbx_item = this.m_listBox.Items[idx];
                    PulserReceiverItem item = lbx_item as PulserReceiverItem;
                    if (item != null)
                    {
                        if (object.ReferenceEquals(item, this))
                        {
                            found = idx;
                            break;
                        }
                    }
                }
                return found;
            }

            /// <summary>
            /// Can be called from a worker thread. In that case it posts itself to the box's UI
            /// thread with BeginInvoke and returns at once, so the repaint happens later. On the UI
            /// thread it invalidates the whole box, but only if this item is still listed; a
            /// removed item causes no repaint.
            /// </summary>
            public void updateListBox()
            {
                if (this.m_listBox == null)
                {
                    return;
                }
                if (this.m_listBox.InvokeRequired)
                {
                    this.m_listBox.BeginInvoke(new Action(this.updateListBox));
                    return;
                }
                int idx = this.findMyIndex();
                if (0 <= idx)
                {
                    this.m_listBox.Invalidate();
                }
            }

            public bool ErrorReported
            {
                get
                {
                    return this.m_bErrorReported;
                }
                set
                {
                    // Same change check as NoPulserPresent: only a real flip of the flag repaints
                    // the box.
                    bool bChanged = this.m_bErrorReported != value;
                    this.m_bErrorReported = value;
                    if (bChanged)
                    {
                        this.updateListBox();
                    }
                }
            }

            public RefreshableListBox ListBoxControl
            {
                get
                {
                    return this.m_listBox;
                }
            }



            public string ConnectionInfo
            {
              get
              {
                return this.m_connectionInfo;
              }
              // Null becomes empty, as in Bandwidth and PulserModel. Unlike the flags, these
              // setters do not repaint the box, so a new value shows only on the box's next
              // redraw.
              set
              {
                if (value == null)
                {
                  value = string.Empty;
                }
                this.m_connectionInfo = value;
              }
            }

            public string Bandwidth
            {
              get
              {
                return this.m_strBandwidth;
              }
              set
              {
                if (value == null)
                {
                  value = string.Empty;
                }
                this.m_strBandwidth = value;
              }
            }

            public string PulserModel
            {
              get
              {
                return this.m_pulserModel;
              }
              set
              {
                if (value == null)
                {
                  value = string.Empty;
                }
                this.m_pulserModel = value;
              }
            }

            /// <summary>
            /// Exact match on all three identity fields; string == is ordinal and case-sensitive,
            /// so "m1" does not match "M1".
            /// </summary>
            public bool isMatch(string model, string serial, int prindex)
            {
                return (model == this.Model && serial == this.Serial && prindex == this.PRIndex);
            }

            /// <summary>
            /// Reads model, serial and index from prId.InstrumentId and prId.PulserReceiverIndex,
            /// so prId must be non-null here.
            /// </summary>
            public PulserReceiverItem(IPulserReceiverIdentity prId,
                                      string connectionInfo,
                                      string strBandwidth,
                                      string pulserModel,
                                      RefreshableListBox listBox)
            {
                this.m_prId = prId;
                this.m_listBox = listBox;
                this.m_bErrorReported = false;
                this.m_bNoPulser = false;
                this.m_model = prId.InstrumentId.ModelName;
                this.m_serial = prId.InstrumentId.SerialNum;
                this.m_prIndex = prId.PulserReceiverIndex;
                if (connectionInfo == null)
                {
                    connectionInfo = string.Empty;
                }
                if (strBandwidth == null)
                {
                    strBandwidth = string.Empty;
                }
                if (pulserModel == null)
                {
                    pulserModel = string.Empty;
                }
                this.m_connectionInfo = connectionInfo;
                this.m_strBandwidth = strBandwidth;
                this.m_pulserModel = pulserModel;
            }

            /// <summary>
            /// Takes model, serial and index from the caller instead of reading them from prId, so
            /// prId may be null and the stored values need not agree with it.
            /// </summary>
            public PulserReceiverItem(IPulserReceiverIdentity prId,
                                      string model,
                                      string serial,
                                      int prIndex,
                                      string connectionInfo,
                                      string strBandwidth,
                                      string pulserModel,
                                      RefreshableListBox listBox)
            {
                this.m_prId = prId;
                this.m_listBox = listBox;
                this.m_bErrorReported = false;
                this.m_bNoPulser = false;
                this.m_model = model;
                this.m_serial = serial;
                this.m_prIndex = prIndex;
                if (connectionInfo == null)
                {
                    connectionInfo = string.Empty;
                }
                if (strBandwidth == null)
                {
                    strBandwidth = string.Empty;
                }
                if (pulserModel == null)
                {
                    pulserModel = string.Empty;
                }
                this.m_connectionInfo = connectionInfo;
                this.m_strBandwidth = strBandwidth;
                this.m_pulserModel = pulserModel;
            }

            /// <summary>
            /// Empty placeholder with no identity: all strings empty, index 0 and PRId null; its
            /// ToString returns an empty string.
            /// </summary>
            public PulserReceiverItem(RefreshableListBox listBox)
            {
                this.m_prId = null;
                this.m_listBox = listBox;
                this.m_bErrorReported = false;
                this.m_bNoPulser = false;
                this.m_model = String.Empty;
                this.m_serial = String.Empty;
                this.m_prIndex = 0;
                this.m_connectionInfo = String.Empty;
                this.m_strBandwidth = String.Empty;
                this.m_pulserModel = String.Empty;
            }

            /// <summary>
            /// Starts with the model, then adds each of serial, connection info, bandwidth and
            /// pulser model that is not blank, each after ", ". The index is left out. E.g. model
            /// "M1", serial "S9", blank connection, bandwidth "5 MHz", blank pulser model gives
            /// "M1, S9, 5 MHz".
            /// </summary>
            public override string ToString()
            {
                string s = this.m_model;
                if (!string.IsNullOrWhiteSpace(this.m_serial))
                {
                    s += (", " + this.m_serial);
                }
                if (!string.IsNullOrWhiteSpace(this.m_connectionInfo))
                {
                    s += (", " + this.m_connectionInfo);
                }
                if (!string.IsNullOrWhiteSpace(this.m_strBandwidth))
                {
                    s += ", " + this.m_strBandwidth;
                }
                if (!string.IsNullOrWhiteSpace(this.m_pulserModel))
                {
                    s += ", " + this.m_pulserModel;
                }
                return s;
            }

            public string ModelDescription
            {
                get
                {
                    string s = this.m_model;
                    // The check ignores case through ToUpper, so "dpr500x" qualifies. Only models
                    // starting with DPR500 or DPR650 get a space and the pulser model added, e.g.
                    // "dpr500x" with pulser "P1" gives "dpr500x P1". When the pulser model is
                    // empty, those models get a trailing space. All other models return the model
                    // name unchanged.
                    if (this.m_model.ToUpper().StartsWith("DPR500") || this.m_model.ToUpper().StartsWith("DPR650"))
                    {
                        s += (" "+this.m_pulserModel);
                    }
                    return s;
                }
            }
        } // class PulserReceiverItem


        /// <summary>
        /// Combo box entry wrapping a double. Index, Selected and Precision are plain stored
        /// values; setting them has no side effects and does not refresh any control.
        /// </summary>
        public class DoubleCBItem
        {
            double m_value;
            int m_idx;
            bool m_bSelected;
            int m_precision;

            public double Value
            {
                get
                {
                    return this.m_value;
                }
            }

            public int Index
            {
                get
                {
                    return this.m_idx;
                }
                set
                {
                    this.m_idx = value;
                }
            }

            public bool Selected
            {
                get
                {
                    return this.m_bSelected;
                }
                set
                {
                    this.m_bSelected = value;
                }
            }

            public int Precision
            {
                get
                {
                    return this.m_precision;
                }
                set
                {
                    this.m_precision = value;
                }
            }

            /// <summary>
            /// Precision defaults to 1 and sets the number of decimal places that ToString shows;
            /// the item starts unselected.
            /// </summary>
            public DoubleCBItem(int idx, double value, int precision = 1)
            {
                this.m_idx = idx;
                this.m_value = value;
                this.m_precision = precision;
                this.m_bSelected = false;
            }

            /// <summary>
            /// Formats with the "F" format plus the precision, under the current thread's culture,
            /// so the decimal separator follows that culture. E.g. 12.25 with precision 3 gives
            /// "12.250" in a culture using "." and "12,250" in one using ",".
            /// </summary>
            public override string ToString()
            {
                char cDecSep = System.Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                string format_str = "F" + this.m_precision; 

                return this.m_value.ToString(format_str);
            }
        } // class DoubleCBItem

        /// <summary>
        /// Private to the form, so only Form1 code can pick among these modes.
        /// </summary>
        private enum PRFMode
        {
            PRF_DISABLED,    //don't care what it is set to
            PRF_DROPBOX,     //single double combobox
            PRF_SCROLLBAR    //scrollbar, but maintain internal PRF array/lookup
        } //enum PRFMode

    } // class Form1
} // namespace
