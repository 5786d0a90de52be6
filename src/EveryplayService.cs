using System.Collections.Generic;

/// <summary>
/// The game's calls into the Everyplay recorder; each does nothing where recording is not supported
/// or (stop, pause, resume) nothing is being recorded.
/// </summary>
public static class EveryplayService {

    public static bool IsSupported {
        get { return Everyplay.IsSupported(); }
    }

    public static bool IsRecording {
        get { return Everyplay.IsRecording(); }
    }

    public static void Start() {
        if (IsSupported) Everyplay.StartRecording();
    }

    public static void Stop() {
        if (IsRecording) Everyplay.StopRecording();
    }

    public static void Pause() {
        if (IsRecording) Everyplay.PauseRecording();
    }

    public static void Resume() {
        if (IsRecording) Everyplay.ResumeRecording();
    }

    public static void Show() {
        if (IsSupported) Everyplay.Show();
    }

    public static void Share() {
        if (IsSupported) Everyplay.ShowSharingModal();
    }

    public static void setMetadata(Dictionary<string, object> metadata) {
        if (IsSupported) Everyplay.SetMetadata(metadata);
    }
}
