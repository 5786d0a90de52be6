/*
 * Thins out sibling minefields and hands the surviving field's bomb positions to the UFO when Raj
 * gets close. OnEnable arms a frame counter, and on the next Update init draws activationRandom,
 * gathers the siblings under the same parent and creates the UFO if none exists. On the following
 * Update the field deactivates itself if any active sibling has an equal or higher draw; a field
 * that passes clears its list. Once Raj's z exceeds ufoStartPos z by more than 100, the bombs are
 * passed to UFO.Plant a single time.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineField : MonoBehaviour {
    public List<Transform> bombs;    
    public Transform ufoStartPos;

    List<MineField> brothers;
    bool isTargeted;
    float ufoStart = 100;

    public static float plantDistance = 100;
    
    public float activationRandom { get; private set; }

    int frame = -1;

    public static bool MineFieldsEnabled = true;

    void init() {
        activationRandom = (float)Gamelogic.random.NextDouble();
        
        brothers = new List<MineField>();
        for (var i = 0; i < transform.parent.childCount; ++i) {
            var t = transform.parent.GetChild(i).GetComponent<MineField>();
            if (t != null && t != this) {
                brothers.Add(t);
            }
        }

        if (UFO.Instance == null) {
            var g = Instantiate(Gamelogic.Instance.UFO_prefab) as GameObject;
        }

        isTargeted = false;
    }

	void Update () {
        // A frame of -1 means not enabled; OnEnable sets it to 0, so the next Update runs init.
        if (frame == -1) return;

        frame++;
        // The update that runs init does nothing else.
        if (frame == 1) {
            init();
            return;
        }        

        if (!MineFieldsEnabled) {
            this.gameObject.SetActive(false);
            return;
        }

        if (brothers.Count != 0) {
            for (var i = 0; i < brothers.Count; ++i) {
                if (MineFieldsEnabled) {
                    if (brothers[i].gameObject.activeInHierarchy) {
                        // An equal draw counts against this field, so a tie deactivates it.
                        if (brothers[i].activationRandom >= activationRandom) {
                            this.gameObject.SetActive(false);
                            return;
                        }
                    }
                } else {
                    this.gameObject.SetActive(false);
                    return;
                }
            }
            // Clearing the list means the comparison runs only on the first pass after init.
            brothers.Clear();
        }

        if (!isTargeted) {
            // For example, with ufoStartPos at z 500, planting starts once Raj passes z 600.
            if (Raj.Instance.transform.position.z - ufoStart > ufoStartPos.position.z) {
                isTargeted = true;
                UFO.Instance.Plant(ufoStartPos, bombs);
            }
        }        
	}

    void OnEnable() {
        frame = 0;
    }

    void OnDiasable() {
        frame = -1;
    }
}
