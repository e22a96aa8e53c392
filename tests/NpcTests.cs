/*
 * Tests the NPC AI run by AICharacter: sidewalk walking, reacting to damage by the fear and
 * respect values in FractionMap, allies, weapon choice, the melee limit set by MaxActiveEnemies,
 * escaping, following, the pointsEscape route and criminal behaviour. The internal Hero and Still
 * helpers are also used by CombatTests through a static import. Each test places characters on the
 * ground built by CityScene, sets relations or targets, drives time with Run and checks the NPC's
 * state, target, speed or animator triggers.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;
using static CharacterFraction;
using W = Weapon.WeaponID;

// The NPC AI states driven by AICharacter and its behaviours.
public class NpcTests : SceneTest
{
    /// <summary>
    /// Builds the ground, the player at `at` and a main camera bound to the player's Rigidbody.
    /// </summary>
    internal static GTAThirdPersonCharacter Hero(Vector3 at)
    {
        CityScene.Ground();
        var player = CityScene.Player(at);
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        return player;
    }

    /// <summary>
    /// The NPC is given one 0.02 s step to start up, then stopped with a zero follow point so it
    /// stays where it was placed.
    /// </summary>
    internal static AICharacter Still(Vector3 at, CharacterFraction side, params Weapon[] weapons)
    {
        var npc = CityScene.Npc(at, side, weapons);
        Run(0.02f);
        npc.Stop();
        npc.FollowPoint = Vector3.zero;
        return npc;
    }

    static void Relation(CharacterFraction a, CharacterFraction b, float fear, float respect = 0f)
    {
        // Sets how side `a` regards side `b`. The tests read negative fear as being afraid and
        // positive fear as willing to help or attack.
        FractionMap.Instance.SetRelation(a, b, new CharacterRelation { fear = fear, respect = respect });
    }

    [Fact]
    public void NpcWalksToSidewalkWaypoints()
    {
        CityScene.Ground();
        var npc = CityScene.Npc(new Vector3(7f, 0f, 0f), StandartNPC);
        Run(0.1f);
        Vector3 point = npc.FollowPoint, start = npc.transform.position;
        Run(2f);
        Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
        // The first waypoint lies in the sidewalk band, between the road's half width and that
        // plus the sidewalk width from the centre line.
        Assert.InRange(Mathf.Abs(point.x), CityScene.RoadHalfWidth, CityScene.RoadHalfWidth + CityScene.SidewalkWidth);
        // In 2 s the NPC is expected to get more than 3 m closer to its point.
        Assert.True(Vector3.Distance(start, point) - Vector3.Distance(npc.transform.position, point) > 3f);
        // A point 0.5 m ahead counts as reached at once. After 0.1 s a new point more than 1 m
        // away must have been chosen.
        npc.FollowPoint = npc.transform.position + npc.transform.forward * 0.5f;
        Run(0.1f);
        Assert.True(Vector3.Distance(npc.transform.position, npc.FollowPoint) > 1f);
    }

    // The victim flees when it fears the attacker (fear < 0); a bystander of its side helps only when fear > 0.
    [Theory]
    [InlineData(-1f, AICharacterState.Escape, AICharacterState.Escape)]
    [InlineData(0f, AICharacterState.Attack, AICharacterState.Escape)]
    [InlineData(1f, AICharacterState.Attack, AICharacterState.Attack)]
    public void DamagedNpcAttacksOrEscapesByRelation(float fear, AICharacterState victimState, AICharacterState bystanderState)
    {
        var player = Hero(new Vector3(7f, 0f, 0f));
        // With fear -1, both the victim and the bystander escape. With 0, the victim fights back
        // and the bystander escapes. With 1, both attack. In all cases the bystander's
        // AttackTarget is the player.
        Relation(StandartNPC, Player, fear);
        // The victim stands 0.7 m in front of the player, within reach of MakeUdar.
        var victim = Still(new Vector3(7f, 0f, 0.7f), StandartNPC);
        var bystander = Still(new Vector3(8f, 0f, 6f), StandartNPC);
        player.MakeUdar();
        Assert.Equal(victimState, victim.CurrentState);
        Assert.Equal(bystanderState, bystander.CurrentState);
        Assert.Equal(player.transform, bystander.AttackTarget);
    }

    // A third side takes the part of the side it respects more, if it is not afraid of the other.
    [Theory]
    [InlineData(1f, 0f, 1f, 2f, "source")]
    [InlineData(1f, 2f, 1f, 0f, "victim")]
    [InlineData(0f, 0f, 1f, 2f, "none")]
    public void BystanderOfThirdSideTakesSides(float sourceFear, float sourceRespect, float victimFear, float victimRespect, string attacked)
    {
        CityScene.Ground();
        // The police side's view of both sides decides whom the cop attacks. Fear 1 toward both
        // sides, with respect 2 for the victim, makes it attack the source. Respect 2 for the
        // source makes it attack the victim. Fear 0 toward the source makes it stay out.
        Relation(Police, Enemy, sourceFear, sourceRespect);
        Relation(Police, StandartNPC, victimFear, victimRespect);
        var source = Still(new Vector3(7f, 0f, 0f), Enemy);
        var victim = Still(new Vector3(7f, 0f, 1f), StandartNPC);
        var cop = Still(new Vector3(-7f, 0f, 0f), Police);
        victim.GetComponent<CharLife>().TakeDamage(5f, source.gameObject, 1f);
        Assert.Equal(attacked == "source" ? source.transform : attacked == "victim" ? victim.transform : null, cop.AttackTarget);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AllyFollowsAndHelpsThePlayer(bool playerIsVictim)
    {
        var player = Hero(new Vector3(7f, 0f, 0f));
        var prefab = CityScene.NpcPrefab(StandartNPC);
        // Ally and its private helping flag are put on the prefab before it is instantiated, so
        // the copy starts with them already set.
        CityScene.Serialized(prefab.AddComponent<Ally>(), "_isHelpingAttack", true);
        var ally = Object.Instantiate(prefab, new Vector3(-7f, 0f, 0f), Quaternion.identity).GetComponent<AICharacter>();
        var other = Still(new Vector3(7f, 0f, 10f), Enemy);
        Run(1f);
        Assert.Equal(player.transform, ally.FollowTarget);
        Assert.True(ally.transform.position.x > -6f);
        // In both cases the ally must attack `other`, whether the player is the victim or the
        // attacker.
        var (victim, source) = playerIsVictim ? (player.gameObject, other.gameObject) : (other.gameObject, player.gameObject);
        victim.GetComponent<CharLife>().TakeDamage(5f, source, 1f);
        Run(0.1f);
        Assert.Equal(AICharacterState.Attack, ally.CurrentState);
        Assert.Equal(other.transform, ally.AttackTarget);
    }

    // A driverless car runs a passer-by down while an Ally is about: the Ally has no one to attack, the victim dies.
    [Fact]
    public void CarRunsDownAPasserByBesideAnAlly()
    {
        Hero(new Vector3(7f, 0f, 0f));
        var prefab = CityScene.NpcPrefab(StandartNPC);
        CityScene.Serialized(prefab.AddComponent<Ally>(), "_isHelpingAttack", true);
        var ally = Object.Instantiate(prefab, new Vector3(-7f, 0f, 0f), Quaternion.identity).GetComponent<AICharacter>();
        var victim = Still(new Vector3(3f, 0f, 9f), StandartNPC);
        // At 20 health, the car's hit is expected to kill the victim.
        victim.GetComponent<CharLife>().currentHealth = 20f;
        // The car starts 3.5 m from the victim and moves toward it at 9 m/s along z.
        CityScene.Car(new Vector3(3f, 0f, 5.5f)).GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 9f);
        Run(2f);
        Assert.Equal(0f, victim.GetComponent<CharLife>().CurrentHealth);
        Assert.False(victim.enabled);
        // The ally has no attacker to go after, so it stays in Follow.
        Assert.Equal(AICharacterState.Follow, ally.CurrentState);
    }

    [Fact]
    public void NpcShootsThePlayerAndReturnsWhenHeDies()
    {
        var player = Hero(new Vector3(7f, 0f, 0f));
        var npc = CityScene.Npc(new Vector3(7f, 0f, 10f), StandartNPC, CityScene.WeaponPrefab(W.knife), CityScene.WeaponPrefab(W.pistol));
        Run(0.1f);
        npc.Attack(player.transform);
        var life = player.GetComponent<CharLife>();
        // The loop waits up to 10 s for the first hit on the player.
        for (int i = 0; i < 100 && life.CurrentHealth == 100f; i++)
        {
            Run(0.1f);
        }
        // Of a knife and a pistol, the pistol is chosen for the ranged attack. Firing spends ammo,
        // and the NPC joins the player's Enemies.
        Assert.Equal(W.pistol, npc.TPC.currentWeapon.weaponID);
        Assert.True(npc.TPC.currentWeapon.WeaponAmmo < 12);
        Assert.True(life.CurrentHealth < 100f);
        Assert.Contains(npc.TPC, player.GetComponent<FightningController>().Enemies);
        life.TakeDamage(1000f);
        // After the target dies, within 1.2 s the NPC is back in Neutral and has put its weapon
        // away (noWeapon).
        Run(1.2f);
        Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
        Assert.Equal(W.noWeapon, npc.TPC.currentWeapon.weaponID);
    }

    // Guns by rank while they have bullets, else the best melee weapon.
    [Theory]
    [InlineData(W.pistol, W.automatic, 60, W.automatic)]
    [InlineData(W.pistol, W.knife, 0, W.knife)]
    public void AttackerTakesBestWeapon(W a, W b, int bullets, W expected)
    {
        CityScene.Ground();
        var target = Still(new Vector3(-7f, 0f, 40f), StandartNPC);
        var npc = Still(new Vector3(7f, 0f, 0f), Enemy, CityScene.WeaponPrefab(a), CityScene.WeaponPrefab(b));
        // The bullets slot for weapon `a` is indexed by its WeaponID. 60 bullets for the pistol
        // still lose to the automatic. 0 bullets for the pistol make the knife the choice.
        npc.GetComponent<Inventory>().bullets[(int)a] = bullets;
        npc.Attack(target.transform);
        Run(0.1f);
        Assert.Equal(expected, npc.TPC.currentWeapon.weaponID);
    }

    // Of two melee attackers next to the player only the nearer (MaxActiveEnemies = 1) strikes; the other waits.
    [Fact]
    public void OnlyActiveEnemiesStrikeThePlayer()
    {
        var player = Hero(new Vector3(7f, 0f, 0f));
        CityScene.Serialized(player.GetComponent<FightningController>(), "_maxActiveEnemies", 1f);
        var near = Still(new Vector3(7f, 0f, 0.9f), Enemy, CityScene.WeaponPrefab(W.knife));
        // `far` is sqrt(0.8² + 0.6²) = 1 m from the player, and `near` is 0.9 m.
        var far = Still(new Vector3(7.8f, 0f, -0.6f), Enemy, CityScene.WeaponPrefab(W.knife));
        near.Attack(player.transform);
        far.Attack(player.transform);
        Run(0.1f);
        // The active attacker moves at 0.2 with SwitchToFight off. The one beyond the limit stands
        // still (speed 0) with SwitchToFight on.
        Assert.Equal(0.2f, near.CurrentSpeed);
        Assert.False(near.GetComponent<Animator>().GetBool("SwitchToFight"));
        Assert.Equal(0f, far.CurrentSpeed);
        Assert.True(far.GetComponent<Animator>().GetBool("SwitchToFight"));
    }

    // Close in (< 0.9 m) without a melee weapon: a kick when facing the target, else a step aside or back.
    [Theory]
    [InlineData(0.05f, 0.8f, true)]
    [InlineData(0.8f, 0.05f, false)]
    public void UnarmedAttackerKicksWhenFacingElseSteps(float x, float z, bool kick)
    {
        CityScene.Ground();
        // The first case puts the target almost straight along z from the attacker. The second
        // puts it almost straight along x, both about 0.8 m away.
        var target = Still(new Vector3(7f + x, 0f, z), StandartNPC);
        var npc = Still(new Vector3(7f, 0f, 0f), Enemy);
        npc.Attack(target.transform);
        Run(0.1f);
        var a = npc.GetComponent<Animator>();
        Assert.Equal(kick, a.IsTriggerSet("KickingLeftLeg") || a.IsTriggerSet("KickingRightLeg"));
        Assert.Equal(!kick, a.IsTriggerSet("Backward") || a.IsTriggerSet("StepLeft") || a.IsTriggerSet("StepRight"));
    }

    [Fact]
    public void NpcEscapesBeyondEscapeDistanceThenWalksAgain()
    {
        CityScene.Ground();
        var threat = Still(new Vector3(-7f, 0f, 0f), Enemy);
        var npc = CityScene.Npc(new Vector3(7f, 0f, 0f), StandartNPC);
        // The NPC starts 14 m from the threat. It runs at runSpeed until the gap reaches 18 m
        // (checked to 18.2 m), then walks again in Neutral.
        npc.escapeDistance = 18f;
        Run(0.1f);
        npc.Escape(threat.transform);
        Run(0.5f);
        Assert.Equal(AICharacterState.Escape, npc.CurrentState);
        Assert.Equal(npc.runSpeed, npc.CurrentSpeed);
        Assert.NotEqual(Vector3.zero, npc.FollowPoint);
        // The loop allows up to 500 * 0.02 = 10 s of escape.
        for (int i = 0; i < 500 && npc.CurrentState == AICharacterState.Escape; i++)
        {
            Run(0.02f);
        }
        Assert.InRange(Vector3.Distance(npc.transform.position, threat.transform.position), 18f, 18.2f);
        Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
        Assert.Equal(npc.walkSpeed, npc.CurrentSpeed);
    }

    [Fact]
    public void NpcRunsThePointsEscapeInTurn()
    {
        CityScene.Ground();
        // The route parent stands at z = 2 and its child "far" at z = 10. The NPC runs first to
        // the child and then back to the parent point, at runSpeed.
        var points = new GameObject("pointsEscape").transform;
        points.position = new Vector3(7f, 0f, 2f);
        var far = new GameObject("far").transform;
        far.SetParent(points);
        far.position = new Vector3(7f, 0f, 12f);
        var npc = CityScene.Npc(new Vector3(7f, 0f, 0f), StandartNPC);
        Run(0.1f);
        npc.ChangeState(AICharacterState.RunnigMansWayPoints);
        Run(2f);
        Assert.Equal(far.position, npc.FollowPoint);
        Run(1f);
        Assert.Equal(points.position, npc.FollowPoint);
        Assert.Equal(npc.runSpeed, npc.CurrentSpeed);
    }

    [Fact]
    public void NpcFollowsItsTargetOrAPointUntilItIsGone()
    {
        CityScene.Ground();
        var leader = CityScene.Npc(new Vector3(7f, 0f, 0f), StandartNPC);
        var npc = CityScene.Npc(new Vector3(-7f, 0f, 0f), StandartNPC);
        Run(0.1f);
        npc.Follow(leader.transform);
        Run(2f);
        Assert.Equal(AICharacterState.Follow, npc.CurrentState);
        Assert.True(Vector3.Distance(leader.transform.position, npc.FollowPoint) < 0.1f);
        Assert.True(npc.transform.position.x > -6f);
        var point = new Vector3(-7f, 0f, -20f);
        // Following a plain point replaces the transform target.
        npc.Follow(point);
        Run(1f);
        Assert.Equal(point, npc.FollowPoint);
        npc.Follow(leader.transform);
        // When the followed object is destroyed, the NPC drops back to Neutral.
        Object.Destroy(leader.gameObject);
        Run(0.1f);
        Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
    }

    // Every 10 s a criminal either takes an empty car nearby or attacks the nearest StandartNPC.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CriminalTakesACarOrAttacksTheNearestNpc(bool car)
    {
        // The player is placed far from the action.
        Hero(new Vector3(-60f, 0f, -60f));
        var seats = car ? CityScene.Car(new Vector3(2.5f, 0f, 5f)).GetComponent<CarSeatsSystem>() : null;
        var cop = Still(new Vector3(7f, 0f, 1f), Police);
        var npcs = car ? new AICharacter[0] : new[] { Still(new Vector3(7f, 0f, 5f), StandartNPC), Still(new Vector3(-7f, 0f, -5f), StandartNPC) };
        var criminal = CityScene.Npc(new Vector3(7f, 0f, 0f), Enemy);
        // The loop waits up to 60 s of 0.1 s steps, until the criminal leaves Neutral or sits in a
        // car.
        for (int i = 0; i < 600 && criminal.CurrentState == AICharacterState.Neutral && criminal.TPC.SitInCarController == null; i++)
        {
            Run(0.1f);
        }
        if (car)
        {
            Assert.Equal(seats, criminal.TPC.SitInCarController.CurrentCar);
            return;
        }
        var pos = criminal.transform.position;
        // The expected target is whichever of the two NPCs is closer to the criminal's position at
        // that moment. Once attacking, the criminal's map marker turns red.
        var nearest = Vector3.Distance(pos, npcs[0].transform.position) < Vector3.Distance(pos, npcs[1].transform.position) ? npcs[0] : npcs[1];
        Assert.Equal(nearest.transform, criminal.AttackTarget);
        Assert.Equal(Color.red, criminal.GetComponent<IndicateObjOnMap>().Color);
    }
}
