using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own PlayerPrefs folder and a fresh engine, and runs its job the way the player
/// does: a scene built by a builder, then the player's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected readonly Session Session;

	protected GameTest()
	{
		Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Session = new Session(DataPath);
		// The profile is static: each test starts from its own (empty) folder's.
		PlayerProfile.Load();
	}

	/// <summary>Starts a scene of the player's table.</summary>
	protected void StartScene(string scene)
	{
		Assert.True(Session.Start(scene), "no scene " + scene);
	}

	/// <summary>Starts a scene made of the objects the builder creates, as a scene file would hold them.</summary>
	protected void StartScene(Action build)
	{
		Host.RegisterScene("test", build);
		StartScene("test");
	}

	protected string Run(string command) { return Session.Execute(command); }

	public void Dispose()
	{
		Assert.Empty(Host.Errors);
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
