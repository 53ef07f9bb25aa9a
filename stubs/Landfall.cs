// Stand-in for the game TABS (Landfall.TABS, Landfall.TABS.Workshop, DM); a public field records what the game would do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Landfall.TABS;

namespace Landfall.TABS
{
    public enum Team { Red, Blue }

    public class HitData { }

    public class MoveTransform : MonoBehaviour { public Vector3 velocity; public float gravity; }

    public class TeamHolder : MonoBehaviour { public Team team; public void SwitchTeam() => team = team == Team.Red ? Team.Blue : Team.Red; }

    public abstract class ProjectileSurfaceEffect : MonoBehaviour { public abstract bool DoEffect(HitData hit, GameObject projectile); }

    public abstract class AttackEffect : MonoBehaviour { public abstract void DoEffect(Rigidbody target, Vector3 targetDir); }

    public class DataHandler : MonoBehaviour { public bool Dead; public DataHandler targetData; public Rigidbody mainRig; }

    public class Unit : MonoBehaviour { public DataHandler data; }

    public class MeleeWeapon : MonoBehaviour { public DataHandler connectedData; }

    public class PlaySoundEffect : MonoBehaviour { public int played; public void Go() => played++; }

    public class UnitEffectBase : MonoBehaviour
    {
        public int effectID, done, pinged;
        public static UnitEffectBase AddEffectToTarget(GameObject target, UnitEffectBase effect) =>
            target.GetComponentsInChildren<UnitEffectBase>().FirstOrDefault(e => e.effectID == effect.effectID);
        public void DoEffect() => done++;
        public void Ping() => pinged++;
    }

    public static class BlinkEffect
    {
        public static void Blink(DataHandler data, Rigidbody target, MeleeWeapon weapon) => data.transform.root.position = target.position;
    }

    public struct DatabaseID { public int ID; public DatabaseID(int id) { ID = id; } }

    public class Entity { public string Name; public DatabaseID GUID; }

    public class UnitBlueprint : UnityEngine.Object { public Entity Entity = new Entity(); }

    public class Faction : UnityEngine.Object { public Entity Entity = new Entity(); public UnitBlueprint[] Units; }

    public class UnitSpawner : MonoBehaviour { public List<UnitBlueprint> units; }

    public class SoundBankCategory { public AudioMixerGroup categoryMixerGroup; }

    public class SoundBank : UnityEngine.Object { public SoundBankCategory[] Categories = new SoundBankCategory[0]; }

    public class SoundPlayer { public SoundBank soundBank; }

    public static class ServiceLocator
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public static T GetService<T>() => (T)services[typeof(T)];
        public static void AddService<T>(T service) => services[typeof(T)] = service;
    }

    public class AssetLoader
    {
        private Dictionary<DatabaseID, UnityEngine.Object> m_nonStreamableAssets = new Dictionary<DatabaseID, UnityEngine.Object>();
        public void AddAsset(DatabaseID id, UnityEngine.Object asset) => m_nonStreamableAssets[id] = asset;
        internal IEnumerable<T> Assets<T>() => m_nonStreamableAssets.Values.OfType<T>();
    }

    public class LandfallContentDatabase { }
}

namespace Landfall.TABS.Workshop
{
    public enum WorkshopContentType { Mod }

    public class CustomContentLoaderModIO
    {
        public void QuickRefresh(WorkshopContentType type, Action onDone) { Debug.Log("Workshop: quick refresh of " + type); onDone?.Invoke(); }
    }
}

namespace DM
{
    public class ContentDatabase
    {
        static readonly ContentDatabase instance = new ContentDatabase();
        public static ContentDatabase Instance() => instance;
        public AssetLoader AssetLoader { get; } = new AssetLoader();
        public LandfallContentDatabase LandfallContentDatabase { get; } = new LandfallContentDatabase();
        public IEnumerable<UnitBlueprint> GetAllUnitBlueprints() => AssetLoader.Assets<UnitBlueprint>();
        public IEnumerable<Faction> GetAllFactions() => AssetLoader.Assets<Faction>();
    }
}
