// The start: does the host's part (builds the city as the engine would load it, runs the frame loop) and
// prints a line a second of what the game's code did.
using System;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

// Resets the host, builds the city (ground, player and camera, NPC prefabs for the generator,
// casino, a car with an NPC driver), then steps the engine a second at a time for ten seconds with
// Vertical held at 1. Each second it answers the casino dialog if open and prints the player,
// living NPCs and car; finally up to three logged exceptions.
EngineHost.Reset();
CityScene.Ground();
// One pistol prefab arms the player and all four NPCs; Arm gives each of them 5 * 12 = 60 pistol
// bullets.
var pistol = CityScene.WeaponPrefab(Weapon.WeaponID.pistol);
var player = CityScene.Player(new Vector3(7f, 0f, 0f), pistol);
CityScene.MainCamera(player.GetComponent<Rigidbody>());

var npcs = ScriptableObject.CreateInstance<NpcAsset>();
npcs.footPassangers.Add(CityScene.NpcPrefab(CharacterFraction.StandartNPC, pistol).transform);
npcs.criminals.Add(CityScene.NpcPrefab(CharacterFraction.Enemy, pistol).transform);
npcs.cops.Add(CityScene.NpcPrefab(CharacterFraction.Police, pistol).transform);
Resources.Register("NpcAsset", npcs);
var generator = new GameObject("FootPassangersGenerator").AddComponent<FootPassangersGenerator>();
generator.spawnDistance = 30f;
generator.enableOnStart = true;

// Five barrels whose elements are the digits 1, 2 and 3 in turned orders.
var casino = CityScene.Casino(new Vector3(7f, 1f, 22f), "123", "231", "312", "123", "231");
AchievementsManager.AddGold(1000);

var car = CityScene.Car(new Vector3(2.5f, 0f, -40f));
var driver = CityScene.Npc(new Vector3(1f, 0f, -40f), CharacterFraction.StandartNPC, pistol);
driver.TPC.SitInCar(car.transform, true);

CrossPlatformInputManager.SetAxis("Vertical", 1f);
for (int second = 1; second <= 10; second++)
{
    EngineHost.Run(1f);
    var dialog = UnityEngine.Object.FindObjectOfType<DialogWindow>();
    if (dialog && dialog.text.text == "Go to casino?")
    {
        // the player walked in at the casino's door: Yes, one spin at the starting rate, then leave
        dialog.yesButton.onClick.Invoke();
        EngineHost.Frame();
        // Gold is read after the Yes frame and before the spin, so the printed line shows it
        // before and after.
        int gold = AchievementsManager.CurrentGold;
        casino.casinoPanel.GetComponent<CasinoUI>().PlayButton_OnClick();
        EngineHost.Run(8f);
        Console.WriteLine($"casino: game paused (timeScale {Time.timeScale}), spun for 100, gold {gold} -> {AchievementsManager.CurrentGold}");
        var offer = UnityEngine.Object.FindObjectOfType<DialogWindow>();
        if (offer)
        {
            offer.noButton.onClick.Invoke();
        }
        casino.casinoPanel.GetComponent<CasinoUI>().CloseButton_OnClick();
    }
    var adapter = car.GetComponent<GTAVehicleAdapter>();
    // The NPC count takes only CharLife entries with health above zero, leaving out the player's
    // own.
    Console.WriteLine($"t={second,2}s player {Fmt(player.transform.position)} stamina {player.staminaParam:0.00} | " +
        $"NPCs alive {CharLife.charlifes.Count(c => c.CurrentHealth > 0 && c.gameObject != player.gameObject)} | " +
        $"car {Fmt(car.transform.position)} speed {car.GetComponent<Rigidbody>().velocity.magnitude:0.0} m/s, driver {driver.CurrentState} gas {adapter.VerticalAxis:0.00} steer {adapter.HorizontalAxis:0.00}");
}
// Only the first three caught exceptions are printed.
foreach (var e in Debug.exceptions.Take(3))
{
    Console.WriteLine("error in the game's code: " + e);
}

static string Fmt(Vector3 v) => $"({v.x:0.0}, {v.y:0.0}, {v.z:0.0})";
