/*
 * Reads and writes the XML settings document stored in a NAR capture and gives typed access to its
 * blend values. CreateFromBuffer logs parse errors instead of throwing them, and the blend getters
 * return a caller-supplied default for any missing section. SetRichEditorCustomBlend creates the
 * missing sections, so AsXmlBuffer can serialise the edited value back out.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Lumia.TracingLib;

namespace Lumia.MagicEdit.Models
{
    [XmlRoot]
    public class RichSettings
    {
        /// <summary>
        /// Only this Version attribute value is accepted when parsing.
        /// </summary>
        private static readonly string KnownVersion = "1";

        [XmlAttribute]
        public string Version { get; set; }

        [XmlElement("Blender")]
        public RichSettingsBlender Blender { get; set; }


        public static RichSettings CreateFromBuffer(byte[] buffer)
        {
            Tracer.Enter("RichSettings.CreateFromBuffer");

            RichSettings settings = new RichSettings();

            // With a null buffer the result is an empty settings object, so every getter returns
            // its default.
            if (buffer != null)
            {
                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(RichSettings));
                        settings = (RichSettings)serializer.Deserialize(stream);
                        // A document without a Version attribute leaves Version null, so this call
                        // throws; that is caught below like any other error.
                        if (!settings.Version.Equals(KnownVersion))
                        {
                            throw new ArgumentException("Unsupported settings version.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every parse or version error is only logged; the method always returns
                        // an object and never throws for bad input.
                        Tracer.Error(ex);
                    }
                }
            }

            Tracer.Exit("RichSettings.CreateFromBuffer");
            return settings;
        }

        public byte[] AsXmlBuffer()
        {
            byte[] buffer = null;

            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(RichSettings));
                XmlSerializerNamespaces emptyNs = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xsi and xsd namespace declarations to the root.
                emptyNs.Add(string.Empty, string.Empty);

                serializer.Serialize(stream, this, emptyNs);

                buffer = stream.ToArray();
            }

            return buffer;
        }

        public double GetFnFBlend(double defaultValue = 0)
        {
            if (Blender == null || Blender.FnFCover == null)
            {
                return defaultValue;
            }

            // If the FnFCover element exists but has no FnF child, this returns 0 rather than
            // defaultValue, because the double property keeps its default.
            return Blender.FnFCover.FnF;
        }

        public double GetHdrBlend(double defaultValue = 0)
        {
            if (Blender == null || Blender.HDRCover == null)
            {
                return defaultValue;
            }

            return Blender.HDRCover.Natural;
        }

        public double GetRichEditorCustomBlend(double defaultValue = 0)
        {
            if (Blender == null || Blender.RichEditor == null)
            {
                return defaultValue;
            }

            return Blender.RichEditor.BlendValue;
        }

        public void SetRichEditorCustomBlend(double value)
        {
            if (Blender == null)
            {
                // Builds any missing sections so that the value lands at
                // Blender/RichEditor/BlendValue, while the other sections stay as they were.
                Blender = new RichSettingsBlender();
            }

            if (Blender.RichEditor == null)
            {
                Blender.RichEditor = new RichSettingsBlenderCustom();
            }

            Blender.RichEditor.BlendValue = value;
        }

        /// <summary>
        /// Nested types that map the child elements of Blender; element names come from the
        /// XmlElement attributes, so a renamed property still reads the same XML.
        /// </summary>
        [XmlType(AnonymousType = true)]
        public class RichSettingsBlender
        {
            [XmlElement("HDRCover")]
            public RichSettingsBlenderHDRCover HDRCover { get; set; }

            [XmlElement("FnFCover")]
            public RichSettingsBlenderFnFCover FnFCover { get; set; }
            [XmlElement("RichEditor")]
            public RichSettingsBlenderCustom RichEditor { get; set; }
        }

        [XmlType(AnonymousType = true)]
        public class RichSettingsBlenderHDRCover
        {
            [XmlElement]
            public double Reference { get; set; }
            [XmlElement]
            public double Natural { get; set; }
        }

        [XmlType(AnonymousType = true)]
        public class RichSettingsBlenderFnFCover
        {
            [XmlElement]
            public double FnF { get; set; }
            [XmlElement]
            public double Reference { get; set; }
        }

        [XmlType(AnonymousType = true)]
        public class RichSettingsBlenderCustom
        {
            [XmlElement]
            public double BlendValue { get; set; }
        }
    }
}
