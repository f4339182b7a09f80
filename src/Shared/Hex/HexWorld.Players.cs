/*
 * Runs the player-facing side of the hex world: it shows advisor tooltips and notifications, fills
 * the score panel with per-player totals, sets up the human, AI and barbarian players for a new
 * game, and drives the end-of-turn sequence. Advisor events pass through the shared advisorEvents
 * list, which ShowAdvisorEvent appends to and the ShowAdvisorEvents coroutine drains one at a time
 * while it waits on the tooltips. StartGame calls InitPlayers only for a new game. InitPlayers
 * places starting units, builds the all-pairs diplomacy table, then may add barbarians,
 * performance test data and debug units. EndOfTurn resolves the user's units, lets every other
 * player act, resets movement, then runs cities, resources, the turn counter and unit selection in
 * that order.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using UnityEngine;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Display event to the user
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator ShowAdvisorEvents()
        {
            // One queue at a time: a queue already showing takes the events added to it.
            if (_isShowingAdvisorEvents)
                yield break;
            // The flag is set before the first yield, so a second call that starts while this one
            // is waiting sees it and returns at once.
            _isShowingAdvisorEvents = true;
            // The head of the list is shown and is removed only after its tooltip closes, so
            // events appended meanwhile are shown in order. For example, a parent with two
            // sub-events gives three tooltips, one after another.
            while (advisorEvents.Count > 0)
            {
                AdvisorEventType e = advisorEvents[0];
                ShowAdvisorEvent(e);
                // One frame passes so that a tooltip opened by ShowAdvisorEvent is active before
                // the wait below checks it. If the advisor is deactivated, nothing opens and the
                // event is dropped on the next step.
                yield return new WaitForEndOfFrame();
                // Blocks until the user closes the 2D or 3D tooltip, checking once per frame.
                while (uiTooltip2D.gameObject.activeSelf || uiTooltip2D.gameObject.activeSelf || uiTooltip3D.gameObject.activeSelf)
                {
                    yield return new WaitForEndOfFrame();
                }
                // The list is checked again because it may have been emptied while this coroutine
                // was waiting.
                if (advisorEvents.Count > 0)
                {
                    advisorEvents.RemoveAt(0);
                }
            }
            // The flag is cleared only once the list is empty, so a later ShowAdvisorEvent call
            // can start a new run.
            _isShowingAdvisorEvents = false;
        }

        /// <summary>
        /// Show advisor event if the adviser is activated in user options
        /// </summary>
        /// <param name="e">Event to display</param>
        public void ShowAdvisorEvent(AdvisorEventType e)
        {
            // The advisor's activated flag is the user option. When it is off, the event is
            // neither shown nor marked as displayed, so a later non-replay call can still show it.
            Advisor adv = GameData.instance.GetAdvisor(e.advisor);
            if(adv.activated == true)
            {
                // The event is marked before it is shown. This flag is what stops the name-based
                // overload from showing the event again without replay.
                e.alreadyDisplayed = true;
                // A target object in the scene takes priority. It gets a 3D tooltip at that
                // object's position with only the sprite, and no translated text.
                if (e.targetObject != null)
                {
                    uiTooltip3D.Show(
                    adv.sprite, e.sprite, e.targetObject.transform.position);
                }
                else
                {
                    // The text comes from the advisor's translation of keyDico, and is used only
                    // by the 2D tooltip.
                    string msg = adv.GetTranslation(e.keyDico);
                    // With a targetUI the tooltip is tied to that UI element. Without one, the
                    // other Show overload uses only screenPos and the arrow.
                    if (e.targetUI != null)
                    {
                        uiTooltip2D.Show(
                            adv.sprite, msg, e.screenPos,
                            e.arrow, e.targetUI, e.sprite,
                            e.timeToDisplay, e.blockBackground);
                    }
                    else
                    {
                        uiTooltip2D.Show(
                            adv.sprite, msg, e.screenPos,
                            e.arrow, e.sprite,
                            e.timeToDisplay, e.blockBackground);
                    }
                }
            }            
        }

        /// <summary>
        /// Shows the Domestic advisor's "FirstSettler" event. It follows the same already-displayed
        /// rule as any call made without replay.
        /// </summary>
        public void Test()
        {
            ShowAdvisorEvent(AdvisorTypeEnum.Domestic, "FirstSettler");
        }

        /// <summary>
        /// Display event to user
        /// </summary>
        /// <param name="advisor">Advisor details</param>
        /// <param name="name">Event Name</param>
        /// <param name="replay">Force event display in all case</param>
        public void ShowAdvisorEvent(AdvisorTypeEnum advisor, string name, bool replay = false)
        {
            AdvisorEventType e;
            // The event is looked up by advisor and name. When the lookup gives null, nothing
            // happens.
            e = GameData.instance.GetAdvisorEventType(advisor, name);
            if (e != null)
            {
                bool mustDisplay = false;
                // With replay the event is shown whether or not it was displayed before. Without
                // replay it is shown only if alreadyDisplayed is still false.
                if (replay)
                {
                    mustDisplay = true;
                }
                else if (!replay && !e.alreadyDisplayed)
                {
                    mustDisplay = true;
                }
                if (mustDisplay)
                {
                    List<AdvisorEventType> childs = new List<AdvisorEventType>();
                    // GetSubEvents fills the supplied list with the events that follow e.
                    GameData.instance.GetSubEvents(e, childs);
                    // With sub-events, the parent and its children go into the shared queue and a
                    // queue run starts. If a run is already active, this new coroutine exits at
                    // once and the running one picks up the appended events.
                    if (childs.Count > 0)
                    {
                        advisorEvents.Add(e);
                        advisorEvents.AddRange(childs);
                        StartCoroutine(ShowAdvisorEvents());
                    }
                    else
                    {
                        // An event with no sub-events skips the queue and is shown at once, even
                        // if a queued tooltip is already open.
                        ShowAdvisorEvent(e);
                    }
                }
            }
        }

        /// <summary>
        /// Show all messages to user in order.
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShowPlayerNotifications()
        {
            // The count is read again on each pass, so notifications added while one is on screen
            // are shown too.
            int i = 0;
            while (i < Global.userPlayer.notifications.Count)
            {
                NotificationType notification = Global.userPlayer.notifications[i];
                // Each notification's name is passed to the message box with 4f as the second
                // argument. The loop then waits, frame by frame, until the box is closed.
                ShowMessageBox(notification.name, 4f);
                while (messageBoxObject.activeSelf)
                {
                    yield return new WaitForEndOfFrame();
                }
                i++;
            }
            // The list is cleared only after every entry has been shown, so the same notifications
            // do not appear twice.
            Global.userPlayer.notifications.Clear();
        }

        /// <summary>
        /// Show the player's power score
        /// </summary>
        public void ShowPowerScore()
        {
            // Barbarians get no score entry from these four score methods. Every other player's
            // helper receives the value as display text and as the number used to sort.
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player.control != Shared.Game.PlayerControlEnum.Barbarian)
                {
                    // For example, an army power of 37 is shown as "37" and ranked by 37.
                    int power = player.GetArmyPower();
                    player.scoreHelper.UpdateInfo(power.ToString(), power);
                }
            }
            // SortAndShow orders the helpers and shows the panel under the translated title. It
            // relies on each helper's number having just been set by the loop above.
            uiScoreHelper.SortAndShow(translationManager.GetTranslation("Most Powerful"));
        }

        /// <summary>
        /// Show the biggest empire
        /// </summary>
        public void ShowBiggestScore()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player.control != Shared.Game.PlayerControlEnum.Barbarian)
                {
                    // The score is the sum of city sizes, not the number of cities. For example,
                    // cities of size 3 and 5 give 8.
                    int nbCities = 0;
                    for (int j = 0; j < player.cities.Count; j++)
                    {
                        nbCities += player.cities[j].size;
                    }
                    player.scoreHelper.UpdateInfo(nbCities.ToString(), nbCities);
                }
            }
            uiScoreHelper.SortAndShow(translationManager.GetTranslation("Biggest"));
        }

        /// <summary>
        /// Show the wider empire
        /// </summary>
        public void ShowWiderScore()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player.control != Shared.Game.PlayerControlEnum.Barbarian)
                {

                    // The score is the number of terrains owned across all cities. For example,
                    // cities owning 7 and 12 hexes give 19.
                    int nbHexes = 0;
                    for (int j = 0; j < player.cities.Count; j++)
                    {
                        nbHexes += player.cities[j].ownedTerrains.Count;
                    }
                    player.scoreHelper.UpdateInfo(nbHexes.ToString(), nbHexes);
                }
            }
            uiScoreHelper.SortAndShow(translationManager.GetTranslation("Wider"));
        }

        /// <summary>
        /// Show the most intelligent empire
        /// </summary>
        public void ShowMostIntelligentScore()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player.control != Shared.Game.PlayerControlEnum.Barbarian)
                {
                    // The score adds up the cost of every earned technology, so costly
                    // technologies weigh more than cheap ones.
                    int totalScience = 0;
                    for (int j = 0; j < player.technologies.Count; j++)
                    {
                        totalScience += player.technologies[j].cost;
                    }
                    player.scoreHelper.UpdateInfo(totalScience.ToString(), totalScience);
                }
            }
            uiScoreHelper.SortAndShow(translationManager.GetTranslation("Most Intelligent"));
        }

        /// <summary>
        /// Delete a IA versus the human player.
        /// </summary>
        /// <param name="playerToDelete">Player to delete</param>
        public void DeletePlayer(Player playerToDelete)
        {
            // All diplomacies & plyers must be removed
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                for (int j = 0; j < player.diplomacy.Count; j++)
                {
                    // Only the first diplomacy entry that points to the deleted player is removed
                    // from each list, because of the break that follows.
                    PlayerDiplomacy pd = player.diplomacy[j];
                    if (pd.player == playerToDelete)
                    {
                        player.diplomacy.RemoveAt(j);
                        j--;
                        break;
                    }
                }
            }
            // The UI helpers are destroyed before the player leaves Global.players. Either helper
            // may be null and is then skipped.
            if(playerToDelete.playerInfoHelper != null)
            {
                Destroy(playerToDelete.playerInfoHelper.gameObject);
            }
            if(playerToDelete.scoreHelper != null)
            {
                Destroy(playerToDelete.scoreHelper.gameObject);
            }
            Global.players.Remove(playerToDelete);
        }

        /// <summary>
        /// Cuts the list at its first hex that is neither Ocean nor Coast, keeping only the leading
        /// run of sea hexes. For example, [Ocean, Coast, Plain, Ocean] becomes [Ocean, Coast]. A
        /// Lake also ends the run. The list is changed in place.
        /// </summary>
        public void UpdateWaterPathToNearestCoast(List<HexData> hexes)
        {
            for (int i = 0; i < hexes.Count; i++)
            {
                HexData hex = hexes[i];
                if (hex.biome != BiomeEnum.Ocean && hex.biome != BiomeEnum.Coast)
                {
                    // Each pass removes the item at index i until the list has only i items left.
                    // The break then ends the outer loop.
                    for (int j = i; j < hexes.Count; )
                    {
                        hexes.RemoveAt(i);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The mirror of the water version: the list is cut at its first Ocean or Coast hex,
        /// keeping the leading land run. For example, [Plain, Forest, Coast, Plain] becomes [Plain,
        /// Forest].
        /// </summary>
        public void UpdateLandPathToNearestCoast(List<HexData> hexes)
        {
            for (int i = 0; i < hexes.Count; i++)
            {
                HexData hex = hexes[i];
                if (hex.biome == BiomeEnum.Ocean || hex.biome == BiomeEnum.Coast)
                {
                    for (int j = i; j < hexes.Count; )
                    {
                        hexes.RemoveAt(i);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// End of turn : update resources and player informations
        /// </summary>
        /// <returns></returns>
        private IEnumerator EndOfTurn()
        {
            // A request made while a turn is already ending, or while a unit is moving, does
            // nothing.
            if (!isEndOfTurn && !unitIsMoving)
            {
                isEndOfTurn = true;
                // The waiting message is shown before the first yield, so it is drawn before the
                // work of this turn begins.
                ShowWaitingMessage("IA is playing, please wait ...");

                // Each yield gives up one frame so the UI can refresh between steps.
                yield return new WaitForEndOfFrame();
                DoUnitActions();
                yield return new WaitForEndOfFrame();
                // Waits until every non-user player has finished its turn before the user's units
                // get their move points back.
                yield return StartCoroutine(DoIA());
                yield return new WaitForEndOfFrame();
                ResetUnitMovement();
                yield return new WaitForEndOfFrame();
                HideWaitingMessage();
                // Cities and resources are updated only for Global.userPlayer here. Other players
                // are handled through their own DoEndOfTurn in DoIA.
                DoCitiesActions(Global.userPlayer);
                EndOfTurnResourcesUpdate();
                UpdateTurnNumber();
                GoFirstUnit();
                // The flag is cleared last, so the next end-of-turn request is accepted only after
                // unit selection is done.
                isEndOfTurn = false;
            }
        }

        public void DoCitiesActions(Player player)
        {
            for (int i = 0; i < player.cities.Count; i++)
            {
                City city = player.cities[i];
                // Cities that reach size 0 or less after their end-of-turn update are destroyed.
                city.DoEndOfTurn();
                if (city.size <= 0)
                {
                    DestroyCity(city);
                    // i is moved back after DestroyCity, so that if the city leaves player.cities,
                    // the city moved into slot i is not skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// Update resources displayed on the screen
        /// </summary>
        private void EndOfTurnResourcesUpdate()
        {
            // Update player gold
            Global.userPlayer.gold += Global.userPlayer.goldPerTurn;

            // Update player search
            if (Global.userPlayer.currentSearch.type != TechnologyTypeEnum.None)
            {
                // Research points build up only while a technology is being researched.
                Global.userPlayer.searchPoint += Global.userPlayer.searchPointPerTurn;
                // At most one technology is gained per turn, and extra points carry over. For
                // example, 45 + 10 = 55 against a cost of 50 leaves 5 points.
                if (Global.userPlayer.searchPoint >= Global.userPlayer.currentSearch.cost)
                {
                    // The type is checked before currentSearch is reset to None. The event is only
                    // queued here and is shown when ShowAdvisorEvents next works through
                    // advisorEvents.
                    if (Global.userPlayer.currentSearch.type == TechnologyTypeEnum.Sailing)
                    {
                        advisorEvents.Add(GameData.instance.GetAdvisorEventType(AdvisorTypeEnum.Scientist, "SailingDisovered"));
                    }
                    Global.userPlayer.searchPoint -= Global.userPlayer.currentSearch.cost;
                    Global.userPlayer.EarnTechnology(Global.userPlayer.currentSearch.type);
                    // Resetting to None stops research until a new choice is made. The technology
                    // panel text is cleared and the panel is opened so the user can choose.
                    Global.userPlayer.currentSearch = GameData.instance.GetTechnologyType(TechnologyTypeEnum.None);
                    technologyUIHelper.txtTechArmy.text = string.Empty;
                    technologyUIHelper.txtTechGold.text = string.Empty;
                    technologyUIHelper.txtTechHealth.text = string.Empty;
                    OpenTechnologyUI();
                }
            }            

            // Update display
            UpdateResources();
        }

        /// <summary>
        /// Puts the game back in world state and selects the first user unit that has no current
        /// action and is not carried in another unit. If there is none, no unit is selected.
        /// </summary>
        private void GoFirstUnit()
        {
            Global.gameState = Global.GameStateEnum.World;
            // Go the first unit action available
            if (Global.userPlayer.units.Count > 0)
            {
                for (int i = 0; i < Global.userPlayer.units.Count; i++)
                {
                    Unit unit = Global.userPlayer.units[i];
                    if (unit.currentAction == UnitActionEnum.None && unit.transportedInUnit == null)
                    {
                        SelectUnitAndSeeIt(unit);
                        break;
                    }
                }
            }
        }

        private void ResetUnitMovement()
        {
            foreach (Unit unit in Global.userPlayer.units)
            {
                // Every user unit gets its full move points back, whatever it did this turn.
                unit.currentMovePoints = unit.movePoints;
            }
        }

        private void DoUnitActions()
        {
            for (int i = 0; i < Global.userPlayer.units.Count; i++)
            {
                Unit unit = Global.userPlayer.units[i];
                // Units with exactly 0 hit points after their end-of-turn update are deleted. i is
                // moved back so that, if the unit leaves the list, the next unit is not skipped.
                unit.DoEndOfTurn();
                if (unit.currentHitPoints == 0)
                {
                    DeleteUnit(unit, null);
                    i--;
                }
            }
            // Selection is cleared and all five flags are passed to hide the unit action panel
            // while the other players act.
            unitSelected = null;
            HideUnitActionPanel(true, true, true, true, true);
        }        

        /// <summary>
        /// Every player other than the user takes its turn in list order, including the barbarian
        /// player when present, with one frame between players.
        /// </summary>
        private IEnumerator DoIA()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player pl = Global.players[i];
                if (pl != Global.userPlayer)
                {
                    pl.DoEndOfTurn();
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Start a new game. It places human player & IA
        /// </summary>
        private void StartGame()
        {
            // The camera helper is turned on in both cases. Players are created only when no saved
            // game is waiting to be loaded.
            _camHelper.enabled = true;
            
            if (Global.savedGameToLoad == string.Empty)
            {
                InitPlayers();
            }            
            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Turns off the minimap button and sets the minimap bounds to the whole world. For
        /// example, a 100×60 world gives x from 0 to 99 and y from 0 to 59.
        /// </summary>
        public void DisableMiniMap()
        {

            miniMapButtonObject.SetActive(false);
            miniMapHelper.minX = 0f;
            miniMapHelper.minY = 0f;
            miniMapHelper.maxX = worldHexWidth - 1;
            miniMapHelper.maxY = worldHexHeight - 1;
        }

        private void InitTradeUI()
        {
            if(uiTrade == null)
            {
                // FindObjectsOfTypeAll also finds inactive objects, so a trade panel that starts
                // hidden is still found. The first one found is used.
                UITradeHelper[] helpers = Resources.FindObjectsOfTypeAll<UITradeHelper>();
                if(helpers.Length > 0)
                {
                    uiTrade = helpers[0];
                    uiTradeObject = uiTrade.gameObject;
                }
            }
            else if(uiTradeObject == null)
            {
                uiTradeObject = uiTrade.gameObject;
            }
        }

        /// <summary>
        /// Three cases: an existing helper is reinitialised; a minimap object gets its helper
        /// fetched or added and then initialised; with neither, a helper marked isOnError is added
        /// to this object and the minimap is disabled.
        /// </summary>
        private void InitMiniMap()
        {
            if (miniMapHelper != null)
            {
                miniMapHelper.InitBigMap();
            }
            else if(miniMapObject != null)
            {
                miniMapHelper = miniMapObject.GetComponent<UIMiniMapHelper>();
                if (miniMapHelper == null)
                {
                    miniMapHelper = miniMapObject.AddComponent<UIMiniMapHelper>();
                    miniMapHelper.InitBigMap();
                }
                else
                {
                    miniMapHelper.InitBigMap();
                }
            }
            else
            {
                Global.WriteLog("MiniMapObject = null");
                miniMapHelper = gameObject.AddComponent<UIMiniMapHelper>();
                miniMapHelper.isOnError = true;
                DisableMiniMap();
            }
        }

        /// <summary>
        /// Place human player and all IA
        /// </summary>
        private void InitPlayers()
        {
            InitMiniMap();
            InitTradeUI();            

            // A working copy of the civilizations. Each civilization taken by a player is removed
            // from it so later AI picks come from what is left.
            List<Civilization> civs = new List<Civilization>();
            civs.AddRange(Global.civilizations);

            // Place human & IA
            Player player = new Player("Human", new Race(), Global.playerColor, PlayerControlEnum.Human);
            player.difficultyLevel = AIDifficultyLevelEnum.Normal;
            Global.players.Add(player);
            Global.userPlayer = player;            
            player.civilization = Global.civSelected;
            uiScoreHelper.AddHelper(player);            
            // Removes the first civilization whose race matches the human's civilization, so no AI
            // can choose it.
            civs.Remove(
                civs.Find(
                delegate (Civilization c)
                {
                    return c.race == player.civilization.race;
                }));
            if (hackGold)
            {
                player.gold = 100000;
            }
            // Only global abilities with a value above 0 are given to the human, each as a new
            // CivilizationAbility. The civilization's own abilities are then added as they are.
            foreach (CivilizationAbility ca in Global.abilities)
            {
                if (ca.value > 0)
                {
                    CivilizationAbility ca2 = new CivilizationAbility();
                    ca2.ability = ca.ability;
                    ca2.value = ca.value;
                    player.abilities.Add(ca2);
                }                
            }
            player.abilities.AddRange(player.civilization.abilities);

            List<Color> colors = new List<Color>();
            colors.AddRange(Global.playerColors);
            // Without the human's color, AI i takes entry i-1 of this list, so there must be at
            // least nbAI colors left.
            colors.Remove(Global.playerColor);

            if (hackTechnologies)
            {
                foreach (TechnologyType tt in GameData.instance.technologyTypes)
                {
                    player.EarnTechnology(tt.type);
                }
            }

            // Get random hex position for player
            HexPoint p = new HexPoint(UnityEngine.Random.Range(0, worldHexWidth), UnityEngine.Random.Range(0, worldHexHeight));
            // Random hexes are drawn until one is not water, mountain, desert or marsh. The draw
            // has no limit, so the map needs at least one such hex.
            HexData hd = _hexes[p.x, p.y];
            while (hd.biome == BiomeEnum.Ocean ||
                hd.biome == BiomeEnum.Coast ||
                hd.biome == BiomeEnum.Lake ||
                hd.biome == BiomeEnum.Mountain ||
                hd.biome == BiomeEnum.Desert ||
                hd.biome == BiomeEnum.Marsh
                )
            {
                p.x = UnityEngine.Random.Range(0, worldHexWidth);
                p.y = UnityEngine.Random.Range(0, worldHexHeight);
                p.RecalculateVector3();
                hd = _hexes[p.x, p.y];
            }
            // The human starts with a settler and a warrior on the same hex, and the map is made
            // visible around it with a range of 1.
            PlaceUnit(UnitTypeEnum.Settler, p, player);
            PlaceUnit(UnitTypeEnum.Warrior, p, player);
            SetMapVisibility(p.x, p.y, HexVisibility.Visible, 1);

            // Place IA
            for (int i = 1; i <= worldParam.nbAI; i++)
            {
                // AIs are named "IA 1" up to "IA n". Their score entries show strUnknown on
                // colorUnknown until they are met.
                Player p2 = new Player("IA " + i.ToString(), new Race(), colors[i - 1], PlayerControlEnum.IA);
                p2.difficultyLevel = worldParam.difficultyLevel;
                p2.ChooseRandomAbilities();
                Civilization civ = p2.ChooseRandomCivilization(civs);
                civs.Remove(civ);
                uiScoreHelper.AddHelper(p2);
                p2.scoreHelper.txtLeaderName.text = strUnknown;
                p2.scoreHelper.imgBackground.color = colorUnknown;
                Global.players.Add(p2);
                p = new HexPoint(UnityEngine.Random.Range(0, worldHexWidth), UnityEngine.Random.Range(0, worldHexHeight));
                hd = _hexes[p.x, p.y];
                bool spaceFound = true;
                // Each try first draws a land hex (desert and marsh are allowed here), then
                // rejects it if any hex within radius 2 holds a unit. So an AI never starts within
                // two hexes of the human or of an earlier AI.
                while (true)
                {
                    spaceFound = true;
                    while (hd.biome == BiomeEnum.Ocean ||
                        hd.biome == BiomeEnum.Coast ||
                        hd.biome == BiomeEnum.Lake ||
                        hd.biome == BiomeEnum.Mountain 
                        )
                    {
                        p.x = UnityEngine.Random.Range(0, worldHexWidth);
                        p.y = UnityEngine.Random.Range(0, worldHexHeight);
                        p.RecalculateVector3();
                        hd = _hexes[p.x, p.y];
                    }

                    // Search all the hexdata in 2 range
                    List<HexData> neighbours = GetHexDataInRadius(p, 2);
                    for (int j = 0; j < neighbours.Count; j++)
                    {
                        if (neighbours[j].units.Count > 0)
                        {
                            spaceFound = false;
                            break;
                        }
                    }
                    if (spaceFound)
                    {
                        break;
                    }
                    p.x = UnityEngine.Random.Range(0, worldHexWidth);
                    p.y = UnityEngine.Random.Range(0, worldHexHeight);
                    p.RecalculateVector3();
                    hd = _hexes[p.x, p.y];
                }
                

                PlaceUnit(UnitTypeEnum.Settler, p, p2);
                PlaceUnit(UnitTypeEnum.Scout, p, p2);

                // Only Hard and VeryHard AIs get extra starting technologies and units. Other
                // levels start with just a settler and a scout. VeryHard adds two more
                // technologies plus an archer and a second settler.
                switch (worldParam.difficultyLevel)
                {
                    case AIDifficultyLevelEnum.Hard:
                        p2.EarnTechnology(TechnologyTypeEnum.Pottery);
                        p2.EarnTechnology(TechnologyTypeEnum.Animal_Husbandry);
                        p2.EarnTechnology(TechnologyTypeEnum.Mining);
                        PlaceUnit(UnitTypeEnum.Warrior, p, p2);
                        break;
                    case AIDifficultyLevelEnum.VeryHard:
                        p2.EarnTechnology(TechnologyTypeEnum.Pottery);
                        p2.EarnTechnology(TechnologyTypeEnum.Animal_Husbandry);
                        p2.EarnTechnology(TechnologyTypeEnum.Mining);
                        p2.EarnTechnology(TechnologyTypeEnum.Archery);
                        p2.EarnTechnology(TechnologyTypeEnum.The_Wheel);
                        PlaceUnit(UnitTypeEnum.Warrior, p, p2);
                        PlaceUnit(UnitTypeEnum.Archer, p, p2);
                        PlaceUnit(UnitTypeEnum.Settler, p, p2);
                        break;
                }
            }

            // Every player gets an Unknown entry for every player, itself included. For example, a
            // human and 3 AIs give 4 × 4 = 16 entries. Barbarians are added afterwards by
            // InitBarbarians.
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player pl1 = Global.players[i];
                for (int j = 0; j < Global.players.Count; j++)
                {
                    Player pl2 = Global.players[j];
                    PlayerDiplomacy pd = new PlayerDiplomacy();
                    pd.diplomacy = DiplomacyTypeEnum.Unknown;
                    pd.player = pl2;
                    pl1.diplomacy.Add(pd);
                }
            }
            UpdateResources();
            Global.turnNumber--;
            UpdateTurnNumber();
            uiResourcePanel.SetActive(true);

            // Without fog of war, every pair of different players is moved from Unknown to None.
            if (!worldParam.useFogOfWar)
            {
                for (int i = 0; i < Global.players.Count; i++)
                {
                    Player player1 = Global.players[i];
                    for (int j = 0; j < Global.players.Count; j++)
                    {
                        Player player2 = Global.players[j];
                        if (player1 != player2)
                        {
                            player1.SetDiplomacy(player2, DiplomacyTypeEnum.None);
                        }
                    }
                }
            }
            if (worldParam.withBarbarians)
            {
                InitBarbarians();
            }

            if (worldParam.testPerformances)
            {
                TestPerformances();
            }            

            if(isDebug)
            {
                PlaceAllUnits();
            }

            // The name prompt is the last step of setup, and its OK button is connected to
            // usernameentered before the box is shown.
            inputBoxHelper.btnOk.onClick.AddListener(usernameentered);
            ShowInputBox(translationManager.GetTranslation("Please, enter your name :"), true, UIInputBoxHelper.InputBoxTypeEnum.Ok, string.Empty, "Player1");
        }

        private void PlaceAllUnits()
        {
            int unitId = 0;

            // The grid is about square. For example, 20 unit types give floor(√20) = 4 per row,
            // placed at columns 30 to 33 from row 30 down, until every type is placed.
            int unitsPerRow = (int)Mathf.Sqrt(GameData.instance.unitTypes.Count);

            for (int i = 30; i < 100; i++)
            {
                for (int j = 30; j < 30 + unitsPerRow; j++)
                {
                    UnitType unit = GameData.instance.unitTypes[unitId];
                    PlaceUnit(unit.type, new HexPoint(j, i), Global.userPlayer);
                    unitId++;
                    // The method returns as soon as every unit type has been placed once. Rows go
                    // no further than 99.
                    if(unitId == GameData.instance.unitTypes.Count)
                    {
                        return;
                    }
                }
            }
        }

        private void InitBarbarians()
        {
            barbarianPlayer = new Player("Barbarian", new Race(), Color.red, PlayerControlEnum.Barbarian);
            barbarianPlayer.difficultyLevel = AIDifficultyLevelEnum.Normal;

            HexData hd = null;
            int tries = 0;
            int minDistance = 5;

            // For each existing player, the player sees the barbarians as None while the
            // barbarians are at War with that player. The barbarian player is added to
            // Global.players only at the end, so this loop never visits it.
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                player.diplomacy.Add(new PlayerDiplomacy() {
                    diplomacy = DiplomacyTypeEnum.None,
                    player = barbarianPlayer
                });
                barbarianPlayer.diplomacy.Add(new PlayerDiplomacy() {
                    diplomacy = DiplomacyTypeEnum.War,
                    player = player
                });
                // barbarianQuantity villages are tried per player, so the total grows with the
                // player count. Each village gets up to 100 random tries before it is skipped.
                for (int j = 0; j < worldParam.barbarianQuantity; j++)
                {
                    tries = 0;
                    while (hd == null)
                    {
                        // Get a random position
                        int ix = Random.Range(0, worldHexWidth);
                        int iy = Random.Range(0, worldHexHeight);
                        hd = GetHexData(ix, iy);
                        // A candidate hex must be land other than lake or mountain, and must hold
                        // no unit.
                        if (hd.biome != BiomeEnum.Ocean &&
                            hd.biome != BiomeEnum.Coast &&
                            hd.biome != BiomeEnum.Lake &&
                            hd.biome != BiomeEnum.Mountain &&
                            hd.units.Count == 0
                            )
                        {
                            // Check if there is enough space
                            bool tooClose = false;
                            for (int k = 0; k < Global.players.Count; k++)
                            {
                                // Distance is measured to each player's first unit. Any such unit
                                // closer than minDistance (5) rejects the hex.
                                Unit settler = Global.players[k].units[0];
                                if (hd.worldPosition.DistanceTo(settler.unitHexData.worldPosition) < minDistance)
                                {
                                    tooClose = true;
                                    break;
                                }
                            }
                            if (!tooClose)
                            {
                                Vector3 position = HexToPixel3(hd.worldPosition.x, hd.worldPosition.y);
                                // A village city is placed with a Barbarian unit tied to it. hd is
                                // then reset to null so the next village starts a fresh search.
                                City village = PlaceBarbarianVillage(position, hd.worldPosition, CivilizationAgeEnum.Ancien, 0, "Village", barbarianPlayer);
                                PlaceUnit(UnitTypeEnum.Barbarian, hd.worldPosition, barbarianPlayer, village);
                                hd = null;
                                break;
                            }
                        }
                        // A rejected hex sets hd back to null so the while loop draws again. The
                        // try counter ends the search after 100 failures.
                        hd = null;
                        tries++;
                        if (tries >= 100)
                        {
                            break;
                        }
                    }
                }
            }
            // The barbarians get a None entry for themselves, matching the entry each player has
            // for itself.
            barbarianPlayer.diplomacy.Add(new PlayerDiplomacy()
            {
                diplomacy = DiplomacyTypeEnum.None,
                player = barbarianPlayer
            });
            Global.players.Add(barbarianPlayer);
        }

        private void TestPerformances()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player.control != PlayerControlEnum.Barbarian)
                {
                    // Random.Range with ints excludes its upper bound, so each player earns 60 to
                    // 79 random available technologies, stopping early when none are left.
                    int nbTechs = Random.Range(60, 80);
                    for (int j = 0; j < nbTechs; j++)
                    {
                        List<TechnologyType> techs = player.GetAvailableSearches();
                        if (techs.Count == 0)
                        {
                            break;
                        }
                        int id = Random.Range(0, techs.Count);
                        player.EarnTechnology(techs[id].type);
                    }
                    // 5 to 19 cities per player. Positions keep 3 hexes away from every map edge.
                    int nbCities = Random.Range(5, 20);
                    for (int j = 0; j < nbCities; j++)
                    {
                        bool retry = true;
                        while (retry)
                        {
                            retry = false;
                            int x = Random.Range(3, worldHexWidth - 3);
                            int y = Random.Range(3, worldHexHeight - 3);
                            HexPoint point = new HexPoint(x, y);
                            HexData hd = GetHexData(x, y);
                            if (hd.biome != BiomeEnum.Ocean &&
                                hd.biome != BiomeEnum.Coast &&
                                hd.biome != BiomeEnum.Lake &&
                                hd.biome != BiomeEnum.Mountain
                                )
                            {
                                // A site is rejected, and a new one drawn, if it or any hex within
                                // radius 1 already belongs to a territory. The retry has no limit.
                                List<HexData> neighbours = GetHexDataInRadius(point, 1);
                                for (int k = 0; k < neighbours.Count; k++)
                                {
                                    if (neighbours[k].territory != null)
                                    {
                                        retry = true;
                                        break;
                                    }
                                }
                                if (!retry)
                                {
                                    Vector3 position = HexToPixel3(point.x, point.y);
                                    if (player != Global.userPlayer)
                                    {
                                        // AI cities get names from GetNewCityName. The user's
                                        // cities are called "NewCity 0", "NewCity 1" and so on.
                                        PlaceCity(position, point, player.civilizationAge.age, 1, player.GetNewCityName(), player);
                                    }
                                    else
                                    {
                                        PlaceCity(position, point, player.civilizationAge.age, 1, "NewCity " + j.ToString(), player);
                                    }
                                }
                            }
                            else
                            {
                                retry = true;
                            }
                        }
                    }

                    for (int j = 0; j < player.cities.Count; j++)
                    {
                        // Each city gets 2 to 5 random units, chosen from the unit types that city
                        // can build, all placed on the city's hex.
                        int nbUnits = Random.Range(2, 6);
                        City city = player.cities[j];
                        for (int k = 0; k < nbUnits; k++)
                        {
                            // Place a random unit
                            List<UnitType> possibleTypes = city.GetAvailableUnits();
                            int id = UnityEngine.Random.Range(0, possibleTypes.Count);
                            PlaceUnit(possibleTypes[id].type, city.position, player, city);
                        }
                    }

                    // Every diplomacy entry of the player is set to War, including the entry for
                    // itself and any entry for the barbarians.
                    for (int j = 0; j < player.diplomacy.Count; j++)
                    {
                        player.diplomacy[j].diplomacy = DiplomacyTypeEnum.War;
                    }
                }
            }
        }
    }//class HexWorld
}
