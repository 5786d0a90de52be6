using UnityEngine;

/// <summary>
/// Sits with the renderer of a trap: when the renderer comes into view or leaves it, the managed
/// scripts of the trap (this object and its children) are told.
/// </summary>
public class ScriptEnabler : MonoBehaviour {

    void OnBecameVisible() {
        tell(true);
    }

    void OnBecameInvisible() {
        tell(false);
    }

    void tell(bool visible) {
        foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>()) {
            IScriptEnablerManaged s = m as IScriptEnablerManaged;
            if (s == null) continue;
            if (visible) s.OnVisible();
            else s.OnInvisible();
        }
    }
}
