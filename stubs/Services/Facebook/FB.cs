// Stands in for the Facebook SDK's FB: starting it, logging in and out, and the Graph API calls.
// There is no network: log-in succeeds at once as the local user, and the graph keeps each user's
// posted score (POST /me/scores) so that it can be read back (GET /me/scores).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		private const string localUserId = "local";

		/// <summary>
		/// The logged-in user's id, or null. The stand-in keeps no access token between runs.
		/// </summary>
		private static string userId = null;

		/// <summary>
		/// The graph's scores, by user id.
		/// </summary>
		private static Dictionary<string, long> scores = new Dictionary<string, long>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return userId != null; }
		}

		public static void Init()
		{
			IsInitialized = true;
			userId = null;
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			userId = localUserId;

			var result = new Result();
			result.ResultDictionary["user_id"] = userId;
			result.ResultDictionary["permissions"] = string.Join(",", permissions);

			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			userId = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			var result = new Result();

			if (!IsLoggedIn)
				result.Error = "An active access token must be used to query information about the current user.";
			else if (query.Trim('/') != "me/scores")
				result.Error = "Unsupported request: " + method + " " + query;
			else if (method == HttpMethod.POST)
			{
				scores[userId] = long.Parse(formData["score"]);
				result.ResultDictionary["success"] = true;
			}
			else
			{
				var data = new List<object>();

				if (scores.ContainsKey(userId))
					data.Add(new Dictionary<string, object>() { { "score", scores[userId] }, { "user", new Dictionary<string, object>() { { "id", userId } } } });

				result.ResultDictionary["data"] = data;
			}

			if (callback != null)
				callback(result);
		}
	}
}
