// Replacement for UFoxLib (obletix.ufoxlib, the mod author's library): a mod database and its pass into the game's.
using System.Collections.Generic;
using DM;
using Landfall.TABS;

namespace UFoxLib
{
    public class ObletixModAssetDatabase : UnityEngine.MonoBehaviour
    {
        public List<UnitBlueprint> Units = new List<UnitBlueprint>();
        public List<Faction> Factions = new List<Faction>();
    }

    public static class ObletixModUtilities
    {
        public static void AddUnitCreatorPass(ContentDatabase database, ObletixModAssetDatabase modDatabase)
        {
            modDatabase.Units.ForEach(unit => database.AssetLoader.AddAsset(unit.Entity.GUID, unit));
            modDatabase.Factions.ForEach(faction => database.AssetLoader.AddAsset(faction.Entity.GUID, faction));
        }
    }
}
