/*
 * Parses a position text into latitude, longitude and level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class Position
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
        public int level { get; set; }

        /// <summary>
        /// Expects "(lat|lon|level)". Parentheses are stripped and dots become commas before
        /// double.Parse, so "(47.5|9.7|2)" is read as "47,5", "9,7" and level 2 under the current
        /// culture. Fewer than three parts throws.
        /// </summary>
        public static Position GetPositionFromString(string pos)
        {
            pos = pos.Replace("(", "");
            pos = pos.Replace(")", "");
            pos = pos.Replace(".", ",");

            List<string> data = pos.Split("|").ToList();

            return new Position()
            {
                latitude = double.Parse(data[0]),
                longitude = double.Parse(data[1]),
                level = int.Parse(data[2])
            };
        }
    }
}
