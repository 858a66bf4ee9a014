// The engine's part when Unity loads the game's scene (no scene file is written): the assets and objects that the
// scripts expect, made from the project's own classes. Every object is built inactive, its fields filled as Unity's
// loader fills them, then activated so that Awake sees them. The example and the tests both build the scene here.
using System.Reflection;
using FMODUnity;
using UnityEngine;

public class GameScene
{
    public AudioEventRef events;
    public SkillDatabase database;
    public AudioManager audio;
    public AudioCalibration calibration;
    public GameSettings settings;
    public DancerGroup group;
    public PlayerController player;
    public Skills skills;
    public Transform cameraTransform;
    public SpriteRenderer background;
    public Debugger debugger;

    public static GameScene Build()
    {
        var scene = new GameScene();

        scene.events = ScriptableObject.CreateInstance<AudioEventRef>();
        scene.events.music = Event("Music");
        scene.events.bpmParameterName = "bpm";
        scene.events.sfx_ui_hover = Event("SFX/UIHover");
        scene.events.sfx_ui_confirm = Event("SFX/UIConfirm");
        scene.events.sfx_ui_fouet = Event("SFX/UIFouet");
        scene.events.sfx_kill_target = Event("SFX/KillTarget");
        scene.events.sfx_god_shot = Event("SFX/GodShot");
        scene.events.sfx_dash = Event("SFX/Dash");
        scene.events.sfx_move_wrong = Event("SFX/MoveWrong");
        scene.events.sfx_game_win = Event("SFX/GameWin");
        scene.events.sfx_game_over = Event("SFX/GameOver");

        scene.database = ScriptableObject.CreateInstance<SkillDatabase>();
        scene.database.dashSkill = new DashSkillData();
        for (int i = 1; i <= 3; i++)
        {
            scene.database.skills.Add(new SkillData { icon = new Sprite { name = "Skill " + i } });
        }

        GameObject audioObject = Add("AudioManager");
        scene.audio = audioObject.AddComponent<AudioManager>();
        Set(scene.audio, "audioEventRef", scene.events);
        scene.audio.activeActionBeats = new[] { true, false, true, false };
        scene.calibration = audioObject.AddComponent<AudioCalibration>();
        audioObject.SetActive(true);

        GameObject settingsObject = Add("GameSettings");
        scene.settings = settingsObject.AddComponent<GameSettings>();
        settingsObject.SetActive(true);

        // The dancer prefab stays under an inactive object: only its clones are live.
        GameObject dancer = Add("Dancer", Add("Prefabs"));
        dancer.AddComponent<SpriteRenderer>();
        dancer.AddComponent<BoxCollider2D>();
        dancer.AddComponent<Animator>();
        dancer.AddComponent<Dancer>();
        Add("Arrow", dancer).AddComponent<SpriteRenderer>();

        GameObject groupObject = Add("GroupManager");
        groupObject.AddComponent<GroupManager>().dancerPrefab = dancer;
        GameObject groupChild = Add("DancerGroup", groupObject);
        scene.group = groupChild.AddComponent<DancerGroup>();
        Add("Floor", groupChild).AddComponent<BoxCollider2D>().size = new Vector2(8f, 6f);
        groupObject.SetActive(true);

        GameObject playerObject = Add("Player");
        scene.player = playerObject.AddComponent<PlayerController>();
        Set(scene.player, "skillDatabase", scene.database);
        playerObject.AddComponent<BoxCollider2D>();
        playerObject.AddComponent<Animator>();
        playerObject.AddComponent<SpriteRenderer>();
        scene.skills = playerObject.AddComponent<Skills>();
        Set(scene.skills, "database", scene.database);
        playerObject.SetActive(true);

        GameObject cameraRig = Add("CameraRig");
        cameraRig.AddComponent<CameraMovement>().cameraOffsetAmount = new Vector2(1f, 0.5f);
        scene.cameraTransform = Add("Camera", cameraRig).AddComponent<Camera>().transform;
        scene.cameraTransform.localPosition = new Vector3(0f, 0f, -10f);
        cameraRig.SetActive(true);

        GameObject background = Add("Background");
        scene.background = background.AddComponent<SpriteRenderer>();
        background.AddComponent<BackgroundBeatFade>();
        background.SetActive(true);

        GameObject debuggerObject = Add("Debugger");
        scene.debugger = debuggerObject.AddComponent<Debugger>();
        Set(scene.debugger, "audioManager", scene.audio);
        Set(scene.debugger, "skillDatabase", scene.database);
        debuggerObject.SetActive(true);

        return scene;
    }

    // A private serialized field, filled as Unity's loader does.
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static EventReference Event(string path) => new() { Path = "event:/" + path };

    // A root object is built inactive; a child is live once its root is activated.
    static GameObject Add(string name, GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        if (parent == null) gameObject.SetActive(false);
        else gameObject.transform.SetParent(parent.transform, false);
        return gameObject;
    }
}
