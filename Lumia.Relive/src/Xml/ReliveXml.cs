using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Lumia.Relive.Xml
{
    /// <summary>
    /// The relive XML: the description of a relive that the moment editor stores as the data file
    /// <c>relive.xml</c> of a <c>.nar</c> archive, next to the frame images it names.
    /// <para>The format, with no namespace:</para>
    /// <code>
    /// &lt;relive timelineType="Rotate"&gt;
    ///   &lt;scene duration="400"&gt;
    ///     &lt;backgroundImage id="frame0.jpg"/&gt;
    ///     &lt;image id="frame1.jpg"&gt;
    ///       &lt;transition opacityFrom="0" opacityTo="1"/&gt;
    ///     &lt;/image&gt;
    ///   &lt;/scene&gt;
    ///   &lt;scene duration="400"&gt;
    ///     &lt;backgroundImage id="frame1.jpg"/&gt;
    ///     &lt;image id="frame2.jpg"/&gt;
    ///   &lt;/scene&gt;
    /// &lt;/relive&gt;
    /// </code>
    /// <list type="bullet">
    /// <item><c>relive</c>, the root: <c>timelineType</c> is a <see cref="TimelineType"/> member's
    /// name (<c>Once</c> or <c>Rotate</c>); one <c>scene</c> child or more, in playing order.</item>
    /// <item><c>scene</c>: <c>duration</c>, a whole number above zero in the timeline's units;
    /// exactly one <c>backgroundImage</c> and one <c>image</c> child.</item>
    /// <item><c>backgroundImage</c> and <c>image</c>: <c>id</c>, the name of the image's file in the
    /// archive, not empty. The <c>image</c> may hold one <c>transition</c>.</item>
    /// <item><c>transition</c>: <c>opacityFrom</c> and <c>opacityTo</c>, numbers from 0 to 1.</item>
    /// </list>
    /// Numbers are written in the invariant culture. Other elements and attributes are ignored.
    /// </summary>
    public static class ReliveXml
    {
        private const string RootElement = "relive";
        private const string SceneElement = "scene";
        private const string BackgroundImageElement = "backgroundImage";
        private const string ImageElement = "image";
        private const string TransitionElement = "transition";
        private const string TimelineTypeAttribute = "timelineType";
        private const string DurationAttribute = "duration";
        private const string IdAttribute = "id";
        private const string OpacityFromAttribute = "opacityFrom";
        private const string OpacityToAttribute = "opacityTo";

        /// <summary>
        /// Reads a relive sequence from the bytes of its XML (see the format above).
        /// </summary>
        /// <param name="xml">The XML document, as stored in the archive.</param>
        /// <returns>The sequence, with every scene, image and transition the document holds.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="xml"/> is null.</exception>
        /// <exception cref="XmlException">The bytes are not well-formed XML, or the document is
        /// not a relive: a required element or attribute is missing or repeated, or a value does
        /// not parse or is out of range.</exception>
        public static ReliveSequence Read(byte[] xml)
        {
            if (xml == null)
            {
                throw new ArgumentNullException("xml");
            }

            XDocument document;
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
            using (XmlReader reader = XmlReader.Create(new MemoryStream(xml), settings))
            {
                document = XDocument.Load(reader);
            }

            XElement root = document.Root;
            if (root.Name != RootElement)
            {
                throw new XmlException("The root element is <" + root.Name + ">, not <" + RootElement + ">.");
            }

            var sequence = new ReliveSequence();
            sequence.m_timelineType = ReadTimelineType(root);
            foreach (XElement scene in root.Elements(SceneElement))
            {
                sequence.m_scenes.Add(ReadScene(scene));
            }

            if (sequence.m_scenes.Count == 0)
            {
                throw new XmlException("The relive has no <" + SceneElement + ">.");
            }

            return sequence;
        }

        /// <summary>
        /// Writes a relive sequence as its XML (see the format above), which <see cref="Read"/>
        /// reads back.
        /// </summary>
        public static byte[] Write(ReliveSequence sequence)
        {
            var root = new XElement(RootElement,
                new XAttribute(TimelineTypeAttribute, sequence.m_timelineType.ToString()),
                sequence.m_scenes.Select(scene => new XElement(SceneElement,
                    new XAttribute(DurationAttribute, scene.m_duration.ToString(CultureInfo.InvariantCulture)),
                    new XElement(BackgroundImageElement, new XAttribute(IdAttribute, scene.m_backgroundImage.m_id)),
                    new XElement(ImageElement, new XAttribute(IdAttribute, scene.m_image.m_id),
                        scene.m_image.m_transition == null ? null : new XElement(TransitionElement,
                            new XAttribute(OpacityFromAttribute, scene.m_image.m_transition.m_opacityFrom.ToString("R", CultureInfo.InvariantCulture)),
                            new XAttribute(OpacityToAttribute, scene.m_image.m_transition.m_opacityTo.ToString("R", CultureInfo.InvariantCulture)))))));
            using (var stream = new MemoryStream())
            {
                new XDocument(root).Save(stream);
                return stream.ToArray();
            }
        }

        private static Scene ReadScene(XElement element)
        {
            uint duration;
            string text = RequiredAttribute(element, DurationAttribute);
            if (!uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out duration) || duration == 0)
            {
                throw new XmlException("The scene duration '" + text + "' is not a whole number above zero.");
            }

            XElement image = SingleElement(element, ImageElement, true);
            Scene scene = new Scene
            {
                m_duration = duration,
                m_backgroundImage = ReadImage(SingleElement(element, BackgroundImageElement, true)),
                m_image = ReadImage(image),
            };

            // Only the scene's image fades; its background shows unchanged.
            XElement transition = SingleElement(image, TransitionElement, false);
            if (transition != null)
            {
                scene.m_image.m_transition = new Transition
                {
                    m_opacityFrom = ReadOpacity(transition, OpacityFromAttribute),
                    m_opacityTo = ReadOpacity(transition, OpacityToAttribute),
                };
            }

            return scene;
        }

        private static Image ReadImage(XElement element)
        {
            string id = RequiredAttribute(element, IdAttribute);
            if (id.Length == 0)
            {
                throw new XmlException("The <" + element.Name + "> has an empty " + IdAttribute + ".");
            }

            return new Image { m_id = id };
        }

        private static float ReadOpacity(XElement element, string name)
        {
            float opacity;
            string text = RequiredAttribute(element, name);
            // The negated range test also turns NaN away.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out opacity)
                || !(opacity >= 0 && opacity <= 1))
            {
                throw new XmlException("The " + name + " '" + text + "' is not a number from 0 to 1.");
            }

            return opacity;
        }

        private static TimelineType ReadTimelineType(XElement element)
        {
            // Matched by name only, so numbers and other spellings are refused.
            string text = RequiredAttribute(element, TimelineTypeAttribute);
            foreach (TimelineType type in Enum.GetValues<TimelineType>())
            {
                if (type.ToString() == text)
                {
                    return type;
                }
            }

            throw new XmlException("The " + TimelineTypeAttribute + " '" + text + "' is unknown.");
        }

        private static string RequiredAttribute(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new XmlException("The <" + element.Name + "> has no " + name + ".");
            }

            return attribute.Value;
        }

        /// <summary>
        /// The one child of that name; null when there is none and it is not required.
        /// </summary>
        private static XElement SingleElement(XElement parent, string name, bool required)
        {
            XElement[] elements = parent.Elements(name).ToArray();
            if (elements.Length > 1 || (required && elements.Length == 0))
            {
                throw new XmlException("The <" + parent.Name + "> needs " + (required ? "one" : "at most one") + " <" + name + ">, not " + elements.Length + ".");
            }

            return elements.FirstOrDefault();
        }
    }
}
