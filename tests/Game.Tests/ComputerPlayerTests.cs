using System;
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The computer players' decisions on a small hand-built world.
    /// </summary>
    public class ComputerPlayerTests : IDisposable
    {
        readonly HexWorld _world;
        readonly Player _ai;
        readonly Player _other;

        public ComputerPlayerTests()
        {
            EngineLoop.Reset();
            Global.ClearVariables();
            new GameObject("GameData", typeof(GameData));
            GameObject go = new GameObject("World");
            go.SetActive(false);
            _world = go.AddComponent<HexWorld>();
            _world.hexSize = 1f;
            go.SetActive(true);
            _ai = NewPlayer("AI");
            _ai.civilization = new Civilization() { cities = new List<string>() { "Rome", "Antium" } };
            _other = NewPlayer("Other");
            // As the game's start, each knows the other (Unknown).
            _ai.GetPlayerDiplomacy(_other);
            _other.GetPlayerDiplomacy(_ai);
        }

        public void Dispose()
        {
            Global.ClearVariables();
            EngineLoop.Reset();
        }

        static Player NewPlayer(string name)
        {
            Player player = new Player(name, new Race(), Color.red, PlayerControlEnum.IA);
            Global.players.Add(player);
            return player;
        }

        /// <summary>
        /// The world's grid from rows of '.' (grassland), '^' (hill) and '~' (ocean), odd rows
        /// shifted right, with the neighbours of each hex.
        /// </summary>
        void Grid(params string[] rows)
        {
            HexData[,] hexes = TestWorld.Hexes(rows);
            foreach (HexData hex in hexes)
                foreach (HexData other in hexes)
                    if (hex.worldPosition.DistanceTo(other.worldPosition) == 1)
                        hex.neighbors[hex.neighbors.IndexOf(null)] = other;
            TestWorld.SetGrid(_world, hexes);
        }

        Unit Place(UnitTypeEnum type, int x, int y, Player owner)
        {
            return _world.PlaceUnit(type, new HexPoint(x, y), owner);
        }

        static void Move(Unit unit, HexData hex)
        {
            unit.unitHexData.units.Remove(unit);
            hex.units.Add(unit);
            unit.unitHexData = hex;
            unit.position = hex.worldPosition;
        }

        City City(int x, int y, Player owner)
        {
            return _world.PlaceCity(Vector3.zero, new HexPoint(x, y), CivilizationAgeEnum.Ancien, 1, owner.name, owner);
        }

        /// <summary>
        /// What End Turn reaches: the user first among the players, with one idle warrior at (x, y),
        /// the panels, texts and camera of the scene.
        /// </summary>
        void UserAndPanels(int x, int y)
        {
            Global.userPlayer = new Player("User", new Race(), Color.blue, PlayerControlEnum.Human);
            Global.players.Insert(0, Global.userPlayer);
            Place(UnitTypeEnum.Warrior, x, y, Global.userPlayer).currentAction = UnitActionEnum.Nothing;
            Global.gameState = Global.GameStateEnum.World;
            _world.enabled = false;
            TestWorld.EndOfTurnPanels(_world);
            _world.translationManager = _world.gameObject.AddComponent<TranslationManager>();
            _world.txtGold = _world.txtTurnNumber = new GameObject("Text").AddComponent<UnityEngine.UI.Text>();
            TestWorld.SetField(_world, "_camHelper", new GameObject("Camera").AddComponent<CameraHelper>());
        }

        void EndTurn()
        {
            _world.DoEndOfTurn();
            Assert.True(EngineLoop.RunUntil(() => !_world.isEndOfTurn, 10000000));
        }

        [Fact]
        public void SettlerGoesToTheBestPlaceAwayFromWaterAndCitiesAndFoundsACityThere()
        {
            Grid("~~~~~~~~~~",
                 "~~......^~",
                 "~~.......~",
                 "~~.......~",
                 "~~~~~~~~~~");
            City(8, 2, _other);
            Unit settler = Place(UnitTypeEnum.Settler, 2, 1, _ai);

            HexData place = _ai.FindBestPlaceForSettler(settler.position, 3, true);
            Assert.Equal(new HexPoint(3, 2), place.worldPosition);
            Assert.Null(_ai.FindBestPlaceForSettler(settler.unitHexData, new List<HexData>() { place }, true, place, true));

            _ai.UnitChooseNextAction(settler);
            Assert.Equal(UnitActionEnum.Move, settler.currentAction);
            Assert.Equal(place.worldPosition, settler.targetPosition);

            // Where it stands a city cannot be founded: the settler has no order there.
            settler.unitHexData.biome = BiomeEnum.Mountain;
            _ai.DoUnitAction(settler);
            Assert.Equal(UnitActionEnum.None, settler.currentAction);
            Assert.Empty(_ai.cities);

            Move(settler, place);
            _ai.DoUnitAction(settler);
            Assert.Equal("Rome", place.city.name);
            Assert.Same(_ai, place.city.owner);
            Assert.Equal(0, settler.currentHitPoints);

            // No place left: the settler does nothing and counts it.
            Unit late = Place(UnitTypeEnum.Settler, 6, 1, _ai);
            _ai.UnitChooseNextAction(late);
            Assert.Equal(UnitActionEnum.Nothing, late.currentAction);
            Assert.Equal(1, late.nbTimesFindingNoPlace);
        }

        [Fact]
        public void SettlerAndBarbarianLeaveWhatTheyCannotReachForWhatTheyCan()
        {
            // A strip of land, cut by water from a wider land.
            Grid(".~.....", ".~.....", ".~.....", ".~.....", ".~.....", ".~.....", ".~.....", ".~.....");
            // The best place lies over the water: the settler takes the best on its strip.
            Unit settler = Place(UnitTypeEnum.Settler, 0, 0, _ai);
            Assert.Equal(2, _ai.FindBestPlaceForSettler(settler.position, 5, true).worldPosition.x);
            _ai.UnitChooseNextAction(settler);
            Assert.Equal(UnitActionEnum.Move, settler.currentAction);
            Assert.Equal(new HexPoint(0, 1), settler.targetPosition);

            // The nearest city lies over the water: the barbarian goes for the other.
            Player barbarians = NewPlayer("Barbarians");
            barbarians.control = PlayerControlEnum.Barbarian;
            City(2, 0, _other);
            City reachable = City(0, 7, _other);
            Unit barbarian = Place(UnitTypeEnum.Barbarian, 0, 2, barbarians);
            barbarians.UnitChooseNextAction(barbarian);
            Assert.Equal(UnitActionEnum.Move, barbarian.currentAction);
            Assert.Same(reachable, barbarian.targetCity);
        }

        [Fact]
        public void WorkersAndFightingUnitsGetFittingOrders()
        {
            Grid("~~~~~~~~~~",
                 "~....^...~",
                 "~........~",
                 "~........~",
                 "~~~~~~~~~~");
            City city = City(5, 2, _ai);
            // A worker improves the hex of its city's territory nearest to it: its own first.
            Unit worker = Place(UnitTypeEnum.Worker, 5, 1, _ai);
            _ai.UnitChooseNextAction(worker);
            Assert.Equal(UnitActionEnum.Move, worker.currentAction);
            Assert.Equal(worker.position, worker.targetPosition);
            _ai.DoUnitAction(worker);
            Assert.Equal(UnitActionEnum.Improve, worker.currentAction);
            Assert.Equal(TerrainImprovementTypeEnum.Mine, worker.improvement);
            // A second worker leaves the hex the first one works to another.
            Unit worker2 = Place(UnitTypeEnum.Worker, 5, 1, _ai);
            _ai.UnitChooseNextAction(worker2);
            Assert.Equal(1, worker2.targetPosition.Value.DistanceTo(worker.position));
            Assert.Same(city, _world.GetHexData(worker2.targetPosition.Value).territory);

            // A city without defender calls a fighting unit; once in, the unit stays.
            Unit warrior = Place(UnitTypeEnum.Warrior, 2, 2, _ai);
            _ai.UnitChooseNextAction(warrior);
            Assert.Equal(UnitActionEnum.Defend, warrior.currentAction);
            Assert.Equal(city.position, warrior.targetPosition);
            Move(warrior, city.cityHexData);
            _ai.DoUnitAction(warrior);
            Assert.Equal(UnitActionEnum.Nothing, warrior.currentAction);
            // A second one explores the land nearby.
            Unit scout = Place(UnitTypeEnum.Scout, 2, 2, _ai);
            _ai.UnitChooseNextAction(scout);
            Assert.Equal(UnitActionEnum.Move, scout.currentAction);
            Assert.NotEqual(BiomeEnum.Ocean, _world.GetHexData(scout.targetPosition.Value).biome);

            // An enemy within two hexes is attacked, and barbarians are everybody's enemy.
            Player barbarians = NewPlayer("Barbarians");
            barbarians.control = PlayerControlEnum.Barbarian;
            Unit barbarian = Place(UnitTypeEnum.Barbarian, 3, 2, barbarians);
            _ai.UnitChooseNextAction(scout);
            Assert.Equal(UnitActionEnum.Attack, scout.currentAction);
            Assert.Same(barbarian, scout.targetUnit);
            Unit archer = Place(UnitTypeEnum.Archer, 2, 3, _ai);
            _ai.UnitChooseNextAction(archer);
            Assert.Equal(UnitActionEnum.Bombarde, archer.currentAction);
            barbarians.UnitChooseNextAction(barbarian);
            Assert.Equal(UnitActionEnum.Attack, barbarian.currentAction);
            // A village raises a barbarian every tenth turn, up to two per village.
            City(8, 3, barbarians);
            Global.turnNumber = 10;
            barbarians.DoEndOfTurn();
            barbarians.DoEndOfTurn();
            Assert.Equal(2, barbarians.units.Count);
        }

        [Fact]
        public void EveryCityGetsAConstructionAndTheArmyStaysBalanced()
        {
            Grid("..........");
            City first = City(0, 0, _ai);
            City second = City(4, 0, _ai);
            City third = City(8, 0, _ai);
            Place(UnitTypeEnum.Archer, 8, 0, _ai);

            _ai.ChooseCitiesConstruction();
            Assert.All(_ai.cities, c => Assert.Equal(ConstructTypeEnum.Unit, c.constructType));
            // A settler first; then a city without defender gets the fighting unit the army lacks
            // most (a warrior, an archer being there), a defended one a worker.
            Assert.Equal(UnitTypeEnum.Settler, first.unitInConstruction.type);
            Assert.Equal(UnitTypeEnum.Warrior, second.unitInConstruction.type);
            Assert.Equal(UnitTypeEnum.Worker, third.unitInConstruction.type);
        }

        [Fact]
        public void DiplomacyPropositionsAreAnsweredRecordedAndCarriedOut()
        {
            Grid("....");
            City(0, 0, _ai).cityHexData.resourceType = ResourceTypeEnum.Iron;
            _world.diplomacyObject = new GameObject("Diplomacy");
            _world.diplomacyObject.SetActive(false);
            Global.turnNumber = 10;
            _ai.SetDiplomacy(_other, DiplomacyTypeEnum.None);
            _other.SetDiplomacy(_ai, DiplomacyTypeEnum.None);
            Place(UnitTypeEnum.Warrior, 0, 0, _ai);
            Place(UnitTypeEnum.Warrior, 3, 0, _other);

            // Equals at peace: friendship, accepted.
            PlayersDiplomacyProposition friendship = _ai.DiplomacyAnalyse(_other);
            Assert.Equal(DiplomacyTypeEnum.Friend, friendship.player1.treaty);
            DiplomacyPropositionResult result = _other.ReceiveDiplomacyProposition(friendship);
            Assert.True(result.result);
            PlayerDiplomacy record = _other.GetPlayerDiplomacy(_ai);
            Assert.Same(friendship, record.lastProposition);
            Assert.Equal(10, record.lastCommunication);
            Assert.True(record.lastPropositionResult.result);
            _world.AcceptDiplomacyProposition(friendship, result);
            Assert.Equal(DiplomacyTypeEnum.Friend, _ai.GetDiplomacy(_other));
            Assert.Equal(DiplomacyTypeEnum.Friend, _other.GetDiplomacy(_ai));
            // The receiver keeps quiet for five turns after.
            Assert.Null(_other.DiplomacyAnalyse(_ai));
            // Friends trade: a gold a turn for the iron the other lacks.
            _world.CheckCommercialExchanges();
            Assert.Equal(1, _ai.gold);
            Assert.Equal(0, _other.gold);

            // Three times as strong and at peace: a tribute is asked, paid when there is gold.
            _ai.SetDiplomacy(_other, DiplomacyTypeEnum.None);
            Place(UnitTypeEnum.Archer, 0, 0, _ai);
            Place(UnitTypeEnum.Warrior, 1, 0, _ai);
            PlayersDiplomacyProposition tribute = _ai.DiplomacyAnalyse(_other);
            Assert.Null(tribute.player1.treaty);
            Assert.Equal(2, tribute.player2.point);
            Assert.False(_other.ReceiveDiplomacyProposition(tribute).result);
            _other.gold = 40;
            tribute = _ai.DiplomacyAnalyse(_other);
            Assert.Equal(10, tribute.player2.point);
            result = _other.ReceiveDiplomacyProposition(tribute);
            Assert.True(result.result);
            _world.AcceptDiplomacyProposition(tribute, result);
            Assert.Equal(30, _other.gold);
            Assert.Equal(11, _ai.gold);

            // At war, the weaker asks for peace, which the stronger refuses.
            _ai.SetDiplomacy(_other, DiplomacyTypeEnum.War);
            _other.SetDiplomacy(_ai, DiplomacyTypeEnum.War);
            Assert.Null(_ai.DiplomacyAnalyse(_other));
            Global.turnNumber = 20;
            PlayersDiplomacyProposition peace = _other.DiplomacyAnalyse(_ai);
            Assert.Equal(DiplomacyTypeEnum.None, peace.player1.treaty);
            Assert.False(_ai.ReceiveDiplomacyProposition(peace).result);
            // A proposition to the user opens the diplomacy panel and is recorded.
            _world.ShowDiplomacy(peace);
            Assert.True(_world.diplomacyObject.activeSelf);
            Assert.Same(peace, _other.GetPlayerDiplomacy(_ai).lastProposition);
            Assert.Null(_other.DiplomacyAnalyse(_ai));
        }

        /// <summary>
        /// End Turn pressed with the user (one idle warrior) and the two computer players at war;
        /// a worker of the first ends its farm on a hex with wheat.
        /// </summary>
        [Fact]
        public void AtWarWithAWeakerNeighbourTheEndOfTurnPreparesAnAttackAndDropsItAtPeace()
        {
            Grid("..........",
                 "..........");
            UserAndPanels(0, 1);

            City mine = City(1, 0, _ai);
            Unit defender = Place(UnitTypeEnum.Warrior, 1, 0, _ai);
            Unit warrior = Place(UnitTypeEnum.Warrior, 2, 1, _ai);
            Unit worker = Place(UnitTypeEnum.Worker, 0, 0, _ai);
            worker.currentAction = UnitActionEnum.Improve;
            worker.improvement = TerrainImprovementTypeEnum.Farm;
            worker.turnsForEndingAction = 1;
            worker.unitHexData.resourceType = ResourceTypeEnum.Wheat;
            City near = City(6, 0, _other);
            City(9, 1, _other);
            _ai.SetDiplomacy(_other, DiplomacyTypeEnum.War);
            _other.SetDiplomacy(_ai, DiplomacyTypeEnum.War);
            Global.turnNumber = 10;

            EndTurn();
            Tactical tactical = Assert.Single(_ai.tacticals);
            Assert.Same(near, tactical.targetCity);
            Assert.Equal(new List<Unit>() { warrior }, tactical.units);
            Assert.Equal(2, tactical.currentPower);
            Assert.Same(tactical, warrior.tactical);
            Assert.Null(defender.tactical);
            Assert.Equal(2, warrior.position.DistanceTo(near.position));
            Assert.Same(near, warrior.targetCity);
            Assert.Equal(TerrainImprovementTypeEnum.Farm, _world.GetHexData(0, 0).terrainImprovement.type);
            Assert.Equal(ResourceTypeEnum.Wheat, _world.GetHexData(0, 0).terrainImprovement.resource);
            Assert.Equal(UnitTypeEnum.Settler, mine.unitInConstruction.type);
            Assert.Equal(UnitTypeEnum.Settler, near.unitInConstruction.type);
            // Research: one of the cheapest technologies, with this turn's points.
            Assert.Equal(20, _ai.currentSearch.cost);
            Assert.True(_ai.searchPoint > 0);
            // Then the weaker asked for peace, which the stronger (not twice as powerful) accepted:
            // both recorded it, and the tactical is dropped.
            Assert.Equal(DiplomacyTypeEnum.None, _ai.GetPlayerDiplomacy(_other).lastProposition.player1.treaty);
            Assert.True(_other.GetPlayerDiplomacy(_ai).lastPropositionResult.result);
            Assert.Equal(DiplomacyTypeEnum.None, _ai.GetDiplomacy(_other));
            Assert.Equal(DiplomacyTypeEnum.None, _other.GetDiplomacy(_ai));
            _ai.CheckTacticals();
            Assert.Empty(_ai.tacticals);
            Assert.Null(warrior.tactical);
            Assert.Equal(UnitActionEnum.None, warrior.currentAction);
        }

        /// <summary>
        /// A settler with no place left on its island: while its coastal city is under attack it
        /// waits; then the city builds a cargo ship, which carries it over the sea to the other
        /// island, where it founds a city. The next one boards the ship at sea.
        /// </summary>
        [Fact]
        public void SettlerWithNoPlaceLeftIsCarriedByACargoShipToAnotherIsland()
        {
            Grid("~~~~~~~~~~~~~~",
                 "~..~~~.......~",
                 "~..~~~.......~",
                 "~..~~~.......~",
                 "~~~~~~~~~~~~~~");
            UserAndPanels(12, 1);
            City home = City(2, 2, _ai);
            Assert.Equal(1, home.distanceToOcean);
            Assert.Contains(home.GetAvailableUnits(), u => u.type == UnitTypeEnum.WorkBoat);
            Assert.Contains(home.GetAvailableUnits(), u => u.type == UnitTypeEnum.CargoShip);
            Unit settler = Place(UnitTypeEnum.Settler, 1, 1, _ai);
            settler.currentAction = UnitActionEnum.Nothing;
            settler.nbTimesFindingNoPlace = 4;
            // The other player, at war and playing first, attacks the city with a warrior.
            Global.players.Remove(_ai);
            Global.players.Add(_ai);
            _ai.SetDiplomacy(_other, DiplomacyTypeEnum.War);
            _other.SetDiplomacy(_ai, DiplomacyTypeEnum.War);
            Place(UnitTypeEnum.Warrior, 2, 3, _other);
            Place(UnitTypeEnum.Worker, 12, 3, _other);

            EndTurn();
            Assert.True(home.hp < DalreLor.Shared.Game.City.MaxHitPoints);
            Assert.Equal(UnitActionEnum.Nothing, settler.currentAction);
            Assert.NotEqual(UnitTypeEnum.CargoShip, home.unitInConstruction.type);
            Assert.False(home.isAttacked);

            // No more attack: the city is told to build a ship; the settler goes to wait in it.
            EndTurn();
            Assert.Equal(UnitTypeEnum.CargoShip, home.unitInConstruction.type);
            Assert.Equal(UnitActionEnum.WaitOnUnit, settler.currentAction);
            Assert.Equal(home.position, settler.position);

            home.productionStock = 60;
            EndTurn();
            Unit ship = _ai.units.Find(u => u.type.type == UnitTypeEnum.CargoShip);
            Assert.Equal(2, ship.transportCapacity);
            Assert.Same(ship, settler.transportedInUnit);
            Assert.Equal(BiomeEnum.Ocean, ship.unitHexData.biome);

            for (int t = 0; t < 5 && _ai.cities.Count == 1; t++)
                EndTurn();
            City founded = Assert.Single(_ai.cities, c => c != home);
            Assert.True(founded.position.x >= 5);
            Assert.DoesNotContain(settler, _ai.units);

            // The next settler without place boards the ship where it waits at sea, and is carried
            // over to the other island (another map) too.
            HexMap west = new HexMap(), east = new HexMap();
            foreach (HexData hex in (HexData[,])TestWorld.Field(_world, "_hexes"))
                hex.map = hex.worldPosition.x < 5 ? west : east;
            Unit next = Place(UnitTypeEnum.Settler, 1, 3, _ai);
            next.currentAction = UnitActionEnum.Nothing;
            next.nbTimesFindingNoPlace = 4;
            for (int t = 0; t < 10 && _ai.cities.Count == 2; t++)
                EndTurn();
            Assert.Equal(3, _ai.cities.Count);
            Assert.Same(east, _ai.cities[2].cityHexData.map);
            Assert.DoesNotContain(next, _ai.units);
        }
    }
}
