/*
 * Manages the character selection screen: one copy of every character prefab is built up front,
 * and only the selected one is shown while the others wait off-screen. Awake builds the list and
 * picks the stored leader as the starting selection, then runs the unlock bookkeeping. Start
 * converts the swipe area to screen space, plays the camera intro once per run, and calls Show.
 * Update then turns touches into swipes or taps. Swipes and direct selection slide the old
 * character out and the new one in through two coroutines, and their shared flags block further
 * switches until both slides finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelector : MonoBehaviour
{

    /// <summary>
    /// Hero IDs in the order they become the pending unlock target; refreshHeroUnlockSystem picks
    /// the first one whose stored status is still locked.
    /// </summary>
    public static int[] heroIDsUnlockOrder = { 1, 4, 0, 2 };
    private enum eMode { none, mainMenu, upgradeMenu }

    /// <summary>
    /// Static, so it keeps its value when this component is created again: only the first Start in
    /// a run plays the camera intro, and later ones snap the main camera to camPos.
    /// </summary>
    private static bool firstShow = true;

    /// <summary>
    /// Characters[i] is built from CharactersPrefabs[i] and gets highPolyMeshes[i] and
    /// highResMaterials[i], so the three arrays must line up by index, and the two asset arrays
    /// need at least as many entries as the prefab array.
    /// </summary>
    public Character[] CharactersPrefabs;
    public Mesh[] highPolyMeshes;
    public Material[] highResMaterials;

    /// <summary>
    /// Index into Characters of the character on display; the swipe and selection methods wrap it
    /// within 0..Characters.Count-1.
    /// </summary>
    public int currentIdx { get; set; }

    public List<Character> Characters { get; private set; }

    public static CharacterSelector Instance { get; private set; }

    public MapFragment Fragment;
    public Vector3 FragmentPosition;

    public Camera guiCamera;

    public Transform camPos;
    public Animation camAnim;

    public Transform leftPos;
    public Transform showPos;
    public Transform rightPos;

    public GameObject bgr2;

    void Awake()
    {
        Instance = this;
        Characters = new List<Character>(CharactersPrefabs.Length);
        currentIdx = 0;

        int firstUnownedCharID = -1;

        for (int i = 0; i < CharactersPrefabs.Length; i++)
        {
            // Every copy is parked 1000 units along x, out of view; Show and the slide coroutines
            // later move the copies into place.
            Characters.Add(Instantiate(CharactersPrefabs[i], Vector3.right * 1000f, Quaternion.identity) as Character);

            SkinnedMeshRenderer smr = Characters[i].GetComponentInChildren<SkinnedMeshRenderer>();
            smr.sharedMesh = highPolyMeshes[i];
            smr.material = highResMaterials[i];

            CharacterStats stats = CharacterStats.GetStats(CharactersPrefabs[i].ID);
            if (stats.status == eCharacterStatus.locked && firstUnownedCharID == -1)
            {
                firstUnownedCharID = Characters[i].ID;
            }

            // The stored leader becomes the first selection; with no leader the index stays 0, and
            // with several leaders the last one in the array wins.
            if (stats.status == eCharacterStatus.leader)
            {
                currentIdx = i;
            }
        }

        // Runs after the list is filled, because it searches Characters by ID and may change
        // currentIdx.
        refreshHeroUnlockSystem();

    }

    /// <summary>
    /// -1 unless the last refreshHeroUnlockSystem call completed an unlock, in which case it holds
    /// that hero's ID.
    /// </summary>
    public int justUnlockedHero { get; private set; }

    /// <summary>
    /// Resolves the pending unlock target in UserStats: it clears the target if the hero is already
    /// unlocked, or unlocks it when Gems reaches its crystalPrice, and then picks a new target from
    /// heroIDsUnlockOrder if none is pending.
    /// </summary>
    public void refreshHeroUnlockSystem()
    {

        justUnlockedHero = -1;

        if (UserStats.nextUnlockingHeroID != -1)
        {
            for (int i = 0; i < Characters.Count; i++)
            {

                if (Characters[i].ID == UserStats.nextUnlockingHeroID)
                {

                    // has it been unlocked in the meantime?

                    CharacterStats charStats = CharacterStats.GetStats(Characters[i].ID);

                    // The hero was unlocked some other way, so the pending target is dropped and
                    // the Gems counter starts again from zero.
                    if (charStats.status != eCharacterStatus.locked)
                    {
                        UserStats.nextUnlockingHeroID = -1;
                        UserStats.Gems = 0;
                    }
                    else
                    {
                        if (UserStats.Gems >= Characters[i].crystalPrice)
                        {
                            Achievements.Instance.ManageAchievementReporting(Achievements.UnlockAchievementIDsByCharacterID[Characters[i].ID], 100);

                            justUnlockedHero = UserStats.nextUnlockingHeroID;
                            UserStats.nextUnlockingHeroID = -1;
                            UserStats.Gems = 0;
                            currentIdx = i;
                            // The status is set to owned first; rearrangeTeamIfPossible may then
                            // overwrite it with leader if the team has a free slot.
                            charStats.status = eCharacterStatus.owned;

                            rearrangeTeamIfPossible(Characters[i].ID);

                            // saveNow is true here, so PlayerPrefs is flushed, which also stores
                            // the team statuses that rearrangeTeamIfPossible wrote without
                            // flushing.
                            CharacterStats.SaveStats(Characters[i].ID, true);
                        }
                    }

                    break; // no need to search for rest of characters


                }
            }

        }

        int nextID = -1;

        // Example: if the stored statuses of heroes 1 and 4 are not locked but 0 is, nextID
        // becomes 0; if none of the four is locked, no new target is set.
        if (UserStats.nextUnlockingHeroID == -1)
        {

            for (int i = 0; i < heroIDsUnlockOrder.Length; i++)
            {

                CharacterStats stats = CharacterStats.GetStats(heroIDsUnlockOrder[i]);

                if (stats.status == eCharacterStatus.locked)
                {
                    nextID = heroIDsUnlockOrder[i];
                    break;
                }
            }

            if (nextID != -1)
            {
                UserStats.nextUnlockingHeroID = nextID;
                UserStats.Gems = 0;
            }


        }

        // UserStats is saved on every call, whether or not anything changed.
        UserStats.SaveStats();

    }

    /// <summary>
    /// Makes the newly unlocked hero leader and pushes the current members down one slot, but only
    /// if the team of three has a free slot; returns false and changes nothing when all three slots
    /// are taken.
    /// </summary>
    private bool rearrangeTeamIfPossible(int newLeaderID)
    {
        // Slot 0 holds the leader, slot 1 teamMember1 and slot 2 teamMember2; -1 marks an empty
        // slot.
        List<int> teamMembers = new List<int>(3);
        teamMembers.Add(-1); teamMembers.Add(-1); teamMembers.Add(-1);
        for (int i = 0; i < Characters.Count; i++)
        {

            CharacterStats stats = CharacterStats.GetStats(Characters[i].ID);

            switch (stats.status)
            {
                case eCharacterStatus.leader:
                    teamMembers[0] = Characters[i].ID;
                    break;
                case eCharacterStatus.teamMember1:
                    teamMembers[1] = Characters[i].ID;
                    break;
                case eCharacterStatus.teamMember2:
                    teamMembers[2] = Characters[i].ID;
                    break;

            }

        }

        bool rearranged = false;
        // Example: team {3, -1, -1} with new hero 1 becomes {1, 3, -1}; team {3, 2, -1} becomes
        // {1, 3, 2}.
        if (teamMembers[1] == -1)
        {

            teamMembers[1] = teamMembers[0];
            teamMembers[0] = newLeaderID;
            rearranged = true;

        }
        else if (teamMembers[2] == -1)
        {

            teamMembers[2] = teamMembers[1];
            teamMembers[1] = teamMembers[0];
            teamMembers[0] = newLeaderID;
            rearranged = true;

        }

        if (rearranged)
        {
            for (int i = 0; i < teamMembers.Count; i++)
            {

                // Statuses are written up to the first empty slot, so with {1, 3, -1} only heroes
                // 1 and 3 are updated.
                if (teamMembers[i] == -1)
                    break;

                switch (i)
                {
                    case 0:
                        CharacterStats.GetStats(teamMembers[i]).status = eCharacterStatus.leader;
                        break;
                    case 1:
                        CharacterStats.GetStats(teamMembers[i]).status = eCharacterStatus.teamMember1;
                        break;
                    case 2:
                        CharacterStats.GetStats(teamMembers[i]).status = eCharacterStatus.teamMember2;
                        break;

                }

                // Not flushed here; the caller flushes PlayerPrefs afterwards.
                CharacterStats.SaveStats(teamMembers[i], false);

            }
        }

        return rearranged;
    }

    public void Hide()
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            // Parks every copy off-screen before the object is deactivated, matching the layout
            // that Awake creates.
            Characters[i].transform.position = Vector3.right * 1000;
        }
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        for (int i = 0; i < Characters.Count; i++)
        {
            // All copies are scaled up for this screen, but only currentIdx is placed at showPos;
            // the rest stay parked.
            Characters[i].transform.localScale = new Vector3(4, 4, 4);
            if (i == currentIdx)
            {
                Characters[i].transform.position = showPos.position;
                Characters[i].transform.rotation = showPos.rotation;
                CharacterInfoPanel.Instance.SetCharacter(Characters[i]);
            }
            else
            {
                Characters[i].transform.position = Vector3.right * 1000f;
            }

            // Idle and looking start on every copy, parked ones included, so a copy that slides in
            // later is already animating.
            Bogyo bogyo = Characters[i].GetComponent<Bogyo>();
            bogyo.StartAnim(eBugAnim.idle);

            bogyo.StartLooking();

        }

        // Clears the swipe state so that a gesture started before showing carries no effect.
        inSwype = false;
        swyped = false;

    }

    public void ShowSheetForCurrent(bool instant = false)
    {
        CharacterSheet.Instance.Show(Characters[currentIdx], instant);
    }

    public Vector3 swypeAreaMin;
    public Vector3 swypeAreaMax;

    bool inSwype;
    Vector2 swypeStart;
    bool swyped;

    bool tap;

    Vector2 swypeEnd;
    float time = 1;

    float swypeTreshold = 100f;
    float tapTreshold = 30f;




    void Start()
    {

        SettingsMenu.Instance.init();

        // The inspector values are world points and are replaced here with screen coordinates,
        // because Update compares touch pixel positions against them.
        swypeAreaMin = guiCamera.WorldToScreenPoint(swypeAreaMin);
        swypeAreaMax = guiCamera.WorldToScreenPoint(swypeAreaMax);


        if (firstShow)
        {

            firstShow = false;
            camAnim.Play();
            // The GUI camera stays off until enableGUICam sees the intro animation finish.
            guiCamera.enabled = false;
            StartCoroutine(enableGUICam());

        }
        else
        {
            Camera.main.transform.position = camPos.position;
            Camera.main.transform.rotation = camPos.rotation;
        }


        Show();

    }

    IEnumerator enableGUICam()
    {
        yield return 0;
        while (camAnim.isPlaying)
        {
            yield return 0;
        }
        guiCamera.enabled = true;
    }

    int LastIndex;


    void Update()
    {

        // tap is true only during the frame in which a touch ends, so the raycast below runs at
        // most once per touch.
        tap = false;

        if ( Input.touchCount > 0 )
        {

            Vector2 pos = Input.touches[0].position;

            // A touch outside the swipe area cancels any gesture in progress.
            if ( pos.x < swypeAreaMin.x || pos.x > swypeAreaMax.x || pos.y < swypeAreaMin.y || pos.y > swypeAreaMax.y )
            {

                inSwype = false;
                swyped = false;

            }
            else
            {

                if ( !inSwype )
                {

                    swypeStart = pos;
                    inSwype = true;

                }
                else
                {
                    if ( !swyped )
                    {

                        swypeEnd = pos;

                        // Needs more than 100 px of horizontal travel: a start at x 200 and an end
                        // at x 320 triggers OnRightButtonClicked, while an end at x 280 does
                        // nothing yet.
                        if ( Mathf.Abs( swypeEnd.x - swypeStart.x ) > swypeTreshold )
                        {

                            inSwype = false;

                            if ( swypeEnd.x > swypeStart.x )
                            {

                                OnRightButtonClicked();

                            }
                            else
                            {

                                OnLeftButtonClicked();

                            }

                            // swyped blocks further swipes until the finger is lifted or leaves
                            // the area, so one touch switches at most one character.
                            swyped = true;

                        }

                    }
                }
            }
        }
        else
        {

            // A tap is a release after an in-area touch that never swiped and whose last sampled x
            // is within 30 px of its start.
            if ( inSwype && !swyped && Mathf.Abs( swypeEnd.x - swypeStart.x ) < tapTreshold )
            {

                tap = true;

            }

            inSwype = false;
            swyped = false;

        }

        if ( tap == true)
        {

            // Casts a ray from Input.mousePosition through the main camera; only a hit on the
            // displayed character opens the sheet.
            Vector3 position = Input.mousePosition;

            Ray r = Camera.main.ScreenPointToRay( position );
            RaycastHit[] hits = Physics.RaycastAll( r );

            for ( int i = 0; i < hits.Length; i++ )
            {

                GameObject hitted = hits[i].collider.gameObject;
                if ( hitted == Characters[currentIdx].gameObject )
                {
                    AudioManager.Play( AudioManager.SFX.click );

                    MainMenu.Instance.ShowCharacterSheet(false);

                    break;
                }
            }
        }
    }

    public bool isComingOrGoingAnim()
    {
        return comingAnim || goingAnim;
    }

    /// <summary>
    /// A right swipe steps the index down with wrap-around, so index 0 of 4 becomes 3; the new
    /// character enters from leftPos and the old one leaves toward rightPos.
    /// </summary>
    public void OnRightButtonClicked()
    {
        if (comingAnim || goingAnim)
            return;

        LastIndex = currentIdx;

        currentIdx--;
        if (currentIdx < 0)
        {
            currentIdx = Characters.Count - 1;
        }
        comeIN(Characters[currentIdx].gameObject, leftPos.position);
        goOUT(Characters[LastIndex].gameObject, rightPos.position);

        CharacterInfoPanel.Instance.SetCharacter(Characters[currentIdx]);

        AudioManager.Play(AudioManager.SFX.swipe);
    }
    /// <summary>
    /// Steps the index up with wrap-around, so index 3 of 4 becomes 0; the new character enters
    /// from rightPos and the old one leaves toward leftPos.
    /// </summary>
    public void OnLeftButtonClicked()
    {
        if (comingAnim || goingAnim)
            return;

        LastIndex = currentIdx;

        currentIdx++;
        if (currentIdx > Characters.Count - 1)
        {
            currentIdx = 0;
        }
        comeIN(Characters[currentIdx].gameObject, rightPos.position);
        goOUT(Characters[LastIndex].gameObject, leftPos.position);

        CharacterInfoPanel.Instance.SetCharacter(Characters[currentIdx]);

        AudioManager.Play(AudioManager.SFX.swipe);
    }

    /// <summary>
    /// Jumps straight to a given character, ignoring the current one and any request made while a
    /// slide is running; the new character always enters from leftPos.
    /// </summary>
    public void SelectDirectly(Character c)
    {

        if (comingAnim || goingAnim)
            return;

        if ( Characters[currentIdx] != c )
        {

            for ( int i = 0; i < Characters.Count; i++ )
            {

                if ( Characters[i] == c )
                {

                    LastIndex = currentIdx;
                    currentIdx = i;

                    comeIN( Characters[currentIdx].gameObject, leftPos.position );
                    goOUT( Characters[LastIndex].gameObject, rightPos.position );
                    CharacterInfoPanel.Instance.SetCharacter( Characters[currentIdx] );

                    AudioManager.Play( AudioManager.SFX.swipe );

                }
            }
        }
    }

    void comeIN(GameObject go, Vector3 fromWhere)
    {
        StartCoroutine(comingIn(go, fromWhere));
    }
    void goOUT(GameObject go, Vector3 goTo)
    {
        StartCoroutine(goingOUT(go, goTo));
    }

    /// <summary>
    /// Set for the length of the slide coroutines; every selection method returns early while
    /// either one is true.
    /// </summary>
    bool comingAnim;
    bool goingAnim;

    IEnumerator comingIn(GameObject go, Vector3 fromWhere)
    {
        comingAnim = true;
        // Starts side-on, at 270° when entering from the right and 90° from the left, and turns to
        // 180° over the last tenth of the slide.
        go.transform.localRotation = Quaternion.Euler(0f, fromWhere == rightPos.position ? 270 : 90, 0);
        Bogyo b = Characters[currentIdx].GetComponent<Bogyo>();
        b.StartAnim(eBugAnim.fly);
        float t = 0f;
        while (t < 1f)
        {
            // Advancing by 1.5 per second, each slide lasts about 0.67 s.
            t += Time.deltaTime * 1.5f;
            if (t > 1f)
                t = 1f;
            go.transform.position = Vector3.Lerp(fromWhere, showPos.position, t);

            if (t > 0.9f)
            {

                // Right: (3 - t) * 90 runs from 189° to 180°; left: (t + 1) * 90 runs from 171° to
                // 180°.
                go.transform.localRotation = Quaternion.Euler(0f, (fromWhere == rightPos.position ? 3f - t : t + 1f) * 90f, 0);

            }

            yield return 0;
        }
        b.CrossFadeAnim(eBugAnim.idle);
        comingAnim = false;
    }

    IEnumerator goingOUT(GameObject go, Vector3 goTo)
    {
        goingAnim = true;
        // The component comes from Characters[LastIndex], so LastIndex must be set before this
        // coroutine starts, as every caller does.
        Bogyo b = Characters[LastIndex].GetComponent<Bogyo>();
        b.CrossFadeAnim(eBugAnim.fly);
        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime * 1.5f;
            if (t > 1f)
                t = 1f;
            go.transform.position = Vector3.Lerp(showPos.position, goTo, t);
            if (t < 0.1f)
            {
                // Only during the first tenth: toward leftPos the angle turns from 180° to 270°,
                // toward rightPos from 180° to 90°.
                go.transform.localRotation = Quaternion.Euler(0f, (goTo == leftPos.position ? t + 0.2f : 0.2f - t) * 900f, 0);
            }
            yield return 0;
        }
        // Leaves the parked copy facing 180°, the same facing comingIn ends with.
        go.transform.localRotation = Quaternion.Euler(0f, 180f, 0);
        b.StartAnim(eBugAnim.idle);
        goingAnim = false;
    }

}
