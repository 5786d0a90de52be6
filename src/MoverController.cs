/*
 * Turns player input into sideways and forward speed for the SplineMover found by name at Awake,
 * using one control scheme read from SettingsMenu once. Awake finds the mover and, for combi,
 * computes screen zones from Screen.width; Start binds the matching method to updateControl; each
 * Update reads sideSpeed back from the mover, runs that method, clamps the result to ±maxSideSpeed
 * and writes speed and sideSpeed back. Most schemes accelerate sideSpeed by sideAcc, double the
 * rate when pushing against the current motion, and decay toward zero without overshooting when
 * idle. Touch schemes also run verticalControl, where a vertical swipe asks Raj.Instance for a
 * height change. Curse flags are kept as a bit set.
 */
using UnityEngine;

public class MoverController : MonoBehaviour
{
	public float minSpeed = 80;
	public float maxSpeed = 160;
	public float totalAccelerationTime = 270f;

	/// <summary>
	/// Starts at minSpeed and is copied to mover.speed on every Update.
	/// </summary>
	[HideInInspector] public float speed;
	float side = 0.5f;
	/// <summary>
	/// Bound for the clamp in Update, and the full-tilt scale in updateTilt2.
	/// </summary>
	[HideInInspector] public float maxSideSpeed = 80;
	public float minSideAcc = 400;
	/// <summary>
	/// Rate in units per second per second. Most schemes use it for steering and use it or its
	/// double for idle decay.
	/// </summary>
	[HideInInspector] public float sideAcc = 200;
	
	public float windAcc = 0f;
	public float maxWindSpeed = 80;
	/// <summary>
	/// Working copy of the mover's sideSpeed, refreshed from the mover before each control update.
	/// </summary>
	[HideInInspector] public float sideSpeed;
	[HideInInspector] public SplineMover mover;
	
	public enum ControlType
	{
		/// <summary>
		/// lr1 and lr2 both bind to updateLR.
		/// </summary>
		kbd1, swype, tilt1, tilt2, kbd2, lr1, lr2, swype2, combi
	}
	float absSide = 0;
	
	private ControlType controlIndex;
	
	private Curses CurrentCurses;
	
	/// <summary>
	/// (-1,-1) means no vertical gesture start has been recorded for the current touch.
	/// </summary>
	private Vector2 swypeY = new Vector2(-1f, -1f);
	private Vector2 swypeX = new Vector2(-1f, -1f);
	/// <summary>
	/// Vertical travel in pixels a touch must exceed before a height change is requested.
	/// </summary>
	float swypeYmin = 100;
	/// <summary>
	/// Allows one height change per gesture and resets only when every finger is lifted.
	/// </summary>
	bool swypeYUsable = true;
	
	MoverController.dUpdateControl updateControl;

	float maxSideSpeedSQRT = 0;
	float acc = 0;
	Vector2 touchStart, lastTouchPos;
	/// <summary>
	/// Steering intent of -1, 0 or 1, set by every scheme except kbd1 and tilt1.
	/// </summary>
	[HideInInspector] public int wantToTurn;

	/// <summary>
	/// Swipe impulse for updateSwype2, clamped to ±1000 and drained at 10000 per second, so a full
	/// charge lasts 0.1 s.
	/// </summary>
	float sideForce;

	#region combi variables
	
	/// <summary>
	/// A change in touch count from last frame makes combiControl pick the tracked finger again.
	/// </summary>
	int combi_lastTouchCount = 0;
	Vector2 combi_tapStartPos;
	
	bool combi_inSwype = false;
	
	/// <summary>
	/// Index and fingerId of the tracked touch, both -1 when no finger is down.
	/// </summary>
	int combi_actTouchIndex = -1;
	int combi_actFingerId = -1;

	/// <summary>
	/// Fractions of screen width that combiControl_init turns into pixel boundaries.
	/// </summary>
	float combi_LRZoneRatio = 0.25f;
	float combi_LRLinearZoneRatio = 0.1f;
	float combi_swypeMinRatio = 0.1f;

	float combi_LZoneMax;
	float combi_LLinearZoneHalf;
	float combi_LLinearZoneMax;
	float combi_RLinearZoneMin;
	float combi_RLinearZoneHalf;
	float combi_RZoneMin;
	
	float combi_swypeMin;

	/// <summary>
	/// True on frames where the touch count changed; zone steering is skipped then because
	/// combi_tapStartPos was just reset.
	/// </summary>
	bool combi_touchChangedInCurrentFrame;

	#endregion

	/// <summary>
	/// A GameObject named SplineMover with a SplineMover component must exist, or the GetComponent
	/// call throws. The combi zones are built here so they exist before the first Update.
	/// </summary>
	void Awake() {
		speed = minSpeed;
		
		GameObject go = GameObject.Find("SplineMover");
		mover = go.GetComponent<SplineMover>();
		mover.speed = speed;
		mover.side = 0.5f;
		
		maxSideSpeedSQRT = Mathf.Sqrt(maxSideSpeed);
		controlIndex = SettingsMenu.Control;

		if (controlIndex == ControlType.combi) {
			combiControl_init();
		}
	}
	
	/// <summary>
	/// Every ControlType value maps to one method, so updateControl is never left null.
	/// </summary>
	void Start() {
		switch (controlIndex) {
			case ControlType.combi: 
				updateControl = combiControl;
				break;
			case ControlType.kbd1:
				updateControl = updateKBD1;
				break;
			case ControlType.kbd2:
				updateControl = updateKBD2;
				break;
			case ControlType.lr1:
			case ControlType.lr2:
				updateControl = updateLR;
				break;
			case ControlType.swype:
				updateControl = swypeControl;
				break;
			case ControlType.swype2:
				updateControl = updateSwype2;
				break;
			case ControlType.tilt1:
				updateControl = updateTilt1;
				break;
			case ControlType.tilt2:
		        updateControl = updateTilt2;		
				break;
	    }
	}

	/// <summary>
	/// A zero deltaTime (paused) returns early, which also keeps the swipe schemes from dividing by
	/// zero. Clamping after the scheme runs caps every scheme at maxSideSpeed.
	/// </summary>
	void Update() {
		if (Time.deltaTime == 0) {
			return;
		}
		if (Raj.Instance.Stopped) {
			return;
		}
		sideSpeed = mover.sideSpeed;
		updateControl();
		sideSpeed = Mathf.Clamp(sideSpeed, -maxSideSpeed, maxSideSpeed);
		mover.sideSpeed = sideSpeed;
		mover.speed = speed;
	}
	
	/// <summary>
	/// Touches in the outer zones steer by acceleration scaled by zone depth. A touch that starts
	/// or drifts into the middle, or travels more than combi_swypeMin, switches to swipe mode,
	/// where finger velocity is added directly.
	/// </summary>
	void combiControl() {
		if (Input.touchCount != combi_lastTouchCount) {
			combi_touchChangedInCurrentFrame = true;

			// uj toch jon, ami nem az elozoek kozul valamelyik
			if (Input.touchCount == 1) {
				// With a single finger, that finger is tracked.
				combi_actTouchIndex = 0;
				combi_actFingerId = Input.touches[combi_actTouchIndex].fingerId;
			} else if (Input.touchCount > 1) {
				// With several fingers, tracking moves to the first touch whose fingerId differs
				// from the tracked one.
				for (int i = 0; i < Input.touchCount; ++i) {
					if (Input.touches[i].fingerId != combi_actFingerId) {
						combi_actTouchIndex = i;
						combi_actFingerId = Input.touches[combi_actTouchIndex].fingerId;
						break;
					}
				}
			} else { // no touch anymore
				combi_inSwype = false;
				combi_actTouchIndex = -1;
				combi_actFingerId = -1;
			}

			// uj ujjat ertekelunk attol, hogy mar korabban elkezdodott-e saw
			if (Input.touchCount != 0) {
				// A touch starting between the two linear zones enters swipe mode at once.
				combi_tapStartPos = Input.touches[combi_actTouchIndex].position;
				if (combi_tapStartPos.x > combi_LLinearZoneMax && combi_tapStartPos.x < combi_RLinearZoneMin) {
					combi_inSwype = true;
				} else {
					combi_inSwype = false;
				}
			}

			combi_lastTouchCount = Input.touchCount;

		} else {
			combi_touchChangedInCurrentFrame = false;
		}
		
		if (combi_actTouchIndex != -1) {
			
			if (!combi_inSwype && !combi_touchChangedInCurrentFrame) {
				//not in swype mode
				
				Vector2 curTouchPos = Input.touches[combi_actTouchIndex].position;
				
				// The finger has slid into the middle band, so it switches to swipe mode.
				if (curTouchPos.x > combi_LLinearZoneMax && curTouchPos.x < combi_RLinearZoneMin) {
					//valtas swype-ba
					combi_inSwype = true;
					
				} else {
					//moving fingertip not in swype mode
					
					float moveAmount = curTouchPos.x - combi_tapStartPos.x;
					
					// Leftward motion left of the left linear zone's midpoint, or rightward motion
					// right of the right one's, does not count toward a swipe. The start point
					// follows the finger instead.
					if((moveAmount < 0 && curTouchPos.x < combi_LLinearZoneHalf) ||
					   (moveAmount > 0 && curTouchPos.x > combi_RLinearZoneHalf)) {
						//negativ iranyba a kozepponthez kozeli reszen, vagy poz. iranyba a kozepponthoz kozeli reszen, nem kell animalni
						
						moveAmount = 0;
						combi_tapStartPos = curTouchPos;
					}

					// Horizontal travel beyond 10% of screen width counts as a swipe.
					if (Mathf.Abs(moveAmount) > combi_swypeMin) { //swype erzekelve
						combi_inSwype = true;
						
						// The product is negative when the finger moves from its starting side
						// toward the other side. Stored sideways speed is then dropped before
						// swiping.
						if (sideSpeed != 0f && moveAmount*(combi_tapStartPos.x - combi_LLinearZoneMax) < 0) {
							//eddigi iranytol ellentetes iranyba mozgatta, sideSpeed-et varhatjuk
							sideSpeed = 0;
						}
						
					} else {
						
						//hatarok kozott
						float campValue = curTouchPos.x;
						
						// On a 1000 px screen, x=300 gives 1-(300-250)/(350-250)=0.5 leftward and
						// x=700 gives 0.5 rightward. The outer zones (below 250 or at 750 and
						// above) give the full 1.
						float maxSpeedControlled = 1f;
						float dir = 1f;
						
						if (campValue < combi_LLinearZoneMax) {
							//left linear zone
							dir = -1;
							
							if (campValue > combi_LZoneMax) {
								maxSpeedControlled = 1 - (campValue-combi_LZoneMax)/(combi_LLinearZoneMax-combi_LZoneMax);
							}
							
						} else if (campValue < combi_RZoneMin) {
							
							//right linear zone
							maxSpeedControlled = 1 - (combi_RZoneMin - campValue)/(combi_RZoneMin - combi_RLinearZoneMin);
							
						}
						
						// Steering against the current motion doubles the push; Sign still reports
						// ±1 for wantToTurn.
						if (sideSpeed*dir < 0) {
							//a jelenlegi iranyhoz kepest allapit meg a gyorsulas mertekenek duplazasarol donteshez dir-t
							dir *= 2;
						}
						
						sideSpeed += dir * maxSpeedControlled * sideAcc * Time.deltaTime;
						wantToTurn = (int)Mathf.Sign(dir);
					}
				}
				//not in swype mode vege
			}
			
			if (combi_inSwype) { //only enters when current touch is actually in swype mode!!
				//fingertip animation start
			
				float turnRatio = 1.0f;
				
				// Finger velocity in px/s times 0.04 is added; for example 20 px in 0.02 s is 1000
				// px/s, which adds 40.
				float swipeAmount = turnRatio * (Input.touches[combi_actTouchIndex].deltaPosition.x / Time.deltaTime) * 0.04f;
				sideSpeed += swipeAmount;
				wantToTurn = (int)Mathf.Sign(swipeAmount);

				//fingertip animation vege
			}
		} else { //don't have any touch (!!!)
			// Decays at twice sideAcc. Mathf.Sign(0) is 1, so a zero speed dips negative and is
			// reset to 0 by the check below.
			wantToTurn = 0;
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * 2 * Time.deltaTime;
			if (sideSpeedSign * sideSpeed < 0) {
				sideSpeed = 0;
			}
		}
		// Runs every frame, whatever the touch state.
		verticalControl();
	}

	#region combi helper functions

	/// <summary>
	/// For a 1000 px width this gives LZoneMax 250, LLinearZoneHalf 300, LLinearZoneMax 350,
	/// RLinearZoneMin 650, RLinearZoneHalf 700, RZoneMin 750 and swypeMin 100.
	/// </summary>
	void combiControl_init() {
		combi_LZoneMax = Screen.width * combi_LRZoneRatio;
		combi_LLinearZoneHalf = combi_LZoneMax + Screen.width * combi_LRLinearZoneRatio * 0.5f;
		combi_LLinearZoneMax = combi_LZoneMax + Screen.width * combi_LRLinearZoneRatio;

		combi_RZoneMin = Screen.width - Screen.width * combi_LRZoneRatio;
		combi_RLinearZoneMin = combi_RZoneMin - Screen.width * combi_LRLinearZoneRatio;
		combi_RLinearZoneHalf = combi_RZoneMin - Screen.width * combi_LRLinearZoneRatio * 0.5f;

		combi_swypeMin = Screen.width * combi_swypeMinRatio;
	}

	#endregion
	
	/// <summary>
	/// The first touch's horizontal velocity times 0.075 is added to sideSpeed, doubled when it
	/// opposes the current motion. With no touch, speed decays at sideAcc.
	/// </summary>
	void swypeControl() {
		
		if (Input.touchCount > 0) {
			float swypeForceMultiplier = 1;
			if (Input.touches[0].deltaPosition.x*sideSpeed < 0) {
				swypeForceMultiplier = 2;
			}

			float inpF = swypeForceMultiplier * (Input.touches[0].deltaPosition.x / Time.deltaTime) * 0.075f;
			sideSpeed += inpF;
			wantToTurn = (int)Mathf.Sign(inpF);
		} else {
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * Time.deltaTime;
			if (sideSpeedSign * sideSpeed < 0) {
				sideSpeed = 0;
			}
			wantToTurn = 0;
		}
		verticalControl();
	}
	
	/// <summary>
	/// Only the first touch is used. Its first position is stored, and once it has moved more than
	/// swypeYmin up or down, normalFly or ground is requested. With greaterThanDX, the request is
	/// made only if vertical travel exceeds horizontal travel. Either way the gesture is spent
	/// until all fingers lift.
	/// </summary>
	void verticalControl(bool greaterThanDX = true) {
		if (Input.touchCount > 0) {
			Vector2 pos = Input.touches[0].position;
			if (swypeYUsable) {
				if (swypeY.y == -1) {
					swypeY = pos;
				} else if (pos.y - swypeY.y > swypeYmin) {
					if (!greaterThanDX || Mathf.Abs(pos.x - swypeY.x) < pos.y - swypeY.y) {
						Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.normalFly, true);
					}
					swypeYUsable = false;
				} else if (pos.y - swypeY.y < -swypeYmin) {
					if (!greaterThanDX || Mathf.Abs(pos.x - swypeY.x) < Mathf.Abs(pos.y - swypeY.y)) {
						Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.ground, true);
					}
					swypeYUsable = false;
				}
			}
		} else {
			swypeY = new Vector2(-1, -1);
			swypeYUsable = true;
		}
	}
	
	/// <summary>
	/// Curses is treated as bit flags, so several can be active at once.
	/// </summary>
	public void AddCurse(Curses curse) {
		CurrentCurses |= curse;
	}
	
	public void RemoveCurse(Curses curse) {
		CurrentCurses &= ~curse;
	}
	
	/// <summary>
	/// True if any bit of the given value is set.
	/// </summary>
	public bool HasCurse(Curses curse) {
		return (CurrentCurses & curse) != (Curses)0;
	}

	/// <summary>
	/// Moves mover.side directly within 0..1 instead of using sideSpeed. With sideAcc 200 that is 5
	/// per second, so the full width takes 0.2 s.
	/// </summary>
	void updateKBD1() {
		if (Input.GetKey(KeyCode.LeftArrow)) {
			mover.side = Mathf.Clamp01(mover.side - sideAcc*0.025f*Time.deltaTime);
		} else if (Input.GetKey(KeyCode.RightArrow)) {
			mover.side = Mathf.Clamp01(mover.side + sideAcc*0.025f*Time.deltaTime);
		}
	}

	/// <summary>
	/// Arrow-key version of the accelerate, reverse-double and idle-decay pattern. Up and down
	/// arrows act only on the frame they are pressed.
	/// </summary>
	void updateKBD2() {
		if (Input.GetKey(KeyCode.LeftArrow)) {
			wantToTurn = -1;
			if (sideSpeed > 0) {
				sideSpeed -= sideAcc * 2 * Time.deltaTime;
			} else {
				sideSpeed -= sideAcc * Time.deltaTime;
			}
		} else if (Input.GetKey(KeyCode.RightArrow)) {
			wantToTurn = 1;
			if (sideSpeed < 0) {
				sideSpeed += sideAcc * 2 * Time.deltaTime;
			} else {
				sideSpeed += sideAcc * Time.deltaTime;
			}
		} else {
			wantToTurn = 0;
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * 2 * Time.deltaTime;
			if(sideSpeedSign*sideSpeed < 0) {
				sideSpeed = 0;
			}
		}
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.normalFly, true);
		} else if (Input.GetKeyDown(KeyCode.DownArrow)) {
			Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.ground, true);
		}
	}

	/// <summary>
	/// Sums the x acceleration of all events this frame and adds a tenth of it to mover.side,
	/// clamped to 0..1.
	/// </summary>
	void updateTilt1() {
		if (Input.accelerationEventCount > 0) {
			Vector3 accel = Vector3.zero;
			for (int i = 0; i < Input.accelerationEventCount; ++i) {
				accel += Input.accelerationEvents[i].acceleration;
			}
			
			mover.side = Mathf.Clamp01(mover.side + accel.x*0.1f);
		}
	}

	/// <summary>
	/// Averages the x acceleration of this frame's events, with a dead zone of 0.01.
	/// </summary>
	void updateTilt2() {
		
		acc = 0;
		AccelerationEvent[] accs = Input.accelerationEvents;
		if (accs != null && accs.Length > 0) {
			for(int i = 0; i < accs.Length; ++i) {
				acc += accs[i].acceleration.x;
			}
			acc /= accs.Length;
		}

		const float limit = 0.01f;
		
		if (Mathf.Abs(acc) > limit) {
			const float maxF = 0.3f;
			
			// Dividing by the positive deltaTime keeps the sign, which is all the code below uses.
			float turnSpeed = acc / Time.deltaTime;
			wantToTurn = (int)Mathf.Sign(turnSpeed);
			// Tilting against the current motion stops sideways movement at once.
			if (turnSpeed*sideSpeed < 0) {
				sideSpeed = 0;
			} else {
				// Sets sideSpeed rather than adding to it, on a sign-keeping square curve. For
				// example, acc 0.15 gives inpF 0.4995, and 0.2495×80 is about 20.
				float inpF = Mathf.Clamp(acc, -maxF, maxF) * 3.33f; //(max accelerometer reading -1 ; 1)
				sideSpeed = Mathf.Sign(inpF) * inpF * inpF * maxSideSpeed;
			}
		} else {
			wantToTurn = 0;
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * Time.deltaTime;
			if (sideSpeedSign * sideSpeed < 0) {
				sideSpeed = 0;
			}
		}
		
		verticalControl();

	}
	
	/// <summary>
	/// The left 40% of the screen steers left and the right 40% steers right. A touch in the middle
	/// 20% counts as no press and decays at twice sideAcc.
	/// </summary>
	void updateLR() {
		bool pressed = false;
		bool stop = false;
		wantToTurn = 0;
		verticalControl();
		if (Input.touchCount != 0) {
			Vector2 pos = Input.touches[0].position;
			if (!stop) {
				if (pos.x < Screen.width * 0.4f) {
					if (sideSpeed > 0) {
						sideSpeed -= 2 * sideAcc * Time.deltaTime; 
					} else {
						sideSpeed -= sideAcc * Time.deltaTime;
					}
					pressed = true;
					wantToTurn = -1;
				} else if (pos.x > Screen.width * 0.6f) {
					if (sideSpeed < 0) {
						sideSpeed += 2 * sideAcc * Time.deltaTime;
					} else {
						sideSpeed += sideAcc * Time.deltaTime;
					}
					pressed = true;
					wantToTurn = 1;
				}
			}
		}
		if (!pressed) {
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * 2 * Time.deltaTime;
			if (sideSpeedSign * sideSpeed < 0) {
				sideSpeed = 0;
			}
		}
	}
	
	/// <summary>
	/// Finger velocity charges sideForce, and a swipe in the opposite direction clears it. While
	/// charged, sideSpeed accelerates at sideAcc in the charge's direction, doubled when reversing.
	/// Moves of 0.1 px or less are ignored.
	/// </summary>
	void updateSwype2() {
		
		if (Input.touchCount > 0) {
			if(Input.touches[0].deltaPosition.x * sideForce < 0) {
				sideForce = 0;
			} else if(Mathf.Abs(Input.touches[0].deltaPosition.x) > 0.1f) {
				sideForce += Input.touches[0].deltaPosition.x / Time.deltaTime;
			}
			sideForce = Mathf.Clamp(sideForce, -1000, 1000);
		}
		if(sideForce != 0) {
			float sideForceSign = Mathf.Sign(sideForce);
			if(sideForceSign*sideSpeed < 0) {
				sideForceSign *= 2;
			}
			sideSpeed += sideForceSign * sideAcc * Time.deltaTime;
			sideForce -= sideForceSign * Time.deltaTime * 10000;
			if(sideForce*sideForceSign < 0) {
				sideForce = 0;
			}
		} else {
			float sideSpeedSign = Mathf.Sign(sideSpeed);
			sideSpeed -= sideSpeedSign * sideAcc * Time.deltaTime;
			if (sideSpeedSign * sideSpeed < 0) {
				sideSpeed = 0;
			}
		}
	}

	private delegate void dUpdateControl();
}
