/*
 * Sorts route context items by descending priority, so priority 5 comes before priority 1.
 */
using System;
using System.Collections.Generic;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class RouteContextItemComparer : IComparer<RouteContextItem>
    {
        public int Compare(RouteContextItem x, RouteContextItem y)
        {
            return -(x.Priority.CompareTo(y.Priority));
        }
    }
}
