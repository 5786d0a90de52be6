/*
 * A fake shadow held at height y under its parent, keeping its starting rotation. It shrinks as
 * the parent sinks toward y. With y = -25, a parent at 0 or above gives full size, and a parent at
 * -12.5 gives half size. It updates only while visible, and turns itself off at high quality with
 * shadow distance above 100.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

    public float y = -25f;
    Quaternion rot;
    Vector3 normalScale;

    bool useFakeShadow = true;
    void Awake()
    {
        enabled = false;
        rot = transform.rotation;
        normalScale = transform.localScale;
    }
    void Start()
    {
        if (QualitySettings.shadowDistance > 100 && QualityManager.currentLevel == QualityManager.Level.High)
        {
            gameObject.SetActive(false);
            useFakeShadow = false;
            return;
        }
        
		
	}
	
	void LateUpdate () 
    {
        Vector3 p = transform.parent.position;

        float scaling = Mathf.Clamp01((y - p.y) / y);
        transform.localScale = normalScale * scaling;

        p.y = y;
        transform.position = p;
        transform.rotation = rot;
	}

    void OnBecameVisible()
    {
        if (useFakeShadow)
            enabled = true;
    }
    void OnBecameInvisible()
    {
        enabled = false;
    }
}
