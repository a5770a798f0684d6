// Stands in for the game-server client library (ServerNamespace): the entry point the game's files
// name, Server.Connection, with the client's status codes and callback types. The work is done by
// ServerNamespace.Server.Connection (Connection.cs), against a local in-memory server.
// Server is a global type so that both `using ServerNamespace;` + `Server.Connection` and
// `using ServerNamespace.Server;` compile: a type and a namespace cannot share one full name.
using System.Collections.Generic;

public static class Server
{
	public enum ServersEnvironment { Production, Development }

	/// <summary>The three parts of a player's saved game.</summary>
	public enum DataSegments { HeaderData, PublicData, PrivateData }

	/// <summary>How the exchange with the server went (the spelling is the client's).</summary>
	public enum ConnectionStatus { Success, AlreadyExists, CurruptedData }

	/// <summary>Whether what was asked for was found.</summary>
	public enum TransactionStatus { Success, NotFound }

	/// <summary>Called, instead of the success callback, when a call fails.</summary>
	public delegate void ConnectionInfoCallback(ConnectionStatus connectionStatus, TransactionStatus transactionStatus, string connectionInfo);
	public delegate void GameDataCallback(string gameData, uint dateLastSaved);
	public delegate void RequestRefundCallback(string playerID, string refundCode, bool infiniteCode, byte resourceType, string value);
	public delegate void ValidateRefundCallback(byte resourceType, string value);
	public delegate void DLCCallback(string dlcVersion, Dictionary<string, byte[]> files);

	public static readonly ServerNamespace.Server.Connection Connection = new ServerNamespace.Server.Connection();
}
