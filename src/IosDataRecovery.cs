/*
 * Reads save data from files in the persistent data folder and from PlayerPrefs into a DataPack,
 * then applies that pack to the current User. RecoverData parses savedata.dat (distance, gold,
 * tutorial flag, then a semicolon-separated list of name and count pairs), reads volumes and the
 * current trolley and character choices from PlayerPrefs, and reads counters from progress.xml,
 * renaming known counter names to other setting keys. ApplyRecoveredData then unlocks parts,
 * characters and worlds, grants powerups and upgrades, stores counters and gold, and records the
 * store value of recovered purchases in three Refundable settings. DataPack supplies defaults for
 * anything the save lacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public class IosDataRecovery
{
    public static IosDataRecovery.DataPack RecoverData()
    {
        IosDataRecovery.DataPack dataPack = new IosDataRecovery.DataPack();
        // When savedata.dat is absent nothing else is read, and the pack comes back with all its
        // defaults even if progress.xml or the PlayerPrefs keys exist.
        string path = Path.Combine(Application.persistentDataPath, "savedata.dat");
        if (File.Exists(path))
        {
            string[] lines = File.ReadAllLines(path);
            // With fewer than three lines the pack is returned untouched, so Distance and Gold
            // stay 0 and Tutorial stays true.
            if (lines.Length < 3)
            {
                Debug.Log("Not enough lines, something is not right:\n" + File.ReadAllText(path));
                return dataPack;
            }
            // int.Parse throws on non-numeric text, and nothing in this method catches it, so a
            // malformed first three lines stops recovery with an exception.
            dataPack.Distance = int.Parse(lines[0]);
            dataPack.Gold = int.Parse(lines[1]);
            // Only the exact value 1 gives true; 0 or any other number gives false.
            dataPack.Tutorial = (int.Parse(lines[2]) == 1);
            if (lines.Length >= 4)
            {
                // The fourth line holds alternating name and count entries; for example
                // "body_red;1;magnet;3;" splits into five entries, the last one empty because of
                // the trailing semicolon.
                string[] entries = lines[3].Split(new char[]
                {
                    ';'
                });
                // Stepping by two with the bound Length - 1 guarantees that entries[i + 1] exists,
                // so an unpaired last entry is skipped; for five entries i takes only 0 and 2.
                for (int i = 0; i < entries.Length - 1; i += 2)
                {
                    // An empty name skips its pair without parsing the count.
                    if (string.IsNullOrEmpty(entries[i]))
                    {
                        continue;
                    }
                    int count = 0;
                    // Every non-empty pair needs an integer count, even in categories that never
                    // use it; a bad count aborts the whole recovery.
                    if (!int.TryParse(entries[i + 1], out count))
                    {
                        throw new FormatException();
                    }
                    // The prefix tests run in order and the first match wins, so a name starting
                    // with accessory never reaches the upgrade checks. Replace then removes every
                    // occurrence of the prefix with its underscore, and a name such as
                    // "accessoryX" without the underscore is added unchanged.
                    if (entries[i].StartsWith("accessory"))
                    {
                        dataPack.TrolleyAccessories.Add(entries[i].Replace("accessory_", string.Empty));
                    }
                    else if (entries[i].StartsWith("body"))
                    {
                        dataPack.TrolleyBodies.Add(entries[i].Replace("body_", string.Empty));
                    }
                    else if (entries[i].StartsWith("rear"))
                    {
                        dataPack.TrolleyRears.Add(entries[i].Replace("rear_", string.Empty));
                    }
                    else if (entries[i].StartsWith("wheel"))
                    {
                        dataPack.TrolleyWheels.Add(entries[i].Replace("wheel_", string.Empty));
                    }
                    else if (entries[i].StartsWith("character"))
                    {
                        dataPack.Characters.Add(entries[i].Replace("character_", string.Empty));
                    }
                    else if (entries[i].StartsWith("enable_scene"))
                    {
                        // Enum.Parse is case-sensitive and throws when the remaining text is not a
                        // WorldsEnum member name, which also aborts recovery.
                        dataPack.Worlds.Add((WorldsEnum)Enum.Parse(typeof(WorldsEnum), entries[i].Replace("enable_scene_", string.Empty)));
                    }
                    else if (IosDataRecovery.IsUpgrade(entries[i]))
                    {
                        // Dictionary.Add throws on a repeated key, so each upgrade or powerup name
                        // may appear only once in the line.
                        dataPack.Upgrades.Add(entries[i], count);
                    }
                    else if (IosDataRecovery.IsOneOff(entries[i]))
                    {
                        // For these names only the name is kept; the parsed count is dropped.
                        dataPack.OneOffs.Add(entries[i]);
                    }
                    else
                    {
                        // Any name that matches no earlier test is treated as a powerup and keyed
                        // by its raw name; GetPowerupStorageName maps it to a setting key later.
                        dataPack.Powerups.Add(entries[i], count);
                    }
                }
            }
            else
            {
                Debug.Log("Not enough lines, there was no data to read for unlocks.");
            }
            // The stored text is parsed with the invariant culture and has no fallback. A missing
            // key reads as 0.7, while the DataPack default is 0.75.
            dataPack.MusicVolume = (float)double.Parse(PlayerPrefs.GetString("MusicVolume", "0.7"), CultureInfo.InvariantCulture);
            dataPack.SoundVolume = (float)double.Parse(PlayerPrefs.GetString("SoundVolume", "0.7"), CultureInfo.InvariantCulture);
            // With no default given, GetString returns an empty string for a missing key, and that
            // replaces the "miderel" default; the character_ prefix is stripped as in the unlock
            // list.
            dataPack.CurrentCharacter = PlayerPrefs.GetString("Character.all").Replace("character_", string.Empty);
            dataPack.CurrentWheel = PlayerPrefs.GetString("Visual.wheel", dataPack.CurrentWheel);
            dataPack.CurrentAccessory = PlayerPrefs.GetString("Visual.accessory", dataPack.CurrentAccessory);
            dataPack.CurrentBody = PlayerPrefs.GetString("Visual.body", dataPack.CurrentBody);
            dataPack.CurrentRear = PlayerPrefs.GetString("Visual.rear", dataPack.CurrentRear);
            XmlDocument xmlDocument = new XmlDocument();
            // With the resolver cleared, Load does not fetch external DTDs or entities that the
            // file refers to.
            xmlDocument.XmlResolver = null;
            // Unlike savedata.dat, this file is not checked for existence, and Load throws if it
            // is missing.
            xmlDocument.Load(Path.Combine(Application.persistentDataPath, "progress.xml"));
            // Maps counter element names in progress.xml to the setting keys that
            // ApplyRecoveredData writes; names that are not listed pass through unchanged.
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                {
                    "longest_run_distance",
                    "distance_highest"
                },
                {
                    "rockets_collected",
                    "RocketPickupTotal"
                },
                {
                    "tokens_collected",
                    "WheelOfFortuneTokenTotal"
                },
                {
                    "coins_collected",
                    "coins_collected_total"
                },
                {
                    "deaths",
                    "DeathsTotal"
                },
                {
                    "death_by_dynamite",
                    "DeathsByDynamite"
                },
                {
                    "death_by_train",
                    "DeathsByTrain"
                },
                {
                    "death_by_wall_hits",
                    "DeathsByWall"
                },
                {
                    "death_by_obstacles",
                    "DeathsByObstacle"
                },
                {
                    "prizes_won",
                    "WheelOfFortunePrizesTotal"
                },
                {
                    "witch_hunt_count",
                    "WitchHuntToken"
                },
                {
                    "out_of_energy_count",
                    "RunOutOfEnergyTotal"
                },
                {
                    "time_spent",
                    "TotalSecondsPlayed"
                }
            };
            // Only children of Counters are read; an Unlocked element is skipped silently, and any
            // other top-level element is logged as an error and ignored.
            foreach (XmlNode xmlNode in xmlDocument.DocumentElement)
            {
                if (xmlNode.Name.Equals("Counters"))
                {
                    for (int j = 0; j < xmlNode.ChildNodes.Count; j++)
                    {
                        Debug.Log("Counter detected: " + xmlNode.ChildNodes[j].Name + " = " + xmlNode.ChildNodes[j].InnerText);
                        if (dictionary.ContainsKey(xmlNode.ChildNodes[j].Name))
                        {
                            // int.Parse throws on non-integer text and Add throws on a repeated
                            // key; an unlisted name equal to a mapped target, such as DeathsTotal
                            // appearing next to deaths, would collide as well.
                            dataPack.Counters.Add(dictionary[xmlNode.ChildNodes[j].Name], int.Parse(xmlNode.ChildNodes[j].InnerText));
                        }
                        else
                        {
                            dataPack.Counters.Add(xmlNode.ChildNodes[j].Name, int.Parse(xmlNode.ChildNodes[j].InnerText));
                        }
                    }
                }
                else if (!xmlNode.Name.Equals("Unlocked"))
                {
                    Debug.LogError("Unknown XmlNode Child: " + xmlNode.Name);
                }
            }
        }
        return dataPack;
    }

    private static bool IsUpgrade(string lItem)
    {
        return lItem.StartsWith("improved_") || lItem.Equals("magnet") || lItem.Equals("rammer") || lItem.Equals("troll_juice");
    }

    private static bool IsOneOff(string lItem)
    {
        return lItem.Equals("mystery_box") || lItem.Equals("double_coin") || lItem.Equals("double_energy");
    }

    /// <summary>
    /// Builds the setting key for a powerup count: six known raw names get a fixed spelling, so
    /// rocket becomes Utility_Count_StartRocket, and any other name is appended unchanged, so
    /// shield becomes Utility_Count_shield.
    /// </summary>
    private static string GetPowerupStorageName(string lKey)
    {
        if (lKey.Equals("helmet"))
        {
            lKey = "Helmet";
        }
        else if (lKey.Equals("battery"))
        {
            lKey = "Battery";
        }
        else if (lKey.Equals("trollcopter"))
        {
            lKey = "TrollCopter";
        }
        else if (lKey.Equals("rocket"))
        {
            lKey = "StartRocket";
        }
        else if (lKey.Equals("super_rocket"))
        {
            lKey = "SuperStartRocket";
        }
        else if (lKey.Equals("mctrollt1"))
        {
            lKey = "McTrollT1";
        }
        return "Utility_Count_" + lKey;
    }

    /// <summary>
    /// Writes the pack into User.Instance in a fixed order: trolley unlocks, characters, worlds,
    /// powerups, upgrades, counters, gold, active character, trolley choice and tutorial flag. If
    /// there is no user yet it only logs and returns.
    /// </summary>
    public static void ApplyRecoveredData(IosDataRecovery.DataPack lData)
    {
        if (User.Instance == null)
        {
            Debug.Log("Unable to apply recovered data whilst User.Instance is null.");
            return;
        }
        int refundableCharactersGold = 0;
        int refundableWorldsGold = 0;
        int refundableUpgradeGold = 0;
        bool allWorlds = false;
        bool allCharacters = false;
        bool allUpgrades = false;
        // DataPack seeds every part list with a default name, so the default parts are unlocked
        // along with the recovered ones.
        for (int i = 0; i < lData.TrolleyAccessories.Count; i++)
        {
            TrolleyConfiguration.UnlockAccessory(lData.TrolleyAccessories[i]);
        }
        for (int j = 0; j < lData.TrolleyBodies.Count; j++)
        {
            TrolleyConfiguration.UnlockBody(lData.TrolleyBodies[j]);
        }
        for (int k = 0; k < lData.TrolleyRears.Count; k++)
        {
            TrolleyConfiguration.UnlockRear(lData.TrolleyRears[k]);
        }
        for (int l = 0; l < lData.TrolleyWheels.Count; l++)
        {
            TrolleyConfiguration.UnlockWheel(lData.TrolleyWheels[l]);
        }
        // The refund adds the store cost of each recovered character until an "all" entry appears,
        // which resets it to 0 and keeps it there. For example a (cost 100), all, b gives 0. The
        // "all" entry itself is still passed to UnlockCharacter.
        for (int m = 0; m < lData.Characters.Count; m++)
        {
            if (lData.Characters[m].Equals("all"))
            {
                refundableCharactersGold = 0;
                allCharacters = true;
                Debug.Log("ALL CHARACTERS RECOVERED.");
            }
            if (!allCharacters)
            {
                refundableCharactersGold += StoreFrontManager.GetCostOfCharacter(lData.Characters[m]);
            }
            User.Instance.UnlockCharacter(lData.Characters[m]);
        }
        User.Instance.SetSetting("RefundableCharactersGold", refundableCharactersGold);
        for (int n = 0; n < lData.Worlds.Count; n++)
        {
            // WorldsEnum.all stands for "all worlds" and follows the same zero-and-stop rule as
            // "all" characters.
            if (lData.Worlds[n] == WorldsEnum.all)
            {
                refundableWorldsGold = 0;
                allWorlds = true;
                Debug.Log("ALL WORLDS RECOVERED.");
            }
            if (!allWorlds)
            {
                refundableWorldsGold += StoreFrontManager.GetCostOfWorld(lData.Worlds[n].ToString());
            }
            User.Instance.UnlockWorld(lData.Worlds[n]);
        }
        User.Instance.SetSetting("RefundableWorldsGold", refundableWorldsGold);
        // Each powerup count goes to IncrementSetting under the key built by
        // GetPowerupStorageName.
        foreach (KeyValuePair<string, int> powerup in lData.Powerups)
        {
            Debug.Log("Setting Utility count from recovered data: " + IosDataRecovery.GetPowerupStorageName(powerup.Key) + " = " + powerup.Value);
            User.Instance.IncrementSetting(IosDataRecovery.GetPowerupStorageName(powerup.Key), powerup.Value);
        }
        foreach (KeyValuePair<string, int> upgrade in lData.Upgrades)
        {
            // all_upgrades unlocks every upgrade and clears the refund, so upgrades enumerated
            // before it are added and then discarded, and those after it are not added. Like any
            // other entry, it is still passed to SetUpgrade with its count.
            if (upgrade.Key.Equals("all_upgrades"))
            {
                refundableUpgradeGold = 0;
                allUpgrades = true;
                User.Instance.UnlockAllUpgrades();
                Debug.Log("ALL UPGRADES RECOVERED.");
            }
            if (!allUpgrades)
            {
                refundableUpgradeGold += StoreFrontManager.GetCostOfUpgradesToLevel(upgrade.Key, upgrade.Value);
            }
            Debug.Log("Setting Upgrade from recovered data: " + upgrade.Key + " = " + upgrade.Value);
            User.Instance.SetUpgrade(StoreFrontManager.GetUpgradeItem(upgrade.Key, upgrade.Value));
        }
        User.Instance.SetSetting("RefundableUpgradeGold", refundableUpgradeGold);
        // Counters are written after the three Refundable settings, so a counter with one of those
        // names would overwrite it.
        foreach (KeyValuePair<string, int> counter in lData.Counters)
        {
            User.Instance.SetSetting(counter.Key, counter.Value);
        }
        User.Instance.AddGold(lData.Gold);
        // The saved name is turned into an enum and then into a store character before it becomes
        // active; an empty name from a missing PlayerPrefs key reaches GetCharacterEnum as it is.
        User.Instance.SetActiveCharacter(StoreFrontManager.GetCharacter(User.Instance.GetCharacterEnum(lData.CurrentCharacter)));
        // The DataPack defaults fill any trolley part whose PlayerPrefs key was missing. A missing
        // key reads as the DataPack default, not as an empty string.
        TrolleyConfiguration trolleyConfiguration = TrolleyConfiguration.Default();
        trolleyConfiguration.Accessory = lData.CurrentAccessory;
        trolleyConfiguration.Body = lData.CurrentBody;
        trolleyConfiguration.Rear = lData.CurrentRear;
        trolleyConfiguration.Wheels = lData.CurrentWheel;
        User.Instance.SaveTrolleyConfig(trolleyConfiguration);
        // ShowTutorial takes the pack flag directly: a saved 1, or a pack left at its defaults,
        // gives true, and any other saved number gives false.
        User.Instance.SetSetting("ShowTutorial", lData.Tutorial);
    }

    /// <summary>
    /// Holds recovered values, and the field initialisers are the fallbacks when the save lacks
    /// them. Each of the four part lists starts with one default entry, and recovered names are
    /// appended after it.
    /// </summary>
    public class DataPack
    {
        public int Distance;
        public int Gold;
        public bool Tutorial = true;
        public List<string> TrolleyWheels = new List<string>
        {
            "default"
        };
        public List<string> TrolleyAccessories = new List<string>
        {
            "default"
        };
        public List<string> TrolleyBodies = new List<string>
        {
            "default1"
        };
        public List<string> TrolleyRears = new List<string>
        {
            "default"
        };
        public string CurrentWheel = "default";
        public string CurrentAccessory = "default";
        public string CurrentBody = "default1";
        public string CurrentRear = "default";
        public string CurrentCharacter = "miderel";
        public List<WorldsEnum> Worlds = new List<WorldsEnum>();
        public List<string> Characters = new List<string>();
        public Dictionary<string, int> Upgrades = new Dictionary<string, int>();
        public Dictionary<string, int> Powerups = new Dictionary<string, int>();
        public Dictionary<string, int> Counters = new Dictionary<string, int>();
        public List<string> OneOffs = new List<string>();
        public float SoundVolume = 0.75f;
        public float MusicVolume = 0.75f;
    }
}
