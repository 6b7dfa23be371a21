/*
 * Signs in without a social network by sending a user id and a username. Unlike most requests
 * here, both values are given to its constructor.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.NonSocialNetwork.SignIn
{
	public class ConnectNonSocial : SelnoRelRequest
	{
		
		public String UserId;

	
		public String Username;

	/// <summary>
	/// No parameterless constructor is declared, so both values must be supplied when it is
	/// created.
	/// </summary>
	public ConnectNonSocial(String lUserId, String lUserName)
	{
		UserId = lUserId;
		Username = lUserName;
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.NonSocialNetwork.SignIn.ConnectNonSocial";
		json["UserId"] = UserId;
		json["Username"] = Username;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    UserId = json.GetValueOrDefault<String>("UserId");
        Username = json.GetValueOrDefault<String>("Username");
		base.Deserialise(json);
	}	
}}
