/*
 * A pooled collectible cube that carries a randomly chosen character and is reset through the
 * OnCreated, OnRecreated and OnRecycled overrides. PickedUp asks Raj to join the carried
 * character. If it joins, the food plays particles and destroys itself a second later. Otherwise
 * the character flies off and the food goes back to PrefabPool. While Raj is at boostFly height,
 * LateUpdate pulls the cube toward Raj once it is close in z, and picks it up automatically after
 * half a second of pulling.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
[ExecuteInEditMode]
public class Food : IResetable 
{
    private Bogyo bogyo;
	private bool isHero;

    public Animation visualAnimation;

    public ParticleSystem ps;

    bool hasBogyo;

    Renderer CubeRenderer;

    Transform cube;

    bool picked;
    bool joined;

    float magnetDist = 2000;
    float speed;

    float lastDistance;

    FoodFeeder target;
	
    float magnetTime;
    GameObject cubeMarker;


    bool magneted;
    Vector3 velo;
    void Awake()
    {       
        // ExecuteInEditMode also runs this in the editor, where no character may be spawned.
        if (Application.isPlaying) OnCreated();
        visualAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
        cube = transform.GetChild(0);
    }
	
	public void PickedUp()
	{

        // Repeat calls are ignored until OnRecreated clears picked.
        if (picked) return;

        picked = true;
        hasBogyo = false;
        CubeRenderer.enabled = false;
        collider.enabled = false;

        // The assignment stores the join result in joined as well as testing it.
        if (joined = Raj.Instance.join(bogyo.gameObject))
        {
            StatisticsCollector.Collect(Statistics.FoodPickup);        
            ps.Play();
            StartCoroutine(destroySelf());

            AudioManager.Play(AudioManager.SFX.cube_out);
        }
        else
        {
            StartCoroutine(flyAway());
        }           
	}

    IEnumerator flyAway()
    {
        transform.parent = null;
        bogyo.transform.parent = null;

        float t = 0f;
        // acc_x is +100 or -100. Over the 2-second loop the sideways speed grows to about ±200, so
        // the character drifts off to a random side.
        float acc_x = Mathf.Sign((float)(Gamelogic.random.NextDouble() - 0.5)) * 100f;

        Vector3 velo = Vector3.forward * Raj.Instance.mc.speed;
        velo.y = 0;
        bogyo.StartAnim(eBugAnim.fly);
        while (t < 2)
        {
            t += Time.deltaTime;
            velo.x += acc_x * Time.deltaTime;
            Vector3 newPos = bogyo.transform.position + velo * Time.deltaTime;
            bogyo.transform.LookAt(newPos);
            bogyo.transform.position = newPos;
            yield return 0;
        }
        Destroy(bogyo.gameObject);
        // hasBogyo is already false, so the next OnRecreated fetches a fresh character for this
        // pooled food.
        PrefabPool.Push(Gamelogic.Instance.foodPrefab, gameObject);
    }

    IEnumerator destroySelf()
    {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    void LateUpdate()
    {
        if (!Application.isPlaying) return;
        if (Raj.Instance.currentHeightLevel == Raj.eHeightLevel.boostFly)
        {
            Vector3 diff = Raj.Instance.transform.position - cube.position;

            if (magnetTime > 0.5f)
            {
                if (!picked)
                {
                    PickedUp();
                }
            }
            else if (magneted || diff.z * diff.z < magnetDist)
            {
                if (!magneted)
                {
                    magneted = true;
                    visualAnimation.Stop();
                }
                magnetTime += Time.deltaTime;

                // Moves the cube by three times its offset per second plus the flock velocity, so
                // it closes the gap while keeping pace with Raj.
                velo = diff * 3f + Raj.Instance.flockVelocity;
                cube.position += velo * Time.deltaTime;

            }
        }

  
    }
		
    private void StartAnim()
	{		
		// Starts the clip at a random point so food items don't animate in step.
		visualAnimation[visualAnimation.clip.name].time = visualAnimation[visualAnimation.clip.name].length * (float)Gamelogic.random.NextDouble();
		visualAnimation.Play();
	}
	
	private void StopAnim()
	{
		visualAnimation.Stop();

	}

    public override void OnCreated()
    {
        OnRecreated();
    }

    public override void OnRecreated()
    {          
        collider.enabled = true;
        picked = false;
        joined = false;        
        magneted = false;
        magnetTime = 0f;

        if (!CubeRenderer)
        {
            Transform child = visualAnimation.transform.GetChild(0);            
            CubeRenderer = child.renderer;
        }
        CubeRenderer.enabled = true;
        StartAnim();

        

        //if is bogyo
        if (hasBogyo) return;

        //get a random kind of bogyo
        GameObject garb = Gamelogic.Instance.GetRandomCharacter();
        garb.transform.parent = visualAnimation.transform;

        garb.transform.localPosition = -Vector3.up * 2.5f;
        garb.transform.localRotation = Quaternion.identity;
        bogyo = garb.GetComponent<Bogyo>();

        // The carried character's collider is disabled while it rides inside the food.
        bogyo.collider.enabled = false;
        if (renderer != null) renderer.enabled = false;

        hasBogyo = true;
    }

    public override void OnRecycled()
    {
        cube.localPosition = Vector3.zero;
    }
    
}
