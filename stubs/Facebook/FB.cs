// Stand-in for the Facebook SDK: sign-in of the local player, feed, requests, and an in-memory Graph API scores service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET, POST, DELETE }

	public class FBResult
	{
		public string Text { get; }
		public string Error { get; }

		internal FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}
	}

	public static class FB
	{
		static readonly Dictionary<string, int> _scores = new Dictionary<string, int>();
		static string _user;

		public static bool IsLoggedIn => _user != null;

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) => onInitComplete();

		/// <summary>Stands in for the sign-in dialog: signs in the host's player.</summary>
		public static void Login(string scope, FacebookDelegate callback)
		{
			_user = Host.FacebookName;
			callback(new FBResult("{\"access_token\":\"local\"}"));
		}

		public static void Logout() => _user = null;

		/// <summary>
		/// Unlike the SDK, which sends the query to the Graph API, this stub answers only score
		/// reads and writes from an in-memory table and reports an error for any other query.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
		{
			if (!IsLoggedIn)
			{
				callback(new FBResult(null, "not signed in"));
				return;
			}
			if (method == HttpMethod.POST && query.StartsWith("/me/scores"))
			{
				_scores[_user] = int.Parse(formData["score"]);
				callback(new FBResult("{\"success\":true}"));
			}
			else if (method == HttpMethod.GET && query.StartsWith("/me/scores"))
				callback(Scores(_scores.Where(s => s.Key == _user)));
			else if (method == HttpMethod.GET && query.StartsWith("/app/scores"))
				callback(Scores(_scores.OrderByDescending(s => s.Value)));
			else
				callback(new FBResult(null, "unknown query " + query));
		}

		static FBResult Scores(IEnumerable<KeyValuePair<string, int>> scores)
			=> new FBResult(JsonSerializer.Serialize(new { data = scores.Select(s => new { score = s.Value, user = new { name = s.Key } }) }));

		/// <summary>
		/// No dialog opens and nothing is posted; the stub prints linkName and reports success.
		/// </summary>
		public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
			string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
		{
			Console.WriteLine("[Facebook] shared on the timeline: " + linkName);
			callback(new FBResult("{\"id\":\"post\"}"));
		}

		public static void AppRequest(string message, string actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
		{
			Console.WriteLine("[Facebook] invitation sent: " + message);
			callback(new FBResult("{\"request\":\"invite\"}"));
		}
	}
}
