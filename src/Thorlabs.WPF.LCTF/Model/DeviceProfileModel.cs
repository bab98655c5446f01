/*
 * Converts a device profile to and from flat XML elements. Single settings are written as one
 * element each. The sequence list is stored as three parallel comma-separated elements:
 * wavelengths, intervals and bandwidth modes. ReadXml must rebuild the list from
 * Sequence_Wavelength before the interval and mode elements can fill it by position, and WriteXml
 * emits them in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Model
{
    public class DeviceProfileModel : IXmlSerializable
    {
        [XmlElement("Wavelength")]
        public int Wavelength { get; set; }

        [XmlElement("Bandwidth_Mode")]
        public BandWidthModes BandWidthMode { get; set; }

        [XmlElement("Control_Mode")]
        public ControlModes ControlMode { get; set; }

        /// <summary>
        /// Not written as its own element; it travels as the second word of Control_Mode.
        /// </summary>
        [XmlIgnore]
        public TriggerModes TriggerMode { get; set; }

        [XmlElement("Sequence")]
        public IList<SequenceModel> Sequences { get; set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The reader is loaded into a document whose root is the profile element, so each
            // setting is looked up as a child; an absent or unparsable element leaves the current
            // property value unchanged.
            var doc = XDocument.Load(reader);
            var root = doc.Root;
            var node = root.Element(nameof(Wavelength));
            if(node != null && int.TryParse(node.Value, out int wavelength))
            {
                this.Wavelength = wavelength;
            }

            node = root.Element("Bandwidth_Mode");
            if(node != null && Enum.TryParse(node.Value, out BandWidthModes bandWidthMode))
            {
                this.BandWidthMode = bandWidthMode;
            }

            node = root.Element("Control_Mode");
            if(node != null)
            {
                // Manual is stored alone; any other mode is two space-separated words, mode then
                // trigger, so a single word that is not Manual changes neither property.
                if(node.Value == nameof(ControlModes.Manual))
                {
                    this.ControlMode = ControlModes.Manual;
                }
                else
                {
                    var values = node.Value.Split(' ');
                    if(values.Length > 1)
                    {
                        if(Enum.TryParse(values[0], out ControlModes controlMode))
                        {
                            this.ControlMode = controlMode;
                        }
                        if(Enum.TryParse(values[1], out TriggerModes triggerMode))
                        {
                            this.TriggerMode = triggerMode;
                        }
                    }
                }
            }


            // The list starts empty, so a profile saved without steps reads back with none.
            this.Sequences = new List<SequenceModel>();
            node = root.Element("Sequence_Wavelength");
            if (node != null && node.Value != "")
            {
                int cnt = 1;
                // IDs are numbered from 1 in file order, e.g. "500,600" gives ID 1 at wavelength
                // 500 and ID 2 at 600.
                this.Sequences = node.Value.Split(',').Select(x => new SequenceModel { ID = cnt++, Wavelength = Convert.ToInt32(x )}).ToList();
            }

            node = root.Element("Sequence_Interval");
            if (node != null && node.Value != "")
            {
                int cnt = 0;
                // ToList forces the lazy Select to run its assignments; each interval goes by
                // position to the sequence built above, so this needs Sequences from
                // Sequence_Wavelength with at least as many entries.
                node.Value.Split(',').Select(x => { this.Sequences[cnt++].Interval = Convert.ToInt32(x); return cnt; }).ToList();
            }

            node = root.Element("Sequence_Bandwidth_Mode");
            if (node != null && node.Value != "")
            {
                int cnt = 0;
                node.Value.Split(',').Select(x => { if (Enum.TryParse(x, out BandWidthModes bwMode)) { this.Sequences[cnt].BandWidthModes = bwMode; } return ++cnt; }
                ).ToList();
            }

        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Wavelength", this.Wavelength.ToString());
            writer.WriteElementString("Bandwidth_Mode", this.BandWidthMode.ToString());
            // Mirrors the Control_Mode parsing in ReadXml: Manual alone, otherwise mode and
            // trigger separated by a space.
            string mode = ControlMode == ControlModes.Manual ? ControlMode.ToString() : $"{ControlMode} {TriggerMode}";
            writer.WriteElementString("Control_Mode", mode);

            // The three lists are written in the same sequence order so ReadXml can pair them by
            // position; Sequences must not be null here.
            writer.WriteElementString("Sequence_Wavelength", string.Join(",", Sequences.Select(x => x.Wavelength.ToString())));
            writer.WriteElementString("Sequence_Interval", string.Join(",", Sequences.Select(x => x.Interval.ToString())));
            writer.WriteElementString("Sequence_Bandwidth_Mode", string.Join(",", Sequences.Select(x => x.BandWidthModes.ToString())));
        }
    }
}
