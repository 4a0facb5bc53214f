using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Water;

/// <summary>
/// What Unity's scenes and prefabs would hold, made in code: the splash screen (0), the main menu (1)
/// and the level (2, 3 and 4). Serialized fields are set as the inspector would, by reflection.
/// </summary>
public static class Scenes {
    public static Material[] materials;
    public static GameObject playerPrefab, unitPrefab, spawnerPrefab, deathEffect, hitEffect, splashEffect, splatterEffect;
    public static Text winText;

    public static void Register() {
        materials = new[] { new Material("Red") { color = Color.red }, new Material("Blue") { color = Color.blue }, new Material("Neutral") };
        BuildPrefabs();
        SceneManager.Register(0, () => {
            Loaded();
            new GameObject("Splash").AddComponent<SplashController>();
        });
        SceneManager.Register(1, () => {
            Loaded();
            GameObject menu = new GameObject("Menu");
            menu.AddComponent<MainMenu>();
            menu.AddComponent<MenuFunctions>();
        });
        for (int i = 2; i <= 4; i++) SceneManager.Register(i, Level);
    }

    static void Loaded() {
        System.Console.WriteLine("== scene " + SceneManager.GetActiveScene().buildIndex + " loaded ==");
    }

    /// <summary>Sets a field, private ones of base classes included.</summary>
    public static void Set(object target, string field, object value) {
        Field(target, field).SetValue(target, value);
    }

    public static T Get<T>(object target, string field) {
        return (T)Field(target, field).GetValue(target);
    }

    static FieldInfo Field(object target, string field) {
        for (System.Type t = target.GetType(); ; t = t.BaseType) {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
    }

    /// <summary>Adds a component and sets its fields from name and value pairs.</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition, bool active = true) {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Point(string name, float x, float z, float yaw = 0) {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, 1, z);
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    static AudioClip[] Clip(string name, float seconds) {
        return new[] { AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false) };
    }

    static GameObject Effect(string name) {
        GameObject go = Host.Prefab(name);
        Add<EventParticles>(go, "particles", new[] { go.AddComponent<ParticleSystem>() }, "deactivateDelay", 1f);
        return go;
    }

    /// <summary>A character's body: agent, animator, GameUnit, capsule and coloured renderer.</summary>
    static GameUnit Character(GameObject go, float radius, float height) {
        go.layer = 8;
        Add<CapsuleCollider>(go, "center", new Vector3(0, height / 2, 0), "radius", radius, "height", height);
        Add<AssignColor>(go, "renderers", new[] { go.AddComponent<MeshRenderer>() }, "materials", materials);
        return Add<GameUnit>(go, "agent", go.AddComponent<NavMeshAgent>(), "waterSplash", splashEffect, "animator", go.AddComponent<Animator>());
    }

    static void BuildPrefabs() {
        deathEffect = Effect("DeathEffect");
        hitEffect = Effect("SwordHitEffect");
        splashEffect = Effect("WaterSplash");
        splatterEffect = Effect("BloodSplatter");

        playerPrefab = Host.Prefab("Player");
        GameUnit body = Character(playerPrefab, 0.4f, 2f);
        GameObject carnyx = Child(playerPrefab, "Carnyx", new Vector3(0.4f, 1.5f, 0.3f));
        Add<CapsuleCollider>(carnyx, "radius", 0.15f, "height", 0.8f);
        Add<Rigidbody>(carnyx, "isKinematic", true, "useGravity", false);
        Add<EmitOnCollide>(carnyx, "particleEffect", hitEffect);
        CarnyxSounds sounds = Add<CarnyxSounds>(carnyx, "startSounds", Clip("HornStart", 0.5f), "holdSounds", Clip("HornHold", 1f),
            "endSounds", Clip("HornEnd", 0.5f), "source", carnyx.AddComponent<AudioSource>(), "anim", carnyx.AddComponent<Animator>());
        Add<Player>(playerPrefab, "unit", body, "units", new List<GameUnit>(), "sounds", sounds, "carnyx", carnyx.transform,
            "soundParticles", playerPrefab.AddComponent<ParticleSystem>(), "deathSounds", Clip("Death", 1f), "source", playerPrefab.AddComponent<AudioSource>(), "maxHealth", 60f);

        unitPrefab = Host.Prefab("Soldier");
        Character(unitPrefab, 0.3f, 1f);
        Add<FootSoldier>(unitPrefab, "deathEffect", deathEffect, "sightWidth", 4f, "sightHeight", 2f, "sightInterval", 0.5f, "breakoffDistance", 8f,
            "layers", (LayerMask)256, "animator", unitPrefab.GetComponent<Animator>(), "swordHitEffect", hitEffect, "swordHitSounds", Clip("Sword", 0.3f),
            "deathEffects", Clip("Cry", 0.5f), "source", unitPrefab.AddComponent<AudioSource>(), "hitDamage", 20f);

        spawnerPrefab = Host.Prefab("UnitSpawner");
        Add<UnitController>(spawnerPrefab, "spawnDelay", 3f, "prefab", unitPrefab, "unitPool", 8, "startSpawn", 3);
    }

    /// <summary>A flat ground over water, two players facing each other and a capture structure between them.</summary>
    static void Level() {
        Loaded();
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, -10);
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -19, 10));

        Add<BoxCollider>(new GameObject("Ground"), "size", new Vector3(20, 2, 14));
        GameObject water = new GameObject("Water");
        water.AddComponent<PlanarReflection>();
        water.AddComponent<WaterBase>();
        GameObject tile = Child(water, "WaterTile", Vector3.zero);
        tile.AddComponent<MeshRenderer>();
        tile.AddComponent<WaterTile>();

        GameObject canvas = new GameObject("Canvas");
        GameObject breath = Child(canvas, "BreathBar", Vector3.zero, false);
        LungDisplay lungs = Add<LungDisplay>(breath, "bar", breath.AddComponent<Image>());
        GameObject health = Child(canvas, "HealthBar", Vector3.zero, false);
        HealthDisplay healthBar = Add<HealthDisplay>(health, "bar", health.AddComponent<Image>());
        winText = Child(Child(canvas, "WinPanel", new Vector3(640, -200, 0)), "WinText", Vector3.zero).AddComponent<Text>();

        GameObject controller = new GameObject("GameController");
        Add<GameController>(controller, "playerPrefab", playerPrefab, "unitPrefab", unitPrefab, "spawnPointPrefab", spawnerPrefab,
            "connection", controller.AddComponent<NetworkConnection>(), "isServer", true, "playerColors", new[] { Color.red, Color.blue },
            "playerUI", lungs, "playerHealth", healthBar, "playerWinText", winText,
            "playerSpawnPoints", new[] { Point("PlayerSpawn0", -6, 0, 90).transform, Point("PlayerSpawn1", 6, 0, -90).transform },
            "npcSpawnPoints", new[] { Point("NpcSpawn0", -9, 6).transform, Point("NpcSpawn1", 9, 6).transform },
            "npcSpawnPointsB", new[] { Point("NpcEnd0", -6, 3).transform, Point("NpcEnd1", 6, 3).transform },
            "npcSpawnPointsWaypoints", new[] { Point("NpcRally0", -3, 0).transform, Point("NpcRally1", 3, 0).transform });

        GameObject structure = Point("CaptureStructure", 0, -4);
        Add<AssignColor>(structure, "renderers", new[] { structure.AddComponent<MeshRenderer>() }, "materials", materials);
        Add<CaptureStructure>(structure, "layers", (LayerMask)256, "updatePulseTime", 1f,
            "GraphicsUpdateCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        Add<SpawnStructure>(structure, "spawnDelay", 4f, "prefab", unitPrefab, "unitPool", 6, "spawnPoint", Point("StructureSpawn", 0, -6.5f).transform,
            "endPoint", Point("StructureEnd", 0, -3.5f).transform, "rallyPoint", Point("StructureRally", 0, -2).transform);

        for (int i = 0; i < 2; i++) {
            GameObject building = Point("ColorBuilding" + i, i == 0 ? -8 : 8, -5);
            Add<AssignColor>(building, "renderers", new[] { building.AddComponent<MeshRenderer>() }, "materials", materials);
            Add<ColorDisplayBuilding>(building, "playerIndex", i);
        }
    }
}
