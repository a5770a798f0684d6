// Stands in for the game-server client library's connection (ServerNamespace): each call is a
// coroutine that waits one frame, as for the answer of a server, then calls back. Behind it stands a
// local server with no network: one in-memory store per environment holding the players' saved games,
// help requests, help given and the refund codes used, started with the players listed in
// players.txt and the help requests waiting in help-requests.txt. The refund codes come from
// refund-codes.txt and the downloadable content from the DLC catalogue folder, all beside this file
// (copied to the build output).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using S = Server;

namespace ServerNamespace.Server
{
	public sealed class Connection
	{
		sealed class SavedGame
		{
			public int level;
			public string header, publicData, privateData;
			public uint dateLastSaved;
		}

		sealed class RefundCode
		{
			public bool infinite;
			public byte resourceType;
			public string value;
		}

		/// <summary>What one environment's server holds.</summary>
		sealed class Store
		{
			public readonly Dictionary<string, SavedGame> games = new Dictionary<string, SavedGame>();
			// Per player: the requests waiting for them (requester → request data), and the help they got (helper → data).
			public readonly Dictionary<string, Dictionary<string, string>> requests = new Dictionary<string, Dictionary<string, string>>();
			public readonly Dictionary<string, Dictionary<string, string>> help = new Dictionary<string, Dictionary<string, string>>();
			public readonly HashSet<string> usedCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		}

		readonly Dictionary<S.ServersEnvironment, Store> stores = new Dictionary<S.ServersEnvironment, Store>();

		static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "ServerNamespace");

		public S.ServersEnvironment Environment { get; set; }

		/// <summary>The app version the client sends; downloadable content is named after it ("1.0.0.n").</summary>
		public string Version { get { return "1.0.0"; } }

		public Connection() { UnityEngine.Host.Resetting += Reset; }

		/// <summary>Forgets every store and goes back to Production, as a server started afresh (with each new run of the host).</summary>
		public void Reset()
		{
			stores.Clear();
			Environment = S.ServersEnvironment.Production;
		}

		Store Current
		{
			get
			{
				Store store;
				if (!stores.TryGetValue(Environment, out store))
				{
					stores[Environment] = store = new Store();
					// players.txt: id, level, header, public data, private data; tab-separated.
					foreach (string[] f in Table("players.txt").Where(f => f.Length >= 5))
						store.games[f[0]] = new SavedGame { level = int.Parse(f[1], CultureInfo.InvariantCulture), header = f[2], publicData = f[3], privateData = f[4] };
					// help-requests.txt: requester, the player asked, request data; tab-separated.
					foreach (string[] f in Table("help-requests.txt").Where(f => f.Length >= 3))
						Of(store.requests, f[1])[f[0]] = f[2];
				}
				return store;
			}
		}

		static IEnumerable<string[]> Table(string file)
		{
			string path = Path.Combine(DataFolder, file);
			if (!File.Exists(path)) return new string[0][];
			return File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t').Select(x => x.Trim()).ToArray());
		}

		static Dictionary<string, string> Of(Dictionary<string, Dictionary<string, string>> lists, string playerID)
		{
			Dictionary<string, string> list;
			if (!lists.TryGetValue(playerID ?? "", out list)) lists[playerID ?? ""] = list = new Dictionary<string, string>();
			return list;
		}

		/// <summary>CRC32 (IEEE) and MD5 of the UTF-8 bytes, as the client computes them to check what it sends.</summary>
		public IEnumerator TestCRC32andMD5(string data, Action<string> onResult)
		{
			yield return null;
			byte[] bytes = Encoding.UTF8.GetBytes(data ?? "");
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			string md5 = string.Concat(MD5.HashData(bytes).Select(b => b.ToString("x2")));
			onResult("CRC32: " + (~crc).ToString("x8") + "\nMD5: " + md5);
		}

		/// <summary>Keeps the player's game (checkData, the client's own check of what it sends, is not needed locally).</summary>
		public IEnumerator SaveGameData(string playerID, int level, string header, string publicData, string privateData, bool checkData, Action<bool> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			Current.games[playerID ?? ""] = new SavedGame { level = level, header = header, publicData = publicData, privateData = privateData, dateLastSaved = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			onSuccess(true);
		}

		public IEnumerator GetGameData(string playerID, S.DataSegments segment, bool checkData, S.GameDataCallback onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			SavedGame game;
			if (!Current.games.TryGetValue(playerID ?? "", out game))
			{
				onStatus(S.ConnectionStatus.Success, S.TransactionStatus.NotFound, "GetGameData: no game saved for " + playerID);
				yield break;
			}
			onSuccess(segment == S.DataSegments.HeaderData ? game.header : segment == S.DataSegments.PublicData ? game.publicData : game.privateData, game.dateLastSaved);
		}

		/// <summary>The public data of each of these players that has a saved game; the others are left out.</summary>
		public IEnumerator GetFriends(string playerID, string[] friendIDs, Action<Dictionary<string, string>> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			Dictionary<string, string> friends = new Dictionary<string, string>();
			SavedGame game;
			foreach (string id in friendIDs ?? new string[0])
				if (id != null && Current.games.TryGetValue(id, out game)) friends[id] = game.publicData;
			onSuccess(friends);
		}

		/// <summary>Puts the request in each friend's list (one per requester: a new one replaces the last); gives how many got it.</summary>
		public IEnumerator SendHelpRequest(string playerID, string[] friendIDs, string requestData, Action<ushort> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			string[] friends = (friendIDs ?? new string[0]).Where(id => id != null).Distinct().ToArray();
			foreach (string id in friends) Of(Current.requests, id)[playerID ?? ""] = requestData;
			onSuccess((ushort)friends.Length);
		}

		/// <summary>The requests waiting for this player: requester → request data.</summary>
		public IEnumerator GetHelpRequests(string playerID, Action<Dictionary<string, string>> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			onSuccess(new Dictionary<string, string>(Of(Current.requests, playerID)));
		}

		/// <summary>Answers the given requests that are still waiting for this player: each requester gets the help, the request goes.</summary>
		public IEnumerator SendHelp(string playerID, Dictionary<string, string> helpRequests, Action<ushort> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			Dictionary<string, string> waiting = Of(Current.requests, playerID);
			int helped = 0;
			foreach (string requester in (helpRequests ?? new Dictionary<string, string>()).Keys)
			{
				string data;
				if (!waiting.TryGetValue(requester, out data)) continue;
				waiting.Remove(requester);
				Of(Current.help, requester)[playerID ?? ""] = data;
				helped++;
			}
			onSuccess((ushort)helped);
		}

		/// <summary>The help this player got: helper → the data of the request answered.</summary>
		public IEnumerator GetHelp(string playerID, Action<Dictionary<string, string>> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			onSuccess(new Dictionary<string, string>(Of(Current.help, playerID)));
		}

		public IEnumerator DeleteHelp(string playerID, Action<bool> onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			Of(Current.help, playerID).Clear();
			onSuccess(true);
		}

		static RefundCode FindCode(string code)
		{
			// refund-codes.txt: code, "once" or "infinite", resource type (0 currency, 1 levels, 2 infinite), value.
			string[] f = Table("refund-codes.txt").FirstOrDefault(x => x.Length >= 4 && string.Equals(x[0], code, StringComparison.OrdinalIgnoreCase));
			return f == null ? null : new RefundCode { infinite = f[1] == "infinite", resourceType = byte.Parse(f[2], CultureInfo.InvariantCulture), value = f[3] };
		}

		/// <summary>Looks the code up: unknown gives NotFound, a one-time code already used gives AlreadyExists.</summary>
		public IEnumerator RequestRefund(string playerID, string refundCode, S.RequestRefundCallback onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			RefundCode code = FindCode(refundCode);
			if (code == null)
				onStatus(S.ConnectionStatus.Success, S.TransactionStatus.NotFound, "RequestRefund: no code " + refundCode);
			else if (!code.infinite && Current.usedCodes.Contains(refundCode))
				onStatus(S.ConnectionStatus.AlreadyExists, S.TransactionStatus.Success, "RequestRefund: code " + refundCode + " already used");
			else
				onSuccess(playerID, refundCode, code.infinite, code.resourceType, code.value);
		}

		/// <summary>Uses up a one-time code and gives what it is worth (the server's own record, not what the client sends).</summary>
		public IEnumerator ValidateRefund(string playerID, string refundCode, byte resourceType, string value, S.ValidateRefundCallback onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			RefundCode code = FindCode(refundCode);
			if (code == null)
				onStatus(S.ConnectionStatus.Success, S.TransactionStatus.NotFound, "ValidateRefund: no code " + refundCode);
			else if (!code.infinite && !Current.usedCodes.Add(refundCode))
				onStatus(S.ConnectionStatus.AlreadyExists, S.TransactionStatus.Success, "ValidateRefund: code " + refundCode + " already used");
			else
				onSuccess(code.resourceType, code.value);
		}

		static int Revision(string version, string prefix)
		{
			int n;
			return version != null && version.StartsWith(prefix) && int.TryParse(version.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out n) ? n : -1;
		}

		/// <summary>
		/// The newest content "Version.n" of the catalogue newer than the one the player has, its files by name;
		/// with nothing newer, NotFound (forceDownload is not needed locally).
		/// </summary>
		public IEnumerator GetDLC(string playerID, string currentDlcVersion, bool forceDownload, S.DLCCallback onSuccess, S.ConnectionInfoCallback onStatus)
		{
			yield return null;
			string prefix = Version + ".";
			string catalogue = Path.Combine(DataFolder, "DLC");
			DirectoryInfo newest = (Directory.Exists(catalogue) ? new DirectoryInfo(catalogue).GetDirectories() : new DirectoryInfo[0])
				.Where(d => Revision(d.Name, prefix) > Revision(currentDlcVersion, prefix))
				.OrderByDescending(d => Revision(d.Name, prefix)).FirstOrDefault();
			if (newest == null)
			{
				onStatus(S.ConnectionStatus.Success, S.TransactionStatus.NotFound, "GetDLC: nothing newer than " + currentDlcVersion);
				yield break;
			}
			onSuccess(newest.Name, newest.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal).ToDictionary(f => f.Name, f => File.ReadAllBytes(f.FullName)));
		}
	}
}
