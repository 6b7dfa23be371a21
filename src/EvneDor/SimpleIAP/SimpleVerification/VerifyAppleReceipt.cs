/*
 * Receipt check for Apple that sends the receipt string with the inherited nonce. The signing and
 * validity checks come from VerifyGenericReceipt once a reply is attached.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace EvneDor.SimpleIAP.SimpleVerification
{
	public class VerifyAppleReceipt : VerifyGenericReceipt
	{		
		
		public String Receipt;

	public VerifyAppleReceipt(String Receipt)
	{
		this.Receipt = Receipt;
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.SimpleIAP.SimpleVerification.VerifyAppleReceipt";
		// This type writes its receipt under "Receipt", while the other store types use
		// "ReceiptData", so readers must use the matching key.
		json["Receipt"] = Receipt;
		json["Nonce"] = Nonce;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    Receipt = json.GetValueOrDefault<String>("Receipt");
        Nonce = json.GetValueOrDefault<String>("Nonce");
		base.Deserialise(json);
	}	
}}
