/*
 * Chooses whether to read from the cache first or to download first.
 */
namespace Ixvirel.RCL.Base.Web
{
    using System.Net.Http;

    public enum CacheMethode
    {
        PreferCache, PreferDownload
    }
}
