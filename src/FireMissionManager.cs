/*
 * Runs a timed fire mission loop around the active vehicle. While idle, Update counts time and
 * calls PromptMission; the player then calls AcceptMission or DeclineMission. During a mission,
 * Update counts down, points a HUD arrow at the active fire group and moves JobState by distance
 * and hose use, until all fires are out or time runs out. MissionComplete and MissionFailed update
 * the saved counters, despawn fires and set states 6 or 7. Later frames turn these into a
 * tutorial, then state 8, then idle once the player is back in vehicle mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireMissionManager : MonoBehaviour
{
    //Singleton
    public static FireMissionManager Instance;

    /// <summary>
    /// Indexed by mission id: PromptMission draws ids in 0..Count-1, AcceptMission indexes with the
    /// prompted id, and Cleanup despawns every group.
    /// </summary>
    public List<CargoGroupHandler> FireGroups = new List<CargoGroupHandler>();

    //External refs
    public GameObject MissionTimeContainer;
    public UILabel MissionTimeRemainingLabel;
    public UISprite MissionTimeRemainingInner;
    public GameObject MissionArrowContainer;
    public Transform MissionArrowTransform;
    public UILabel MissionDistanceLabel;
    public GameObject MissionBriefContainer;
    public UILabel MissionBriefLabel;
    public UISprite MissionBriefIcon;
    public GameObject MissionPromptContainer;
    public UILabel MissionPromptLabel;
    public UISprite MissionPromptIcon;
    /// <summary>
    /// ShowTutorial is called with ids 0 to 4, so both lists need at least five entries.
    /// </summary>
    public List<GameObject> TutorialsTouch = new List<GameObject>();
    public List<GameObject> TutorialsController = new List<GameObject>();

    //Public properties
    public bool IsMissionPrompted { get; set; }
    public bool IsInMission { get; set; }
    public float TimeInMission { get; set; }
    public float MissionTotalTime { get; set; }
    public float TimeSinceLastMission { get; set; }
    public float TimeSinceLastMissionPrompt { get; set; }
    public bool WasLastMissionDenied { get; set; }

    //Private variables
    private bool HasHadInitialMissionPrompt = false;
    private int JobState = -1;//-1 = None, 0 = Prompt, 1 = Accepted, 2 = Arrow/Enroute, then 3 = Stop/Close, 4 = Off-truck, 5 = On fire, 6 = Success, 7 = Failed, 8 = Exit vehicle
    /// <summary>
    /// Counts time spent parked within range in state 3 while the tutorial is unfinished.
    /// </summary>
    private float AnalyticsGetOutTutorialTimer = 0f;
    private bool HasLoggedAnalyticsGetOut = false;
    /// <summary>
    /// -1 means no mission yet; these two ids keep PromptMission from offering a repeat.
    /// </summary>
    private int LastPlayedMissionId = -1;
    private int LastPromptedMissionId = -1;

    //Type properties
    public CargoGroupHandler ActiveFireGroup { get; set; }
    public int TotalJobsCompleted { get; set; }
    public int TotalJobsFailed { get; set; }
    public bool HasCompletedTutorial { get; set; }
    /// <summary>
    /// Only MissionComplete resets this.
    /// </summary>
    private int MissionFailsInRow = 0;

    //Unity methods
    private void Awake()
    {
        // The first instance is kept; later ones leave Instance unchanged but stay alive.
        Instance = Instance == null ? this : Instance;
    }

    private void Start()
    {
        // Counters continue from the saved totals, so SaveDataManager.Instance must be loaded
        // before this Start runs.
        TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted;
        TotalJobsFailed = SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed;
    }

    private void Update()
    {
        // Outside gameplay no timer advances and no state changes.
        if (!ScreenManager.Instance.IsIngame())
            return;

        //Immediate actions
        if(JobState == 6)
        {
            // States 6 and 7 are set by MissionComplete and MissionFailed; one frame later the
            // matching tutorial shows and the job waits in state 8.
            HideTutorials();
            if(!HasCompletedTutorial)
                ShowTutorial(3);
            
            JobState = 8;
        }
        else if (JobState == 7)
        {
            HideTutorials();
            if (!HasCompletedTutorial)
                ShowTutorial(4);
            
            JobState = 8;
        }

        // State 8 holds until the player is back in vehicle mode, then returns to -1 so the idle
        // prompt timer below can run again.
        if(JobState == 8 && GameManager.Instance.IsInVehicleMode)
        {
            HideTutorials();
            HasCompletedTutorial = true;
            JobState = -1;
        }

        //Mission
        if (IsInMission)
        {
            TimeInMission += Time.deltaTime;
            float TimeLeft = MissionTotalTime - TimeInMission;
            if (TimeLeft > 0)
            {
                // Bar fill is the fraction of time left, e.g. 30 s into a 120 s mission the right
                // anchor sits at 0.75.
                MissionTimeRemainingInner.rightAnchor.Set(1f - (TimeInMission/MissionTotalTime), 0f);
                MissionTimeRemainingInner.ResetAndUpdateAnchors();
                MissionTimeRemainingLabel.text = FormatTime(TimeLeft);
                //Update UI
                float TargetDistance = 0f;
                Vector3 TargetRotation = Vector3.zero;
                // Only the z angle is filled, so the arrow turns in the screen plane.
                TargetCalculations(out TargetDistance, out TargetRotation.z);
                MissionArrowTransform.localEulerAngles = TargetRotation;
                // One decimal under 1000 m (523.4m), whole metres from there (1250m).
                MissionDistanceLabel.text = (TargetDistance < 1000f ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0")) + "m";
                //Check for player position & fire
                if (ActiveFireGroup.IsAllFiresExtinguished()) //Success
                {
                    // Success is checked before the position states, so putting out the fires ends
                    // the job wherever the player stands.
                    MissionComplete();
                }
                else
                {
                    if (GameManager.Instance.IsInVehicleMode)
                    {
                        // Within 75 m the job enters state 3 once; the brief, tutorial 1 and a
                        // radio line play only on that change.
                        if (TargetDistance <= 75f)
                        {
                            if(JobState != 3)
                            {
                                MissionBriefLabel.text = "把卡车停下来，出去.";//Park the truck and head out
                                HideTutorials();
                                if (!HasCompletedTutorial)
                                    ShowTutorial(1);

                                // Integer Random.Range excludes the upper bound, so this yields 0
                                // or 1.
                                int RadioMsg = Random.Range(0, 2);
                                if (RadioMsg == 0)
                                    SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                                else if (RadioMsg == 1)
                                    SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);

                                JobState = 3;
                            }
                            else //Failsafe check for locked-in truck
                            {
                                // Runs every frame the player stays in range in the truck during
                                // state 3.
                                if(!HasCompletedTutorial && !HasLoggedAnalyticsGetOut)
                                {
                                    AnalyticsGetOutTutorialTimer += Time.deltaTime;
                                }
                            }
                        }
                        else if (JobState == 3 && TargetDistance >= 85f || JobState != 3)
                        {
                            // Reached beyond 75 m when not in state 3, or from state 3 only at 85
                            // m or more. The 10 m gap keeps the brief from flipping each frame
                            // near the boundary.
                            if(JobState != 2)
                            {
                                MissionBriefLabel.text = "按照GPS箭头到达拾取点！";//Follow the GPS to the pick-up location!
                                HideTutorials();
                                JobState = 2;
                            }
                        } 
                    }
                    else
                    {
                        // On foot: hose off gives state 4 with tutorial 2, hose on gives state 5,
                        // and each label is written only when the state changes.
                        if (!GameManager.Instance.Player.IsHoseActive)
                        {
                            if(JobState != 4)
                            {
                                MissionBriefLabel.text = "把水管对准火，把水打开";//Point hose towards fire and turn it on
                                HideTutorials();
                                if (!HasCompletedTutorial)
                                    ShowTutorial(2);
                                JobState = 4;
                            }
                        }
                        else
                        {
                            if (JobState != 5)
                            {
                                MissionBriefLabel.text = "把所有的火都扑灭！";//Extinguish all the fires!
                                HideTutorials();
                                JobState = 5;
                            }
                        }
                    }
                }
            }
            else//Failed
            {
                // MissionFailed sets state 7 and runs Cleanup, which clears IsInMission.
                MissionFailed("你没时间了！");//You're out of time!
                return;
            }
        }
        else if(JobState < 0)
        {
            // Timers run only when idle; while a prompt is open (state 0) or in state 8 they stand
            // still.
            TimeSinceLastMission += Time.deltaTime;
            if (!IsMissionPrompted)
            {
                TimeSinceLastMissionPrompt += Time.deltaTime;
                // Needs 5 s since the last pause and then 45 s after a prompt, 70 s after a
                // denial, or 10 s before the first prompt; a new game first prompts at 10 s.
                if (GameManager.Instance.TimeSincePaused >= 5f && 
                    ((WasLastMissionDenied == false && TimeSinceLastMissionPrompt >= 45f) ||
                    (WasLastMissionDenied == true && TimeSinceLastMissionPrompt >= 70f) ||
                    (!HasHadInitialMissionPrompt && TimeSinceLastMissionPrompt >= 10f)))
                {
                    PromptMission();
                    HasHadInitialMissionPrompt = true;
                }
            }
        }
    }

    public void ShowTutorial(int Id)
    {
        // The list follows the current input mode, and Id must be a valid index in it.
        if (InputManager.Instance.IsControllerActive)
            TutorialsController[Id].SetActive(true);
        else
            TutorialsTouch[Id].SetActive(true);
    }

    public void HideTutorials()
    {
        foreach (GameObject tutorial in TutorialsTouch)
            tutorial.SetActive(false);

        foreach (GameObject tutorial in TutorialsController)
            tutorial.SetActive(false);
    }

    //Methods
    private void TargetCalculations(out float TargetDistance, out float TargetDirection)
    {
        Transform VehicleTrans = VehicleManager.Instance.GetActiveVehicle().Container.transform;
        Vector3 StartingPos = VehicleTrans.position;
        Vector3 FireGroupPos = ActiveFireGroup.MedianPosition;
        Vector2 Relative = new Vector2(FireGroupPos.x, FireGroupPos.z) - new Vector2(StartingPos.x, StartingPos.z);
        // Atan2 gives the heading of the fire on the XZ plane in degrees, offset by the camera yaw
        // minus 90. With the fire along +X and camera yaw 90 the arrow angle is 0.
        TargetDirection = Mathf.Atan2(Relative.y, Relative.x) * Mathf.Rad2Deg + (CameraManager.Instance.MainCamera.transform.localEulerAngles.y - 90f);

        // Distance is full 3D, so height differences count too.
        TargetDistance = Vector3.Distance(StartingPos, FireGroupPos);
    }

    /// <summary>
    /// Withdraws an open prompt without counting as a decline. Setting the prompt timer to 70 s
    /// already meets every threshold, so the prompt returns once the 5 s pause gate allows.
    /// </summary>
    public void TempHidePrompt()
    {
        if (IsMissionPrompted)
        {
            IsMissionPrompted = false;
            MissionPromptContainer.SetActive(false);
            JobState = -1;
            HideTutorials();
            TimeSinceLastMissionPrompt = 70f;
        }
    }

    public void PromptMission()
    {
        IsMissionPrompted = true;

        int NewId = LastPromptedMissionId;
        int RetryCount = 99;
        // The new id must differ from both the previous prompt and the last played group. When
        // FireGroups holds no id outside those two, the last of 100 draws is offered.
        while ((LastPlayedMissionId == LastPromptedMissionId || NewId == LastPromptedMissionId) && RetryCount-- >= 0)
            LastPromptedMissionId = Random.Range(0, FireGroups.Count);

        MissionPromptContainer.SetActive(true);
        MissionPromptLabel.text = "Local Delievery Ready For Pick-up";
        MissionPromptIcon.spriteName = "fire_1f525";

        if (!HasCompletedTutorial)
            ShowTutorial(0);

        // Yields 0 to 3, one per radio clip. State 0 also stops the idle branch of Update from
        // counting while the prompt is open.
        int RadioMsg = Random.Range(0, 4);
        JobState = 0;
        switch (RadioMsg)
        {
            case 0:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
            case 1:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
            case 2:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob3, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
            case 3:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob4, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
                break;
        }

        // Only the prompt shows; the timer, arrow and brief stay hidden until acceptance.
        SetMissionUIActive(false);
    }

    public void AcceptMission()
    {
        MissionPromptContainer.SetActive(false);
        IsMissionPrompted = false;
        IsInMission = true;
        TimeSinceLastMissionPrompt = 0f;
        TimeInMission = 0f;

        HideTutorials();

        // ActiveFireGroup must be set before TargetCalculations below, which reads its median
        // position.
        ActiveFireGroup = FireGroups[LastPromptedMissionId];
        ActiveFireGroup.SpawnFires();
        int RadioMsg = Random.Range(0, 2);
        // Recorded so the next PromptMission avoids offering the same group.
        LastPlayedMissionId = LastPromptedMissionId;
        JobState = 1;
        if(RadioMsg == 0)
            SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
        else if (RadioMsg == 1)
            SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);

        //Init timing/point to target
        float TargetDistance = 0f;
        Vector3 TargetRotation = Vector3.zero;
        TargetCalculations(out TargetDistance, out TargetRotation.z);
        MissionArrowTransform.localEulerAngles = TargetRotation;
        MissionDistanceLabel.text = (TargetDistance < 1000f ? TargetDistance.ToString("F1") : TargetDistance.ToString("F0")) + "m";
        // Lerp clamps its fraction to 0..1, giving 30 s at 0 m up to 120 s at 2000 m or more, plus
        // 10 s per cargo item: 1000 m with 3 items gives 75 + 30 = 105 s.
        MissionTotalTime = Mathf.Lerp(30f, 120f, TargetDistance / 2000f) + (ActiveFireGroup.Cargo.Count * 10f);

        SetMissionUIActive(true);
    }

    public void DeclineMission()
    {
        MissionPromptContainer.SetActive(false);
        IsMissionPrompted = false;
        HideTutorials();
        JobState = -1;
        IsInMission = false;
        // Resetting to zero makes the next prompt wait a full interval.
        TimeSinceLastMissionPrompt = 0f;
        SetMissionUIActive(false);
    }

    /// <summary>
    /// Silent suppresses only the message; the counts and the save still happen. Two failures in a
    /// row turn the tutorials back on; a completed job ends the run.
    /// </summary>
    public void MissionFailed(string Reason, bool Silent = false)
    {
        if(!Silent)
            IngameMessageManager.Instance.ShowMessage("任务失败\n" + Reason);//Mission failed

        MissionFailsInRow++;
        if (MissionFailsInRow >= 2)
            HasCompletedTutorial = false;

        TotalJobsFailed++;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed = TotalJobsFailed;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        // Update turns state 7 into tutorial 4 and state 8 on the next frame.
        JobState = 7;
        Cleanup();
    }

    public void MissionComplete()
    {
        IngameMessageManager.Instance.ShowMessage("工作完成了！\n所有的火都被扑灭了！");//Job complete! All fires are extinguished!

        TotalJobsCompleted++;
        MissionFailsInRow = 0;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted = TotalJobsCompleted;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        JobState = 6;
        // Requires the active vehicle's TrailerContainer to carry a Rigidbody.
        VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().isKinematic = true;

        Cleanup();
    }

    public void Cleanup()
    {
        IsInMission = false;
        SetMissionUIActive(false);
        // Every group is despawned, not only the active one.
        for (int i = 0; i < FireGroups.Count; i++)
            FireGroups[i].DespawnFires();

        HideTutorials();
    }

    private void SetMissionUIActive(bool WantActive)
    {
        MissionTimeContainer.SetActive(WantActive);
        MissionArrowContainer.SetActive(WantActive);
        MissionBriefContainer.SetActive(WantActive);
    }

    private string FormatTime(float InTime)
    {
        // Both parts are floored and padded to two digits: 125.7 s gives "02:05".
        string Minutes = Mathf.FloorToInt(InTime/60).ToString();
        string Seconds = Mathf.FloorToInt(InTime % 60).ToString();
        while (Minutes.Length < 2) Minutes = "0" + Minutes;
        while (Seconds.Length < 2) Seconds = "0" + Seconds;
        return Minutes + ":" + Seconds;
    }
}
