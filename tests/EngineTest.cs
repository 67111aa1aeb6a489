using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of the tests that run the game's code on the engine stand-in: a clean engine and a data
/// folder of its own for every test.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string DataPath;

	protected EngineTest()
	{
		EngineHost.Reset();
		DataPath = Path.Combine(Path.GetTempPath(), "cye-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Application.persistentDataPath = DataPath;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}
}
