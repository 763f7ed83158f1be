/*
 * Holds one row of HomeController.Index's browse list: either a folder link or a component version
 * with download and upload links.
 */
namespace Refix.Repository.ViewModels
{
    public class BrowseEntry
    {
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Url { get; set; }
        public bool CanUpload { get; set; }
        public string UploadUrl { get; set; }
    }
}
