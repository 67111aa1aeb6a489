using System;
using UnityEngine;

/// <summary>
/// The start program: opens the main menu and runs the frames at the stand-in's fixed step while
/// it reads the user's commands (one a line) from standard input, until the game quits or the
/// input ends. The game's log goes to standard error. Started with --mobile, the engine stand-in
/// reports a mobile platform (a phone: touch, no mouse).
/// Started with the argument "relay" it is instead the online duel's server stand-in (the Photon
/// relay) at the address of CYE_PHOTON_SERVER, until its input ends or says quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "relay")
		{
			return Relay();
		}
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
				Console.Error.WriteLine("Unknown option '" + arg + "'; the options are relay and --mobile.");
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

	static int Relay()
	{
		string address = PhotonRelay.ConfiguredAddress();
		using (PhotonRelay relay = new PhotonRelay(address))
		{
			Console.WriteLine("The Photon relay listens at " + address + ". Type quit (or end the input) to stop it.");
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
			}
		}
		Console.WriteLine("The relay has stopped.");
		return 0;
	}
}
