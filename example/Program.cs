// The host's part, as TABS and BepInEx play it: the game's content and services, the plug-in on a GameObject, a frame.
using System;
using System.Linq;
using DM;
using Landfall.TABS;
using Landfall.TABS.Workshop;
using RemovedContentMod;
using UnityEngine;
using UnityEngine.Audio;

public static class Game
{
    public static void Start()
    {
        var assets = ContentDatabase.Instance().AssetLoader;
        // Each name becomes a blueprint whose GUID is its index plus one, so the seven units take
        // IDs 1 to 7 and stay clear of the faction's 100.
        var units = new[] { "UNIT_PIRATE_FLINTLOCK", "UNIT_PIRATE_BLUNDERBUSS", "UNIT_PIRATE_CAPTAIN", "UNIT_SECRET_BOMBCANNON", "UNIT_SECRET_BOMBONASTICK", "UNIT_SECRET_THROWER_CLAM", "UNIT_SECRET_BLACKBEARD" }
            .Select((name, i) => new UnitBlueprint { Entity = { Name = name, GUID = new DatabaseID(i + 1) } }).ToArray();
        // The pirate faction lists only the first three units; the four secret ones are registered
        // below but belong to no faction.
        var pirates = new Faction { Entity = { Name = "FACTION_PIRATE", GUID = new DatabaseID(100) }, Units = units.Take(3).ToArray() };
        foreach (var unit in units) assets.AddAsset(unit.Entity.GUID, unit);
        assets.AddAsset(pirates.Entity.GUID, pirates);
        var sfx = new SoundBankCategory { categoryMixerGroup = new AudioMixerGroup { name = "Master/SFX" } };
        // The game's sound bank starts with this single category, whose mixer group the mod's
        // sounds are expected to share.
        ServiceLocator.AddService(new SoundPlayer { soundBank = new SoundBank { Categories = new[] { sfx } } });
        ServiceLocator.AddService(new CustomContentLoaderModIO());

        // Content and services are registered before the plug-in is attached, since adding the
        // component runs its Awake at once and the frame below runs its Start.
        new GameObject("BepInEx_Manager").AddComponent<RemovedContentModInit>();
        PlayerLoop.RunFrame(0.02f);
    }

    static void Main()
    {
        Start();
        var bundle = RemovedContentModManager.removedContentMod;
        var spawner = bundle.LoadAsset<GameObject>("E_RandomPirateSpawner").GetComponent<UnitSpawner>();
        Console.WriteLine("Random pirate spawner: " + string.Join(", ", spawner.units.Select(u => u.Entity.Name)));
        Console.WriteLine("Game sound bank categories: " + ServiceLocator.GetService<SoundPlayer>().soundBank.Categories.Length);
        Console.WriteLine("Magnet rock mixer group: " + bundle.LoadAsset<GameObject>("B_MagnetRock").GetComponent<AudioSource>().outputAudioMixerGroup.name);
    }
}
