/*
 * Provides the base for the scene tests. Each instance gets its own temp data folder, passed
 * through UNITY_DATA_PATH, and a fixed random seed; Load builds the scene, and Dispose unloads the
 * engine and deletes the folder. Helpers find push buttons by name, press them by gazing until
 * they vanish, read UI text and avatar weights, and step from the Demo stage to FaceballPool and
 * Game. Parallel runs are turned off for the assembly because the environment variable and the
 * static EngineLoop are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using FaceGym.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FaceGym.Tests
{
    /// <summary>
    /// Each test loads the scene afresh, with its own data folder for the score file.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// The N-format Guid gives every test instance a distinct folder name.
        /// </summary>
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "facegym-" + Guid.NewGuid().ToString("N"));
        protected Scene scene;
        protected PropertyManager pm => scene.pm;

        protected SceneTest()
        {
            // This is set before any Load, so a score file written by a test is read from this
            // folder.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
            UnityEngine.Random.InitState(1);
        }

        protected Scene Load(bool eye = true, bool lip = true) => scene = Scene.Load(eye, lip);

        public void Dispose()
        {
            EngineLoop.Unload();
            // The data folder only exists if something wrote to it, hence the check.
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }

        protected GameObject Button(string name) => GameObject.FindObjectsOfType<PushButton>().Single(b => Scene.ButtonName(b) == name).gameObject;

        protected bool Shown(string buttonName) => GameObject.FindObjectsOfType<PushButton>().Any(b => Scene.ButtonName(b) == buttonName);

        /// <summary>Looks at a push button until it runs its action.</summary>
        protected void Press(string buttonName)
        {
            scene.Look(Button(buttonName));
            // Gazes for up to 450 frames. It stops as soon as the button is gone or a quit is
            // requested; a button that is no longer shown counts as pressed.
            for (int i = 0; i < 5 * 90 && Shown(buttonName) && !EngineLoop.QuitRequested; i++)
                scene.Frames(1);
            Assert.False(Shown(buttonName), buttonName + " was not pressed");
            scene.Look(null);
        }

        protected string Text(string name) => scene.Find(name)?.GetComponent<Text>().text;

        /// <summary>
        /// A shape the current avatar lacks reads as 0.
        /// </summary>
        protected float Weight(MyShape shape) => Scene.Weights(pm.avatarManager.currentAvatar).TryGetValue(shape, out float w) ? w : 0;

        /// <summary>From the Demo stage to the faceball pool through the Play button.</summary>
        protected void Play()
        {
            scene.Click("menu");
            Press("Play");
            Assert.Equal(StageIndex.FaceballPool, pm.stageManager.currentStageIndex);
        }

        protected void SkipToGame()
        {
            // Waits 0.1 seconds in the pool stage before the menu click that brings up Skip.
            Play();
            scene.Seconds(0.1f);
            scene.Click("menu");
            Press("Skip");
            Assert.Equal(StageIndex.Game, pm.stageManager.currentStageIndex);
        }
    }
}
