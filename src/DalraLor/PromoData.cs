/*
 * Describes one promo from the server: its name, asset bundle, minimum version and a map from
 * lowercased button name to the action it triggers, plus the JSON keys used to parse it.
 */
using System;
using System.Collections.Generic;

namespace DalraLor
{
    [Serializable]
    public class PromoData
    {
        public const string PROMO_KEY = "PromoDefs";
        public const string NAME_KEY = "Name";
        public const string BUNDLE_KEY = "Bundle";
        public const string MIN_VERSION_KEY = "MinVersion";
        public const string BUTTONS_KEY = "Buttons";

        public string Name;
        public string Bundle;
        public string MinVersion;
        public Dictionary<string, ButtonAction> Buttons;
        
        /// <summary>
        /// Creates the map on first use; a repeated button name replaces the earlier action.
        /// </summary>
        public void AddButtonAction(string lButton, ButtonAction lAction)
        {
            if (Buttons == null)
                Buttons = new Dictionary<string, ButtonAction>();

            if (Buttons.ContainsKey(lButton))
                Buttons[lButton] = lAction;
            else
                Buttons.Add(lButton, lAction);
        }
        
        public class ButtonAction
        {
            public string Action;
            public string Data;
        }
    }
}
