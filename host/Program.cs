using System;

// The start: `dotnet run --project host [-- --prefs FILE]`, then one command per line on stdin.
public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = "game.prefs";
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--prefs")
				prefs = args[i + 1];
		HostSession session = new HostSession(prefs);
		string line;
		while (!session.Ended && (line = Console.ReadLine()) != null)
			Console.Write(session.Execute(line));
		if (!session.Ended)
			session.Execute("quit");
	}
}
