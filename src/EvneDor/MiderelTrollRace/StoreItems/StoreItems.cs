/*
 * Defines the store item types: leveled upgrades, generic upgrade items, character and world
 * reward packages, and trolley parts. Each type serialises by calling its base first and then
 * writing its own "$classname" and its visible fields, so the most-derived class name is the one
 * left in the dictionary. Deserialising fills the fields first and then calls the base with the
 * same dictionary. Level, Value, SpriteID, NameKey and DescriptionKey are declared on the base
 * types, not here. A few types also build localization keys and sprite names by putting a prefix
 * before a key.
 */
using System;
using System.Collections.Generic;
using EvneDor;



namespace EvneDor.MiderelTrollRace.StoreItems
{
		/// <summary>
		/// GoldSacksUpgrade, IronRammerUpgrade and HelmetUpgrade share one shape: they add no
		/// fields and differ from each other only in the $classname they write.
		/// </summary>
		public class GoldSacksUpgrade
			: LeveledUpgrade
		{
		public GoldSacksUpgrade()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.GoldSacksUpgrade";
			// Level, Value, SpriteID, NameKey and DescriptionKey are inherited fields; they are
			// written after the base call, so these values are what the dictionary holds for these
			// keys.
			json["Level"] = Level;
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Level comes in as long and is narrowed to int, so a stored value beyond int range
			// will not round-trip; Value is read as a double.
			Level = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Level");
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as GoldSacksUpgrade; only the $classname string differs.
		/// </summary>
		public class IronRammerUpgrade
			: LeveledUpgrade
		{
		public IronRammerUpgrade()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.IronRammerUpgrade";
			json["Level"] = Level;
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Level = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Level");
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as GoldSacksUpgrade; this is a LeveledUpgrade, separate from the Helmet
		/// class below, which derives from GenericUpgradesItem.
		/// </summary>
		public class HelmetUpgrade
			: LeveledUpgrade
		{
		public HelmetUpgrade()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.HelmetUpgrade";
			json["Level"] = Level;
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Level = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Level");
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// MysteryBox and the GenericUpgradesItem types after it, from McTrollT1 to
		/// HolyGrailRewardPackage, write Value, SpriteID, NameKey and DescriptionKey but no Level,
		/// and differ only in $classname.
		/// </summary>
		public class MysteryBox
			: GenericUpgradesItem
		{
		public MysteryBox()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.MysteryBox";
			// Value is written as the double field and read back with GetValueOrDefault<double>,
			// so the type on both sides has to stay double.
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Fields are set from the dictionary before base.Deserialise runs; if the base also
			// assigns any of them, the base's value is the one that remains.
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as MysteryBox; only the $classname string differs.
		/// </summary>
		public class McTrollT1
			: GenericUpgradesItem
		{
		public McTrollT1()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.McTrollT1";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as MysteryBox, with its own $classname.
		/// </summary>
		public class TrollCopter
			: GenericUpgradesItem
		{
		public TrollCopter()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrollCopter";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as MysteryBox, with its own $classname.
		/// </summary>
		public class StartRocket
			: GenericUpgradesItem
		{
		public StartRocket()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.StartRocket";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as StartRocket; the two are separate classes with different $classname
		/// strings.
		/// </summary>
		public class SuperStartRocket
			: GenericUpgradesItem
		{
		public SuperStartRocket()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.SuperStartRocket";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// This Helmet is a GenericUpgradesItem with a Value, distinct from the leveled
		/// HelmetUpgrade; the two write different $classname strings.
		/// </summary>
		public class Helmet
			: GenericUpgradesItem
		{
		public Helmet()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.Helmet";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as MysteryBox, with its own $classname.
		/// </summary>
		public class Battery
			: GenericUpgradesItem
		{
		public Battery()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.Battery";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as MysteryBox, with its own $classname.
		/// </summary>
		public class PhilosophersStoneRewardPackage
			: GenericUpgradesItem
		{
		public PhilosophersStoneRewardPackage()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.PhilosophersStoneRewardPackage";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as PhilosophersStoneRewardPackage; only the $classname differs.
		/// </summary>
		public class HolyGrailRewardPackage
			: GenericUpgradesItem
		{
		public HolyGrailRewardPackage()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.HolyGrailRewardPackage";
			json["Value"] = Value;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Adds a Character string on top of BasicStoreItem and builds its localization keys from
		/// Character rather than from NameKey or DescriptionKey.
		/// </summary>
		public class CharacterRewardPackage
			: BasicStoreItem
		{
		public string Character;
		public CharacterRewardPackage()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage";
			// Unlike the upgrade types, it writes no Value, only Character and the three display
			// keys.
			json["Character"] = Character;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			Character = SafeDeserialisation.GetValueOrDefault<string>(json, "Character");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	/// <summary>
	/// For Character "Miderel" this gives "upgrade_name_character_miderel". Character must be non-null,
	/// or ToLower throws.
	/// </summary>
	public string GetNameLocalizationKey()
	{
		return "upgrade_name_character_" + Character.ToLower();
	}

	/// <summary>
	/// For Character "Miderel" this gives "upgrade_desc_character_miderel". Character must be non-null.
	/// </summary>
	public string GetDescriptionLocalizationKey()
	{
		return "upgrade_desc_character_" + Character.ToLower();
	}

	}

		/// <summary>
		/// Base type for the trolley part classes: adds an ID string and builds visual localization
		/// keys from NameKey and DescriptionKey.
		/// </summary>
		public class TrolleyPart
			: BasicStoreItem
		{
		public string ID;
		public TrolleyPart()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrolleyPart";
			// ID is written next to the display keys; the subclasses below write the same four
			// keys again along with their own $classname.
			json["ID"] = ID;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			ID = SafeDeserialisation.GetValueOrDefault<string>(json, "ID");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	public virtual string GetDescriptionLocalizationKey()
	{
		// Example: DescriptionKey "Red" gives "upgrade_desc_visual_red". DescriptionKey must be
		// non-null or ToLower throws, and ToLower follows the current culture.
		return "upgrade_desc_visual_" + DescriptionKey.ToLower();
	}

	/// <summary>
	/// Virtual, but TrolleyBody, TrolleyWheels, TrolleyRear and TrolleyAccessory do not override
	/// either key method, so all four share these key formats.
	/// </summary>
	public virtual string GetNameLocalizationKey()
	{
		// Example: NameKey "Chrome" gives "upgrade_name_visual_chrome"; a null NameKey throws.
		return "upgrade_name_visual_" + NameKey.ToLower();
	}

	}

		/// <summary>
		/// Adds no fields to TrolleyPart; only its $classname differs.
		/// </summary>
		public class TrolleyBody
			: TrolleyPart
		{
		public TrolleyBody()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrolleyBody";
			// TrolleyPart.SerialiseMembers already wrote these keys from the same fields, so
			// writing them again leaves the values as they were.
			json["ID"] = ID;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// These fields are filled here and again by TrolleyPart.Deserialise from the same
			// keys, so both passes give the same result.
			ID = SafeDeserialisation.GetValueOrDefault<string>(json, "ID");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as TrolleyBody, with its own $classname.
		/// </summary>
		public class TrolleyWheels
			: TrolleyPart
		{
		public TrolleyWheels()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrolleyWheels";
			json["ID"] = ID;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			ID = SafeDeserialisation.GetValueOrDefault<string>(json, "ID");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as TrolleyBody, with its own $classname.
		/// </summary>
		public class TrolleyRear
			: TrolleyPart
		{
		public TrolleyRear()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrolleyRear";
			json["ID"] = ID;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			ID = SafeDeserialisation.GetValueOrDefault<string>(json, "ID");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Same layout as TrolleyBody, with its own $classname.
		/// </summary>
		public class TrolleyAccessory
			: TrolleyPart
		{
		public TrolleyAccessory()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.TrolleyAccessory";
			json["ID"] = ID;
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			ID = SafeDeserialisation.GetValueOrDefault<string>(json, "ID");
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	}

		/// <summary>
		/// Carries only the three display keys from BasicStoreItem and builds scene localization
		/// keys and a sprite name from them.
		/// </summary>
		public class WorldRewardPackage
			: BasicStoreItem
		{
		public WorldRewardPackage()
		{
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.WorldRewardPackage";
			json["SpriteID"] = SpriteID;
			json["NameKey"] = NameKey;
			json["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
			NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
			DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");
			base.Deserialise(json);
		}

	public string GetDescriptionLocalizationKey()
	{
		// Example: DescriptionKey "Forest" gives "upgrade_desc_enable_scene_forest"; a null
		// DescriptionKey throws. Unlike TrolleyPart's key methods, these are not virtual.
		return "upgrade_desc_enable_scene_" + DescriptionKey.ToLower();
	}

	public string GetNameLocalizationKey()
	{
		// Example: NameKey "Forest" gives "upgrade_name_enable_scene_forest"; because of ToLower,
		// keys that differ only in case map to the same result.
		return "upgrade_name_enable_scene_" + NameKey.ToLower();
	}

	public string GetSpriteName()
	{
		// Unlike the key methods, this keeps SpriteID's case: "Forest" gives "Icon_Forest". A null
		// SpriteID gives just "Icon_", since string concatenation treats null as empty.
		return "Icon_" + SpriteID;
	}

	}



}
