/*
 * Builds small city scenes and checks the spawners, the quests and their markers over simulated
 * time. City sets up the ground, the player, the camera, the NPC asset and the arrow prefabs that
 * every test in this class relies on; Obj, Sphere, TaxiCar, Ride, TaxiQuest, Route and EventQuest
 * assemble the pieces that each test needs. Results are read from live objects found with
 * FindObjectsOfType, from static quest events captured into local variables, and from Unity's null
 * check on destroyed objects. The order of steps matters: components whose fields must be set
 * before they start up are added to inactive objects that are only turned on afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// Spawners, quests, quest arrows and map marks.
public class QuestTests : SceneTest
{
    // The city with the player at (7,0,0) on the right sidewalk, his camera, the NPC kinds and the arrow prefabs.
    static GameObject City()
    {
        // The player is placed at (7,0,0) with no weapons, and the camera follows his Rigidbody.
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(7f, 0f, 0f));
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        var npcs = ScriptableObject.CreateInstance<NpcAsset>();
        npcs.footPassangers.Add(CityScene.NpcPrefab(CharacterFraction.StandartNPC).transform);
        npcs.criminals.Add(CityScene.NpcPrefab(CharacterFraction.Enemy).transform);
        npcs.cops.Add(CityScene.NpcPrefab(CharacterFraction.Police).transform);
        // One prefab per kind (foot passenger, criminal, cop) is registered as the "NpcAsset"
        // resource that the spawners load.
        Resources.Register("NpcAsset", npcs);
        foreach (var name in new[] { "Arrow_npc_green", "Arrow_npc_red" })
        {
            var arrow = new GameObject(name);
            new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(arrow.transform, false);
            // distanceVertical 0.2 sets how far an arrow's child mesh bobs, and the arrow test
            // checks it stays within ±0.2.
            EngineHost.Prefab(arrow).AddComponent<ArrowAnimation>().distanceVertical = 0.2f;
            Resources.Register(name, arrow);
        }
        return player.gameObject;
    }

    static GameObject Obj(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        // The parent is set before the position, so the given position is always in world space,
        // whatever the parent.
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    static CharLife[] Npcs(GameObject player)
    {
        // Every CharLife except the player; FindObjectsOfType skips inactive objects, so hidden
        // passengers are not counted.
        return Object.FindObjectsOfType<CharLife>().Where(c => c.gameObject != player).ToArray();
    }

    static MiniMapMark Mark(Transform target)
    {
        // Returns null when no mark points at the target, and the tests use that to tell a mark
        // has gone.
        return Object.FindObjectsOfType<MiniMapMark>().FirstOrDefault(m => m.Target == target);
    }

    // The three kinds spawn 2 m off the road's edge on the sidewalks, in front of the camera; far ones go.
    [Fact]
    public void FootPassengersSpawnNearTheCameraOnSidewalksAndFarOnesGo()
    {
        var player = City();
        var gen = new GameObject("Generator").AddComponent<FootPassangersGenerator>();
        gen.spawnDistance = 30f;
        gen.destroyDistance = 60f;
        var spawned = new System.Collections.Generic.List<CharLife>();
        var at = new System.Collections.Generic.List<Vector3>();
        // Records each spawned NPC together with its position at spawn time, before it has had a
        // chance to walk.
        NPCEventMaster.Instance.OnNPCSpawned += c => { spawned.Add(c); at.Add(c.transform.position); };
        gen.StartGenerate();
        Run(8f);
        Assert.True(spawned.Count >= 3);
        Assert.Equal(Npcs(player).Length, spawned.Count);
        // Three distinct names show that all three kinds were spawned.
        Assert.Equal(3, spawned.Select(c => c.name).Distinct().Count());
        // Every spawn sits 7 ± 0.1 m from the x = 0 centreline, on one of the two sidewalks, and
        // ahead of the camera at z 0–60.
        Assert.All(at, p => Assert.InRange(Mathf.Abs(p.x), 6.9f, 7.1f));
        Assert.All(at, p => Assert.InRange(p.z, 0f, 60f));
        var near = spawned.ToArray();
        player.transform.position = new Vector3(7f, 0f, 140f);
        Run(4f);
        // Unity's equality reports destroyed objects as null, so every early spawn has to be gone
        // once the player stands 140 m away.
        Assert.All(near, c => Assert.True(c == null));
    }

    // AreaBlockedForSpawn boxes leave only the right sidewalk between z 21 and 29 open; a car standing there takes the place.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FootPassengersSpawnOnlyOutsideBlockedAreasAndAtFreePlaces(bool carInTheGap)
    {
        var player = City();
        // The boxes' scales span x −100–0 (the whole left side), then x 0–100 at z −200–21 and at
        // z 29–230, which leaves only x > 0 at z 21–29 open.
        foreach (var (center, size) in new[] { (new Vector3(-50f, 0f, 0f), new Vector3(100f, 10f, 400f)),
            (new Vector3(50f, 0f, -89.5f), new Vector3(100f, 10f, 221f)), (new Vector3(50f, 0f, 129.5f), new Vector3(100f, 10f, 201f)) })
        {
            var block = Obj("Blocked", center);
            block.transform.localScale = size;
            block.AddComponent<AreaBlockedForSpawn>();
        }
        if (carInTheGap)
        {
            CityScene.Car(new Vector3(7f, 0f, 25f));
        }
        var at = new System.Collections.Generic.List<Vector3>();
        NPCEventMaster.Instance.OnNPCSpawned += c => at.Add(c.transform.position);
        var gen = new GameObject("Generator").AddComponent<FootPassangersGenerator>();
        gen.spawnDistance = 30f;
        gen.StartGenerate();
        Run(12f);
        // With the car standing in the gap nothing spawns at all; without it at least one NPC has
        // to appear.
        Assert.Equal(carInTheGap, at.Count == 0);
        Assert.All(at, p => Assert.True(p.x > 0f && p.z > 21f && p.z < 29f, p.ToString()));
    }

    // The pool filled and hidden up front serves the spawns at road points (upright, 10 m apart); a hidden one comes back.
    [Fact]
    public void PooledSpawnerReusesHiddenObjects()
    {
        City();
        var gen = new GameObject("Generator").AddComponent<Generator>();
        // Three car prefabs with a limit of 2 have to give three pools, keyed 0–2, of two hidden
        // cars each.
        gen.prefabs = new[] { CityScene.Car(Vector3.zero, true).transform, CityScene.Car(Vector3.zero, true).transform, CityScene.Car(Vector3.zero, true).transform };
        gen.limit = 2;
        gen.SpawnAndHideAllObjects(gen.prefabs);
        Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal(2, gen.pollObjects[i].Count));
        var pool = gen.pollObjects.Values.SelectMany(l => l).ToArray();
        Assert.All(pool, t => Assert.False(t.gameObject.activeSelf));
        gen.StartGenerate();
        Run(6f);
        var active = pool.Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(2, active.Length);
        // Active cars sit at x ±2 on the road points, stand upright and are more than 10 m apart.
        Assert.All(active, t => Assert.InRange(Mathf.Abs(t.position.x), 1.9f, 2.1f));
        Assert.All(active, t => Assert.True(t.up.y > 0.99f));
        Assert.True(Vector3.Distance(active[0].position, active[1].position) > 10f);
        // Hiding a car hands it back to the pool; the pool stays at 6 objects with 2 active, and
        // only 2 CarLife are found, so no new car was created.
        active[0].gameObject.SetActive(false);
        Run(6f);
        Assert.Equal(6, gen.pollObjects.Values.Sum(l => l.Count));
        Assert.Equal(2, pool.Count(t => t.gameObject.activeSelf));
        Assert.Equal(2, Object.FindObjectsOfType<CarLife>().Length);
    }

    // The player gets into the car by Submit, then the host puts the car beside the passenger and at the end point.
    static GameObject TaxiCar(GameObject player)
    {
        // The car stands 2.5 m from the player at x 7, and Submit is held down without a release
        // for the 3 s it takes to get in.
        var car = CityScene.Car(new Vector3(4.5f, 0f, 0f));
        Run(0.5f);
        CrossPlatformInputManager.SetButtonDown("Submit");
        Run(3f);
        Assert.Equal(player.transform, car.GetComponent<CarSeatsSystem>().HumanDriver);
        return car;
    }

    static void Ride(CharLife passenger, GameObject car, float from, float to)
    {
        // The car stops at x 3, 4 m from the waiting passenger at x 7; after 3 s he has to be
        // hidden, that is, on board.
        car.transform.position = new Vector3(3f, 0f, from);
        Run(3f);
        Assert.False(passenger.gameObject.activeSelf);
        // x 3 and z to is exactly the route's end point; within 0.5 s the passenger reappears less
        // than 2 m from the car.
        car.transform.position = new Vector3(3f, 0f, to);
        Run(0.5f);
        Assert.True(passenger.gameObject.activeSelf);
        Assert.True(Vector3.Distance(passenger.transform.position, car.transform.position) < 2f);
    }

    // A taxi quest with a route per start and end z.
    static BaseQuest TaxiQuest(params (float from, float to)[] routes)
    {
        var quest = new GameObject("Quest").AddComponent<BaseQuest>();
        var go = Obj("Taxi", Vector3.zero, quest.transform);
        // AddComponent on an inactive object holds back the job's start-up until the object is
        // turned on, so the routes are filled in first.
        go.SetActive(false);
        var job = go.AddComponent<TaxiJob>();
        // Each route starts on the sidewalk at x 7 and ends at x 3, beside the road.
        job.positions = routes.Select(r => new TaxiJob.DataPositions { startPosition = Obj("Start", new Vector3(7f, 0f, r.from)), endPosition = Obj("End", new Vector3(3f, 0f, r.to)) }).ToArray();
        go.SetActive(true);
        return quest;
    }

    // A passenger with arrow and map mark boards, is dropped at the end, next route; the last one completes the quest.
    // The second waits 10 m from where the first was dropped, and it is he who walks to the car.
    [Fact]
    public void TaxiQuestCarriesPassengersOverAllRoutes()
    {
        var player = City();
        // Stays null until the quest ends, so "not finished yet" is told apart from success (true)
        // and failure (false).
        bool? result = null;
        GTAQuestSystem.OnQuestCompleted += r => result = r;
        var quest = TaxiQuest((-20f, 10f), (0f, 70f));
        var car = TaxiCar(player);
        var first = Npcs(player).Single();
        // The first passenger waits at the first route's start, (7,0,−20), to within 0.5 m.
        Assert.True(Vector3.Distance(new Vector3(7f, 0f, -20f), first.transform.position) < 0.5f);
        Assert.NotNull(Mark(first.transform));
        Assert.Equal(1, Object.FindObjectsOfType<ArrowAnimation>().Length);
        Ride(first, car, -20f, 10f);
        Run(0.5f);
        Assert.Null(result);
        Assert.Null(Mark(first.transform));
        var second = Npcs(player).Single(c => c != first);
        Ride(second, car, 0f, 70f);
        Run(0.5f);
        Assert.True(result);
        // The completed quest destroys its own object, and Unity's null check sees that.
        Assert.True(quest == null);
        Assert.Empty(Object.FindObjectsOfType<ArrowAnimation>());
    }

    [Fact]
    public void TaxiQuestFailsWhenThePassengerDies()
    {
        var player = City();
        bool? result = null;
        GTAQuestSystem.OnQuestCompleted += r => result = r;
        var quest = TaxiQuest((20f, 90f));
        Run(1f);
        // 1000 damage kills the only passenger; within 0.5 s the quest reports failure and is
        // destroyed.
        Npcs(player).Single().TakeDamage(1000f);
        Run(0.5f);
        Assert.False(result);
        Assert.True(quest == null);
    }

    static TaxiPermanently.DataPositions Route(float from, float to)
    {
        return new TaxiPermanently.DataPositions { startPosition = Obj("Start", new Vector3(7f, 0f, from)), endPosition = Obj("End", new Vector3(3f, 0f, to)) };
    }

    // Endless rides, gold and a notification for each, a minimap mark on the waiting passenger, shown while he
    // is hidden 80 m from the camera. The next waits 10 m from where the first was dropped, and it is he who walks to the car.
    // A passenger killed is followed by the next.
    [Fact]
    public void TaxiForGoodPaysEachRideAndCallsTheNext()
    {
        var player = City();
        // AchievementsUI has to exist for the gold and the notification to appear.
        new GameObject("Profile").AddComponent<AchievementsUI>();
        var go = Obj("Taxi", Vector3.zero);
        go.SetActive(false);
        var taxi = go.AddComponent<TaxiPermanently>();
        // The first route starts at z 80; the second starts at z 20, where the next passenger
        // waits.
        taxi.positions = new[] { Route(80f, 10f), Route(20f, 90f) };
        go.SetActive(true);
        var first = Npcs(player).Single();
        var car = TaxiCar(player);
        // The first passenger is hidden at this point but still has a visible minimap mark.
        Assert.False(first.gameObject.activeSelf);
        Assert.True(Mark(first.transform).Image.enabled);
        Ride(first, car, 80f, 10f);
        Assert.Equal(100, AchievementsManager.CurrentGold);
        // Each ride pays 100 gold: 100 after the first, 200 after the second.
        Assert.Equal("Gold earned: 100", Object.FindObjectOfType<UINotification>().text.text);
        Run(5f);
        var next = Npcs(player).Single(c => c != first);
        Assert.True(Vector3.Distance(new Vector3(7f, 0f, 20f), next.transform.position) < 0.5f);
        Ride(next, car, 20f, 90f);
        Assert.Equal(200, AchievementsManager.CurrentGold);
        Run(5f);
        // Kills the third passenger; moving the car to z 35 and waiting 5.5 s must leave exactly
        // one living NPC besides the player, the one that replaces him.
        Npcs(player).Single(c => c != first && c != next).TakeDamage(1000f);
        car.transform.position = new Vector3(3f, 0f, 35f);
        Run(5.5f);
        Assert.Single(Npcs(player), c => c.CurrentHealth > 0);
    }

    static T Sphere<T>(string name, Vector3 position, Transform parent, float radius) where T : Component
    {
        var go = Obj(name, position, parent);
        // Trigger spheres with the given radius; the MeshRenderer is added alongside the trigger
        // on every marker object.
        var sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<T>();
    }

    // The quest root holds the start point, the fire, the NPC capsules and the end point (FireQuestHelper);
    // the start point finds the player once he is there; the NPCs wait at their capsules until the player comes near.
    [Fact]
    public void FireQuestSavesTheNpcsBroughtToTheEndPoint()
    {
        var player = City();
        bool? result = null;
        GTAQuestSystem.OnQuestCompleted += r => result = r;
        var quest = new GameObject("FireQuest").AddComponent<BaseQuest>();
        // The start sphere has a 2 m radius around (7,0,30); the fire object stays inactive until
        // the quest begins.
        var start = Sphere<FireStartPoint>("Start", new Vector3(7f, 0f, 30f), quest.transform, 2f);
        var basePoint = start.gameObject.AddComponent<IndicateObjOnMap>();
        start.damageAreas = Obj("Fire", new Vector3(7f, 0f, 34f), quest.transform);
        start.damageAreas.SetActive(false);
        Obj("Capsule1", new Vector3(6f, 0f, 36f), quest.transform).AddComponent<CapsuleCollider>();
        Obj("Capsule2", new Vector3(8f, 0f, 36f), quest.transform).AddComponent<CapsuleCollider>();
        // The end point is a 3 m trigger at (7,0,20), and it is given both map marks to switch.
        var helper = Sphere<FireQuestHelper>("End", new Vector3(7f, 0f, 20f), quest.transform, 3f);
        helper.markEndPoint = helper.gameObject.AddComponent<IndicateObjOnMap>();
        helper.markBasePoint = basePoint;
        start.fireQuestHelper = helper;
        // For the first 0.5 s the player has no Player tag; the tag is then restored, so the later
        // steps only pass if the start point still picks the player up after that.
        player.tag = "Untagged";
        Run(0.5f);
        player.tag = "Player";
        Run(1f);
        Assert.Empty(Npcs(player));
        Assert.False(helper.markEndPoint.enabled);
        player.transform.position = new Vector3(7f, 0f, 30f);
        // Entering the start sphere lights the fire, turns the start point off, hides its mark and
        // places one NPC at each capsule (z 36 ± 0.5), each with a mark and an arrow.
        Run(4f);
        Assert.True(start.damageAreas.activeSelf);
        Assert.False(start.gameObject.activeSelf);
        Assert.False(basePoint.enabled);
        var npcs = Npcs(player);
        Assert.Equal(2, npcs.Length);
        Assert.All(npcs, n => Assert.InRange(n.transform.position.z, 35.5f, 36.5f));
        Assert.All(npcs, n => Assert.NotNull(Mark(n.transform)));
        Assert.Equal(2, Object.FindObjectsOfType<ArrowAnimation>().Length);
        // Standing 3 m from the capsules turns both NPCs to FOLLOW and shows the end point's mark.
        player.transform.position = new Vector3(7f, 0f, 33f);
        Run(1f);
        Assert.All(npcs, n => Assert.Equal(FollowToPlayerNPC.STAGE.FOLLOW, n.GetComponent<FollowToPlayerNPC>().stageNPC));
        Assert.True(helper.markEndPoint.enabled);
        // z 19 is inside the end sphere; within 8 s both NPCs are removed, the quest succeeds and
        // its object is destroyed.
        player.transform.position = new Vector3(7f, 0f, 19f);
        Run(8f);
        Assert.All(npcs, n => Assert.True(n == null));
        Assert.True(result);
        Assert.True(quest == null);
    }

    static EventQuestBase EventQuest(EventQuestBase.EventQuestType type)
    {
        // Prefab quests are named after their type and carry "<type> here!" as their text.
        var quest = EngineHost.Prefab(new GameObject(type + "Quest")).AddComponent<EventQuestBase>();
        quest.questType = type;
        quest.questText = type + " here!";
        return quest;
    }

    // The point behind the camera and the quests of types no visible point offers are passed over.
    [Fact]
    public void EventQuestOfThePointsTypeSpawnsAtAVisiblePointAfterTheCooldown()
    {
        City();
        var ui = new GameObject("EventQuestUI").AddComponent<EventQuestUI>();
        var text = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
        CityScene.Serialized(ui, "_textUI", text);
        CityScene.Serialized(ui, "_panelUI", new GameObject("Panel", typeof(RectTransform)));
        var points = new GameObject("Points");
        foreach (var (z, type) in new[] { (-40f, EventQuestPoint.EventQuestTypeAvailable.Fight), (40f, EventQuestPoint.EventQuestTypeAvailable.Fire) })
        {
            var point = Obj("Point", new Vector3(0f, 0f, z), points.transform);
            point.AddComponent<MeshRenderer>();
            // Each point offers Race plus its own type: Fight at z −40 and Fire at z 40.
            point.AddComponent<EventQuestPoint>().questType = new[] { EventQuestPoint.EventQuestTypeAvailable.Race, type };
        }
        var system = new GameObject("EventQuestSystem").AddComponent<EventQuestSystem>();
        CityScene.Serialized(system, "_eventQuestBaseList", new[] { EventQuest(EventQuestBase.EventQuestType.Fight), EventQuest(EventQuestBase.EventQuestType.Fire), EventQuest(EventQuestBase.EventQuestType.Taxi) });
        CityScene.Serialized(system, "_eventQuestPoints", points);
        // No quest after 4.9 s, and a quest by 10.1 s.
        Run(4.9f);
        Assert.Null(system.CurrentBaseEventQuest);
        Run(5.2f);
        var quest = system.CurrentBaseEventQuest;
        // Only the Fire point at z 40 ends up used, which makes Fire the chosen quest, placed at
        // that point and shown as its text.
        Assert.Equal(EventQuestBase.EventQuestType.Fire, quest.questType);
        Assert.Equal(new Vector3(0f, 0f, 40f), quest.transform.position);
        Assert.Equal("Fire here!", text.text);
        quest.Completed(true);
        // After the quest completes, nothing new appears for 4.9 s.
        Run(4.9f);
        Assert.True(system.CurrentBaseEventQuest == null);
        var fire = points.GetComponentsInChildren<EventQuestPoint>()[1].transform;
        // With both points moved to z −40, no quest spawns even after the cooldown has passed.
        fire.position = new Vector3(0f, 0f, -40f);
        Run(5.2f);
        Assert.True(system.CurrentBaseEventQuest == null);
        // Putting the Fire point back at z 40 spawns a quest within 0.1 s.
        fire.position = new Vector3(0f, 0f, 40f);
        Run(0.1f);
        Assert.NotNull(system.CurrentBaseEventQuest);
    }

    // A TargetArrowCar marked destroyIsQuestComplete stays to take its car away when a quest completes.
    [Fact]
    public void ArrowsBobOverTheirTargetsAndGoWithThemMarksFollow()
    {
        City();
        var car = CityScene.Car(new Vector3(2f, 0f, 20f));
        // The car is inactive while TargetArrowCar is added, so its colour and
        // destroyIsQuestComplete are set before it starts.
        car.SetActive(false);
        var carTarget = car.AddComponent<TargetArrowCar>();
        carTarget.type = JoinArrow.ColorArrow.RED;
        carTarget.destroyIsQuestComplete = true;
        car.SetActive(true);
        var npc = CityScene.Npc(new Vector3(7f, 0f, 10f), CharacterFraction.StandartNPC).gameObject;
        npc.AddComponent<TargetArrowNPC>().type = JoinArrow.ColorArrow.GREEN;
        npc.AddComponent<IsQuestCompleteThenDestroyGO>();
        var map = npc.AddComponent<IndicateObjOnMap>();
        map.Color = Color.blue;
        Run(0.5f);
        var arrows = Object.FindObjectsOfType<ArrowAnimation>();
        var carArrow = arrows.Single(a => a.targetGoal == car.transform);
        var npcArrow = arrows.Single(a => a.targetGoal == npc.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips));
        // The car's arrow floats exactly 3 m above the car's root, while the NPC's arrow floats
        // about 1.8 m above the Hips bone.
        Assert.Equal(car.transform.position + Vector3.up * 3f, carArrow.transform.position);
        Assert.True(Vector3.Distance(npcArrow.targetGoal.position + Vector3.up * 1.8f, npcArrow.transform.position) < 0.1f);
        float y = carArrow.transform.GetChild(0).localPosition.y;
        Run(0.3f);
        // The child mesh moves between samples 0.3 s apart and stays within ±0.2, the
        // distanceVertical set in City.
        Assert.NotEqual(y, carArrow.transform.GetChild(0).localPosition.y);
        Assert.InRange(carArrow.transform.GetChild(0).localPosition.y, -0.2f, 0.2f);
        var mark = Mark(npc.transform);
        Assert.Equal(Color.blue, mark.Image.color);
        // The mark takes the IndicateObjOnMap colour, and its anchored position is the NPC's world
        // (x, z).
        Assert.Equal(new Vector2(npc.transform.position.x, npc.transform.position.z), mark.GetComponent<RectTransform>().anchoredPosition);
        car.transform.position = new Vector3(2f, 0f, 30f);
        Run(0.1f);
        Assert.Equal(car.transform.position + Vector3.up * 3f, carArrow.transform.position);
        // Completing any quest destroys the car through destroyIsQuestComplete and the NPC through
        // IsQuestCompleteThenDestroyGO, removes all arrows and deactivates the mark.
        new GameObject("Quest").AddComponent<BaseQuest>().Completed(true);
        Run(0.1f);
        Assert.True(car == null);
        Assert.True(npc == null);
        Assert.Empty(Object.FindObjectsOfType<ArrowAnimation>());
        Assert.False(mark.isActiveAndEnabled);
    }
}
