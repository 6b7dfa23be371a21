/*
 * Receipt check for Amazon that sends the raw receipt data along with the nonce inherited from
 * VerifyGenericReceipt. The base constructor creates that nonce before this constructor body
 * stores the receipt.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using UnityEngine;
using Object = System.Object;
using EvneDor;

namespace EvneDor.SimpleIAP.SimpleVerification
{
	public class VerifyAmazonReceipt : VerifyGenericReceipt
	{		
		
		public String ReceiptData;

		
    
	public VerifyAmazonReceipt(String ReceiptData)
	{
		this.ReceiptData = ReceiptData;
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.SimpleIAP.SimpleVerification.VerifyAmazonReceipt";
		json["ReceiptData"] = ReceiptData;
		json["Nonce"] = Nonce;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    ReceiptData = json.GetValueOrDefault<String>("ReceiptData");
        // The received nonce replaces the one generated at construction.
        Nonce = json.GetValueOrDefault<String>("Nonce");
		base.Deserialise(json);
	}	
}}
