/*
 * Gives each test a new temporary data folder, exposed through GAME_DATA_DIR, and reloads prefs
 * from it. It also resets the engine and seeds Random, so random rewards come out the same on
 * every run. Parallel tests are turned off because the environment variable and the engine are
 * shared by the whole process.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh scene and an empty data folder for each test.
    /// </summary>
    public abstract class TestScene : IDisposable
    {
        protected readonly string dataDir;

        protected TestScene()
        {
            // A new GUID in each folder name keeps saves from earlier tests out of this one.
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            PlayerPrefs.Reload();
            Engine.Reset();
            // A fixed seed of 1 makes the shop's multiplier and equipment rolls repeat from run to
            // run.
            UnityEngine.Random.InitState(1);
        }

        public void Dispose()
        {
            Engine.Reset();
            try
            {
                // An IOException is swallowed, so a file that is still open leaves the folder
                // behind instead of failing the test.
                Directory.Delete(dataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
