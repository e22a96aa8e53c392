/*
 * Drives the player, NPCs and cars through whole frames and checks the results: getting in, out
 * and driving, pick-up and throw, an NPC pulling the driver out after being hit, and AI driving
 * along the road's right side. Input goes through CrossPlatformInputManager: Press holds a button
 * for one frame, and Gas sets the Vertical axis until it is set again. PlayerBesideCar and
 * NpcDriver build the shared scenes. Each step then plays a span with Run before asserting.
 * Handlers added to TrafficEventMaster.Instance stay in place for the rest of a test.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// Cars (get in, drive, get out), pick up and throw, an NPC pulls a driver out, an NPC drives by roads.
public class VehicleTests : SceneTest
{
    static void Press(string button)
    {
        // The button is down only for the single EngineHost.Frame between these calls, like a real
        // tap; it is released before any Run.
        CrossPlatformInputManager.SetButtonDown(button);
        EngineHost.Frame();
        CrossPlatformInputManager.SetButtonUp(button);
    }

    static void Gas(float v)
    {
        // No frame is played here, so the value acts over the next Run and stays until the next
        // Gas call. That is why tests set 0 before getting out.
        CrossPlatformInputManager.SetAxis("Vertical", v);
    }

    // The player on the road beside a parked car (x = 3, heading +z).
    static GTAThirdPersonCharacter PlayerBesideCar(out CarSeatsSystem seats)
    {
        // The player stands at x = 6 and the car at x = 3, 3 m apart. The camera follows the
        // player's body.
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(6f, 0f, 0f));
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        seats = CityScene.Car(new Vector3(3f, 0f, 0f)).GetComponent<CarSeatsSystem>();
        return player;
    }

    // An NPC seated as the driver of a car on the road's right side, heading +z.
    static AICharacter NpcDriver(out GameObject car)
    {
        CityScene.Ground();
        // The NPC stands at x = 1 beside the car at x = 2.5, and SitInCar places him straight at
        // the wheel, so the AI starts out already driving.
        car = CityScene.Car(new Vector3(2.5f, 0f, -40f));
        var driver = CityScene.Npc(new Vector3(1f, 0f, -40f), CharacterFraction.StandartNPC);
        driver.TPC.SitInCar(car.transform, true);
        CityScene.MainCamera(driver.GetComponent<Rigidbody>());
        return driver;
    }

    static Rigidbody Box(Vector3 position)
    {
        // A pickable rigidbody with a box collider, placed in the scene by hand.
        var box = new GameObject("Box");
        box.transform.position = position;
        var body = box.AddComponent<Rigidbody>();
        body.mass = 1650f;
        box.AddComponent<BoxCollider>();
        box.AddComponent<PickableObject>();
        return body;
    }

    [Fact]
    public void PlayerGetsInDrivesAndGetsOut()
    {
        var player = PlayerBesideCar(out var seats);
        var car = seats.GetComponent<Rigidbody>();
        var life = player.GetComponent<CharLife>();
        CharLife gotIn = null, gotOut = null;
        // The handlers record which CharLife got in and out, so the events can be checked against
        // the player's own CharLife.
        TrafficEventMaster.Instance.OnGetInTheCar += (c, l) => gotIn = c;
        TrafficEventMaster.Instance.OnGetOutTheCar += (c, l) => gotOut = c;
        // A short wait before the press: the enter button must already be active when Submit is
        // pressed.
        Run(0.2f);
        Assert.True(PlayerState.Instance.isCarEnterBtnActive);

        Press("Submit");
        Run(2f);
        Assert.Equal(CharSitInCarController.CharState.sitting, player.SitInCarController.CurState);
        Assert.Equal(player.transform, seats.HumanDriver);
        Assert.Equal(life, gotIn);

        Gas(1f);
        // Full throttle for one second must carry the car past z = 2 at more than 4 along +z.
        Run(1f);
        Assert.True(car.position.z > 2f && car.velocity.z > 4f);

        Gas(0f);
        Press("Submit");
        // 0.1 s is enough for the controller to be gone, the seat freed and the body no longer
        // kinematic.
        Run(0.1f);
        Assert.True(player.SitInCarController == null);
        Assert.Null(seats.HumanDriver);
        Assert.Equal(life, gotOut);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.False(PlayerState.Instance.isCarEnterBtnActive); // the driverless car still rolls
        Run(1f);
        // Within a further second the rolling car has come to rest enough for the enter button to
        // come back.
        Assert.True(PlayerState.Instance.isCarEnterBtnActive);
    }

    // Someone else sits at the wheel, or the player moves the stick while climbing in: he stays out, physical.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SeatTakenByOneOnly(bool taken)
    {
        var player = PlayerBesideCar(out var seats);
        var other = CityScene.Npc(new Vector3(0f, 0f, 0f), CharacterFraction.StandartNPC);
        // The NPC's AICharacter is disabled, so it acts only as an occupant of the seat.
        other.enabled = false;
        if (taken)
        {
            other.TPC.SitInCar(seats.transform, true);
        }
        Run(0.2f);
        Press("Submit");
        Run(0.8f);
        // Taken: no throttle, and the seat is held by the NPC. Not taken: throttle starts 0.8 s
        // into climbing in. In both cases the player must end up outside, physical and with his
        // capsule collider on.
        Gas(taken ? 0f : 1f);
        Run(2f);
        Assert.True(player.SitInCarController == null);
        Assert.Equal(taken ? other.transform : null, seats.HumanDriver);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.True(player.GetComponent<CapsuleCollider>().enabled);
    }

    [Fact]
    public void PlayerPicksUpAndThrows()
    {
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(7f, 0f, 0f));
        player.CanPickUpObjects = true;
        var cam = CityScene.MainCamera(player.GetComponent<Rigidbody>()).transform;
        // The box lies 2.5 m along +z from the player.
        var box = Box(new Vector3(7f, 0.5f, 2.5f));
        Run(0.2f);
        // Passing null must return null.
        Assert.Null(player.PickUpObject(null));
        Assert.True(PlayerState.Instance.isPickUpObjectBtnActive);

        Press("PickUpObject");
        Run(2.5f);
        Assert.Equal(CharPickingUpObject.PickingState.holding, player.PickUpObjectController.PickingUpState);
        Assert.Equal("RightHand", box.transform.parent.name);
        Assert.True(box.isKinematic);
        // While something is held, the camera is expected to pull back more than 3 m from the
        // player.
        Assert.True(Vector3.Distance(cam.position, player.transform.position) > 3f); // beyond the usual 2.5

        Press("Fire1");
        Run(0.1f);
        Assert.True(player.PickUpObjectController == null);
        Assert.Null(box.transform.parent);
        Assert.False(box.isKinematic);
        // The throw must send the box along +z faster than 5.
        Assert.True(box.velocity.z > 5f);
    }

    // A body moving before the press, or starting to move while the player walks to it, is not picked up.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NothingPickedUpFromAMovingBody(bool movingBefore)
    {
        CityScene.Ground();
        var player = CityScene.Player(new Vector3(7f, 0f, 0f));
        player.CanPickUpObjects = true;
        CityScene.MainCamera(player.GetComponent<Rigidbody>());
        var box = Box(new Vector3(7f, 0.5f, 2.5f));
        // A 1.5 sideways push. In the first case it runs before the press, so the pick-up button
        // must already be off. In both cases it is applied again right after the press, while the
        // player is walking over.
        var push = new Vector3(1.5f, 0f, 0f);
        if (movingBefore)
        {
            box.velocity = push;
            Run(0.1f);
            Assert.False(PlayerState.Instance.isPickUpObjectBtnActive);
        }
        Press("PickUpObject");
        box.velocity = push;
        Run(1f);
        Assert.True(player.PickUpObjectController == null);
        Assert.Null(box.transform.parent);
        Assert.False(box.isKinematic);
    }

    [Fact]
    public void HitNpcPullsTheDriverOutAndAttacks()
    {
        var player = PlayerBesideCar(out var seats);
        Run(0.2f);
        Press("Submit");
        Run(2f);
        // The NPC stands at x = 3, z = 9, straight in the path of the car heading +z, so two
        // seconds of throttle run into him.
        var npc = CityScene.Npc(new Vector3(3f, 0f, 9f), CharacterFraction.StandartNPC);
        Gas(1f);
        Run(2f);
        Assert.True(npc.GetComponent<CharLife>().CurrentHealth < 100f);
        Assert.Equal(AICharacterState.GetOutFromCar, npc.CurrentState);

        // One second of reverse backs away from the NPC, then the car stops. Eight seconds give
        // him time to pull the player out and turn to attack him.
        Gas(-1f);
        Run(1f);
        Gas(0f);
        Run(8f);
        Assert.Null(seats.HumanDriver);
        Assert.True(player.SitInCarController == null);
        Assert.Equal(AICharacterState.Attack, npc.CurrentState);
        Assert.Equal(player.transform, npc.AttackTarget);
    }

    [Fact]
    public void NpcDrivesOnTheRightSideOfTheRoad()
    {
        var driver = NpcDriver(out var car);
        Run(5f);
        Assert.Equal(AICharacterState.DrivingCar, driver.CurrentState);
        Vector3 p = car.transform.position;
        // In 5 s the car must cover more than 20 of the 40 m to z = -20. The x range 0.5 to 3 is
        // the right half of the road for a +z heading.
        Assert.True(p.z > -20f, "moved " + p);
        Assert.InRange(p.x, 0.5f, 3f);
    }

    [Fact]
    public void AiDriverBrakesForACarAhead()
    {
        NpcDriver(out var car);
        var parked = CityScene.Car(new Vector3(2.5f, 0f, -10f));
        Run(6f);
        // The parked car's position is z = -10. The AI car must stop before z = -14.2 and get past
        // z = -25. The parked car's z must stay at -10 to two decimals, so it was not pushed.
        Assert.True(car.transform.position.z < -14.2f, "ran into it: " + car.transform.position);
        Assert.True(car.transform.position.z > -25f);
        Assert.Equal(-10f, parked.transform.position.z, 2);
    }

    // TestNavMesh marks the path built for a car with capsules: on the right side for either heading.
    [Theory]
    [InlineData(0f, 1f)]
    [InlineData(180f, -1f)]
    public void PathOnTheRoadsRightSide(float heading, float right)
    {
        CityScene.Ground();
        var car = new GameObject("Car").transform;
        car.position = new Vector3(2.5f, 0f, -40f);
        car.rotation = Quaternion.Euler(0f, heading, 0f);
        var target = new GameObject("Target").transform;
        // The target is 60 m straight ahead of the car, whichever way it points.
        target.position = car.position + car.forward * 60f;
        var marks = new GameObject("TestNavMesh").AddComponent<TestNavMesh>();
        marks._car = car;
        marks._targetPos = target;
        Run(0.1f);
        Assert.True(marks.transform.childCount >= 2);
        foreach (Transform capsule in marks.transform)
        {
            Assert.NotNull(capsule.GetComponent<CapsuleCollider>());
            // Multiplying x by right maps both headings onto the same range. For example, heading
            // 180 gives right = -1, so a capsule at x = -2 checks as 2.
            Assert.InRange(capsule.position.x * right, 0.5f, CityScene.RoadHalfWidth - 1f);
        }
        // The last capsule must end level with the target's z, to one decimal.
        Assert.Equal(target.position.z, marks.transform.GetChild(marks.transform.childCount - 1).position.z, 1);
    }
}
