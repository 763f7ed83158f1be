/*
 * The two directions a repository merge can take: upload or download.
 */
namespace Refix.Core.Repository
{
    public enum MergeDirection
    {
        Upload,
        Download
    }
}
