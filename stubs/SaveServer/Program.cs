/******************************************************************************
 * Save-server stand-in (not the game's server): the console entry point.
 * Usage: dotnet run --project stubs/SaveServer -- <port> [<name>:<password> ...]
 *        [--accounts <file>] (the file has one name:password per line).
 * Listens on http://127.0.0.1:<port>/ until the process is killed.
 *****************************************************************************/
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

internal static class Program
{
	private static int Main(string[] args)
	{
		List<KeyValuePair<string, string>> accounts = new List<KeyValuePair<string, string>>();
		SaveServer server = null;
		int port = 0;

		if (args.Length < 1 || int.TryParse(args[0], out port) == false || port <= 0 || port > 65535)
		{
			return Usage("a port number between 1 and 65535 must come first.");
		}
		for (int i = 1; i < args.Length; i++)
		{
			if (args[i] == "--accounts")
			{
				if (i + 1 >= args.Length || File.Exists(args[i + 1]) == false)
				{
					return Usage("--accounts needs an existing file.");
				}
				i++;
				foreach (string line in File.ReadAllLines(args[i]))
				{
					if (line.Trim().Length > 0 && AddAccount(accounts, line.Trim()) == false)
					{
						return Usage("bad account line in " + args[i] + ": " + line);
					}
				}
			}
			else if (AddAccount(accounts, args[i]) == false)
			{
				return Usage("bad account argument: " + args[i]);
			}
		}

		server = new SaveServer(accounts);
		server.Start(port);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	// Adds "name:password" (split at the first ':'; the name must not be empty).
	private static bool AddAccount(List<KeyValuePair<string, string>> accounts, string text)
	{
		int colon = text.IndexOf(':');

		if (colon <= 0)
		{
			return false;
		}
		accounts.Add(new KeyValuePair<string, string>(text.Substring(0, colon), text.Substring(colon + 1)));
		return true;
	}

	private static int Usage(string problem)
	{
		Console.Error.WriteLine("SaveServer: " + problem);
		Console.Error.WriteLine("usage: SaveServer <port> [<name>:<password> ...] [--accounts <file>]");
		return 2;
	}
}
