// Stands in for the social network SDK (Facebook) behind SocialManager: initialise, log in and out,
// the user and their friends with their pictures, wall posts and app requests. The accounts come from
// accounts.txt beside this file (copied to the build output): the first is the user who logs in, the
// others their friends. Pictures are blank textures. Posts and requests are kept in lists, as sent.
// Calls answer at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SignIn
{
	public sealed class Account
	{
		public readonly string id, firstName, lastName;
		public readonly Texture2D picture;

		public Account(string id, string firstName, string lastName)
		{
			this.id = id;
			this.firstName = firstName;
			this.lastName = lastName;
			picture = new Texture2D(50, 50) { name = "picture of " + id };
		}
	}

	/// <summary>A request sent to friends, as the network keeps it.</summary>
	public sealed class Request
	{
		public readonly string from, message;
		public readonly List<string> to;
		public Request(string from, string message, List<string> to) { this.from = from; this.message = message; this.to = to; }
	}

	public static class SignInService
	{
		static readonly string AccountsFile = Path.Combine(AppContext.BaseDirectory, "SignIn", "accounts.txt");

		static SignInService() { Host.Resetting += Reset; }

		public static bool IsInitialized { get; private set; }
		/// <summary>The logged-in user, or null.</summary>
		public static Account User { get; private set; }
		public static readonly List<string> Posts = new List<string>();
		public static readonly List<Request> Requests = new List<Request>();

		/// <summary>Logs out and forgets the posts and requests (the tests' reset).</summary>
		public static void Reset()
		{
			IsInitialized = false;
			User = null;
			Posts.Clear();
			Requests.Clear();
		}

		public static void Init(Action onDone)
		{
			IsInitialized = true;
			if (onDone != null) onDone();
		}

		static List<Account> Accounts()
		{
			if (!File.Exists(AccountsFile)) return new List<Account>();
			return File.ReadAllLines(AccountsFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split('\t')).Where(f => f.Length >= 3).Select(f => new Account(f[0].Trim(), f[1].Trim(), f[2].Trim())).ToList();
		}

		public static void Login(Action<Account> onSuccess, Action<string> onFail)
		{
			if (!IsInitialized) { onFail("the SDK is not initialised"); return; }
			Account user = Accounts().FirstOrDefault();
			if (user == null) { onFail("no account on this device"); return; }
			User = user;
			onSuccess(user);
		}

		public static void Logout() { User = null; }

		public static void GetFriends(Action<List<Account>> onSuccess, Action<string> onFail)
		{
			if (User == null) { onFail("not logged in"); return; }
			onSuccess(Accounts().Skip(1).ToList());
		}

		public static void Publish(string message, Action onSuccess, Action<string> onFail)
		{
			if (User == null) { onFail("not logged in"); return; }
			Posts.Add(User.id + ": " + message);
			onSuccess();
		}

		/// <summary>Sends the request to every friend (the user picks all of them in the dialog); gives who got it.</summary>
		public static void SendRequest(string message, Action<List<string>> onSuccess, Action<string> onFail)
		{
			if (User == null) { onFail("not logged in"); return; }
			List<string> to = Accounts().Skip(1).Select(a => a.id).ToList();
			Requests.Add(new Request(User.id, message, to));
			onSuccess(to);
		}
	}
}
