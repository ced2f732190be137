/*
 * Records and replays input for level tests, driven from a "Testing" scene. One persistent
 * instance follows scene changes. Entering a level in playback mode parses that level's step file
 * into recordedSteps. Returning to the main menu writes any recorded lines to the file and goes
 * back to Testing. RecordStep turns the static mouse fields into one CSV line per step, and
 * PrepareNextStep advances currentStep during playback. The line format written by RecordStep,
 * with invariant-culture numbers and UiElements names, is the one parsed in OnSceneChange.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestRecorder : MonoBehaviour
{
    private string filename = "";
    private Scene currentScene;
    public static TestRecorder instance;
    private static RecordedStep[] recordedSteps = null;
    private static StringBuilder recordedParameters = new StringBuilder();

    // Recording
    public static Vector3 mouseStartPosition = Vector3.zero;
    public static Vector3 mouseEndPosition = Vector3.zero;
    public static List<Vector3> mouseDragPosition = new List<Vector3>();
    public static UiElements uiElement = UiElements.None;
    public static bool isPlayback = false;
    public static bool isRecording = false;

    // Playback
    public static int currentStepNum = 0;
    /// <summary>
    /// Default before any file is loaded: no click points and a delay of 10.
    /// </summary>
    public static RecordedStep currentStep = new RecordedStep(null, 10, false, UiElements.None);

    /// <summary>
    /// The first instance is kept, and any later copy destroys its own object.
    /// </summary>
    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void Start() {
        DontDestroyOnLoad(gameObject);
        SceneManager.activeSceneChanged += OnSceneChange;
        currentScene = SceneManager.GetActiveScene();
    }

    /// <summary>
    /// A step without drag points becomes "x,y,delay,uiElement", which is four fields. A drag
    /// becomes start x,y, then each drag point's x,y, then end x,y, delay and uiElement. Both
    /// branches reset uiElement to None, and the drag branch also empties the drag list for the
    /// next step.
    /// </summary>
    public static void RecordStep(float timeSinceLastStep) {
        if (mouseDragPosition.Count == 0) {
            recordedParameters.AppendLine(mouseStartPosition.x.ToString(CultureInfo.InvariantCulture) + "," +
                                          mouseStartPosition.y.ToString(CultureInfo.InvariantCulture) + "," +
                                          timeSinceLastStep.ToString(CultureInfo.InvariantCulture) + "," +
                                          uiElement);
        }
        else {
            recordedParameters.Append(mouseStartPosition.x.ToString(CultureInfo.InvariantCulture) + "," +
                                      mouseStartPosition.y.ToString(CultureInfo.InvariantCulture) + ",");
            for (int i = 0; i < mouseDragPosition.Count; i++) {
                recordedParameters.Append(mouseDragPosition[i].x.ToString(CultureInfo.InvariantCulture) + "," +
                                          mouseDragPosition[i].y.ToString(CultureInfo.InvariantCulture) + ",");
            }
            recordedParameters.AppendLine(mouseEndPosition.x.ToString(CultureInfo.InvariantCulture) + "," +
                                          mouseEndPosition.y.ToString(CultureInfo.InvariantCulture) + "," +
                                          timeSinceLastStep.ToString(CultureInfo.InvariantCulture) + "," +
                                          uiElement);
            mouseDragPosition.Clear();
        }
        uiElement = UiElements.None;
    }

    /// <summary>
    /// Advancing past the last entry keeps the previous currentStep and only logs a warning. The
    /// last loaded entry is the sentinel step added during parsing.
    /// </summary>
    public static void PrepareNextStep() {
        currentStepNum++;
        if (currentStepNum < recordedSteps.Length) {
            currentStep = recordedSteps[currentStepNum];
        }
        else {
            Debug.LogWarning("Level failed to finish. Recorded steps are either incomplete or there was an error during playback.");
        }
    }

    private void OnGUI() {
        if (currentScene == SceneManager.GetSceneByName("Testing")) {
            // Each toggle shows the opposite of the other flag, so the two modes stay exclusive.
            // Starting with both false, playback is selected.
            isPlayback = GUILayout.Toggle(!isRecording, "Playback");
            isRecording = GUILayout.Toggle(!isPlayback, "Recording");
            for (int i = 1; i <= 18; i++) {
                if (GUILayout.Button("Level " + i)) {
                    // Playback needs an existing LevelNSteps.txt in the working directory, while
                    // recording can start on any of the 18 levels.
                    if ((isPlayback && File.Exists("Level" + i + "Steps.txt")) || isRecording) {
                        SceneManager.LoadScene("Level" + i);
                    }
                    else {
                        Debug.LogWarning("Level has not been recorded.");
                    }
                }
            }
        }
    }

    private void OnSceneChange(Scene oldScene, Scene newScene) {
        currentScene = newScene;
        // Reaching the main menu ends a test run. Recorded lines are saved under the file name of
        // the previous level, and control returns to Testing.
        if (currentScene == SceneManager.GetSceneByName("MainMenu")) {
            SaveStepsToFile();
            SceneManager.LoadScene("Testing");
        }
        else {
            if (currentScene != SceneManager.GetSceneByName("Testing")) {
                // filename is set for every scene other than Testing and MainMenu, so it names the
                // level that is saved later.
                filename = newScene.name + "Steps.txt";
                if (isPlayback) {
                    currentStepNum = 0;
                    using (StreamReader streamReader = new StreamReader(filename)) {
                        // One slot per line of the file, plus one for the sentinel step appended
                        // after the loop.
                        recordedSteps = new RecordedStep[File.ReadAllLines(filename).Length + 1];
                        string line = "";
                        while ((line = streamReader.ReadLine()) != null) {
                            string[] words = line.Split(',');
                            // Four fields are a tap and more are a drag. Drag points are the
                            // leading x,y pairs: 8 fields give (8 - 2) / 2 = 3 points, with the
                            // delay at index 6 and the element at index 7. A line with fewer than
                            // four fields still takes a slot, which keeps its default value.
                            if (words.Length == 4) {
                                recordedSteps[currentStepNum] = new RecordedStep(new[] { new Vector3(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture)) }, float.Parse(words[2], CultureInfo.InvariantCulture), false,
                                                                                (UiElements)System.Enum.Parse(typeof(UiElements), words[3]));
                            }
                            else if (words.Length > 4) {
                                Vector3[] points = new Vector3[(words.Length - 2) / 2];
                                for (int i = 0; i < (words.Length - 2) / 2; i++) {
                                    points[i] = new Vector3(float.Parse(words[2 * i], CultureInfo.InvariantCulture), float.Parse(words[2 * i + 1], CultureInfo.InvariantCulture));
                                }
                                recordedSteps[currentStepNum] = new RecordedStep(points, float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), true,
                                                                                (UiElements)System.Enum.Parse(typeof(UiElements), words[words.Length - 1]));
                            }
                            currentStepNum++;
                        }
                        // The sentinel adds a zero point with a 5 s delay after the last recorded
                        // step. The counter then returns to 0 so playback starts at the first
                        // step.
                        recordedSteps[currentStepNum] = new RecordedStep(new[] { Vector3.zero }, 5, false, UiElements.None);
                        currentStep = recordedSteps[0];
                        currentStepNum = 0;
                    }
                }
            }
        }
    }

    private void OnApplicationQuit() {
        if (isRecording) {
            SaveStepsToFile();
        }
    }

    private void SaveStepsToFile() {
        if (recordedParameters.Length > 0) {
            // StreamWriter replaces any existing file. The buffer is emptied afterwards so the
            // next level starts fresh, and nothing is written when no steps were recorded.
            using (StreamWriter outputFile = new StreamWriter(filename)) {
                outputFile.Write(recordedParameters);
                recordedParameters.Length = 0;
            }
        }
    }
}

/// <summary>
/// One step of a recording. It holds the point list (a single point for a tap, the whole path for a
/// drag), the delay recorded before the step, a drag flag and its UiElements value.
/// </summary>
public struct RecordedStep {
    public Vector3[] stepClickLocations;
    public float delay;
    public bool isDragStart;
    public UiElements uiElement;

    public RecordedStep(Vector3[] stepClickLocations, float delay = 0, bool isDragStart = false, UiElements uiElement = UiElements.None) {
        this.stepClickLocations = stepClickLocations;
        this.delay = delay;
        this.isDragStart = isDragStart;
        this.uiElement = uiElement;
    }
}
