// Core of the backend client library: the serialisable base object, requests, replies, sessions and errors.
using System;
using System.Collections;
using System.Collections.Generic;
using EvneDor.MiniJSON;

namespace EvneDor
{
	public class SelnoRelObject
	{
		public SelnoRelObject() {}

		/// <summary>
		/// Overrides call the base first and then add their keys, so the most derived class's
		/// "$classname" is the one left in the dictionary.
		/// </summary>
		protected virtual void SerialiseMembers(Dictionary<String, Object> json) {}

		/// <summary>
		/// Overrides read their own fields and then call the base, the reverse of the order used
		/// when writing.
		/// </summary>
		public virtual void Deserialise(Dictionary<String, Object> json) {}

		public String Serialise()
		{
			// Json.Serialize passes this object through Plain, which calls SerialiseMembers on it
			// and on every nested SelnoRelObject.
			return Json.Serialize(this);
		}

		// Turns nested objects, arrays and dictionaries into plain dictionaries and lists for the JSON writer.
		internal static Object Plain(Object value)
		{
			var obj = value as SelnoRelObject;
			if (obj != null)
			{
				var json = new Dictionary<String, Object>();
				obj.SerialiseMembers(json);
				// The member dictionary replaces the object and falls into the IDictionary branch
				// below, so nested values inside it are converted too.
				value = json;
			}
			var map = value as IDictionary;
			if (map != null)
			{
				var result = new Dictionary<String, Object>();
				foreach (DictionaryEntry entry in map)
					result[entry.Key.ToString()] = Plain(entry.Value);
				return result;
			}
			// Strings are enumerable as characters, so they are excluded here to stay strings.
			if (value is IEnumerable && !(value is String))
			{
				var list = new List<Object>();
				foreach (var item in (IEnumerable)value)
					list.Add(Plain(item));
				return list;
			}
			// Numbers, bools, strings and null are passed to the JSON writer unchanged.
			return value;
		}
	}

	public class SelnoRelRequest : SelnoRelObject
	{
		/// <summary>
		/// BasicSelnoRelter calls this with the request once the reply has been applied; a null
		/// callback is skipped.
		/// </summary>
		public Action<SelnoRelRequest> selnorelRequestCompleteCallback;
		/// <summary>
		/// BasicSelnoRelter clears this and the response before sending, then sets at most one of
		/// them from the reply.
		/// </summary>
		public SelnoRelError selnorelError;
		public SelnoRelResponse selnorelResponse;
	}

	public class SelnoRelResponse : SelnoRelObject {}

	public class VoidResponse : SelnoRelResponse
	{
		protected override void SerialiseMembers(Dictionary<String, Object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.VoidResponse";
		}
	}

	public class SelnoRelSession : SelnoRelResponse
	{
		public String SessionId;
		public String SessionHandler;

		protected override void SerialiseMembers(Dictionary<String, Object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.SelnoRelSession";
			json["SessionId"] = SessionId;
			json["SessionHandler"] = SessionHandler;
		}

		public override void Deserialise(Dictionary<String, Object> json)
		{
			SessionId = json.GetValueOrDefault<String>("SessionId");
			SessionHandler = json.GetValueOrDefault<String>("SessionHandler");
			base.Deserialise(json);
		}
	}

	public class SelnoRelError : SelnoRelObject
	{
		public String message;

		protected override void SerialiseMembers(Dictionary<String, Object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.SelnoRelError";
			json["message"] = message;
		}

		public override void Deserialise(Dictionary<String, Object> json)
		{
			message = json.GetValueOrDefault<String>("message");
			base.Deserialise(json);
		}
	}

	public class SessionAuthenticationError : SelnoRelError
	{
		protected override void SerialiseMembers(Dictionary<String, Object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.SessionAuthenticationError";
		}
	}

	// Made by the relter, never sent by the server.
	public class SelnorelNetworkAccessError : SelnoRelError
	{
		protected override void SerialiseMembers(Dictionary<String, Object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = "EvneDor.SelnorelNetworkAccessError";
		}
	}
}
