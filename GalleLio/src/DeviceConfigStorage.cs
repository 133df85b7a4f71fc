/*
 * Holds a device configuration that can list several pulser and receiver variants, in place of the
 * single Pulser and Receiver pair of the base DeviceConfig, and reads and writes it as JSON with
 * Newtonsoft.Json. While stored, the base Pulser and Receiver stay null and only the lists carry
 * hardware entries. GetDevice builds a plain DeviceConfig from one chosen pulser and one chosen
 * receiver, and the copy constructor moves a single pair into the lists. Loading deserializes and
 * then calls Validate, which checks every entry and briefly puts the first pair into the base
 * fields so the base checks can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

using ValroLio;

using Newtonsoft.Json;

namespace GalleLio
{
    [Serializable]
    // JSON Objects

    internal class DeviceConfigStorage : DeviceConfig
    {
        public string DisplayName { get; set; }
        public System.Collections.Generic.List<PulserConfig> Pulsers { get; protected set; }
        public System.Collections.Generic.List<ReceiverConfig> Receivers { get; protected set; }

        /// <summary>
        /// The base Pulser and Receiver are set to null so that only the lists hold hardware
        /// entries.
        /// </summary>
        public DeviceConfigStorage()
        {
            DisplayName = "";
            Pulsers = new List<PulserConfig>();
            Receivers = new List<ReceiverConfig>();

            Pulser = null;
            Receiver = null;
        }

        /// <summary>
        /// With exactly one entry in a list, the model argument is ignored for that list; with
        /// pulsers "A" and "B" and pulserModel "B", a copy of B is used. Returns null unless both a
        /// pulser and a receiver were chosen, which covers an empty list or no matching model.
        /// </summary>
        public DeviceConfig GetDevice(string pulserModel = "", string rcvrModel = "")
        {
            DeviceConfig res = new DeviceConfig((DeviceConfig)this);
            // The base fields are cleared right after copying, so the result carries only the
            // entries picked below.
            res.Pulser = null;
            res.Receiver = null;

            if (Pulsers.Count == 1)
            {
                res.Pulser = new PulserConfig(Pulsers[0]);
            }
            else if (Pulsers.Count > 1)
            {
                foreach (PulserConfig p in Pulsers)
                {
                    // Null entries are skipped, and the first matching model number wins over any
                    // later duplicates.
                    if (p != null && p.ModelNumber == pulserModel)
                    {
                        res.Pulser = new PulserConfig(p);
                        break;
                    }                    
                }
            }

            if (Receivers.Count == 1)
            {
                res.Receiver = new ReceiverConfig(Receivers[0]);
            }
            else if (Receivers.Count > 1)
            {
                foreach (ReceiverConfig r in Receivers)
                {
                    if (r != null && r.ModelNumber == rcvrModel)
                    {
                        res.Receiver = new ReceiverConfig(r);
                        break;
                    }
                }
            }

            if (res.Receiver == null || res.Pulser == null)
                res = null;

            return res;
        }

        /// <summary>
        /// Moves the copy's pulser and receiver from the base fields into the lists, then nulls the
        /// base fields to keep the same stored form as the default constructor.
        /// </summary>
        public DeviceConfigStorage(DeviceConfig copy)
            : base(copy)
        {
            // When the copy has no pulser or receiver, the matching list stays empty.
            Pulsers = new List<PulserConfig>();
            Receivers = new List<ReceiverConfig>();

            if (Pulser != null)
            {
                Pulsers.Add(Pulser);
                Pulser = null;
            }

            if (Receiver != null)
            {
                Receivers.Add(Receiver);
                Receiver = null;
            }
        }

        /// <summary>
        /// Model numbers come back in list order, and the array is empty when the list is null or
        /// empty.
        /// </summary>
        public string[] GetReceiverNames()
        {
            List<string> names = new List<string>();
            if (this.Receivers != null && this.Receivers.Count > 0)
            {
                foreach (ReceiverConfig r in this.Receivers)
                {
                    names.Add(r.ModelNumber);
                }
            }
            return names.ToArray();
        }

        public string[] GetPulserNames()
        {
            List<string> names = new List<string>();
            if (this.Pulsers != null && this.Pulsers.Count > 0)
            {
                foreach (PulserConfig r in this.Pulsers)
                {
                    names.Add(r.ModelNumber);
                }
            }
            return names.ToArray();
        }

        ////////////////////////////////////////////////////////////////////////////// 
        //                          JSON DE/SERIALIZATION
        ////////////////////////////////////////////////////////////////////////////// 


        internal static DeviceConfigStorage LoadValuesFromJson(String strJsonPath)
        {
            JsonSerializer serializer = new JsonSerializer();
            DeviceConfigStorage dcs = null;
            // Passing true lets the reader pick the text encoding from a byte order mark.
            using (StreamReader reader = new StreamReader(strJsonPath, true))
            {
                dcs = LoadValuesFromJson(reader);
            }
            return dcs;
        }

        internal static DeviceConfigStorage LoadValuesFromJson(TextReader reader)
        {
            JsonSerializer serializer = new JsonSerializer();
            DeviceConfigStorage dcs = null;
            using (JsonReader jsonReader = new JsonTextReader(reader))
            {
                object o = serializer.Deserialize(jsonReader, typeof(DeviceConfigStorage));
                dcs = o as DeviceConfigStorage;
            }
            // A null result passes through unchecked; only an object that fails Validate raises
            // the exception.
            if (dcs != null && !dcs.Validate())
            {
                throw new ExceptionZALRAVEXDotNET(ERROR_CODE.SERIALIZATION_FAILURE, "JSON Configuration validation failed: " + dcs.ToString());
            }
            return dcs;
        }

        internal void SaveValuesToJson(String strJsonPath)
        {
            // Write the DeviceConfigStorage object
            JsonSerializer serializer = new JsonSerializer();
            JsonSerializerSettings settings = new JsonSerializerSettings();
            serializer.Formatting = Newtonsoft.Json.Formatting.Indented;
            // Passing false overwrites any existing file instead of appending to it.
            using (StreamWriter writer = new StreamWriter(strJsonPath, false))
            using (JsonWriter jsonWriter = new JsonTextWriter(writer))
            {
                DateTime now = DateTime.Now.ToLocalTime();
                // The creation time goes in as a block comment ahead of the JSON body, written
                // straight to the underlying writer.
                writer.WriteLine("/* File Created: {0} {1} */", now.ToShortDateString(), now.ToShortTimeString());
                serializer.Serialize(jsonWriter, this, typeof(DeviceConfigStorage));
            }
        }

        /// <summary>
        /// Returns false when either list is null, when any entry fails its own Validate, or when
        /// both lists are empty and no base pair is set.
        /// </summary>
        public override bool Validate()
        {
            bool dcsvalid = false;

            if (this.Pulsers != null)
            {
                foreach (PulserConfig p in this.Pulsers)
                {
                    if (!p.Validate()) return false;
                }
                if (this.Receivers != null)
                {
                    foreach (ReceiverConfig r in this.Receivers)
                    {
                        if (!r.Validate()) return false;
                    }

                    // No need to prevaildate after first pair is created successfully.
                    if (base.Pulser != null && base.Receiver != null)
                    {
                        dcsvalid = base.Validate();
                    }
                    else if (this.Pulsers.Count > 0 && this.Receivers.Count > 0)
                    {
                        // The first pulser and first receiver stand in for the base pair only for
                        // this check and are cleared again afterwards, so the stored form keeps
                        // null base fields.
                        base.Pulser = this.Pulsers[0];
                        base.Receiver = this.Receivers[0];

                        dcsvalid = base.Validate();

                        base.Pulser = null;
                        base.Receiver = null;
                    }
                }
            }

            return dcsvalid;
        }
    }
}
