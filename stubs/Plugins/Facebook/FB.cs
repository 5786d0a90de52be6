// Stand-in for the Facebook SDK (FB, FBResult): sign-in refuses, so nobody is ever logged in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	public static bool IsLoggedIn { get { return false; } }

	/// <summary>
	/// No dialog opens and nobody signs in: the callback always gets an error, unlike the SDK.
	/// </summary>
	public static void Login(string scope, Facebook.FacebookDelegate callback)
	{
		Debug.Log("Facebook: sign-in refused");
		if (callback != null)
			callback(new FBResult("", "Sign-in refused"));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("Facebook: feed refused, not logged in");
		if (callback != null)
			callback(new FBResult("", "Not logged in"));
	}
}
