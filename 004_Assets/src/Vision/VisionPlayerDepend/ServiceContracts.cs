/*
 * Covers string command traffic between a client and a server, and string handlers that return a
 * success flag. Also a request paired with a result callback, an encode and decode pair, and INI
 * reading and writing as dictionaries.
 */
using System;
using System.Collections.Generic;

public interface IServiceClient
{
	/// <summary>
	/// The command callback can only be set, so one receiver is assigned rather than subscribed.
	/// </summary>
	Action<string> OnRevCmd { set; }
	void StartClient();
}

public interface IServiceServer
{
	void HandleCmd(string cmd);
	void SendString(string info);
	void StartServer();
}

public interface ISpecialCmdHandler
{
	void HandleStringCmd(string cmd);
}

public interface IStringHandler
{
	bool HandleString(string txt);
}

public interface IStringHandlerMQ
{
	/// <summary>
	/// Gives back success as a bool and any reply through the out string.
	/// </summary>
	bool Handle(string msg, out string result);
}

public struct Request_s2c
{
	public string request;
	public Action<string> resultHandle;
}

public interface IStringConverter
{
	string Encode(string plainString);
	string Decode(string encodedString);
}

public interface IiniReader
{
	/// <summary>
	/// Returns the INI entries as a dictionary mapping keys to values.
	/// </summary>
	Dictionary<string, string> ReadIni(string filename);
}

public interface IiniWritor
{
	void WriteIni(string filename, Dictionary<string, string> massages);
}
