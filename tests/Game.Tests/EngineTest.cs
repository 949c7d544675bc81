using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that run the game: a fresh engine, the host's scenes, and a data folder of the test's own.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "hexgame-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Engine.Reset();
            Application.persistentDataPath = DataPath;
            SettingsManager._instance = null;
            Scenes.Register();
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string text, string stack, LogType type) => Log.Add(text);

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            // An autosave may still be writing on its worker thread; the folder is then left to the system.
            try { Directory.Delete(DataPath, true); }
            catch (IOException) { }
        }
    }
}
