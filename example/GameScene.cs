/*
 * Builds the whole game scene in code and returns handles the host and tests need. Build makes a
 * GameScene and Create assembles everything under an inactive root, then Build activates that
 * root, so scripts wake only after every reference is assigned. Create puts the managers on one
 * object in a fixed order, then adds the camera, the world and prefab holders, maps, vehicles,
 * jobs, props, player and UI. Manager references are passed down so each builder fills their
 * fields. The cached crate template is shared by every spawner, and BuildWorldProps looks up Map1,
 * so BuildMaps must run before it.
 */
using System.Collections.Generic;
using EVP;
using UnityEngine;

/// <summary>
/// Builds in code the scene that Unity would load: every object and serialized reference the
/// scripts expect, under an inactive root that is then activated. The start and the tests both
/// build it here.
/// </summary>
public sealed class GameScene
{
    // The layout, in metres. The ground's top is at GroundHeight; map 1's spawn is at the origin
    // facing +z, and both jobs lie straight ahead of it.
    public const float GroundHeight = 20;
    /// <summary>
    /// Top forward speed given to every vehicle controller except the forklift's.
    /// </summary>
    public const float TruckSpeed = 20;
    public const float TruckReverseSpeed = 12;
    public const float ForkliftSpeed = 5;
    public const float TrailerLinkX = 3;
    /// <summary>
    /// One entry per job: BuildJobs loops over this array's length and reads DropOffZ at the same
    /// index, so DropOffZ needs at least as many entries.
    /// </summary>
    public static readonly float[] TrailerLinkZ = { 100, 200 };
    public static readonly float[] DropOffZ = { 300, 400 };
    /// <summary>
    /// Negative z puts the parked car 30 m behind map 1's spawn, which faces +z.
    /// </summary>
    public const float ParkedCarZ = -30;
    /// <summary>
    /// Local to Props under Map1, whose parents all sit at the origin, so it is also the world
    /// position. A y of 20.5 rests the barrel's unit box exactly on the ground top at 20.
    /// </summary>
    public static readonly Vector3 BarrelPosition = new Vector3(-2.5f, 20.5f, 5);

    /// <summary>
    /// Set in BuildHud; Host sends its drag, pinch, scroll and double-click messages to this
    /// object.
    /// </summary>
    public GameObject CameraPanel { get; private set; }
    /// <summary>
    /// The first entry of the UnfreezeManager's array, filled in BuildWorldProps.
    /// </summary>
    public UnfreezeOnCollision Barrel { get; private set; }
    /// <summary>
    /// Filled by BuildJobs in TrailerLinkZ order, holding the same groups added to the mission
    /// manager's FireGroups.
    /// </summary>
    public List<CargoGroupHandler> Jobs { get; } = new List<CargoGroupHandler>();

    /// <summary>
    /// Created inactive by Create and activated only by Build.
    /// </summary>
    GameObject Root;
    Transform world;
    /// <summary>
    /// Inactive holder, so the templates under it (crate, placeholder trailers, destination beacon)
    /// neither show nor run, although each template is itself active.
    /// </summary>
    Transform prefabs;
    /// <summary>
    /// Filled on the first CargoPrefab call and reused after that.
    /// </summary>
    GameObject cargoPrefab;

    /// <summary>Builds and activates the scene. ClearSaveData is the save data manager's scene flag.</summary>
    public static GameScene Build(bool clearSaveData = false)
    {
        var scene = new GameScene();
        // Everything is built while Root is inactive, so no component runs against half-assigned
        // fields.
        scene.Create(clearSaveData);
        // Activation wakes only objects that are active themselves; those made inactive, such as
        // Map2, trailers and screens, stay hidden.
        scene.Root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Builds a named object with only a yaw about y. Callers add components after this returns,
    /// when the object already sits under the inactive root, so those components don't wake early.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position = default, float yaw = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        // False keeps position as a local offset from the parent rather than a world point.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localEulerAngles = new Vector3(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// Size and centre are in the object's local space, so the object's scale multiplies them, as
    /// with the map ground.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    static UILabel Label(Transform parent, string name, string text = "", bool active = true)
    {
        // The label's object is made inactive when active is false, so the label is hidden until
        // something enables it.
        var label = Make(name, parent, active: active).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UISprite Bar(Transform parent, string name)
    {
        return Make(name, parent).AddComponent<UISprite>();
    }

    /// <summary>
    /// The object is named after the button type, which Host also uses to find the button. The
    /// "button" sprite is the one Highlight later reads back with GetComponent.
    /// </summary>
    static ButtonHandler Button(Transform parent, ButtonHandler.ButtonType type, bool active = true)
    {
        var go = Make(type.ToString(), parent, active: active);
        go.AddComponent<UISprite>().spriteName = "button";
        var button = go.AddComponent<ButtonHandler>();
        button.ButtonActionType = type;
        return button;
    }

    /// <summary>
    /// Registers the buttons in argument order. The pause screen later inserts a row at index 1 of
    /// this list, so that order matters.
    /// </summary>
    static void Highlight(GameObject screen, ScreenManager.ScreenType type, params ButtonHandler[] buttons)
    {
        var handler = screen.AddComponent<ScreenOptionHighlightHandler>();
        handler.ScreenType = type;
        foreach (ButtonHandler button in buttons)
        {
            // Pairs each button's sprite with its handler, so the highlight and the action refer
            // to the same object.
            handler.Buttons.Add(new ScreenButtons { ButtonSprite = button.GetComponent<UISprite>(), ButtonEvent = button });
        }
    }

    void Create(bool clearSaveData)
    {
        // Root has no parent and starts inactive, so nothing below it runs until Build activates
        // it.
        Root = Make("Scene", null, active: false);

        // The managers come first, in the order their Awake and Start must run.
        var managers = Make("Managers", Root.transform);
        var sound = managers.AddComponent<SoundManager>();
        var save = managers.AddComponent<SaveDataManager>();
        // Set before activation, so the flag is already in place when the save manager first runs.
        save.ClearSaveData = clearSaveData;
        var input = managers.AddComponent<InputManager>();
        var missions = managers.AddComponent<CargoMissionManager>();
        var vehicles = managers.AddComponent<VehicleManager>();
        managers.AddComponent<TrafficLaneManager>();
        var popup = managers.AddComponent<MessagePopupManager>();
        var messages = managers.AddComponent<IngameMessageManager>();
        var labels = managers.AddComponent<IngameLabelManager>();
        var fuel = managers.AddComponent<FuelManager>();
        managers.AddComponent<RefuelingButton>();
        managers.AddComponent<RopeHandler>();
        var sensitivity = managers.AddComponent<SensitivityBarHandler>();
        managers.AddComponent<AccelerometerManager>();
        managers.AddComponent<ADManager>();
        var screens = managers.AddComponent<ScreenManager>();
        var game = managers.AddComponent<GameManager>();
        game.MoreGamesURL = "https://example.com/more-games";
        game.RateURL = "https://example.com/rate";
        var cameras = managers.AddComponent<CameraManager>();
        managers.AddComponent<FPSDisplay>();
        managers.AddComponent<UICamera>();

        // One AudioSource child per SoundList value, added in the order GetValues returns, so list
        // positions follow the enum's values.
        foreach (SoundManager.SoundList entry in System.Enum.GetValues(typeof(SoundManager.SoundList)))
        {
            sound.Sounds.Add(Make(entry.ToString(), managers.transform).AddComponent<AudioSource>());
        }
        SetUpInput(input);

        // The far clip plane is 300, so objects farther than 300 m from the camera aren't drawn.
        var camera = Make("Main Camera", Root.transform, new Vector3(-60, 30, -30));
        camera.tag = "MainCamera";
        cameras.MainCamera = camera.AddComponent<Camera>();
        cameras.MainCamera.farClipPlane = 300;
        camera.AddComponent<WaterDetectionHandler>();
        // The kinematic body lets the camera's trigger box report overlaps with the lake's trigger
        // on the Water layer; Unity needs a rigidbody on one side for trigger events.
        camera.AddComponent<Rigidbody>().isKinematic = true;
        Box(camera, new Vector3(0.5f, 0.5f, 0.5f), trigger: true);
        // The skybox holder sits directly under Root, not under World, and is handed to the camera
        // manager.
        cameras.SkyboxTransform = Make("Skybox", Root.transform).transform;

        world = Make("World", Root.transform).transform;
        // Must exist before BuildVehicles and BuildJobs, which place templates here.
        prefabs = Make("Prefabs", Root.transform, active: false).transform;
        // BuildMaps must come first because BuildWorldProps finds Map1 by name under world.
        BuildMaps(game);
        BuildVehicles(vehicles);
        BuildJobs(missions);
        BuildWorldProps();
        game.Player = BuildPlayer();
        // The UI is built last and receives the managers made above, so it can fill their fields.
        BuildUI(game, vehicles, missions, screens, cameras, popup, messages, labels, fuel, sensitivity);
    }

    /// <summary>
    /// Registers the keyboard and five pad types by name, then the input actions, each with one
    /// mapping shared by all pad types.
    /// </summary>
    static void SetUpInput(InputManager input)
    {
        var pads = new[] { InputManager.ButtonMapType.Xbox, InputManager.ButtonMapType.Sony, InputManager.ButtonMapType.Sony_DS3, InputManager.ButtonMapType.Amazon, InputManager.ButtonMapType.Default };
        input.Controllers.Add(new ButtonMapping { RefName = "keyboard", Type = InputManager.ButtonMapType.Keyboard });
        // Paired with pads by index, so both arrays must stay the same length.
        string[] padNames = { "xbox", "wireless controller", "playstation(r)3", "amazon", "gamepad" };
        for (var i = 0; i < pads.Length; i++)
        {
            input.Controllers.Add(new ButtonMapping { RefName = padNames[i], Type = pads[i] });
        }

        // Keyboard keys give +1 for the first key and -1 for the second; pads read axes, or a button.
        void Action(string name, KeyCode plus, KeyCode minus, string padAxis, KeyCode padButton = KeyCode.None)
        {
            var keys = new[] { plus, minus };
            // A null padAxis switches the pad side to a single button. For example, menu_confirm
            // gets Key type with keys {JoystickButton0} and no axes.
            var padType = padAxis != null ? InputManager.InputType.Axis : InputManager.InputType.Key;
            var padKeys = padAxis != null ? new KeyCode[0] : new[] { padButton };
            var padAxes = padAxis != null ? new[] { padAxis } : new string[0];
            // Every pad type gets identical type, keys and axes. The keyboard gets just the plus
            // key when minus is None, so menu_confirm maps to Return alone.
            input.Actions.Add(new ButtonMapping
            {
                RefName = name,
                KeyboardInputType = InputManager.InputType.Key, KeyboardKeyName = minus == KeyCode.None ? new[] { plus } : keys, KeyboardAxisName = new string[0],
                XboxInputType = padType, XboxKeyName = padKeys, XboxAxisName = padAxes,
                SonyInputType = padType, SonyKeyName = padKeys, SonyAxisName = padAxes,
                Sony_DS3InputType = padType, Sony_DS3KeyName = padKeys, Sony_DS3AxisName = padAxes,
                AmazonInputType = padType, AmazonKeyName = padKeys, AmazonAxisName = padAxes,
                DefaultInputType = padType, DefaultKeyName = padKeys, DefaultAxisName = padAxes,
            });
        }
        Action("vertical", KeyCode.W, KeyCode.S, "left_analog_vertical");
        Action("horizontal", KeyCode.D, KeyCode.A, "left_analog_horizontal");
        Action("rotate_vertical", KeyCode.UpArrow, KeyCode.DownArrow, "right_analog_vertical");
        Action("rotate_horizontal", KeyCode.RightArrow, KeyCode.LeftArrow, "right_analog_horizontal");
        // Same keys and axes as rotate_vertical and rotate_horizontal above, registered under the
        // analog names as well.
        Action("right_analog_vertical", KeyCode.UpArrow, KeyCode.DownArrow, "right_analog_vertical");
        Action("right_analog_horizontal", KeyCode.RightArrow, KeyCode.LeftArrow, "right_analog_horizontal");
        // The keys are the other way round from the rotate actions: DownArrow is the +1 key here.
        Action("menu_vertical", KeyCode.DownArrow, KeyCode.UpArrow, "dpad_vertical");
        Action("menu_confirm", KeyCode.Return, KeyCode.None, null, KeyCode.JoystickButton0);
    }

    void BuildMaps(GameManager game)
    {
        // Two maps, and only Map1 starts active. MapRoots and MapSpawnPoints are filled at the
        // same index as the map.
        for (var map = 0; map < 2; map++)
        {
            var root = Make("Map" + (map + 1), world, active: map == 0);
            var ground = Make("Ground", root.transform, new Vector3(0, GroundHeight - 0.5f, 0));
            // The unit box scaled to 6000 x 1 x 6000 and centred at 19.5 puts the ground's top
            // face at exactly GroundHeight (19.5 + 0.5 = 20).
            ground.transform.localScale = new Vector3(6000, 1, 6000);
            Box(ground, Vector3.one);
            game.MapRoots.Add(root);
            // Map 2's spawn is 50 m further back in z than map 1's origin spawn.
            game.MapSpawnPoints.Add(Make("Spawn", root.transform, new Vector3(0, GroundHeight, map == 0 ? 0 : -50)).transform);
        }
    }

    void BuildVehicles(VehicleManager vehicles)
    {
        // The position in this array is the vehicle id used by every lookup below. The forklift is
        // id 4, and hitchHeights is indexed by the same id.
        string[] names = { "Light Truck", "Box Truck", "Flatbed", "Heavy Hauler", "Forklift", "Tanker", "Car Carrier" };
        float[] hitchHeights = { 1.1f, 0.85f, 0.6f, 0.85f, 0.85f, 0.85f, 0.85f };
        for (var id = 0; id < names.Length; id++)
        {
            bool isForklift = id == 4;
            // Every vehicle except id 2 and the forklift gets siren audio and lights.
            bool hasSiren = id != 2 && !isForklift;
            // Vehicles stand in a row at x -80, 12 m apart, so id 6 sits at z 72.
            var container = Make(names[id], world, new Vector3(-80, GroundHeight, id * 12));
            container.tag = "Player";
            container.AddComponent<Rigidbody>().mass = isForklift ? 2000 : 8000;
            if (isForklift)
            {
                // The box centre is raised by half the box height (0.75 of 1.5), so its bottom
                // lies at the container's origin on the ground. The truck box below does the same
                // with 1 of 2.
                Box(container, new Vector3(1.4f, 1.5f, 2.6f), new Vector3(0, 0.75f, 0));
            }
            else
            {
                Box(container, new Vector3(2.2f, 2, 5), new Vector3(0, 1, 0.5f));
            }
            var controller = container.AddComponent<VehicleController>();
            controller.maxSpeedForward = isForklift ? ForkliftSpeed : TruckSpeed;
            // Reverse speed is 3 for the forklift and TruckReverseSpeed for every other vehicle.
            controller.maxSpeedReverse = isForklift ? 3 : TruckReverseSpeed;
            container.AddComponent<VehicleDamage>();
            var audio = container.AddComponent<VehicleAudio>();
            container.AddComponent<VehicleTireEffects>();
            container.AddComponent<WaterCollisionHandler>();
            var handler = container.AddComponent<VehicleHandler>();
            var siren = container.AddComponent<SirenHandler>();
            if (hasSiren)
            {
                audio.StingerSiren = Make("Siren Stinger", container.transform).AddComponent<AudioSource>();
                audio.WailSiren = Make("Siren Wail", container.transform).AddComponent<AudioSource>();
                audio.YelpSiren = Make("Siren Yelp", container.transform).AddComponent<AudioSource>();
                // Siren lights start inactive, 2.1 m up at the front corners.
                siren.SirenLights.Add(Make("Siren Light Left", container.transform, new Vector3(-0.6f, 2.1f, 2), active: false));
                siren.SirenLights.Add(Make("Siren Light Right", container.transform, new Vector3(0.6f, 2.1f, 2), active: false));
            }

            // Each vehicle owns one trailer, created inactive under World and linked through its
            // handler.
            var trailer = Make(names[id] + " Trailer", world, active: false);
            trailer.AddComponent<Rigidbody>().mass = 3000;
            var trailerControl = trailer.AddComponent<TrailerController>();
            var bed = Make("Bed", trailer.transform, new Vector3(0, 0, -4.5f));
            bed.layer = LayerMask.NameToLayer("Bike");
            Box(bed, new Vector3(2.4f, 0.4f, 8));
            // A spawner at 0.6 puts a 0.8 m crate's bottom on the bed's top: bed half height 0.2
            // plus crate half height 0.4.
            var spawner = Make("Cargo Spawner", bed.transform, new Vector3(0, 0.6f, 0)).AddComponent<RandomItemSpawner>();
            spawner.PossibleSpawns.Add(CargoPrefab());
            trailerControl.ItemSpawnerGroups.Add(new ItemSpawnerGroups { ItemSpawners = { spawner } });
            // The ramp starts inactive, half a metre past the bed's rear end at -8.5 (centre -4.5
            // minus half of the 8 m length).
            trailerControl.SpecialActionObject = Make("Ramp", trailer.transform, new Vector3(0, -0.5f, -9), active: false);
            trailerControl.SpecialActionOnSprite = "ramp_down";
            trailerControl.SpecialActionOffSprite = "ramp_up";
            handler.LinkedTrailer = trailer;

            if (isForklift)
            {
                // Only the forklift gets a fork, so vehicles.forklift is assigned exactly once.
                // The fork's box is centred 2.1 m ahead of the vehicle.
                var fork = Make("Fork", container.transform, new Vector3(0, -0.1f, 0));
                fork.layer = LayerMask.NameToLayer("Forklift");
                Box(fork, new Vector3(1.2f, 0.1f, 1.6f), new Vector3(0, 0, 2.1f));
                vehicles.forklift = fork.AddComponent<Forklift>();
            }

            // Every reference a vehicle entry needs, including camera, hose, exit and hitch
            // points, is made here as a child of the container.
            vehicles.Vehicles.Add(new VehicleData
            {
                BikeName = names[id],
                Container = container,
                TrailerContainer = trailer,
                TrailerControl = trailerControl,
                CarScript = handler,
                Siren = siren,
                SelfRigidbody = container.GetComponent<Rigidbody>(),
                Camera3rdPersonTransform = Make("Camera 3rd Person", container.transform, new Vector3(0, 2.5f, 0)).transform,
                Camera1stPersonTransform = Make("Camera 1st Person", container.transform, new Vector3(-0.5f, 1.8f, 2)).transform,
                HoseConnectionPoint = Make("Hose Connection", container.transform, new Vector3(-1.1f, 1, -1)).transform,
                ExitTransform = Make("Exit", container.transform, new Vector3(-2.5f, 0, 0)).transform,
                linkTransform = Make("Link", container.transform, new Vector3(0, hitchHeights[id], -1.9f)).transform,
                MilageNeededToUse = id == 1 ? 0.1f : 0,
                JobsNeededToUse = id == 2 ? 1 : 0,
                ProNeededToUse = id == 3,
            });
        }
    }

    /// <summary>
    /// Builds the 0.8 m, 100 kg crate template on the first call and returns the cached one after
    /// that. Vehicle trailers and placeholders all spawn from this one object.
    /// </summary>
    GameObject CargoPrefab()
    {
        if (cargoPrefab != null) return cargoPrefab;
        cargoPrefab = Make("Cargo Crate", prefabs);
        cargoPrefab.layer = LayerMask.NameToLayer("CargoItems");
        cargoPrefab.AddComponent<Rigidbody>().mass = 100;
        Box(cargoPrefab, new Vector3(0.8f, 0.8f, 0.8f));
        cargoPrefab.AddComponent<Renderer>();
        cargoPrefab.AddComponent<ParentOnEnter>();
        return cargoPrefab;
    }

    void BuildJobs(CargoMissionManager missions)
    {
        // One placeholder trailer prefab serves both jobs: an entry per vehicle id, each with its
        // bed, link and beacon, and one crate spawner on the ground beside the beds.
        var placeholder = Make("Placeholder Trailers", prefabs);
        var placeholders = placeholder.AddComponent<placeholderPrefabs>();
        var spawner = Make("Crate Spawner", placeholder.transform, new Vector3(3.5f, 0.4f, -4)).AddComponent<RandomItemSpawner>();
        spawner.PossibleSpawns.Add(CargoPrefab());
        // Seven entries indexed by vehicle id, matching the seven vehicles BuildVehicles creates.
        placeholders.placeholderTrailers = new placeholderTruck[7];
        for (var id = 0; id < 7; id++)
        {
            var trailer = Make("Placeholder " + id, placeholder.transform, active: false);
            var bed = Make("Bed", trailer.transform, new Vector3(0, 1.1f, -4.5f));
            bed.layer = LayerMask.NameToLayer("placeholderTrailer");
            Box(bed, new Vector3(2.4f, 0.4f, 8));
            placeholders.placeholderTrailers[id] = new placeholderTruck
            {
                placeHolderObject = trailer,
                link = Make("Link", trailer.transform).transform,
                beacon = Make("Beacon", trailer.transform, new Vector3(0, 4, -4.5f)),
                ItemSpawnerGroups = { new ItemSpawnerGroups { ItemSpawners = { spawner } } },
            };
        }
        // One beacon template is shared by both jobs.
        var beacon = Make("Destination Beacon", prefabs);
        beacon.AddComponent<Renderer>();

        for (var job = 0; job < TrailerLinkZ.Length; job++)
        {
            // Job sites stand at x 3, with z taken from TrailerLinkZ (100 then 200).
            var site = Make("Job " + (job + 1), world, new Vector3(TrailerLinkX, GroundHeight, TrailerLinkZ[job]));
            // The fire is the group's only cargo. It sits 13 m left of its site, at world x -10.
            var fire = Make("Fire", site.transform, new Vector3(-13, 1, 0));
            Box(fire, new Vector3(2, 2, 2));
            var group = site.AddComponent<CargoGroupHandler>();
            group.Cargo.Add(fire.AddComponent<CargoHandler>());
            group.placeholderTrailersPrefab = placeholder;
            group.destinationBeacon = beacon;
            // Made under World rather than the site, so the drop-off's z is absolute: 300 or 400
            // from DropOffZ.
            group.targetLocation = Make("Drop-off " + (job + 1), world, new Vector3(0, GroundHeight, DropOffZ[job]));
            // At world x 10.8, and a yaw of -90 turns its forward axis from +z to -x, back toward
            // the site.
            group.forkliftPoint = Make("Forklift Point", site.transform, new Vector3(7.8f, 0, -4), -90).transform;
            missions.FireGroups.Add(group);
            Jobs.Add(group);
        }
    }

    void BuildWorldProps()
    {
        // Props live under Map1, so deactivating Map1 also hides the barrel and cone.
        var props = Make("Props", world.Find("Map1"));
        var barrel = Make("Barrel", props.transform, BarrelPosition);
        var cone = Make("Cone", props.transform, new Vector3(6, 20.5f, -12));
        var unfreeze = props.AddComponent<UnfreezeManager>();
        unfreeze.UnfreezeRigidbodies = new UnfreezeOnCollision[2];
        foreach (var prop in new[] { barrel, cone })
        {
            var body = prop.AddComponent<Rigidbody>();
            // Fully frozen and without gravity, each prop holds its place. Its UnfreezeOnCollision
            // is stored in the manager's array.
            body.constraints = RigidbodyConstraints.FreezeAll;
            body.useGravity = false;
            body.drag = 2;
            Box(prop, Vector3.one);
            prop.AddComponent<Renderer>();
            // The list is saved with the scene, as PopulateList leaves it in the editor.
            unfreeze.UnfreezeRigidbodies[prop == barrel ? 0 : 1] = prop.AddComponent<UnfreezeOnCollision>();
        }
        Barrel = unfreeze.UnfreezeRigidbodies[0];

        // y is 20.75, half the 1.5 m box height above ground, so the car rests on the ground. It
        // carries the AI tag, unlike vehicles and player.
        var parkedCar = Make("Parked Car", world, new Vector3(0, GroundHeight + 0.75f, ParkedCarZ));
        parkedCar.tag = "AI";
        Box(parkedCar, new Vector3(2, 1.5f, 4));

        var lake = Make("Lake", world, new Vector3(-18, GroundHeight, 0));
        lake.layer = LayerMask.NameToLayer("Water");
        // Trigger volume centred on the ground top, spanning 5 m above and below it, x -30 to -6
        // and z -20 to 20.
        Box(lake, new Vector3(24, 10, 40), trigger: true);

        var sign = Make("Sign", world, new Vector3(8, GroundHeight + 4, 20));
        sign.AddComponent<Renderer>();
        // The sign hangs 4 m above the ground and carries a billboard script.
        sign.AddComponent<CameraFacingBillboard>();
    }

    PlayerHandler BuildPlayer()
    {
        // Starts inactive and shares the Player tag with every vehicle container.
        var player = Make("Player", world, active: false);
        player.tag = "Player";
        player.AddComponent<Rigidbody>().isKinematic = true;
        // A 1.8 m box centred at 0.9 places the player's feet at its origin.
        Box(player, new Vector3(0.6f, 1.8f, 0.6f), new Vector3(0, 0.9f, 0));
        var handler = player.AddComponent<PlayerHandler>();
        handler.CameraPoint = Make("Eyes", player.transform, new Vector3(0, 1.6f, 0)).transform;
        // The hose water is a child of the eyes point, so it moves with the camera point.
        handler.HoseWater = Make("Hose Water", handler.CameraPoint).AddComponent<ParticleSystem>();
        handler.HoseWater.range = 15;
        return handler;
    }

    void BuildUI(GameManager game, VehicleManager vehicles, CargoMissionManager missions, ScreenManager screens, CameraManager cameras,
        MessagePopupManager popup, IngameMessageManager messages, IngameLabelManager labels, FuelManager fuel, SensitivityBarHandler sensitivity)
    {
        var ui = Make("UI", Root.transform).transform;
        var screen = new Dictionary<ScreenManager.ScreenType, GameObject>();
        // One screen per ScreenType from Loading up to but not including Unknown, in enum order,
        // so a screen's place in ScreenObj is its type minus Loading. All start hidden.
        for (var type = ScreenManager.ScreenType.Loading; type < ScreenManager.ScreenType.Unknown; type++)
        {
            screen[type] = Make("Screen " + type, ui, active: false);
            screens.ScreenObj.Add(screen[type]);
        }

        Label(screen[ScreenManager.ScreenType.Loading].transform, "Loading Label", "Loading...");

        var menu = screen[ScreenManager.ScreenType.Menu];
        // The title label starts with empty text; it gets a SetTitleText component.
        Label(menu.transform, "Title").gameObject.AddComponent<SetTitleText>();
        Highlight(menu, ScreenManager.ScreenType.Menu, Button(menu.transform, ButtonHandler.ButtonType.GoLevelSelect), Button(menu.transform, ButtonHandler.ButtonType.MoreGames));

        var levels = screen[ScreenManager.ScreenType.LevelSelect];
        Highlight(levels, ScreenManager.ScreenType.LevelSelect, Button(levels.transform, ButtonHandler.ButtonType.StartGameMap1),
            Button(levels.transform, ButtonHandler.ButtonType.StartGameMap2), Button(levels.transform, ButtonHandler.ButtonType.GoMainMenu));

        // Both control-select screens get the same two control-choice buttons.
        foreach (var type in new[] { ScreenManager.ScreenType.ControlSelect, ScreenManager.ScreenType.ControlSelectAdvanced })
        {
            Highlight(screen[type], type, Button(screen[type].transform, ButtonHandler.ButtonType.SelectJoystickControls),
                Button(screen[type].transform, ButtonHandler.ButtonType.SelectTiltControls));
        }

        var pause = screen[ScreenManager.ScreenType.Pause];
        var resume = Button(pause.transform, ButtonHandler.ButtonType.UnPauseGame);
        var sensitivityRow = Make("Turn Sensitivity", pause.transform);
        sensitivity.ProgressBarInner = Bar(sensitivityRow.transform, "Sensitivity Bar");
        // Registered as resume, change controls, handed mode, main menu.
        Highlight(pause, ScreenManager.ScreenType.Pause, resume, Button(pause.transform, ButtonHandler.ButtonType.ChangeControls),
            Button(pause.transform, ButtonHandler.ButtonType.ToggleHandedMode), Button(pause.transform, ButtonHandler.ButtonType.GoMainMenu));
        var highlight = pause.GetComponent<ScreenOptionHighlightHandler>();
        // Inserting at 1 makes the order resume, turn sensitivity, change controls, handed mode,
        // main menu. The sensitivity row carries no ButtonHandler, only its sprite and the
        // IsTurnSensitivity flag.
        highlight.Buttons.Insert(1, new ScreenButtons { ButtonSprite = sensitivityRow.AddComponent<UISprite>(), IsTurnSensitivity = true });

        var back = screen[ScreenManager.ScreenType.Backscreen];
        Highlight(back, ScreenManager.ScreenType.Backscreen, Button(back.transform, ButtonHandler.ButtonType.BackscreenResume),
            Button(back.transform, ButtonHandler.ButtonType.BackscreenQuit), Button(back.transform, ButtonHandler.ButtonType.BackscreenRate),
            Button(back.transform, ButtonHandler.ButtonType.MoreGames));

        // Both screens share the DoRefuel button and differ only in label text.
        foreach (var type in new[] { ScreenManager.ScreenType.OutOfFuel, ScreenManager.ScreenType.OutOfWater })
        {
            Label(screen[type].transform, type + " Label", type == ScreenManager.ScreenType.OutOfFuel ? "Out of fuel!" : "Out of water!");
            Highlight(screen[type], type, Button(screen[type].transform, ButtonHandler.ButtonType.DoRefuel));
        }

        var garage = screen[ScreenManager.ScreenType.BikeSelect];
        // The garage screen gets four selection buttons, SelectBike1 to SelectBike4.
        Highlight(garage, ScreenManager.ScreenType.BikeSelect, Button(garage.transform, ButtonHandler.ButtonType.SelectBike1),
            Button(garage.transform, ButtonHandler.ButtonType.SelectBike2), Button(garage.transform, ButtonHandler.ButtonType.SelectBike3),
            Button(garage.transform, ButtonHandler.ButtonType.SelectBike4));

        BuildHud(screen[ScreenManager.ScreenType.Ingame].transform, game, vehicles, missions, labels, fuel);

        // The message label hangs directly under the UI root, outside every screen, so it isn't
        // hidden along with them.
        messages.MessageLabel = Label(ui, "Message");
        popup.Container = Make("Popup", ui, active: false);
        popup.TitleLabel = Label(popup.Container.transform, "Popup Title");
        popup.TextLabel = Label(popup.Container.transform, "Popup Text");
        var yes = Button(popup.Container.transform, ButtonHandler.ButtonType.PopupMessageYesButton);
        var no = Button(popup.Container.transform, ButtonHandler.ButtonType.PopupMessageNoButton);
        popup.NoButton = no.gameObject;
        // The popup registers its yes and no buttons under ScreenType.Unknown, the one type with
        // no screen object, and is flagged as a popup.
        Highlight(popup.Container, ScreenManager.ScreenType.Unknown, yes, no);
        popup.Container.GetComponent<ScreenOptionHighlightHandler>().IsPopupMessage = true;
        // The underwater overlay is a label that starts inactive and is handed to the camera
        // manager.
        cameras.UnderwaterUIOverlay = Label(ui, "Underwater Overlay", "(underwater)", false).gameObject;
    }

    /// <summary>
    /// Fills the in-game screen, so everything here shows only when that screen is active. The
    /// buttons that start inactive, and the walking and mission groups, are hidden until game code
    /// enables them.
    /// </summary>
    void BuildHud(Transform hud, GameManager game, VehicleManager vehicles, CargoMissionManager missions, IngameLabelManager labels, FuelManager fuel)
    {
        CameraPanel = Make("Camera Panel", hud);
        // This object receives Host's drag, pinch, scroll and double-click messages.
        CameraPanel.AddComponent<PlayerDragListener>();

        Button(hud, ButtonHandler.ButtonType.PauseGame);
        Button(hud, ButtonHandler.ButtonType.NextCameraAngle);
        Button(hud, ButtonHandler.ButtonType.FlipVehicle);
        // The flash object is an inactive child of the ShowBikeSelect button.
        game.BikeSelectFlash = Make("Garage Flash", Button(hud, ButtonHandler.ButtonType.ShowBikeSelect).transform, active: false);
        Button(hud, ButtonHandler.ButtonType.ToggleSiren);
        vehicles.SpecialActionButton = Button(hud, ButtonHandler.ButtonType.ToggleSpecialAction).GetComponent<UISprite>();
        vehicles.RepairTrailerButton = Button(hud, ButtonHandler.ButtonType.RepairTrailer).gameObject;
        game.RepairTrailerButtonFlash = Make("Repair Flash", vehicles.RepairTrailerButton.transform, active: false);
        Button(hud, ButtonHandler.ButtonType.UnlinkTrailer);
        Button(hud, ButtonHandler.ButtonType.RespawnTrailerItems);
        // These three buttons start hidden. The field named UnlinkTrailerButton holds the
        // ToggleTrailer button, not the UnlinkTrailer one made above.
        vehicles.UnlinkTrailerButton = Button(hud, ButtonHandler.ButtonType.ToggleTrailer, false).gameObject;
        vehicles.ToggleForkliftButton = Button(hud, ButtonHandler.ButtonType.ToggleForklift, false).gameObject;
        vehicles.raiseLowerForkliftButton = Button(hud, ButtonHandler.ButtonType.raiseLowerForklift, false).gameObject;
        labels.Labels.Add(Label(hud, "Siren Label"));
        fuel.FuelInnerBar = Bar(hud, "Fuel Bar");
        fuel.WaterInnerBar = Bar(hud, "Water Bar");
        vehicles.AngryComment = Label(hud, "Angry Comment", "Hey! Watch where you're going!", false).gameObject;

        var driving = Make("Vehicle Controls", hud);
        game.VehicleControls = driving;
        vehicles.IngameSpeedometerLabel = Label(driving.transform, "Speedometer");
        vehicles.IngameSpeedometerInnerBar = Bar(driving.transform, "Speed Bar");
        vehicles.IngameTotalDriveDistanceLabel = Label(driving.transform, "Total Distance");
        Button(driving.transform, ButtonHandler.ButtonType.ExitVehicle);
        // Left and right control groups are offset 400 units either side of centre and 200 down.
        game.LeftControlGroup = Make("Left Controls", driving.transform, new Vector3(-400, -200, 0));
        game.RightControlGroup = Make("Right Controls", driving.transform, new Vector3(400, -200, 0));
        game.JoystickControlSet = Make("Steering Buttons", game.LeftControlGroup.transform);
        // Both steering sets are children of the left group; the button set starts shown and the
        // tilt set hidden.
        game.TiltControlSet = Make("Tilt Steering", game.LeftControlGroup.transform, active: false);
        foreach (var type in new[] { VehicleAccelButtonHandler.Type.LeftTurn, VehicleAccelButtonHandler.Type.RightTurn })
        {
            Make(type.ToString(), game.JoystickControlSet.transform).AddComponent<VehicleAccelButtonHandler>().ButtonType = type;
        }
        foreach (var type in new[] { VehicleAccelButtonHandler.Type.Accelerator, VehicleAccelButtonHandler.Type.Break, VehicleAccelButtonHandler.Type.LeanForward, VehicleAccelButtonHandler.Type.LeanBackward })
        {
            Make(type.ToString(), game.RightControlGroup.transform).AddComponent<VehicleAccelButtonHandler>().ButtonType = type;
        }

        var walking = Make("Walking Controls", hud, active: false);
        game.WalkingControls = walking;
        vehicles.IngameHoseLengthLabel = Label(walking.transform, "Hose Length");
        vehicles.IngameHoseLengthInnerBar = Bar(walking.transform, "Hose Bar");
        Button(walking.transform, ButtonHandler.ButtonType.EnterVehicle);
        Button(walking.transform, ButtonHandler.ButtonType.ToggleHose);
        // One movement button per PlayerMovementButtonHandler.Type value.
        foreach (PlayerMovementButtonHandler.Type type in System.Enum.GetValues(typeof(PlayerMovementButtonHandler.Type)))
        {
            Make(type.ToString(), walking.transform).AddComponent<PlayerMovementButtonHandler>().ButtonType = type;
        }

        missions.MissionTimeContainer = Make("Mission Time", hud, active: false);
        missions.MissionTimeRemainingLabel = Label(missions.MissionTimeContainer.transform, "Time Remaining");
        missions.MissionTimeRemainingInner = Bar(missions.MissionTimeContainer.transform, "Time Bar");
        missions.MissionArrowContainer = Make("Mission Arrow", hud, active: false);
        missions.MissionArrowTransform = Make("GPS Arrow", missions.MissionArrowContainer.transform).transform;
        missions.MissionDistanceLabel = Label(missions.MissionArrowContainer.transform, "Distance");
        missions.MissionBriefContainer = Make("Mission Brief", hud, active: false);
        missions.MissionBriefLabel = Label(missions.MissionBriefContainer.transform, "Brief");
        missions.MissionBriefIcon = Bar(missions.MissionBriefContainer.transform, "Brief Icon");
        missions.MissionPromptContainer = Make("Job Offer", hud, active: false);
        missions.MissionPromptLabel = Label(missions.MissionPromptContainer.transform, "Offer");
        missions.MissionPromptIcon = Bar(missions.MissionPromptContainer.transform, "Offer Icon");
        Button(missions.MissionPromptContainer.transform, ButtonHandler.ButtonType.AcceptMission);
        Button(missions.MissionPromptContainer.transform, ButtonHandler.ButtonType.DeclineMission);

        string[] touchTutorials =
        {
            "Tap Accept to take the job.", "Tap the forklift button to load the trailer.", "Walk to the fire and turn on the hose.",
            "Well done! Get back in your truck.", "Job failed. Get back in your truck.", "Raise the fork, carry the crate onto the trailer, then lower it.",
        };
        // TutorialsTouch and TutorialsController stay index-aligned. The pad text swaps "Tap" for
        // "Press", so "Tap Accept to take the job." becomes "Press Accept to take the job.";
        // entries without "Tap" stay the same.
        for (var i = 0; i < touchTutorials.Length; i++)
        {
            missions.TutorialsTouch.Add(Label(hud, "Tutorial " + i, touchTutorials[i], false).gameObject);
            missions.TutorialsController.Add(Label(hud, "Pad Tutorial " + i, touchTutorials[i].Replace("Tap", "Press"), false).gameObject);
        }

        missions.panl = Make("Job Complete Panel", hud, active: false);
        Label(missions.panl.transform, "Job Complete", "Delivery complete!");
        var close = Make("Close Job Panel", missions.panl.transform);
        // NGUI resolves the method "RemoGame" on the mission manager by name only when clicked, so
        // a renamed method goes unnoticed until then. Host can click this button by its name,
        // "Close Job Panel".
        close.AddComponent<UIButton>().onClick.Add(new EventDelegate(missions, "RemoGame"));
    }
}
