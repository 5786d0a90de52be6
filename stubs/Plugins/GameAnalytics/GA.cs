// Stand-in for the GameAnalytics SDK (GA.API): keeps each event in a list and prints it.
using System.Collections.Generic;
using UnityEngine;

namespace GA
{
	public static class API
	{
		public static List<string> Events = new List<string>();
		public static GA_Design Design = new GA_Design();
		public static GA_Business Business = new GA_Business();

		/// <summary>
		/// Nothing is sent anywhere, unlike GameAnalytics, which submits events to its service.
		/// </summary>
		internal static void Add(string line)
		{
			Events.Add(line);
			Debug.Log("GA " + line);
		}
	}

	public class GA_Design
	{
		public void NewEvent(string eventName)
		{
			API.Add("Design " + eventName);
		}

		public void NewEvent(string eventName, float eventValue, Vector3 trackPosition)
		{
			API.Add("Design " + eventName + " " + eventValue + " " + trackPosition);
		}
	}

	public class GA_Business
	{
		public void NewEvent(string eventName, string currency, int amount)
		{
			API.Add("Business " + eventName + " " + currency + " " + amount);
		}
	}
}
