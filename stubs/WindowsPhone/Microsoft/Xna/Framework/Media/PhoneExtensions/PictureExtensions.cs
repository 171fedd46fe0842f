// Stand-in for the phone's media library extensions (Microsoft.Xna.Framework.Media.PhoneExtensions): a picture's file path.
namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class PictureExtensions
    {
        /// <summary>
        /// The full path of the picture's file, under PHONE_STORAGE/Pictures.
        /// </summary>
        public static string GetPath(this Picture picture)
        {
            return picture.FilePath;
        }
    }
}
