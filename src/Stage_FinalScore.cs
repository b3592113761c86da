/*
 * Shows the final score for the chosen difficulty and keeps one best score per difficulty in a
 * comma-separated file under the data path. InitStage loads the saved scores into a three-slot
 * array indexed by difficulty. StageStart scales the score, saves it if it beats that slot, and
 * plays a hint sequence ending with the replay button. The replay button scrolls the hint away and
 * returns to the demo stage.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace FaceGym
{
    [System.Serializable]
    public class Stage_FinalScore : Stage
    {
        PushButton ReplayPushButton;
        private string directoryPath, filePath;
        /// <summary>
        /// One slot per difficulty cast to int; slots missing from the file stay 0.
        /// </summary>
        private float[] highestRecordedScores = new float[3];

        public override void InitStage()
        {
            ReplayPushButton = pm.pushButtonGenerator.CreateButton(PushButtonTextureID.Restart, Scroll, Color.red, 1.0f);
            directoryPath = Application.dataPath + "/FaceGym/Data/";
            filePath = directoryPath + "score.anidat";
            if (!File.Exists(filePath))
                return;

            using (var Reader = new StreamReader(filePath))
            {
                var line = Reader.ReadLine().Split(',');
                for (int i = 0; i < line.Length; i++)
                {
                    // The saved line ends with a comma, so "120,0,45," splits into four fields,
                    // and the empty last field stops the loop.
                    if (line[i] == string.Empty)
                        break;
                    highestRecordedScores[i] = float.Parse(line[i]);
                }
            }
        }

        public override void StageStart()
        {
            pm.eyeInteraction.enabled = true;
            pm.pushButtonGenerator.SetVisibility(true);
            pm.hintManager.gameObject.SetActive(true);
            bool highestRecorded = false;
            // Scales by 100 and truncates to a whole number, so a score of 2 becomes 200. StageEnd
            // resets the score to 0 before the next pass.
            pm.gameManager.score = pm.gameManager.score == 0 ? 0 : (int)(pm.gameManager.score * 100);
            if (pm.gameManager.score > highestRecordedScores[(int)pm.faceballProperty.difficulty])
            {
                SaveHighestScore();
                highestRecorded = true;
            }
            var texts = new List<string>() {
                            pm.faceballProperty.difficulty.ToString() + " Level" + "\nScore: " + pm.gameManager.score +
                                (highestRecorded ? "\n(Highest Recorded)" : "\nHighest Recorded: " + highestRecordedScores[(int)pm.faceballProperty.difficulty])
                        };

            // The steps run in order: scroll down, type the score text, then show the replay
            // button.
            new ActionSequenceProperty("Hint Manager")
                .AddAction("Scroll On", pm.hintManager.ScrollDown)
                .AddAction("Type", x => pm.hintManager.Type(texts, x))
                .AddAction("ShowExitBtn", x => ReplayPushButton.gameObject.SetActive(true))
                .StartActionSequence();
        }

        public override void StageEnd()
        {
            pm.gameManager.score = 0;
            pm.eyeInteraction.enabled = false;
            ReplayPushButton.gameObject.SetActive(false);
            pm.hintManager.gameObject.SetActive(false);
        }

        private void Scroll()
        {
            pm.hintManager.ScrollUp(
                () => pm.stageManager.ChangeStage(StageIndex.Demo)
            );
        }

        private void SaveHighestScore()
        {
            highestRecordedScores[(int)pm.faceballProperty.difficulty] = pm.gameManager.score;

            string saveData = string.Empty;
            for (int i = 0; i < highestRecordedScores.Length; i++)
            {
                // Writes all three slots, each followed by a comma, and replaces the whole file.
                saveData += highestRecordedScores[i].ToString() + ",";
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            File.WriteAllText(filePath, saveData);
        }
    }
}
