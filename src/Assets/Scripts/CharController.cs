/*
 * Turns player input into actions for the targetBC fighter, with isAnalog choosing between two
 * modes. Tap mode reacts to EasyTouch gestures on the screen and on the two click boxes, while
 * analog mode reacts to button indices from the left and right AnalogControl pads. Both paths end
 * in targetBC calls, often through DashToClick. Handlers are wired in OnEnable and removed in
 * OnDisable and OnDestroy. Update runs the analog double-press timer and the held-button medium
 * charge.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class CharController : MonoBehaviour
{
	public GameObject tapContainer;
	public GameObject analogContainer;

	public static float changeHeightXoffset = 99f;

	public bool _isAnalog;
	public bool isBlocked;

	public bool isAutoTrack = false;
	public BaseCharacter targetBC;
	public AnalogControl actrlLeft;
	public AnalogControl actrlRight;

	public bool isAnalogOffBtnDown = false;

	/// <summary>
	/// Setting the mode shows only the matching control container, writes the choice to the save
	/// data, saves at once and relabels the in-game toggle button.
	/// </summary>
	public bool isAnalog {
		set {
			_isAnalog = value;

			analogContainer.SetActive(_isAnalog);
			tapContainer.SetActive(!_isAnalog);

			ConfigManager.DATA_GAMESAVE["settings"]["isAnalog"] = _isAnalog;
			ConfigManager.SaveGame();

			IngameGUIManager.instance.txtBtnAnalog.text = "CONTROL: " + (_isAnalog ? "ANALOG" : "TAP");
		}

		get {
			return _isAnalog;
		}
	}

	void OnEnable() {
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_DoubleTap += On_DoubleTap;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;

		GameManager.instance.cg_skillSlots.interactable = true;

		actrlLeft.EventOnButtonDown += aLeft_onButtonDown;
		actrlLeft.EventOnButtonUp += aLeft_onButtonUp;

		actrlRight.EventOnButtonDown += aRight_onButtonDown;
		actrlRight.EventOnButtonUp += aRight_onButtonUp;

		// Because the saved mode is read back through the setter, every enable also rewrites the
		// save and refreshes the containers and the label.
		isAnalog = ConfigManager.DATA_GAMESAVE["settings"]["isAnalog"].ToBool();
	}

	void aLeft_onButtonDown(int index) {
		if (isBlocked || !GameManager.isGameStarted) return;

		string currStateName = targetBC.currentClipName;

		switch (index) {
			case 0:
				// A second press fires the sonic blast if it comes within analog_selfDoubleTapTime
				// (0.3 s) of the first. The timer is -1 when idle and 0 on the frame of a press,
				// so only a press on a later frame counts. A single press starts focus, but only
				// from an idle clip.
				if (analog_timeSinceLastSelfTap > 0)
				{
					targetBC.UseSkillSonicBlast();
				} 
				else if (!targetBC.isUsingFocus && currStateName.In(BaseCharacter.idleClipNames))
				{
					targetBC.UseSkillFocus();
				}

				analog_timeSinceLastSelfTap = 0f;
			break;
			case 1:
				DashToClick(false, targetBC.transform.position + (Vector3.right * ConfigManager.maxDashRange));
			break;
			case 2:
				// Steps down one height: from level 2 to height1, otherwise to height0.
				// DashToClick then maps that y to a zone.
				DashToClick(false, new Vector3(targetBC.transform.position.x, targetBC.heightLevel == 2 ? GameManager.height1 : GameManager.height0));
			break;
			case 3:
				DashToClick(false, targetBC.transform.position + (Vector3.left * ConfigManager.maxDashRange));
			break;
			case 4:
				// Steps up one height: from level 0 to height1, otherwise to height2.
				DashToClick(false, new Vector3(targetBC.transform.position.x, targetBC.heightLevel == 0 ? GameManager.height1 : GameManager.height2));
			break;
		}
	}

	void aLeft_onButtonUp(int index) {
		if (!GameManager.isGameStarted) return;

		switch (index) {
		case 0:
			if (targetBC.isUsingFocus)
				targetBC.StopUsingFocus();
			break;
		case 1:
			break;
		case 2:
			break;
		case 3:
			break;
		case 4:
			break;
		}
	}

	void aRight_onButtonDown(int index) {
		if (isBlocked || !GameManager.isGameStarted) return;

		string currStateName = targetBC.currentClipName;

		bool isIdle = currStateName.In(BaseCharacter.idleClipNames);
		bool isStun = currStateName.In(BaseCharacter.lightHitClipNames);
		bool isDash = currStateName.In(BaseCharacter.dashClipNames);

		switch (index) {
		case 0:
			// Dashes at the enemy as an attack, and DashToClick clamps the stop point to the near
			// edge of the enemy hit box.
			DashToClick(true, targetBC.bcEnemy.transform.position);		
			break;
		case 1:
			// Buttons 1, 3 and 4 select skill slots 2, 0 and 1. The held flag lets Update start
			// and aim the medium charge until the button is released.
			targetBC.SelectedSkillSlot = targetBC.tmpSelectedSkillSLot = 2;
			isAutoTrack = true;

			isAnalogOffBtnDown = true;
			break;
		case 2:
			targetBC.UseHeavyAttack();
			break;
		case 3:
			targetBC.SelectedSkillSlot = targetBC.tmpSelectedSkillSLot = 0;
			isAutoTrack = true;

			isAnalogOffBtnDown = true;
			break;
		case 4:
			targetBC.SelectedSkillSlot = targetBC.tmpSelectedSkillSLot = 1;
			isAutoTrack = true;

			isAnalogOffBtnDown = true;
			break;
		}
	}

	void aRight_onButtonUp(int index) {
		if (!GameManager.isGameStarted) return;

		switch (index) {
		case 0:
			break;
		case 1:
		case 3:
		case 4:
			// A charge time of exactly zero still counts, so the release fires on >= 0. Clearing
			// both flags stops Update from aiming.
			if (targetBC.currentMediumChargeTime >= 0)
				targetBC.ReleaseMedium();
			isAutoTrack = false;

			isAnalogOffBtnDown = false;
			break;
		case 2:
			break;
		}
	}

	void OnDisable () {
		UnsubscribeEvent();

		if (GameManager.instance.cg_skillSlots != null&& GameManager.isGameStarted)
			GameManager.instance.cg_skillSlots.interactable = false;
	}

	void OnDestroy() {
		UnsubscribeEvent();
	}

	void UnsubscribeEvent() {
		actrlLeft.EventOnButtonDown -= aLeft_onButtonDown;
		actrlLeft.EventOnButtonUp -= aLeft_onButtonUp;

		actrlRight.EventOnButtonDown -= aRight_onButtonDown;
		actrlRight.EventOnButtonUp -= aRight_onButtonUp;

		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_DoubleTap -= On_DoubleTap;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;
	}

	float minSwipe = 0.1f;

	void On_SwipeEnd (Gesture gesture) {
		if (isBlocked || !GameManager.isGameStarted || isAnalog) return;

		// Swipes shorter than minSwipe of the screen width are ignored. For example, an 80-pixel
		// swipe on a 1000-pixel screen gives 0.08 and is dropped.
		if (Mathf.Abs(gesture.swipeVector.x / Screen.width) < minSwipe)
			return;

		// A heavy attack follows only when the swipe points toward the enemy's side.
		if (gesture.swipeVector.x > 0) {
			if (targetBC.transform.position.x < targetBC.bcEnemy.transform.position.x) {
				targetBC.UseHeavyAttack();
			}
		} else {
			if (targetBC.transform.position.x > targetBC.bcEnemy.transform.position.x) {
				targetBC.UseHeavyAttack();
			}
		}
			
	}

	void On_DoubleTap (Gesture gesture) {
		if (isBlocked || !GameManager.isGameStarted || isMouseNearEdge() || isAnalog) return;

		Vector2 touchWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		if (gesture.pickedObject == targetBC.clickBox.gameObject) {
			targetBC.UseSkillSonicBlast();
		}
	}

	void On_TouchStart (Gesture gesture) {
		if (isBlocked || !GameManager.isGameStarted || isAnalog) return;

		// Touching the enemy shows its range indicator and attacks only within maxDashRange.
		// Touching empty space dashes to the touch point, and touching the character's own click
		// box does nothing here.
		if (gesture.pickedObject == targetBC.bcEnemy.clickBox.gameObject) {
			targetBC.bcEnemy.PlayRangeIndicatorClick();
			if (Mathf.Abs(targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) <= ConfigManager.maxDashRange)
			DashToClick(true);
		} else if (gesture.pickedObject != targetBC.clickBox.gameObject) {
			DashToClick();
		}
	}

	bool isMouseNearEdge() {
		return (Input.mousePosition.x < Screen.width * ConfigManager.screenWidthFingerPercent || 
		   		Input.mousePosition.x > Screen.width - Screen.width * ConfigManager.screenWidthFingerPercent);
	}

	protected float focusDelay = 0.1f;

	void On_TouchDown (Gesture gesture) {
		if (isBlocked || !GameManager.isGameStarted || isAnalog) return;

		string currStateName = targetBC.currentClipName;

		bool isIdle = currStateName.In(BaseCharacter.idleClipNames);
		bool isStun = currStateName.In(BaseCharacter.lightHitClipNames);
		bool isDash = currStateName.In(BaseCharacter.dashClipNames);

		Vector2 touchWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (gesture.pickedObject == targetBC.bcEnemy.clickBox.gameObject) {

			// While a charge is running, holding on the enemy moves the aim. Otherwise, from an
			// idle, stun or dash clip, an enemy farther away than maxDashRange starts a medium
			// charge.
			if (targetBC.currentMediumChargeTime > 0) {
				targetBC.targetFirePos = touchWorldPos;
			} else if(isIdle || isStun || isDash) {
				if (targetBC.tmpSelectedSkillSLot == targetBC.SelectedSkillSlot) {
	                if (Mathf.Abs(targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) > ConfigManager.maxDashRange) {
	                    targetBC.StopAllMovements();
	                    isAutoTrack = false;
	                    targetBC.StartChargingMedium();
	                }
	            }
            }
		} else {
			// Starts focus when the touch is held on the character's own click box for at least
			// focusDelay seconds, away from the screen edges, from an idle clip.
			if (gesture.actionTime >= focusDelay && !isMouseNearEdge() && gesture.pickedObject == targetBC.clickBox.gameObject && 
				!targetBC.isUsingFocus && currStateName.In(BaseCharacter.idleClipNames)) {
				targetBC.UseSkillFocus();
			}
		}
	}

	void On_TouchUp (Gesture gesture) {
		if (!GameManager.isGameStarted || isAnalog) return;

		if (gesture.pickedObject == targetBC.clickBox.gameObject) {
			if (targetBC.isUsingFocus)
				targetBC.StopUsingFocus();
		} else if (gesture.pickedObject == targetBC.bcEnemy.clickBox.gameObject) {
			// Lifting over the enemy releases the charge, and lifting over the character's own box
			// ends focus. Lifting anywhere else releases neither.
			if (targetBC.currentMediumChargeTime >= 0) {
				targetBC.ReleaseMedium();
				isAutoTrack = false;

			}
		}
	}

	float analog_selfDoubleTapTime = 0.3f;
	float analog_timeSinceLastSelfTap = -1f;
	float multiClickMaxOffset = 1f;
	Vector2 lastClickPos;

	void Start () {

	}
	
	void Update () {
		if (analog_timeSinceLastSelfTap >= 0) {
			analog_timeSinceLastSelfTap += Time.deltaTime;

			if (analog_timeSinceLastSelfTap > analog_selfDoubleTapTime) {
				analog_timeSinceLastSelfTap = -1f;
			}
		}

		// This is the analog counterpart of holding on the enemy. While a skill button is held, a
		// running charge is aimed at the enemy every frame. With no charge running, one is started
		// once the enemy is beyond maxDashRange.
		if (isAnalogOffBtnDown) {
			if (targetBC.currentMediumChargeTime > 0) {
				if (isAutoTrack) {
				targetBC.targetFirePos = targetBC.bcEnemy.transform.position;
				}
			} else if(targetBC.currentMediumChargeTime <= 0) {
				string currStateName = targetBC.currentClipName;

				bool isIdle = currStateName.In(BaseCharacter.idleClipNames);
				bool isStun = currStateName.In(BaseCharacter.lightHitClipNames);
				bool isDash = currStateName.In(BaseCharacter.dashClipNames);

				if (isIdle || isStun || isDash) {
					if (targetBC.tmpSelectedSkillSLot == targetBC.SelectedSkillSlot) {
		                if (Mathf.Abs(targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) > ConfigManager.maxDashRange) {
		                    targetBC.StopAllMovements();
		                    targetBC.StartChargingMedium();
		                }
		            }
	            }
			}
		}

				
	}

	/// <summary>
	/// Chooses between a height change and a horizontal dash. Nothing happens during the "Attack"
	/// clip. A zero vector means no position was given, so the pointer's world position is used
	/// instead.
	/// </summary>
	void DashToClick(bool isAttack = false, Vector3 clickedPos = default(Vector3)) {
		string currStateName = targetBC.currentClipName;
		if (currStateName == "Attack") return;

		if (clickedPos == default(Vector3)) 
			clickedPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		float xDistToTarget = Mathf.Abs(clickedPos.x - targetBC.transform.position.x);
		// A height change takes priority when the target y lies in a zone other than the current
		// one and the x distance is within changeHeightXoffset. The zone bands are y <=
		// hitZoneLevel0, then up to hitZoneLevel1, then above it.
		if (clickedPos.y <= GameManager.hitZoneLevel0 && targetBC.heightLevel != 0 && xDistToTarget <= changeHeightXoffset) {
			targetBC.ToZone0(clickedPos.x);
			GameManager.EnlargeZone0();
		} else if (clickedPos.y > GameManager.hitZoneLevel0 && clickedPos.y <= GameManager.hitZoneLevel1 && targetBC.heightLevel != 1 && xDistToTarget <= changeHeightXoffset) {
			targetBC.ToZone1(clickedPos.x);
			GameManager.EnlargeZone1();
		} else if (clickedPos.y > GameManager.hitZoneLevel1 && targetBC.heightLevel != 2 && xDistToTarget <= changeHeightXoffset) {
			targetBC.ToZone2(clickedPos.x);
			GameManager.EnlargeZone2();
		} else {
			Vector3 destination = new Vector3(clickedPos.x, targetBC.transform.position.y, 0);

			if (isAttack) {
				// An attack dash needs the attack rest time to be used up and the enemy not to be
				// changing height; otherwise nothing moves. When it proceeds, the attack is queued
				// on both the character and its animator.
				if (targetBC.currentAttackRestTime <= 0 && !targetBC.bcEnemy.isChangingHeight) {
					targetBC.isAttackQueued = true;
					targetBC.animator.SetBool("IsAttackQueued", true);
					if (targetBC.transform.position.x < destination.x) {
						// The stop point is clamped to the near edge of the enemy's hit box. For
						// example, with the enemy at x 10 and a hit box 2 wide, a rightward dash
						// past 9 stops at 9.
						if (destination.x > targetBC.bcEnemy.transform.position.x - targetBC.bcEnemy.hitBox.size.x/2)
							destination.x = targetBC.bcEnemy.transform.position.x - targetBC.bcEnemy.hitBox.size.x/2;
					} else if (targetBC.transform.position.x > destination.x) {
						if (destination.x < targetBC.bcEnemy.transform.position.x + targetBC.bcEnemy.hitBox.size.x/2)
							destination.x = targetBC.bcEnemy.transform.position.x + targetBC.bcEnemy.hitBox.size.x/2;
					}
				} else {
					return;
				}
			}
				
			targetBC.DashTo(destination, false);
		}
	}
}
