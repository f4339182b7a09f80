using System;
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.Net;
using DalreLor.Shared.UI;
using UnityEngine;
using DalreLor.Shared.Hex.Generator;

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
        public bool isAtWar { get { return diplomacy.Exists(d => d.diplomacy == DiplomacyTypeEnum.War && d.player.control != PlayerControlEnum.Barbarian); } }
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

        /// <summary>
        /// The computer player's own part of the end of turn: its cities grow and build, gold comes
        /// in and the research goes on (the cheapest technology available is searched). The
        /// barbarians' villages raise a barbarian every tenth turn while they have fewer than two
        /// each.
        /// </summary>
        public void DoEndOfTurn()
        {
            if (control == PlayerControlEnum.Barbarian)
            {
                foreach (City village in cities.ToArray())
                    if (Global.turnNumber % 10 == 0 && units.Count < 2 * cities.Count)
                        HexWorld.instance.PlaceUnit(UnitTypeEnum.Barbarian, village.position, this, village);
                return;
            }
            HexWorld.instance.DoCitiesActions(this);
            gold += goldPerTurn;
            if (currentSearch.type == TechnologyTypeEnum.None)
            {
                List<TechnologyType> searches = GetAvailableSearches();
                if (searches.Count == 0)
                    return;
                searches.Sort((a, b) => a.cost - b.cost);
                currentSearch = searches[0];
            }
            searchPoint += searchPointPerTurn;
            if (searchPoint >= currentSearch.cost)
            {
                searchPoint -= currentSearch.cost;
                EarnTechnology(currentSearch.type);
                currentSearch = GameData.instance.GetTechnologyType(TechnologyTypeEnum.None);
            }
        }

        /// <summary>
        /// Gives the unit its next order (Nothing when none fits). A unit of a tactical goes for
        /// its target. A settler goes to the best place it can reach within five hexes, a worker
        /// to the nearest hex of its player's territory to improve. A fighting unit attacks an enemy
        /// of its island next to it (within range when ranged); on land it else stays as the
        /// defender of the city it stands on, or goes to defend a city without defender (a
        /// barbarian goes for the nearest city of another player it can reach), or explores a
        /// free land hex of its island 3 to 5 hexes away (scouts only explore).
        /// </summary>
        public void UnitChooseNextAction(Unit unit)
        {
            unit.currentAction = UnitActionEnum.Nothing;
            unit.targetCity = null;
            unit.targetUnit = null;
            unit.targetPosition = null;
            if (unit.tactical != null)
            {
                unit.targetCity = unit.tactical.targetCity;
                unit.targetUnit = unit.tactical.targetUnit;
                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                unit.currentAction = unit.position.DistanceTo(unit.targetPosition.Value) <= Math.Max(1, unit.rangedAttackDistance) ? unit.tactical.action : UnitActionEnum.Move;
                return;
            }
            List<HexData> around = HexWorld.instance.GetHexDataInRadius(unit.position, 5).FindAll(h => h.map == unit.unitHexData.map);
            if (unit.type.type == UnitTypeEnum.Settler)
            {
                HexData place = FindBestPlaceForSettler(unit.unitHexData, around.FindAll(h => CanReach(unit, h)), true, null, true);
                if (place == null)
                    unit.nbTimesFindingNoPlace++;
                else
                    Order(unit, UnitActionEnum.Move, place.worldPosition);
                return;
            }
            if (unit.type.type == UnitTypeEnum.Worker)
            {
                List<HexData> places = GetPlacesToImprove(unit.position, unit.position, 5)
                    .FindAll(h => !units.Exists(u => u != unit && u.type.type == UnitTypeEnum.Worker && u.targetPosition == h.worldPosition));
                if (places.Count > 0)
                    Order(unit, UnitActionEnum.Move, places[0].worldPosition);
                return;
            }
            if (!IsFighting(unit))
                return;
            foreach (HexData hex in around.FindAll(h => h.worldPosition.DistanceTo(unit.position) <= Math.Max(1, unit.rangedAttackDistance)))
            {
                if (hex.units.Count > 0 && hex.units[0].owner != this && GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                    unit.targetUnit = hex.units[0];
                else if (hex.city != null && hex.city.owner != this && GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                    unit.targetCity = hex.city;
                else
                    continue;
                Order(unit, unit.rangedAttack > 0 ? UnitActionEnum.Bombarde : UnitActionEnum.Attack, hex.worldPosition);
                return;
            }
            if (unit.type.dimension != UnitDimensionEnum.Land || IsDefender(unit))
                return;
            City city = null;
            if (control == PlayerControlEnum.Barbarian)
            {
                foreach (Player player in Global.players)
                    foreach (City c in player.cities)
                        if (player != this && c.cityHexData.map == unit.unitHexData.map && (city == null || c.position.DistanceTo(unit.position) < city.position.DistanceTo(unit.position))
                            && CanReach(unit, c.cityHexData))
                            city = c;
                unit.targetCity = city;
            }
            else if (CanDefend(unit))
                city = cities.Find(c => c.cityHexData.map == unit.unitHexData.map && !c.cityHexData.units.Exists(CanDefend)
                    && !units.Exists(u => u.currentAction == UnitActionEnum.Defend && u.targetPosition == c.position));
            if (city != null)
            {
                Order(unit, control == PlayerControlEnum.Barbarian ? UnitActionEnum.Move : UnitActionEnum.Defend, city.position);
                return;
            }
            around = around.FindAll(h => CanSettle(h) && h.units.Count == 0 && h.city == null && h.worldPosition.DistanceTo(unit.position) >= 3);
            if (around.Count > 0)
                Order(unit, UnitActionEnum.Move, around[UnityEngine.Random.Range(0, around.Count)].worldPosition);
        }

        /// <summary>
        /// True when the land unit finds a way to hex.
        /// </summary>
        private static bool CanReach(Unit unit, HexData hex)
        {
            return HexPathFinder.FindLandPath(unit.unitHexData, hex, unit) != null;
        }

        private static void Order(Unit unit, UnitActionEnum action, HexPoint target)
        {
            unit.currentAction = action;
            unit.targetPosition = target;
        }

        private static bool IsFighting(Unit unit)
        {
            return unit.attack > 0 || unit.rangedAttack > 0;
        }

        /// <summary>
        /// Fighting units defend cities, but scouts explore.
        /// </summary>
        private static bool CanDefend(Unit unit)
        {
            return IsFighting(unit) && unit.type.type != UnitTypeEnum.Scout;
        }

        /// <summary>
        /// True for the first unit that can defend standing on a city of its owner, barbarians aside.
        /// </summary>
        private bool IsDefender(Unit unit)
        {
            HexData hex = unit.unitHexData;
            return control != PlayerControlEnum.Barbarian && hex.city != null && hex.city.owner == this && hex.units.Find(CanDefend) == unit;
        }

        /// <summary>
        /// Land where a city can stand: neither water nor mountain nor ice.
        /// </summary>
        private static bool CanSettle(HexData hex)
        {
            switch (hex.biome)
            {
                case BiomeEnum.Ocean: case BiomeEnum.Coast: case BiomeEnum.Lake: case BiomeEnum.OceanDeep:
                case BiomeEnum.Sea: case BiomeEnum.ThemeLake: case BiomeEnum.Mountain: case BiomeEnum.Ice:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Does the unit's work where it stands; its order is None when it has none there. A
        /// settler founds a city on a place that fits and is used up (its hit points drop to 0,
        /// so the end of turn removes it); a worker starts the best improvement of a hex of its
        /// player's territory; the defender of a city stays in it (Nothing).
        /// </summary>
        public void DoUnitAction(Unit unit)
        {
            HexData hex = unit.unitHexData;
            unit.currentAction = UnitActionEnum.None;
            if (unit.type.type == UnitTypeEnum.Settler)
            {
                if (FindBestPlaceForSettler(hex, new List<HexData>() { hex }, true, null, true) != null)
                {
                    HexWorld.instance.PlaceCity(HexWorld.instance.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y), hex.worldPosition, civilizationAge.age, 1, GetNewCityName(), this);
                    unit.currentHitPoints = 0;
                    unit.currentMovePoints = 0;
                    unit.currentAction = UnitActionEnum.Nothing;
                }
            }
            else if (unit.type.type == UnitTypeEnum.Worker)
            {
                if (hex.territory != null && hex.territory.owner == this && SelectBestImprovement(hex) != TerrainImprovementTypeEnum.None)
                {
                    unit.improvement = SelectBestImprovement(hex);
                    unit.turnsForEndingAction = 8;
                    unit.currentMovePoints = 0;
                    unit.currentAction = UnitActionEnum.Improve;
                }
            }
            else if (IsDefender(unit))
            {
                unit.currentAction = UnitActionEnum.Nothing;
            }
        }

        /// <summary>
        /// The best hex among hexes for a settler coming from origin, other than excluded; null
        /// when none fits. A hex fits when a city can stand on it, no city is within three hexes,
        /// and (as asked) it is out of any territory and holds no unit of another player. Each
        /// neighbour scores two when fertile (grassland, plain, forest, hill), one when any other
        /// but desert, mountain or ice; the distance from origin is taken off.
        /// </summary>
        public HexData FindBestPlaceForSettler(HexData origin, List<HexData> hexes, bool avoidTerritories, HexData excluded, bool avoidUnits)
        {
            HexData best = null;
            int bestScore = int.MinValue;
            foreach (HexData hex in hexes)
            {
                if (hex == excluded || !CanSettle(hex) || (avoidTerritories && hex.territory != null)
                    || (avoidUnits && hex.units.Exists(u => u.owner != this))
                    || Global.players.Exists(p => p.cities.Exists(c => c.position.DistanceTo(hex.worldPosition) <= 3)))
                    continue;
                int score = -origin.worldPosition.DistanceTo(hex.worldPosition);
                foreach (HexData n in hex.neighbors)
                {
                    if (n == null || n.biome == BiomeEnum.Desert || n.biome == BiomeEnum.Mountain || n.biome == BiomeEnum.Ice)
                        continue;
                    score += n.biome == BiomeEnum.Grassland || n.biome == BiomeEnum.Plain || n.biome == BiomeEnum.Forest || n.biome == BiomeEnum.Hill ? 2 : 1;
                }
                if (score > bestScore)
                {
                    best = hex;
                    bestScore = score;
                }
            }
            return best;
        }

        /// <summary>
        /// The best hex for a settler within radius of position; null when none fits.
        /// </summary>
        public HexData FindBestPlaceForSettler(HexPoint position, int radius, bool avoidTerritories)
        {
            return FindBestPlaceForSettler(HexWorld.instance.GetHexData(position), HexWorld.instance.GetHexDataInRadius(position, radius), avoidTerritories, null, true);
        }

        /// <summary>
        /// Hexes around center, within radius, that a worker standing at from could improve: those
        /// of this player's territory with an improvement to build, the nearest to from first.
        /// </summary>
        public List<HexData> GetPlacesToImprove(HexPoint center, HexPoint from, int radius)
        {
            List<HexData> hexes = HexWorld.instance.GetHexDataInRadius(center, radius)
                .FindAll(h => h.territory != null && h.territory.owner == this && SelectBestImprovement(h) != TerrainImprovementTypeEnum.None);
            hexes.Sort((a, b) => a.worldPosition.DistanceTo(from) - b.worldPosition.DistanceTo(from));
            return hexes;
        }

        /// <summary>
        /// The improvement for the biome of a hex without city or improvement: a farm on grassland
        /// and plain, a mine on hill, a lumber mill in forest, a trading post in desert and tundra;
        /// None elsewhere.
        /// </summary>
        public TerrainImprovementTypeEnum SelectBestImprovement(HexData hex)
        {
            if (hex.city != null || hex.terrainImprovement != null)
                return TerrainImprovementTypeEnum.None;
            switch (hex.biome)
            {
                case BiomeEnum.Grassland: case BiomeEnum.Plain: return TerrainImprovementTypeEnum.Farm;
                case BiomeEnum.Hill: return TerrainImprovementTypeEnum.Mine;
                case BiomeEnum.Forest: return TerrainImprovementTypeEnum.Lumber_Mill;
                case BiomeEnum.Desert: case BiomeEnum.Tundra: return TerrainImprovementTypeEnum.Trading_Post;
            }
            return TerrainImprovementTypeEnum.None;
        }

        /// <summary>
        /// Gives each city without construction one: a settler while the player has fewer than five
        /// cities and no settler (built or in construction), else a fighting unit while no unit
        /// that can defend stands in the city, else a worker while the player has fewer workers
        /// than cities, else a fighting unit.
        /// </summary>
        public void ChooseCitiesConstruction()
        {
            foreach (City city in cities)
            {
                if (city.constructType != ConstructTypeEnum.Nothing)
                    continue;
                UnitTypeEnum civil = UnitTypeEnum.None;
                if (cities.Count < 5 && CountUnits(UnitTypeEnum.Settler) == 0)
                    civil = UnitTypeEnum.Settler;
                else if (city.cityHexData.units.Exists(CanDefend) && CountUnits(UnitTypeEnum.Worker) < cities.Count)
                    civil = UnitTypeEnum.Worker;
                UnitType type = city.GetAvailableUnits().Find(u => u.type == civil);
                if (type == null)
                {
                    ConstructMostEquilibratedUnit(city, UnitDimensionEnum.Land);
                    continue;
                }
                city.constructType = ConstructTypeEnum.Unit;
                city.unitInConstruction = type;
                city.buildingInConstruction = null;
            }
        }

        /// <summary>
        /// The player's units of that type, with those in construction in its cities.
        /// </summary>
        private int CountUnits(UnitTypeEnum type)
        {
            return units.FindAll(u => u.type.type == type).Count
                + cities.FindAll(c => c.constructType == ConstructTypeEnum.Unit && c.unitInConstruction.type == type).Count;
        }

        /// <summary>
        /// Builds in city the fighting unit of that dimension that keeps the army most balanced:
        /// each type the city can build scores its attack, ranged attack and defence per cost,
        /// divided by one more than the player's units of that type. The construction is kept
        /// when no type fits.
        /// </summary>
        public void ConstructMostEquilibratedUnit(City city, UnitDimensionEnum dimension)
        {
            List<SortedUnitForConstruction> sorted = new List<SortedUnitForConstruction>();
            foreach (UnitType ut in city.GetAvailableUnits())
            {
                if (ut.dimension != dimension || ut.attack + ut.rangedAttack + ut.transportCapacity == 0)
                    continue;
                SortedUnitForConstruction s;
                s.unitType = ut;
                s.points = (ut.attack + ut.rangedAttack + ut.defense) / (float)Math.Max(1, ut.cost) / (1 + units.FindAll(u => u.type.type == ut.type).Count);
                sorted.Add(s);
            }
            if (sorted.Count == 0)
                return;
            sorted.Sort((a, b) => b.points.CompareTo(a.points));
            city.constructType = ConstructTypeEnum.Unit;
            city.unitInConstruction = sorted[0].unitType;
            city.buildingInConstruction = null;
        }

        /// <summary>
        /// Drops the tacticals that are over (no unit left, target city taken or destroyed, target
        /// unit dead, no more war with the target's owner); their units are left without order
        /// (None). The others count their power again from their units still alive.
        /// </summary>
        public void CheckTacticals()
        {
            foreach (Tactical tac in tacticals.ToArray())
            {
                tac.units.RemoveAll(u => !units.Contains(u));
                Player target = tac.targetCity != null ? tac.targetCity.owner : tac.targetUnit.owner;
                tac.currentPower = 0;
                tac.units.ForEach(u => tac.currentPower += Power(u));
                if (tac.units.Count > 0 && target != this && GetDiplomacy(target) == DiplomacyTypeEnum.War
                    && (tac.targetCity != null ? target.cities.Contains(tac.targetCity) : target.units.Contains(tac.targetUnit)))
                    continue;
                foreach (Unit unit in tac.units)
                {
                    unit.tactical = null;
                    unit.currentAction = UnitActionEnum.None;
                    unit.targetCity = null;
                    unit.targetUnit = null;
                    unit.targetPosition = null;
                }
                tacticals.Remove(tac);
            }
        }

        /// <summary>
        /// Declares war on target (on both sides) and sends against its city nearest to this
        /// player's first free unit (or, without city, its nearest unit) every free fighting land
        /// unit of the same island that can get there within nbTurns, as one tactical. Free: in no
        /// tactical and not a city's defender. No tactical when no unit can go.
        /// </summary>
        public void PrepareAttack(Player target, int nbTurns)
        {
            SetDiplomacy(target, DiplomacyTypeEnum.War);
            target.SetDiplomacy(this, DiplomacyTypeEnum.War);
            List<Unit> free = units.FindAll(u => u.tactical == null && u.transportedInUnit == null && u.type.dimension == UnitDimensionEnum.Land && IsFighting(u) && !IsDefender(u));
            if (free.Count == 0)
                return;
            HexPoint from = free[0].position;
            Tactical tac = new Tactical() { action = UnitActionEnum.Attack };
            foreach (City city in target.cities)
                if (tac.targetCity == null || city.position.DistanceTo(from) < tac.targetCity.position.DistanceTo(from))
                    tac.targetCity = city;
            if (tac.targetCity == null)
                foreach (Unit unit in target.units)
                    if (unit.transportedInUnit == null && (tac.targetUnit == null || unit.position.DistanceTo(from) < tac.targetUnit.position.DistanceTo(from)))
                        tac.targetUnit = unit;
            if (tac.targetCity == null && tac.targetUnit == null)
                return;
            HexData hex = tac.targetCity != null ? tac.targetCity.cityHexData : tac.targetUnit.unitHexData;
            foreach (Unit unit in free)
            {
                if (unit.unitHexData.map != hex.map || unit.position.DistanceTo(hex.worldPosition) > nbTurns * unit.movePoints)
                    continue;
                tac.units.Add(unit);
                tac.currentPower += Power(unit);
                unit.tactical = tac;
                UnitChooseNextAction(unit);
            }
            if (tac.units.Count > 0)
                tacticals.Add(tac);
        }

        /// <summary>
        /// The army power, two points per citizen and one per technology.
        /// </summary>
        public int GetPower()
        {
            int power = GetArmyPower() + technologies.Count;
            foreach (City city in cities)
                power += 2 * city.size;
            return power;
        }

        /// <summary>
        /// The units' attacks (each its ranged one when stronger), as a tactical counts its power.
        /// </summary>
        public int GetArmyPower()
        {
            int power = 0;
            foreach (Unit unit in units)
                power += Power(unit);
            return power;
        }

        private static int Power(Unit unit)
        {
            return unit.rangedAttack > unit.attack ? unit.rangedAttack : unit.attack;
        }

        /// <summary>
        /// The first name of the civilisation's list that no city bears; past the list (or
        /// without civilisation) the player's name and the number of its new city.
        /// </summary>
        public string GetNewCityName()
        {
            string cityName = civilization == null ? null : civilization.cities.Find(n => !Global.players.Exists(p => p.cities.Exists(c => c.name == n)));
            return cityName ?? name + " " + (cities.Count + 1);
        }

        #endregion

        #region Diplomacy

        /// <summary>
        /// This player's relation with player; the barbarians and everyone else are at war.
        /// </summary>
        public DiplomacyTypeEnum GetDiplomacy(Player player)
        {
            if (player != this && (control == PlayerControlEnum.Barbarian || player.control == PlayerControlEnum.Barbarian))
                return DiplomacyTypeEnum.War;
            return GetPlayerDiplomacy(player).diplomacy;
        }

        /// <summary>
        /// This player's record of its relation with player, added (Unknown) when it has none.
        /// </summary>
        public PlayerDiplomacy GetPlayerDiplomacy(Player player)
        {
            PlayerDiplomacy pd = diplomacy.Find(d => d.player == player);
            if (pd == null)
            {
                pd = new PlayerDiplomacy() { player = player, diplomacy = DiplomacyTypeEnum.Unknown };
                diplomacy.Add(pd);
            }
            return pd;
        }

        /// <summary>
        /// What this player proposes to player, or null when it has nothing to propose: nothing
        /// within five turns of their last communication, nor to an ally; at war, peace (treaty
        /// None) unless this army is the stronger; at peace, a tribute of a quarter of player's
        /// gold (at least 2) when this army is more than twice as strong, else friendship;
        /// between friends, alliance.
        /// </summary>
        public PlayersDiplomacyProposition DiplomacyAnalyse(Player player)
        {
            PlayerDiplomacy pd = GetPlayerDiplomacy(player);
            if (Global.turnNumber - pd.lastCommunication < 5 || pd.diplomacy == DiplomacyTypeEnum.Ally
                || (pd.diplomacy == DiplomacyTypeEnum.War && GetArmyPower() > player.GetArmyPower()))
                return null;
            PlayersDiplomacyProposition proposition = new PlayersDiplomacyProposition();
            proposition.player1.player = this;
            proposition.player2.player = player;
            if (pd.diplomacy == DiplomacyTypeEnum.War)
                proposition.player1.treaty = DiplomacyTypeEnum.None;
            else if (pd.diplomacy == DiplomacyTypeEnum.None && GetArmyPower() > 2 * player.GetArmyPower())
                proposition.player2.point = Math.Max(2, player.gold / 4);
            else
                proposition.player1.treaty = pd.diplomacy == DiplomacyTypeEnum.None ? DiplomacyTypeEnum.Friend : DiplomacyTypeEnum.Ally;
            return proposition;
        }

        /// <summary>
        /// This player's answer to the proposition of prop.player1's player, recorded as its last
        /// communication with it. A treaty is accepted from a player at least half as powerful; a
        /// tribute is paid when this player has the gold and the proposer's army is the stronger.
        /// </summary>
        public DiplomacyPropositionResult ReceiveDiplomacyProposition(PlayersDiplomacyProposition proposition)
        {
            Player proposer = proposition.player1.player;
            DiplomacyPropositionResult result = new DiplomacyPropositionResult();
            result.result = (proposition.player1.treaty == null || 2 * proposer.GetPower() >= GetPower())
                && (proposition.player2.point == 0 || (gold >= proposition.player2.point && proposer.GetArmyPower() > GetArmyPower()));
            result.diplomacyResult = result.result ? proposition.player1.treaty : null;
            result.message = result.result ? "Accepted" : "Refused";
            PlayerDiplomacy pd = GetPlayerDiplomacy(proposer);
            pd.lastCommunication = Global.turnNumber;
            pd.lastProposition = proposition;
            pd.lastPropositionResult = result;
            return result;
        }

        #endregion
    }
}
