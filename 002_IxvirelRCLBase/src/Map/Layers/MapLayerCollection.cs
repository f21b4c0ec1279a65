/*
 * A list of layers that passes a level change to each layer in list order, awaiting each one
 * before the next, and then returns true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvirel.RCL.Base.Map.Layers
{
    public class MapLayerCollection : List<MapLayer>
    {
        public async Task<bool> SetLevelAsync(int level)
        {
            foreach(var layer in this)
            {
                await layer.SetLevelAsync(level);
            }
            return true;
        }
    }
}
