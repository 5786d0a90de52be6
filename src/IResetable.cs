/*
 * Base MonoBehaviour whose empty virtual hooks pooled objects override.
 */
using UnityEngine;

public class IResetable: MonoBehaviour
{
    public virtual void OnCreated()
    {
    }

    public virtual void OnRecreated()
    {
    }

    public virtual void OnRecycled()
    {
    }
}
