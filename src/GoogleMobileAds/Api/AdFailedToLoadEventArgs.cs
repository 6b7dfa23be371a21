/*
 * Event arguments that carry the message given when an ad fails to load.
 */
using System;

namespace GoogleMobileAds.Api {
    public class AdFailedToLoadEventArgs : EventArgs {
        public AdFailedToLoadEventArgs()
        {
        }

        // Description of load failure.
        public string Message {
            get;set;
        }
    }
}
