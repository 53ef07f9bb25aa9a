/*
 * Loads the mod's embedded asset bundle and merges its content into the running game when the
 * manager starts. Start routes the bundle's sound banks and the magnet rock's audio through the
 * mixer group of the game's first sound category. LoadContentIntoDatabase then fills a random
 * pirate spawner, runs the unit creator pass with the mod database and refreshes mod content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

using DM;
using UFoxLib;
using Landfall.TABS;

namespace RemovedContentMod
{
    public class RemovedContentModManager : MonoBehaviour
    {
        /// <summary>
        /// Static initialization reads the bundle from the manifest resource named
        /// removedcontentmod in this assembly, before the class is first used.
        /// </summary>
        public static AssetBundle removedContentMod = AssetBundle.LoadFromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("removedcontentmod"));

        public static readonly int[] ExcludeProjectileGUIdsNew = { 774409235 };

        public void Start()
        {
            if (!removedContentMod)
            {
                Debug.LogError("Removed Content Mod - Embedded Asset Bundle failure. Please reinstall mod from Thunderstore page or from mod manager. If nothing helped, contact mod author on discord (ModAuthor#0000)");
            }

            ContentDatabase database = ContentDatabase.Instance();
            // The bundle's RemovedContentDatabase prefab carries the ObletixModAssetDatabase that
            // is passed on to LoadContentIntoDatabase.
            ObletixModAssetDatabase modDatabase = RemovedContentModManager.removedContentMod.LoadAsset<GameObject>("RemovedContentDatabase").GetComponent<ObletixModAssetDatabase>();

            var defaultBank = ServiceLocator.GetService<SoundPlayer>().soundBank;
            var contentBanks = removedContentMod.LoadAllAssets<SoundBank>();
            foreach (SoundBank i in contentBanks)
            {
                // Every added category outputs through the mixer group of the default bank's first
                // category, so mod sounds play through a mixer group the game already uses.
                foreach (SoundBankCategory j in i.Categories)
                {
                    j.categoryMixerGroup = defaultBank.Categories[0].categoryMixerGroup;
                }
                // Arrays have a fixed length, so categories are appended by copying into a list
                // and assigning a new array back. Each bank in turn extends the result left by the
                // previous one.
                List<SoundBankCategory> tempList = defaultBank.Categories.ToList();
                tempList.AddRange(i.Categories);
                defaultBank.Categories = tempList.ToArray();
            }

            var magnetRockDesktopObj = removedContentMod.LoadAsset<GameObject>("B_MagnetRock");
            var magnetRockAudioSourceComp = magnetRockDesktopObj.GetComponent<AudioSource>();
            magnetRockAudioSourceComp.outputAudioMixerGroup = defaultBank.Categories[0].categoryMixerGroup;

            LoadContentIntoDatabase(database, modDatabase);
        }

        public void LoadContentIntoDatabase(ContentDatabase database, ObletixModAssetDatabase modDatabase)
        {
            Dictionary<DatabaseID, UnityEngine.Object> assets = (Dictionary < DatabaseID, UnityEngine.Object > ) typeof(AssetLoader).GetField("m_nonStreamableAssets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ContentDatabase.Instance().AssetLoader);
            var landfallDatabase = database.LandfallContentDatabase;

            var unitSpawnerObj = removedContentMod.LoadAsset<GameObject>("E_RandomPirateSpawner");
            var unitSpawner = unitSpawnerObj.GetComponentInChildren<UnitSpawner>();
            if (unitSpawner)
            {
                // The spawner's pool becomes every unit of the pirate faction, followed by four
                // secret units found by their entity names, and it replaces whatever list the
                // prefab held.
                List<UnitBlueprint> pirateList = new List<UnitBlueprint>();
                List<UnitBlueprint> secretsList = new List<UnitBlueprint>();
                List<UnitBlueprint> database_unitBlueprints = database.GetAllUnitBlueprints().ToList();
                var faction_pirate = database.GetAllFactions().ToList().Find(x => x.Entity.Name == "FACTION_PIRATE");
                pirateList.AddRange(faction_pirate.Units);

                UnitBlueprint blackBeardSecret = database_unitBlueprints.Find(x => x.Entity.Name == "UNIT_SECRET_BLACKBEARD");
                secretsList.Add(blackBeardSecret);
                UnitBlueprint secretThrower = database_unitBlueprints.Find(x => x.Entity.Name == "UNIT_SECRET_THROWER_CLAM");
                secretsList.Add(secretThrower);
                UnitBlueprint secretStick = database_unitBlueprints.Find(x => x.Entity.Name == "UNIT_SECRET_BOMBONASTICK");
                secretsList.Add(secretStick);
                UnitBlueprint secretcannon = database_unitBlueprints.Find(x => x.Entity.Name == "UNIT_SECRET_BOMBCANNON");
                secretsList.Add(secretcannon);

                pirateList.AddRange(secretsList);
                unitSpawner.units = pirateList;
            }

            UFoxLib.ObletixModUtilities.AddUnitCreatorPass(database, modDatabase);
            // Runs a quick refresh of mod-type custom content once the spawner and unit creator
            // pass are done.
            ServiceLocator.GetService<Landfall.TABS.Workshop.CustomContentLoaderModIO>().QuickRefresh(Landfall.TABS.Workshop.WorkshopContentType.Mod, null);
            Debug.Log("---UFoxLib: Removed Content Mod v1.1.0 is loaded, up and running!");
        }
    }
}
