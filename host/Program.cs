// The start, in the Unity player's place: dotnet run --project host [commands-file]; commands one a line from the file or standard input.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Host host = new Host();
		Console.Write(host.Boot());
		string line;
		while (!host.HasQuit && (line = input.ReadLine()) != null) {
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			Console.Write(host.Execute(line));
		}
		host.Stop();
		return 0;
	}
}
