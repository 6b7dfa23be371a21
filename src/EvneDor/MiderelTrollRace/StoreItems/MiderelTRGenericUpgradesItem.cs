/*
 * Store upgrade items: LeveledUpgrade adds a level to the inherited value, sprite id, and name and
 * description keys, AllUpgrades adds nothing, and six upgrades derive from LeveledUpgrade. Every
 * class calls its base SerialiseMembers first, then overwrites "$classname" with its own full name
 * and writes the same keys again, so the most-derived name ends up in the dictionary. Reading sets
 * the fields and then calls the base Deserialise, which for the six subclasses reads the same keys
 * once more through LeveledUpgrade. A new subclass needs its own overrides, or it is written under
 * its parent's class name.
 */
using System.Collections.Generic;

namespace EvneDor.MiderelTrollRace.StoreItems
{
	/// <summary>
	/// Upgrade with an integer Level on top of the inherited fields; Value is a double, while Level
	/// is an int.
	/// </summary>
	public class LeveledUpgrade : GenericUpgradesItem
	{
		public int Level;

		public LeveledUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.LeveledUpgrade");
			json ["Level"] = Level;
			// Value, SpriteID, NameKey and DescriptionKey are inherited, and they are written
			// again here after the base call.
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Level is read as long and narrowed to int; in the default unchecked context
			// 2147483648 becomes -2147483648.
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Item with no fields of its own; only "$classname" tells it apart from the generic base.
	/// </summary>
	public class AllUpgrades : GenericUpgradesItem
	{
		public AllUpgrades() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.AllUpgrades");
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}

	}

	/// <summary>
	/// Writes the same five keys as LeveledUpgrade; base.SerialiseMembers has already written them,
	/// so these lines store equal values and only the class name changes.
	/// </summary>
	public class SurfboardUpgrade : StoreItems.LeveledUpgrade
	{
		public SurfboardUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		/// <summary>
		/// Reads the five keys, then LeveledUpgrade.Deserialise reads them again before calling its
		/// own base, so the fields end with the same values.
		/// </summary>
		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Identical to SurfboardUpgrade apart from the class-name string, so a change to a shared
	/// field has to be made in each of these classes.
	/// </summary>
	public class JumpWheelsUpgrade : StoreItems.LeveledUpgrade
	{
		public JumpWheelsUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.JumpWheelsUpgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Same shape again; the "$classname" string is the class's own namespace-qualified name, as in
	/// the other subclasses.
	/// </summary>
	public class McTrollT1Upgrade : StoreItems.LeveledUpgrade
	{
		public McTrollT1Upgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.McTrollT1Upgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Like the other subclasses, Level here goes through the same long-to-int narrowing on read.
	/// </summary>
	public class TrollCopterUpgrade : StoreItems.LeveledUpgrade
	{
		public TrollCopterUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Another copy of the LeveledUpgrade pattern, differing only in the class name it writes.
	/// </summary>
	public class GoldMagnetUpgrade : StoreItems.LeveledUpgrade
	{
		public GoldMagnetUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.GoldMagnetUpgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Last of the six LeveledUpgrade subclasses; like the rest, it repeats the five keys with only
	/// the class name changed.
	/// </summary>
	public class TrollJuiceUpgrade : StoreItems.LeveledUpgrade
	{
		public TrollJuiceUpgrade() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.MiderelTrollRace.StoreItems.TrollJuiceUpgrade");
			json ["Level"] = Level;
			json ["Value"] = Value;
			json ["SpriteID"] = SpriteID;
			json ["NameKey"] = NameKey;
			json ["DescriptionKey"] = DescriptionKey;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.Level = (int)json.GetValueOrDefault<long>("Level");
			this.Value = json.GetValueOrDefault<double>("Value");
			this.SpriteID = json.GetValueOrDefault<string>("SpriteID");
			this.NameKey = json.GetValueOrDefault<string>("NameKey");
			this.DescriptionKey = json.GetValueOrDefault<string>("DescriptionKey");
			base.Deserialise (json);
		}
	}

}
