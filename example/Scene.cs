// The scene, built in code as the engine would load it: every component of src/ on its GameObjects,
// with its serialized fields set and joined to the others. Placeholder art only: blank textures named
// after what they stand for, plain materials and silent clips.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using ViveSR;
using HTC.UnityPlugin.StereoRendering;

namespace FaceGym.Example
{
    /// <summary>
    /// Holds the built scene for the commands. pm leads to each manager, and head and hand are the
    /// transforms that the commands move.
    /// </summary>
    public class Scene
    {
        public PropertyManager pm;
        public GameObject head, hand;

        /// <summary>
        /// Builds the scene on a headset that supports eye and lip tracking or not, with the right
        /// hand tracked, and runs its first frame, in which the Demo stage starts.
        /// </summary>
        public static Scene Load(bool eyeSupported = true, bool lipSupported = true)
        {
            // The resets come before the support flags and the hand pose are set, so the values
            // set here are not overwritten by them.
            EngineLoop.Unload();
            Headset.Reset();
            Headset.EyeSupported = eyeSupported;
            Headset.LipSupported = lipSupported;
            Controller.Reset();
            // Only the right hand's pose is marked valid. The left hand stays as Controller.Reset
            // left it.
            Controller.SetPoseValid(SteamVR_Input_Sources.RightHand, true);

            var scene = new Scene();
            EngineLoop.BeginLoad();
            // The scene is built between BeginLoad and EndLoad, and the first Frame runs only
            // after the whole scene exists.
            scene.Build();
            EngineLoop.EndLoad();
            EngineLoop.Frame();
            return scene;
        }

        private void Build()
        {
            // The PropertyManager comes first because most of the parts built after it are stored
            // in its fields.
            pm = Add<PropertyManager>(Go("PropertyManager"));

            // Each InputInfo ties one InputType to one controller button. Only the touchpad also
            // gets an axis.
            pm.controllerInputManager = Add<InputManager>(Go("InputManager"), ("_InputInfos", new List<InputInfo>()
            {
                new InputInfo() { Type = InputType.MenuClick, Click = Controller.Button("menu") },
                new InputInfo() { Type = InputType.GripClick, Click = Controller.Button("grip") },
                new InputInfo() { Type = InputType.TriggerClick, Click = Controller.Button("trigger") },
                new InputInfo() { Type = InputType.TouchpadClick, Click = Controller.Button("touchpad"), Axis = Controller.Axis("touchpad") },
            }));

            var sranipal = Go("SRanipal");
            Add<MySRanipal_Eye_Framework>(sranipal);
            Add<MySRanipal_Lip_Framework>(sranipal);
            pm.stageManager = Add<StageManager>(Go("StageManager"));

            // Four clips are given by name and interval. Hint has an interval of 0.5 and the
            // others 0.
            pm.soundManager = Add<SoundManager>(Go("SoundManager"), ("isOn", true), ("_AudioClips", new List<anipalAudioClip>()
            {
                Sound("Type", 0f), Sound("Hint", 0.5f), Sound("Ambient", 0f), Sound("CountDown", 0f),
            }));

            // The user: head with camera and avatar, the mirror's anchor and the hand.
            head = Go("Head", null, new Vector3(0, 1.6f, 0));
            // Look measures gaze from Camera.main's position and rotation. This is the only Camera
            // the scene adds, and it sits on the head.
            Add<Camera>(head);
            pm.AttachPoint_Head = head;
            // HeadForward is 0.6 m in front of the head at the same height. Turned 180 degrees,
            // its forward points back at the user. The mirror below uses the same position and
            // rotation.
            pm.AttachPoint_HeadForward = Go("HeadForward", null, new Vector3(0, 1.6f, 0.6f));
            pm.AttachPoint_HeadForward.transform.rotation = Quaternion.Euler(0, 180, 0);
            // The hand sits 0.2 m to the right, 1.2 m up and 0.3 m in front of the origin. It must
            // exist before BuildHandHeldItems, which parents the items to it.
            hand = Go("Hand", null, new Vector3(0.2f, 1.2f, 0.3f));
            pm.AttachPoint_Hand = hand;
            // On the hand, the grip recentres what sits in front of the user in every stage.
            Add<ResetMirrorPosition>(hand);

            // The labels are children of the hand, so they move with it.
            var controllerTexts = Go("ControllerTexts", hand.transform);
            pm.controllerTextManager = Add<ControllerTextManager>(controllerTexts, ("ControllerTexts", new List<Text>()
            {
                Label("MenuLabel", controllerTexts), Label("GripLabel", controllerTexts), Label("TriggerLabel", controllerTexts),
            }));

            // BuildMirror fills pm.mirror, which Show reads later.
            BuildMirror();
            pm.gameManager = Add<GameManager>(Go("GameManager"), ("enableGameStages", true), ("enableEyeBoundVisualizer", true));
            BuildHandHeldItems();

            // The hint is 1.9 m up and level with the mirror in depth, and it starts hidden.
            var hint = Go("HintManager", null, new Vector3(0, 1.9f, 0.6f));
            hint.SetActive(false);
            // Passing RectTransform as a component type gives the mask one. maskTransform is set
            // to that RectTransform.
            var mask = Go("HintMask", hint.transform, Vector3.zero, typeof(RectTransform));
            pm.hintManager = Add<HintManager>(hint, ("txt", Label("HintText", mask)), ("maskTransform", mask.transform));

            // The generator gets one blank texture per PushButtonTextureID, in enum order.
            // ButtonName and Find identify buttons by these texture names.
            pm.pushButtonGenerator = Add<PushButtonGenerator>(Go("PushButtonGenerator", null, new Vector3(0, 1.35f, 0.45f)),
                ("Textures", Textures<PushButtonTextureID>()), ("Prefab", PushButtonPrefab()), ("Mat", Mat("FaceGym/PushButton")));

            var faceballMat = Mat("FaceGym/Faceball");
            // Six colours are given. EyeTargets starts as an empty list.
            pm.faceballProperty = Add<FaceballProperty>(Go("FaceballProperty"),
                ("faceballColors", new List<Color>() { Color.red, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta }),
                ("EyeTargets", new List<LightBulb>()),
                ("EyeImgs", Textures<EyeImgIdx>()), ("MouthImgs", Textures<MouthImgIdx>()),
                ("EyePresets", FaceballPresets.EyePresets()), ("LipPresets", FaceballPresets.LipPresets()));

            // The list holds one entry per MyEyeDirection, in enum order. Up, Down, Left and Right
            // get unit axes, and any other direction gets zero.
            var eyeLidMap = new List<AvatarManager.EyeLidMapInfo>();
            foreach (MyEyeDirection direction in Enum.GetValues(typeof(MyEyeDirection)))
            {
                var axis = direction == MyEyeDirection.Up ? Vector2.up : direction == MyEyeDirection.Down ? Vector2.down
                    : direction == MyEyeDirection.Left ? Vector2.left : direction == MyEyeDirection.Right ? Vector2.right : Vector2.zero;
                eyeLidMap.Add(new AvatarManager.EyeLidMapInfo() { Axis = axis });
            }
            // The lite avatar has every MyShape except those whose name starts with "Cheek_".
            var lite = Enum.GetValues(typeof(MyShape)).Cast<MyShape>().Where(s => !s.ToString().StartsWith("Cheek_"));
            // Index 0 is the full avatar and index 1 the lite one. The same eyeLidMap instance is
            // given for both eyes, so a change to one side's list changes the other's.
            pm.avatarManager = Add<AvatarManager>(Go("AvatarManager", head.transform),
                ("AvatarPrefabs", new List<Avatar>() { AvatarPrefab("AvatarFull", Enum.GetValues(typeof(MyShape)).Cast<MyShape>()), AvatarPrefab("AvatarLite", lite) }),
                ("EyeLidMapInfos_L", eyeLidMap), ("EyeLidMapInfos_R", eyeLidMap));
            pm.eyeInteraction = Add<EyeInteraction>(Go("EyeInteraction"));
            pm.lipInteraction = Add<LipInteraction>(Go("LipInteraction"));

            // The stages are built last because they use faceballMat and
            // pm.AttachPoint_HeadForward.
            BuildStages(faceballMat);
        }

        private void BuildMirror()
        {
            // The mirror starts hidden, in the same place as HeadForward and facing the user.
            var mirror = Go("Mirror", null, new Vector3(0, 1.6f, 0.6f));
            mirror.transform.rotation = Quaternion.Euler(0, 180, 0);
            mirror.SetActive(false);
            var ring = Go("LightBulbRing", mirror.transform);
            var bulbMat = Mat("FaceGym/LightBulb");
            var bulbs = new List<LightBulb>();
            // This builds eight bulbs on a circle of radius 0.3 m, 45 degrees apart and offset by
            // 22.5. For i = 0 that gives (cos 22.5°, sin 22.5°) × 0.3 ≈ (0.277, 0.115, 0).
            for (int i = 0; i < 8; i++)
            {
                float angle = (22.5f + 45f * i) * Mathf.Deg2Rad;
                var bulb = Go("Bulb" + i, ring.transform, new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * 0.3f);
                bulbs.Add(Add<LightBulb>(bulb, ("rnd", Renderer(bulb, bulbMat))));
                // Each bulb gets a 5 cm sphere collider and a Rigidbody. Avatar.FocusAt returns
                // only hits that have a rigidbody, so the bulbs can be hit.
                Collider(bulb, 0.05f);
            }
            // The StereoRenderer lives on its own inactive object, apart from the mirror.
            var stereoRenderer = Go("MirrorRenderer");
            stereoRenderer.SetActive(false);
            pm.mirror = Add<Mirror>(mirror, ("StereoRenderer", Add<StereoRenderer>(stereoRenderer)), ("lightBulbMaterial", bulbMat),
                ("StereoRendererIgnore", new List<GameObject>()), ("lightBulbRing", ring), ("lightBuibs", bulbs));
        }

        private void BuildHandHeldItems()
        {
            // The items are children of the hand. Show treats the active direct children of this
            // object, except the canvas, as shown items.
            var manager = Go("HandHeldItems", hand.transform);
            var canvas = Go("ItemCanvas", manager.transform, Vector3.zero, typeof(RectTransform));

            // Item creates each item hidden.
            var eyeBound = Item("EyeBoundVisualizer", manager);
            pm.eyeBoundVisualizer = Add<EyeBoundVisualizer>(eyeBound, ("leftEyeBound", EyeBound("Left", eyeBound)), ("rightEyeBound", EyeBound("Right", eyeBound)));

            var handMirror = Item("HandHeldMirror", manager);
            var handMirrorRenderer = Go("HandMirrorRenderer");
            handMirrorRenderer.SetActive(false);
            Add<HandHeldMirror>(handMirror, ("StereoRenderer", Add<StereoRenderer>(handMirrorRenderer)));

            var lipImage = Item("LipRenderTexture", manager);
            // With no material set, Show looks for a Texture2D in this renderer's material to
            // report the lip image.
            Renderer(lipImage, null);
            Add<LipRenderTexture>(lipImage);

            var switchAvatar = Item("SwitchAvatar", manager);
            Add<SwitchAvatar>(switchAvatar);

            var difficulty = Item("DifficultySetting", manager);
            Add<DifficultySetting>(difficulty, ("difficultyText", Label("DifficultyText", difficulty)));

            // The label prefab holds a grey Text and is given to the manager as TextObj.
            var labelPrefab = Go("ItemLabel", null, Vector3.zero, typeof(RectTransform));
            var label = Add<Text>(labelPrefab, ("color", Color.grey));
            EngineLoop.MakePrefab(labelPrefab);

            var items = new List<HandHeldItem>();
            // Each display name is paired with its object, in this order.
            foreach (var (labelName, obj) in new[] { ("Eye Bound", eyeBound), ("Mirror", handMirror), ("Lip Image", lipImage), ("Avatar", switchAvatar), ("Difficulty", difficulty) })
                items.Add(new HandHeldItem() { labelName = labelName, obj = obj });
            pm.handHeldItemManager = Add<HandHeldItemManager>(manager, ("HandHeldItems", items), ("TextObj", label), ("canvas", Add<Canvas>(canvas)));
        }

        private void BuildStages(Material faceballMat)
        {
            // The laser pointer prefab has a Line child and a HitPoint child, each with a
            // renderer, and is drawn with the Unlit/Color shader. Demo gets it as laserPointer,
            // and Show reports the pointer while an instance exists.
            var laserPrefab = Go("LaserPointer");
            var line = Go("Line", laserPrefab.transform);
            var hitPoint = Go("HitPoint", laserPrefab.transform);
            Add<LaserPointer>(laserPrefab, ("lineOrigin", line.transform), ("rnd", Renderer(line, null)),
                ("hitPointRnd", Renderer(hitPoint, null)), ("unlit", Shader.Find("Unlit/Color")), ("hitPoint", hitPoint));
            EngineLoop.MakePrefab(laserPrefab);

            // The faceball prefab has a renderer with the faceball material. Faceballs() finds its
            // copies because their names start with "Faceball".
            var faceballPrefab = Go("Faceball");
            Renderer(faceballPrefab, faceballMat);
            EngineLoop.MakePrefab(faceballPrefab);

            // The pool stands in front of the user, its back to the user, so its balls and avatars,
            // turned 180 degrees on its base, face the user.
            var props = Go("PoolProps", pm.AttachPoint_HeadForward.transform, new Vector3(0, -0.1f, 0));
            props.transform.localRotation = Quaternion.Euler(0, 180, 0);
            // The pool's props start hidden. Show reports the pool only while its base is active
            // in the hierarchy.
            props.SetActive(false);
            var stages = Go("Stages");
            var pool = Add<Stage_FaceballPool>(Go("Stage_FaceballPool", stages.transform),
                ("TimerText", Label("PoolTimer", props)), ("difficultyText", Label("PoolDifficulty", props)),
                ("FaceBallPrefab", faceballPrefab), ("Base", Go("PoolBase", props.transform)), ("Props", props));

            // The game ball sits 1.5 m up and 0.9 m ahead and starts hidden. Faceballs() matches
            // it by the exact name "GameFaceball".
            var gameBall = Go("GameFaceball", null, new Vector3(0, 1.5f, 0.9f));
            gameBall.SetActive(false);
            var game = Add<Stage_Game>(Go("Stage_Game", stages.transform),
                ("TimerText", Label("GameTimer", stages)), ("FaceballRnd", Renderer(gameBall, faceballMat)));

            var demo = Add<Stage_Demo>(Go("Stage_Demo", stages.transform), ("laserPointer", laserPrefab));
            var finalScore = Add<Stage_FinalScore>(Go("Stage_FinalScore", stages.transform));
            // The order of the stages sets their indexes: 0 Demo, 1 Pool, 2 Game, 3 FinalScore.
            // Show's "stage:" line prints this index.
            EngineLoop.SetField(pm.stageManager, "stages", new List<Stage>() { demo, pool, game, finalScore });
        }

        // ---- Input, as the user's head, eyes, face and hands give it ----

        public void Frames(int count) => EngineLoop.Frames(count);

        /// <summary>
        /// Time is counted at 90 frames a second: 0.5 s gives 45 frames, and 0.1 s gives 9.
        /// </summary>
        public void Seconds(float seconds) => Frames(Mathf.RoundToInt(seconds * 90));

        /// <summary>Presses a button (menu, grip, trigger, touchpad) at the given touchpad axis.</summary>
        public void Press(string button, Vector2 axis = default)
        {
            // The axis is set before the press, so the frame of the press already sees it. For
            // other buttons the axis is ignored.
            if (button == "touchpad") Controller.SetAxis("touchpad", axis);
            Controller.Press(button);
        }

        public void Release(string button) => Controller.Release(button);

        /// <summary>A press and a release, a frame each.</summary>
        public void Click(string button, Vector2 axis = default)
        {
            // A frame after the press and another after the release put each state change in a
            // separate frame.
            Press(button, axis);
            Frames(1);
            Release(button);
            Frames(1);
        }

        /// <summary>Turns the gaze to an object; null looks straight ahead.</summary>
        public void Look(GameObject target)
        {
            // The direction from the camera to the target is turned into the camera's local frame.
            // With the camera unrotated at (0, 1.6, 0), a target at (0, 1.6, 0.6) gives
            // Vector3.forward.
            var camera = Camera.main.transform;
            Headset.GazeDirection = target == null ? Vector3.forward
                : Quaternion.Inverse(camera.rotation) * (target.transform.position - camera.position).normalized;
        }

        /// <summary>Aims the hand, and so its laser pointer, at an object.</summary>
        public void Point(GameObject target) => hand.transform.LookAt(target.transform.position);

        /// <summary>
        /// An active object by name; a push button also by its texture's name, a faceball of the
        /// pool by its place (Faceball1 to Faceball6).
        /// </summary>
        public GameObject Find(string name)
        {
            // The search order is push buttons by texture name, then faceballs by their 1-based
            // place, then any active object by name. Every match ignores case, and the first match
            // wins.
            foreach (var button in GameObject.FindObjectsOfType<PushButton>())
                if (string.Equals(ButtonName(button), name, StringComparison.OrdinalIgnoreCase)) return button.gameObject;
            // Faceball1 is the ball with the lowest local x, following Faceballs() ordering.
            var balls = Faceballs();
            for (int i = 0; i < balls.Count; i++)
                if (string.Equals("Faceball" + (i + 1), name, StringComparison.OrdinalIgnoreCase)) return balls[i].gameObject;
            // Objects that are not active in the hierarchy are never returned by this last step.
            return AllObjects().FirstOrDefault(go => go.activeInHierarchy && string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase));
        }

        // ---- What the user sees ----

        public string Show()
        {
            var lines = new List<string>();
            // The index of the current stage, marked when the game is paused.
            lines.Add("stage: " + pm.stageManager.currentStageIndex + (pm.gameManager.isGamePaused ? " (paused)" : ""));
            // Texts with no text are skipped.
            foreach (var text in GameObject.FindObjectsOfType<Text>().Where(t => t.text != string.Empty))
            {
                // A colour is named only when it exactly equals a pm.Colors value: Available
                // prints "on", Disabled prints "off", and other keys print their names. Without a
                // match, color is null and nothing is appended.
                var color = pm.Colors.Where(c => c.Value == text.color).Select(c => " (" + (c.Key == ColorIndex.Available ? "on" : c.Key == ColorIndex.Disabled ? "off" : c.Key.ToString()) + ")").FirstOrDefault();
                lines.Add("text " + text.name + ": " + text.text.Replace("\n", " | ") + color);
            }
            // Only active direct children of the hand-held item manager are listed, and the canvas
            // is left out because it has a Canvas component.
            foreach (var obj in AllObjects().Where(go => go.activeInHierarchy && go.transform.parent == pm.handHeldItemManager.transform && go.GetComponent<Canvas>() == null))
                lines.Add("item: " + obj.name);
            foreach (var button in GameObject.FindObjectsOfType<PushButton>())
                lines.Add("button " + ButtonName(button) + Brightness(button));
            // A bulb is listed only while it is active and has a nonzero brightness.
            foreach (var bulb in pm.mirror.lightBuibs.Where(b => b.gameObject.activeInHierarchy && Brightness(b) != ""))
                lines.Add("bulb " + bulb.name + Brightness(bulb));
            if (pm.mirror.isActiveAndEnabled)
                lines.Add("mirror at " + pm.mirror.transform.position + " facing " + pm.mirror.transform.forward);
            // The Base field is read by name from the first Stage_FaceballPool found.
            var poolBase = ((GameObject)EngineLoop.GetField(GameObject.FindObjectOfType<Stage_FaceballPool>(), "Base")).transform;
            if (poolBase.gameObject.activeInHierarchy)
                lines.Add("pool at " + poolBase.position + " facing " + -poolBase.forward);
            var playing = GameObject.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name);
            // One-shots are counted by clip name, for example "Hint x2" after two plays.
            var oneShots = AudioSource.PlayedClips.GroupBy(c => c.name).Select(g => g.Key + " x" + g.Count());
            lines.Add("sounds playing: " + string.Join(", ", playing) + "; one-shots so far: " + string.Join(", ", oneShots));
            if (GameObject.FindObjectOfType<LaserPointer>() != null)
                lines.Add("laser pointer: on");
            var balls = Faceballs();
            for (int i = 0; i < balls.Count; i++)
            {
                var mat = balls[i].material;
                // A missing texture gives an empty name through ?.
                lines.Add("faceball " + (i + 1) + ": eyes " + mat.GetTexture("_EyeTex_L")?.name + "/" + mat.GetTexture("_EyeTex_R")?.name
                    + ", mouth " + mat.GetTexture("_MouthTex")?.name + (mat.GetFloat("_DessolveAmount") > 0 ? " (dissolving)" : ""));
            }
            if (pm.eyeBoundVisualizer.isActiveAndEnabled)
            {
                foreach (var side in new[] { "Left", "Right" })
                {
                    var p = (EyeBoundProperty)EngineLoop.GetField(pm.eyeBoundVisualizer, side.ToLower() + "EyeBound");
                    lines.Add("eye bound " + side + ": " + (p.valid ? "pupil " + p.pupilImage.rectTransform.anchoredPosition + (p.aligned ? "" : " (warning)") : "not tracked"));
                }
            }
            // The average of the raw bytes is printed: a texture whose bytes are all 128 prints
            // "128".
            var lipTexture = Find("LipRenderTexture")?.GetComponent<Renderer>().material.mainTexture as Texture2D;
            if (lipTexture != null)
                lines.Add("lip image: " + lipTexture.GetRawTextureData().Average(b => b).ToString("0.#"));
            var avatar = pm.avatarManager.currentAvatar;
            lines.Add("avatar: " + avatar.name + " " + string.Join(" ", Weights(avatar).Select(w => w.Key + "=" + w.Value.ToString("0.##"))));
            lines.Add("difficulty: " + pm.faceballProperty.difficulty + ", score: " + pm.gameManager.score);
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The avatar's non-zero blend shape weights, 0 to 1.</summary>
        public static Dictionary<MyShape, float> Weights(Avatar avatar)
        {
            // Shape weights run 0 to 100 on the mesh and are divided by 100, so 50 becomes 0.5.
            // Zero weights are skipped, and when a shape sits in two tables the later table's
            // value wins.
            var weights = new Dictionary<MyShape, float>();
            foreach (var table in avatar.myShapeTables)
                for (int i = 0; i < table.blendShapes.Count; i++)
                    if (table.skinnedMeshRenderer.GetBlendShapeWeight(i) != 0)
                        weights[table.blendShapes[i]] = table.skinnedMeshRenderer.GetBlendShapeWeight(i) / 100;
            return weights;
        }

        /// <summary>
        /// The name comes from the texture on the first child's material. In the prefab that child
        /// is Button, because it is created before Frame.
        /// </summary>
        public static string ButtonName(PushButton button)
            => button.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.mainTexture?.name;

        /// <summary>The pool's or the game's faceballs that are shown.</summary>
        public List<Renderer> Faceballs()
            => GameObject.FindObjectsOfType<Renderer>().Where(r => r.gameObject.name.StartsWith("Faceball") || r.gameObject.name == "GameFaceball")
                .OrderBy(r => r.transform.localPosition.x).ToList();

        /// <summary>
        /// An empty string means no material or a brightness of zero. Show uses it to hide unlit
        /// bulbs.
        /// </summary>
        private static string Brightness(LightBulb bulb)
            => bulb.mat == null || bulb.mat.GetFloat("_Brightness") == 0 ? "" : " brightness " + bulb.mat.GetFloat("_Brightness").ToString("0.00");

        /// <summary>
        /// Every GameObject has a Transform, so listing the Transforms reaches every object that
        /// FindObjectsOfType returns.
        /// </summary>
        private static IEnumerable<GameObject> AllObjects()
            => GameObject.FindObjectsOfType<Transform>().Select(t => t.gameObject);

        // ---- Building blocks ----

        private static GameObject Go(string name, Transform parent = null, Vector3 localPosition = default, params Type[] components)
        {
            // Parenting with worldPositionStays false and then setting localPosition places the
            // object relative to its parent.
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>
        /// The fields are written after AddComponent, each by name through EngineLoop.SetField.
        /// </summary>
        private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
                EngineLoop.SetField(component, field, value);
            return component;
        }

        private static GameObject Item(string name, GameObject manager)
        {
            var item = Go(name, manager.transform);
            item.SetActive(false);
            return item;
        }

        private static Text Label(string name, GameObject parent) => Add<Text>(Go(name, parent.transform, Vector3.zero, typeof(RectTransform)));

        private static Renderer Renderer(GameObject go, Material material)
        {
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            return renderer;
        }

        private static void Collider(GameObject go, float radius)
        {
            go.AddComponent<SphereCollider>().radius = radius;
            go.AddComponent<Rigidbody>();
        }

        /// <summary>
        /// The material is named after its shader path, for example "FaceGym/LightBulb".
        /// </summary>
        private static Material Mat(string shader) => new Material(Shader.Find(shader)) { name = shader };

        /// <summary>A blank texture per enum value, named after it, in enum order.</summary>
        private static List<Texture> Textures<TEnum>() where TEnum : struct, Enum
            => Enum.GetNames(typeof(TEnum)).Select(n => (Texture)new Texture2D(4, 4) { name = n }).ToList();

        private static anipalAudioClip Sound(string name, float interval)
        {
            // GetUninitializedObject creates the instance without running any constructor or field
            // initializer, so each field used here is set by hand.
            var sound = (anipalAudioClip)RuntimeHelpers.GetUninitializedObject(typeof(anipalAudioClip));
            sound.name = name;
            sound.clip = new AudioClip(name);
            sound.inteval = interval;
            return sound;
        }

        private static EyeBoundProperty EyeBound(string side, GameObject parent)
        {
            var bound = Go(side + "Bound", parent.transform, Vector3.zero, typeof(RectTransform));
            ((RectTransform)bound.transform).sizeDelta = new Vector2(100, 80);
            return new EyeBoundProperty()
            {
                boundTransform = (RectTransform)bound.transform,
                socketImage = Add<Image>(Go(side + "Socket", bound.transform)),
                pupilImage = Add<Image>(Go(side + "Pupil", bound.transform)),
                warningImage = Add<Image>(Go(side + "Warning", bound.transform)),
            };
        }

        private static PushButton PushButtonPrefab()
        {
            var prefab = Go("PushButton");
            var button = Go("Button", prefab.transform);
            Renderer(button, null);
            Renderer(Go("Frame", prefab.transform), null);
            // The collider and Rigidbody go on the prefab's root, so a ray hit reports the
            // PushButton object itself.
            Collider(prefab, 0.06f);
            var pushButton = Add<PushButton>(prefab, ("button", button), ("rnd", button.GetComponent<Renderer>()));
            EngineLoop.MakePrefab(prefab);
            return pushButton;
        }

        /// <summary>An avatar whose face mesh has the given blend shapes, with its eyes 3 cm apart.</summary>
        private static Avatar AvatarPrefab(string name, IEnumerable<MyShape> shapes)
        {
            // One shape table covers the Face mesh, and the position of each shape in it is its
            // blend shape index, in the order given.
            var prefab = Go(name);
            var face = Go("Face", prefab.transform).AddComponent<SkinnedMeshRenderer>();
            var avatar = Add<Avatar>(prefab, ("leftEye", Go("LeftEye", prefab.transform, new Vector3(-0.03f, 0, 0)).transform),
                ("rightEye", Go("RightEye", prefab.transform, new Vector3(0.03f, 0, 0)).transform));
            avatar.myShapeTables.Add(new Avatar.MyShapeTable() { skinnedMeshRenderer = face, blendShapes = shapes.ToList() });
            EngineLoop.MakePrefab(prefab);
            return avatar;
        }
    }
}
