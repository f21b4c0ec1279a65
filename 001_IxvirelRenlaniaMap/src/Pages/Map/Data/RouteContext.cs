/*
 * Chooses the routing context string for a start and destination from the location's way contexts,
 * which are loaded once into a sorted static list on first use.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.NET.OnlineDB;
using System;
using System.Collections.Generic;
using Ixvirel.RCL.Base.GeoObjs;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class RouteContext
    {
        static List<RouteContextItem> contextItems;

        static void Reload()
        {
            // Loads only once; later changes to Location.Instance.WayContexts are not picked up.
            if (contextItems != null) return;

            List<GeoObj> wayContexts = Ixvirel.Renlania.Map.Data.Location.Instance.WayContexts;

            contextItems = new List<RouteContextItem>();
            foreach (var wayContext in wayContexts)
            {
                // A way context that RouteContextItem cannot be built from is skipped silently.
                try
                {
                    contextItems.Add(new RouteContextItem(wayContext));
                }
                catch (Exception)
                {
                }
            }

            contextItems.Sort(new RouteContextItemComparer());
        }

        public static string GetContext(OnlinePos start, OnlinePos dest)
        {
            Reload();

            // The first item in comparer order that fulfills the pair wins; if none does, an empty
            // context is returned.
            foreach (var item in contextItems)
            {
                if (item.Fulfills(start, dest))
                {
                    return item.Context;
                }
            }

            return "";
        }
    }
}
