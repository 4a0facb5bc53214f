/*
 * Checks single rules of the game scripts by building exact cases: soldiers, pools, effects or
 * capture structures set up by hand or through private fields, then driven with the JobTests
 * helpers. Structure, Crowd and Idle build the capture cases: a structure moved to a fixed spot
 * with forced owner and ownership, surrounded by disabled soldiers that stand still but still
 * count for their owner. Each test starts its own game, so the state left by one test does not
 * reach the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;

/// <summary>The rules that the jobs rest on, each a different path through the scripts.</summary>
public class RuleTests {
    [Fact]
    public void BlowStartsOnlyWithFullBreathAndEndsOnReleaseOrEmptyBreath() {
        Level();
        CarnyxSounds sounds = Scenes.Get<CarnyxSounds>(P(0), "sounds");
        // The first blow starts at full breath, and releasing the key stops it.
        Run("press Push0", "wait 0.1");
        Assert.True(sounds.Playing);
        Run("release Push0", "wait 0.1");
        Assert.False(sounds.Playing);
        // Pressed again at once, the horn stays silent because breath has not refilled; after two
        // seconds of rest, Pull starts it.
        Run("press Push0", "wait 0.1");
        Assert.False(sounds.Playing);
        Run("release Push0", "wait 2", "press Pull0", "wait 0.1");
        Assert.True(sounds.Playing);
        // Holding the horn for five seconds empties the breath and ends the blow without a
        // release.
        Run("wait 5");
        Assert.False(sounds.Playing);
    }

    [Fact]
    public void ASoldierInTheHornsConeFollowsTheHornRatherThanItsTarget() {
        Level();
        Run("wait 2", "mouse 640 360");
        FootSoldier soldier = Units(0)[0].GetComponent<FootSoldier>();
        float before = soldier.transform.position.x;
        // A soldier with player 1 as its attack target still moves toward the pulling horn, more
        // than 0.3 along -x within half a second.
        Scenes.Set(soldier, "attackTarget", P(1).gameObject);
        Run("press Pull0", "wait 0.5");
        Assert.True(soldier.transform.position.x < before - 0.3f);
    }

    [Fact]
    public void DamageToExactlyZeroDoesNotKillAndBelowZeroKillsOnceAndAReusedSoldierIsWhole() {
        Level();
        Player player = P(0);
        int deaths = 0;
        player.PlayerDeathEvent += p => deaths++;
        // 60 points leave the player alive, and after 62 points in all it is switched off, with
        // the death event raised once.
        player.Damage(60);
        Assert.True(player.gameObject.activeSelf);
        player.Damage(1);
        player.Damage(1);
        Assert.False(player.gameObject.activeSelf);
        Assert.Equal(1, deaths);
        // A fixed pool of one hands out the same soldier again after it dies; 20 damage then
        // leaves it active, so its health was restored on reuse.
        PrefabPool pool = new PrefabPool(Scenes.unitPrefab, 1, false);
        Soldier soldier = pool.GetNext().GetComponent<Soldier>();
        soldier.Damage(100);
        Assert.Same(soldier.gameObject, pool.GetNext());
        soldier.Damage(20);
        Assert.True(soldier.gameObject.activeSelf);
    }

    [Fact]
    public void ASpawnerGoesOnWhenItsNewUnitIsKilledOnTheWay() {
        Level();
        Run("wait 1.5");
        // Killing the soldier on its way must not stall the spawner: four seconds later another
        // soldier is walking.
        Walking(0).Kill();
        Run("wait 4");
        Assert.NotNull(Walking(0));
    }

    [Fact]
    public void ASoldierThatLeaptOnceWalksToATargetThatMovesOutOfReach() {
        Level();
        FootSoldier soldier = Units(0)[0].GetComponent<FootSoldier>();
        // An idle unit of player 1 placed 5 units behind the soldier is its target; after half a
        // second the soldier has leapt, and the target is then moved 5 units along -x.
        GameObject mark = Idle(1, soldier.transform.position + new Vector3(0, 0, -5)).gameObject;
        Scenes.Set(soldier, "attackTarget", mark);
        Run("wait 0.5");
        Vector3 landed = soldier.transform.position;
        mark.transform.position = landed + new Vector3(-5, 0, 0);
        Run("wait 0.5");
        // The soldier must walk more than 0.5 toward the moved target.
        Assert.True(soldier.transform.position.x < landed.x - 0.5f);
    }

    [Fact]
    public void AFixedPoolInUseMakesTheSpawnerWaitWhileAFlexibleOneGrows() {
        Game.Start();
        // The spawner prefab's pool size is set before the level loads, so the level's spawners
        // each get three units.
        Scenes.Set(Scenes.spawnerPrefab.GetComponent<UnitController>(), "unitPool", 3);
        Run("press Space", "wait 0.1", "click Play", "wait 5");
        // After five seconds only three of player 0's soldiers are active, because the fixed pool
        // is used up.
        Assert.Equal(3, Host.FindAll<FootSoldier>().Count(s => s.gameObject.activeSelf && s.Owner == 0));
        PrefabPool flexible = new PrefabPool(Scenes.unitPrefab, 1, true);
        // A flexible pool of one grows on the second request, while a fixed one returns the same
        // object and reports itself depleted.
        Assert.NotSame(flexible.GetNext(), flexible.GetNext());
        PrefabPool fixedPool = new PrefabPool(Scenes.unitPrefab, 1, false);
        Assert.Same(fixedPool.GetNext(), fixedPool.GetNext());
        Assert.True(fixedPool.IsDepleted);
    }

    [Fact]
    public void ASoldierDropsATargetBeyondBreakoffDistance() {
        Level();
        GameObject go = new GameObject("Watcher") { layer = 8 };
        go.transform.position = Find("NpcRally0").position + new Vector3(0, 0, 2);
        go.AddComponent<CapsuleCollider>();
        go.AddComponent<GameUnit>().enabled = false;
        // A hand-built soldier of owner 1 sees only layer 8, since mask 256 is 1 << 8, the layer
        // of the soldier prefabs.
        Soldier soldier = Scenes.Add<Soldier>(go, "owner", 1, "sightWidth", 4f, "sightHeight", 2f, "sightInterval", 0.2f, "breakoffDistance", 6f, "layers", (LayerMask)256);
        // It stands 2 units from player 0's rally point, within its 4 by 2 sight, so player 0's
        // units become its target.
        Run("wait 0.1");
        Assert.Equal(0, Scenes.Get<GameObject>(soldier, "attackTarget").GetComponent<Soldier>().Owner);
        // Moved 7 further, it ends 9 units from the rally point and at least 8 from the units
        // there, past the 6-unit breakoff, so it drops its target.
        go.transform.position += new Vector3(0, 0, 7);
        Run("wait 0.3");
        Assert.Null(Scenes.Get<GameObject>(soldier, "attackTarget"));
    }

    /// <summary>
    /// Sets up one case: owner -1 stands for no owner and also clears fullOwnership; counts[i] idle
    /// units of player i are crowded onto the structure.
    /// </summary>
    static CaptureStructure Structure(int owner, float ownership, params int[] counts) {
        Level();
        CaptureStructure structure = Host.FindAll<CaptureStructure>().Single();
        structure.transform.position = new Vector3(0, 1, -6);
        Scenes.Set(structure, "owner", owner);
        Scenes.Set(structure, "neutralOwner", 0);
        Scenes.Set(structure, "ownership", ownership);
        Scenes.Set(structure, "fullOwnership", owner != -1);
        for (int player = 0; player < counts.Length; player++) {
            Crowd(structure, player, counts[player]);
        }
        return structure;
    }

    static void Crowd(CaptureStructure structure, int player, int count) {
        for (int i = 0; i < count; i++) {
            Idle(player, structure.transform.position);
        }
    }

    /// <summary>
    /// Disabling the FootSoldier keeps the unit still while it remains a unit of its owner.
    /// </summary>
    static FootSoldier Idle(int player, Vector3 position) {
        FootSoldier unit = Object.Instantiate(Scenes.unitPrefab).GetComponent<FootSoldier>();
        unit.enabled = false;
        unit.Owner = player;
        unit.transform.position = position;
        return unit;
    }

    [Fact]
    public void CaptureNeedsALeadOfMoreThanFourAndOwnershipPast100() {
        // A lead of 2 (5 against 3) changes nothing: ownership stays 100 for player 1.
        CaptureStructure structure = Structure(1, 100, 5, 3);
        Run("wait 2");
        Assert.Equal(100f, Scenes.Get<float>(structure, "ownership"));
        Assert.Equal(1, structure.Owner);

        // A single unit raises ownership from 90 to 100 within a second, but the owner changes
        // only a second later.
        structure = Structure(-1, 90, 1);
        Run("wait 1");
        Assert.Equal(100f, Scenes.Get<float>(structure, "ownership"));
        Assert.Equal(-1, structure.Owner);
        Run("wait 1");
        Assert.Equal(0, structure.Owner);

        structure = Structure(-1, 90, 1);
        Run("wait 1");
        // Adding 14 units of player 1 against 1 of player 0 gives a lead of 13, enough to take the
        // structure; player 1 shows blue.
        Crowd(structure, 1, 14);
        Run("wait 14");
        Assert.Equal(1, structure.Owner);
        Assert.Equal(Color.blue.ToString(), structure.VisualColor.ToString());

        // Five units of player 0 wear player 1's ownership of 15 down; after three seconds the
        // structure has no owner and takes materials[2].
        structure = Structure(1, 15, 5);
        Run("wait 1");
        Assert.Equal(1, structure.Owner);
        Run("wait 2");
        Assert.Equal(-1, structure.Owner);
        Assert.Same(Scenes.materials[2], structure.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void ASpawnStructureFindsItsOwnerAfterAnotherPlayerIsOut() {
        // The structure's SpawnStructure still resolves owner 1 to the right player after player 0
        // is killed.
        CaptureStructure structure = Structure(1, 100);
        P(0).Kill();
        Run("wait 0.1");
        Assert.Same(P(1), Scenes.Get<Player>(structure.GetComponent<SpawnStructure>(), "owner"));
    }

    [Fact]
    public void EffectsStayOnWithoutDelayStopOnDisableAndGrowTheirPool() {
        Level();
        EventParticles first = EffectPrefabs.Instance[Scenes.deathEffect].GetComponent<EventParticles>();
        EventParticles second = EffectPrefabs.Instance[Scenes.deathEffect].GetComponent<EventParticles>();
        // While the first effect is in use, the pool hands out a second, different object.
        Assert.NotSame(first, second);
        // A deactivate delay of zero keeps the effect playing and active for as long as nobody
        // disables it.
        Scenes.Set(first, "deactivateDelay", 0f);
        first.Play();
        Run("wait 2");
        Assert.True(first.IsPlaying && first.gameObject.activeSelf);
        // Disable turns emission off at once but leaves the object active until the half-second
        // delay has passed.
        first.Disable(0.5f);
        Assert.False(first.GetComponent<ParticleSystem>().enableEmission);
        Assert.True(first.gameObject.activeSelf);
        Run("wait 0.6");
        Assert.False(first.gameObject.activeSelf);
        // Once switched off, the effect is the next one handed out by the pool.
        Assert.Same(first.gameObject, EffectPrefabs.Instance[Scenes.deathEffect]);
    }
}
