// Stand-in for the Facebook SDK's sign-in and share. Init works; log-in and share answer with an
// error unless a test's own call sets their results (FB.loginResult, FB.shareResult).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }

	public class Result : ILoginResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
	}

	public static class FB
	{
		public static Result loginResult, shareResult;
		static readonly Result unavailable = new Result { Error = "sign-in service unavailable" };

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init() { IsInitialized = true; }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// No sign-in dialog: the callback runs at once, with loginResult or else an error
			// result, while the SDK answers later.
			Result r = loginResult ?? unavailable;
			IsLoggedIn = string.IsNullOrEmpty(r.Error) && !r.Cancelled;
			callback(r);
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			callback(shareResult ?? unavailable);
		}

		public static void LogOut() { IsLoggedIn = false; }

		public static void Reset() { IsInitialized = IsLoggedIn = false; loginResult = shareResult = null; }
	}
}
