// Plays the engine's part in a terminal: the frame loop at Application.targetFrameRate in real time,
// typed commands read without holding the frames, and the focus lost when the player leaves.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scene scene = new Scene();
		// Scene is built first because its constructor sets productName, which names the default
		// save folder; a first argument replaces that folder.
		Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", Application.productName);
		Directory.CreateDirectory(Application.persistentDataPath);
		Console.WriteLine("progress is saved in {0}; type a command, or anything else for the list", Application.persistentDataPath);

		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		// Console.ReadLine blocks, so a background thread reads lines into the queue and the frame
		// loop never waits on input; the end of input queues quit.
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Enqueue(line);
			}
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double frameStart = 0;
		while (true)
		{
			double now = clock.Elapsed.TotalSeconds;
			// Each frame gets the real time since the previous one began, so the first frame gets
			// nearly zero.
			Host.RunFrame((float)(now - frameStart));
			frameStart = now;
			scene.PrintNewItems();
			while (commands.TryDequeue(out string command))
			{
				try
				{
					if (!scene.Command(command))
					{
						Host.Focus(false);
						return;
					}
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
				{
					Console.WriteLine("that command needs a number: 1 K, scroll V, size W H");
				}
			}
			double frameTime = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			// Sleeps out the rest of the frame, 1/60 s while targetFrameRate is unset; a frame
			// that ran over starts the next one at once.
			Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, frameStart + frameTime - clock.Elapsed.TotalSeconds)));
		}
	}
}
