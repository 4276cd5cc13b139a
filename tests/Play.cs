// The scene that the example builds, on a fresh save folder (with a saved progress when one is given),
// and its frames: Frames on frame time, as the intro and the comic run, Until on the real clock, as
// the story runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test its own temporary save folder, optionally seeded with a serialized PlayerData,
/// captures console output and builds the Scene, while Dispose restores the console, destroys the
/// game object and deletes the folder. Frames, Intro and Until drive the host frame loop, and Saved
/// reads the save file back for checks.
/// </summary>
public sealed class Play : IDisposable
{
	public static readonly Guid Start = new Guid("0b6f2a1e-5c3d-4e8f-9a70-1d2c3b4a5f01");
	public static readonly Guid Pump = new Guid("0b6f2a1e-5c3d-4e8f-9a70-1d2c3b4a5f02");
	public static readonly Guid Boats = new Guid("0b6f2a1e-5c3d-4e8f-9a70-1d2c3b4a5f03");

	public readonly Scene Scene;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	public Play(PlayerData save = null)
	{
		// persistentDataPath is static, so each Play swaps in a new temporary directory and tests
		// must not run in parallel.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		if (save != null)
		{
			using FileStream file = File.Create(SavePath);
			new BinaryFormatter().Serialize(file, save);
		}
		Console.SetOut(output);
		Scene = new Scene();
	}

	public static PlayerData Progress(int currentIndex, TimeSpan ago, params Guid[] history)
	{
		PlayerData player = new PlayerData { CurrentIndex = currentIndex, Time = DateTime.UtcNow - ago };
		player.History.AddRange(history);
		return player;
	}

	public Game Game
	{
		get
		{
			return Scene.Game;
		}
	}

	public string SavePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "save.dat");
		}
	}

	public PlayerData Saved
	{
		get
		{
			using FileStream file = File.OpenRead(SavePath);
			return (PlayerData)new BinaryFormatter().Deserialize(file);
		}
	}

	public string Output
	{
		get
		{
			return output.ToString();
		}
	}

	public List<BaseItem> Items
	{
		get
		{
			return Enumerable.Range(0, Game.Content.childCount).Select(i => Game.Content.GetChild(i).GetComponent<BaseItem>()).Where(item => item != null).ToList();
		}
	}

	public void Frames(float seconds)
	{
		// Steps in fixed 0.1 s frames of frame time; 0.25 s runs three frames, since the loop
		// stops once time reaches or passes seconds.
		for (float time = 0; time < seconds; time += 0.1f)
		{
			Host.RunFrame(0.1f);
		}
	}

	public void Intro()
	{
		// The 1000 frame cap stops a game that never reaches MainAction from hanging the test.
		for (int frame = 0; frame < 1000 && !(Game.GameAction is MainAction); frame++)
		{
			Host.RunFrame(0.1f);
		}
	}

	public bool Until(Func<bool> condition, double seconds = 10)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition() && clock.Elapsed.TotalSeconds < seconds)
		{
			Host.RunFrame(0.02f);
			Thread.Sleep(20);
		}
		// The condition is checked once more after the timeout, so it still counts if the last
		// frame made it true.
		return condition();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		UnityEngine.Object.Destroy(Game.gameObject);
		Directory.Delete(Application.persistentDataPath, true);
	}
}
