using UnityEngine;

/// <summary>
/// The tutorial run. Each track piece the flock enters is a task: where it was entered and at which
/// height are kept, and a flock lost in a task is brought back there (Raj.tutorialSaveMe). Once the
/// tutorial pieces are done and the flock reaches the save zone after them, the tutorial is off.
/// </summary>
public class Tutorial : MonoBehaviour {

    public enum eOtherTutorial { heroAbilityTap }

    // read in other objects' Awake, so it depends on the settings only
    public static bool IsTutorialMode {
        get { return UserStats.settings_tutorial == 1; }
    }

    public static Tutorial Instance { get; private set; }

    // a black overlay whose animation fades it in
    public Animation fader;

    public Vector3 SavePoint { get; private set; }
    public Raj.eHeightLevel taskHeightLevel { get; private set; }

    MapFragment task;

    void Awake() {
        Instance = this;
        fader.gameObject.SetActive(false);
    }

    void Update() {
        if (!IsTutorialMode) return;

        if (MapGenerator.Instance.Current != task) {
            task = MapGenerator.Instance.Current;
            SavePoint = Raj.Instance.mc.mover.transform.position;
            taskHeightLevel = Raj.Instance.currentHeightLevel;
        }

        TutorialState ts = StateMachine.Instance.GetState(States.Tutorial) as TutorialState;
        if (ts.TutorialEnd && MapGenerator.Instance.CurrentFragmentState == States.Win) {
            UserStats.settings_tutorial = 0;
            UserStats.SaveStats();
        }
    }

    public void StartFading() {
        fader.gameObject.SetActive(true);
        fader.Play();
    }

    // the flock is back at the task's start: the screen clears and the task goes on from there
    public void OnSaveMe() {
        fader.gameObject.SetActive(false);
    }

    public static void setOtherTutorialShown(eOtherTutorial t) {
        UserStats.otherTutorials |= 1 << (int)t;
    }
}
