// Stands in for the Facebook SDK's results: what a log-in or a Graph API call answers, handed to
// the caller's delegate.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST
	}

	public interface IResult
	{
		/// <summary>
		/// Null when the call succeeded.
		/// </summary>
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	internal sealed class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public Result()
		{
			ResultDictionary = new Dictionary<string, object>();
		}
	}
}
