/*
 * Drives the squad-drag flow from a gamepad, with the pad controller's virtual cursor in place of
 * the mouse. Each Update first checks whether this pad's player has an open radial menu. Then, for
 * each of that player's drags showing menu buttons, the right stick sweeps a cursor along the
 * menu's arc, the left stick picks the nearest button, and face buttons click fixed buttons or
 * back out. Otherwise A starts and ends drags, and a held A feeds UpdateDrag. The smoothing fields
 * carry the arc position across frames and are reset together whenever the menu closes or B is
 * pressed.
 */
using UnityEngine;

public class ELVONEXInputModeGamePad : CYEInputModeGame
{
	/// <summary>
	/// Seconds the smooth count display has been up without a right-stick sweep; left-stick
	/// selection waits until this passes 0.175.
	/// </summary>
	private float TimeSinceSmoothAppear = 0f;
	/// <summary>
	/// Set while a left-stick selection holds a button down, so that returning the stick to centre
	/// releases it.
	/// </summary>
	private bool WasLeftStickDown = false;
	/// <summary>
	/// True once the right stick has moved the arc cursor; while set, left-stick, X and Y selection
	/// are disabled.
	/// </summary>
	private bool WasSomeSmooth = false;
	/// <summary>
	/// False until the first sweep frame seeds SmoothValue from the last button's angle.
	/// </summary>
	private bool WasFirstSmoothValue = false;
	private float SmoothScale;
	/// <summary>
	/// Point on the menu arc around the controller's pivot; it feeds UpdateRadialMenu, the pad
	/// cursor and, while a menu is open, UpdateDrag.
	/// </summary>
	private Vector2 SmoothPos = Vector2.zero;
	/// <summary>
	/// Arc position in half-turns: the direction is (sin(v·π), cos(v·π)), so 0 points up, 0.5 right
	/// and 1, the reset value, down.
	/// </summary>
	private float SmoothValue = 1f;
	private float LastSquadCountToSend = 0f;
	private Vector2 VirtualCursorPosition = new Vector2(-666, -666);
	private CYEPadController MyPadController;

	public ELVONEXInputModeGamePad(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
		// The controller passed in must be a CYEPadController; the cast throws otherwise.
		MyPadController = (CYEPadController)inputController;
	}

	//per frame events
	public override void Update()
	{
		//в сторимапе не нужно здесь работать
		if (CYEStoryMapUI.Get() && CYEStoryMapUI.Get().IsBattlePanelActive())
		{
			return;
		}

		base.Update();
		// Stops while time scale is zero, after base.Update has already run.
		if (Time.timeScale <= 0f)
		{
			return;
		}

		bool isRadialMenuActive = false;
		// First pass only detects whether any of this pad player's drags shows menu buttons; the
		// pad cursor is hidden while one does.
		for (int i = DragEntries.Count - 1; i >= 0; i--)
		{
			if (DragEntries[i] != null &&
			DragEntries[i].DraggedSquad &&
			DragEntries[i].DraggedSquad.Player == MyPadController.OwningPlayer &&
			DragEntries[i].SquadCountButtonsParentObject &&
			DragEntries[i].SquadCountButtonsParentObject.transform.childCount > 0)
			{
				isRadialMenuActive = true;
				break;
			}
		}

		// With no drag, all arc state is reset so the next menu starts fresh.
		if (DragEntries.Count > 0)
		{
			UpdateRadialMenu(SmoothPos, MyPadController.PadID, WasSomeSmooth);
		}
		else
		{
			WasSomeSmooth = false;
			SmoothValue = 1f;
			WasFirstSmoothValue = false;
		}

		if (MyPadController.PadCursor && MyPadController.PadCursor.GetActive() != !isRadialMenuActive)
		{
			// Cursor visibility changes only when no visible mouse is in use or in local
			// versus-human play.
			if (!Input.mousePresent || !Cursor.visible || CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
				MyPadController.PadCursor.SetActive(!isRadialMenuActive);
		}
		if (MyPadController)
		{
			VirtualCursorPosition = MyPadController.UpdateVirtualCursorPosition();
		}

		bool needTryClickSquadCountButtons = false;
		// Recomputed below: true only when a smooth count controller exists for the drag's player,
		// and then UpdateDrag uses SmoothPos.
		isRadialMenuActive = false;
		bool WasSmoothThisUpdate = false;
		for (int i = DragEntries.Count - 1; i >= 0; i--)
		{
			CYEInputModeGame.DragEntry dragEntry = DragEntries[i];
			if (dragEntry != null &&
			dragEntry.DraggedSquad &&
			dragEntry.DraggedSquad.Player == InputController.OwningPlayer)
			{
				bool wasSquadCountButtonClicked = false;
				if (dragEntry.SquadCountButtonsParentObject &&
				dragEntry.SquadCountButtonsParentObject.transform.childCount > 0)
				{
					CYESquadSmoothCountController smoothCountController = null;
					// Each player has its own smooth count controller; a drag whose player has
					// none falls to the reset branch.
					if (dragEntry.DraggedSquad.Player == CYE_PLAYER.PLAYER1 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer1)
					{
						smoothCountController = CYEWorldController.Get().SquadSmoothCountControllerForPlayer1;
					}
					else if (dragEntry.DraggedSquad.Player == CYE_PLAYER.PLAYER2 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer2)
					{
						smoothCountController = CYEWorldController.Get().SquadSmoothCountControllerForPlayer2;
					}

					if (smoothCountController)
					{
						bool TotalSmoothNeedDrag = true;
						isRadialMenuActive = true;
						Vector2 rightStick = new Vector2(MyPadController.GetAxis(CYEPadController.PAD_AXIS.RS_X_AXIS), -MyPadController.GetAxis(CYEPadController.PAD_AXIS.RS_Y_AXIS));
						// 0.06 is the right-stick dead zone; below it the sweep is skipped and the
						// scale and last-count fields are reset.
						if (rightStick.magnitude > 0.06f && smoothCountController.SmoothCountDisplay)
						{
							WasSomeSmooth = true;
							float ScrubSpeed = MyPadController.GetAxis(CYEPadController.PAD_AXIS.RS_X_AXIS);
							// Squares the X deflection and keeps its sign: -0.5 gives -0.25, which
							// at 0.02 s per frame moves SmoothValue by 0.0025.
							if (ScrubSpeed < 0)
							{
								ScrubSpeed = -Mathf.Pow(ScrubSpeed, 2f);
							}
							else
							{
								ScrubSpeed = (Mathf.Pow(ScrubSpeed, 2f));
							}
							Vector3 bottomButtonPos = new Vector3(0, 1, 0);
							float SmoothFloatPosOffset = 0f;
							bool IsBottomRibbon = false;
							// bottomButtonPos is the reference direction for measuring button
							// angles; BottomRight, TopRight and Top add one half-turn. Bottom
							// ribbons subtract the scrub, so the same push moves the opposite way.
							if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.Bottom ||
								smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.BottomLeft ||
								smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.BottomRight)
							{
								if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.BottomLeft ||
									smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.BottomRight)
								{
									bottomButtonPos = new Vector3(1, 0, 0);
								}
								if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.BottomRight)
								{
									SmoothFloatPosOffset++;
								}
								IsBottomRibbon = true;
								SmoothValue -= ScrubSpeed * Time.unscaledDeltaTime * 0.5f;
							}
							else
							{
								if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.TopLeft)
								{
									bottomButtonPos = new Vector3(-1, 0, 0);
								}
								else if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.TopRight)
								{
									bottomButtonPos = new Vector3(-1, 0, 0);
									SmoothFloatPosOffset++;
								}
								else
								{
									bottomButtonPos = new Vector3(0, -1, 0);
								}
								if (smoothCountController.SideOfTheRibbon == CYESquadSmoothCountController.RibbonSide.Top)
								{
									SmoothFloatPosOffset++;
								}
								SmoothValue += ScrubSpeed * Time.unscaledDeltaTime * 0.5f;
							}
							// The limits are the angles of button 1 and of the last button about
							// the pivot; dividing the z angle by π puts them in SmoothValue's
							// half-turn units.
							Vector3 startingButtonPosition = smoothCountController.PredefinedListOfButtons[1].transform.position;
							Vector3 startingToPoint = new Vector3(startingButtonPosition.x - smoothCountController.PivotPostition.x, startingButtonPosition.y - smoothCountController.PivotPostition.y, 0);
							Vector3 middleButtonPosition = smoothCountController.PredefinedListOfButtons[smoothCountController.PredefinedListOfButtons.Count - 1].transform.position;
							Vector3 middlePoint = new Vector3(middleButtonPosition.x - smoothCountController.PivotPostition.x, middleButtonPosition.y - smoothCountController.PivotPostition.y, 0);
							Quaternion lineRotationPosStarting = Quaternion.FromToRotation(bottomButtonPos, startingToPoint);
							Vector3 eulersPosStarting = lineRotationPosStarting.ToEuler();
							var posLimit = (eulersPosStarting.z / Mathf.PI) + SmoothFloatPosOffset;


							Quaternion lineRotationPosFinish = Quaternion.FromToRotation(bottomButtonPos, middlePoint);
							Vector3 eulersPosFinish = lineRotationPosFinish.ToEuler();
							var posLimit1 = (eulersPosFinish.z / Mathf.PI) + SmoothFloatPosOffset;
							// On the first sweep frame the cursor jumps to the last button's angle
							// instead of continuing from the reset value of 1.
							if (!WasFirstSmoothValue)
							{
								SmoothValue = posLimit1;
								WasFirstSmoothValue = true;
							}

							var OffsetValue = 0f;
							// When the last button sends 10 or more, the range stretches 0.4 past
							// button 1's angle. That is the lower end for top ribbons and, after
							// the swap, the upper end for bottom ones.
							if ((smoothCountController.PredefinedListOfButtons[smoothCountController.PredefinedListOfButtons.Count - 1].SquadCountToSent) >= 10)
							{
								OffsetValue = 0.4f;
							}

							var firtstSmoothValue = posLimit;
							// Bottom ribbons sweep the other way, so the two limits trade places.
							if (IsBottomRibbon)
							{
								var tempValue = posLimit1;
								posLimit1 = posLimit;
								posLimit = tempValue;
							}
							// A 0.01 margin is added only to ends not stretched by OffsetValue.
							if (OffsetValue == 0f)
							{
								posLimit -= 0.01f;
								posLimit1 += 0.01f;
							}
							else if (IsBottomRibbon)
							{
								posLimit -= 0.01f;
							}
							else
							{
								posLimit1 += 0.01f;
							}
							if (IsBottomRibbon)
							{
								SmoothValue = Mathf.Clamp(SmoothValue, posLimit, posLimit1 + OffsetValue);
							}
							else
							{
								SmoothValue = Mathf.Clamp(SmoothValue, posLimit - OffsetValue, posLimit1);
							}
							// Turns the clamped value into a unit direction: 0.25 gives about
							// (0.71, 0.71).
							Vector2 smoothDirection = new Vector2(Mathf.Sin(SmoothValue * Mathf.PI), Mathf.Cos(SmoothValue * Mathf.PI));



							// In the stretched zone the point is pulled 70% toward a straight line
							// leaving button 1's arc point along the chord toward smaller values,
							// reversed for bottom ribbons. The distance along it is 1.4 times the
							// fraction of OffsetValue travelled, so 0.2 past with offset 0.4 gives
							// 0.7. The condition groups as (bottom and above posLimit1) or below
							// posLimit.
							if (OffsetValue != 0)
							{
								Vector2 startingPoint = new Vector2(Mathf.Sin(firtstSmoothValue * Mathf.PI), Mathf.Cos(firtstSmoothValue * Mathf.PI));
								Vector2 pointDirection = new Vector2(Mathf.Sin((firtstSmoothValue - 0.1f) * Mathf.PI), Mathf.Cos((firtstSmoothValue - 0.1f) * Mathf.PI)) - startingPoint;
								Vector2 dir = pointDirection.normalized;
								if (IsBottomRibbon)
								{
									dir *= -1f;
								}
								if (IsBottomRibbon && SmoothValue > posLimit1 || SmoothValue < posLimit)
								{
									smoothDirection = Vector2.Lerp(smoothDirection, (startingPoint + dir * Mathf.Abs((Mathf.Abs(SmoothValue) - Mathf.Abs(firtstSmoothValue)) / OffsetValue) * 1.4f), 0.7f);
								}
							}

							// Scales the direction to the menu radius FinalCountPosOffset.y plus
							// 5%, around the pivot.
							SmoothPos = smoothDirection * 1.05f * smoothCountController.FinalCountPosOffset.y + new Vector2(smoothCountController.PivotPostition.x, smoothCountController.PivotPostition.y);
							MyPadController.PadCursor.transform.position = SmoothPos;

							float squadCountToSend = smoothCountController.PredefinedListOfButtons[smoothCountController.PredefinedListOfButtons.Count - 1].SquadCountToSent;
							smoothCountController.CountDisplayFollowCursorInsteadNeedle = false;
							if (smoothCountController.TimeFromLastSmooth < smoothCountController.DragTimeToStartSmooth)
							{
								smoothCountController.TimeFromLastSmooth = smoothCountController.DragTimeToStartSmooth;
							}



							UpdateRadialMenu(SmoothPos, MyPadController.PadID, true);
							WasSmoothThisUpdate = true;
							float lastButtonCountToSend = smoothCountController.PredefinedListOfButtons[smoothCountController.PredefinedListOfButtons.Count - 1].SquadCountToSent;
							// squadCountToSend was read before UpdateRadialMenu and
							// lastButtonCountToSend after it. If that call pushed the last
							// button's count above a value already over the rounded previous
							// count, the cursor snaps to the last button and the menu updates
							// again there.
							if (smoothCountController.PrevCountToSend != -1f)
							{
								if (Mathf.Round(smoothCountController.PrevCountToSend) < squadCountToSend && lastButtonCountToSend > squadCountToSend)
								{
									SmoothPos = smoothCountController.PredefinedListOfButtons[smoothCountController.PredefinedListOfButtons.Count - 1].transform.position;
									smoothCountController.CountDisplayFollowCursorInsteadNeedle = false;
									UpdateRadialMenu(SmoothPos, MyPadController.PadID, true);
									TotalSmoothNeedDrag = false;
								}
							}
						}
						else
						{
							SmoothScale = 0.1f;
							LastSquadCountToSend = 0f;
						}

						// A sweep re-shows the pad cursor hidden by the first pass, since it now
						// marks SmoothPos.
						if (WasSomeSmooth && !MyPadController.PadCursor.GetActive())
						{
							MyPadController.PadCursor.SetActive(true);
						}
						if (!WasSomeSmooth)
						{
							Vector2 leftStick = new Vector2(MyPadController.GetAxis(CYEPadController.PAD_AXIS.LS_X_AXIS), -MyPadController.GetAxis(CYEPadController.PAD_AXIS.LS_Y_AXIS));
							if (smoothCountController.SmoothCountDisplay)
							{
								TimeSinceSmoothAppear += Time.unscaledDeltaTime;
							}
							// Needs a near-full push (over 0.85) and the display up over 0.175 s;
							// the stick direction at menu radius picks the nearest eligible
							// button.
							if (leftStick.magnitude > 0.85f && smoothCountController.SmoothCountDisplay && TimeSinceSmoothAppear > 0.175f)
							{
								WasLeftStickDown = true;
								leftStick.Normalize();
								Vector2 targetPoint = leftStick * smoothCountController.FinalCountPosOffset.y + new Vector2(smoothCountController.PivotPostition.x, smoothCountController.PivotPostition.y);
								CYESquadCountButtonController ClosestSmoothCountBtn = null;
								float min = 99999f;
								// Button 0, inactive buttons and those with
								// CYEGraphicIgnoreRaycast are skipped; every other button gets
								// ResetOnDown before the nearest gets OnDown.
								foreach (CYESquadCountButtonController squadCountBtnController in smoothCountController.PredefinedListOfButtons)
								{
									if (squadCountBtnController)
									{
										if (squadCountBtnController == smoothCountController.PredefinedListOfButtons[0])
											continue;
										if (!squadCountBtnController.gameObject.activeInHierarchy)
											continue;
										if (squadCountBtnController.GetComponent<CYEGraphicIgnoreRaycast>())
											continue;
										squadCountBtnController.ResetOnDown();
										Vector2 vector = new Vector2(squadCountBtnController.transform.position.x, squadCountBtnController.transform.position.y) - targetPoint;
										float magnitude = vector.magnitude;
										if (min > magnitude)
										{
											min = magnitude;
											ClosestSmoothCountBtn = squadCountBtnController;
										}
									}
								}
								if (ClosestSmoothCountBtn)
								{
									ClosestSmoothCountBtn.OnDown();
									foreach (GameObject buttonContainer in smoothCountController.GamePadButtonContainers)
									{
										if (buttonContainer != null && buttonContainer.GetActive())
										{
											buttonContainer.SetActive(false);
										}
									}
								}
							}
							else if (WasLeftStickDown)
							{
								// Release waits until the stick falls to 0.1 or less, giving
								// hysteresis against the 0.85 press threshold; only the first down
								// button gets OnUp.
								if (leftStick.magnitude <= 0.1f)
								{
									WasLeftStickDown = false;
									TimeSinceSmoothAppear = 0f;
									foreach (CYESquadCountButtonController squadCountBtnController in smoothCountController.PredefinedListOfButtons)
									{
										if (squadCountBtnController)
										{
											if (squadCountBtnController == smoothCountController.PredefinedListOfButtons[0])
												continue;
											if (squadCountBtnController.isDown)
											{
												squadCountBtnController.OnUp();
												break;
											}
										}
									}
								}
							}
						}
						else
						{
							WasLeftStickDown = false;
							TimeSinceSmoothAppear = 0f;
						}
						// A clicks button 0 and flags the frame, so the generic A handling and
						// drag update below are skipped and the press does not also start a drag.
						if (MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.A))
						{
							if (smoothCountController.PredefinedListOfButtons.Count >= 1 && smoothCountController.PredefinedListOfButtons[0])
							{
								smoothCountController.PredefinedListOfButtons[0].OnClick();
								needTryClickSquadCountButtons = true;
							}
						}
						else if (MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.B))
						{
							// B closes the menu if it has buttons, else releases the move with 0
							// people. The arc state resets either way, and
							// wasSquadCountButtonClicked keeps the later B check from also
							// removing the drag.
							if (dragEntry.SquadCountButtonsParentObject &&
								dragEntry.SquadCountButtonsParentObject.transform.childCount > 0)
							{
								//destroy all radial menu items
								foreach (Transform child in dragEntry.SquadCountButtonsParentObject.transform)
								{
									Object.Destroy(child.gameObject);
								}
							}
							else
							{
								ReleaseSquadMove(0, dragEntry);
							}
							wasSquadCountButtonClicked = true;
							WasSomeSmooth = false;
							WasLeftStickDown = false;
							TimeSinceSmoothAppear = 0f;
							SmoothValue = 1f;
							WasFirstSmoothValue = false;
						}
						else if (!WasLeftStickDown && !WasSomeSmooth && MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.Y))
						{
							if (smoothCountController.PredefinedListOfButtons.Count >= 3 && smoothCountController.PredefinedListOfButtons[2] && smoothCountController.PredefinedListOfButtons[2].gameObject.activeInHierarchy)
							{
								if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman ||
									!smoothCountController.PredefinedListOfButtons[2].GetComponent<CYEGraphicIgnoreRaycast>())
								{
									smoothCountController.PredefinedListOfButtons[2].OnClick();
								}
							}
						}
						else if (!WasLeftStickDown && !WasSomeSmooth && MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.X))
						{
							if (smoothCountController.PredefinedListOfButtons.Count >= 4 && smoothCountController.PredefinedListOfButtons[3] && smoothCountController.PredefinedListOfButtons[3].gameObject.activeInHierarchy)
							{
								if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman ||
									!smoothCountController.PredefinedListOfButtons[3].GetComponent<CYEGraphicIgnoreRaycast>())
								{
									smoothCountController.PredefinedListOfButtons[3].OnClick();
								}
							}
						}
					}
					else
					{
						WasSomeSmooth = false;
						SmoothValue = 1f;
						WasFirstSmoothValue = false;
					}
				}
				// Reached when B was not handled by a smooth menu above, including drags without
				// menu buttons; B then cancels the drag outright.
				if (!wasSquadCountButtonClicked && MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.B))
				{
					RemoveDrag(dragEntry);
					CurrentMovedSquad = null;
					WasSomeSmooth = false;
					WasLeftStickDown = false;
					TimeSinceSmoothAppear = 0f;
					SmoothValue = 1f;
					WasFirstSmoothValue = false;
				}
			}
		}

		if (!needTryClickSquadCountButtons)
		{
			if (MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.A))
			{
				OnActionButtonDown();
				// Recorded after OnActionButtonDown, from the virtual cursor in screen space.
				CYEInputModeGame.StartScreenDragPosition = VirtualCursorPosition; //for drag detection
			}

			if (MyPadController.GetButtonUp(CYEPadController.PAD_BUTTON.A))
			{
				OnActionButtonUp();
				for (int i = DragEntries.Count - 1; i >= 0; i--)
				{
					CYEInputModeGame.DragEntry dragEntry = DragEntries[i];
					if (dragEntry != null &&
						dragEntry.DraggedSquad &&
						dragEntry.DraggedSquad.Player == MyPadController.OwningPlayer &&
						dragEntry.SquadCountButtonsParentObject)
					{
						// Only this pad player's drags receive TryClick, so another pad's menu is
						// not triggered.
						dragEntry.SquadCountButtonsParentObject.BroadcastMessage("TryClick", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		CYEInputModeGame.CurrentScreenDragPosition = VirtualCursorPosition;

		if (!needTryClickSquadCountButtons) {
			// Same grouping as the mouse mode: any drag, or the automatic-path case for this
			// player's moved squad; the pad id is passed for both ids.
			if (DragEntries.Count > 0 ||
			!CYEWorldController.Get().StoryMapController &&
			    (CYEMainConfig.Get().InputSettings.AutomaticPath) && CurrentMovedSquad && InputController.OwningPlayer == CurrentMovedSquad.Player) {
				Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint (VirtualCursorPosition);
				if (isRadialMenuActive) {
					// With a menu open the drag follows the arc point rather than the virtual
					// cursor.
					worldSpaceMousePosition = Camera.main.ScreenToWorldPoint (SmoothPos);
				}
				UpdateDrag (worldSpaceMousePosition, MyPadController.PadID, MyPadController.PadID, MyPadController.GetButton (CYEPadController.PAD_BUTTON.A));
			}
		}
	}

	//per frame events
	public override void LateUpdate()
	{
		base.LateUpdate();

		// Same filter as the TryClick broadcast in Update, so ClearDownFlag reaches only the menus
		// that were offered the click.
		if (MyPadController.GetButtonUp(CYEPadController.PAD_BUTTON.A))
		{
			for (int i = DragEntries.Count - 1; i >= 0; i--)
			{
				CYEInputModeGame.DragEntry dragEntry = DragEntries[i];
				if (dragEntry != null &&
				    dragEntry.DraggedSquad &&
				    dragEntry.DraggedSquad.Player == MyPadController.OwningPlayer &&
				    dragEntry.SquadCountButtonsParentObject)
				{
					dragEntry.SquadCountButtonsParentObject.BroadcastMessage("ClearDownFlag", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	void OnActionButtonDown()
	{
		Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint(VirtualCursorPosition);
		// The start point is clamped to the world's global bounds, so a virtual cursor off the map
		// still starts inside it; the end point in OnActionButtonUp is not clamped.
		worldSpaceMousePosition.x = Mathf.Clamp(worldSpaceMousePosition.x, CYEWorldController.Get().GlobalBounds.min.x, CYEWorldController.Get().GlobalBounds.max.x);
		worldSpaceMousePosition.y = Mathf.Clamp(worldSpaceMousePosition.y, CYEWorldController.Get().GlobalBounds.min.y, CYEWorldController.Get().GlobalBounds.max.y);
		OnDragAttemptStart(worldSpaceMousePosition, MyPadController.PadID, MyPadController.PadID);
	}

	void OnActionButtonUp()
	{
		// Sends at once unless tap-tap mode is on, the first drag has no path yet, or its menu
		// already shows buttons.
		if (DragEntries.Count > 0 &&
		   !CYEMainConfig.Get().InputSettings.RadialMenuTapTap &&
		    DragEntries[0].Path.Count > 0 &&
		    DragEntries[0].SquadCountButtonsParentObject.transform.childCount <= 0)
		{
			//automatically send all people by releasing button
			if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend &&
				DragEntries[0].DraggedSquad)
			{
				DragEntries[0].DraggedSquad.UpdateHPSum();
				DragEntries[0].PeopleToSend = DragEntries[0].DraggedSquad.InactivePeopleHPSumValue + DragEntries[0].DraggedSquad.PeopleHPSumValue;
			}
			ReleaseSquadMove(DragEntries[0].PeopleToSend, DragEntries[0]);
		}
		else
		{
			Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint(VirtualCursorPosition);
			OnDragAttemptEnd(worldSpaceMousePosition, MyPadController.PadID, MyPadController.PadID);
		}
	}
}
