// The start: plays the phone's part. Loads the first scene, then runs one command a line from
// standard input (see Host.Exec) until quit or the end of input.
using System;

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		host.Boot();
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null)
			Console.Write(host.Exec(line));
		host.Quit();
	}
}
