/*
 * Gives every test class its setup and helpers. Each instance points PlayerPrefs at its own
 * temporary file, silences logging and seeds Random, and Dispose removes the file again. Start
 * launches the game and builds a Commands object that writes into output, which Show clears and
 * refills with the screen's text. Parallel runs are disabled because the prefs variable,
 * Engine.Log and GameControl.gc are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using TankMania.Run;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TankMania.Tests
{
    /// <summary>A player at the start: a fresh save file, the game started, typed commands.</summary>
    public abstract class Play : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps saved prefs from passing between tests.
        /// </summary>
        readonly string prefs = Path.Combine(Path.GetTempPath(), "tankmania-test-" + Guid.NewGuid() + ".txt");
        protected readonly StringWriter output = new StringWriter();
        protected Commands commands;

        protected Play()
        {
            Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, prefs);
            Engine.Log = _ => { };
            // A fixed seed makes random outcomes repeat from run to run.
            UnityEngine.Random.InitState(1);
        }

        /// <summary>Starts (or starts again) the game, as a player launching it.</summary>
        protected void Start()
        {
            // Tests may call this again to relaunch on the same prefs file.
            Game.Start();
            commands = new Commands(output);
        }

        protected void Do(params string[] lines)
        {
            foreach (string line in lines) commands.Run(line);
        }

        protected string Show()
        {
            output.GetStringBuilder().Clear();
            commands.Show();
            return output.ToString();
        }

        /// <summary>
        /// First throws when nothing matches, so a missing object fails the test at the lookup.
        /// </summary>
        protected static T Find<T>(string name = null) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);

        protected static SaveInfo Save => GameControl.gc.GetComponent<SaveInfo>();

        /// <summary>The text an active object called name shows.</summary>
        protected static string Text(string name) =>
            UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(t => t.name == name).text;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(PlayerPrefs.FileVariable, null);
            File.Delete(prefs);
        }
    }
}
