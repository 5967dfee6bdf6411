using System;
using System.IO;
using Device;
using UnityEngine;
using Xunit;

// The engine, the device and PlayerPrefs are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game in-process as `dotnet run --project host` does, on a fresh engine and device
/// and a PlayerPrefs file of the test's own (kept across Boot calls given the same file).</summary>
public sealed class TestHost : IDisposable
{
	public readonly Host Host = new Host();
	public readonly string PrefsFile;
	public string Screen { get; private set; }

	public TestHost(string prefsFile = null)
	{
		PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName() + ".json");
		Engine.Reset();
		AndroidDevice.Reset();
		GameMetrics.SentEvents.Clear();
		PlayerPrefs.SetFile(PrefsFile);
		Screen = Host.Boot();
	}

	/// <summary>Runs the commands in turn and returns the last screen.</summary>
	public string Run(params string[] commands)
	{
		foreach (string command in commands) Screen = Host.Execute(command);
		return Screen;
	}

	public void Dispose()
	{
		Host.Stop();
	}
}
