/*
 * Server reply to a receipt check. VerifyGenericReceipt hashes ResponseData and tests it for a
 * confirmation prefix, and it decodes Signature from Base64 and compares it with that hash.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.SimpleIAP.SimpleVerification
{
	public class VerifyReceiptResponse : SelnoRelResponse
	{		
		
		public String ResponseData;

	
		public String Signature;

	public VerifyReceiptResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.SimpleIAP.SimpleVerification.VerifyReceiptResponse";
		json["ResponseData"] = ResponseData;
		json["Signature"] = Signature;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    ResponseData = json.GetValueOrDefault<String>("ResponseData");
        Signature = json.GetValueOrDefault<String>("Signature");
		base.Deserialise(json);
	}	
}}
