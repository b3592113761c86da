using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaceGym.Example;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using ViveSR;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;
using Xunit;

namespace FaceGym.Tests
{
    /// <summary>What the program does, each driven once as the user would drive it.</summary>
    public class JobTests : SceneTest
    {
        [Fact]
        public void Start_InitialisesEveryStageAndBeginsTheDemo()
        {
            Load();
            Assert.Equal(StageIndex.Demo, pm.stageManager.currentStageIndex);
            Assert.Equal(StageManager.AnipalResult.Success, pm.stageManager.eyeResult);
            Assert.True(pm.mirror.gameObject.activeSelf && pm.mirror.lightBulbRing.activeSelf);
            Assert.Equal("[Menu]\nShow Push Buttons", Text("MenuLabel"));
            Assert.NotNull(scene.Find("EyeBoundVisualizer"));

            // Between the two loads, only the one with eye: false gets a Failed eye result and no
            // MenuLabel, so that label depends on eye tracking having started.
            Load(eye: false);
            Assert.Equal(StageManager.AnipalResult.Failed, pm.stageManager.eyeResult);
            Assert.Null(scene.Find("MenuLabel"));
        }

        [Fact]
        public void FaceTracking_DrivesTheAvatarsBlendShapesAndEyes()
        {
            // When eye tracking is off, both blink weights read exactly 1, so the avatar's eyes
            // are held shut instead of being left open.
            Load(eye: false);
            Assert.Equal(1f, Weight(MyShape.Eye_Left_Blink));
            Assert.Equal(1f, Weight(MyShape.Eye_Right_Blink));

            Load();
            // These weights are set before the frame runs, so a single frame is enough for the
            // avatar's Eye_Left_Wide and Jaw_Open to read 0.5 and 0.7, to three decimals.
            Headset.EyeWeightings[EyeShape_v2.Eye_Left_Wide] = 0.5f;
            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.7f;
            var bulb = pm.mirror.lightBuibs[0].transform;
            scene.Look(bulb.gameObject);
            scene.Frames(1);
            Assert.Equal(0.5f, Weight(MyShape.Eye_Left_Wide), 3);
            Assert.Equal(0.7f, Weight(MyShape.Jaw_Open), 3);
            var eye = pm.avatarManager.currentAvatar.transform.Find("LeftEye");
            // The left eye bone must point within 3 degrees of the bulb, which shows the gaze
            // turns the avatar's eyes as well as its blend shapes.
            Assert.True(Vector3.Angle(eye.forward, bulb.position - eye.position) < 3);
        }

        [Fact]
        public void GazeAtLightBulb_ChargesItThenItFadesAndDisables()
        {
            Load();
            var bulb = pm.mirror.lightBuibs[0];
            scene.Look(bulb.gameObject);
            scene.Seconds(0.5f);
            Assert.True(bulb.mat.GetFloat("_Brightness") > 0.1f);

            // Looking at nothing for 3 s must bring _Brightness back to exactly 0 and also disable
            // the bulb component, not just dim it.
            scene.Look(null);
            scene.Seconds(3);
            Assert.Equal(0f, bulb.mat.GetFloat("_Brightness"));
            Assert.False(bulb.enabled);
        }

        [Fact]
        public void PushButtonMenu_QuitAsksForConfirmation()
        {
            Load();
            scene.Click("menu");
            Assert.True(pm.pushButtonGenerator.isVisible && pm.gameManager.isGamePaused);
            Assert.True(Shown("Play") && Shown("Quit"));

            Press("Quit");
            Assert.True(Shown("Quit_Yes") && Shown("Quit_No") && !Shown("Play"));
            Press("Quit_No");
            Assert.True(Shown("Play") && Shown("Quit"));

            // The menu click toggles: a second click hides the buttons and unpauses the game, so
            // each pair of clicks below opens and then closes the menu.
            scene.Click("menu");
            Assert.False(pm.pushButtonGenerator.isVisible || pm.gameManager.isGamePaused);

            scene.Click("menu");
            Press("Quit");
            Press("Quit_Yes");
            // The quit only goes through after Quit_Yes, and it shows up as
            // EngineLoop.QuitRequested.
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void LaserPointer_ChargesWhatItHitsAndGivesTheItemsBack()
        {
            // With eye tracking off, opening the menu creates a LaserPointer and hides the
            // hand-held items, and pointing at a bulb for 10 frames charges it the way gaze does.
            Load(eye: false);
            scene.Click("menu");
            Assert.NotNull(GameObject.FindObjectOfType<LaserPointer>());
            Assert.False(pm.handHeldItemManager.gameObject.activeSelf);
            Assert.Null(scene.Find("TriggerLabel"));

            var bulb = pm.mirror.lightBuibs[0];
            scene.Point(bulb.gameObject);
            scene.Frames(10);
            Assert.True(bulb.mat.GetFloat("_Brightness") > 0);

            // Closing the menu removes the pointer and brings back the hand-held items, including
            // the EyeBoundVisualizer, even in this eye-less load.
            scene.Click("menu");
            Assert.Null(GameObject.FindObjectOfType<LaserPointer>());
            Assert.NotNull(scene.Find("EyeBoundVisualizer"));
            Assert.NotNull(scene.Find("TriggerLabel"));
            scene.Click("trigger");
            Assert.NotNull(scene.Find("HandHeldMirror"));

            // Left on through the pool for its buttons, the pointer starts off again in the Demo.
            scene.Click("menu");
            // The pointer rests on Play and then on Restart for 3 s each; only the Demo stage
            // asserted afterwards shows that these presses took effect.
            scene.Point(Button("Play"));
            scene.Seconds(3);
            scene.Click("menu");
            scene.Point(Button("Restart"));
            scene.Seconds(3);
            Assert.Equal(StageIndex.Demo, pm.stageManager.currentStageIndex);
            Assert.Null(GameObject.FindObjectOfType<LaserPointer>());
            scene.Click("menu");
            scene.Click("menu");
            scene.Click("trigger");
            Assert.NotNull(scene.Find("HandHeldMirror"));
        }

        [Fact]
        public void HandHeldItems_TriggerCyclesTheEnabledItems()
        {
            Load(lip: false);
            // With lip tracking off, four trigger clicks step through these items in this order.
            // After each click exactly one of the four exists, so showing an item removes the one
            // before it.
            string[] expected = { "HandHeldMirror", "SwitchAvatar", "DifficultySetting", "EyeBoundVisualizer" };
            foreach (var item in expected)
            {
                scene.Click("trigger");
                Assert.NotNull(scene.Find(item));
                Assert.Single(expected, e => scene.Find(e) != null);
            }
            // ToDictionary keys by label text, so two Text components with the same string would
            // make it throw ArgumentException.
            var labels = GameObject.FindObjectsOfType<Text>().ToDictionary(t => t.text, t => t.color);
            Assert.False(labels.ContainsKey("Lip Image"));
            Assert.Equal(pm.Colors[ColorIndex.Available], labels["Eye Bound"]);
            Assert.Equal(pm.Colors[ColorIndex.Disabled], labels["Mirror"]);
        }

        [Fact]
        public void EyeBoundVisualizer_ShowsEachPupilOrAnUntrackedEye()
        {
            Load();
            // These private fields are read by name, so renaming leftEyeBound or rightEyeBound
            // breaks this test.
            var left = (EyeBoundProperty)EngineLoop.GetField(pm.eyeBoundVisualizer, "leftEyeBound");
            var right = (EyeBoundProperty)EngineLoop.GetField(pm.eyeBoundVisualizer, "rightEyeBound");
            Headset.LeftPupil = new Vector2(0.1f, 0);
            Headset.RightPupil = new Vector2(0.5f, -0.5f);
            scene.Frames(1);
            // Worked pairs: a left pupil at (0.1, 0) must sit at (10, 0) with the Disabled warning
            // colour, and a right pupil at (0.5, -0.5) at (50, -40). The right pupil, further from
            // centre, is the one expected in the Warning colour.
            Assert.Equal(new Vector2(10, 0), left.pupilImage.rectTransform.anchoredPosition);
            Assert.Equal(pm.Colors[ColorIndex.Disabled], left.warningImage.color);
            Assert.Equal(new Vector2(50, -40), right.pupilImage.rectTransform.anchoredPosition);
            Assert.Equal(pm.Colors[ColorIndex.Warning], right.warningImage.color);

            // Losing only the right eye blacks its socket and hides its images, while the left
            // side stays valid, so each side is judged on its own.
            Headset.RightTracked = false;
            scene.Frames(1);
            Assert.Equal(Color.black, right.socketImage.color);
            Assert.False(right.pupilImage.enabled || right.warningImage.enabled);
            Assert.True(left.valid);
        }

        [Fact]
        public void Mirrors_KeepTheirRenderersAndGripRecentresTheMirror()
        {
            Load();
            scene.Click("trigger");
            var handMirror = scene.Find("HandHeldMirror").GetComponent<HandHeldMirror>();
            scene.hand.transform.position = new Vector3(1, 1, 1);
            scene.Frames(1);
            Assert.True(handMirror.StereoRenderer.gameObject.activeSelf);
            // After the hand moves, the mirror's stereo renderer must stay active and take the
            // mirror's new position as its canvas origin.
            Assert.Equal(handMirror.transform.position, handMirror.StereoRenderer.canvasOriginPos);

            // Euler (0, 90, 0) turns forward from +Z to +X, so holding grip for two frames must
            // move the main mirror 0.6 ahead of the head at (1, 1.5, 0), to (1.6, 1.5, 0), facing
            // back at it.
            scene.head.transform.position = new Vector3(1, 1.5f, 0);
            scene.head.transform.rotation = Quaternion.Euler(0, 90, 0);
            scene.Press("grip");
            scene.Frames(2);
            scene.Release("grip");
            var mirror = pm.mirror.transform;
            Assert.True(Vector3.Distance(new Vector3(1.6f, 1.5f, 0), mirror.position) < 1e-3f);
            Assert.True(Vector3.Angle(mirror.forward, scene.head.transform.position - mirror.position) < 1);
            Assert.Equal(mirror.position, pm.mirror.StereoRenderer.canvasOriginPos);
        }

        [Fact]
        public void LipImage_ShowsTheTrackersImageAndHoldsItWhilePaused()
        {
            Load();
            scene.Click("trigger");
            scene.Click("trigger");
            Array.Fill(Headset.LipImage, (byte)200);
            scene.Frames(1);
            var texture = (Texture2D)scene.Find("LipRenderTexture").GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(200, texture.GetRawTextureData()[0]);

            // The menu pauses the game, so the new value of 50 must not reach the texture even
            // after two frames.
            scene.Click("menu");
            Array.Fill(Headset.LipImage, (byte)50);
            scene.Frames(2);
            Assert.Equal(200, texture.GetRawTextureData()[0]);
        }

        [Fact]
        public void SwitchAvatar_TouchpadChangesTheDrivenAvatar()
        {
            Load();
            for (int i = 0; i < 3; i++) scene.Click("trigger");
            scene.Click("touchpad", new Vector2(1, 0));
            Assert.StartsWith("AvatarLite", pm.avatarManager.currentAvatar.name);
            // Switching must replace the driven avatar rather than add one, and the next frame's
            // Jaw_Open of 0.6 must reach the new avatar.
            Assert.Single(GameObject.FindObjectsOfType<Avatar>());

            Headset.LipWeightings[LipShape_v2.Jaw_Open] = 0.6f;
            scene.Frames(1);
            Assert.Equal(0.6f, Weight(MyShape.Jaw_Open), 3);

            scene.Click("touchpad", new Vector2(-1, 0));
            scene.Click("touchpad", new Vector2(-1, 0));
            Assert.StartsWith("AvatarLite", pm.avatarManager.currentAvatar.name);
        }

        [Fact]
        public void Difficulty_TouchpadStepsWithinTheLevels()
        {
            Load();
            for (int i = 0; i < 4; i++) scene.Click("trigger");
            // One step up gives Standard and two more give Maniac, and three steps down return to
            // Beginner, so Maniac sits three steps above Beginner.
            scene.Click("touchpad", new Vector2(0, 1));
            Assert.Equal(Difficulty.Standard, pm.faceballProperty.difficulty);
            Assert.Equal("Standard", Text("DifficultyText"));
            for (int i = 0; i < 2; i++) scene.Click("touchpad", new Vector2(0, 1));
            Assert.Equal(Difficulty.Maniac, pm.faceballProperty.difficulty);
            for (int i = 0; i < 3; i++) scene.Click("touchpad", new Vector2(0, -1));
            Assert.Equal(Difficulty.Beginner, pm.faceballProperty.difficulty);
        }

        [Fact]
        public void FaceballPool_ShowsSixFaceballsAndCountsDown()
        {
            Load();
            Play();
            Assert.Equal(6, scene.Faceballs().Count);
            // Six faceballs and seven avatars are expected, one more avatar than faceballs.
            // Avatar0 must carry weights within 0.5 s.
            Assert.Equal(7, GameObject.FindObjectsOfType<Avatar>().Length);
            scene.Seconds(0.5f);
            Assert.NotEmpty(Scene.Weights(GameObject.FindObjectsOfType<Avatar>().Single(a => a.name == "Avatar0")));
            // Worked timer: 0.5 s after Play it reads 12 and 2 s after Play it reads 10, one less
            // per second. Later, 12.1 s from a fresh Play is enough to reach the Game stage.
            Assert.Equal("12", Text("PoolTimer"));
            scene.Seconds(1.5f);
            Assert.Equal("10", Text("PoolTimer"));

            scene.head.transform.position = new Vector3(1, 1.6f, 0);
            scene.head.transform.rotation = Quaternion.Euler(0, 90, 0);
            // With the head at (1, 1.6, 0) facing +X, a grip click must put the pool at (1.60,
            // 1.50, 0.00) facing -X. Each of the pool base's 12 children must then face within 60
            // degrees of the head.
            scene.Click("grip");
            Assert.Contains("pool at (1.60, 1.50, 0.00) facing (-1.00", scene.Show());
            var poolBase = scene.Faceballs()[0].transform.parent;
            Assert.Equal(12, poolBase.childCount);
            for (int i = 0; i < poolBase.childCount; i++)
                Assert.True(Vector3.Angle(poolBase.GetChild(i).forward, scene.head.transform.position - poolBase.GetChild(i).position) < 60);

            scene.Click("menu");
            // The menu pauses the countdown, so after 1 s more the timer still reads 10. Restart
            // must also clear every faceball.
            scene.Seconds(1);
            Assert.Equal("10", Text("PoolTimer"));
            Press("Restart");
            Assert.Equal(StageIndex.Demo, pm.stageManager.currentStageIndex);
            Assert.Empty(scene.Faceballs());

            Play();
            scene.Seconds(12.1f);
            Assert.Equal(StageIndex.Game, pm.stageManager.currentStageIndex);
        }

        [Fact]
        public void Game_MakingTheExpressionClearsTheFaceballAndScores()
        {
            Load();
            SkipToGame();
            var pool = pm.faceballProperty.GetExistedFaceballPool();
            Assert.Single(scene.Faceballs());

            // Holding the middle of every range the first faceball asks for scores 1/6 within 0.1
            // s, one share for each of the six faceballs.
            Make(pool[0]);
            scene.Seconds(0.1f);
            Assert.Equal(1f / 6, pm.gameManager.score, 4);
            // Releasing the expression lets the next faceball in, and 0.6 s later it must show
            // pool[1]'s mouth texture with no dissolve applied.
            Headset.Reset();
            scene.Seconds(0.6f);
            var mat = scene.Faceballs().Single().material;
            Assert.Equal(pm.faceballProperty.MouthImgDict[pool[1].MouthImg], mat.GetTexture("_MouthTex"));
            Assert.Equal(0f, mat.GetFloat("_DessolveAmount"));
        }

        [Fact]
        public void FinalScore_ShowsAndKeepsTheBestScore()
        {
            Load();
            SkipToGame();
            foreach (var faceball in pm.faceballProperty.GetExistedFaceballPool())
            {
                Make(faceball);
                scene.Seconds(0.1f);
                Headset.Reset();
                scene.Seconds(0.6f);
            }
            // Clearing all six faceballs leads to FinalScore. After 25 s the typed hint, with its
            // trailing cursor underscores trimmed, reports 100 as the highest score.
            Assert.Equal(StageIndex.FinalScore, pm.stageManager.currentStageIndex);
            scene.Seconds(25);
            Assert.Equal("Beginner Level\nScore: 100\n(Highest Recorded)", Text("HintText").TrimEnd('_'));
            // The score file under dataPath must hold exactly this text, trailing comma included.
            Assert.Equal("100,0,0,", File.ReadAllText(Path.Combine(dataPath, "FaceGym", "Data", "score.anidat")));

            Press("Restart");
            scene.Seconds(3);
            Assert.Equal(StageIndex.Demo, pm.stageManager.currentStageIndex);

            // After a reload that skips straight to FinalScore, the score is 0 and the best of 100
            // is still reported, so the record survives a Load through the file.
            Load();
            pm.stageManager.ChangeStage(StageIndex.FinalScore);
            scene.Seconds(25);
            Assert.Equal("Beginner Level\nScore: 0\nHighest Recorded: 100", Text("HintText").TrimEnd('_'));
        }

        [Fact]
        public void Hints_TypePagesWithACursorAndTheTypeSound()
        {
            Load();
            pm.hintManager.gameObject.SetActive(true);
            bool done = false, unknownDone = false;
            pm.hintManager.Type(new List<string>() { "Hi" }, () => done = true);
            // Worked timing: at 0.55 s one letter shows with the cursor, and at 0.75 s both
            // letters do. The Type sound plays once per letter, 2 in all, and 2.5 s more is enough
            // for the page to finish and the callback to run.
            scene.Seconds(0.55f);
            Assert.Equal("H_", Text("HintText"));
            scene.Seconds(0.2f);
            Assert.Equal("Hi_", Text("HintText"));
            Assert.Equal(2, AudioSource.PlayedClips.Count(c => c.name == "Type"));
            scene.Seconds(2.5f);
            Assert.True(done);

            // An unknown tag must call its callback at once, before any frame runs.
            pm.hintManager.Type("no such tag", () => unknownDone = true);
            Assert.True(unknownDone);
        }

        [Fact]
        public void Sounds_OneShotsWaitTheirIntervalAndLoopsPauseAndStop()
        {
            Load();
            pm.soundManager.PlayOneShot("Hint");
            // A second Hint in the same moment is dropped, and 0.6 s later a third one plays, so
            // the repeat interval is no more than 0.6 s.
            pm.soundManager.PlayOneShot("Hint");
            Assert.Single(AudioSource.PlayedClips, c => c.name == "Hint");
            scene.Seconds(0.6f);
            pm.soundManager.PlayOneShot("Hint");
            Assert.Equal(2, AudioSource.PlayedClips.Count(c => c.name == "Hint"));

            var output = new StringWriter();
            // Console output is captured to read the missing-source message and then restored to
            // an auto-flushing stdout, so later output is not lost into the StringWriter.
            Console.SetOut(output);
            pm.soundManager.PlayOneShot("Nothing");
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            Assert.Contains("Audio source Nothing not found", output.ToString());

            var loop = pm.soundManager.Play("CountDown");
            Assert.True(loop.isPlaying());
            loop.Pause();
            Assert.False(loop.isPlaying());
            loop.UnPause();
            Assert.True(loop.isPlaying());
            loop.Stop();
            Assert.False(loop.isPlaying());

            // With the private isOn field set to false, a Hint that the interval would now allow
            // still does not play, and the count stays at 2.
            EngineLoop.SetField(pm.soundManager, "isOn", false);
            scene.Seconds(1);
            pm.soundManager.PlayOneShot("Hint");
            Assert.Equal(2, AudioSource.PlayedClips.Count(c => c.name == "Hint"));
        }

        [Fact]
        public void ControllerInput_HandlersGetPressDownPressAndPressUpWithTheAxis()
        {
            Load();
            var events = new List<string>();
            var actions = pm.controllerInputManager.InputInfos[InputType.TouchpadClick].Actions;
            actions[KeyType.PressDown] += axis => events.Add("down " + axis);
            actions[KeyType.Press] += axis => events.Add("press " + axis);
            actions[KeyType.PressUp] += axis => events.Add("up " + axis);
            scene.Press("touchpad", new Vector2(0.5f, 0.25f));
            scene.Frames(2);
            scene.Release("touchpad");
            scene.Frames(1);
            // Holding for two frames gives one PressDown, then a Press on each held frame, then
            // one PressUp with the last axis. The axis is printed with two decimals.
            Assert.Equal(new[] { "down (0.50, 0.25)", "press (0.50, 0.25)", "press (0.50, 0.25)", "up (0.50, 0.25)" }, events);
        }

        /// <summary>Sets the headset's weights to the middle of each range the faceball asks for.</summary>
        private static void Make(Faceball faceball)
        {
            // Forward is skipped because EyeShape_v2 has no Eye_*_Forward member, and Enum.Parse
            // would throw ArgumentException for one.
            foreach (var eye in faceball.EyeDirections.Where(e => e.MyEyeDirection != MyEyeDirection.Forward))
                foreach (var side in new[] { "Left", "Right" }.Where(s => eye.MyEyeIndex == MyEyeIndex.Both || eye.MyEyeIndex.ToString() == s))
                    Headset.EyeWeightings[Enum.Parse<EyeShape_v2>("Eye_" + side + "_" + eye.MyEyeDirection)] = (eye.Range_Min + eye.Range_Max) / 2;
            // Each lip shape gets the middle of its range, for example 0.2 to 0.6 gives 0.4 for
            // the SRanipal shape that ToLipShape maps it to.
            foreach (var lip in faceball.LipShapes)
                Headset.LipWeightings[lip.MyLipShape.ToLipShape()] = (lip.Range_Min + lip.Range_Max) / 2;
        }
    }
}
