using System;
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.Net;
using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A player of the game: the human, a computer player or the barbarians, and on the party
    /// server a connected user (deviceId, cData, party).
    /// </summary>
    public class Player
    {
        public string name;
        public Race race;
        public Color color;
        public PlayerControlEnum control;
        public AIDifficultyLevelEnum difficultyLevel;

        // Network
        public string deviceId;
        public Party party;
        public ClientData cData;

        // Civilisation
        public Civilization civilization;
        public CivilizationAge civilizationAge = new CivilizationAge();
        public List<CivilizationAbility> abilities = new List<CivilizationAbility>();
        public List<BuildingType> uniqueBuildings = new List<BuildingType>();

        // Resources
        public int gold;
        public int goldPerTurn;
        public int population;

        // Research
        /// <summary>
        /// The technology searched; one of type None while nothing is searched.
        /// </summary>
        public TechnologyType currentSearch = new TechnologyType();
        public int searchPoint;
        public int searchPointPerTurn;
        public List<TechnologyType> technologies = new List<TechnologyType>();

        public List<City> cities = new List<City>();
        public List<Unit> units = new List<Unit>();
        public List<Tactical> tacticals = new List<Tactical>();
        public List<PlayerDiplomacy> diplomacy = new List<PlayerDiplomacy>();
        public bool isAtWar;
        /// <summary>
        /// Messages waiting to be shown to the player.
        /// </summary>
        public List<NotificationType> notifications = new List<NotificationType>();

        // UI
        public UIPlayerScoreHelper scoreHelper;
        public UIPlayerInfoHelper playerInfoHelper;

        public Player(string name, Race race, Color color, PlayerControlEnum control)
        {
            this.name = name;
            this.race = race;
            this.color = color;
            this.control = control;
        }

        #region Network

        /// <summary>
        /// True when both stand for the same connected user.
        /// </summary>
        public bool IsTheSameNetworkPlayer(Player player)
        {
            return deviceId == player.deviceId;
        }

        #endregion

        #region Start of the game

        /// <summary>
        /// Spends the civilisation points, one at a time, on abilities the user could choose.
        /// </summary>
        public void ChooseRandomAbilities()
        {
            for (int i = 0; i < Global.civilizationPoints; i++)
            {
                CivilizationAbilityEnum ability = Global.abilities[UnityEngine.Random.Range(0, Global.abilities.Count)].ability;
                CivilizationAbility ca = abilities.Find(a => a.ability == ability);
                if (ca == null)
                {
                    ca = new CivilizationAbility() { ability = ability };
                    abilities.Add(ca);
                }
                ca.value++;
            }
        }

        /// <summary>
        /// Takes one of the civilisations for this player and returns it.
        /// </summary>
        public Civilization ChooseRandomCivilization(List<Civilization> civilizations)
        {
            civilization = civilizations[UnityEngine.Random.Range(0, civilizations.Count)];
            abilities.AddRange(civilization.abilities);
            return civilization;
        }

        public void EarnTechnology(TechnologyTypeEnum technology)
        {
            technologies.Add(GameData.instance.GetTechnologyType(technology));
        }

        public void SetDiplomacy(Player player, DiplomacyTypeEnum diplomacyType)
        {
            diplomacy.Find(pd => pd.player == player).diplomacy = diplomacyType;
        }

        #endregion

        #region End of turn

        public List<TechnologyType> GetAvailableSearches()
        {
            return GameData.instance.technologyTypes.FindAll(t => t.type != TechnologyTypeEnum.None && !technologies.Exists(k => k.type == t.type));
        }

        /// <summary>
        /// The hexes from the unit's hex to its targetPosition, or null when there is no way.
        /// </summary>
        public List<HexData> GetUnitPath(Unit unit)
        {
            HexData target = HexWorld.instance.GetHexData(unit.targetPosition.Value);
            HexPath<HexData> path;
            if (unit.type.dimension == UnitDimensionEnum.Land)
                path = HexPathFinder.FindLandPath(unit.unitHexData, target, unit);
            else if (unit.type.dimension == UnitDimensionEnum.Naval)
                path = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, target, unit);
            else
                path = HexPathFinder.FindPath(unit.unitHexData, target);
            if (path == null)
                return null;
            List<HexData> hexes = path.GetPath();
            hexes.RemoveAt(0);
            return hexes;
        }

        #endregion

        #region Computer player

        public void DoEndOfTurn()
        {
            throw new NotImplementedException("#10");
        }

        public void UnitChooseNextAction(Unit unit)
        {
            throw new NotImplementedException("#10");
        }

        public void DoUnitAction(Unit unit)
        {
            throw new NotImplementedException("#10");
        }

        /// <summary>
        /// The best hex among hexes for a settler coming from origin, other than excluded; null
        /// when none fits.
        /// </summary>
        public HexData FindBestPlaceForSettler(HexData origin, List<HexData> hexes, bool avoidTerritories, HexData excluded, bool avoidUnits)
        {
            throw new NotImplementedException("#10");
        }

        /// <summary>
        /// The best hex for a settler within radius of position; null when none fits.
        /// </summary>
        public HexData FindBestPlaceForSettler(HexPoint position, int radius, bool avoidTerritories)
        {
            throw new NotImplementedException("#10");
        }

        /// <summary>
        /// Hexes around center, within radius, that a worker standing at from could improve.
        /// </summary>
        public List<HexData> GetPlacesToImprove(HexPoint center, HexPoint from, int radius)
        {
            throw new NotImplementedException("#10");
        }

        public TerrainImprovementTypeEnum SelectBestImprovement(HexData hex)
        {
            throw new NotImplementedException("#10");
        }

        public void ChooseCitiesConstruction()
        {
            throw new NotImplementedException("#10");
        }

        public void ConstructMostEquilibratedUnit(City city, UnitDimensionEnum dimension)
        {
            throw new NotImplementedException("#10");
        }

        public void CheckTacticals()
        {
            throw new NotImplementedException("#10");
        }

        public void PrepareAttack(Player target, int nbTurns)
        {
            throw new NotImplementedException("#10");
        }

        public int GetPower()
        {
            throw new NotImplementedException("#10");
        }

        public int GetArmyPower()
        {
            throw new NotImplementedException("#10");
        }

        public string GetNewCityName()
        {
            throw new NotImplementedException("#10");
        }

        #endregion

        #region Diplomacy

        public DiplomacyTypeEnum GetDiplomacy(Player player)
        {
            throw new NotImplementedException("#10");
        }

        public PlayerDiplomacy GetPlayerDiplomacy(Player player)
        {
            throw new NotImplementedException("#10");
        }

        /// <summary>
        /// What this player proposes to player, or null when it has nothing to propose.
        /// </summary>
        public PlayersDiplomacyProposition DiplomacyAnalyse(Player player)
        {
            throw new NotImplementedException("#10");
        }

        public DiplomacyPropositionResult ReceiveDiplomacyProposition(PlayersDiplomacyProposition proposition)
        {
            throw new NotImplementedException("#10");
        }

        #endregion
    }
}
