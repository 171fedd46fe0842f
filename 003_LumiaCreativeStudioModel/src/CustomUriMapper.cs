using System;
using System.Windows.Navigation;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Creates the Uri mapper.
    /// </summary>
    public class CustomUriMapper : UriMapperBase
    {
        /// <summary>
        /// Maps the URI.
        /// </summary>
        /// <param name="uri">The current URI.</param>
        /// <returns>The mapped URI.</returns>
        public override Uri MapUri(Uri uri)
        {
            // Any URI without a query string passes through unchanged, so ordinary in-app
            // navigation is not remapped.
            var uriString = uri.ToString();

            if (!uriString.Contains("?"))
            {
                return uri;
            }

            return ParseQueryStringToCsUri(GetQueryString(uriString));
        }

        private static string GetQueryString(string uriString)
        {
            // Only the text after the first '?' is kept; anything after a second '?' is dropped by
            // the split.
            var queryString = uriString.Split( '?')[1];
            return queryString;
        }

        private Uri ParseQueryStringToCsUri(string queryString)
        {
            string fileRetrievalType;
            string fileId;
            string launchType;

            // Launch sources map to page arguments: "token=" and RichMediaEdit always open by
            // FileId in EditMode, while EditPhotoContent chooses between FileId/PhotoLib and
            // FilePath/EditMode.
            switch (GetActionIdentifier(queryString))
            {
                case "token=":
                    fileRetrievalType = "FileId";
                    launchType = "EditMode";
                    fileId = ParseQueryStringForLumiaAppEditMode(queryString);
                    break;
                case "Action=EditPhotoContent":
                    fileId = ParseQueryStringForPhotosOrPanoramaAppEditMode(queryString, out fileRetrievalType, out launchType);
                    break;
                case "Action=RichMediaEdit":                    
                    fileRetrievalType = "FileId";
                    launchType = "EditMode";
                    fileId = ParseQueryStringForLumiaAppRichEditMode(queryString);
                    break;
                default:
                    // Unreachable in practice, because GetActionIdentifier already throws for any
                    // other prefix.
                    throw new ArgumentException("Invalid action identifier");
            }

            return new Uri(CreateCsUriString(fileRetrievalType, fileId, launchType), UriKind.Relative);
        }

        private static string GetActionIdentifier(string queryString)
        {
            // Order matters only if one prefix begins another; these three do not, so each query
            // matches at most one.
            if (queryString.StartsWith("Action=EditPhotoContent"))
            {
                return "Action=EditPhotoContent";
            }

            if (queryString.StartsWith("token="))
            {
                return "token=";
            }

            if (queryString.StartsWith("Action=RichMediaEdit"))
            {
                return "Action=RichMediaEdit";                
            }

            throw new ArgumentException("Invalid queryString", "queryString");
        }

        private string ParseQueryStringForLumiaAppRichEditMode(string queryString)
        {
            // The rich edit link carries its token in the second '&' segment, so it is reduced to
            // that segment before "token=" is stripped.
            var editModeFileIdString = ParseQueryStringForLumiaAppEditMode(GetFileStringPart(queryString));
            return editModeFileIdString;
        }

        private static string ParseQueryStringForLumiaAppEditMode(string queryString)
        {
            var editModeFileIdString = RemovePrefix(queryString, "token=");
            return editModeFileIdString;
        }

        private static string ParseQueryStringForPhotosOrPanoramaAppEditMode(string queryString, out string fileRetrievalType, out string launchType)
        {
            var fileString = GetFileStringPart(queryString);

            if (fileString.StartsWith("FileId="))
            {
                fileRetrievalType = "FileId";
                launchType = "PhotoLib";
                var fileId = RemovePrefix(fileString, "FileId=");
                return fileId;
            }

            if (fileString.StartsWith("FileName="))
            {
                fileRetrievalType = "FilePath";
                launchType = "EditMode";
                var trimmed = RemovePrefix(fileString, "FileName=");
                // File names arrive percent-escaped and are decoded before being passed on,
                // whereas FileId values are passed through as received.
                var result = Uri.UnescapeDataString(trimmed);
                return result;
            }

            throw new ArgumentException("Invalid query string", "queryString");
        }

        private static string RemovePrefix(string value, string prefix)
        {
            // A missing prefix leaves the value untouched rather than failing.
            return value.StartsWith(prefix) ? value.Substring(prefix.Length) : value;
        }

        private static string GetFileStringPart(string queryString)
        {
            // Assumes at least two '&'-separated segments; a query with none throws
            // IndexOutOfRangeException.
            return queryString.Split('&')[1];
        }

        private static string CreateCsUriString(string fileRetrievalType, string fileId, string launchType)
        {
            // Produces, for example, "/Views/ImageEditorPage.xaml?FileId=abc&Type=PhotoLib"; the
            // file value is inserted without re-escaping.
            return string.Format("/Views/ImageEditorPage.xaml?{0}={1}&{2}={3}", fileRetrievalType, fileId, "Type", launchType);
        }
    }
}
