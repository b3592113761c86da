/*
 * Drives the running scene through the game's rules and checks what results. It covers touchpad
 * direction from an axis, waiting for a tracked hand, how the faceball pool is drawn by difficulty
 * and by what the avatar can show, when a held expression scores, and the saved best score. It
 * also covers the hint panel's scroll and how bright a gazed bulb gets. Most tests call Load from
 * the base class, then change fields on the property manager before acting on them. Weightings set
 * on Headset and poses set on Controller drive tracking, and scene.Seconds or Frames advance time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaceGym.Example;
using UnityEngine;
using Valve.VR;
using ViveSR;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;
using Xunit;

namespace FaceGym.Tests
{
    /// <summary>The rules, branches and error paths beneath what the program does.</summary>
    public class RuleTests : SceneTest
    {
        /// <summary>
        /// Mid is only possible when includeMid is true, as with the short vector (0.1, 0.2).
        /// Otherwise the vector's side picks the direction: (1, 0.2) lies near the x axis and gives
        /// Right, while (-0.2, 1) lies near the y axis and gives Up.
        /// </summary>
        [Theory]
        [InlineData(0.1f, 0.2f, true, TouchpadDirection.Mid)]
        [InlineData(0f, 1f, false, TouchpadDirection.Up)]
        [InlineData(0f, -1f, false, TouchpadDirection.Down)]
        [InlineData(1f, 0.2f, false, TouchpadDirection.Right)]
        [InlineData(-1f, -0.2f, false, TouchpadDirection.Left)]
        [InlineData(-0.2f, -1f, false, TouchpadDirection.Down)]
        [InlineData(-0.2f, 1f, false, TouchpadDirection.Up)]
        public void TouchpadDirection_FollowsTheAxisAngle(float x, float y, bool includeMid, TouchpadDirection expected)
            => Assert.Equal(expected, InputManager.GetTouchpadDirection(new Vector2(x, y), includeMid));

        [Fact]
        public void InputManager_WaitsForATrackedHand()
        {
            // The InputManager is built by hand instead of through Load, so no hand pose is valid
            // yet. Its private _InputInfos list is filled by reflection before EndLoad, with one
            // entry clicked by the menu button.
            EngineLoop.Unload();
            Controller.Reset();
            EngineLoop.BeginLoad();
            var input = new GameObject("InputManager").AddComponent<InputManager>();
            EngineLoop.SetField(input, "_InputInfos", new List<InputInfo>() { new InputInfo() { Click = Controller.Button("menu") } });
            EngineLoop.EndLoad();
            bool detected = false;
            input.DetectHand(() => detected = true);
            // Three frames with no valid pose must not run the callback.
            EngineLoop.Frames(3);
            Assert.False(detected);

            // One frame after the left hand's pose turns valid, the callback has run and the
            // chosen hand is the left one.
            Controller.SetPoseValid(SteamVR_Input_Sources.LeftHand, true);
            EngineLoop.Frames(1);
            Assert.True(detected);
            Assert.Equal(SteamVR_Input_Sources.LeftHand, input.hand.handType);
        }

        /// <summary>
        /// Six balls are drawn each time. Beginner gives 4 Beginner and 2 Standard, Standard gives
        /// all 6 Standard, and Maniac gives 2 Standard and 4 Maniac. The counts repeat because the
        /// base constructor seeds the random generator with 1.
        /// </summary>
        [Theory]
        [InlineData(Difficulty.Beginner, new[] { 4, 2, 0 })]
        [InlineData(Difficulty.Standard, new[] { 0, 6, 0 })]
        [InlineData(Difficulty.Maniac, new[] { 0, 2, 4 })]
        public void FaceballPool_DrawsSixFromTheChosenGroupThenTheNext(Difficulty difficulty, int[] perGroup)
        {
            Load();
            pm.faceballProperty.difficulty = difficulty;
            var pool = pm.faceballProperty.GenerateFaceballPool(6);
            Assert.Equal(perGroup, new[] { Difficulty.Beginner, Difficulty.Standard, Difficulty.Maniac }.Select(d => pool.Count(f => f.difficulty == d)));
        }

        [Fact]
        public void FaceballPool_FromStandardWrapsPastBeginnerToManiacAndStepsPastEmptyGroups()
        {
            Load();
            // With only the Forward, WinkLeft, Smile and Pout presets, a Standard pool still
            // reaches six balls and holds at least one Maniac ball.
            pm.faceballProperty.EyePresets = FaceballPresets.EyePresets().Where(p => p.Name == "Forward" || p.Name == "WinkLeft").ToList();
            pm.faceballProperty.LipPresets = FaceballPresets.LipPresets().Where(p => p.Name == "Smile" || p.Name == "Pout").ToList();
            pm.faceballProperty.difficulty = Difficulty.Standard;
            var pool = pm.faceballProperty.GenerateFaceballPool(6);
            Assert.Equal(6, pool.Count);
            Assert.Contains(pool, f => f.difficulty == Difficulty.Maniac);

            // With no difficult preset, Maniac and the Standard it falls back to are both empty.
            pm.faceballProperty.EyePresets = FaceballPresets.EyePresets().Where(p => !p.isDifficult).ToList();
            pm.faceballProperty.LipPresets = FaceballPresets.LipPresets().Where(p => !p.isDifficult).ToList();
            // With only non-difficult presets, a Maniac pool comes out as six Beginner balls.
            pm.faceballProperty.difficulty = Difficulty.Maniac;
            pool = pm.faceballProperty.GenerateFaceballPool(6);
            Assert.Equal(6, pool.Count(f => f.difficulty == Difficulty.Beginner));
        }

        [Fact]
        public void FaceballPool_LeavesOutLipPresetsTheAvatarCannotShow()
        {
            Load();
            // After switching to avatar 1, no drawn name ends with -Puff and only two Maniac balls
            // remain.
            pm.avatarManager.ChangeAvatar(1);
            pm.faceballProperty.difficulty = Difficulty.Maniac;
            var pool = pm.faceballProperty.GenerateFaceballPool(6);
            Assert.DoesNotContain(pool, f => f.Name.EndsWith("-Puff"));
            Assert.Equal(2, pool.Count(f => f.difficulty == Difficulty.Maniac));
        }

        [Fact]
        public void Game_BothEyesMustHoldAndOutOfRangeDoesNot()
        {
            Load();
            pm.faceballProperty.EyePresets = FaceballPresets.EyePresets().Where(p => p.Name == "LookUp" || p.Name == "WinkLeft").ToList();
            pm.faceballProperty.LipPresets = FaceballPresets.LipPresets().Where(p => p.Name == "Open" || p.Name == "Pout").ToList();
            SkipToGame();
            // The left eye held up alone, with the jaw at 0.6, scores nothing in 0.2 seconds.
            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.6f;
            Headset.EyeWeightings[EyeShape_v2.Eye_Left_Up] = 0.8f;
            scene.Seconds(0.2f);
            Assert.Equal(0f, pm.gameManager.score);

            // Both eyes up, but with the jaw lowered to 0.3, still scores nothing.
            Headset.EyeWeightings[EyeShape_v2.Eye_Right_Up] = 0.8f;
            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.3f;
            scene.Seconds(0.2f);
            Assert.Equal(0f, pm.gameManager.score);

            // Raising the jaw back to 0.6 with both eyes up gives a score above zero.
            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.6f;
            scene.Seconds(0.2f);
            Assert.True(pm.gameManager.score > 0);
        }

        [Fact]
        public void Game_UntrackedLipsDoNotHoldAndTheTimeRunsOut()
        {
            // With lip tracking off, high jaw and smile weightings earn no score over a full
            // second.
            Load(lip: false);
            pm.faceballProperty.EyePresets = FaceballPresets.EyePresets().Where(p => p.Name == "Forward" || p.Name == "WinkLeft").ToList();
            SkipToGame();
            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.6f;
            Headset.LipWeightings[LipShape_v2.Mouth_Smile_Left] = Headset.LipWeightings[LipShape_v2.Mouth_Smile_Right] = 0.6f;
            scene.Seconds(1);
            Assert.Equal(0f, pm.gameManager.score);
            // The private stageDuration is set by reflection to 2 seconds mid-stage. The 1 + 1.1
            // seconds spent pass it, and the stage moves to FinalScore.
            EngineLoop.SetField(GameObject.FindObjectOfType<Stage_Game>(), "stageDuration", 2f);
            scene.Seconds(1.1f);
            Assert.Equal(StageIndex.FinalScore, pm.stageManager.currentStageIndex);
        }

        [Fact]
        public void FinalScore_ReadsTheSavedBestAndATieKeepsIt()
        {
            // The score file is written before Load, inside the per-test data folder.
            Directory.CreateDirectory(Path.Combine(dataPath, "FaceGym", "Data"));
            File.WriteAllText(Path.Combine(dataPath, "FaceGym", "Data", "score.anidat"), "0,50,0,");
            Load();
            pm.faceballProperty.difficulty = Difficulty.Standard;
            // A score of 0.5 is shown as 50, which ties the saved Standard entry in the file's
            // second field. The hint text has trailing underscores trimmed before comparing, and
            // the file must stay exactly as written.
            pm.gameManager.score = 0.5f;
            pm.stageManager.ChangeStage(StageIndex.FinalScore);
            scene.Seconds(20);
            Assert.Equal("Standard Level\nScore: 50\nHighest Recorded: 50", Text("HintText").TrimEnd('_'));
            Assert.Equal("0,50,0,", File.ReadAllText(Path.Combine(dataPath, "FaceGym", "Data", "score.anidat")));
        }

        [Fact]
        public void HintPanel_ScrollsDownAndUpAndHidesItsText()
        {
            Load();
            pm.hintManager.gameObject.SetActive(true);
            // The private maskTransform is read by reflection; its anchorMin.y tracks the scroll.
            var mask = (RectTransform)EngineLoop.GetField(pm.hintManager, "maskTransform");
            bool down = false, up = false;
            pm.hintManager.ScrollDown(() => down = true);
            scene.Seconds(1);
            // One second in, the scroll is partway: anchorMin.y lies strictly between its end
            // values.
            Assert.InRange(mask.anchorMin.y, 0.01f, 0.99f);
            scene.Seconds(1.5f);
            Assert.True(down);
            Assert.Equal(0f, mask.anchorMin.y);

            // Scrolling up brings anchorMin.y back to 1 and deactivates the mask. The Hint clip
            // must have played once across both scrolls.
            pm.hintManager.ScrollUp(() => up = true);
            scene.Seconds(2.5f);
            Assert.True(up);
            Assert.Equal(1f, mask.anchorMin.y);
            Assert.False(mask.gameObject.activeSelf);
            Assert.Single(AudioSource.PlayedClips, c => c.name == "Hint");
        }

        [Fact]
        public void GazeShots_ComeAtMostEveryThreeTenthsOfASecond()
        {
            Load();
            var bulb = pm.mirror.lightBuibs[1];
            scene.Look(bulb.gameObject);
            // Waits up to 30 frames for the bulb's material to exist after the first look.
            for (int i = 0; i < 30 && bulb.mat == null; i++)
                scene.Frames(1);
            scene.Look(null);
            scene.Frames(5);
            // After five frames away, the bulb gets a single frame of gaze. The brightest value
            // over the next 90 frames must lie between 0.49 and 0.52.
            scene.Look(bulb.gameObject);
            scene.Frames(1);
            scene.Look(null);
            float brightest = 0;
            for (int i = 0; i < 90; i++)
            {
                scene.Frames(1);
                brightest = Mathf.Max(brightest, bulb.mat.GetFloat("_Brightness"));
            }
            Assert.InRange(brightest, 0.49f, 0.52f);
        }
    }
}
