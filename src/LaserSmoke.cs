/*
 * Fades a particle effect out and then destroys it. Stop records the delay and the starting alpha.
 * Update then scales alpha linearly down to zero; with a delay of 2, alpha is half after 1 second.
 */
using UnityEngine;

public class LaserSmoke : MonoBehaviour
{
    private float stopDelay = -1f;
    private float sd;
    private Color startColor;
    private Vector3 vol;
    private float a;
    public void Stop(float delay)
    {
        stopDelay = delay;
        sd = delay;
        startColor = particleSystem.startColor;
        a = startColor.a;
    }

    void Update()
    {
        if (stopDelay > 0)
        {
            stopDelay -= Time.deltaTime;
            if (stopDelay <= 0)
            {
                Destroy(gameObject);
            }
            startColor.a = a * (stopDelay / sd);
            particleSystem.startColor = startColor;
        }
    }
}
