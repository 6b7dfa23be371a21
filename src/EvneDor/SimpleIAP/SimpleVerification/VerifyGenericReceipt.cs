/*
 * Base for store receipt checks. The constructor fills Nonce with 64 random digits and letters,
 * and the nonce goes out with the request. Once a VerifyReceiptResponse is attached, three
 * nullable properties judge it. HasSigningError hashes the reply data, the nonce and a constant
 * with SHA-1 and compares the result with the Base64-decoded signature. IsConfirmed checks for a
 * fixed prefix, and IsConfirmedAndProperlySigned needs both checks to pass. All three return null
 * while no response is stored.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Object = System.Object;
using EvneDor;

namespace EvneDor.SimpleIAP.SimpleVerification
{
	public class VerifyGenericReceipt : SelnoRelRequest
	{
		public String Nonce;

		
		private const String PUBLIC_SECRET = "YOUR_PUBLIC_SECRET";

		private static readonly RandomNumberGenerator NonceRandom = new RNGCryptoServiceProvider();
    
    	public VerifyGenericReceipt()
		{
			Nonce = GenerateNonce();
		}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.SimpleIAP.SimpleVerification.VerifyGenericReceipt";
		json["Nonce"] = Nonce;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    Nonce = json.GetValueOrDefault<String>("Nonce");
		base.Deserialise(json);
	}	
	
	private static Int32 SecureRange(Int32 min, Int32 max)
	{
		Byte[] buffer = new Byte[4];
		NonceRandom.GetBytes(buffer);
		UInt32 value = BitConverter.ToUInt32(buffer, 0);
		// Example: SecureRange('0', '9' + 1) spans 10 values, so the result is '0' plus the random
		// UInt32 modulo 10, which is a digit. If max equals min, the modulus is zero and this
		// throws DivideByZeroException.
		return min + (Int32)(value % (UInt32)(max - min));
	}
	
	private String GenerateNonce()
	{
		String newNonce = String.Empty;
		
		for (Int32 i = 0; i < 64; i++)
		{
			// S is 0, 1 or 2, and it chooses a digit, an upper-case letter or a lower-case letter
			// for this position.
			Int32 S = SecureRange(0, 3);

			if (S == 0)
				newNonce += (Char)SecureRange('0', '9' + 1);

			else
			if (S == 1)
				newNonce += (Char)SecureRange('A', 'Z' + 1);

			else
				newNonce += (Char)SecureRange('a', 'z' + 1);
		}

		return newNonce;
	}
	
	public Boolean? HasSigningError
	{
		get
		{
			if (selnorelResponse == null)
				return null;
			
			// An explicit cast, so a stored response of any other type throws
			// InvalidCastException.
			VerifyReceiptResponse resp = (VerifyReceiptResponse)selnorelResponse;
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

			String hashed = Encoding.UTF8.GetString(sha1.ComputeHash(Encoding.UTF8.GetBytes(
					resp.ResponseData +
					Nonce +
					PUBLIC_SECRET
				))
			);
																								
			String sad = Encoding.UTF8.GetString(Convert.FromBase64String(resp.Signature));
				
			return (sad != hashed);
		}
	}
	
	public Boolean? IsConfirmed
	{
		get
		{
			if (selnorelResponse == null)
				return null;
			
			VerifyReceiptResponse resp = (VerifyReceiptResponse)selnorelResponse;

			// Leading whitespace is trimmed before the prefix test.
			return resp.ResponseData.Trim().StartsWith("IAPVALID");
		}
	}
	
	public Boolean? IsConfirmedAndProperlySigned
	{
		get
		{
			if (selnorelResponse == null)
				return null;

			return (IsConfirmed == true && HasSigningError == false);
		}
	}
}}
