/*
 * Drives the game through text commands (press, release, click, axis, mouse, wait) sent to
 * Game.Command, then checks scene objects found through Host.FindAll and private fields read by
 * name through Scenes.Get. Level boots the game and clicks through the splash and menu into the
 * first level, and most tests start from there. The small helpers resolve players by PlayerIndex,
 * their unit lists, named transforms and UI bars, and they throw through LINQ's First or Single
 * when nothing matches. Parallel test runs are switched off for the assembly, because every test
 * restarts and reads the same static host, scene manager and GameController.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job of the game, started as the example starts it and driven by typed input.</summary>
public class JobTests {
    /// <summary>
    /// Each command must report success; a false result fails the test with the command text itself
    /// as the message.
    /// </summary>
    internal static void Run(params string[] lines) {
        foreach (string line in lines) Assert.True(Game.Command(line), line);
    }

    /// <summary>
    /// Space leaves the splash scene and Play loads build index 2 (see J1 and J2); the short waits
    /// let each scene change take effect before the next input.
    /// </summary>
    internal static void Level() {
        Game.Start();
        Run("press Space", "wait 0.1", "release Space", "click Play", "wait 0.1");
    }

    /// <summary>
    /// FindAll also returns inactive objects (J7 finds a dead player this way), so this can give a
    /// player who is already out; First throws if no player has the index.
    /// </summary>
    internal static Player P(int index) {
        return Host.FindAll<Player>().First(p => p.PlayerIndex == index);
    }

    /// <summary>
    /// Reads the player's private "units" list, the soldiers already gathered at its rally point.
    /// </summary>
    internal static List<GameUnit> Units(int index) {
        return Scenes.Get<List<GameUnit>>(P(index), "units");
    }

    internal static Transform Find(string name) {
        return Host.FindAll<Transform>().First(t => t.name == name);
    }

    /// <summary>
    /// The one active soldier of this owner that is not yet in the owner's units list, which is a
    /// unit still on its way to the rally point; null if there is none, and SingleOrDefault throws
    /// if there are two.
    /// </summary>
    internal static FootSoldier Walking(int index) {
        return Host.FindAll<FootSoldier>().SingleOrDefault(s => s.gameObject.activeSelf && s.Owner == index && !Units(index).Contains(s.GetComponent<GameUnit>()));
    }

    /// <summary>
    /// Average throws on an empty list, so the player must still have units.
    /// </summary>
    static float AverageX(List<GameUnit> units) {
        return units.Average(u => u.transform.position.x);
    }

    /// <summary>
    /// A bar belongs to a player through its private "player" field.
    /// </summary>
    static T Bar<T>(int index) where T : Component {
        return Host.FindAll<T>().First(b => Scenes.Get<Player>(b, "player") == P(index));
    }

    [Fact]
    public void J1_AnyKeyLeavesTheSplashScreen() {
        Game.Start();
        Run("wait 0.5");
        // Half a second with no input keeps the splash scene (build index 0).
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Run("press Space", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void J2_MenuPlaysTheFirstLevelOrQuits() {
        Level();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Game.Start();
        // Restarting from the splash and clicking Quit only sets the host's quit flag.
        Run("press Space", "wait 0.1", "click Quit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void J3_OnePlayerSpawnerAndBarsPerSpawnPoint() {
        Level();
        // SpawnStructure is itself a UnitController, so it is filtered out to leave the players'
        // own spawners.
        List<UnitController> spawners = Host.FindAll<UnitController>().Where(s => !(s is SpawnStructure)).ToList();
        for (int i = 0; i < 2; i++) {
            Player player = P(i);
            Transform point = Find("PlayerSpawn" + i);
            Assert.Equal(point.position, player.transform.position);
            Assert.Equal(GameController.Instance.PlayerColors[i], player.playerColor);
            Assert.Same(Scenes.materials[i], player.GetComponent<MeshRenderer>().sharedMaterial);
            UnitController spawner = spawners.Single(s => Scenes.Get<Player>(s, "owner") == player);
            // The spawner stands one unit in front of its spawn point.
            Assert.Equal(point.position + point.forward, spawner.transform.position);
            Assert.Equal("NpcRally" + i, spawner.rallyPoint.name);
            LungDisplay breath = Bar<LungDisplay>(i);
            Assert.Equal("Canvas", breath.transform.parent.name);
            // The breath bar sits on the canvas, 40 pixels below the player's screen position.
            Assert.Equal(Camera.main.WorldToScreenPoint(player.transform.position) + Vector3.down * 40, breath.transform.position);
            Assert.True(Bar<HealthDisplay>(i).gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void J4_AxesWalkAndTurnTheCharacter() {
        Level();
        Vector3 start = P(0).transform.position;
        Run("axis Vertical0 1", "wait 1");
        // One second of full Vertical0 input must move player 0 more than 2 units along +z, and
        // forward.z above 0.9 means facing within about 26 degrees of +z.
        Assert.True(P(0).transform.position.z - start.z > 2);
        Assert.True(P(0).transform.forward.z > 0.9f);
        // The first second after the axis is released lets the character come to rest; in the
        // following second it may drift less than 0.2.
        Run("axis Vertical0 0", "wait 1");
        Vector3 stopped = P(0).transform.position;
        Run("wait 1");
        Assert.True(Vector3.Distance(stopped, P(0).transform.position) < 0.2f);
    }

    [Fact]
    public void J5_HornPushesAndPullsTheUnitsInItsCone() {
        Level();
        // The two seconds let breath refill, and the cursor at screen centre (640, 360) gives the
        // horn its aim.
        Run("wait 2", "mouse 640 360");
        float before = AverageX(Units(0));
        Run("press Push0", "wait 0.5");
        CarnyxSounds sounds = Scenes.Get<CarnyxSounds>(P(0), "sounds");
        Assert.True(sounds.Playing);
        Assert.True(sounds.GetComponent<Animator>().GetBool("Blowing"));
        Assert.True(Scenes.Get<ParticleSystem>(P(0), "soundParticles").isPlaying);
        // Precision 2 rounds both values to two decimals, so the breath fill must read 0.80 after
        // half a second of blowing.
        Assert.Equal(0.8f, Bar<LungDisplay>(0).GetComponent<Image>().fillAmount, 2);
        Run("release Push0", "wait 0.02");
        // Releasing Push leaves player 0's units more than 0.5 further along +x on average than
        // before the push.
        Assert.True(AverageX(Units(0)) > before + 0.5f);
        Assert.False(sounds.GetComponent<Animator>().GetBool("Blowing"));
        Assert.Equal(0.7f, Bar<LungDisplay>(0).GetComponent<Image>().fillAmount, 1);
        Run("wait 2");
        before = AverageX(Units(0));
        Run("press Pull0", "wait 1", "release Pull0");
        // A full second of pulling must draw the units back by more than one unit of x.
        Assert.True(AverageX(Units(0)) < before - 1);
    }

    [Fact]
    public void J6_UnitsSpawnAtOnceThenOneEverySpawnDelay() {
        Level();
        Vector3 rally = Find("NpcRally0").position;
        Assert.Equal(3, Units(0).Count);
        // 1.01 rather than 1 leaves room for float error at the rally radius.
        Assert.All(Units(0), u => Assert.True(Vector3.Distance(u.transform.position, rally) <= 1.01f));
        Assert.All(Units(0), u => Assert.Same(Scenes.materials[0], u.GetComponent<MeshRenderer>().sharedMaterial));
        Run("wait 1.5");
        FootSoldier walking = Walking(0);
        // After 1.5 s the fourth soldier is walking and is within about 3 units of its spawner's
        // NpcEnd0 point.
        Assert.True(Vector3.Distance(walking.transform.position, Find("NpcEnd0").position) <= 3.01f);
        Run("wait 3");
        // A scale of exactly one shows that its spawn punch tween has run out, since a punch ends
        // where it began.
        Assert.Equal(Vector3.one, walking.transform.localScale);
        Assert.Contains(walking.GetComponent<GameUnit>(), Units(0));
        Assert.True(Vector3.Distance(walking.transform.position, rally) <= 1);
    }

    [Fact]
    public void J7_SoldiersFightKillAndHurtThePlayer() {
        Level();
        // Player 0 pushes its units with the horn for 1.5 s while player 1 walks left into them
        // for 2 s; the six seconds after that leave time for the fight.
        Run("wait 2", "mouse 640 360", "press Push0", "wait 1.5", "release Push0", "axis Horizontal1 -1", "wait 2", "axis Horizontal1 0", "wait 6");
        Assert.Contains(Host.FindAll<EventParticles>(), e => e.name == "SwordHitEffect");
        Assert.Contains(Host.FindAll<EventParticles>(), e => e.name == "DeathEffect");
        // A killed soldier is switched off and keeps its health at zero or below.
        Assert.Contains(Host.FindAll<FootSoldier>(), s => !s.gameObject.activeSelf && Scenes.Get<float>(s, "health") <= 0);
        // Up to 30 further seconds are allowed until one player leaves GameController's player
        // list.
        for (int i = 0; i < 30 && GameController.Instance.Players.Count == 2; i++) Run("wait 1");
        Player dead = Host.FindAll<Player>().Single(p => !p.gameObject.activeSelf);
        // The bar's fill goes below zero once health has gone below zero.
        Assert.True(Bar<HealthDisplay>(dead.PlayerIndex).GetComponent<Image>().fillAmount < 0);
        Assert.DoesNotContain(dead, GameController.Instance.Players);
        Run("wait 1");
        Transform carnyx = Scenes.Get<Transform>(dead, "carnyx");
        // One second after the death, the horn is detached from the player and has come down to a
        // height of about 1.4.
        Assert.Null(carnyx.parent);
        Assert.Equal(1.4f, carnyx.position.y, 1);
    }

    [Fact]
    public void J8_AWalkOffTheEdgeFallsSplashesAndIsOut() {
        Level();
        // 2.5 s of walking right takes player 1 off the edge, below y 0, and starts a WaterSplash
        // effect.
        Run("axis Horizontal1 1", "wait 2.5");
        Assert.True(P(1).transform.position.y < 0);
        Assert.Contains(Host.FindAll<EventParticles>(), e => e.name.StartsWith("WaterSplash") && e.IsPlaying);
        Run("wait 1.5");
        // 1.5 s later the fallen player is switched off and only one player remains in the list.
        Assert.False(P(1).gameObject.activeSelf);
        Assert.Single(GameController.Instance.Players);
    }

    [Fact]
    public void J9_LastPlayerWinsThenANextLevelLoads() {
        Level();
        GameController first = GameController.Instance;
        // Player 1 walks off the edge as in J8, which leaves the player at index 0.
        Run("axis Horizontal1 1", "wait 4", "wait 2");
        // The text counts players from one, so the player at index 0 shows as "Player 1", in red,
        // the same colour J10 gives player 0.
        Assert.Equal("Player 1 wins!", Scenes.winText.text);
        Assert.Equal(Color.red, Scenes.winText.color);
        // The text's parent is centred on the 1280 by 720 screen.
        Assert.Equal(new Vector3(640, 360, 0), Scenes.winText.transform.parent.position);
        Run("wait 2.5");
        // Unity's bool conversion is false for a destroyed object, so the old GameController is
        // gone after the next level loads.
        Assert.False(first);
        // InRange includes both ends, so any of build indices 2, 3 or 4 is accepted as the next
        // level.
        Assert.InRange(SceneManager.GetActiveScene().buildIndex, 2, 4);
        Assert.Equal(2, GameController.Instance.Players.Count);
    }

    [Fact]
    public void J10_CapturedStructureSpawnsForItsOwner() {
        Level();
        // Player 0 walks right and slightly back for 2.2 s to reach the capture structure, then
        // stands there for 14 s while ownership builds.
        Run("axis Horizontal0 1", "axis Vertical0 -0.67", "wait 2.2", "axis Horizontal0 0", "axis Vertical0 0", "wait 14");
        CaptureStructure structure = Host.FindAll<CaptureStructure>().Single();
        Assert.Equal(0, structure.Owner);
        Assert.Same(Scenes.materials[0], structure.GetComponent<MeshRenderer>().sharedMaterial);
        // With precision 0, ownership must round to 100.
        Assert.Equal(100, structure.VisualOwnership, 0);
        // Colours are compared as strings, which rounds their components.
        Assert.Equal(Color.red.ToString(), structure.VisualColor.ToString());
        Run("wait 6");
        // Six seconds later the structure has spawned one of player 0's soldiers at its rally
        // point.
        Assert.Contains(Host.FindAll<FootSoldier>(), s => s.gameObject.activeSelf && s.Owner == 0 && Vector3.Distance(s.transform.position, Find("StructureRally").position) < 1);
    }

    [Fact]
    public void J11_ColourBuildingsShowTheirPlayer() {
        Level();
        // Each colour building's material is the one for its own playerIndex.
        foreach (ColorDisplayBuilding building in Host.FindAll<ColorDisplayBuilding>())
            Assert.Same(Scenes.materials[building.playerIndex], building.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void J12_EffectsComeFromPoolsPlayAndSwitchOff() {
        Level();
        GameObject blood = new GameObject("Blood");
        ParticleSystem system = blood.AddComponent<ParticleSystem>();
        // Assembles a BloodParticles component by hand on a new object, with its particle system
        // and splatter prefab set through their private fields.
        Scenes.Add<BloodParticles>(blood, "particleSystem", system, "splatterPrefab", Scenes.splatterEffect);
        system.RecordCollision(blood, new ParticleCollisionEvent { intersection = new Vector3(1, 1, 1), normal = Vector3.right });
        system.RecordCollision(blood, new ParticleCollisionEvent { intersection = new Vector3(2, 1, 1), normal = Vector3.right });
        // Two recorded collisions must give two playing splatters, at x 1 and x 2, each facing
        // along its collision normal.
        blood.SendMessage("OnParticleCollision", blood, SendMessageOptions.DontRequireReceiver);
        List<EventParticles> splatters = Host.FindAll<EventParticles>().Where(e => e.IsPlaying).ToList();
        Assert.Equal(new[] { 1f, 2f }, splatters.Select(s => s.transform.position.x).OrderBy(x => x));
        Assert.All(splatters, s => Assert.Equal(Vector3.right, s.transform.forward));
        // Emit(5) must leave exactly five live particles in the system.
        Scenes.Add<EmitParticles>(blood, "emitter", system).Emit(5);
        Assert.Equal(5, system.particleCount);
        // After 1.1 s every splatter has switched itself off.
        Run("wait 1.1");
        Assert.All(splatters, s => Assert.False(s.gameObject.activeSelf));
        // Asking the pool for another splatter hands out one of these two, which shows that
        // switched-off effects are reused.
        Assert.Contains(EffectPrefabs.Instance[Scenes.splatterEffect].GetComponent<EventParticles>(), splatters);
        Transform carnyx = Scenes.Get<Transform>(P(0), "carnyx");
        // A player's death drops the horn, and a SwordHitEffect plays on the ground at y 1
        // directly below it.
        P(0).Kill();
        Run("wait 1");
        Vector3 ground = new Vector3(carnyx.position.x, 1, carnyx.position.z);
        Assert.Contains(Host.FindAll<EventParticles>(), e => e.name.StartsWith("SwordHitEffect") && e.transform.position == ground);
    }

    [Fact]
    public void J13_MoveCommandMovesThePlayerAtThatIndex() {
        Level();
        // Index 1 selects GameController's second player.
        new UnitMoveCommand(1, new Vector3(2, 1, 3)).Execute(GameController.Instance);
        Assert.Equal(new Vector3(2, 1, 3), GameController.Instance.Players[1].transform.position);
        // UnitMoveCommand has to carry the Serializable attribute itself; inherit false ignores
        // any attribute on a base type.
        Assert.True(typeof(UnitMoveCommand).IsDefined(typeof(System.SerializableAttribute), false));
    }

    [Fact]
    public void J14_WaterTileHandsItselfAndTheCameraToTheRenderers() {
        Level();
        WaterTile tile = Host.FindAll<WaterTile>().Single();
        // The tile gives its own transform to its reflection and the main camera to its water
        // base.
        Assert.Same(tile.transform, tile.reflection.tile);
        Assert.Same(Camera.main, tile.waterBase.renderingCamera);
    }
}
