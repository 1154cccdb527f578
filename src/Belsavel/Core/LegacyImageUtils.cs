/*
 * Builds download URLs for cross-promotion quest thumbnails from the download manager's base URL.
 */
namespace Belsavel.Core
{
    public static class LegacyImageUtils
    {
        private const string CrossPromoQuestThumbnailPath = "crosspromo/quests/";

        public static string CrossPromoQuestThumbnailImageUrlWithFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // Null or empty file names yield null instead of a URL pointing at the folder.
                return null;
            }
            // Trailing slashes are trimmed first, so a base of "host/" still produces a single
            // slash before the folder.
            return DownloadManager.Instance.BaseUrl.TrimEnd('/') + "/" + CrossPromoQuestThumbnailPath + fileName;
        }
    }
}
