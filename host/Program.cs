using System;
using UnityEngine;

/// <summary>
/// The start: does Unity's part. Loads start_scene, runs a second of frames, then reads one command a line from
/// standard input (see Commands) and prints what the stand-ins recorded after each one; at the end the app quits.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		EngineHost.Boot("start_scene");
		EngineHost.Run(1f);
		int shown = PrintRecords(0);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Commands.Execute(line, Console.Out)) break;
			shown = PrintRecords(shown);
		}
		EngineHost.Quit();	// quit or the end of standard input: what Unity does when the app quits
	}

	static int PrintRecords(int from)
	{
		var records = EngineHost.Records;
		if (records.Count < from) from = 0;
		for (int i = from; i < records.Count; i++) Console.WriteLine("> " + records[i]);
		return records.Count;
	}
}
