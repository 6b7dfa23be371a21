// Base of the bulletin types: the fields every bulletin carries.
using System.Collections.Generic;

namespace EvneDor.Bulletin.Core
{
	/// <summary>
	/// Serialised as "$classname" plus the three fields below; EvneDorTools.ConvertObject reads
	/// that key back to choose the type to build.
	/// </summary>
	public class Bulletin : SelnoRelObject
	{
		public long UniqueIdentifier;
		public string Identifier;
		public int Priority;

		public Bulletin() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			// Written after the base call, so a subclass that calls this method and then sets its
			// own "$classname" replaces this value.
			json["$classname"] = ("EvneDor.Bulletin.Core.Bulletin");
			json ["UniqueIdentifier"] = UniqueIdentifier;
			json ["Identifier"] = Identifier;
			json ["Priority"] = Priority;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.UniqueIdentifier = json.GetValueOrDefault<long>("UniqueIdentifier");
			this.Identifier = json.GetValueOrDefault<string>("Identifier");
			// Whole JSON numbers arrive as long, so the value is read as long and narrowed to int;
			// a missing or unconvertible value gives 0.
			this.Priority = (int)json.GetValueOrDefault<long>("Priority");
			base.Deserialise (json);
		}
	}
}
