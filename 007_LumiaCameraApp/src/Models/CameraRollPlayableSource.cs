using System;
using System.Collections.Generic;
using Lumia.NAR;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

using AlbumUserControlInterface;

using LoomReliveXml = Lumia.Relive.Xml;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// This class implements the IMediaContentPlayabelSource interface. It
    /// takes the full path of a .nar file and creates a playable object out
    /// of it. There is a requirement to provide a method for the framework for
    /// reading the the images from the file.
    /// </summary>
    public class CameraRollPlayableSource : IMediaContentPlayableSource, IDisposable
    {
        /// <summary>
        /// Length used when the archive has no relive description; it is reset to zero once one is
        /// found.
        /// </summary>
        private const uint DEFAULT_LENGTH = 1000;
        private const string RELIVE_XML_FILE_NAME = "relive.xml";

        private NarReader m_narReader;
        private LoomReliveXml.ReliveSequence m_relive;
        private uint m_length;
        private List<string> m_imageNames;
        private bool m_disposed = false;
        public string Uri { get; set; }
        private object m_lock = new object();

        /// <summary>
        /// Initialize the class by providing a path to a .nar file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool Init(String filePath)
        {
            // The same lock guards the reader in image loads and disposal, so the reader is not
            // closed while a file is being read.
            lock (m_lock)
            {
                try
                {
                    Uri = filePath;
                    m_length = DEFAULT_LENGTH;
                    m_narReader = new NarReader();
                    m_narReader.Open(filePath);

                    // Only an archive holding the relive description counts as playable; any other
                    // archive, or any exception while reading, closes the reader and returns
                    // false.
                    if (m_narReader.ContainsDataFile(RELIVE_XML_FILE_NAME))
                    {
                        m_length = 0;
                        byte[] fileContent = m_narReader.LoadFile(RELIVE_XML_FILE_NAME);
                        m_relive = LoomReliveXml.ReliveXml.Read(fileContent);
                        m_imageNames = new List<string>();
                        // collect all the image names and calculate the
                        // unique entries
                        foreach (LoomReliveXml.Scene scene in m_relive.m_scenes)
                        {
                            // Image ids are the positions of unique names, in first-seen order,
                            // with background before foreground in each scene. For scenes using
                            // A/B, then B/C, the ids are A=0, B=1, C=2.
                            if (m_imageNames.IndexOf(scene.m_backgroundImage.m_id) == -1)
                            {
                                m_imageNames.Add(scene.m_backgroundImage.m_id);
                            }

                            if (m_imageNames.IndexOf(scene.m_image.m_id) == -1)
                            {
                                m_imageNames.Add(scene.m_image.m_id);
                            }

                            // The timeline length is the sum of all scene durations.
                            m_length += scene.m_duration;
                        }

                        return true;
                    }
                }
                catch (Exception)
                {
                }

                if (m_narReader != null)
                {
                    m_narReader.Close();
                    m_narReader = null;
                }
                return false;
            }
        }

        /// <summary>
        /// # of needed images.
        /// </summary>
        /// <returns></returns>
        public uint getImageCount()
        {
            if (m_imageNames == null)
            {
                return 0;
            }

            return (uint)m_imageNames.Count;
        }

        /// <summary>
        /// Range of needed images.
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <returns></returns>
        public IList<uint> getImageIdsInRange(
            uint startPos,
            uint endPos)
        {
            // Since both bounds are unsigned, the lower check never fails; only endPos is limited
            // to the image count.
            if (startPos < 0 || endPos >= getImageCount())
            {
                throw new ArgumentOutOfRangeException();
            }

            List<uint> range = new List<uint>();
            uint count = startPos;

            while (count <= endPos)
            {
                range.Add(count);
                ++count;
            }

            return range;
        }

        /// <summary>
        /// Get the length of this playable.
        /// </summary>
        /// <returns></returns>
        public UInt32 getLength()
        {
            return m_length;
        }

        /// <summary>
        /// Get the state of this Playable instance at the specified
        /// position
        /// </summary>
        /// <param name="position">Position (on a timeline) for which the state
        /// is to be queried for</param>
        /// <returns>Playback state at the specified position</returns>
        /// <remarks>The position is in the same units than return value of
        /// getLength ()</remarks>
        public PlayableState getStateAt(UInt32 position)
        {
            // A position equal to the length is accepted and falls in the last scene.
            if (position < 0 || position > getLength())
            {
                throw new ArgumentOutOfRangeException();
            }

            PlayableState retval = new PlayableState();

            uint tempPos = 0;
            int backgroundImageId = -1;
            int imageId = -1;
            float transitionValue = 0.0f;

            foreach (LoomReliveXml.Scene scene in m_relive.m_scenes)
            {
                // Every scene starting at or before the position overwrites the result, so the
                // last such scene wins, giving the scene containing the position.
                if (position >= tempPos)
                {
                    // we have found a scene belonging to this
                    // (rotating playback) position
                    transitionValue = 0.0f;
                    if (scene.m_backgroundImage != null)
                    {
                        backgroundImageId =
                            m_imageNames.IndexOf(scene.m_backgroundImage.m_id);
                    }

                    if (scene.m_image != null)
                    {
                        if (scene.m_image.m_transition != null)
                        {
                            LoomReliveXml.Transition tt =
                                scene.m_image.m_transition;
                            // Fraction of the scene already played. With a 400 duration, 100 in,
                            // opacity from 1.0 to 0.0, the value is 0.25 into the fade, so
                            // transition = 0.75.
                            float timeWithinScene =
                                (float)((uint)(position - tempPos)) /
                                (float)scene.m_duration;

                            float advance = Math.Abs(
                                tt.m_opacityFrom - tt.m_opacityTo) *
                                timeWithinScene;

                            transitionValue =
                                (tt.m_opacityFrom < tt.m_opacityTo ?
                                 tt.m_opacityFrom + advance :
                                 tt.m_opacityFrom - advance);
                        }

                        imageId = m_imageNames.IndexOf(
                            scene.m_image.m_id);
                    }
                }

                // The start of the next scene is the running sum of durations.
                tempPos += scene.m_duration;
            }

            retval.BackgroundImageId = backgroundImageId;
            retval.ImageId = imageId;
            retval.TransitionValue = transitionValue;
            return retval;
        }

        /// <summary>
        /// A relive loops when its timeline rotates.
        /// </summary>
        /// <returns>true if the timeline type is Rotate</returns>
        public Boolean isLooping()
        {
            if (m_relive != null)
            {
                return
                    m_relive.m_timelineType ==
                    LoomReliveXml.TimelineType.Rotate;
            }

            return false;
        }

        /// <summary>
        /// Get the specified image as a resolution closest to the specified
        /// ‘toFit’ parameter.
        /// </summary>
        /// <param name="imageId">Id of the image object needed</param>
        /// <param name="toFit">Smallest resolution needed.</param>
        /// <returns>The image data</returns>
        public IAsyncOperation<IBuffer> getImageAsync(
            uint imageId,
            Size toFit)
        {
            return AsyncInfo.Run<IBuffer>(
                async (cancellable) =>
                {
                    if (m_disposed)
                    {
                        throw new InvalidOperationException();
                    }

                    // The count is checked inside the operation, so a load started before Init
                    // completes sees zero images and throws.
                    if (imageId < 0 || imageId >= getImageCount())
                    {
                        throw new ArgumentOutOfRangeException();
                    }

                    IBuffer retbuffer = null;

                    // The reader is passed as state and captured here, so disposal that nulls the
                    // field afterwards does not change which reader this task uses.
                    await Task.Factory.StartNew(
                        (narReader) =>
                        {
                            lock (m_lock)
                            {
                                byte[] retval = null;
                                retval =
                                    ((NarReader)narReader).LoadFile(
                                        m_imageNames[(int)imageId]);
                                retbuffer = retval.AsBuffer();
                            }
                        }, m_narReader);

                    lock (m_lock)
                    {
                        // Disposal during the load throws rather than returning data from a reader
                        // that is already closed.
                        if (m_disposed)
                        {
                            throw new InvalidOperationException();
                        }
                    }

                    return retbuffer;
                });
        }

        /// <summary>
        /// Release all internal data resources. This implementation is only kept here
        /// as well for the case that the consumer of this interface calls the method.
        /// When camera app dispoes this object it doesn't call this method.
        /// </summary>
        public void releaseResources()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // tell the GC NOT to call the finalizer, since cleanup work has been done
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (m_lock)
            {
                if (!m_disposed)
                {
                    if (m_narReader != null)
                    {
                        m_narReader.Close();
                        m_narReader = null;
                    }

                    m_disposed = true;
                }
            }
        }

        // define the destructor, used for cleanup if the consumer
        // fails to call Dispose()
        ~CameraRollPlayableSource()
        {
            // Runs from the finalizer with disposing false, but still closes the reader because it
            // is not a managed wrapper that the collector handles.
            Dispose(false);
        }
    }
}
