/// <summary>
/// A script that runs only while its object is seen; ScriptEnabler calls these.
/// </summary>
public interface IScriptEnablerManaged {
    void OnVisible();
    void OnInvisible();
}
