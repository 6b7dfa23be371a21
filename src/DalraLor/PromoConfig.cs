/*
 * Holds the three scheduling values read from the server's Config object, with the JSON key names
 * _ConfigLoaded uses to read them.
 */
using System;

namespace DalraLor
{
    [Serializable]
    public class PromoConfig
    {
        public const string CONFIG_KEY = "Config";
        public const string MIN_FREQUENCY_HOURS = "MinFrequencyHours";
        public const string GRACE_PERIOD_HOURS = "GracePeriodHours";
        public const string FIXED_VISIT_INTERVAL = "FixedVisitInterval";
        
        public float MinFrequencyHours;
        public float GracePeriodHours;
        public int FixedVisitInterval;
    }
}
