using System;
using UnityEngine;

/// <summary>
/// The start program: opens the main menu and runs the frames at the stand-in's fixed step while
/// it reads the user's commands (one a line) from standard input, until the game quits or the
/// input ends. The game's log goes to standard error. Started with --mobile, the engine stand-in
/// reports a mobile platform (a phone: touch, no mouse).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		foreach (string arg in args)
		{
			if (arg == "--mobile")
			{
				Application.platform = RuntimePlatform.IPhonePlayer;
				Input.touchSupported = true;
				Input.mousePresent = false;
			}
			else
			{
				Console.Error.WriteLine("Unknown option '" + arg + "'; the one option is --mobile.");
				return 2;
			}
		}
		CYEStart.Start();
		EngineHost.Step();
		Console.WriteLine("The main menu is open. Type help for the commands, show to see the screen.");

		CYEConsoleHost host = new CYEConsoleHost();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.Write(host.Execute(line));
		}
		// The end of the input closes the game like its window.
		if (!EngineHost.QuitRequested)
		{
			Application.Quit();
		}
		Console.WriteLine("The game has quit.");
		return 0;
	}
}
