/*
 * Plays the player rig through whole scenes and checks what the virtual stick, buttons, keys and
 * messages lead to: movement and attacks through the Animator, stamina, weapon cycling and ammo
 * banking, melee and shield hits, the ragdoll, the camera's follow, orbit, pitch and battle
 * distance, the aim HUD, falling and wall climbing. Each test builds its scene through the Player
 * and Npc helpers, advances time with Run and then reads component state. The tests share one
 * static, TargetImage's aim flag, which the constructor and Dispose clear around every test.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// The player on foot, the shield, the camera and the aiming HUD, driven by the virtual controls.
public class PlayerTests : SceneTest, IDisposable
{
    // TargetImage keeps aim mode in a static (it outlives scenes, as in Unity): every test starts and ends with it off.
    public PlayerTests() => Dispose();
    /// <summary>
    /// xUnit builds a new instance for every test and calls Dispose after it, so the field is reset
    /// by reflection both before and after each test.
    /// </summary>
    public void Dispose() => typeof(TargetImage).GetField("_isAimModeOn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

    /// <summary>
    /// Builds the ground, a player at (7,0,0) holding the given weapon prefabs, and a main camera
    /// that follows the player's Rigidbody, in that order.
    /// </summary>
    static GTAThirdPersonCharacter Player(params Weapon[] weapons)
    {
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(7f, 0f, 0f), weapons);
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        return player;
    }

    // A passer-by standing still (its AI off) on the player's line, z metres ahead (behind if negative).
    static CharLife Npc(float z)
    {
        // CityScene.Npc hands back the component that is disabled here; the CharLife on the same
        // object is returned so tests can read and change health.
        var npc = CityScene.Npc(new Vector3(7f, 0f, z), CharacterFraction.StandartNPC);
        npc.enabled = false;
        return npc.GetComponent<CharLife>();
    }

    /// <summary>
    /// Holds the virtual button for 0.1 s and then releases it for another 0.1 s, so the down and
    /// the up edges each land in their own frames before the next assertion.
    /// </summary>
    static void Press(string button)
    {
        CrossPlatformInputManager.SetButtonDown(button);
        Run(0.1f);
        CrossPlatformInputManager.SetButtonUp(button);
        Run(0.1f);
    }

    /// <summary>
    /// There is no Run after the key is released, so the release is only seen during the caller's
    /// next Run.
    /// </summary>
    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Run(0.1f);
        Input.SetKey(key, false);
    }


    /// <summary>
    /// Straight-line distance between the two transforms in metres, used for the camera's follow
    /// and battle distances.
    /// </summary>
    static float Distance(Component a, Component b) => (a.transform.position - b.transform.position).magnitude;

    [Fact]
    public void StickRunsThePlayerThroughTheAnimatorAndFire1Attacks()
    {
        var player = Player();
        var animator = player.GetComponent<Animator>();
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Run(1f);
        // One second of full stick is enough for the Forward parameter to pass 0.9 and for the
        // player to cover more than 2.5 m along +z.
        Assert.True(animator.GetFloat("Forward") > 0.9f);
        Assert.True(player.transform.position.z > 2.5f, player.transform.position.ToString());

        // Attack has to follow the button: it must be set while Fire1 is held and cleared within
        // 0.1 s of its release.
        CrossPlatformInputManager.SetButtonDown("Fire1");
        Run(0.1f);
        Assert.True(animator.GetBool("Attack"));
        CrossPlatformInputManager.SetButtonUp("Fire1");
        Run(0.1f);
        Assert.False(animator.GetBool("Attack"));
    }

    [Fact]
    public void StaminaRecoversStandingIsHeldRunningSpentByBlowsAndExhaustionFells()
    {
        var player = Player();
        player.staminaParam = 0.5f;
        Run(1f);
        // Standing still for 1 s raises stamina from 0.5 to 0.51, which is 0.01 per second; three
        // decimals of precision.
        Assert.Equal(0.51f, player.staminaParam, 3);
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Run(1f);
        // A further second of running leaves it at 0.51, so running holds stamina without
        // regaining or spending it.
        Assert.Equal(0.51f, player.staminaParam, 3);
        // SendMessage calls MakeUdar at once, so the blow's cost is visible straight away: 0.51 −
        // 0.485 = 0.025.
        player.SendMessage("MakeUdar");
        Assert.Equal(0.485f, player.staminaParam, 3);

        player.staminaParam = 0f;
        Run(0.1f);
        // Stamina at zero has to ragdoll the player within 0.1 s.
        Assert.True(player.GetComponent<RagdollHelper>().ragdolled);
    }

    [Fact]
    public void NextWeaponCyclesTheOwnedWeaponsAndBanksTheAmmo()
    {
        var player = Player(CityScene.WeaponPrefab(Weapon.WeaponID.pistol), CityScene.WeaponPrefab(Weapon.WeaponID.knife));
        var inventory = player.GetComponent<Inventory>();
        Run(0.1f);
        // Weapons that were passed in are not equipped at first; the player starts with the hand.
        Assert.Equal(Weapon.WeaponID.hand, player.currentWeapon.weaponID);
        Press("NextWeapon");
        // The order of cycling is knife and then pistol, which is the reverse of the order the
        // prefabs were passed in.
        Assert.Equal(Weapon.WeaponID.knife, player.currentWeapon.weaponID);
        Press("NextWeapon");
        Assert.Equal(Weapon.WeaponID.pistol, player.currentWeapon.weaponID);
        Assert.Equal("RightHand", player.currentWeapon.transform.parent.name);
        // The equipped pistol holds 12 rounds while the inventory keeps the other 48.
        Assert.Equal(12, player.currentWeapon.WeaponAmmo);
        Assert.Equal(48, inventory.BulletsCount(Weapon.WeaponID.pistol));
        Press("NextWeapon");
        Assert.Equal(Weapon.WeaponID.hand, player.currentWeapon.weaponID);
        // Switching away banks the loaded rounds back into the inventory: 48 + 12 = 60.
        Assert.Equal(60, inventory.BulletsCount(Weapon.WeaponID.pistol));
    }

    [Fact]
    public void MakeUdarHurtsTheCharacterInFrontNotTheOneBehind()
    {
        var player = Player();
        // Both passers-by stand 1 m from the player, one ahead and one behind, so only facing
        // separates them.
        CharLife front = Npc(1f), behind = Npc(-1f);
        Press("Fire1");
        player.SendMessage("MakeUdar");
        // One blow takes 20 health from the NPC in front (100 → 80), and the one behind stays at
        // 100.
        Assert.Equal(80f, front.CurrentHealth);
        Assert.Equal(100f, behind.CurrentHealth);
    }

    [Fact]
    public void KeyETogglesRagdollAndKeyMAdds5000Gold()
    {
        var player = Player();
        var ragdoll = player.GetComponent<RagdollHelper>();
        // E toggles the ragdoll each time it is pressed, and the Animator has to be off while the
        // player is ragdolled.
        Key(KeyCode.E);
        Assert.True(ragdoll.ragdolled);
        Assert.False(player.GetComponent<Animator>().enabled);
        Key(KeyCode.E);
        Assert.False(ragdoll.ragdolled);
        Key(KeyCode.M);
        // Checks the absolute total, so the gold count is taken to start this test at zero.
        Assert.Equal(5000, AchievementsManager.CurrentGold);
    }

    [Fact]
    public void ThrowShieldTakesItFromTheBackToTheArmThenThrowsItAndItComesBack()
    {
        var player = Player();
        var shield = player.GetComponentInChildren<ShieldController>();
        var animator = player.GetComponent<Animator>();
        // The target stands 4 m ahead, on the line the shield flies along.
        var target = Npc(4f);
        // The first press only moves the shield from the back to the arm, fires TakeShield and
        // leaves the player with noWeapon in hand.
        Press("ThrowShield");
        Assert.Equal(ShieldController.ShieldPosition.inArm, shield.ActualShieldPosition);
        Assert.Equal(shield.armPlace, shield.transform.parent);
        Assert.True(animator.IsTriggerSet("TakeShield"));
        Assert.Equal(Weapon.WeaponID.noWeapon, player.currentWeapon.weaponID);

        Press("ThrowShield");
        Assert.True(animator.IsTriggerSet("ThrowShield"));
        Run(0.3f);
        // 0.3 s after the throw trigger the shield is free of any parent and already past the
        // target at z 4, which has lost 30 health (100 → 70).
        Assert.Null(shield.transform.parent);
        Assert.True(shield.transform.position.z > 5f);
        Assert.Equal(70f, target.CurrentHealth);
        Run(2f);
        Assert.Equal(shield.armPlace, shield.transform.parent);
        // Once the shield is back on the arm the target is still at 70, so the return flight does
        // not hit a second time.
        Assert.Equal(70f, target.CurrentHealth);

        // Cycling weapons stows the shield back in its back place.
        Press("NextWeapon");
        Assert.Equal(ShieldController.ShieldPosition.onBack, shield.ActualShieldPosition);
        Assert.Equal(shield.backPlace, shield.transform.parent);
    }

    [Fact]
    public void CameraFollowsBehindThePlayerAndOrbitsByMouseX()
    {
        var player = Player();
        var camera = Camera.main;
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Run(2f);
        Assert.True(player.transform.position.z > 6f);
        // After 2 s of running the camera trails the player at 2.4–3 m and sits more than 2 m
        // behind him along z.
        Assert.InRange(Distance(camera, player), 2.4f, 3f);
        Assert.True(camera.transform.position.z < player.transform.position.z - 2f);

        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        CrossPlatformInputManager.SetAxis("Mouse X", 1f);
        Run(0.2f);
        CrossPlatformInputManager.SetAxis("Mouse X", 0f);
        Run(1f);
        // Mouse X held at 1 for 0.2 s leaves the camera's yaw at 50°, to whole degrees, and once
        // the input stops the camera settles again at its 2.5 m distance.
        Assert.Equal(50f, camera.transform.eulerAngles.y, 0);
        Assert.Equal(2.5f, Distance(camera, player), 1);
    }

    [Fact]
    public void CameraKeepsBattleDistanceWhileTheFightingControllerHasEnemies()
    {
        var player = Player();
        // The NPC at 1 m is still a normal passer-by at this point, so the camera keeps its usual
        // 2.5 m.
        var enemy = Npc(1f);
        Run(2f);
        Assert.Equal(2.5f, Distance(Camera.main, player), 1);
        // Hitting the NPC makes it an enemy of the FightningController, and while that enemy is
        // listed the camera pulls back beyond 6.5 m.
        player.SendMessage("MakeUdar");
        Run(3f);
        Assert.Single(FightningController.Instance.Enemies);
        Assert.True(Distance(Camera.main, player) > 6.5f);

        // 100 damage takes the NPC out of the enemy list, and the camera comes back under 2.7 m.
        enemy.TakeDamage(100f);
        Run(3f);
        Assert.Empty(FightningController.Instance.Enemies);
        Assert.True(Distance(Camera.main, player) < 2.7f);
    }

    // Mouse Y up pitches the camera to its lower limit: 0 normally, -45 in aim mode, where it also comes closer.
    [Theory]
    [InlineData(false, 0f, 2.5f)]
    [InlineData(true, -45f, 1.5f)]
    public void CameraPitchLimitAndDistanceFollowAimMode(bool aim, float pitch, float distance)
    {
        // A pistol is the only owned weapon, so a single NextWeapon equips it and turns aim mode
        // on.
        var player = Player(CityScene.WeaponPrefab(Weapon.WeaponID.pistol));
        // The HUD object carries the Image and LineRenderer that go with TargetImage, so that aim
        // mode has a HUD to drive.
        var hud = new GameObject("Crosshair", typeof(Image), typeof(LineRenderer));
        hud.AddComponent<TargetImage>();
        if (aim)
        {
            Press("NextWeapon");
        }
        CrossPlatformInputManager.SetAxis("Mouse Y", 1f);
        Run(3f);
        Assert.Equal(aim, TargetImage.IsAimModeOn);
        // Mathf.DeltaAngle maps the stored 0–360 euler pitch into the range −180 to 180, so a
        // stored 315 reads as −45.
        Assert.Equal(pitch, Mathf.DeltaAngle(0f, Camera.main.transform.eulerAngles.x), 0);
        Assert.Equal(distance, Distance(Camera.main, player), 1);
    }

    [Fact]
    public void RangedWeaponTurnsOnAimModeOutlinesAndLinesTheTargetAndSwitchesTheButtonIcons()
    {
        var player = Player(CityScene.WeaponPrefab(Weapon.WeaponID.pistol));
        // The target ends up at (8,0,10): 10 m ahead of the player and 1 m to his right.
        var target = Npc(10f);
        target.transform.position += Vector3.right;
        target.gameObject.AddComponent<TargetableObject>();
        var skin = new Material((Shader)null) { name = "skin" };
        // The renderer goes on the Hips child, so the outline is checked on a body part and not on
        // the root.
        var body = target.transform.Find("Hips").gameObject.AddComponent<MeshRenderer>();
        body.sharedMaterial = skin;

        var crosshair = new GameObject("Crosshair", typeof(Image), typeof(LineRenderer));
        crosshair.AddComponent<TargetImage>();
        var line = crosshair.GetComponent<LineRenderer>();
        var fireButton = new GameObject("FireButton", typeof(Image));
        var icons = fireButton.AddComponent<FireBtnAutoImage>();
        // Each icon is a separate Sprite instance, so Assert.Same proves which serialized icon the
        // button is showing.
        Sprite fist = new Sprite(), fire = new Sprite();
        CityScene.Serialized(icons, "_fistIcon", fist);
        CityScene.Serialized(icons, "_fireIcon", fire);
        var gunButton = new GameObject("TakeGunButton", typeof(Image));
        var gunIcons = gunButton.AddComponent<TakeGunBtnImageSwitcher>();
        Sprite defIcon = new Sprite(), pistolIcon = new Sprite();
        CityScene.Serialized(gunIcons, "_defIcon", defIcon);
        CityScene.Serialized(gunIcons, "_pistolIcon", pistolIcon);
        var outline = new GameObject("Outline").AddComponent<OutlineTargetingObject>();
        CityScene.Serialized(outline, "baseOutlineMaterial", new Material((Shader)null) { name = "outline" });
        Run(1f);
        Assert.False(TargetImage.IsAimModeOn);
        Assert.Same(fist, fireButton.GetComponent<Image>().sprite);

        Press("NextWeapon");
        Run(1f);
        Assert.True(TargetImage.IsAimModeOn);
        Assert.Equal(target.transform, player.GetComponent<GTAThirdPersonUserControl>().BattleTarget);
        Assert.False(crosshair.GetComponent<Image>().enabled);
        // While the target is outlined, its renderer's shared material is replaced by a material
        // named after the outline base.
        Assert.Equal("outline", body.sharedMaterial.name);
        Assert.Same(fire, fireButton.GetComponent<Image>().sprite);
        Assert.Same(pistolIcon, gunButton.GetComponent<Image>().sprite);
        // The spine turns the gun onto the target: the line from the fire spot passes it.
        Vector3 from = line.GetPosition(0), along = line.GetPosition(1) - from;
        Assert.Equal(((RangedWeapon)player.currentWeapon).fireSpot.position, from);
        // Extends the line to the plane z = 10 to find where it crosses the target's depth; for
        // example with from = (7,1,0) and along = (0.1,0,1) this gives 7 + 0.1·10 = 8, which is
        // the target's x.
        Assert.Equal(8f, from.x + along.x * (10f - from.z) / along.z, 1);

        Press("NextWeapon");
        Run(1f);
        Assert.False(TargetImage.IsAimModeOn);
        // Leaving aim mode restores the same skin material instance, switches the icons back and
        // collapses the line's end to the origin.
        Assert.Same(skin, body.sharedMaterial);
        Assert.Same(fist, fireButton.GetComponent<Image>().sprite);
        Assert.Same(defIcon, gunButton.GetComponent<Image>().sprite);
        Assert.Equal(Vector3.zero, line.GetPosition(1));
    }

    [Fact]
    public void PlayerInTheAirFallsToTheGround()
    {
        var player = Player();
        player.transform.position += Vector3.up * 3f;
        Run(2f);
        // Dropped from 3 m up, the player has to be back at y 0, to one decimal, within 2 s.
        Assert.Equal(0f, player.transform.position.y, 1);
    }

    // Jump while climbing down a wall: the climber turns away from it, leaves it and lands.
    [Fact]
    public void JumpOffAWallWhileClimbingDownTurnsAwayFromIt()
    {
        var player = Player();
        player.canClimbing = true;
        var wall = new GameObject("Wall");
        // The wall spans x 5–9, y 0–10 and z 1.5–2.5, so the player placed at (7,3,0.8) hangs 0.7
        // m in front of its face, 3 m above the ground.
        wall.transform.position = new Vector3(7f, 5f, 2f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 10f, 1f);
        player.transform.position += new Vector3(0f, 3f, 0.8f);
        Run(0.5f);
        Assert.True(player.IsClimbing);
        // Stick back (−1) held through the Jump press makes it a jump off while climbing down; the
        // axis is cleared before the landing is timed.
        CrossPlatformInputManager.SetAxis("Vertical", -1f);
        Press("Jump");
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        Run(1f);
        // After the jump the player faces −z, away from the wall, and stands on the ground.
        Assert.Equal(-1f, player.transform.forward.z, 1);
        Assert.Equal(0f, player.transform.position.y, 1);
    }

    // Turned to face +x, the player auto-aims at a target there, past a wall on his left.
    [Fact]
    public void AutoAimOfATurnedPlayerTestsWallsOnTheLineToTheTarget()
    {
        var player = Player(CityScene.WeaponPrefab(Weapon.WeaponID.pistol));
        Run(0.1f);
        // The argument is 90 divided by 480 times the fixed time step.
        player.Rotate(90f / (480f * Time.fixedDeltaTime));
        var target = Npc(0f);
        target.transform.position = new Vector3(17f, 0f, 0f);
        target.gameObject.AddComponent<TargetableObject>();
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(7f, 1f, 5f);
        // The wall spans x 5–9 and z 4.5–5.5, beside the line from (7,0,0) to the target at
        // (17,0,0), which runs along z = 0, so it must not block the choice of target.
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
        Press("NextWeapon");
        Run(1f);
        Assert.Equal(target.transform, player.GetComponent<GTAThirdPersonUserControl>().BattleTarget);
    }
}
