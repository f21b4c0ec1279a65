/*
 * Pairs an icon id with its url; the constructor only stores both.
 */
namespace Ixvirel.RCL.Base.Map
{
    public class MapIcon
    {
        public string id { get; set; }
        public string url { get; set; }

        public MapIcon(string id, string url)
        {
            this.id = id;
            this.url = url;
        }
    }
}
