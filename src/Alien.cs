/*
 * A pooled enemy that walks back and forth along a jittered copy of a waypoint path once the
 * player draws near. It dies either by touching a flock member or by a bowling ball thrown from
 * the leading flock member. SetWaypoints must run after the object comes from the pool: it picks
 * golden status, builds the path and places the alien at its start. OnCreated resets the per-life
 * flags. Update drives walking through getNextPosAfter and starts bowlingMove, which calls the
 * same method without stepping to aim the ball; each kill coroutine awards score through giveScore
 * and ends by passing the object to PrefabPool.Push.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Alien : IResetable
{
    private string idleAnim = "idle";
    private string[] runAnims = new string[] { "run1", "run2" };
    private string killedAnim = "killed";

    /// <summary>
    /// Fraction of the flock's forward speed used as running speed; applied once, when running
    /// starts in Update.
    /// </summary>
    private float spdPerc = 0.6f;

    /// <summary>
    /// World positions of the path; replaced by a reversed copy each time the last point is
    /// reached, so the alien walks back and forth.
    /// </summary>
    private Vector3[] wps;

    public Transform killerPivot;
    public Transform visual;
    public Animation anims;
    public Material goldMaterial;

    private Material oldMaterial;

    public bool isGoldAlien;

    public int[] goldenCoinRewards;
    public float[] goldenCoinProbabilityParams;

    /// <summary>
    /// (0,1,0,0) is a 180 degree turn about Y; given to the visual on every reset.
    /// </summary>
    Quaternion defaultRot = new Quaternion(0f, 1f, 0f, 0f);

    private bool run = false;
    private int actWaypoint = 0;
    private Vector3 normalizedvelo;
    /// <summary>
    /// Distance still left to the next waypoint, not the full segment length: getNextPosAfter
    /// subtracts from it as the alien advances.
    /// </summary>
    private float actSegmentLength;
    /// <summary>
    /// World units per second; recomputed in Update when running starts.
    /// </summary>
    private float spd = 60f;

    private bool killedAnimRunning = false;
    private bool runBackward = false;

    private Vector3 bowlingStartPos = Vector3.zero;
    private Vector3 bowlingEndPos = Vector3.zero;
    /// <summary>
    /// Set from launch until the ball finishes rolling out, so Update cannot start a second throw
    /// at this alien.
    /// </summary>
    private bool bowlingMoveUpdating = false;
    private float maxBowlingMoveTime = 0.5f;
    private GameObject bowlingBallInstance = null;

    private bool triggered;
    /// <summary>
    /// Seconds spent in the current kill coroutine, compared against its phase limits.
    /// </summary>
    private float triggeredTime;

    /// <summary>
    /// Shared by all aliens: counts SetWaypoints calls while the golden booster is active.
    /// </summary>
    private static int alienIndex = 0;

    public void SetWaypoints(AlienWaypoints aw)
    {
        // Every booster-Value-th alien set up while the booster is active becomes golden, and the
        // counter restarts. With Value 3, the third, sixth, ninth alien are golden. The material
        // is swapped only on a change of state, so oldMaterial keeps the normal material across
        // two golden lives in a row.
        bool wasGoldAlien = isGoldAlien;
        isGoldAlien = false;
        if (BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.goldenAlien))
        {
            alienIndex++;
            Booster bg = BoosterManager.Instance.GetBooster(Booster.eBoosterType.goldenAlien);
            if (bg.Value == alienIndex)
            {
                alienIndex = 0;
                isGoldAlien = true;
                if (!wasGoldAlien)
                {
                    Renderer rend = GetComponentInChildren<Renderer>();
                    oldMaterial = rend.material;
                    rend.material = goldMaterial;
                }
            }
        }

        // A recycled golden alien that is not golden this time gets its saved material back.
        if (wasGoldAlien && !isGoldAlien)
        {
            Renderer rend = GetComponentInChildren<Renderer>();
            rend.material = oldMaterial;
        }

        wps = new Vector3[ aw.waypoints.Length ];
        for ( int i = 0; i < aw.waypoints.Length; i++ )
        {
            // Each point is offset in the XZ plane by a random angle and a random distance of up
            // to that waypoint's localScale.x, so aliens sharing a path spread out.
            float ang = (float)Gamelogic.random.NextDouble() * Mathf.PI * 2;
            float dev = (float)Gamelogic.random.NextDouble() * aw.waypoints[ i ].localScale.x;

            wps[ i ] = aw.waypoints[ i ].position;
            wps[ i ].x += Mathf.Cos( ang ) * dev;
            wps[ i ].z += Mathf.Sin( ang ) * dev;
        }

        transform.position = wps[ 0 ];
        // With a single waypoint no direction or segment length is set; the alien never walks,
        // because Update only steps while actWaypoint < wps.Length - 1.
        if ( wps.Length > 1 )
        {
            normalizedvelo = wps[ 1 ] - wps[ 0 ];
            actSegmentLength = normalizedvelo.magnitude;
            normalizedvelo = normalizedvelo.normalized;
        }
    }

    /// <summary>
    /// Keeps stored world positions in step with a world shift of diff: the path and the ball's
    /// start, end and current position all move by the same amount, so walking and ball flight
    /// continue smoothly.
    /// </summary>
    public void OnTeleport( Vector3 diff )
    {
        if ( wps != null && wps.Length > 0 )
        {
            for ( int i = 0; i < wps.Length; i++ )
            {
                wps[ i ] -= diff;
            }
        }

        if (bowlingBallInstance != null)
        {
            bowlingStartPos -= diff;
            bowlingEndPos -= diff;
            bowlingBallInstance.transform.position -= diff;
        }
    }

    private void Update()
    {
        if ( !triggered )
        {
            // Once the player is 400 units ahead in z, the untouched alien leaves the scene.
            if ( Raj.Instance.transform.position.z > transform.position.z + 400 )
            {
                PrefabPool.Push( Gamelogic.Instance.alienPrefab, gameObject );
                return;
            }

            // Running starts when the player is within 100 units behind it, but not while
            // boost-flying. Example: flock z speed 100, maxSpeed 80 gives spd = 80 * 0.6 = 48.
            if ( !run && Raj.Instance.transform.position.z > transform.position.z - 100 && Raj.Instance.currentHeightLevel != Raj.eHeightLevel.boostFly )
            {
                run = true;
                spd = Mathf.Min( Raj.Instance.flockVelocity.z, Raj.Instance.mc.maxSpeed ) * spdPerc;
                anims.Play( runAnims[ Gamelogic.random.Next( runAnims.Length ) ] );
            }

            if ( run && actWaypoint < ( wps.Length - 1 ) )
            {
                transform.position = getNextPosAfter( Time.deltaTime, true );

                // The visual turns toward the walking direction gradually, at a rate of 4 per
                // second, instead of snapping at waypoints.
                visual.rotation = Quaternion.Lerp( visual.rotation,
                                                    Quaternion.LookRotation( normalizedvelo ),
                                                    Time.deltaTime * 4 );
            }

            // A throw starts when the leading boid is behind the alien by less than
            // Bowling.ShootDistance.
            if ( Bowling.BowlingInUse &&
                !bowlingMoveUpdating &&
                !triggered &&
                Raj.Instance.boids.Count > 0 &&
                Raj.Instance.boids[ 0 ] != null &&
                Raj.Instance.boids[ 0 ].transform.position.z < transform.position.z &&
                Raj.Instance.boids[ 0 ].transform.position.z > transform.position.z - Bowling.ShootDistance )
            {//start bowlingball move
                bowlingMoveUpdating = true;
                StartCoroutine( bowlingMove() );
            }
        }
    }

    //-------------------------------------------------------------

    private IEnumerator killByBug()
    {

        // Launch velocity: sideways random within plus or minus 10, forward equal to the flock's
        // current speed, then scaled by 1.2 to 1.7.
        Vector3 dir = new Vector3( ( (float)Gamelogic.random.NextDouble() - 0.5f ) * 20,
                                   0,
                                   Raj.Instance.mc.speed );
        dir *= 1.2f + (float)Gamelogic.random.NextDouble() * 0.5f;
        float rot = ( (float)Gamelogic.random.NextDouble() * 2f - 1f ) * 5f;

        triggeredTime = 0;

        Vector3 newPos = transform.position;
        // Phase 1, first 0.4 s: the alien is carried along with the flock's horizontal velocity,
        // kept inside the lane's x limits.
        while ( triggeredTime < 0.4f )
        {
            newPos = transform.position;

            triggeredTime += Time.deltaTime;

            Vector3 velo = Raj.Instance.flockVelocity;
            velo.y = 0;
            newPos += velo * Time.deltaTime;

            if ( newPos.x < SplineMover.leftX )
            {
                newPos.x = SplineMover.leftX;
            }
            else if ( newPos.x > SplineMover.rightX )
            {
                newPos.x = SplineMover.rightX;
            }

            transform.position = newPos;
            yield return 0;
        }

        // Phase 2, until 0.65 s: score is given once, the killed animation starts, and the alien
        // flips forward while flying along dir with a climb of 6 units per second.
        while ( triggeredTime < 0.65f )
        {
            newPos = transform.position;

            triggeredTime += Time.deltaTime;

            if ( !killedAnimRunning )
            {
                giveScore();

                anims.Play( killedAnim );
                killedAnimRunning = true;
            }

            transform.Rotate( Vector3.right, 360f * Time.deltaTime );

            newPos += dir * Time.deltaTime + Vector3.up * Time.deltaTime * 6;
            if ( newPos.x < SplineMover.leftX )
            {
                newPos.x = SplineMover.leftX;
            }
            else if ( newPos.x > SplineMover.rightX )
            {
                newPos.x = SplineMover.rightX;
            }

            transform.position = newPos;
            yield return 0;
        }

        // Phase 3, until 5 s: dir and the spin rate both ease toward zero each frame, so the body
        // slides and spins to a stop.
        while ( triggeredTime < 5f )
        {//slowdown
            newPos = transform.position;

            triggeredTime += Time.deltaTime;

            newPos += dir * Time.deltaTime;

            dir = Vector3.Lerp( dir, Vector3.zero, Time.deltaTime * 1.2f );
            transform.RotateAround( Vector3.up, rot * Time.deltaTime );
            rot = Mathf.Lerp( rot, 0, Time.deltaTime * 0.5f );

            if ( newPos.x < SplineMover.leftX )
            {
                newPos.x = SplineMover.leftX;
            }
            else if ( newPos.x > SplineMover.rightX )
            {
                newPos.x = SplineMover.rightX;
            }

            transform.position = newPos;
            yield return 0;
        }

        onKillFinished();
    }

    /// <summary>
    /// Kills at once: sound, animation and score happen before the first frame. The body is tipped
    /// 90 degrees about a point 2 units above it, then slides forward at 3 to 3.5 times the flock's
    /// z speed for 6 s.
    /// </summary>
    private IEnumerator killByBowling()
    {
        AudioManager.Play( AudioManager.SFX.bowling_hit );
        triggeredTime = 0;

        Vector3 newPos = transform.position + Vector3.up * 2;

        anims.Play( killedAnim );

        Vector3 dir = Raj.Instance.flockVelocity;
        dir.y = 0;
        dir.x = 0;
        dir *= 3f + (float)Gamelogic.random.NextDouble() * 0.5f;
        float rot = ( (float)Gamelogic.random.NextDouble() * 2f - 1f ) * 400f;

        giveScore();
        transform.RotateAround( newPos, Vector3.right, 90 );

        while ( triggeredTime < 6f )
        {//slowdown
            newPos = transform.position;

            triggeredTime += Time.deltaTime;

            newPos += dir * Time.deltaTime;

            dir = Vector3.Lerp( dir, Vector3.zero, Time.deltaTime * 1.2f );
            transform.RotateAround( newPos + Vector3.up * 2, Vector3.up, rot * Time.deltaTime );
            rot = Mathf.Lerp( rot, 0, Time.deltaTime * 0.5f );

            // Falls at 60 units per second but is clamped to 1 unit above ground level.
            if ( newPos.y > ( Raj.groundHeightLevel + 1 ) )
            {
                newPos.y -= 60 * Time.deltaTime;
                if ( newPos.y < Raj.groundHeightLevel + 1 )
                {
                    newPos.y = Raj.groundHeightLevel + 1;
                }
            }

            transform.position = newPos;
            yield return 0;
        }
        onKillFinished();
    }

    private void giveScore()
    {
        int scoreForAlien = Gamelogic.Instance.ScoreForAlienKilled;
        if ( isGoldAlien )
        {
            scoreForAlien *= 5;
            float prob = (float)Gamelogic.random.NextDouble();
            int coinReward = 0;
            // The thresholds act as cumulative probabilities: the first one above the roll picks
            // the reward at the same index. With thresholds {0.5, 0.9, 1} and rewards {1, 5, 20},
            // a roll of 0.7 gives 5 coins. If no threshold exceeds the roll, the reward is 0.
            for (int i = 0; i<goldenCoinProbabilityParams.Length; i++ )
            {
                if (prob < goldenCoinProbabilityParams[i])
                {
                    coinReward = goldenCoinRewards[i];
                    break;
                }
            }
            UserStats.SessionCoins += coinReward;

            IngameMenu.Instance.OnAlienCoinReward(coinReward, transform.position);

        }
        UserStats.SessionAliensKilled++;

        UserStats.SessionScore += scoreForAlien;
        IngameMenu.Instance.OnGetScoreForAliens( scoreForAlien, transform.position );
    }

    private void onKillFinished()
    {
        PrefabPool.Push( Gamelogic.Instance.alienPrefab, gameObject );
    }

    /// <summary>
    /// Advances spd * sec along the path from the current position. It consumes whole remaining
    /// segment lengths, moves to each next waypoint, and puts the rest on the current segment.
    /// Example: spd 60, sec 0.5 gives S = 30. With 20 left on the segment, S becomes 10 at the next
    /// waypoint; on a 50-long segment the alien ends 10 along it with 40 left.
    /// </summary>
    private Vector3 getNextPosAfter( float sec, bool willStep )
    {
        Vector3 newPos = transform.position;

        if ( !run )
        {
            return newPos;
        }

        int _actWaypoint = 0;
        Vector3 _normalizedvelo = Vector3.zero;
        float _actSegmentLength = 0;
        Vector3[] _wps = null;
        // For a prediction, the walking state is saved first and restored at the end, because the
        // loop below writes to the fields directly. wps is copied element by element since
        // reaching the end replaces the array.
        if ( !willStep )
        {
            _actWaypoint = actWaypoint;
            _normalizedvelo = normalizedvelo;
            _actSegmentLength = actSegmentLength;
            _wps = new Vector3[ wps.Length ];

            for ( int i = 0; i < wps.Length; i++ )
            {
                _wps[ i ] = wps[ i ];
            }
        }

        float S = spd * sec;
        while ( S >= actSegmentLength )
        {
            S -= actSegmentLength;
            actWaypoint++;
            if ( actWaypoint < ( wps.Length - 1 ) )
            {
                normalizedvelo = wps[ actWaypoint + 1 ] - wps[ actWaypoint ];
                actSegmentLength = normalizedvelo.magnitude;
                normalizedvelo = normalizedvelo.normalized;
                newPos = wps[ actWaypoint ];//long moves can make this unprecise but at long moves exact position is not that important
            }
            else
            {//reverse
                // At the end of the path, any remaining distance is dropped and the alien starts
                // walking the reversed path from the last point.
                newPos = wps[ wps.Length - 1 ];
                S = 0;

                Vector3[] newWps = new Vector3[ wps.Length ];
                int j = newWps.Length - 1;
                for ( int i = 0; i < wps.Length; i++ )
                {
                    newWps[ j ] = wps[ i ];
                    j--;
                }
                wps = newWps;

                actWaypoint = 0;
                normalizedvelo = wps[ actWaypoint + 1 ] - wps[ actWaypoint ];
                actSegmentLength = normalizedvelo.magnitude;
                normalizedvelo = normalizedvelo.normalized;
            }
        }

        if ( S > 0 )
        {
            newPos += normalizedvelo * S;
            actSegmentLength -= S;
        }

        // Restoring here leaves the alien's actual walk untouched, so bowlingMove can ask where it
        // will be without moving it.
        if ( !willStep )
        {
            actWaypoint = _actWaypoint;
            normalizedvelo = _normalizedvelo;
            actSegmentLength = _actSegmentLength;
            wps = _wps;
        }

        return newPos;
    }

    private IEnumerator bowlingMove()
    {
        // Bowling.lastShootTime is shared by all aliens, so throws are at least 0.5 s apart; a
        // waiting alien claims the slot as soon as it opens.
        while ( Time.time < Bowling.lastShootTime + 0.5f )
        {
            yield return 0;
        }
        Bowling.lastShootTime = Time.time;

        if ( Raj.Instance.boids.Count == 0 )
        {
            bowlingMoveUpdating = false;
            yield break;
        }

        bowlingBallInstance = PrefabPool.Pop( Gamelogic.Instance.bowlingBallPrefab, null );
        bowlingBallInstance.transform.position = Raj.Instance.boids[ 0 ].transform.position;
        // Lowest height the ball may reach, 2 units above the spline's bottom.
        float worldMin = MapGenerator.Instance.Current.Spline.transform.position.y - MapGenerator.Instance.Current.Spline.GetSplineHeight() + 2;
        float bowlingMoveTime = 0;
        Vector3 rot = new Vector3(  Random.Range(800, 1000),
                                    Random.Range(800, 1000),
                                    Random.Range( 800, 1000 ) );
        bowlingStartPos = bowlingBallInstance.transform.position;

        AudioManager.Play( AudioManager.SFX.bowling_shoot );
        while ( bowlingMoveTime < maxBowlingMoveTime )
        {
            bowlingMoveTime += Time.deltaTime;
            if ( bowlingMoveTime > maxBowlingMoveTime )
            {
                bowlingMoveTime = maxBowlingMoveTime;
            }

            // The target is re-predicted every frame as where the alien will be when the flight
            // ends. The ball therefore homes in even as the alien keeps walking, and meets it at
            // the 0.5 s mark.
            bowlingEndPos = getNextPosAfter( maxBowlingMoveTime - bowlingMoveTime, false );

            Vector3 newPos = Vector3.Lerp( bowlingStartPos, bowlingEndPos, bowlingMoveTime / maxBowlingMoveTime );
            if ( newPos.y < worldMin )
            {
                newPos.y = worldMin;
            }

            bowlingBallInstance.transform.position = newPos;
            bowlingBallInstance.transform.Rotate( rot * Time.deltaTime );

            // bowlingMoveTime was clamped to the maximum above, so this exact comparison is true
            // on the final flight frame and the hit happens where the ball lands.
            if ( bowlingMoveTime == maxBowlingMoveTime )
            {
                killAlien( false );
            }

            yield return 0;
        }


        // After the hit, the ball rolls on for 3 s in a random sideways spread of up to 80% of its
        // forward speed. Its speed factor falls linearly from 1 to 0 over the first second.
        Vector3 dir = Raj.Instance.flockVelocity * 0.9f;
        dir.y = 0;
        dir.x = (float)( Gamelogic.random.NextDouble() * 2 - 1 ) * dir.z * 0.8f;
        float dirmul = 1;

        bowlingMoveTime = 0;

        Vector3 _newpos = bowlingBallInstance.transform.position;
        float down = 0;
        while ( bowlingMoveTime < 3f )
        {
            bowlingMoveTime += Time.deltaTime;

            _newpos += dir * dirmul * Time.deltaTime;
            // After 0.5 s the ball drops with growing speed, 200 units per second more each
            // second, until it reaches worldMin.
            if ( _newpos.y > worldMin && bowlingMoveTime > 0.5f )
            {
                _newpos.y -= down * Time.deltaTime;
                down += 200 * Time.deltaTime;
                if ( _newpos.y < worldMin )
                {
                    _newpos.y = worldMin;
                }
            }

            bowlingBallInstance.transform.position = _newpos;

            bowlingBallInstance.transform.Rotate( rot * dirmul * Time.deltaTime );
            dirmul -= Time.deltaTime;
            if ( dirmul < 0 )
            {
                dirmul = 0;
            }

            yield return 0;
        }

        // The flag is only cleared here, after the roll-out.
        bowlingMoveUpdating = false;
        PrefabPool.Push( Gamelogic.Instance.bowlingBallPrefab, bowlingBallInstance );
        bowlingBallInstance = null;
    }

    private void killAlien( bool byBug )
    {
        // Disabling the collider and setting triggered stop any further triggers and all of
        // Update's logic for the rest of this life.
        collider.enabled = false;
        visual.rotation = Quaternion.identity;
        transform.parent = null;//essential

        triggered = true;

        AudioManager.Play( AudioManager.SFX.attack );
        if ( byBug )
        {
            StartCoroutine( killByBug() );
        }
        else
        {
            StartCoroutine( killByBowling() );
        }
    }

    private void OnTriggerEnter( Collider col )
    {
        if ( !triggered && !Bowling.BowlingInUse )
        {
            Bogyo _bogyo = col.GetComponent<Bogyo>();
            // Flock contact kills only outside bowling mode, and only when the member can attack
            // and its sideways speed is under 50.
            if ( _bogyo.CanAttackAlien() && Mathf.Abs( _bogyo.velocity.x ) < 50 )
            {
                // On the ground, the member must be less than 40 units behind the alien in z. The
                // leader must be even closer, less than 10 behind, and can kill only on the
                // ground; other members need only the first check.
                if ( Raj.Instance.currentHeightLevel != Raj.eHeightLevel.ground
                    || _bogyo.transform.position.z + 40 > transform.position.z )
                {
                    if ( !_bogyo.isLeader ||
                         ( Raj.Instance.currentHeightLevel == Raj.eHeightLevel.ground &&
                           _bogyo.transform.position.z + 10 > transform.position.z ) )
                    {
                        _bogyo.lastAlienKillTime = Time.time;
                        _bogyo.AlienTargeted( this );
                        killAlien( true );
                    }
                }

            }
        }
    }

    private void OnTriggerStay( Collider col )
    {
        // Re-checked while overlapping, so a contact that was not eligible when it began still
        // kills once the conditions are met.
        OnTriggerEnter( col );
    }

    /// <summary>
    /// Per-life reset when taken from the pool. The path, golden state and speed are set up by
    /// SetWaypoints and Update instead.
    /// </summary>
    public override void OnCreated()
    {
        run = false;
        triggered = false;
        triggeredTime = 0;
        actWaypoint = 0;
        base.collider.enabled = true;
        base.transform.rotation = Quaternion.identity;
        visual.rotation = defaultRot;
        killedAnimRunning = false;
        bowlingMoveUpdating = false;

        anims.Play( idleAnim );
    }

    public override void OnRecreated()
    {
        OnCreated();
    }

    public override void OnRecycled()
    {
        // Cleared so a recycled alien holds no path until SetWaypoints runs again.
        wps = null;
    }
}
