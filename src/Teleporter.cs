/*
 * A base component that registers with TeleportManager in Awake and unregisters in OnDestroy;
 * subclasses override OnTeleport to react to the shift.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public virtual void Awake()
    {
        TeleportManager.Register(this);
    }
    
    public virtual void OnDestroy()
    {
        TeleportManager.Unregister(this);
    }

    public virtual void OnTeleport(Vector3 diff)
    {      
    }
}
