/*
 * Drives the end-of-turn, pathfinding, combat, city and research code through small hand-built
 * worlds and checks the results. Grid builds a hex grid and links each hex to its six neighbours.
 * NewUnit, NewPlayer and NewWorld add units, a human player and a world object on top of that
 * grid, and SetGrid hands a grid to the world along with a camera. Tests that need the turn loop
 * call DoEndOfTurn, then step EngineLoop frame by frame until a condition holds or a frame cap is
 * reached. The tests share statics such as Global, HexWorld.instance and GameData.instance, so the
 * constructor and Dispose reset the engine loop, and Dispose also clears the globals a test may
 * have filled.
 */
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so the constructor and
    /// Dispose bracket every single test.
    /// </summary>
    public class EndOfTurnTests : System.IDisposable
    {
        public EndOfTurnTests()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Undoes what NewWorld and the tests put into statics: the player list, the human player,
        /// the game state, unique buildings and the world instance. The next test then starts from
        /// the same empty state.
        /// </summary>
        public void Dispose()
        {
            EngineLoop.Reset();
            Global.players.Clear();
            Global.userPlayer = null;
            Global.gameState = Global.GameStateEnum.Nothing;
            Global.uniqueBuildings.Clear();
            HexWorld.instance = null;
        }

        /// <summary>
        /// A grid from rows of '.' (grassland), '^' (hill) and '~' (ocean), odd rows shifted right.
        /// </summary>
        static HexData[,] Grid(params string[] rows)
        {
            HexData[,] hexes = TestWorld.Hexes(rows);
            // The loop links each hex to its neighbours in a fixed slot order. Slot 0 is x+1 and
            // slot 1 is x-1 in the same row. Slots 2 and 3 are in row y-1, and slots 4 and 5 are
            // in row y+1.
            foreach (HexData hex in hexes)
            {
                // s is 1 on odd rows. Odd rows sit half a hex to the right, so their diagonal
                // neighbours are at x and x+1 instead of x-1 and x. For example, hex (2,1) gets
                // (3,1), (1,1), (3,0), (2,0), (3,2) and (2,2), while hex (2,0) gets (3,0), (1,0),
                // (2,-1), (1,-1), (2,1) and (1,1).
                int x = hex.worldPosition.x, y = hex.worldPosition.y, s = y % 2;
                int[,] d = { { 1, 0 }, { -1, 0 }, { s, -1 }, { s - 1, -1 }, { s, 1 }, { s - 1, 1 } };
                for (int i = 0; i < 6; i++)
                {
                    int nx = x + d[i, 0], ny = y + d[i, 1];
                    // GetLength(0) is the column count and GetLength(1) the row count, matching
                    // g[column, row] in the tests. Slots whose neighbour falls off the grid are
                    // left untouched, so edge hexes have fewer links.
                    if (nx >= 0 && ny >= 0 && nx < hexes.GetLength(0) && ny < hexes.GetLength(1))
                        hex.neighbors[i] = hexes[nx, ny];
                }
            }
            return hexes;
        }

        static Unit NewUnit(Player owner, HexData hex, UnitDimensionEnum dimension, int attack, int defense)
        {
            // The unit starts with 10 of 10 hit points and 2 of 2 move points. Attack is set on
            // both the unit and its type, but defense only on the type.
            Unit unit = new Unit() { owner = owner, position = hex.worldPosition, unitHexData = hex, attack = attack, hitPoints = 10, currentHitPoints = 10,
                movePoints = 2, currentMovePoints = 2, type = new UnitType() { dimension = dimension, attack = attack, defense = defense } };
            // A game object is attached so that code moving or destroying the unit's visuals has
            // one to work on; DeadUnitIsDeletedWithWhatItCarries checks that it gets destroyed.
            unit.unityMainObject = new GameObject("unit");
            // The unit is registered both on its hex and in its owner's list, which are the two
            // places the tests later read back.
            hex.units.Add(unit);
            owner.units.Add(unit);
            return unit;
        }

        static Player NewPlayer()
        {
            return new Player("P", new Race(), Color.red, PlayerControlEnum.Human);
        }

        /// <summary>
        /// A world as the scene holds it (its start not run), with the human player in Global.
        /// </summary>
        static HexWorld NewWorld()
        {
            HexWorld world = new GameObject("World").AddComponent<HexWorld>();
            world.enabled = false;
            HexWorld.instance = world;
            world.worldParam = new HexWorldParam();
            world.gameObject.AddComponent<GameData>();
            // GameData.instance is set directly; later tests read unit types and technology types
            // from it.
            GameData.instance = world.GetComponent<GameData>();
            TestWorld.EndOfTurnPanels(world);
            world.technologyUIHelper = new GameObject("Technology").AddComponent<UITechnologyHelper>();
            // All three technology texts share one Text component. The helper starts inactive, so
            // ResearchCompletesATechnology can see the end of turn show it.
            world.technologyUIHelper.txtTechArmy = world.technologyUIHelper.gameObject.AddComponent<UnityEngine.UI.Text>();
            world.technologyUIHelper.txtTechGold = world.technologyUIHelper.txtTechArmy;
            world.technologyUIHelper.txtTechHealth = world.technologyUIHelper.txtTechArmy;
            world.technologyUIHelper.gameObject.SetActive(false);
            // The human player goes into both Global.userPlayer and Global.players, and the game
            // state is set to World.
            Global.userPlayer = NewPlayer();
            Global.players.Add(Global.userPlayer);
            Global.gameState = Global.GameStateEnum.World;
            return world;
        }

        [Fact]
        public void EndTurnPressedDuringATurnDoesNothing()
        {
            HexWorld world = NewWorld();
            Unit unit = NewUnit(Global.userPlayer, Grid(".")[0, 0], UnitDimensionEnum.Land, 1, 1);
            // A unit with no orders is expected to hold the end of turn open rather than let it
            // finish.
            unit.currentAction = UnitActionEnum.Nothing;

            world.DoEndOfTurn();
            EngineLoop.Run(3);
            // After three frames the turn should still be open, the city list hidden, the unit's
            // idle count at 1, and a notification added that uses unitsNoActionButton.
            Assert.True(world.isEndOfTurn);
            Assert.False(world.uiCities.activeSelf);
            Assert.Equal(1, unit.nbTurnDoingNothing);
            Transform item = world.notificationHelper.gridNotification.transform.GetChild(0);
            Assert.Equal("Units are waiting for orders", item.gameObject.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.Same(world.unitsNoActionButton, item.GetComponent<UnityEngine.UI.Button>());

            // The city list is reopened and the unit left idle again. Because the first end of
            // turn is still open, the second press should change neither; the unchanged idle count
            // and the still-visible list show this.
            world.uiCities.SetActive(true);
            unit.currentAction = UnitActionEnum.Nothing;
            world.DoEndOfTurn();
            EngineLoop.Run(3);
            Assert.True(world.uiCities.activeSelf);
            Assert.Equal(1, unit.nbTurnDoingNothing);
        }

        [Fact]
        public void EndOfTurnEndsOnlyAfterEveryComputerPlayerHasPlayed()
        {
            HexWorld world = NewWorld();
            // The gold label and the turn-number label point at one Text, so the turn's UI updates
            // have somewhere to write.
            world.txtGold = new GameObject("Gold").AddComponent<UnityEngine.UI.Text>();
            world.txtTurnNumber = world.txtGold;
            List<Player> computers = new List<Player>();
            // Four computer players: each plays in its own frame.
            for (int i = 0; i < 4; i++)
            {
                computers.Add(new Player("IA " + i, new Race(), Color.blue, PlayerControlEnum.IA) { goldPerTurn = 1 });
                Global.players.Add(computers[i]);
            }
            // The turn number is read first, so the test checks for one increment rather than an
            // absolute value.
            int turn = Global.turnNumber;

            // EndOfTurn is non-public, so reflection fetches it and the world starts the returned
            // enumerator as a coroutine.
            world.StartCoroutine((System.Collections.IEnumerator)typeof(HexWorld).GetMethod("EndOfTurn",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(world, null));
            // Up to 600 frames are stepped until the turn closes. Each computer's goldPerTurn of 1
            // should then leave it holding 1 gold.
            EngineLoop.RunUntil(() => !world.isEndOfTurn, 600);

            Assert.Equal(turn + 1, Global.turnNumber);
            Assert.All(computers, p => Assert.Equal(1, p.gold));
        }

        [Fact]
        public void LandPathIsShortestAndGoesAroundWater()
        {
            HexData[,] g = Grid(
                ".....",
                ".~~~.",
                ".....");
            Unit unit = NewUnit(NewPlayer(), g[0, 0], UnitDimensionEnum.Land, 1, 1);

            // Row 0 is all land, so the shortest path is the straight row of five hexes.
            List<HexData> path = HexPathFinder.FindLandPath(g[0, 0], g[4, 0], unit).GetPath();
            Assert.Equal(new[] { g[0, 0], g[1, 0], g[2, 0], g[3, 0], g[4, 0] }, path);

            // From (0,1) to (4,1), the middle of row 1 is ocean. (0,1) on an odd row links up to
            // (1,0), and (4,0) links down to (4,1). That makes the land route (0,1), (1,0), (2,0),
            // (3,0), (4,0), (4,1) six hexes long; the row below gives another route of the same
            // length.
            path = HexPathFinder.FindLandPath(g[0, 1], g[4, 1], unit).GetPath();
            Assert.Equal(6, path.Count);
            Assert.DoesNotContain(path, HexPathFinder.IsWater);
            // FindPath takes no unit, and between the same two hexes it is expected to pass
            // through the ocean.
            Assert.True(HexPathFinder.PathTraverseOcean(HexPathFinder.FindPath(g[0, 1], g[4, 1])));
        }

        [Fact]
        public void WaterBlocksLandUnitsAndOtherPlayersUnitsBlockTheWay()
        {
            HexData[,] g = Grid(
                "..~..",
                "..~..");
            Unit unit = NewUnit(NewPlayer(), g[0, 0], UnitDimensionEnum.Land, 1, 1);
            // Column 2 is ocean in both rows and cuts the map in two. No land path exists, yet
            // FindPath still returns one.
            Assert.Null(HexPathFinder.FindLandPath(g[0, 0], g[4, 0], unit));
            Assert.NotNull(HexPathFinder.FindPath(g[0, 0], g[4, 0]));

            // On a one-column, three-row grid, (0,0) and (0,2) link only through (0,1), where
            // another player's unit stands.
            g = Grid(".", ".", ".");
            unit = NewUnit(NewPlayer(), g[0, 0], UnitDimensionEnum.Land, 1, 1);
            NewUnit(NewPlayer(), g[0, 1], UnitDimensionEnum.Land, 1, 1);
            Assert.Null(HexPathFinder.FindLandPath(g[0, 0], g[0, 2], unit));
            // The occupied hex itself stays reachable as a destination, giving a two-hex path of
            // start and end.
            Assert.Equal(2, HexPathFinder.FindLandPath(g[0, 0], g[0, 1], unit).GetPath().Count);
        }

        [Fact]
        public void PathsToTheNearestCoastCrossFromOneMediumToTheOther()
        {
            HexData[,] g = Grid("...~~~");
            Player owner = NewPlayer();
            Unit settler = NewUnit(owner, g[0, 0], UnitDimensionEnum.Land, 0, 1);
            Unit ship = NewUnit(owner, g[5, 0], UnitDimensionEnum.Naval, 1, 1);

            // Hexes 0 to 2 are land and 3 to 5 are ocean. The settler's path runs along the land
            // and on across the water to the ship's hex, covering all six hexes; the ship's path
            // back is also six hexes.
            List<HexData> land = HexPathFinder.FindLandPathToNearestCoast(g[0, 0], g[5, 0], settler).GetPath();
            Assert.Equal(new[] { g[0, 0], g[1, 0], g[2, 0], g[3, 0], g[4, 0], g[5, 0] }, land);
            List<HexData> water = HexPathFinder.FindWaterPathToNearestCoast(g[5, 0], g[0, 0], ship).GetPath();
            Assert.Equal(6, water.Count);

            g = Grid(".~.~");
            // With land, water, land, water, no path to the last water hex is expected, since the
            // route would switch medium more than once.
            Assert.Null(HexPathFinder.FindLandPathToNearestCoast(g[0, 0], g[3, 0], settler));
        }

        [Fact]
        public void StrongerAttackerWinsAndDamageGoesBothWays()
        {
            HexData[,] g = Grid("..^");
            Unit attacker = NewUnit(NewPlayer(), g[0, 0], UnitDimensionEnum.Land, 4, 1);
            Unit defender = NewUnit(NewPlayer(), g[1, 0], UnitDimensionEnum.Land, 1, 2);

            // Attack 4 against defense 2 on grassland should deal 12 damage to the defender and 3
            // to the attacker, ending in a complete victory.
            CombatInfo info = attacker.AttackUnit(defender, UnitActionEnum.Attack);
            Assert.Equal(12, info.damageToDefender);
            Assert.Equal(3, info.damageToAttacker);
            Assert.Equal(CombatResultTypeEnum.CompleteVictory, info.result);

            // A 1-attack unit on the same hex, against the same defender, should take more damage
            // than it deals and lose.
            Unit weakAttacker = NewUnit(attacker.owner, g[0, 0], UnitDimensionEnum.Land, 1, 1);
            info = weakAttacker.AttackUnit(defender, UnitActionEnum.Attack);
            Assert.True(info.damageToAttacker > info.damageToDefender);
            Assert.Equal(CombatResultTypeEnum.CompleteDefeat, info.result);

            Unit onHill = NewUnit(NewPlayer(), g[2, 0], UnitDimensionEnum.Land, 1, 2);
            // Hit points go back to 10 so the hill fight does not depend on what the first fight
            // left.
            attacker.currentHitPoints = 10;
            info = attacker.AttackUnit(onHill, UnitActionEnum.Attack);
            // On the hill at (2,0), the defender should get a bonus of 25 and take 10 damage
            // instead of 12. A bombard should cost the attacker no damage.
            Assert.Equal(25, info.bonusToDefender);
            Assert.Equal(10, info.damageToDefender);
            Assert.Equal(0, attacker.AttackUnit(onHill, UnitActionEnum.Bombarde).damageToAttacker);

            // The hex now holds two units of one owner, with defense 2 and defense 1, and the
            // defense-2 unit is expected to be picked.
            Unit weak = NewUnit(defender.owner, g[1, 0], UnitDimensionEnum.Land, 1, 1);
            Assert.Same(defender, g[1, 0].GetBestDefendingUnit(attacker));
        }

        [Fact]
        public void DeadUnitIsDeletedWithWhatItCarries()
        {
            // A bare world is enough here, since only DeleteUnit is called.
            HexWorld world = new GameObject("World").AddComponent<HexWorld>();
            HexData[,] g = Grid("~");
            Unit ship = NewUnit(NewPlayer(), g[0, 0], UnitDimensionEnum.Naval, 1, 1);
            Unit carried = NewUnit(ship.owner, g[0, 0], UnitDimensionEnum.Land, 1, 1);
            // The carried unit is taken off the hex and held only in the ship's cargo, with a link
            // back to the ship.
            g[0, 0].units.Remove(carried);
            ship.transportedUnits.Add(carried);
            carried.transportedInUnit = ship;

            // Deleting the ship should also delete its cargo. The owner's list and the hex end up
            // empty, and both game objects are destroyed, which Unity's == null reports for
            // destroyed objects.
            world.DeleteUnit(ship, null);

            Assert.Empty(ship.owner.units);
            Assert.Empty(g[0, 0].units);
            Assert.True(ship.unityMainObject == null && carried.unityMainObject == null);
        }

        [Fact]
        public void CityGrowsAndFinishesABuilding()
        {
            HexData[,] g = Grid("^..", "...");
            Player owner = NewPlayer();
            // A size-1 city on (1,0) owns all six hexes, including the hill at (0,0).
            City city = new City() { owner = owner, size = 1, cityHexData = g[1, 0], position = g[1, 0].worldPosition };
            foreach (HexData hex in g)
            {
                city.ownedTerrains.Add(hex);
                hex.territory = city;
            }
            owner.cities.Add(city);
            // The granary costs 5 production, adds 50 percent food and gives 2 gold.
            BuildingType granary = new BuildingType() { type = BuildingTypeEnum.Granary, constructionCost = 5, food = 50, foodIsPercent = true, gold = 2 };
            city.constructType = ConstructTypeEnum.Building;
            city.buildingInConstruction = granary;

            // On the first turn, 3 production leaves the granary 2 short. It is still being built,
            // and buying it costs 2 times constructionCostRatio.
            city.DoEndOfTurn();
            Assert.Equal(3, city.production);
            Assert.Equal(3, city.food);
            Assert.Equal(1, city.foodStock);
            Assert.Equal(ConstructTypeEnum.Building, city.constructType);
            Assert.Equal(2 * Global.constructionCostRatio, city.GetPriceToBuyBuilding(granary));

            // The second turn's production completes it. Construction goes back to Nothing, food
            // rises from 3 to 4, and the granary's 2 gold show in the owner's goldPerTurn.
            city.DoEndOfTurn();
            Assert.Equal(new[] { granary }, city.buildings);
            Assert.Equal(ConstructTypeEnum.Nothing, city.constructType);
            Assert.Equal(4, city.food);
            Assert.Equal(2, owner.goldPerTurn);

            // With 20 food in stock, the city grows to size 2 and its stock drops to 0.
            city.foodStock = 20;
            city.DoEndOfTurn();
            Assert.Equal(2, city.size);
            Assert.Equal(0, city.foodStock);
        }

        /// <summary>
        /// Puts the grid in the world as its start would, with a camera.
        /// </summary>
        static HexData[,] SetGrid(HexWorld world, HexData[,] g)
        {
            TestWorld.SetGrid(world, g);
            // _camHelper is private, so it is set by name.
            TestWorld.SetField(world, "_camHelper", new GameObject("Camera").AddComponent<CameraHelper>());
            return g;
        }

        [Fact]
        public void MoveOrderWalksToItsTargetOverTwoTurns()
        {
            HexWorld world = NewWorld();
            HexData[,] g = SetGrid(world, Grid("......"));
            // PlaceUnit builds the warrior from the game's unit types, and the order is to walk
            // from (0,0) to (4,0).
            Unit warrior = world.PlaceUnit(UnitTypeEnum.Warrior, g[0, 0].worldPosition, Global.userPlayer);
            warrior.currentAction = UnitActionEnum.Move;
            warrior.targetPosition = g[4, 0].worldPosition;

            world.DoEndOfTurn();
            // Waits until the warrior has stopped moving and has its full move points again.
            EngineLoop.RunUntil(() => warrior.currentMovePoints == warrior.movePoints && !warrior.unitController.isMoving, 600);
            // After one turn it stands on (2,0), two hexes along, still under the move order, and
            // (4,0) is visible from there.
            Assert.Same(g[2, 0], warrior.unitHexData);
            Assert.Equal(new[] { warrior }, g[2, 0].units);
            Assert.Equal(UnitActionEnum.Move, warrior.currentAction);
            Assert.Equal(HexVisibility.Visible, g[4, 0].visibility);

            // CheckCommercialExchanges (issue 10) still ends the coroutine before isEndOfTurn is cleared.
            world.isEndOfTurn = false;
            world.DoEndOfTurn();
            // The second turn should bring it to (4,0), where the order ends as None.
            EngineLoop.RunUntil(() => warrior.currentAction != UnitActionEnum.Move, 600);
            Assert.Same(g[4, 0], warrior.unitHexData);
            Assert.Equal(UnitActionEnum.None, warrior.currentAction);
        }

        [Fact]
        public void CityFinishesAUnitAndPlacesItOnItsHex()
        {
            HexWorld world = NewWorld();
            HexData[,] g = SetGrid(world, Grid("^.."));
            City city = world.PlaceCity(Vector3.zero, g[1, 0].worldPosition, CivilizationAgeEnum.Ancien, 1, "City", Global.userPlayer);
            city.constructType = ConstructTypeEnum.Unit;
            city.unitInConstruction = GameData.instance.unitTypes.Find(u => u.type == UnitTypeEnum.Warrior);
            // Production is one point short of the warrior's cost, so a single end of turn
            // finishes it.
            city.productionStock = city.unitInConstruction.cost - 1;

            city.DoEndOfTurn();

            // The warrior should be the player's only unit, come from this city and stand on its
            // hex, after which the city builds nothing.
            Unit warrior = Assert.Single(Global.userPlayer.units);
            Assert.Equal(UnitTypeEnum.Warrior, warrior.type.type);
            Assert.Same(city, warrior.origin);
            Assert.Same(g[1, 0], warrior.unitHexData);
            Assert.Equal(ConstructTypeEnum.Nothing, city.constructType);
        }

        [Fact]
        public void SettlersCityConstructsThenBuysAWarriorThroughItsPanel()
        {
            HexWorld world = NewWorld();
            HexData[,] g = SetGrid(world, Grid("^..", "..."));
            Player user = Global.userPlayer;
            Unit settler = world.PlaceUnit(UnitTypeEnum.Settler, g[1, 0].worldPosition, user);
            // A settler ordered to found a city does so during the end of turn and is used up,
            // leaving the player no units.
            settler.currentAction = UnitActionEnum.City;
            world.DoEndOfTurn();
            EngineLoop.RunUntil(() => user.cities.Count == 1, 600);
            City city = user.cities[0];
            Assert.Same(g[1, 0], city.cityHexData);
            Assert.Empty(user.units);

            InCityUIHelper mgr = TestWorld.InCityPanel(world);
            mgr.citySelected = city;
            mgr.strBuyTranslated = "Buy ";
            // UpdateConstructInfo on the warrior entry is called before the construct button is
            // clicked, and the click is expected to make the city build that warrior.
            InCityConstructHelper item = new GameObject("Warrior").AddComponent<InCityConstructHelper>();
            item.constructType = ConstructTypeEnum.Unit;
            item.unitType = GameData.instance.unitTypes.Find(u => u.type == UnitTypeEnum.Warrior);
            item.UpdateConstructInfo();
            mgr.btnConstructObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(ConstructTypeEnum.Unit, city.constructType);
            Assert.Same(item.unitType, city.unitInConstruction);
            // With 100 gold, the buy text reads "Buy 80 $", which is strBuyTranslated followed by
            // the price. Buying leaves 20 gold and marks the city as already bought.
            user.gold = 100;
            item.UpdateConstructInfo();
            Assert.Equal("Buy 80 $", mgr.txtBuy.text);
            mgr.btnBuy.onClick.Invoke();
            Assert.Equal(20, user.gold);
            Assert.True(city.alreadyBought);

            // The bought warrior arrives at the next end of turn with no more gold taken, so gold
            // stays at 20.
            city.DoEndOfTurn();
            Unit warrior = Assert.Single(user.units);
            Assert.Same(item.unitType, warrior.type);
            Assert.Same(city, warrior.origin);
            Assert.Equal(ConstructTypeEnum.Nothing, city.constructType);
            Assert.Equal(20, user.gold);
        }

        [Fact]
        public void CityOfSizeTwoWorksItsTwoBestTerrains()
        {
            HexWorld world = NewWorld();
            HexData[,] g = SetGrid(world, Grid("~~~", "~..", "..^"));
            // Its territory lists two ocean hexes first; the hill and a grassland yield more.
            City city = world.PlaceCity(Vector3.zero, g[1, 1].worldPosition, CivilizationAgeEnum.Ancien, 2, "City", Global.userPlayer);

            // The totals are pinned exactly, so a change in tile yields or in how worked tiles are
            // picked shows up here.
            city.DoEndOfTurn();

            Assert.Equal(3, city.production);
            Assert.Equal(5, city.food);
            Assert.Equal(0, city.gold);
        }

        [Fact]
        public void ResearchCompletesATechnology()
        {
            HexWorld world = NewWorld();
            Player user = Global.userPlayer;
            user.currentSearch = GameData.instance.GetTechnologyType(TechnologyTypeEnum.Pottery);
            // Points start one short of Pottery's cost and 3 come in each turn. That gives
            // cost-1+3, and after paying the cost, 2 points carry over into searchPoint.
            user.searchPoint = user.currentSearch.cost - 1;
            user.searchPointPerTurn = 3;
            world.txtGold = new GameObject("Gold").AddComponent<UnityEngine.UI.Text>();

            // EndOfTurnResourcesUpdate is called alone, by name, without the full end-of-turn
            // coroutine.
            TestWorld.Call(world, "EndOfTurnResourcesUpdate");

            Assert.Equal(TechnologyTypeEnum.Pottery, Assert.Single(user.technologies).type);
            Assert.Equal(2, user.searchPoint);
            // Research then points at the None technology, Pottery leaves the available list, and
            // the technology panel that NewWorld hid is shown.
            Assert.Equal(TechnologyTypeEnum.None, user.currentSearch.type);
            Assert.DoesNotContain(user.GetAvailableSearches(), t => t.type == TechnologyTypeEnum.Pottery);
            Assert.True(world.technologyUIHelper.gameObject.activeSelf);
        }
    }
}
