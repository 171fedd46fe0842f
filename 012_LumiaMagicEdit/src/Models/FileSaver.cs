using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.JpegEditDetectionLibrary;
using Lumia.MagicEdit.Utils;
using Lumia.NAR;
using Lumia.TracingLib;
using MetaDataLibrary;
using Windows.Storage;

namespace Lumia.MagicEdit.Models
{
    public class FileSaver : IFileSaver
    {
        private const string SettingsFileName = "richsettings.xml";
        private const string TempFileSuffix = "TMP";

        public void SaveImageToPath(byte[] jpegData, string filepath, IEnumerable<PointOfInterest> rois = null, bool addEditDetectionCode = true)
        {
            if (jpegData == null)
            {
                throw new ArgumentNullException("jpegData");
            }
            if (filepath == null)
            {
                throw new ArgumentNullException("filepath");
            }

            try
            {
                if (addEditDetectionCode)
                {
                    jpegData = JpegEditDetection.AddEditDetectionCode(jpegData, ActionCodes.None);
                }

                // Blocks on the async storage calls, so callers must not run this on a thread that
                // those calls need to complete.
                StorageFile storageFile = StorageFile.GetFileFromPathAsync(filepath).GetSyncResult();
                using (var stream = storageFile.OpenStreamForWriteAsync().AsAsyncOperation().GetSyncResult())
                {
                    // Truncate first so a shorter image leaves no leftover bytes from the
                    // previous file.
                    stream.SetLength(0);

                    // Points of interest are written by the metadata library, which re-encodes the
                    // file with the list attached.
                    if (rois != null)
                    {
                        MetaDataLib metadata = new MetaDataLib();
                        metadata.LoadImageAndMetaData(jpegData);
                        metadata.PoiList = new List<PointOfInterest>(rois);
                        metadata.StoreImageAndMetaData(stream, true);
                    }
                    else
                    {
                        stream.Write(jpegData, 0, jpegData.Length);
                        stream.Flush();
                    }

                    // Force a delay to allow stream closing and writing operations
                    // to have been completed before it may be being read again
                    // elswhere.
                    Task.Delay(100).Wait();
                }
            }
            catch (AggregateException e)
            {
                // Only AggregateException from the blocked async calls is wrapped as IOException;
                // other exceptions propagate unchanged.
                throw new IOException("Saving cover JPEG failed", e.Flatten().InnerException);
            }
        }

        /// <inheritdoc />
        public void UpdateSettingsInNar(string narFilePath, byte[] settingsXml)
        {
            // Rewrites the whole container into a temp file and swaps it in, because the settings
            // entry is replaced, not edited in place.
            Tracer.Enter("FileSaver.UpdateSettingsInNar");
            if (narFilePath == null)
            {
                throw new ArgumentNullException("narFilePath");
            }
            if (settingsXml == null)
            {
                throw new ArgumentNullException("settingsXml");
            }

            NarWriter narWriter = null;
            NarReader narReader = null;

            // The temp file sits beside the original with a TMP extension, so the final move stays
            // in the same folder.
            string tempNarPath = Path.ChangeExtension(narFilePath, TempFileSuffix);

            try
            {
                // read
                narReader = new NarReader();
                narReader.Open(narFilePath);

                // write
                narWriter = new NarWriter();
                narWriter.Application = narReader.Application;
                narWriter.UseCase = narReader.UseCase;
                narWriter.Open(tempNarPath);

                // jpeg: result image
                foreach (NarReader.Image im in narReader.LoadImagesEx())
                    narWriter.AddImage(im.Data, im.Name, im.Properties);

                // thumbnails
                List<byte[]> thumbnails = narReader.LoadThumbnails();
                for (int t = 0; t < thumbnails.Count; t++)
                    narWriter.AddThumbnail(thumbnails[t], t);
                thumbnails.Clear();

                // viewfinder frames
                List<byte[]> frames = narReader.LoadViewfinderFrames();
                for (int v = 0; v < frames.Count; v++)
                    narWriter.AddViewfinderFrame(frames[v], v);
                frames.Clear();

                // data: metadata, settings etc
                var datafil = narReader.DataFileFilenames;
                for (int d = 0; d < datafil.Length; d++)
                {
                    // Skip the old settings entry so the container holds exactly one copy after
                    // the new one is added.
                    if (datafil[d] != SettingsFileName)
                    {
                        narWriter.AddDataFile(narReader.LoadFile(datafil[d]), datafil[d]);
                    }
                }
                narWriter.AddDataFile(settingsXml, SettingsFileName);

                // close reader and writer
                narWriter.Close();
                // Both must be closed before the move, or the files are still open; nulling them
                // keeps finally from closing them twice.
                narReader.Close();
                narWriter = null;
                narReader = null;

                // move tempNarFile to result file
                StorageFile tempNar = StorageFile.GetFileFromPathAsync(tempNarPath).GetSyncResult();
                StorageFile originalNar = StorageFile.GetFileFromPathAsync(narFilePath).GetSyncResult();
                // Replaces the original only after a complete write, so a failure earlier leaves
                // the original file intact.
                tempNar.MoveAndReplaceAsync(originalNar).AsTask().Wait();

                Tracer.Print("RichEdit settings updated at " + narFilePath);
            }
            catch (Exception e)
            {
                // Errors are traced and rethrown, so callers can tell that the settings were not
                // saved.
                Tracer.Error(e);
                throw;
            }
            finally
            {
                if (narWriter != null)
                {
                    narWriter.Close();
                }

                if (narReader != null)
                {
                    narReader.Close();
                }
            }
            Tracer.Exit("FileSaver.UpdateSettingsInNar");
        }
    }
}
