using System.Collections.Generic;
using System.Linq;
using Lumia.Relive.Xml;
using SequenceXml = Lumia.Relive.Xml.ReliveSequence;

namespace Lumia.Relive
{
    /// <summary>
    /// A relive ready to be stored: its scenes, as the relive XML, and the frame images they name,
    /// as the data files of the archive that holds it.
    /// </summary>
    public class ReliveSequence
    {
        private readonly SequenceXml m_sequence;
        private readonly List<KeyValuePair<string, byte[]>> m_dataFiles;

        /// <param name="sequence">The scenes; their image ids are the names of the data files.</param>
        /// <param name="dataFiles">The frame images by name.</param>
        public ReliveSequence(SequenceXml sequence, IEnumerable<KeyValuePair<string, byte[]>> dataFiles)
        {
            m_sequence = sequence;
            m_dataFiles = dataFiles.ToList();
        }

        /// <summary>
        /// Whether it has scenes and every image they name is among its data files.
        /// </summary>
        public bool IsReady
        {
            get
            {
                var names = new HashSet<string>(m_dataFiles.Where(file => file.Value != null).Select(file => file.Key));
                return m_sequence.m_scenes.Count > 0 &&
                       m_sequence.m_scenes.All(scene => names.Contains(scene.m_backgroundImage.m_id) && names.Contains(scene.m_image.m_id));
            }
        }

        public IEnumerable<KeyValuePair<string, byte[]>> DataFiles
        {
            get { return m_dataFiles; }
        }

        /// <summary>
        /// The relive XML of the scenes, which <see cref="ReliveXml.Read"/> reads.
        /// </summary>
        public byte[] Xml
        {
            get { return ReliveXml.Write(m_sequence); }
        }
    }
}
