/*
 * Shows a circular countdown bar for each active pickup, stacked downward from this object's
 * position in the order the pickups were collected. PickupCollected appends a type and places its
 * bar in the next slot. PickupRemoved hides a bar and closes the gap. Update reads each visible
 * type's remaining time from PickupManager to fill its bar and pulse its size near the end. Start
 * also moves the camera's pickup target to this GUI's screen spot.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupGUI : MonoBehaviour {

    /************************************************************
     *              INSPECTOR FIELDS
     ***********************************************************/
    public CircularProgressbar shield;
    public CircularProgressbar magnet;
    public CircularProgressbar rocket;
    public CircularProgressbar shoot;
    /// <summary>
    /// Scale bounds for the end-of-effect pulse in Update; the z scale stays -1 throughout.
    /// </summary>
    private float minIconSize = 9f;
    private float maxIconSize = 15f;
    /************************************************************
     *              CLASS FIELDS
     ***********************************************************/
    Dictionary<Pickup.ePickupType, CircularProgressbar> pickupDict;

    public float pickupHeight = 100f;
    // order of show pickups
    List<Pickup.ePickupType> visiblePickups;

    void Awake()
    {
        visiblePickups = new List<Pickup.ePickupType>();

        shield.gameObject.SetActive(false);
        magnet.gameObject.SetActive(false);
        rocket.gameObject.SetActive(false);
        shoot.gameObject.SetActive(false);

        // Only these four types have bars; any other type passed to PickupCollected or
        // PickupRemoved makes the dictionary lookup throw.
        pickupDict = new Dictionary<Pickup.ePickupType, CircularProgressbar>()
		{
			{ Pickup.ePickupType.shield, shield },
			{ Pickup.ePickupType.magnet, magnet },
			{ Pickup.ePickupType.speedBoost, rocket },
			{ Pickup.ePickupType.shoot, shoot }
		};
    }

    void Start()
    {
        Vector3 p = transform.position;
        // Going through viewport space puts the main camera's pickup target on the same screen
        // point where the menu camera shows this GUI, at depth 10.
        p.z = 10;
        Cam.Instance.pickuptarget.transform.position = Camera.main.ViewportToWorldPoint(IngameMenu.Instance.camera.WorldToViewportPoint(p));
    }

    public void PickupCollected(Pickup.ePickupType pt)
    {
        visiblePickups.Add(pt);

        CircularProgressbar obj = pickupDict[pt];
        // The slot index is the new count minus one, so the third visible pickup sits 2 *
        // pickupHeight (200 by default) below this object.
        obj.transform.position = transform.position - Vector3.up * pickupHeight * (visiblePickups.Count-1);
        obj.gameObject.SetActive(true);
        // A fresh pickup starts with a full bar until Update takes over.
        obj.Value = 1f;
    }
	
	public void PickupRemoved(Pickup.ePickupType pt)
	{
        if (visiblePickups.Contains(pt))
        {
            visiblePickups.Remove(pt);
            pickupDict[pt].gameObject.SetActive(false);

            // With nothing left there is nothing to re-slot.
            if (visiblePickups.Count == 0)
                return;

            // Survivors are re-slotted by list index, so the bars below shift up to fill the
            // removed slot.
            for (int i = 0; i < visiblePickups.Count; i++)
            {
                pickupDict[visiblePickups[i]].transform.position = transform.position - Vector3.up * pickupHeight * i;
            }
        }
    }

    void Update()
    {
        if (visiblePickups.Count == 0)
            return;

        for (int i = 0; i < visiblePickups.Count; i++)
        {
            Pickup.ePickupType pt = visiblePickups[i];
            float actDuration = PickupManager.Instance.pickupDict[pt].ActDuration;
            // Under half a second left, the bar is emptied and shrunk once; the Value check stops
            // that from being rewritten every frame.
            if (actDuration < 0.5f && pickupDict[pt].Value != 0f)
            {
                pickupDict[pt].Value = 0f;
                pickupDict[pt].transform.localScale = new Vector3(minIconSize, minIconSize, -1);
            }
            else if (actDuration >= 0.5f && actDuration != pickupDict[pt].Value)
            {

                float tempSize = minIconSize;
                // In the last 3.3 seconds the size follows the fractional second: at 2.0 s left
                // the lerp factor is 1 and the size is 15, at 2.5 s it is 0 and the size is 9, and
                // at 2.25 or 2.75 s the size is 12.
                if (actDuration <= 3.3f) // last 3 secs scaleup-down icon)
                {
                    float percent = actDuration % 1f;
                    if (percent < 0.5f)
                    {
                        tempSize = Mathf.Lerp(minIconSize, maxIconSize, 1 - percent * 2);
                    }
                    else
                    {
                        tempSize = Mathf.Lerp(minIconSize, maxIconSize, percent * 2 - 1);
                    }
                }

                pickupDict[pt].transform.localScale = new Vector3(tempSize, tempSize, -1);
                // The fill is the fraction of time remaining, e.g. 4 s left of a 10 s pickup gives
                // 0.4.
                pickupDict[pt].Value = actDuration / PickupManager.Instance.pickupDict[pt].Duration;
            }
        }
    }
}
