// Starts the program: builds the scene, then runs the frame loop on the headset's and the
// controller's input typed on stdin, one command a line, until the program quits or input ends.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using ViveSR;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace FaceGym.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Each flag is looked for anywhere in args. If a flag is missing, that tracker counts
            // as supported.
            var scene = Scene.Load(!args.Contains("--no-eye"), !args.Contains("--no-lip"));
            string line;
            // QuitRequested is checked before reading, so no line is read once a quit is asked
            // for. A null from ReadLine means input has ended.
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Only bad numbers, unknown enum names (Enum.Parse throws ArgumentException) and
                // missing words (IndexOutOfRangeException from words[n]) are reported. After that
                // the loop reads the next line. Any other exception ends the program.
                try
                {
                    Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("Cannot read \"" + line + "\": " + e.Message);
                }
            }
            if (EngineLoop.QuitRequested)
                Console.WriteLine("The program has quit.");
        }

        private static void Run(Scene scene, string[] words)
        {
            // RemoveEmptyEntries turns a blank line, or one of only spaces, into an empty array,
            // which is ignored here.
            if (words.Length == 0)
                return;
            switch (words[0])
            {
                case "frames": scene.Frames(int.Parse(words[1])); break;
                case "seconds": scene.Seconds(Number(words[1])); break;
                // The touchpad axis is read only when both x and y follow the button name. With
                // "press touchpad 0.5" it stays zero.
                case "press": scene.Press(words[1], words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : Vector2.zero); break;
                case "release": scene.Release(words[1]); break;
                case "eye": Headset.EyeWeightings[Enum.Parse<EyeShape_v2>(words[1])] = Number(words[2]); break;
                case "lip": Headset.LipWeightings[Enum.Parse<LipShape_v2>(words[1])] = Number(words[2]); break;
                case "lipimage": Array.Fill(Headset.LipImage, byte.Parse(words[1])); break;
                case "look":
                case "point":
                    // "none" gives a null target. For look, that means straight ahead; for point,
                    // nothing is done.
                    var target = words[1] == "none" ? null : scene.Find(words[1]);
                    if (target == null && words[1] != "none")
                        Console.WriteLine("Nothing called " + words[1] + " is shown.");
                    else if (words[0] == "look")
                        scene.Look(target);
                    else if (target != null)
                        scene.Point(target);
                    break;
                case "pupil":
                    var pupil = new Vector2(Number(words[2]), Number(words[3]));
                    // Any side word other than "left" sets the right pupil. Likewise, tracked
                    // counts any value other than "on" as off.
                    if (words[1] == "left") Headset.LeftPupil = pupil; else Headset.RightPupil = pupil;
                    break;
                case "tracked":
                    if (words[1] == "left") Headset.LeftTracked = words[2] == "on"; else Headset.RightTracked = words[2] == "on";
                    break;
                case "head":
                    scene.head.transform.position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                    // The optional fourth number is yaw in degrees. Pitch and roll are always
                    // zero.
                    scene.head.transform.rotation = Quaternion.Euler(0, words.Length > 4 ? Number(words[4]) : 0, 0);
                    break;
                case "show": Console.WriteLine(scene.Show()); break;
                default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse with a dot whatever the machine's locale is.
        /// </summary>
        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    }
}
