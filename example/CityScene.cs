// The host's part: builds in code what the engine would load from the game's scene and prefabs
// (a flat city block: ground, a road along z with sidewalks, a camera, the player, NPC prefabs, cars).
// The example and the tests use it.
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public static class CityScene
{
    public const float RoadHalfWidth = 5f, SidewalkWidth = 4f, Length = 150f;

    // Ground box and the NavMesh as it would be baked: the road (area 3) and a sidewalk (area 0) on each side.
    public static void Ground()
    {
        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        ground.AddComponent<BoxCollider>().size = new Vector3(2f * Length, 1f, 2f * Length);
        NavMesh.AddArea(new Vector3(-RoadHalfWidth, 0f, -Length), new Vector3(RoadHalfWidth, 0f, Length), 3);
        float a = RoadHalfWidth, b = RoadHalfWidth + SidewalkWidth;
        NavMesh.AddArea(new Vector3(-b, 0f, -Length), new Vector3(-a, 0f, Length), 0);
        NavMesh.AddArea(new Vector3(a, 0f, -Length), new Vector3(b, 0f, Length), 0);
    }

    public static CameraFollowChar MainCamera(Rigidbody target)
    {
        var go = new GameObject("Main Camera");
        go.SetActive(false);
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.AddComponent<PickingUpObjectCamera>().enabled = false;
        var follow = go.AddComponent<CameraFollowChar>();
        follow.target = target;
        go.SetActive(true);
        return follow;
    }

    // A humanoid body: an Animator whose bones are children named after HumanBodyBones.
    static GameObject Body(string name, bool prefab)
    {
        var go = new GameObject(name);
        if (prefab)
        {
            EngineHost.Prefab(go);
        }
        var hips = Bone("Hips", go.transform, new Vector3(0f, 1f, 0f));
        var spine = Bone("Spine", hips, new Vector3(0f, 0.2f, 0f));
        Bone("Head", Bone("Neck", spine, new Vector3(0f, 0.4f, 0f)), new Vector3(0f, 0.1f, 0f));
        Bone("LeftHand", Bone("LeftShoulder", spine, new Vector3(-0.2f, 0.35f, 0f)), new Vector3(-0.1f, -0.5f, 0.1f));
        Bone("RightHand", Bone("RightShoulder", spine, new Vector3(0.2f, 0.35f, 0f)), new Vector3(0.1f, -0.5f, 0.1f));
        go.AddComponent<Animator>().rootMotionSpeed = 4f;
        return go;
    }

    static Transform Bone(string name, Transform parent, Vector3 localPosition)
    {
        var bone = new GameObject(name).transform;
        bone.SetParent(parent, false);
        bone.localPosition = localPosition;
        return bone;
    }

    // A weapon prefab: a pistol (ranged, fired from its fire spot) or a melee weapon.
    public static Weapon WeaponPrefab(Weapon.WeaponID id, int maxAmmo = 12)
    {
        var go = EngineHost.Prefab(new GameObject(id.ToString()));
        bool ranged = id >= Weapon.WeaponID.pistol;
        Weapon weapon = ranged ? go.AddComponent<RangedWeapon>() : go.AddComponent<MeeleeWeapon>();
        weapon.weaponID = id;
        weapon.maxWeaponAmmo = maxAmmo;
        if (ranged)
        {
            var spot = new GameObject("FireSpot").transform;
            spot.SetParent(go.transform, false);
            spot.localPosition = new Vector3(0f, 0f, 0.3f);
            ((RangedWeapon)weapon).fireSpot = spot;
        }
        return weapon;
    }

    public static GTAThirdPersonCharacter Player(Vector3 position, params Weapon[] weapons)
    {
        var go = Body("Player", false);
        go.tag = "Player";
        go.transform.position = position;
        var spine = go.transform.Find("Hips/Spine");
        var shield = Bone("Shield", spine, new Vector3(0f, 0f, -0.2f)).gameObject.AddComponent<ShieldController>();
        shield.backPlace = spine;
        shield.armPlace = spine.Find("LeftShoulder/LeftHand");
        go.AddComponent<GTAThirdPersonUserControl>();
        var tpc = go.AddComponent<GTAThirdPersonCharacter>();
        tpc.startingWeapon = Weapon.WeaponID.hand;
        tpc.characterFraction = CharacterFraction.Player;
        Arm(go.GetComponent<Inventory>(), weapons);
        var fighting = go.AddComponent<FightningController>();
        Serialized(fighting, "_farDistance", 30f);
        Serialized(fighting, "_maxActiveEnemies", 2f);
        return tpc;
    }

    // The casino: its door trigger, and the slot machine's panel (hidden until opened) with a barrel for each string,
    // one element a character, named by its number; the numbers' sprites are blank placeholders.
    public static CasinoController Casino(Vector3 door, params string[] barrels)
    {
        var panel = new GameObject("CasinoPanel", typeof(RectTransform));
        panel.SetActive(false);
        var casino = new GameObject("Casino").AddComponent<CasinoController>();
        casino.casinoPanel = (RectTransform)panel.transform;
        foreach (var numbers in barrels)
        {
            var barrel = Ui<Barrel>("Barrel", panel.transform);
            barrel.cellSize = 100f;
            foreach (char n in numbers)
            {
                var art = Sprite.Create(null, default, default);
                art.name = "0" + n;
                Resources.Register(art.name, art);
                Ui<Image>(n.ToString(), barrel.transform).gameObject.AddComponent<BarrelElement>();
            }
        }
        var ui = panel.AddComponent<CasinoUI>();
        ui.rateText = Ui<Text>("Rate", panel.transform);
        ui.moneyText = Ui<Text>("Money", panel.transform);
        ui.wonText = Ui<Text>("Won", panel.transform);
        var trigger = new GameObject("CasinoDoor");
        trigger.transform.position = door;
        var box = trigger.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, 2f, 2f);
        box.isTrigger = true;
        trigger.AddComponent<CasinoTrigger>();
        return casino;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // Sets a [SerializeField] as the scene file would.
    public static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    // An NPC prefab of a side; Instantiate it (or let the spawners) to put NPCs in the city.
    public static GameObject NpcPrefab(CharacterFraction fraction, params Weapon[] weapons)
    {
        var go = Body("NPC_" + fraction, true);
        Arm(go.AddComponent<Inventory>(), weapons);
        var tpc = go.AddComponent<GTAThirdPersonCharacter>();
        tpc.startingWeapon = Weapon.WeaponID.hand;
        tpc.characterFraction = fraction;
        go.AddComponent<AICharacter>();
        return go;
    }

    public static AICharacter Npc(Vector3 position, CharacterFraction fraction, params Weapon[] weapons)
    {
        return Object.Instantiate(NpcPrefab(fraction, weapons), position, Quaternion.identity).GetComponent<AICharacter>();
    }

    static void Arm(Inventory inventory, Weapon[] weapons)
    {
        foreach (var weapon in weapons)
        {
            inventory.weapons.Add(weapon);
            inventory.AddWeapon(weapon.weaponID);
            inventory.AddBullets(weapon.weaponID, 5 * weapon.maxWeaponAmmo);
        }
    }

    // A car: body, collider, the car controller, the seats (driver's place on the left) and its health.
    public static GameObject Car(Vector3 position, bool prefab = false)
    {
        var go = new GameObject("Car");
        if (prefab)
        {
            EngineHost.Prefab(go);
        }
        go.transform.position = position;
        go.layer = LayerMask.NameToLayer("Vehicles");
        var body = go.AddComponent<Rigidbody>();
        body.mass = 1200f;
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, 1.4f, 4.2f);
        box.center = new Vector3(0f, 0.7f, 0f);
        go.AddComponent<RCC_CarControllerV3>();
        var seats = go.AddComponent<CarSeatsSystem>();
        seats.DriverSeatPlace = Bone("DriverSeat", go.transform, new Vector3(-0.4f, 0.5f, 0.2f));
        go.AddComponent<GTAVehicleAdapter>();
        go.AddComponent<CarLife>();
        return go;
    }
}
