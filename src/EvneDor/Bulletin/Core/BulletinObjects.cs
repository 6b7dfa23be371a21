/*
 * Bulletin types, and the requests and response that fetch bulletins or mark them as read, each
 * turning itself into a string-keyed dictionary and back. Writing goes base-first through
 * SerialiseMembers, and each level then stamps its own full class name under "$classname", so the
 * most-derived class's name is the one left in the dictionary. Reading runs the other way round:
 * each Deserialise fills its own fields from their keys and only then hands the same dictionary to
 * the base class. ReceiptBulletin nests another bulletin, and GetActiveBulletinsResponse carries
 * an array of them.
 */
using System.Collections.Generic;

namespace EvneDor.Bulletin.Core
{
	/// <summary>
	/// Bulletin addressed from one user to another, with a flag asking for a receipt and a send
	/// time kept as a raw long.
	/// </summary>
	public class UserBulletin : Bulletin
	{
		public string TargetUserIdentifier;
		public string SourceUserIdentifier;
		public bool RequestedReceipt;
		public long SentTimestamp;

		public UserBulletin() {}

		/// <summary>
		/// Calls the base first so its entries exist, then overwrites "$classname" and writes its
		/// own fields along with the inherited UniqueIdentifier, Identifier and Priority.
		/// </summary>
		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.UserBulletin");
			json ["TargetUserIdentifier"] = TargetUserIdentifier;
			json ["SourceUserIdentifier"] = SourceUserIdentifier;
			json ["RequestedReceipt"] = RequestedReceipt;
			json ["SentTimestamp"] = SentTimestamp;
			json ["UniqueIdentifier"] = UniqueIdentifier;
			json ["Identifier"] = Identifier;
			json ["Priority"] = Priority;
		}

		/// <summary>
		/// Fields are read from the same keys SerialiseMembers writes; the base call comes last, so
		/// anything the base sets from these keys ends up as the final value.
		/// </summary>
		public override void Deserialise(Dictionary<string, object> json)
		{
			this.TargetUserIdentifier = json.GetValueOrDefault<string>("TargetUserIdentifier");
			this.SourceUserIdentifier = json.GetValueOrDefault<string>("SourceUserIdentifier");
			this.RequestedReceipt = json.GetValueOrDefault<bool>("RequestedReceipt");
			this.SentTimestamp = json.GetValueOrDefault<long>("SentTimestamp");
			this.UniqueIdentifier = json.GetValueOrDefault<long>("UniqueIdentifier");
			this.Identifier = json.GetValueOrDefault<string>("Identifier");
			// Integers are read as long and narrowed; in C#'s default unchecked context a stored
			// Priority of 4294967297 becomes 1.
			this.Priority = (int)json.GetValueOrDefault<long>("Priority");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Receipt for a user bulletin: it inherits the sender, target and send time, and adds when it
	/// was received and the bulletin it answers.
	/// </summary>
	public class ReceiptBulletin : UserBulletin
	{
		public long ReceivedTimestamp;
		public Core.Bulletin OriginalBulletin;

		public ReceiptBulletin() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.ReceiptBulletin");
			json ["ReceivedTimestamp"] = ReceivedTimestamp;
			// The nested bulletin is stored as the object itself rather than as a nested
			// dictionary, while Deserialise reads a dictionary back from this key.
			json ["OriginalBulletin"] = OriginalBulletin;
			json ["TargetUserIdentifier"] = TargetUserIdentifier;
			json ["SourceUserIdentifier"] = SourceUserIdentifier;
			json ["RequestedReceipt"] = RequestedReceipt;
			json ["SentTimestamp"] = SentTimestamp;
			json ["UniqueIdentifier"] = UniqueIdentifier;
			json ["Identifier"] = Identifier;
			json ["Priority"] = Priority;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.ReceivedTimestamp = json.GetValueOrDefault<long>("ReceivedTimestamp");
			// The nested dictionary is converted through EvneDorTools and then cast. A
			// result that is not a Bulletin throws InvalidCastException, while a null result stays
			// null.
			this.OriginalBulletin = (Bulletin)EvneDorTools.ConvertObject(json.GetValueOrDefault<Dictionary<string, object>>("OriginalBulletin"));
			this.TargetUserIdentifier = json.GetValueOrDefault<string>("TargetUserIdentifier");
			this.SourceUserIdentifier = json.GetValueOrDefault<string>("SourceUserIdentifier");
			this.RequestedReceipt = json.GetValueOrDefault<bool>("RequestedReceipt");
			this.SentTimestamp = json.GetValueOrDefault<long>("SentTimestamp");
			this.UniqueIdentifier = json.GetValueOrDefault<long>("UniqueIdentifier");
			this.Identifier = json.GetValueOrDefault<string>("Identifier");
			this.Priority = (int)json.GetValueOrDefault<long>("Priority");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Bulletin for everyone, bounded by a start and an end timestamp kept as raw longs; neither
	/// bound is compared with the other here.
	/// </summary>
	public class GlobalBulletin : Bulletin
	{
		public long StartTimestamp;
		public long EndTimestamp;

		public GlobalBulletin() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.GlobalBulletin");
			json ["StartTimestamp"] = StartTimestamp;
			json ["EndTimestamp"] = EndTimestamp;
			json ["UniqueIdentifier"] = UniqueIdentifier;
			json ["Identifier"] = Identifier;
			json ["Priority"] = Priority;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.StartTimestamp = json.GetValueOrDefault<long>("StartTimestamp");
			this.EndTimestamp = json.GetValueOrDefault<long>("EndTimestamp");
			this.UniqueIdentifier = json.GetValueOrDefault<long>("UniqueIdentifier");
			this.Identifier = json.GetValueOrDefault<string>("Identifier");
			this.Priority = (int)json.GetValueOrDefault<long>("Priority");
			base.Deserialise (json);
		}
	}

	/// <summary>
	/// Request for the active bulletins; the two offsets travel as plain longs under their own
	/// keys.
	/// </summary>
	public class GetActiveBulletins : EvneDor.SelnoRelRequest 
	{
		public long DebugTimeOffset;
		public long LocalTimeOffset;

		public GetActiveBulletins() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.GetActiveBulletins");
			json ["DebugTimeOffset"] = DebugTimeOffset;
			json ["LocalTimeOffset"] = LocalTimeOffset;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.DebugTimeOffset = json.GetValueOrDefault<long>("DebugTimeOffset");
			this.LocalTimeOffset = json.GetValueOrDefault<long>("LocalTimeOffset");
			base.Deserialise (json);
		}

	}

	/// <summary>
	/// Request naming a debug document; only the name is written beside the base request fields.
	/// </summary>
	public class GetDebugBulletins : EvneDor.SelnoRelRequest 
	{
		public string DebugDocumentName;

		public GetDebugBulletins() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.GetDebugBulletins");
			json ["DebugDocumentName"] = DebugDocumentName;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.DebugDocumentName = json.GetValueOrDefault<string>("DebugDocumentName");
			base.Deserialise (json);
		}

	}

	/// <summary>
	/// Request that marks bulletins as read, either by the older numeric ids or by string ids.
	/// </summary>
	public class MarkBulletinsAsRead : EvneDor.SelnoRelRequest 
	{
		/// <summary>
		/// Still written and read beside Identifiers, so a payload carrying either key keeps it
		/// across a round trip.
		/// </summary>
		[System.Obsolete]
		public long[] UniqueIdentifiers;
		public string[] Identifiers;

		public MarkBulletinsAsRead() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.MarkBulletinsAsRead");
			json ["UniqueIdentifiers"] = UniqueIdentifiers;
			json ["Identifiers"] = Identifiers;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Each list is first made into an object array and then converted element by element
			// to long or to string.
			this.UniqueIdentifiers = EvneDorTools.ConvertArray<long>(SafeDeserialisation.SafelyToArray<object>(json.GetValueOrDefault<List<object>>("UniqueIdentifiers")));
			this.Identifiers = EvneDorTools.ConvertArray<string>(SafeDeserialisation.SafelyToArray<object>(json.GetValueOrDefault<List<object>>("Identifiers")));
			base.Deserialise (json);
		}

	}

	public class GetActiveBulletinsResponse : EvneDor.SelnoRelResponse
	{
		public Bulletin[] Bulletins;

		public GetActiveBulletinsResponse() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Bulletin.Core.GetActiveBulletinsResponse");
			// The array is stored as-is, so its elements are bulletin objects rather than
			// dictionaries.
			json ["Bulletins"] = Bulletins;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Each element is converted through EvneDorTools. The array holds whatever
			// subclasses the payload names, so it can contain user, receipt and global bulletins
			// mixed together.
			this.Bulletins = EvneDorTools.ConvertArray<Bulletin>(SafeDeserialisation.SafelyToArray<object>(json.GetValueOrDefault<List<object>>("Bulletins")));
			base.Deserialise (json);
		}


	}

}
