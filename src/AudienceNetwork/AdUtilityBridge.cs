/*
 * Supplies fixed screen and scale values for sizing ad views, with one shared instance chosen once
 * in the static constructor. Every platform except the macOS editor gets AdUtilityBridgeAndroid,
 * which can override these virtual methods; the editor gets these defaults.
 */
using UnityEngine;

namespace AudienceNetwork
{
    /*
     * Default implementation for AdUtilityBridge implementing IAdUtilityBridge
     * Contains the basic iOS default values used to calculate ad view and rendering sizes
    */
    internal class AdUtilityBridge : IAdUtilityBridge
    {
        public static readonly IAdUtilityBridge Instance;

        static AdUtilityBridge()
        {
            Instance = createInstance();
        }

        internal AdUtilityBridge() : base()
        {
        }

        private static IAdUtilityBridge createInstance()
        {
            if (Application.platform != RuntimePlatform.OSXEditor)
            {
                return new AdUtilityBridgeAndroid();
            }
            return new AdUtilityBridge();
        }

        // In DIPs
        public virtual double deviceWidth()
        {
            return 2208;
        }

        // In DIPs
        public virtual double deviceHeight()
        {
            return 1242;
        }

        // In DIPs
        public virtual double width()
        {
            // Half of deviceWidth: 2208 / 2 = 1104, and likewise height is 1242 / 2 = 621,
            // matching the factor from convert.
            return 1104;
        }

        // In DIPs
        public virtual double height()
        {
            return 621;
        }

        // iOS conversion rate
        public virtual double convert(double deviceSize)
        {
            // Returns 2 whatever deviceSize is.
            return 2;
        }

        public virtual void prepare()
        {
        }
    }
}
