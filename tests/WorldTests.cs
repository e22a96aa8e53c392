/*
 * Checks world props and editor tools, one each, in scenes built by hand. Add places a component
 * on a fresh GameObject. Body gives a floating sphere that moves only when something acts on it.
 * Menu stands in for the editor calling a non-public [ContextMenu] method through reflection. Most
 * tests run frames with Run before asserting. Tests that call menu methods check the result
 * straight after the call.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// World props and editor tools.
public class WorldTests : SceneTest
{
    static T Add<T>(string name, Vector3 position) where T : Component
    {
        // Places a new GameObject at the given world position and returns the added component.
        var go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    static Rigidbody Body(Vector3 position)
    {
        var body = Add<Rigidbody>("Body", position);
        // Gravity is off and the sphere radius is 0.3, so the body stays where it is placed unless
        // a tested component moves it.
        body.useGravity = false;
        body.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
        return body;
    }


    // The editor calls a [ContextMenu] method on the component.
    static void Menu(object o, string method)
    {
        // Only non-public instance methods are searched. For a public or static one, GetMethod
        // returns null and the Invoke call throws.
        o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, null);
    }

    [Fact]
    public void Gidrant_KnockedOff_TurnsIntoFountainThatLiftsABodyAbove()
    {
        CityScene.Ground();
        var fontan = EngineHost.Prefab(new GameObject("Fontan"));
        fontan.AddComponent<FontanForce>();
        var gidrant = Add<Rigidbody>("Gidrant", new Vector3(0f, 0.5f, 0f));
        // A breakForce of 10 keeps the hydrant fixed at rest. A nudge of 1 along +z must break it
        // loose.
        gidrant.gameObject.AddComponent<FixedJoint>().breakForce = 10f;
        gidrant.gameObject.AddComponent<Gidrant>().fontan = fontan.transform;
        var body = Body(new Vector3(0f, 1.5f, 0f));
        Run(0.1f);
        // Before the knock, no FontanForce may be found, including the template from
        // EngineHost.Prefab.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FontanForce>());

        gidrant.velocity = Vector3.forward;
        Run(0.1f);

        var spout = Assert.Single(UnityEngine.Object.FindObjectsOfType<FontanForce>());
        // Assert.False relies on Unity's bool conversion being false for a destroyed component.
        // Here it means the Gidrant component was removed.
        Assert.False(gidrant.GetComponent<Gidrant>());
        // The spout stands at ground level (y = 0), not at the hydrant's 0.5. It must lift the
        // body placed above it past y = 10.
        Assert.Equal(0f, spout.transform.position.y, 2);
        Assert.True(body.transform.position.y > 10f);
    }

    [Fact]
    public void TriggerMoveRigidBody_CarriesBodiesInsideOnly()
    {
        var platform = Add<Rigidbody>("Platform", Vector3.zero);
        platform.useGravity = false;
        platform.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        platform.gameObject.AddComponent<TriggerMoveRigidBody>();
        var inside = Body(new Vector3(0f, 0.2f, 0f));
        // The trigger box has the default unit size. The inner body is inside it, and the outer
        // body at z = 3 is clear of it.
        var outside = Body(new Vector3(0f, 0.2f, 3f));
        Run(0.1f);

        platform.velocity = new Vector3(2f, 0f, 0f);
        Run(1f);

        Assert.True(platform.transform.position.x > 1.9f);
        // After 1 s at 2 along x, the platform is near x = 2. The body inside must match it to
        // three decimals, and the one outside must not have moved at all.
        Assert.Equal(platform.transform.position.x, inside.transform.position.x, 3);
        Assert.Equal(0f, outside.transform.position.x);
    }

    [Fact]
    public void ForcedSetLocalPosition_RestoresItsLocalPose()
    {
        var parent = new GameObject("Car").transform;
        var part = Add<ForcedSetLocalPosition>("Door", Vector3.zero).transform;
        part.SetParent(parent, false);
        part.localPosition = new Vector3(1f, 0.5f, 0f);
        // One frame lets the component take (1, 0.5, 0) with no rotation as the pose it keeps.
        Run(0.04f);

        part.localPosition = new Vector3(3f, 2f, 1f);
        part.localRotation = Quaternion.Euler(0f, 90f, 0f);
        Run(0.04f);

        Assert.Equal(new Vector3(1f, 0.5f, 0f), part.localPosition);
        Assert.Equal(Quaternion.identity, part.localRotation);
    }

    [Fact]
    public void ColliderEnablerKostil_TurnsItsColliderBackOn()
    {
        var box = Add<BoxCollider>("Prop", Vector3.zero);
        box.gameObject.AddComponent<ColliderEnablerKostil>();
        Run(0.04f);

        box.enabled = false;
        // Within one further short step, the disabled collider must be on again.
        Run(0.02f);

        Assert.True(box.enabled);
    }

    [Fact]
    public void AICarTrigger_DetectsAColliderOfItsMaskAhead()
    {
        var trigger = Add<AICarTrigger>("Trigger", Vector3.zero);
        trigger.mask = LayerMask.GetMask("Vehicles");
        // Behind sits 5 m back and is already on layer 8. Ahead sits 6 m forward and only moves to
        // layer 8 later. Detect must stay false until then, so only colliders ahead on the mask's
        // layer count.
        Add<BoxCollider>("Behind", new Vector3(0f, 0f, -5f)).gameObject.layer = 8;
        var other = Add<BoxCollider>("Ahead", new Vector3(0f, 0f, 6f));
        Run(0.04f);
        Assert.False(trigger.Detect);

        other.gameObject.layer = 8;
        Run(0.04f);

        Assert.True(trigger.Detect);
    }

    [Fact]
    public void CarWayPoint_GetNext_PicksALinkedPointOrStays()
    {
        var a = Add<CarWayPoint>("A", Vector3.zero);
        var b = Add<CarWayPoint>("B", Vector3.forward);
        var c = Add<CarWayPoint>("C", Vector3.right);
        a.list_otm.Add(b);
        a.list_otm.Add(c);

        var picked = new System.Collections.Generic.HashSet<CarWayPoint>();
        // Twenty draws from A must include both links and nothing else.
        for (int i = 0; i < 20; i++)
        {
            picked.Add(a.GetNext());
        }

        Assert.True(picked.SetEquals(new[] { b, c }));
        // A point with no links returns itself.
        Assert.Same(c, c.GetNext());
    }

    [Fact]
    public void CompleteBaseQuest_CompletesTheSceneQuest()
    {
        var quest = Add<BaseQuest>("Quest", Vector3.zero);
        var complete = Add<CompleteBaseQuest>("Finish", Vector3.zero);
        bool? result = null;
        Action<bool> onCompleted = r => result = r;
        // OnQuestCompleted is static. The finally block removes the handler even if the run
        // throws, so it cannot fire in later tests.
        GTAQuestSystem.OnQuestCompleted += onCompleted;
        try
        {
            complete.Complete(true);
            Run(0.02f);
        }
        finally
        {
            GTAQuestSystem.OnQuestCompleted -= onCompleted;
        }

        Assert.True(result);
        // The completed quest's object must be destroyed.
        Assert.False(quest);
    }

    [Fact]
    public void AreaBlockedForSpawn_RegistersWhileEnabled()
    {
        var area = Add<AreaBlockedForSpawn>("Blocked", Vector3.zero);
        area.gameObject.AddComponent<MeshRenderer>();
        Run(0.02f);
        Assert.Contains(area.transform, StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn);
        // The renderer is removed once the area registers.
        Assert.False(area.GetComponent<Renderer>());

        area.gameObject.SetActive(false);

        // No Run is needed here: deactivating the object must take it off the list straight away.
        Assert.DoesNotContain(area.transform, StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn);
    }

    [Fact]
    public void ApllayChildsAfterChangeScaleModels_ScalesChildrenAndColliders()
    {
        var model = Add<ApllayChildsAfterChangeScaleModels>("Model", new Vector3(5f, 0f, 0f));
        model.newScale = 3f;
        // The factor is newScale / lastScale = 3 / 1.5 = 2. It doubles local positions, so (1, 0,
        // 2) becomes (2, 0, 4) and (0, -1, 0) becomes (0, -2, 0). It doubles the default box size
        // from 1 to 2 and the default wheel radius from 0.5 to 1. The model's own position stays
        // the same.
        model.lastScale = 1.5f;
        var body = Add<BoxCollider>("Body", Vector3.zero);
        body.transform.SetParent(model.transform, false);
        body.transform.localPosition = new Vector3(1f, 0f, 2f);
        var wheel = Add<WheelCollider>("Wheel", Vector3.zero);
        wheel.transform.SetParent(body.transform, false);
        wheel.transform.localPosition = new Vector3(0f, -1f, 0f);

        Menu(model, "Applay");
        Menu(model, "ApplayBoxClolliders");
        Menu(model, "ApplayWhellClolliders");

        Assert.Equal(new Vector3(5f, 0f, 0f), model.transform.position);
        Assert.Equal(new Vector3(2f, 0f, 4f), body.transform.localPosition);
        Assert.Equal(new Vector3(0f, -2f, 0f), wheel.transform.localPosition);
        Assert.Equal(new Vector3(2f, 2f, 2f), body.size);
        Assert.Equal(1f, wheel.radius);
    }

    [Fact]
    public void Armory_AddWeapon_GivesThePlayerTheWeaponWithBullets()
    {
        var player = Add<Inventory>("Player", Vector3.zero);
        player.tag = "Player";
        var armory = Add<Armory>("Armory", Vector3.zero);
        // The private serialized _weaponID is set directly, as the inspector would.
        CityScene.Serialized(armory, "_weaponID", Weapon.WeaponID.shotgun);

        Menu(armory, "AddWeapon");

        Assert.True(player.HasWeapon(Weapon.WeaponID.shotgun));
        // The object tagged Player must gain the shotgun with 10000 bullets.
        Assert.Equal(10000, player.BulletsCount(Weapon.WeaponID.shotgun));
        // Unity defers Destroy to the end of the frame, so a frame must pass before the armory
        // reads as gone.
        Run(0.02f);
        Assert.False(armory);
    }

    [Fact]
    public void CarWayPoint_Clone_AddsANewLinkedPointBesideIt()
    {
        var roads = new GameObject("Roads").transform;
        var a = Add<CarWayPoint>("A", new Vector3(2f, 0f, 7f));
        var b = Add<CarWayPoint>("B", Vector3.zero);
        // worldPositionStays keeps A at (2, 0, 7) under Roads.
        a.transform.SetParent(roads, true);
        a.list_otm.Add(b);

        Menu(a, "CloneWaypoint");

        // The clone is appended after B as A's second link. It has no links of its own, shares A's
        // parent, is named Waypoint and sits at A's position.
        Assert.Equal(2, a.list_otm.Count);
        var clone = a.list_otm[1];
        Assert.Empty(clone.list_otm);
        Assert.Same(roads, clone.transform.parent);
        Assert.Equal("Waypoint", clone.name);
        Assert.Equal(a.transform.position, clone.transform.position);
    }
}
