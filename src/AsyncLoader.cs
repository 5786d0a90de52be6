/*
 * Loads the "MapGeneratorTest" scene in the background with activation held back, publishes its
 * progress, and lets a caller switch to it later. Awake sets the static Instance and resets state.
 * Start launches the load coroutine once. Update mirrors the load progress until the scene counts
 * as ready. ActivateScene releases activation, and starts the load first if Start has not run yet.
 */
using UnityEngine;
using System.Collections;

public class AsyncLoader : MonoBehaviour 
{	

    public static AsyncLoader Instance { get; private set; }
    public bool isSceneReadyToActivate { get; private set; }
    public float progress { get; private set; }

     AsyncOperation async;
     /// <summary>
     /// Set by Start so the load coroutine is launched once, whether Unity or ActivateScene calls
     /// Start first.
     /// </summary>
     bool started;
    
    void Awake()
    {
        Instance = this;
        isSceneReadyToActivate = false;
        progress = 0;
    }
    
    // Use this for initialization
	void Start () 
    {
        if (!started)
        {
            started = true;
            StartCoroutine(LoadMGTAsync());
        }	
	}

    IEnumerator LoadMGTAsync()
    {
        async = Application.LoadLevelAsync("MapGeneratorTest");
        // With activation held, Unity stops progress at 0.9 and isDone stays false until
        // ActivateScene allows it; Update takes 0.9 as ready.
        async.allowSceneActivation = false;

        yield return async;
    }


    void Update()
    {
        if (async != null && !isSceneReadyToActivate)
        {
            progress = async.progress;

            if (async.isDone || async.progress >= 0.9f)
            {
                isSceneReadyToActivate = true;
                // Reported as 1 so a progress bar reads full, though Unity itself stops at 0.9
                // here.
                progress = 1;
            }
        }
    }


    public void ActivateScene()
    {

        // Lets activation be requested before Unity's own Start; that later Start then sees
        // started and does not load twice.
        if (!started)
        {
            Start();
        }

        async.allowSceneActivation = true;

    }
	
}
