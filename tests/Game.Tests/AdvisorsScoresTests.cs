/*
 * Exercises a HexWorld built by hand with only the UI objects each test needs, checking advisor
 * tips, player notifications, score boards, the city construction panel, an end of turn that
 * eliminates a player, and paths to the nearest coast. Time passes only through EngineLoop, and
 * the Run calls step frames of 1/60 s, so each duration asserted below is a frame count divided by
 * 60. The world, GameData and Global are static and shared, so the constructor resets them before
 * each test and Dispose resets them after. MessageBox, ScoreBoard and AddPlayer add further UI on
 * demand, and AddPlayer needs ScoreBoard to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Advisors, notifications, scores, player removal, coast paths and the construction panel on
    /// a world object with its UI helpers, kept out of its own start (disabled).
    /// </summary>
    public class AdvisorsScoresTests : IDisposable
    {
        /// <summary>
        /// Also made HexWorld.instance, so code that reaches the world through the static sees this
        /// same object.
        /// </summary>
        readonly HexWorld _world;

        public AdvisorsScoresTests()
        {
            // EngineLoop and Global are static, so they are reset first to drop anything an
            // earlier test left in them.
            EngineLoop.Reset();
            Global.ClearVariables();
            GameData.instance = new GameObject("GameData").AddComponent<GameData>();
            _world = new GameObject("World").AddComponent<HexWorld>();
            _world.enabled = false;
            HexWorld.instance = _world;
            _world.translationManager = _world.gameObject.AddComponent<TranslationManager>();
            _world.uiTooltip2D = new GameObject("Tooltip2D").AddComponent<UITooltip2DHelper>();
            _world.uiTooltip2D.txtMessage = new GameObject("Text").AddComponent<Text>();
            // Both tips start hidden, so a test can tell that one was shown by its activeSelf
            // turning true.
            _world.uiTooltip2D.gameObject.SetActive(false);
            _world.uiTooltip3D = new GameObject("Tooltip3D").AddComponent<UITooltip3DHelper>();
            // The 3D test runs 130 frames (about 2.17 s) and expects the tip gone, which holds
            // only because this time is below that.
            _world.uiTooltip3D.timeToDisplay = 2f;
            _world.uiTooltip3D.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the same statics again, so the last test of the class leaves nothing to other
        /// test classes.
        /// </summary>
        public void Dispose()
        {
            Global.ClearVariables();
            EngineLoop.Reset();
        }

        /// <summary>
        /// The tip is still visible after 290 frames (4.83 s) and gone after 310 (5.17 s), so it
        /// lasts about five seconds. A second call is ignored because the event was already shown,
        /// the replay flag shows it again, and the 400 frames let it close before the last part.
        /// </summary>
        [Fact]
        public void AdvisorEventShowsOnceUnlessReplayedAndNeverForADeactivatedAdvisor()
        {
            Text txt = _world.uiTooltip2D.txtMessage;
            _world.ShowAdvisorEvent(AdvisorTypeEnum.Scientist, "SailingDisovered");
            Assert.True(_world.uiTooltip2D.gameObject.activeSelf);
            Assert.Equal("Sailing is known: your cities on the coast can build ships.", txt.text);
            EngineLoop.Run(290, 1f / 60f);
            Assert.True(_world.uiTooltip2D.gameObject.activeSelf);
            EngineLoop.Run(20, 1f / 60f);
            Assert.False(_world.uiTooltip2D.gameObject.activeSelf);

            txt.text = "";
            _world.ShowAdvisorEvent(AdvisorTypeEnum.Scientist, "SailingDisovered");
            Assert.False(_world.uiTooltip2D.gameObject.activeSelf);
            _world.ShowAdvisorEvent(AdvisorTypeEnum.Scientist, "SailingDisovered", true);
            Assert.True(_world.uiTooltip2D.gameObject.activeSelf);
            EngineLoop.Run(400, 1f / 60f);

            // The text is cleared so the final check proves that a deactivated advisor writes
            // nothing, even when a replay is asked for.
            txt.text = "";
            // GetAdvisor is given a new Advisor carrying only the type; the test relies on it
            // returning the Scientist advisor the world uses, so switching that off affects the
            // next call.
            GameData.instance.GetAdvisor(new Advisor() { type = AdvisorTypeEnum.Scientist }).activated = false;
            _world.ShowAdvisorEvent(AdvisorTypeEnum.Scientist, "SailingDisovered", true);
            Assert.False(_world.uiTooltip2D.gameObject.activeSelf);
            Assert.Equal("", txt.text);
            // Event names are looked up per advisor type: the Domestic advisor has no event of
            // this name.
            Assert.Null(GameData.instance.GetAdvisorEventType(AdvisorTypeEnum.Domestic, "SailingDisovered"));
        }

        /// <summary>
        /// Test() must queue the first settler tip and its two sub-events in this order. The loop
        /// then samples the tooltip each frame until the queue is empty, giving up after 2000, and
        /// the texts must come out in French because the language is set first.
        /// </summary>
        [Fact]
        public void FirstSettlerTipQueuesItsSubEventsAndShowsThemInOrderInTheGameLanguage()
        {
            Global.worldParam.language = "French";
            List<string> shown = new List<string>();
            _world.Test();
            Assert.Equal(new[] { "FirstSettler", "FirstSettlerPlace", "FirstSettlerBuild" }, _world.advisorEvents.Select(e => e.name));
            EngineLoop.RunUntil(() =>
            {
                string text = _world.uiTooltip2D.txtMessage.text;
                // A text is recorded only while the tip is visible and when it differs from the
                // last one recorded, so an event that stays up for many frames counts once.
                if (_world.uiTooltip2D.gameObject.activeSelf && (shown.Count == 0 || shown[shown.Count - 1] != text))
                    shown.Add(text);
                return _world.advisorEvents.Count == 0;
            }, 2000);
            Assert.Equal(new[] { "Voici votre colon : il fonde votre première ville.",
                "Installez-vous près d'une rivière ou de la côte pour la nourriture et le commerce.",
                "Appuyez sur Fonder une ville pour la fonder ici." }, shown);
        }

        /// <summary>
        /// Giving the event a target object sends it to the 3D tip, placed at the object's position
        /// (3, 0, 4), instead of the 2D one. It also marks the event as displayed, and the tip
        /// hides within 130 frames because timeToDisplay is 2 s.
        /// </summary>
        [Fact]
        public void EventOnA3DObjectShowsTheTipAtItsPositionForTheTipTime()
        {
            AdvisorEventType e = GameData.instance.GetAdvisorEventType(AdvisorTypeEnum.Domestic, "FirstSettlerBuild");
            e.targetObject = new GameObject("Settler");
            e.targetObject.transform.position = new Vector3(3, 0, 4);
            _world.ShowAdvisorEvent(e);
            Assert.True(e.alreadyDisplayed);
            Assert.False(_world.uiTooltip2D.gameObject.activeSelf);
            Assert.True(_world.uiTooltip3D.gameObject.activeSelf);
            Assert.Equal(new Vector3(3, 0, 4), _world.uiTooltip3D.transform.position);
            EngineLoop.Run(130, 1f / 60f);
            Assert.False(_world.uiTooltip3D.gameObject.activeSelf);
        }

        /// <summary>
        /// The world's message box, hidden; its text.
        /// </summary>
        Text MessageBox()
        {
            // Each call makes a new box and replaces any earlier one; the Text is parented under
            // it and returned so the test can read what the world writes into the box.
            _world.messageBoxObject = new GameObject("MessageBox");
            Text txt = new GameObject("Text").AddComponent<Text>();
            txt.transform.SetParent(_world.messageBoxObject.transform);
            _world.messageBoxObject.SetActive(false);
            return txt;
        }

        /// <summary>
        /// The world's score board, hidden, with its title.
        /// </summary>
        void ScoreBoard()
        {
            // AddPlayer parents each player's score line under this object, so it must exist
            // before the first AddPlayer call.
            _world.uiScoreHelper = new GameObject("Scores").AddComponent<UIScoreHelper>();
            _world.uiScoreHelper.txtTitle = new GameObject("Title").AddComponent<Text>();
            _world.uiScoreHelper.gameObject.SetActive(false);
        }

        [Fact]
        public void NotificationsShowOneAfterTheOtherFourSecondsEachThenClear()
        {
            Text txt = MessageBox();
            Global.userPlayer = new Player("Me", new Race(), Color.green, PlayerControlEnum.Human);
            Global.userPlayer.notifications.Add(new NotificationType() { name = "first" });
            Global.userPlayer.notifications.Add(new NotificationType() { name = "second" });

            // The assert right after StartCoroutine expects the first notification at once, before
            // any frame is run.
            _world.StartCoroutine(_world.ShowPlayerNotifications());
            Assert.Equal("first", txt.text);
            // After 235 frames (3.92 s) the first is still shown and after 245 (4.08 s) the
            // second, so each stays about four seconds; after 495 frames (8.25 s) the box is
            // hidden and the list emptied.
            EngineLoop.Run(235, 1f / 60f);
            Assert.Equal("first", txt.text);
            EngineLoop.Run(10, 1f / 60f);
            Assert.Equal("second", txt.text);
            Assert.True(_world.messageBoxObject.activeSelf);
            EngineLoop.Run(250, 1f / 60f);
            Assert.False(_world.messageBoxObject.activeSelf);
            Assert.Empty(Global.userPlayer.notifications);
        }

        /// <summary>
        /// Builds a player whose score measures come from the arguments: one city per size, hexes
        /// null entries in the first city's owned terrains, one technology costing science and one
        /// unit with attack science / 10. For example, B gets one city of size 5, 4 hexes, cost 80
        /// and attack 8. The player also gets a score line and an info helper and joins
        /// Global.players.
        /// </summary>
        Player AddPlayer(string name, PlayerControlEnum control, int[] citySizes, int hexes, int science)
        {
            Player p = new Player(name, new Race(), Color.blue, control);
            foreach (int size in citySizes)
                p.cities.Add(new City() { owner = p, size = size });
            // Only the count of owned terrains matters, so null entries do. Any hexes above zero
            // need at least one city size, since cities[0] throws ArgumentOutOfRangeException on
            // an empty list.
            for (int i = 0; i < hexes; i++)
                p.cities[0].ownedTerrains.Add(null);
            p.technologies.Add(new TechnologyType() { cost = science });
            // Integer division: 50 gives 5, 80 gives 8 and 120 gives 12, the values the power
            // ranking below expects.
            p.units.Add(new Unit() { attack = science / 10 });
            p.scoreHelper = new GameObject(name).AddComponent<UIPlayerScoreHelper>();
            p.scoreHelper.txtScore = p.scoreHelper.gameObject.AddComponent<Text>();
            p.scoreHelper.transform.SetParent(_world.uiScoreHelper.transform);
            p.playerInfoHelper = new GameObject(name + " info").AddComponent<UIPlayerInfoHelper>();
            Global.players.Add(p);
            return p;
        }

        /// <summary>
        /// Each board must reorder the score lines among the board's children, with the Barbarian
        /// line last and its score left empty. Biggest sums city sizes (B 5, A 1+2=3, C 1), Wider
        /// counts owned hexes (10, 7, 4) and Intelligent uses the technology cost (120, 80, 50).
        /// </summary>
        [Fact]
        public void EachScoreRanksThePlayersByItsMeasureWithoutTheBarbarians()
        {
            ScoreBoard();
            AddPlayer("A", PlayerControlEnum.Human, new[] { 1, 2 }, 10, 50);
            AddPlayer("B", PlayerControlEnum.IA, new[] { 5 }, 4, 80);
            AddPlayer("C", PlayerControlEnum.IA, new[] { 1 }, 7, 120);
            AddPlayer("Barbarian", PlayerControlEnum.Barbarian, new[] { 1 }, 0, 0);
            // Reads the first four children of the board in their sibling order as name=score, so
            // the string shows both the order and each score.
            Func<string> ranking = () => string.Join(" ", Enumerable.Range(0, 4).Select(i =>
            {
                UIPlayerScoreHelper line = _world.uiScoreHelper.transform.GetChild(i).GetComponent<UIPlayerScoreHelper>();
                return line.name + "=" + line.txtScore.text;
            }));

            _world.ShowBiggestScore();
            Assert.True(_world.uiScoreHelper.gameObject.activeSelf);
            Assert.Equal("Biggest", _world.uiScoreHelper.txtTitle.text);
            Assert.Equal("B=5 A=3 C=1 Barbarian=", ranking());
            _world.ShowWiderScore();
            Assert.Equal("A=10 C=7 B=4 Barbarian=", ranking());
            // The title follows the game language, so it becomes the French text once the language
            // changes.
            Global.worldParam.language = "French";
            _world.ShowMostIntelligentScore();
            Assert.Equal("Les plus savants", _world.uiScoreHelper.txtTitle.text);
            Assert.Equal("C=120 B=80 A=50 Barbarian=", ranking());
            // With a ranged attack of 20, A's power rises from its attack of 5 to 20 and A moves
            // to the top, while B and C keep their attacks of 8 and 12.
            Global.players[0].units[0].rangedAttack = 20;
            _world.ShowPowerScore();
            Assert.Equal("A=20 C=12 B=8 Barbarian=", ranking());
        }

        /// <summary>
        /// The expected prices fit four gold per production point still missing: 4 × 40 = 160 for
        /// the granary, 4 × (40 − 30) = 40 once 30 is stocked toward it, and 4 × 10 = 40 for the
        /// archer. Buying is allowed only while gold reaches the price (160 and 40 pass, 159 and 39
        /// fail), the city has not already bought, and the item is available.
        /// </summary>
        [Fact]
        public void ConstructionPanelShowsTheItemAndAllowsBuyingOnlyWhenAffordableOnceAndAllowed()
        {
            InCityUIHelper mgr = TestWorld.InCityPanel(_world);
            mgr.strBuyTranslated = "Buy: ";
            Player owner = new Player("Me", new Race(), Color.green, PlayerControlEnum.Human) { gold = 160 };
            mgr.citySelected = new City() { owner = owner };
            InCityConstructHelper item = new GameObject("Item").AddComponent<InCityConstructHelper>();
            item.constructType = ConstructTypeEnum.Building;
            item.buildingType = new BuildingType() { type = BuildingTypeEnum.Granary, name = "Granary", constructionCost = 40,
                food = 25, foodIsPercent = true, culture = 1, maintenanceCost = 2, defense = 10, defenseIsPercent = true, isAvailableForCity = true };

            item.UpdateConstructInfo();
            // Percent values show a percent sign, and the granary's gold line shows 0 because it
            // sets no gold.
            Assert.Equal("Granary 25% 1 2 10% 0", string.Join(" ", mgr.txtBuildingInfo.text, mgr.txtBuildingFood.text,
                mgr.txtBuildingCulture.text, mgr.txtBuildingMaintenanceCost.text, mgr.txtBuildingDefense.text, mgr.txtBuildingGold.text));
            Assert.Equal("Buy: 160 $", mgr.txtBuy.text);
            Assert.Same(item.buildingType, mgr.buildingConstructSelected);
            Assert.Equal(ConstructTypeEnum.Building, mgr.constructionTypeSelected);
            Assert.True(mgr.btnBuy.interactable);
            Assert.True(mgr.btnConstructObject.activeSelf);
            owner.gold = 159;
            item.UpdateConstructInfo();
            Assert.False(mgr.btnBuy.interactable);
            // Making the item the city's current construction with 30 production stocked brings
            // the price down to 40, which 159 gold covers.
            mgr.citySelected.constructType = ConstructTypeEnum.Building;
            mgr.citySelected.buildingInConstruction = item.buildingType;
            mgr.citySelected.productionStock = 30;
            item.UpdateConstructInfo();
            Assert.Equal("Buy: 40 $", mgr.txtBuy.text);
            Assert.True(mgr.btnBuy.interactable);
            // Gold of 1000 and no construction in progress leave alreadyBought as the only reason
            // the button stays off.
            mgr.citySelected.constructType = ConstructTypeEnum.Nothing;
            owner.gold = 1000;
            mgr.citySelected.alreadyBought = true;
            item.UpdateConstructInfo();
            Assert.False(mgr.btnBuy.interactable);
            mgr.citySelected.alreadyBought = false;
            // An unavailable building hides the construct button as well as disabling buying.
            item.buildingType.isAvailableForCity = false;
            item.UpdateConstructInfo();
            Assert.False(mgr.btnBuy.interactable);
            Assert.False(mgr.btnConstructObject.activeSelf);
            // Science and Wealth can be chosen for construction but never bought, even at cost 1
            // with enough gold.
            foreach (BuildingTypeEnum type in new[] { BuildingTypeEnum.Science, BuildingTypeEnum.Wealth })
            {
                item.buildingType = new BuildingType() { type = type, constructionCost = 1, isAvailableForCity = true };
                item.UpdateConstructInfo();
                Assert.False(mgr.btnBuy.interactable);
                Assert.True(mgr.btnConstructObject.activeSelf);
            }

            // Switching to a unit fills the unit fields instead and sets the selected construction
            // type to Unit; 39 gold is one short of the price of 40.
            item.constructType = ConstructTypeEnum.Unit;
            item.unitType = new UnitType() { name = "Archer", cost = 10, attack = 3, defense = 2, rangedAttack = 4, rangedAttackDistance = 2, mp = 1, distanceVisibility = 2, isAvailableForCity = true };
            owner.gold = 39;
            item.UpdateConstructInfo();
            Assert.Equal("Archer 3 2 4 2 1 2", string.Join(" ", mgr.txtUnitInfo.text, mgr.txtUnitAttack.text, mgr.txtUnitDefense.text,
                mgr.txtUnitBombarde.text, mgr.txtUnitAttackDistance.text, mgr.txtUnitMovement.text, mgr.txtUnitVisibility.text));
            Assert.Equal("Buy: 40 $", mgr.txtBuy.text);
            Assert.Equal(ConstructTypeEnum.Unit, mgr.constructionTypeSelected);
            Assert.False(mgr.btnBuy.interactable);
            owner.gold = 40;
            item.UpdateConstructInfo();
            Assert.True(mgr.btnBuy.interactable);
            mgr.citySelected.alreadyBought = true;
            item.UpdateConstructInfo();
            Assert.False(mgr.btnBuy.interactable);
        }

        [Fact]
        public void EndOfTurn110RemovesAnEliminatedPlayerEverywhereShowsTheBiggestBoardThenTheElimination()
        {
            // Saved games are pointed to a fresh temporary folder ending in a slash, which finally
            // restores and deletes, so whatever the end of turn writes there stays out of the real
            // folder.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "eot-" + Guid.NewGuid().ToString("N")) + "/";
            string folder = Global.savedGameFolder;
            Global.savedGameFolder = dir;
            System.IO.Directory.CreateDirectory(dir);
            try
            {
                TestWorld.EndOfTurnPanels(_world);
                // One Text object stands for both the gold and the turn number fields; the test
                // does not read it.
                _world.txtGold = _world.txtTurnNumber = new GameObject("Gold").AddComponent<Text>();
                Text txt = MessageBox();
                ScoreBoard();
                // A game the computer players play alone, so the user's empty player stays in it.
                Global.worldParam.onlyAI = true;
                Global.userPlayer = AddPlayer("A", PlayerControlEnum.Human, new int[0], 0, 0);
                Player ia = AddPlayer("IA 1", PlayerControlEnum.IA, new int[0], 0, 0);
                // These references are kept before the turn so the test can check afterwards that
                // both objects were destroyed, since a destroyed Unity object compares equal to
                // null.
                GameObject line = ia.scoreHelper.gameObject, info = ia.playerInfoHelper.gameObject;
                // AddPlayer gave each player one unit. Clearing them leaves IA 1 with no city and
                // no unit, the state the test expects to end in its elimination, and every player
                // gets an Unknown diplomacy entry for every player, itself included.
                foreach (Player p1 in Global.players)
                {
                    p1.units.Clear();
                    foreach (Player p2 in Global.players)
                        p1.diplomacy.Add(new PlayerDiplomacy() { player = p2, diplomacy = DiplomacyTypeEnum.Unknown });
                }
                Global.gameState = Global.GameStateEnum.World;
                // From 109 the end of turn moves to 110, the turn at which the test expects the
                // Biggest board to appear.
                Global.turnNumber = 109;

                _world.DoEndOfTurn();
                // Runs frames until the board shows, up to 100000, so the asserts see the state
                // after the turn's delayed steps.
                EngineLoop.RunUntil(() => _world.uiScoreHelper.gameObject.activeSelf, 100000);
                Assert.Equal(110, Global.turnNumber);
                // IA 1 must be gone from the player list and from the user's diplomacy, leaving
                // only the user's entry for itself.
                Assert.Equal(new[] { Global.userPlayer }, Global.players);
                Assert.Equal(new[] { Global.userPlayer }, Global.userPlayer.diplomacy.Select(d => d.player));
                Assert.True(line == null && info == null);
                Assert.Equal("Biggest", _world.uiScoreHelper.txtTitle.text);
                // The user has no cities, so its biggest score is 0.
                Assert.Equal("0", Global.userPlayer.scoreHelper.txtScore.text);
                Assert.Equal("IA 1 has been eliminated!", txt.text);
                Assert.True(_world.messageBoxObject.activeSelf);
            }
            finally
            {
                Global.savedGameFolder = folder;
                System.IO.Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Path finding from one end of the row must stop at the last hex of its own medium: land
        /// from row[0] ends at row[1], and water from row[3] ends at row[2]. The asserts read each
        /// list after it has gone through the world's update call.
        /// </summary>
        [Fact]
        public void PathsToTheNearestCoastStopWhereTheirMediumEnds()
        {
            // One row: two land hexes then two ocean hexes, each the left/right neighbour of the next.
            HexData[] row = new[] { BiomeEnum.Grassland, BiomeEnum.Forest, BiomeEnum.Ocean, BiomeEnum.Ocean }
                .Select((b, x) => new HexData(x, 0, null, HexTypeEnum.SixVertices, b)).ToArray();
            // Three links join the four hexes: slot 0 points to the next hex on the right and slot
            // 1 back to the one on the left.
            for (int x = 0; x < 3; x++)
            {
                row[x].neighbors[0] = row[x + 1];
                row[x + 1].neighbors[1] = row[x];
            }
            List<HexData> path = HexPathFinder.FindLandPathToNearestCoast(row[0], row[3], null).GetPath();
            _world.UpdateLandPathToNearestCoast(path);
            Assert.Equal(new[] { row[0], row[1] }, path.ToArray());

            path = HexPathFinder.FindWaterPathToNearestCoast(row[3], row[0], null).GetPath();
            _world.UpdateWaterPathToNearestCoast(path);
            Assert.Equal(new[] { row[3], row[2] }, path.ToArray());
        }
    }
}
