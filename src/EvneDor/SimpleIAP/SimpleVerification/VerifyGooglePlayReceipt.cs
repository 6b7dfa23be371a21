/*
 * Receipt check for Google Play that sends receipt data with the inherited nonce. Like the other
 * store types, it writes Nonce after the base has already written it, and reads it before the base
 * does.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

namespace EvneDor.SimpleIAP.SimpleVerification
{
	public class VerifyGooglePlayReceipt : VerifyGenericReceipt
	{		
		public String ReceiptData;
		
	public VerifyGooglePlayReceipt(String ReceiptData)
	{
		// The base constructor has already set the nonce when this body runs.
		this.ReceiptData = ReceiptData;
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.SimpleIAP.SimpleVerification.VerifyGooglePlayReceipt";
		json["ReceiptData"] = ReceiptData;
		json["Nonce"] = Nonce;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    ReceiptData = json.GetValueOrDefault<String>("ReceiptData");
        Nonce = json.GetValueOrDefault<String>("Nonce");
		base.Deserialise(json);
	}	
}}
