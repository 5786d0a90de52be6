/*
 * Keeps play near the origin. When this object's z passes Teleport.z, every registered Teleporter
 * is shifted back by Teleport and told the offset, and the teleport count rises. Instance falls
 * back to a scene search when Awake has not yet set it.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class TeleportManager : MonoBehaviour
{
	static TeleportManager instance;
	
	public static TeleportManager Instance
	{
		get
		{
			if (!instance)
            {
                Object[] progsObj = FindSceneObjectsOfType(typeof(TeleportManager));
                if (progsObj.Length > 0)
                {
                    instance = progsObj[0] as TeleportManager;
                }
			}

			return instance;
		}
	}

    void Awake()
    {
        instance = this;
    }
	
	Transform Transform;
	
	public Vector3 Teleport = new Vector3(0, 0, 2000);
	
	void Start()
	{			
        Transform = transform;
	}
	
	List<Teleporter> Teleporters = new List<Teleporter>();
	
	void LateUpdate()
	{
		if(Transform)
		{
			if(Transform.position.z > Teleport.z)
			{
				for(int i = 0; i < Teleporters.Count; ++i)
				{
					var teleported = Teleporters[i];
					
					if(teleported)
					{
						teleported.transform.position -= Teleport;
						teleported.OnTeleport(Teleport);
					}	
				}
                UserStats.TeleportCount++;
			}
		}
	}
	
	public static void Register(Teleporter teleporter)
	{
		Instance.Teleporters.Add(teleporter);
	}
	
	public static void Unregister(Teleporter teleporter)
	{
        // Checks the field rather than the property, so no scene search runs when no manager
        // exists.
        if (instance)
        {
            Instance.Teleporters.Remove(teleporter);
        }
	}
}
