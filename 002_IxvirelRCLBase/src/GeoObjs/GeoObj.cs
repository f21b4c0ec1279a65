/*
 * Wraps a string-keyed property bag and reads it back as typed values. Every typed getter goes
 * through Get, which treats a missing key and a null or empty value alike. Has therefore means
 * "present and non-empty". When parsing fails, a getter returns its default, or DateTime.MinValue
 * or Guid.Empty, which callers then test for. Set overwrites an entry.
 */
namespace Ixvirel.RCL.Base.GeoObjs
{
    using Ixvirel.NET.OnlineDB;
    using System;
    using System.Collections.Generic;

    public class GeoObj
    {
        public Guid uid { get; set; }
        public string type { get; set; }

        public Dictionary<string, string> props { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Returns defaultValue both when the key is absent and when its stored value is null or
        /// empty.
        /// </summary>
        public string Get(string key, string defaultValue = "")
        {
            if (!props.ContainsKey(key))
            {
                return defaultValue;
            }

            var val = props[key];
            if (string.IsNullOrEmpty(val))
            {
                return defaultValue;
            }

            return val;
        }

        public bool Has(string val)
        {
            return !string.IsNullOrEmpty(Get(val, ""));
        }

        public bool HasFloat(string key)
        {
            if (!Has(key))
            {
                return false;
            }

            var val = Get(key, "");

            // Accepts anything int.TryParse or float.TryParse takes under the current culture,
            // without the comma-to-dot swap that GetFloat applies.
            return int.TryParse(val, out var valI) || float.TryParse(val, out var valF);
        }

        public bool HasInt(string key)
        {
            if (!Has(key))
            {
                return false;
            }

            return int.TryParse(Get(key, ""), out var tmp);
        }

        public OnlinePos GetCoord(string key)
        {
            if (!Has(key))
            {
                return null;
            }

            return new OnlinePos(Get(key, ""));
        }

        /// <summary>
        /// Seconds elapsed from the stored time to now, which is negative for a future time. A
        /// missing or unparsable value yields defaultValue.
        /// </summary>
        public double GetDiffUtcDTInSecs(string key, double defaultValue = 0)
        {
            var dt = GetUtcDT(key);

            // MinValue is the sentinel GetUtcDT returns for absent input, so a stored value of 0
            // ticks also counts as absent.
            if (dt.Equals(DateTime.MinValue))
            {
                return defaultValue;
            }

            return (DateTime.UtcNow - dt).TotalSeconds;
        }

        public DateTime GetUtcDT(string key)
        {
            if (!Has(key))
            {
                return DateTime.MinValue;
            }

            var rawVal = Get(key, "");
            if (!long.TryParse(rawVal, out var val))
            {
                return DateTime.MinValue;
            }

            // The number is taken as raw DateTime ticks and the result has Kind Unspecified. A
            // negative or too-large number throws ArgumentOutOfRangeException rather than
            // returning MinValue.
            return new DateTime(val);
        }

        public bool HasUtcDT(string key)
        {
            return !GetUtcDT(key).Equals(DateTime.MinValue);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            if (!Has(key))
            {
                return defaultValue;
            }

            if (!int.TryParse(Get(key, ""), out var val))
            {
                return defaultValue;
            }

            return val;
        }

        public float GetFloat(string key, float defaultValue = 0)
        {
            if (!Has(key))
            {
                return defaultValue;
            }

            // Commas become dots before an invariant-culture parse, so "3,5" and "3.5" both give
            // 3.5. "1,234.5" becomes "1.234.5" and falls back to the default.
            if (!float.TryParse(Get(key, "").Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var val))
            {
                return defaultValue;
            }

            return val;
        }

        public double GetDouble(string key, double defaultValue = 0)
        {
            if (!Has(key))
            {
                return defaultValue;
            }

            if (!double.TryParse(Get(key, "").Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var val))
            {
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        /// Matches only "true" or "false", ignoring case. Values such as "1" or "yes", and absent
        /// keys, return defaultValue.
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false)
        {
            var tmp = Get(key, "").ToUpper();
            if (tmp.Equals("TRUE"))
            {
                return true;
            }
            if (tmp.Equals("FALSE"))
            {
                return false;
            }

            return defaultValue;
        }

        public Guid GetUID(string key)
        {
            if (!Guid.TryParse(Get(key, ""), out var val))
            {
                return Guid.Empty;
            }

            return val;
        }

        public void Set(string key, string val)
        {
            props[key] = val;
        }
    }
}
