namespace Lumia.CreativeStudio.Model
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Lumia.CreativeStudio.Model.Contracts;
    using Lumia.Imaging;
    using Windows.Storage;

    /// <summary>
    /// Service to save the image
    /// </summary>
    public class SavingService : ISavingService
    {
        private readonly IFileManager _fileManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SavingService"/> class.
        /// </summary>
        /// <param name="filemanager">The filemanager.</param>
        public SavingService(IFileManager filemanager)
        {
            this._fileManager = filemanager;
        }

        /// <summary>
        /// Saves the image as a new file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Task indicating the async operation</returns>
        public async Task SaveImageAsync(IEditingContext context)
        {
            if (context.Photo.IsLocalImage)
            {
                string filePath = context.Photo.ImagePath;

                /*
                 * IsOriginal indicates is this context created from the image which is from files or photohub.
                 * But filename has been changed for the image from our local gallery, destinition is effected filename.
                 * */
                if (context.IsOriginal && context.Photo.MasterfileType == MasterFileType.DotOrig)
                {
                    // The copy is taken from the ".orig" file, so saving an untouched image saves
                    // the original picture rather than the edited one.
                    await SaveOriginalAsync(context.Photo.MasterPath);
                }
                else
                {
                    await
                        this._fileManager.SaveNewFileAsync(
                            FileManager.GetPathWithJpgExtension(filePath),
                            stream => context.UpdateMetadata(stream, SavingMode.SaveAsCopy));
                }
            }
            else
            {
                string fileName = context.Photo.ImageName;

                /*
                 * IsOriginal indicates is this context created from the image which is from files or photohub.
                 * But filename has been changed for the image from our local gallery, destinition is effected filename.
                 * */
                if (context.IsOriginal && context.Photo.MasterfileType == MasterFileType.DotOrig)
                {
                    // Non-local images go to Saved Pictures; GenerateUniqueName in
                    // SaveOriginalAsync keeps an existing file of the same name intact.
                    await SaveOriginalAsync(context.Photo.MasterPath, KnownFolders.SavedPictures);
                }
                else
                {
                    await
                        this._fileManager.SaveNewFileAsync(
                            FileManager.GetPathWithJpgExtension(fileName),
                            KnownFolders.SavedPictures,
                            stream => context.UpdateMetadata(stream, SavingMode.SaveAsCopy),
                            CreationCollisionOption.GenerateUniqueName);
                }
            }
        }

        /// <summary>
        /// Moves the image as to new position
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Task indicating the async operation</returns>
        public async Task ReplaceImageAsync(IEditingContext context)
        {
            if (!context.Photo.IsLocalImage)
            {
                // Only images stored on the device can be replaced in place.
                throw new ApplicationException("Replacing none local picture content is not supported");
            }

            if (context.IsOriginal)
            {
                switch (context.Photo.MasterfileType)
                {
                    case MasterFileType.DotOrig:
                        await this.ReplaceImageWithOriginalAsync(context);
                        break;
                    case MasterFileType.None:
                        // don't tough file in this case
                        break;
                    case MasterFileType.Highress:
                        await this.ReplaceImageWithEditedDataAsync(context);
                        // For a high-resolution master, the master's metadata is updated after the
                        // displayed image has been replaced.
                        this._fileManager.ReplaceFileContent(
                            context.Photo.MasterPath,
                            context.UpdateHighressMetadata);
                        break;
                }
            }
            else
            {
                // there is no masteratm, rewrite image with ".orig" file
                if (context.Photo.MasterfileType == MasterFileType.None)
                {
                    // The hidden copy must exist before the image is replaced below, otherwise the
                    // untouched picture would be lost.
                    context.Photo.MasterPath = this.CreateDotOrigFileIfNotExist(context.Photo.ImagePath);
                    context.Photo.MasterfileType = MasterFileType.DotOrig;
                }

                // create ".orig" file for the exising nar file if it has not .orig file
                if (context.Photo.ContainsLivingImage)
                {
                    // The companion living image also gets its own hidden copy, so it can be
                    // restored along with the photo.
                    this.CreateDotOrigFileIfNotExist(FileManager.FormLivingImagePath(context.Photo.ImagePath));
                }

                await this.ReplaceImageWithEditedDataAsync(context);
                // The master is rewritten only after the image itself has been replaced.
                if (context.IsMasterFileUpdateRequired)
                {
                    this._fileManager.ReplaceFileContent(context.Photo.MasterPath,
                        context.UpdateHighressMetadata);
                }

                // Cleanup runs last, after the edited image is already in place.
                await this.DeleteExtraFilesAsync(context);
            }
        }

        private string CreateDotOrigFileIfNotExist(string path)
        {
            // The copy is expected to appear next to the source with ".orig" appended, which is
            // the path returned as the new master.
            string newMasterFilePath = path + ".orig";
            // An existing hidden copy is never overwritten, so the first untouched version
            // survives repeated edits.
            if (!File.Exists(newMasterFilePath))
            {
                this._fileManager.CopyFileAsHidden(path, null);
            }

            return newMasterFilePath;
        }

        private async Task ReplaceImageWithEditedDataAsync(IEditingContext context)
        {
            MakeSurePhotoPickerReleasedFile();
            string fileName = Path.GetFileName(context.Photo.ImagePath);
            StorageFolder dirInfo = await this._fileManager.GetFolderAsync(context.Photo.ImagePath);
            StorageFile file = await this._fileManager.CreateTempFileAsync(dirInfo);
            this._fileManager.ReplaceFileContent(file.Path, stream => context.UpdateMetadata(stream, SavingMode.Replace));

            // The task here is to move and replace original, but original file must removed first, otherwise
            // file is locked.
            this._fileManager.DeleteFile(context.Photo.ImagePath);
            // The image was deleted just above, so this move cannot be blocked by a lock on the
            // old file; ReplaceExisting covers a file that reappeared in between.
            await this._fileManager.MoveAndReplaceAsync(file, dirInfo, fileName, NameCollisionOption.ReplaceExisting);

            // Deleting before moving leaves a window where a failed move loses the image, so the
            // photo and master file are rebuilt from in-memory data when they are missing or
            // empty.
            await this.RewriteFilesIfNeeded(context);
        }

        private async Task RewriteFilesIfNeeded(IEditingContext context)
        {
            await this.RewritePhotoIfNeeded(context);
            this.RewriteMasterIfNeeded(context);
        }

        private async Task RewritePhotoIfNeeded(IEditingContext context)
        {
            var fileInfo = new FileInfo(context.Photo.ImagePath);
            // A file that exists but has zero length is treated the same as a missing one.
            bool noContent = !File.Exists(context.Photo.ImagePath) || fileInfo.Length == 0;
            if (noContent)
            {
                await this.RewritePhoto(context);
            }
        }

        private void RewriteMasterIfNeeded(IEditingContext context)
        {
            if (!File.Exists(context.Photo.MasterPath))
            {
                this.RewriteMasterFile(context);
            }
        }

        private async Task RewritePhoto(IEditingContext context)
        {
            string filePath = context.Photo.ImagePath;
            string fileName = Path.GetFileName(filePath);
            StorageFolder dirInfo = await this._fileManager.GetFolderAsync(filePath);
            // ReplaceExisting truncates any partial file left behind, so the rewrite always starts
            // from an empty file.
            StorageFile file = await dirInfo.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            using (Stream stream = await file.OpenStreamForWriteAsync())
            {
                // for sure that nothing has written before possibly saved default creative studio frame
                context.UpdateMetadata(stream, SavingMode.Replace);
                stream.Flush();
            }
        }

        private void RewriteMasterFile(IEditingContext context)
        {
            using (FileStream stream = File.Create(context.Photo.MasterPath))
            {
                // This restores the master from the bytes held in memory; it runs only when the
                // master path no longer exists on disk.
                stream.Write(context.Photo.MasterImageData, 0, context.Photo.MasterImageData.Length);
                stream.Flush();
            }
        }

        /// <summary>
        /// Original goal of this method is to replace adaptee with original.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Task indicating the async operation</returns>
        private async Task ReplaceImageWithOriginalAsync(IEditingContext context)
        {
            MakeSurePhotoPickerReleasedFile();
            string fileName = Path.GetFileName(context.Photo.ImagePath);
            StorageFile masterFile = await StorageFile.GetFileFromPathAsync(context.Photo.MasterPath);
            StorageFolder dirInfo = await this._fileManager.GetFolderAsync(context.Photo.ImagePath);

            // remove existing image and then copy original
            this._fileManager.DeleteFile(context.Photo.ImagePath);
            await masterFile.CopyAsync(dirInfo, fileName, NameCollisionOption.ReplaceExisting);

            // If the copy failed after the delete, this restores the image so the photo is not
            // left without content.
            await this.RewriteFilesIfNeeded(context);
        }

        private static void MakeSurePhotoPickerReleasedFile()
        {
            // A forced collection releases any finalizable handle still open on the image, so the
            // delete and move that follow are not refused because the file is in use.
            GC.Collect();
        }

        private async Task SaveOriginalAsync(string filePath, StorageFolder destination = null)
        {
            StorageFile rec = await StorageFile.GetFileFromPathAsync(filePath);
            // The copy of a ".orig" master is a viewable picture, named without that suffix.
            string fileName = Path.GetFileName(filePath.EndsWith(FileManager.MasterFileId) ? FileManager.GetPathWithoutExtension(filePath) : filePath);
            if (destination == null)
            {
                // With no folder given, the copy goes into the folder that holds the source file.
                destination = await this._fileManager.GetFolderAsync(filePath);
            }

            // Saving never overwrites; a name clash produces a new numbered name.
            await rec.CopyAsync(destination, fileName, NameCollisionOption.GenerateUniqueName);
        }

        private async Task DeleteExtraFilesAsync(IEditingContext context)
        {
            string livingPhotoPath = FileManager.GetPathWithoutExtension(context.Photo.ImagePath);
            // Only images whose name without extension ends in "_Smart" have a ".nar" companion;
            // for "IMG_Smart.jpg" the file "IMG_Smart.nar" is deleted.
            if (livingPhotoPath.EndsWith("_Smart"))
            {
                await this._fileManager.DeleteFileAsync(livingPhotoPath + ".nar");
            }
        }
    }
}
