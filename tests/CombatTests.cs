/*
 * Exercises the player's FightningController and the damage sources (DamageArea, ExplosionDamage,
 * moving cars, MagicAttack with its MagicBall, FightingBehaviour) in a live scene built with the
 * Hero and Still helpers from NpcTests. Each test places characters at fixed points, drives time
 * with Run and then checks health values, enemy lists or animator parameters. The expected numbers
 * follow from the distances chosen in each test.
 */
using UnityEngine;
using Xunit;
using static CharacterFraction;
using static NpcTests;

// The player's FightningController and the damage sources.
public class CombatTests : SceneTest
{
    [Fact]
    public void FightingControllerListsEnemiesAndPicksTheNearest()
    {
        // The NPC at z = 0.7 stands within reach of the player's MakeUdar. That makes it the first
        // entry in Enemies even though its side is StandartNPC.
        var player = Hero(new Vector3(7f, 0f, 0f));
        var fc = player.GetComponent<FightningController>();
        var hit = Still(new Vector3(7f, 0f, 0.7f), StandartNPC);
        var far = Still(new Vector3(7f, 0f, -9f), Enemy);
        var near = Still(new Vector3(7f, 0f, 5f), Enemy);
        player.MakeUdar();
        Assert.Equal(hit.TPC, fc.CurrentEnemy);
        // Damage given with a source object adds that source to the player's enemy list. The list
        // keeps insertion order, which the next assertion relies on.
        foreach (var npc in new[] { far, near })
        {
            player.GetComponent<CharLife>().TakeDamage(5f, npc.gameObject, 1f);
        }
        Assert.Equal(new[] { hit.TPC, far.TPC, near.TPC }, fc.Enemies);
        // Killing `hit` must drop it from Enemies within 0.1 s. CurrentEnemy then moves to `near`
        // (5 m) rather than `far` (9 m).
        hit.GetComponent<CharLife>().TakeDamage(1000f);
        Run(0.1f);
        Assert.DoesNotContain(hit.TPC, fc.Enemies);
        Assert.Equal(near.TPC, fc.CurrentEnemy);
        // Once `far` is 40 m away it leaves the list, so the drop-out range lies between 9 m and
        // 40 m.
        far.transform.position = new Vector3(7f, 0f, -40f);
        Run(0.1f);
        Assert.Equal(new[] { near.TPC }, fc.Enemies);
        // With the last enemy out of range, no current enemy is left.
        near.transform.position = new Vector3(7f, 0f, 40f);
        Run(0.1f);
        Assert.Null(fc.CurrentEnemy);
    }

    // Only the MaxActiveEnemies nearest enemies are active; a character not in the list is never held back.
    [Fact]
    public void IsActiveEnemyKeepsTheNearestMaxActiveEnemies()
    {
        var fc = Hero(new Vector3(7f, 0f, 0f)).GetComponent<FightningController>();
        // With the limit set to 2, only the two nearest listed enemies count as active.
        CityScene.Serialized(fc, "_maxActiveEnemies", 2f);
        var npcs = new AICharacter[4];
        // Enemies are placed at z = 2 + 2i, so the nearest is i = 0 at 2 m and the farthest is i =
        // 3 at 8 m. They are added to the list out of order (1, 0, 2), which shows that activity
        // depends on distance and not on insertion order. i = 3 is never added.
        foreach (int i in new[] { 3, 1, 0, 2 })
        {
            npcs[i] = Still(new Vector3(7f, 0f, 2f + 2f * i), Enemy);
            if (i < 3)
            {
                fc.AddEnemy(npcs[i].TPC);
            }
        }
        // i = 0 and i = 1 are the two nearest and are active. i = 2 at 6 m is listed but beyond
        // the limit. i = 3 is not listed and is still reported active.
        Assert.Equal(new[] { true, true, false, true }, System.Array.ConvertAll(npcs, n => fc.IsActiveEnemy(n.TPC)));
    }

    [Fact]
    public void DamageAreaHurtsByDamagePerSecond()
    {
        CityScene.Ground();
        var area = new GameObject("Fire");
        area.transform.position = new Vector3(7f, 0f, 0f);
        // The trigger is put on the Ignore Raycast layer.
        area.layer = LayerMask.NameToLayer("Ignore Raycast");
        var box = area.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box is 3 m wide, so it covers x 5.5 to 8.5 and z -1.5 to 1.5. The NPC at z = 6 is
        // outside it.
        box.size = new Vector3(3f, 2f, 3f);
        area.AddComponent<DamageArea>().damage = 10f;
        var inside = Still(new Vector3(7f, 0f, 0f), StandartNPC).GetComponent<CharLife>();
        var outside = Still(new Vector3(7f, 0f, 6f), StandartNPC).GetComponent<CharLife>();
        Run(1f);
        // At 10 per second for 1 s, the NPC inside goes from 100 to 90. The 0.3 tolerance absorbs
        // frame timing.
        Assert.Equal(90f, inside.CurrentHealth, 0.3f);
        Assert.Equal(100f, outside.CurrentHealth);
    }

    // Characters lose damage / distance, cars 4 * damage / distance, within the range, once however many colliders they have.
    [Fact]
    public void ExplosionHurtsByDistance()
    {
        CityScene.Ground();
        // This NPC stands 2 m from the blast at (0, 0, 3), so it loses 40 / 2 = 20 and drops to
        // 80.
        var npc = Still(new Vector3(2f, 0f, 3f), StandartNPC).GetComponent<CharLife>();
        // It stands 7 m away, beyond the 6 m range, so it is untouched.
        var away = Still(new Vector3(-7f, 0f, 3f), StandartNPC).GetComponent<CharLife>();
        // The car is 4 m from the blast, so it loses 4 * 40 / 4 = 40 and drops to 960.
        var car = CityScene.Car(new Vector3(0f, 0f, 7f)).GetComponent<CarLife>();
        // An extra child collider gives the car two colliders in range. The 960 expectation shows
        // the car is still hurt only once.
        new GameObject("Bumper", typeof(BoxCollider)).transform.SetParent(car.transform, false);
        var prefab = EngineHost.Prefab(new GameObject("Explosion")).AddComponent<ExplosionDamage>();
        prefab.explosionRange = 6f;
        prefab.explosionDamage = 40f;
        // Damage is applied by the time Instantiate returns; no Run call comes before the
        // assertions.
        Object.Instantiate(prefab, new Vector3(0f, 0f, 3f), Quaternion.identity);
        Assert.Equal(80f, npc.CurrentHealth, 0.01f);
        Assert.Equal(960f, car.CurrentHealth, 0.01f);
        Assert.Equal(100f, away.CurrentHealth);
    }

    // A character running into a parked car is not hurt: only a moving car hits.
    [Fact]
    public void RunningIntoAParkedCarDoesNotHurt()
    {
        var player = Hero(new Vector3(7f, 0f, 0f));
        CityScene.Car(new Vector3(7f, 0f, 4f));
        // A vertical axis of 1 makes the player walk forward into the parked car 4 m ahead for 1.5
        // s.
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Run(1.5f);
        Assert.Equal(100f, player.GetComponent<CharLife>().CurrentHealth);
    }

    // A fireball is made at the casting hand, thrown at the target and hurts it (a shield in the arm lets 0.3 pass);
    // thrown at a target without CharLife (a car) it flies straight ahead, free of the hand, and hurts whoever stands there.
    [Theory]
    [InlineData(false, true, 90f)]
    [InlineData(true, true, 97f)]
    [InlineData(false, false, 90f)]
    public void MagicBallIsCastFromTheHandAndHurts(bool shield, bool targetHasLife, float health)
    {
        CityScene.Ground();
        // The ball prefab needs a disabled "Blast" child, a trigger sphere and a MagicBall
        // component. Its private fields are filled through Serialized. The test later checks that
        // the Blast child has been turned on.
        var ball = EngineHost.Prefab(new GameObject("MagicBall"));
        var blast = new GameObject("Blast");
        blast.transform.SetParent(ball.transform, false);
        blast.SetActive(false);
        ball.AddComponent<SphereCollider>().isTrigger = true;
        var magicBall = ball.AddComponent<MagicBall>();
        CityScene.Serialized(magicBall, "goExplosion", blast);
        CityScene.Serialized(magicBall, "gosSheres", new GameObject[0]);
        var magic = EngineHost.Prefab(new GameObject("fireBall1")).AddComponent<MagicAttack>();
        magic.weaponID = Weapon.WeaponID.fireBall1;
        magic.maxWeaponAmmo = 5;
        magic.leftHand = HumanBodyBones.LeftHand;
        magic.rightHand = HumanBodyBones.RightHand;
        magic.prefabBall = ball;
        // There is a single cast animation, for the right hand. This is why the ball is expected
        // at the RightHand bone.
        var cast = new MagicAttack.DataAniamtion { nameAnimation = "CastRight", typeAnimation = MagicAttack.TypeAnimation.RIGHT_HAND };
        CityScene.Serialized(magic, "_dataAniamtions", new[] { cast });
        var victim = Still(new Vector3(7f, 0f, 5f), StandartNPC);
        if (shield)
        {
            new GameObject("Shield", typeof(ShieldController)).transform.SetParent(victim.transform);
            // Per the test's header comment, the shield lets 0.3 of the damage pass: 10 * 0.3 = 3,
            // so the victim ends at 97 instead of 90.
            victim.GetComponentInChildren<ShieldController>().TakeShied(true);
        }
        var mage = Still(new Vector3(7f, 0f, 0f), Enemy, magic);
        mage.Attack(victim.transform);
        Run(0.1f);
        Assert.IsType<MagicAttack>(mage.TPC.currentWeapon);
        var animator = mage.GetComponent<Animator>();
        // The cast state is forced on animator layer 2. The animation event that creates the ball
        // is then sent by hand.
        animator.Play("CastRight", 2);
        mage.SendMessage("OnCreateMagicBall");
        var made = Object.FindObjectOfType<MagicBall>();
        Assert.Equal(animator.GetBoneTransform(HumanBodyBones.RightHand).position, made.transform.position);
        Run(0.2f);
        if (targetHasLife)
        {
            // The normal path throws at the current attack target.
            mage.SendMessage("OnThrowMagicBall");
        }
        else
        {
            ((MagicAttack)mage.TPC.currentWeapon).OnThrowMagicBall(null);
        }
        var life = victim.GetComponent<CharLife>();
        // The loop waits up to 40 * 0.1 = 4 s for the first damage.
        for (int i = 0; i < 40 && life.CurrentHealth == 100f; i++)
        {
            Run(0.1f);
        }
        Assert.Equal(health, life.CurrentHealth, 0.01f);
        Assert.True(made.transform.Find("Blast").gameObject.activeSelf);
        // The ball must have moved more than 1 m from the hand, which shows it was released and
        // not left attached to the hand.
        Assert.True(Vector3.Distance(animator.GetBoneTransform(HumanBodyBones.RightHand).position, made.transform.position) > 1f);
    }

    [Fact]
    public void FightingBehaviourCyclesTheAttackIndex()
    {
        var animator = new GameObject("Fighter").AddComponent<Animator>();
        var state = ScriptableObject.CreateInstance<FightingBehaviour>();
        // With 3 animations, each state exit moves AttackIndex forward. The values seen are 1, 2,
        // 0, 1, so the index wraps at the count.
        CityScene.Serialized(state, "animationsCount", 3);
        var seen = new float[4];
        for (int i = 0; i < seen.Length; i++)
        {
            state.OnStateExit(animator, default, 0);
            seen[i] = animator.GetFloat("AttackIndex");
        }
        Assert.Equal(new[] { 1f, 2f, 0f, 1f }, seen);
    }
}
