/*
 * Supplies the track with map fragments. Awake builds per-difficulty prefab tables,
 * pre-instantiates one pooled copy of each prefab, and registers the difficulty states that choose
 * prefabs through GetFragment and GetRelaxFragment. GetNextFragment asks the current state for a
 * fragment and chains its spline onto the previously generated one. Update keeps generating ahead
 * while the end of LastGeneratedFragment is within camera range, and returns queued fragments to
 * the pool once they leave view. SetCurrent makes a fragment current, discards untaken branches,
 * and attaches one exit, or two at a crossroads.
 */
using Assets.Scripts;
using ChannelAPI;
using GA;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MapGenerator : MonoBehaviour, IMapFragmentProvider
{
    private SplineComposer SplineComposer;

    public Raj raj;

    public KamuGrassGenerator kamuFAK;

    public static MapGenerator Instance { get; private set; }

    public MapFragment StartFragment;

    public int LengthOfEasyRelax = 200;

    public int LengthOfHardRelax = 120;

    public float LengthOfWin = 300;

    /// <summary>
    /// IsVisibleBy treats points more than this far ahead of the camera on z as out of range, which
    /// bounds how far Update pregenerates.
    /// </summary>
    public float maxCacheLength = 1000;

    public int MinSaveZoneDist = 7000;

    public int MaxSaveZoneDist = 12000;

    public MapFragment[] EasyFragments;

    /// <summary>
    /// Easy entries followed by Hard entries, built in Awake; it reuses those prefabs, so the
    /// caching loop skips it.
    /// </summary>
    private MapFragment[] ModerateFragments;
    public MapFragment[] HardFragments;
    public MapFragment[] RelaxFragments;
    public MapFragment[] WinFragments;
    public MapFragment[] SaveFragments;
    /// <summary>
    /// Relax fragments grouped by their spline's zlength truncated to int, so GetRelaxFragment can
    /// ask for a given length.
    /// </summary>
    private Dictionary<int, List<MapFragment>> rfrags;
    [HideInInspector]
    public FragmentDifficulty CurrentDifficulty;
    public int MinRepeatOfMedium = 3;
    public int MaxRepeatOfMedium = 6;

    [HideInInspector]
    public FragmentBasedAlgorithmParam AlgorithParam;
    public MapFragment[] TutorialSequence;

    /// <summary>
    /// Indexed by the byte value of FragmentDifficulty, so lookups depend on that enum matching the
    /// order of the array built in Awake.
    /// </summary>
    MapFragment[][] Fragments;
    FragmentBasedAlgorithm Algorithm;

    public MapFragment[] this[FragmentDifficulty diff]
    {
        get
        {
            return Fragments[(byte)diff];
        }
    }

    public MapFragment Current
    {
        get;
        private set;
    }

    MapFragment BackupFragment;

    List<MapFragment> removableFragments;
    public States CurrentFragmentState { get; private set; }
    [HideInInspector] public List<MapFragment> ExitFragments = new List<MapFragment>();
    Spline lastSpline;

    List<MapFragment> pregeneratedFragments = new List<MapFragment>();

    /// <summary>
    /// Last index picked from each table, passed to ExclusiveRandom so a table never yields the
    /// same entry twice in a row; -1 excludes nothing on the first pick.
    /// </summary>
    int[] lastIdxs = new int[] { -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// Idle fragment instances, one stack per prefab UniqueID.
    /// </summary>
    Dictionary<int, Stack<IMapFragment>> RecycleBin = new Dictionary<int, Stack<IMapFragment>>();

    private void Awake()
    {
        Instance = this;
        SplineComposer = GetComponent<SplineComposer>();
        AlgorithParam = GetComponent<FragmentBasedAlgorithmParam>();

        removableFragments = new List<MapFragment>();

        // For example, 3 easy and 2 hard prefabs give 5 entries: easy at 0 to 2, hard at 3 to 4.
        ModerateFragments = new MapFragment[EasyFragments.Length + HardFragments.Length];
        for (int i = 0; i < EasyFragments.Length; i++) ModerateFragments[i] = EasyFragments[i];
        for (int i = 0; i < HardFragments.Length; i++) ModerateFragments[EasyFragments.Length + i] = HardFragments[i];

        Fragments = new MapFragment[][] { new MapFragment[] { StartFragment }, EasyFragments, ModerateFragments, HardFragments, RelaxFragments, WinFragments, SaveFragments, TutorialSequence };

        //cache all
        CachedFragment cf;
        // Each prefab is kept in the pool on recycle and keyed by its instance ID. The ContainsKey
        // check means a prefab listed in two tables gets only one pre-made instance, because
        // GetFragmentInstance creates the key.
        for (int i = 0; i < Fragments.Length; i++)
            if (i != 2)
                for (int j = 0; j < Fragments[i].Length; j++)
                {
                    cf = Fragments[i][j].GetComponent<CachedFragment>();
                    cf.DestroyOnRecycle = false;
                    cf.UniqueID = Fragments[i][j].GetInstanceID();
                    if (!RecycleBin.ContainsKey(cf.UniqueID)) RecycleFragment(GetFragmentInstance(Fragments[i][j].GetComponent<CachedFragment>()));
                }

        Algorithm = new FragmentBasedAlgorithm(this, AlgorithParam);
        // Every finished spline reaches the composer, but crossEnter splines are not reported to
        // the algorithm.
        raj.mc.mover.OnEnd2 += new Action<Spline>((s) =>
        {
            if (s.SplineType != Spline.eType.crossEnter)
                Algorithm.ReachedEndOfSpline(s);

            SplineComposer.MoverOnEnd2(s);
        });

        {
            // Each relax spline's zlength must truncate to one of these four keys, or the indexer
            // below throws during Awake.
            rfrags = new Dictionary<int, List<MapFragment>>();
            rfrags.Add(25, new List<MapFragment>());
            rfrags.Add(50, new List<MapFragment>());
            rfrags.Add(100, new List<MapFragment>());
            rfrags.Add(200, new List<MapFragment>());

            for (int i = 0; i < RelaxFragments.Length; i++)
            {
                rfrags[(int)RelaxFragments[i].Spline.zlength].Add(RelaxFragments[i]);
            }
        }
        StateMachine.Instance.MapFragmentProvider = this;

        StartState initialst = null;
        // In tutorial mode the start state hands over to the tutorial sequence instead of Easy.
        if (Tutorial.IsTutorialMode)
        {
            initialst = new StartState(States.Tutorial);
            StateMachine.Instance.SetState(States.Tutorial, new TutorialState(TutorialSequence));
        }
        else initialst = new StartState(States.Easy);

        StateMachine.Instance.SetState(States.Start, initialst);
        StateMachine.Instance.SetState(States.Easy, new EasyState(MinSaveZoneDist, MaxSaveZoneDist, LengthOfEasyRelax));
        // The medium repeat count is drawn once here, between MinRepeatOfMedium and
        // MaxRepeatOfMedium.
        StateMachine.Instance.SetState(States.Medium, new MediumState(MinSaveZoneDist, MaxSaveZoneDist, LengthOfHardRelax, LengthOfEasyRelax, Gamelogic.random.Next(MinRepeatOfMedium, MaxRepeatOfMedium)));
        StateMachine.Instance.SetState(States.Hard, new HardState(MinSaveZoneDist, MaxSaveZoneDist, LengthOfHardRelax));
        StateMachine.Instance.SetState(States.Relax, new RelaxState());
        StateMachine.Instance.SetState(States.Win, new WinState((int)LengthOfWin));

        // Runs only after every state above is registered, since switching looks the state up.
        StateMachine.Instance.SwitchTo(States.Start);

        CachedFragment.visibilityMinZ = -200;
        CachedFragment.visibilityMaxZ = 600;
    }

    private void Start()
    {
        Algorithm.Start();
    }
    public MapFragment GetNextPregeneratedFragment()
    {
        MapFragment mf = null;

        // Queued fragments come out in generation order; with none queued, one is generated on
        // demand.
        if (pregeneratedFragments.Count > 0)
        {
            mf = pregeneratedFragments[0];
            pregeneratedFragments.RemoveAt(0);

            return mf;
        }
        mf = GetNextFragment();
        return mf;
    }

    /// <summary>
    /// A piece still waiting here is not in its final place: SetCurrent chains it onto its
    /// predecessor's real end (after a crossroads, the branch taken) when it takes it.
    /// </summary>
    public bool IsWaiting(MapFragment mf)
    {
        return pregeneratedFragments.Contains(mf);
    }

    public void InsertSaveFragment()
    {
    }

    void Update()
    {
        // After RemoveAt, i-- keeps the index on the element that shifted down into the freed
        // slot.
        for (int i = 0; i < removableFragments.Count; i++)
            if (!removableFragments[i].GetComponent<CachedFragment>().IsVisible(Cam.Instance.Camera))
            {
                RecycleFragment(removableFragments[i].GetComponent<CachedFragment>());
                removableFragments.RemoveAt(i--);
            }

        var lgf = LastGeneratedFragment as CachedFragment;
        // The tested point is the last fragment's first node pushed forward by its zlength, its
        // end. With the camera at z 0 and maxCacheLength 1000, an end at z 800 adds a fragment
        // this frame, but one at z 1200 does not.
        if (lgf && IsVisibleBy(Cam.Instance.Camera, lgf.GetComponent<MapFragment>().Spline.nodes[0].transform.position + Vector3.forward * lgf.GetComponent<MapFragment>().Spline.zlength))
            pregeneratedFragments.Add(GetNextFragment());
    }

    public bool IsVisibleBy(Camera cam, Vector3 pos)
    {
        // Only z is compared: a point counts when it lies between the camera's z and
        // maxCacheLength beyond it, and a missing camera counts as nothing visible.
        if (!cam) return false;
        var cp = cam.transform.position;
        if (cp.z > pos.z) return false;
        if (cp.z + maxCacheLength < pos.z) return false;

        return true;
    }

    public MapFragment GetNextFragment()
    {
        MapFragment mf = (StateMachine.Instance.Current.GetNextFragment() as CachedFragment).GetComponent<MapFragment>();
        // lastSpline is null only for the first fragment, which has nothing to chain onto.
        if (lastSpline != null) SplineComposer.ContinueSpline(lastSpline, mf.Spline);
        lastSpline = mf.Spline;
        lastSpline.TransformPoints();

        kamuFAK.OnSplineVisible(lastSpline);
        return mf;
    }

    public void SetCurrent(MapFragment current)
    {
        // Repeat calls for the same fragment change nothing.
        if (Current == current) return;

        //--destroy unneeded fragment
        for (int i = 0; i < ExitFragments.Count; i++)
        {
            var ci = ExitFragments[i];
            // Exits not taken, such as the other branch of a crossroads, are destroyed outright
            // rather than pooled.
            if (ci != current)
            {
                var cf = ci.GetComponent<CachedFragment>();
                if (cf) cf.OnDeactivated();

                SplineComposer.removeSpline(ci.Spline);
                Destroy(ci.gameObject);
            }
        }
        ExitFragments.Clear();

        // The fragment from two steps back is deactivated and queued, and Update pools it once it
        // is off screen.
        if (BackupFragment)
        {
            var cf = BackupFragment.GetComponent<CachedFragment>();
            if (cf) cf.OnDeactivated();
            removableFragments.Add(BackupFragment);
        }

        BackupFragment = Current;

        //--append picked fragment
        if (Current == null)
        {
            SplineComposer.SetStartSpline(current.Spline);
            Algorithm.SetSpeedFor(current);
        }
        Current = current;
        var cachedCurrent = Current.GetComponent<CachedFragment>();
        if (cachedCurrent)
        {
            cachedCurrent.OnActivated();
            CurrentFragmentState = cachedCurrent.CreatedBy.Type;
        }
        GA.API.Design.NewEvent("SetCurrent:" + Current.name);
        Algorithm.BeforExitFragments();

        int exitCount = 1;
        // A crossEnter spline gets two exits, attached to nextSpline1 and nextSpline2; every other
        // spline gets one, attached to its own end.
        if (Current.Spline.SplineType == Spline.eType.crossEnter) exitCount = 2;

        for (int i = 0; i < exitCount; i++)
        {
            bool addCollider = false;
            var newCurrent = GetNextPregeneratedFragment();
            ExitFragments.Add(newCurrent);

            SplineComposer.addSpline(Current.Spline.SplineType == Spline.eType.crossEnter ? (i == 0 ? Current.Spline.nextSpline1 : Current.Spline.nextSpline2) : current.Spline, newCurrent.Spline, addCollider);
            Algorithm.SetSpeedFor(newCurrent);
        }
    }

    public IMapFragment LastFragment { get; set; }
    public IMapFragment LastGeneratedFragment { get; set; }

    public IMapFragment GetFragment(FragmentDifficulty type)
    {
        // For example, with 4 easy prefabs and index 2 picked last, the result is 0, 1 or 3.
        int next = ExclusiveRandom(Fragments[(byte)type].Length, lastIdxs[(byte)type]);
        lastIdxs[(byte)type] = next;
        return Fragments[(byte)type][next].GetComponent<CachedFragment>();
    }

    public IMapFragment GetRelaxFragment(int length)
    {
        // Index 4 is shared by all four length lists, so the excluded index may come from a list
        // of another length.
        int next = ExclusiveRandom(rfrags[length].Count, lastIdxs[4]);
        lastIdxs[4] = next;
        return rfrags[length][next].GetComponent<CachedFragment>();
    }

    public IMapFragment GetFragmentInstance(IMapFragment fragmentPrefab)
    {
        Stack<IMapFragment> stack = null;
        if (!RecycleBin.TryGetValue(fragmentPrefab.UniqueID, out stack))
            RecycleBin.Add(fragmentPrefab.UniqueID, stack = new Stack<IMapFragment>());

        IMapFragment instance = null;
        // An empty pool makes a new copy that inherits the prefab's recycle flag and ID; otherwise
        // the newest idle instance is reused.
        if (stack.Count == 0)
        {
            instance = GameObject.Instantiate(fragmentPrefab as CachedFragment) as IMapFragment;
            instance.DestroyOnRecycle = fragmentPrefab.DestroyOnRecycle;
            instance.UniqueID = fragmentPrefab.UniqueID;
            instance.OnCreated();
        }
        else
        {
            instance = stack.Pop();
            instance.OnRecreated();
        }

        return instance;
    }

    public void RecycleFragment(IMapFragment fragment)
    {
        // Pooling needs a stack for this UniqueID, made earlier by GetFragmentInstance; with none,
        // Push fails on the null stack.
        if (fragment.DestroyOnRecycle) GameObject.Destroy((fragment as Component).gameObject);
        else
        {
            Stack<IMapFragment> stack = null;
            RecycleBin.TryGetValue(fragment.UniqueID, out stack);
            stack.Push(fragment);
            fragment.OnRecycled();
        }
    }

    public static int ExclusiveRandom(int exclMax, int whatNo)
    {
        // With zero or one choice nothing can be excluded, so 0 is returned. Otherwise it redraws
        // until the result differs from whatNo; for example, exclMax 2 with whatNo 0 always yields
        // 1.
        if (exclMax <= 1) return 0;

        int next = 0;

        do
        {
            if (exclMax <= 1) break;

            next = Gamelogic.random.Next(0, exclMax);
        } while (next == whatNo);

        return next;
    }
}
