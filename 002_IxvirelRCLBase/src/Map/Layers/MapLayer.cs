/*
 * Base type for map layers. It holds the view and a level copied from it at construction.
 * InitAsync marks the layer as initialized. SetLevelAsync stores a new level and then calls the
 * overridable ReloadDataAsync, which reports true here.
 */
using System.Threading.Tasks;

namespace Ixvirel.RCL.Base.Map.Layers
{
    public class MapLayer
    {
        protected bool init;
        protected int level;
        public MapView MapView { get; set; }

        public MapLayer(MapView mapView)
        {
            this.level = mapView.GetLevel();
            this.MapView = mapView;
        }

        public virtual async Task<MapLayer> InitAsync()
        {
            init = true;
            return this;
        }

        public virtual async Task<bool> ReloadDataAsync()
        {
            return true;
        }

        public virtual async Task<bool> ClearDataAsync()
        {
            return true;
        }

        public async Task<bool> SetLevelAsync(int level)
        {
            this.level = level;
            return await ReloadDataAsync();
         }
    }
}
