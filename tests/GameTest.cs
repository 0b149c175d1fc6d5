using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the example does: a scene started by name, then typed commands.
// Each test has its own saved preferences and collects what a player would see or hear.
public abstract class GameTest : IDisposable
{
	protected readonly List<string> output = new List<string>();
	/// <summary>
	/// Each test gets its own preferences file, so values saved in one test never reach another.
	/// </summary>
	private readonly string prefs = System.IO.Path.GetTempFileName();

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		Host.Output = output.Add;
	}

	public void Dispose()
	{
		Host.Reset();
		Host.Output = Console.WriteLine;
		File.Delete(prefs);
	}

	// Saved preferences before the game starts, "key", value, ...
	protected void Saved(params object[] pairs)
	{
		List<string> lines = new List<string>();
		// Takes key, value pairs, so an odd count throws. Each pair is written as one
		// "key<tab>value" line, the format Pref reads back.
		for (int i = 0; i < pairs.Length; i += 2) {
			lines.Add(pairs[i] + "\t" + pairs[i + 1]);
		}
		File.WriteAllLines(prefs, lines);
	}

	protected void Start(string scene)
	{
		Program.Start(scene);
	}

	protected void Run(params string[] commands)
	{
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	protected bool Said(string line)
	{
		return output.Contains(line);
	}

	protected string Scene { get { return Host.CurrentScene; } }

	protected GameObject Find(string name)
	{
		// Throws when no active object has that name. Unlike the example's Find, this ignores
		// whether the object is seen.
		return Host.Objects.First(go => go.name == name && go.activeInHierarchy);
	}

	protected T Find<T>() where T : Component
	{
		return Host.Objects.Select(go => go.GetComponent<T>()).First(c => c != null);
	}

	// Takes off along the tunnel, collects the doves ahead, then turns right into the floor.
	protected void FlyIntoTheFloor()
	{
		Run("frames 10", "click player", "seconds 1", "press right", "seconds 1", "release", "seconds 2");
	}

	protected string Text(string name)
	{
		return Find(name).GetComponent<TextMesh>().text;
	}

	protected string SpriteOf(string name)
	{
		return ((SpriteRenderer)Find(name).renderer).sprite.name;
	}

	// The digits that a NumberLabelComponent shows, read from its figures' sprites.
	protected string Number(string name)
	{
		GameObject label = Host.Objects.First(go => go.name == name);
		// The figures are the label's children, read left to right. Hidden ones are skipped. A
		// sprite named like "digitSprites[7]" gives the digit between the brackets.
		return string.Concat(Host.Objects
			.Where(go => go.transform.parent == label.transform && go.renderer.enabled)
			.OrderBy(go => go.transform.position.x)
			.Select(go => ((SpriteRenderer)go.renderer).sprite.name.Split('[', ']')[1]));
	}

	protected string Pref(string key)
	{
		// Null when the key was never saved. The first line with that key wins.
		return File.ReadAllLines(prefs).Select(l => l.Split('\t')).Where(p => p[0] == key).Select(p => p[1]).FirstOrDefault();
	}
}
