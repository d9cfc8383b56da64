/*
 * Runs timed cargo delivery jobs as a state machine driven each frame by Update. After an idle
 * period it prompts a random entry of FireGroups, and AcceptMission makes that entry the active
 * group, spawns it and sets a time budget from distance and cargo count. While a job runs, Update
 * counts time, aims the GPS arrow through TargetCalculations, sets buttons and brief text by
 * distance, missionStep and JobState, and checks for lost cargo. Outside calls to pickupTrailer,
 * goToForklift and droppedTrailer advance the job, and MissionComplete or MissionFailed save
 * analytics, set JobState to 6 or 7, and call Cleanup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CargoMissionManager : MonoBehaviour
{
	/// <summary>
	/// MissionComplete shows this result panel and RemoGame hides it again.
	/// </summary>
	[Header("工作完成面板")]
	public GameObject panl;
	/// <summary>
	/// Awake sets this to the first instance that wakes; later instances leave it unchanged.
	/// </summary>
	public static CargoMissionManager Instance;

	public GameObject MissionTimeContainer;
	public UILabel MissionTimeRemainingLabel;
	/// <summary>
	/// Update moves its right anchor each frame, so the bar shrinks from full to empty as
	/// TimeInMission approaches MissionTotalTime.
	/// </summary>
	public UISprite MissionTimeRemainingInner;

	public GameObject MissionArrowContainer;
	/// <summary>
	/// Its z euler angle receives the camera-relative bearing computed by TargetCalculations.
	/// </summary>
	public Transform MissionArrowTransform;
	public UILabel MissionDistanceLabel;

	public GameObject MissionBriefContainer;
    public UILabel MissionBriefLabel;
	public UISprite MissionBriefIcon;

	public GameObject MissionPromptContainer;
    public UILabel MissionPromptLabel;
	public UISprite MissionPromptIcon;

	/// <summary>
	/// This lets the very first prompt come after 10 seconds instead of the usual 45 or 70.
	/// </summary>
	private bool HasHadInitialMissionPrompt = false;
	/// <summary>
	/// Grows only while the player is near the target in JobState 3, the tutorial is unfinished,
	/// and HasLoggedAnalyticsGetOut is still false.
	/// </summary>
	private float AnalyticsGetOutTutorialTimer = 0;
	private bool HasLoggedAnalyticsGetOut = false;
	
	/// <summary>
	/// Indexed by mission id: PromptMission draws an index in [0, Count), and AcceptMission
	/// activates FireGroups[LastPromptedMissionId].
	/// </summary>
	public List<CargoGroupHandler> FireGroups = new List<CargoGroupHandler>();
	
	/// <summary>
	/// Indexed by tutorial id (ids 0 to 5 are used here). ShowTutorial picks this list or the
	/// controller list by input mode, so both lists need the same ordering.
	/// </summary>
	public List<GameObject> TutorialsTouch = new List<GameObject>();
	public List<GameObject> TutorialsController = new List<GameObject>();
	
	public bool IsMissionPrompted { get; set; }
	public bool IsInMission { get; set; }
	public float TimeInMission { get; set; }
	public float MissionTotalTime { get; set; }
	public float TimeSinceLastMission { get; set; }
	/// <summary>
	/// Counts only while idle and unprompted, and is compared with 45 s, or 70 s after a decline.
	/// TempHidePrompt sets it to 70 so a prompt comes again on the next eligible frame.
	/// </summary>
	public float TimeSinceLastMissionPrompt { get; set; }
	public bool WasLastMissionDenied { get; set; }
	private int MissionFailsInRow = 0;
	
	/// <summary>
	/// The group of the current job. AcceptMission sets it, and Update, TargetCalculations and the
	/// trailer and forklift methods dereference it without a null check while a job runs.
	/// </summary>
	public CargoGroupHandler ActiveFireGroup { get; set; }
	
	/// <summary>
	/// -1 means idle. Update only counts toward a new prompt while this value is negative, so
	/// states 0 to 8 hold off prompting.
	/// </summary>
	private int JobState = -1;
	// 0 - Prompted
	// 1 - First mission prompts
	// 2 - Second mission prompts
	// 3 - Object found
	// 4 - Turn on hose
	// 5 - Hose on
	// 6 - Mission complete
	// 7 - Mission failed
	// 8 - Awaiting first time exit vehicle

	// The current stage of a mission - shipping the trailer or unloading it.
	public int missionStep = 0;

	// Used to two-phase unloading, to enable forklift driving after pickup, but not during delivery
	public bool inForklift = false;

	public int TotalJobsCompleted { get; set; }
	public int TotalJobsFailed { get; set; }
	public bool HasCompletedTutorial { get; set; }

	[Header("EDITOR ONLY")]
	public bool forceMission = false;
	public int forceMissionID = 0;

	/// <summary>
	/// A countdown in seconds shared by two phases. During delivery it delays the lost-cargo check;
	/// during forklift unloading it spaces checkDistance sweeps 5 s apart. Cleanup resets it to 3.
	/// </summary>
	public float coolDownTimer = 3.0f;

    private bool hasShownForkliftTutorial = false;
    /// <summary>
    /// Filled from the scene on the first forklift sweep; cleanupAllCargo destroys the items and
    /// clears the list.
    /// </summary>
    private List<ParentOnEnter> cargoItems = new List<ParentOnEnter>();

	/// <summary>
	/// AcceptMission records the played id; PromptMission compares both ids so it does not offer
	/// the same job again.
	/// </summary>
	private int LastPlayedMissionId = -1;
	private int LastPromptedMissionId = -1;

    private void Awake()
	{
		Instance = Instance == null ? this : Instance;
	}

    private void Start()
    {
        // Restores the lifetime counters from saved analytics. MissionComplete and MissionFailed
        // write them back after each increment.
        TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted;
		TotalJobsFailed = SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed;
    }

    private void Update()
    {
		// All mission logic, including the mission timer, pauses outside in-game screens.
		if(ScreenManager.Instance.IsIngame())
		{
			// MissionComplete sets state 6 and MissionFailed sets state 7. On the next in-game
			// frame each becomes its result tutorial (3 or 4) and then parks in state 8.
			if(JobState == 6)
			{
				HideTutorials();
				if(!HasCompletedTutorial)
				{
					ShowTutorial(3);
				}
				JobState = 8;
			}
			else if(JobState == 7)
			{
				HideTutorials();
				if(!HasCompletedTutorial)
				{
					ShowTutorial(4);
				}
				JobState = 8;
			}

			// State 8 holds until the player is back in a vehicle. It then marks the tutorial as
			// done and returns to idle, so prompting resumes.
			if(JobState == 8)
			{
				if(GameManager.Instance.IsInVehicleMode)
				{
					HideTutorials();
					HasCompletedTutorial = true;
					JobState = -1;
				}
			}
			
			if(IsInMission)
			{
				TimeInMission += Time.deltaTime;
				// Example: with MissionTotalTime 90 and TimeInMission 30, 60 s remain, the bar's
				// right anchor sits at 1 - 30/90 ≈ 0.67, and the label reads 01:00.
				float TimeRemaining = MissionTotalTime - TimeInMission;
				if(TimeRemaining > 0)
				{
					MissionTimeRemainingInner.rightAnchor.Set(1 - (TimeInMission / MissionTotalTime), 0);
					MissionTimeRemainingInner.ResetAndUpdateAnchors();
					MissionTimeRemainingLabel.text = FormatTime(TimeRemaining);

					float TargetDistance = 0;
					Vector3 TargetDirection = Vector3.zero;
					
					// Only the z component is filled, so the arrow turns in the UI plane.
					TargetCalculations(out TargetDistance, out TargetDirection.z);
					
					MissionArrowTransform.localEulerAngles = TargetDirection;
					
					// Shows one decimal under 1 km (for example 25.3m) and whole metres from 1000
					// on.
					MissionDistanceLabel.text = (TargetDistance < 1000.0f ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0")) + "m";
					
					// Outside the forklift phase, completion is checked first on each frame, and
					// guidance by vehicle mode and distance follows.
					if(inForklift == false)
					{
						if(ActiveFireGroup.IsAllFiresExtinguished())
						{
							MissionComplete();
						}
						else
						{
							if(GameManager.Instance.IsInVehicleMode)
							{
								// Within 25 m, the brief switches once (guarded by JobState 3) to
								// pickup or unlink instructions, together with a radio line.
								if(TargetDistance <= 25)
								{
									if(JobState != 3)
									{
										if(missionStep == 0)
										{
											HideTutorials();
											VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
											VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
											VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);
											MissionBriefLabel.text = "将卡车停在拖车前面";
											// Integer Random.Range excludes the upper bound, so
											// this picks 0 or 1.
											switch(UnityEngine.Random.Range(0, 2))
											{
												case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
												case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
											}
											JobState = 3;
										}
										else
										{
											
											// At the drop-off the unlink button appears;
											// droppedTrailer later decides the outcome.
											MissionBriefLabel.text = "拆下拖车。";
											VehicleManager.Instance.UnlinkTrailerButton.SetActive(true);
											VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
											VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);
											HideTutorials();
											switch(UnityEngine.Random.Range(0, 2))
											{
												case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
												case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
											}
											JobState = 3;
										}
									}
									else
									{
										// Accumulates only during first-time play, before the
										// get-out event has been logged.
										if(HasCompletedTutorial == false)
										{
											if(HasLoggedAnalyticsGetOut == false)
											{
												AnalyticsGetOutTutorialTimer += Time.deltaTime;
											}
										}

										if(missionStep == 0)
										{
											// This is the trailer link's rotation relative to the
											// truck's link. For a pure yaw difference, |y| is the
											// sine of half the angle, so the 0.25 limit allows
											// about 29 degrees either way.
											Quaternion localRotation =
												Quaternion.Inverse(
													VehicleManager.Instance.GetActiveVehicle().linkTransform.rotation)
												* ActiveFireGroup.activeLink.rotation;


											float rotationOffset = Mathf.Abs(localRotation.y);
											// When the truck is within 4 m and aligned, the toggle
											// button is offered and the hook-up tutorial is shown
											// on first play. Otherwise the positioning brief stays
											// up.
											if (TargetDistance <= 4f && rotationOffset < .25f)
											{
												MissionBriefLabel.text = "连接拖车";
												VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
												VehicleManager.Instance.ToggleForkliftButton.SetActive(true);
												VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);
												if (!HasCompletedTutorial)
												{
													ShowTutorial(1);
												}
											}
											else
											{
												HideTutorials();
												VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
												VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
												VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);
												MissionBriefLabel.text = "将卡车停在拖车前面。";
											}
										}
									}
								}
								else
								{
									// Beyond 25 m, the far-guidance branch runs unless the state
									// is already 3 and the distance is still under 85 m. This
									// hysteresis keeps the near instructions between 25 and 85 m.
									if((JobState != 3) || (TargetDistance >= 85.0f))
									{
										// The first frame of state 2 sets the GPS brief and hides
										// the buttons; later frames only repeat the cargo check.
										if(JobState != 2)
										{
											if(missionStep == 0)
											{
												MissionBriefLabel.text = "按照GPS箭头到达拾取点！";
											}
											else
											{

												MissionBriefLabel.text = "按照GPS箭头到达下车点！";

												// The lost-cargo check runs when no cargo is
												// registered as loaded, the group has items, and the
												// cooldown has expired. Each item's checkParent
												// runs, then the count is read again, and a count
												// that is still zero fails the job.
												if(VehicleManager.Instance.loadedCargo.Count <= 0 && ActiveFireGroup.itemCount != 0 && coolDownTimer < 0.0f)
												{
													foreach (ParentOnEnter item in GameObject.FindObjectsOfType<ParentOnEnter>())
													{
														item.checkParent();
													}

													Debug.Log("CHECKING CARGO!");

													if (VehicleManager.Instance.loadedCargo.Count <= 0)
													{

														MissionFailed("你的货物都丢了！");

													}
												}
												else
												{

													// The timer counts down on every frame in which the
													// check does not run, so after AcceptMission or
													// Cleanup the check waits about 3 s.
													coolDownTimer -= Time.deltaTime;
												}
											}

											VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
											VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
											VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);
											HideTutorials();

											JobState = 2;
										}
										else if(missionStep != 0)
										{
											if(VehicleManager.Instance.loadedCargo.Count <= 0 && ActiveFireGroup.itemCount != 0 && coolDownTimer < 0.0f)
											{
												Debug.Log("CHECKING CARGO!");

												foreach (ParentOnEnter item in GameObject.FindObjectsOfType<ParentOnEnter>())
												{
													item.checkParent();
												}

												if (VehicleManager.Instance.loadedCargo.Count <= 0)
												{

													MissionFailed("你的货物都丢了！");
												}

											}
											else
											{

												// Same check as above, repeated on the frames after
												// state 2 has been entered.
												coolDownTimer -= Time.deltaTime;
											}
										}
									}
								}
							}
							else if(GameManager.Instance.Player.IsHoseActive == false)
							{
								if(JobState != 4)
								{
									MissionBriefLabel.text = "把水管对准火，把水打开！";
									HideTutorials();
									if(HasCompletedTutorial == false)
									{
										ShowTutorial(2);
									}
									JobState = 4;
								}
							}
							else
							{
								if(JobState != 5)
								{
									MissionBriefLabel.text = "把所有的火都扑灭！";
									HideTutorials();
									JobState = 5;
								}
							}
						}
					}
					else
                    {
                        // This is the forklift phase, entered through goToForklift. The forklift
                        // tutorial appears once per lifetime of this manager.
                        if (!hasShownForkliftTutorial)
                        {
                            HideTutorials();
                            hasShownForkliftTutorial = true;
                            this.ShowTutorial(5);
                        }

                        this.MissionBriefLabel.text = "将剩余货物装载到拖车上。";

                        VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
						VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
						VehicleManager.Instance.raiseLowerForkliftButton.SetActive(true);

						// When all items are loaded, the previous vehicle comes back with its
						// control and physics restored and the trailer is dropped. Setting
						// coolDownTimer to 3 restarts the delay for the delivery cargo check.
						if(VehicleManager.Instance.loadedCargo.Count == ActiveFireGroup.itemCount)
						{
							coolDownTimer = 3;
							inForklift = false;
							VehicleManager.Instance.OnVehicleChanged(VehicleManager.Instance.PrevVehicleId, false);
							VehicleManager.Instance.GetActiveVehicle().CarScript.SelfVehicleController.enabled = true;
							VehicleManager.Instance.GetActiveVehicle().CarScript.SelfRigidbody.isKinematic = false;


							// For trailer ids above 3, the vehicle at trailerInUse + 1 is
							// activated and its trailer is placed where the previous trailer
							// stood.
							if(ActiveFireGroup.trailerInUse > 3)
							{
								Vector3 trailerPosBeforeVehicleSwitch = VehicleManager.Instance.GetActiveVehicle().TrailerContainer.transform.position;
								VehicleManager.Instance.OnVehicleChanged(ActiveFireGroup.trailerInUse + 1, true);
								VehicleManager.Instance.GetActiveVehicle().TrailerContainer.transform.position = trailerPosBeforeVehicleSwitch;
							}
							//DropTrailerManually
							VehicleManager.Instance.ToggleTrailer(false);

						}

						// Every 5 s, each cached cargo item runs checkDistance; the cache fills
						// from the scene on first use.
						if(coolDownTimer < 0)
						{

							if (cargoItems.Count == 0)
							{
								cargoItems.AddRange(FindObjectsOfType<ParentOnEnter>());
							}

							for (int i = 0; i < cargoItems.Count; i++)
							{
								cargoItems[i].checkDistance();
							}

							coolDownTimer = 5.0f;
						}
						else
						{
							coolDownTimer -= Time.deltaTime;
						}
					}
				}
				else
				{
					// The remaining time has reached zero or less.
					MissionFailed("你没时间了！");
				}
			}
			else if(JobState < 0)
			{
				TimeSinceLastMission += Time.deltaTime;
				if(IsMissionPrompted == false)
				{
					TimeSinceLastMissionPrompt += Time.deltaTime;
					
					// A prompt waits until at least 5 s have passed since the game was last
					// paused.
					if(GameManager.Instance.TimeSincePaused >= 5.0f)
					{
						float timeReq = WasLastMissionDenied ? 70.0f : 45.0f;
						// Example: after a decline the next prompt comes at 70 s, otherwise at 45
						// s; before the first prompt ever, 10 s are enough.
						if(TimeSinceLastMissionPrompt >= timeReq || (!HasHadInitialMissionPrompt && TimeSinceLastMissionPrompt >= 10))
						{
							PromptMission();
                            HasHadInitialMissionPrompt = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Id must be a valid index into the list for the active input mode.
	/// </summary>
	public void ShowTutorial(int Id)
	{
		if(InputManager.Instance.IsControllerActive)
		{
			TutorialsController[Id].SetActive(true);
		}
		else
		{
			TutorialsTouch[Id].SetActive(true);
		}
	}
	public void HideTutorials()
	{
		foreach(GameObject Item in TutorialsTouch)
		{
			Item.SetActive(false);
		}
		foreach(GameObject Item in TutorialsController)
		{
			Item.SetActive(false);
		}
	}
	
	/// <summary>
	/// Gives the flat bearing to the target (the trailer link in step 0, the drop-off after that)
	/// and the 3D distance. Converting the Vector2 difference to Vector3 puts the z offset in .y.
	/// Atan2 then gives degrees from +X, and adding camera yaw minus 90 makes the bearing
	/// camera-relative. Example: a target straight along +Z with camera yaw 0 gives 90 + (0 - 90) =
	/// 0.
	/// </summary>
	private void TargetCalculations(out float TargetDistance, out float TargetDirection)
	{
		Transform CurrentVehicle = VehicleManager.Instance.GetActiveVehicle().Container.transform;
		Vector3 VehiclePosition = CurrentVehicle.position;
		Vector3 TargetVector = missionStep == 0 ? ActiveFireGroup.activeLink.position : ActiveFireGroup.targetLocation.transform.position;
		Vector3 DirectionVector = new Vector2(TargetVector.x, TargetVector.z) - new Vector2(VehiclePosition.x, VehiclePosition.z);
		float Rotation = (Mathf.Atan2(DirectionVector.y, DirectionVector.x) * Mathf.Rad2Deg);
		Vector3 CameraRotation = CameraManager.Instance.MainCamera.transform.localEulerAngles;
		
		TargetDirection = Rotation + (CameraRotation.y - 90);
		TargetDistance = Vector3.Distance(VehiclePosition, TargetVector);
	}
	
	/// <summary>
	/// Hides a pending prompt like a decline but does not mark it as declined. Because 70 meets
	/// both thresholds, the next prompt comes as soon as the 5 s pause rule allows.
	/// </summary>
	public void TempHidePrompt()
	{
		if(IsMissionPrompted == true)
		{
			IsMissionPrompted = false;
			MissionPromptContainer.SetActive(false);
			JobState = -1;
			HideTutorials();
			TimeSinceLastMissionPrompt = 70.0f;
		}
	}
	
	public void PromptMission()
	{
		IsMissionPrompted = true;

		// Starting potentialJob equal to the last prompted id forces at least one random pick, and
		// the loop also rejects the job that was just played; after 100 failed draws the last draw
		// is offered.
		int potentialJob = LastPromptedMissionId;
		int retryCount = 99;
		// With one or zero entries in FireGroups, or with two once the job not played was declined,
		// the condition can never clear, so the retry limit is what ends the loop.
		while (LastPlayedMissionId == LastPromptedMissionId || potentialJob == LastPromptedMissionId)
		{
			if (retryCount < 0)
			{
				break;
			}
			LastPromptedMissionId = UnityEngine.Random.Range(0, FireGroups.Count);
			retryCount--;
		}

		MissionPromptContainer.SetActive(true);
		
		// Ids 0 to 6 each get their own route text; any other id falls back to the default text.
		switch ( LastPromptedMissionId )
		{
			case 0:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从凯斯林顿巷运输至霍尔斯滕公寓大楼。";
				break;
			case 1:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从霍尔斯滕公寓大楼运送到市中心海湾。";
				break;
			case 2:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 从靠近凯斯林顿巷的卡特斯堡运输货物。";
				break;
			case 3:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从惠灵顿路运输至卡特斯堡。";
				break;
			case 4:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从莫法特街运输至凯斯林顿巷";
				break;
			case 5:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从莱佛士路运输至惠灵顿路";
				break;
			case 6:MissionPromptLabel.text = "[FFAA11]可供送货：[-] 将货物从莱佛士路运输至当地城镇.";
				break;
			default:MissionPromptLabel.text = "准备就绪的本地设备";
				break;
		}
		
		MissionPromptIcon.spriteName = "fire_1f525";



		if(HasCompletedTutorial == false)
		{
			ShowTutorial(0);
		}
		
		// Range(0, 4) yields 0 to 3, one value per radio clip.
		int RandomRadio = UnityEngine.Random.Range(0, 4);
		// JobState 0 stops the idle prompt timer until the prompt is accepted, declined or hidden.
		JobState = 0;
		switch(RandomRadio)
		{
			case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
			case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
			case 2: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob3, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
			case 3: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob4, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
		}
		// The mission HUD stays hidden while only the prompt is showing.
		SetMissionUIActive(false);
	}

    /// <summary>
    /// Clears cargo left from an earlier job: spawner items first, then cached items, then any
    /// ParentOnEnter still in the scene. DestroyImmediate removes each one at once, and the null
    /// checks skip entries that were already destroyed.
    /// </summary>
    public void cleanupAllCargo()
    {
        RandomItemSpawner[] trailerSpawners = GameObject.FindObjectsOfType<RandomItemSpawner>();

        foreach (RandomItemSpawner trailerSpawner in trailerSpawners)
        {
            trailerSpawner.CleanupItems();
        }

        foreach (ParentOnEnter item in cargoItems)
        {
            if (item != null)
            {
                DestroyImmediate(item.gameObject);
            }
        }

        cargoItems.Clear();

        ParentOnEnter[] remainingItems = GameObject.FindObjectsOfType<ParentOnEnter>();
        foreach (ParentOnEnter parentOnEnter in remainingItems)
        {
            if (parentOnEnter != null)
            {
                DestroyImmediate(parentOnEnter.gameObject);
            }
        }

    }
	
	public void AcceptMission()
	{
        // An active vehicle id above 4 is switched back to PrevVehicleId before the job starts.
        if(VehicleManager.Instance.ActiveVehicleId > 4)
        {
            VehicleManager.Instance.OnVehicleChanged(VehicleManager.Instance.PrevVehicleId, true);
        }

        cleanupAllCargo();
        MissionPromptContainer.SetActive(false);
		IsMissionPrompted = false;
		IsInMission = true;
		
		TimeSinceLastMissionPrompt = 0;
		
		TimeInMission = 0.0f;
		HideTutorials();
		
		WasLastMissionDenied = false;

		// Precondition: a prompt has set LastPromptedMissionId to a valid index of FireGroups.
		ActiveFireGroup = FireGroups[LastPromptedMissionId];
		ActiveFireGroup.SpawnFires();
		
		
		int RandomRadio = UnityEngine.Random.Range(0, 2);
		// Recorded here so the next PromptMission avoids offering this job again.
		LastPlayedMissionId = LastPromptedMissionId;
		JobState = 1;
		missionStep = 0;
		switch(RandomRadio)
		{
			case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
			case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
		}
		{
			float TargetDistance = 0;
			Vector3 TargetDirection = Vector3.zero;
			TargetCalculations(out TargetDistance, out TargetDirection.z);
			
			MissionArrowTransform.localEulerAngles = TargetDirection;
			MissionDistanceLabel.text = (TargetDistance < 1000.0f ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0")) + "m";
			// The time budget runs from 60 s at distance 0 to 120 s at 2000 m (Lerp clamps beyond
			// that), plus 10 s per cargo entry. Example: 1000 m with 3 cargo entries gives 90 + 30
			// = 120 s.
			MissionTotalTime = Mathf.Lerp(60, 120, TargetDistance / 2000) + (ActiveFireGroup.Cargo.Count * 10);
		}
		SetMissionUIActive(true);
		
	}
	
	/// <summary>
	/// Unlike TempHidePrompt, this marks the decline, so the next prompt waits 70 s counted from
	/// zero.
	/// </summary>
	public void DeclineMission()
	{
		MissionPromptContainer.SetActive(false);
		IsMissionPrompted = false;
		HideTutorials();
		JobState = -1;
		IsInMission = false;
		WasLastMissionDenied = true;
		
		TimeSinceLastMissionPrompt = 0;
		SetMissionUIActive(false);
	}
	/// <summary>
	/// Silent skips the message and the log line but still counts the failure, saves it and tears
	/// the job down.
	/// </summary>
	public void MissionFailed(string Reason, bool Silent = false)
	{
		if(Silent == false)
		{
			IngameMessageManager.Instance.ShowMessage("任务失败了！\n" + Reason, 5.0f);
		}
		// Two failures in a row re-enable the tutorials; MissionComplete resets the streak.
		MissionFailsInRow++;
		if(MissionFailsInRow >= 2)
		{
			HasCompletedTutorial = false;
		}
		
		// If the job fails during unloading, the player is taken out of the forklift and the
		// truck's control and physics are restored, mirroring the normal unload exit in Update,
		// before the link state is logged and the unlink and the drag below, so that they all
		// reach the truck.
		if (inForklift)
		{
			inForklift = false;
			VehicleManager.Instance.OnVehicleChanged(VehicleManager.Instance.PrevVehicleId, false);
			VehicleManager.Instance.GetActiveVehicle().CarScript.SelfVehicleController.enabled = true;
			VehicleManager.Instance.GetActiveVehicle().CarScript.SelfRigidbody.isKinematic = false;
		}

		if(Silent == false)
		{
			bool IsConnected = false;
			if(VehicleManager.Instance.GetActiveVehicle().TrailerControl != null)
			{
				IsConnected = !VehicleManager.Instance.GetActiveVehicle().TrailerControl.IsTrailerBroken;
			}
			
			// Only the out-of-time reason gets the trailer link state appended. The reason stays a
			// prefix, so the Contains check below still matches.
			if(Reason == "你没时间了！")
			{
				Reason += " 拖车连接 [" + IsConnected + "]";
			}
			
			Debug.Log("Mission Failed, Reason: " + Reason);
		}

		TotalJobsFailed++;
		
		SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed = TotalJobsFailed;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);


		// State 7 hands over to the result handling in Update, and droppedTrailer ignores calls
		// from now on.
		JobState = 7;
		missionStep = 3;

		// Out-of-time and lost-cargo failures unlink the trailer. Other reasons, such as the
		// unlinked-trailer failure from droppedTrailer, leave the link as it is.
		if (Reason.Contains("你没时间了！") || Reason.Contains("你的货物都丢了！"))
        {
			VehicleManager.Instance.UnlinkTrailer();
		}

		// The high drag keeps the trailer from drifting after the job ends; pickupTrailer sets it
		// back to 2.
		VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 1000.0f;

		Cleanup();

		VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
		VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
		VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);


	    VehicleManager.Instance.clearCargo();

    }
	
	/// <summary>
	/// Reached from Update when ActiveFireGroup reports all fires out, or from droppedTrailer
	/// within 40 m.
	/// </summary>
	public void MissionComplete()
	{
		VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
		VehicleManager.Instance.ToggleForkliftButton.SetActive(false);
		VehicleManager.Instance.raiseLowerForkliftButton.SetActive(false);

		TotalJobsCompleted++;
		MissionFailsInRow = 0;
		
		SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted = TotalJobsCompleted;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

		VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 1000.0f;

		JobState = 6;
		missionStep = 3;
		Cleanup();
		
		IngameMessageManager.Instance.ShowMessage("工作完成了！\n拖车成功交付！", 5.0f);

		VehicleManager.Instance.clearCargo();
        // The result panel stays up until RemoGame hides it.
        panl.SetActive(true);
        ADManager.Instance.ShowYS();

    }
    public void RemoGame()
    {
        panl.SetActive(false);
    }
	/// <summary>
	/// Shared teardown: removes the beacon, clears the mission flag and HUD, despawns every group,
	/// and cancels pending Invoke calls on this component. Resetting coolDownTimer to 3 gives the
	/// next job's cargo checks their initial delay.
	/// </summary>
	public void Cleanup()
	{
		if(ActiveFireGroup != null && ActiveFireGroup.activeBeacon != null)
		{
			DestroyImmediate(ActiveFireGroup.activeBeacon);
		}
		IsInMission = false;
		SetMissionUIActive(false);
		
		for(int i = 0; i < FireGroups.Count; i++)
		{
			FireGroups[i].DespawnFires();
		}
		HideTutorials();
		this.CancelInvoke();
		this.coolDownTimer = 3.0f;
	}
	private void SetMissionUIActive(bool WantActive)
	{
		MissionTimeContainer.SetActive(WantActive);
		MissionArrowContainer.SetActive(WantActive);
		MissionBriefContainer.SetActive(WantActive);
	}
	/// <summary>
	/// Formats seconds as mm:ss with zero padding; for example, 125.7 gives 02:05. Minutes grow
	/// past two digits instead of wrapping.
	/// </summary>
	private string FormatTime(float InTime)
	{
		string Minutes = Mathf.FloorToInt( InTime / 60 ).ToString();
		string Seconds = Mathf.FloorToInt( InTime % 60 ).ToString();
		while(Minutes.Length < 2)
		{
			Minutes = "0" + Minutes;
		}
		while(Seconds.Length < 2)
		{
			Seconds = "0" + Seconds;
		}
		return Minutes + ":" + Seconds;
	}
	
	/// <summary>
	/// Pickup proceeds only if the group's placeholder despawns; otherwise nothing changes and
	/// false is returned. On success the trailer gets normal physics, and missionStep advances so
	/// TargetCalculations aims at the drop-off. It then adds 30 to 120 s by distance; for example,
	/// 1000 m adds 75 s.
	/// </summary>
	public bool pickupTrailer()
    {
        if (ActiveFireGroup.DespawnPlaceholder())
        {
            VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().isKinematic = false;
            VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 2.0f;
            ActiveFireGroup.CleanupTrailerItems();
            VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
            VehicleManager.Instance.ToggleForkliftButton.SetActive(false);

            missionStep++;
            float TargetDistance = 0;
            Vector3 TargetDirection = Vector3.zero;
            TargetCalculations(out TargetDistance, out TargetDirection.z);

            MissionDistanceLabel.text = (TargetDistance < 1000.0f ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0")) + "m";


            MissionTotalTime += Mathf.Lerp(30, 120, TargetDistance / 2000);
            return true;
        }
        return false;
    }

    public void droppedTrailer()
    {
        // Ignored once time has run out or JobState is 7 or higher.
        if (((MissionTotalTime - TimeInMission) <= 0) || JobState >= 7)
        {
            return;
        }

        float TargetDistance = 0;
        Vector3 TargetDirection = Vector3.zero;

        TargetCalculations(out TargetDistance, out TargetDirection.z);

        // A drop within 40 m of the current target completes the job; a drop anywhere else fails
        // it.
        if (TargetDistance <= 40)
        {
            this.MissionComplete();
        }
        else
        {
            MissionFailed("拖车被拆开了!");
        }
    }

    /// <summary>
    /// Enters unloading by freezing the truck (controller off, kinematic) and activating vehicle 4
    /// at the group's forklift point. It sets inForklift so Update takes the forklift branch, and
    /// adds 120 s to the budget.
    /// </summary>
    public void goToForklift()
    {
        ActiveFireGroup.deleteBeacon();

        VehicleManager.Instance.GetActiveVehicle().CarScript.SelfVehicleController.enabled = false;
        VehicleManager.Instance.GetActiveVehicle().CarScript.SelfRigidbody.isKinematic = true;

        VehicleManager.Instance.OnVehicleChanged(4, true);
        inForklift = true;

        MissionTotalTime += 120;

        VehicleManager.Instance.Vehicles[4].Container.transform.position = ActiveFireGroup.forkliftPoint.position;
        VehicleManager.Instance.Vehicles[4].Container.transform.rotation = ActiveFireGroup.forkliftPoint.rotation;
    }

    private void showForkLiftButton()
    {
        VehicleManager.Instance.raiseLowerForkliftButton.SetActive(true);
    }

    /// <summary>
    /// During delivery (step 1), the truck's joint-break handler runs with force 0 before the flip
    /// and the repair.
    /// </summary>
    public void missionFlipVehicle()
    {
        if (missionStep == 1)
        {
            VehicleManager.Instance.GetActiveVehicle().CarScript.OnJointBreak(0.0f);
        }

        VehicleManager.Instance.FlipVehicle();
        VehicleManager.Instance.RepairVehicle();
    }
}
