using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Game;
using System;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
using DalreLor.Shared.UI;
using DalreLor.MyCiv;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        private IEnumerator EndOfTurn_New()
        {
            isEndOfTurn = true;

            if (Global.turnNumber % 100 == 0)
                SendPlayerStatistics();

            List<Unit> unitsNotifications = new List<Unit>();
            List<City> citiesNotifications = new List<City>();
            List<Unit> autoImproveUnits = new List<Unit>();

            lstUnitsNoAction.Clear();

            HideNotificationWindow();
            ClearNotificationWindow();
            // Units actions
            for (int u = 0; u < Global.userPlayer.units.Count; u++)
            {
                Unit unit = Global.userPlayer.units[u];
                switch (unit.currentAction)
                {
                    case UnitActionEnum.RoadTo:
                        {
                            if (unit.unitHexData.urbanImprovement == null || unit.unitHexData.urbanImprovement.type != unit.urbanImprovement)
                            {
                                unit.turnsForEndingAction--;
                                if (unit.turnsForEndingAction == 0)
                                {
                                    if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                                        PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                                    else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                                        PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                                    if (unit.targetPosition == unit.unitHexData.worldPosition)
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        unit.improvement = TerrainImprovementTypeEnum.None;
                                        unit.urbanImprovement = UrbanImprovementTypeEnum.None;
                                    }
                                    if (worldParam.isUnitsAnimated)
                                    {
                                        PlayUnitAnimation(unit, UnitActionEnum.Nothing);
                                    }
                                }
                            }
                            else
                            {
                                List<HexData> path = unit.owner.GetUnitPath(unit);
                                if (path == null)
                                {
                                    unit.currentAction = UnitActionEnum.None;
                                    unit.urbanImprovement = UrbanImprovementTypeEnum.None;
                                    unit.improvement = TerrainImprovementTypeEnum.None;
                                }
                                else
                                {
                                    _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);

                                    unit.unitController.RoadToHex(path);

                                    do
                                    {
                                        yield return new WaitForEndOfFrame();
                                    } while (unit.unitController.isMoving);
                                }
                            }
                        }
                        break;
                    case UnitActionEnum.Move:
                        {
                            if (unit.targetPosition != null)
                            {
                                if (unit.targetPosition.Value == unit.position)
                                {
                                    unit.currentAction = UnitActionEnum.None;
                                }
                                else if (unit.currentMovePoints > 0)
                                {
                                    List<HexData> path = unit.owner.GetUnitPath(unit);
                                    if (path == null)
                                        unit.currentAction = UnitActionEnum.None;
                                    else
                                    {
                                        _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);

                                        unit.unitController.MoveUnitToHex(path);

                                        do
                                        {
                                            yield return new WaitForEndOfFrame();
                                        } while (unit.unitController.isMoving);

                                        if (unit.position == unit.targetPosition.Value)
                                            unit.currentAction = UnitActionEnum.None;
                                    }
                                }
                            }
                            else
                            {
                                unit.currentAction = UnitActionEnum.None;
                            }
                        }
                        break;
                    case UnitActionEnum.AutoImprove:
                        {
                            bool alreadyTargeted = false;

                            if (!unit.targetPosition.HasValue)
                            {
                                List<HexData> hexes = null;

                                if (unit.origin != null)
                                {
                                    hexes = unit.owner.GetPlacesToImprove(unit.origin.cityHexData.worldPosition, unit.unitHexData.worldPosition, 5);
                                    hexes.AddRange(unit.owner.GetPlacesToImprove(unit.unitHexData.worldPosition, unit.unitHexData.worldPosition, 5));
                                }
                                else
                                {
                                    hexes = unit.owner.GetPlacesToImprove(unit.unitHexData.worldPosition, unit.unitHexData.worldPosition, 5);
                                }

                                if (hexes.Count > 0)
                                {
                                    foreach (HexData hex in hexes)
                                    {
                                        if (hex.units.Count > 0)
                                        {
                                            bool alreadyWorking = false;

                                            foreach (Unit ul in hex.units)
                                            {
                                                if (ul != unit)
                                                {
                                                    if (ul.currentAction == UnitActionEnum.Improve || ul.currentAction == UnitActionEnum.AutoImprove)
                                                    {
                                                        alreadyWorking = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (alreadyWorking)
                                            {
                                                continue;
                                            }
                                        }

                                        if (unit.unitHexData.worldPosition == hex.worldPosition)
                                        {
                                            TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(hex);

                                            if (imp != TerrainImprovementTypeEnum.None)
                                            {
                                                unit.turnsForEndingAction = 8;
                                                PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                unit.improvement = imp;
                                                unit.targetPosition = hex.worldPosition;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            foreach(Unit au in autoImproveUnits)
                                            {
                                                if(au.targetPosition != null && au.targetPosition == hex.worldPosition)
                                                {
                                                    alreadyTargeted = true;
                                                    break;
                                                }
                                            }

                                            if (alreadyTargeted)
                                            {
                                                alreadyTargeted = false;
                                                continue;
                                            }

                                            HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, hex, unit);

                                            if (path != null)
                                            {
                                                unit.targetPosition = hex.worldPosition;
                                                _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);

                                                List<HexData> hexPath = path.GetPath();
                                                hexPath.RemoveAt(0);

                                                unit.unitController.MoveUnitToHex(hexPath);

                                                do
                                                {
                                                    yield return new WaitForEndOfFrame();
                                                } while (unit.unitController.isMoving);

                                                if (unit.unitHexData.worldPosition == unit.targetPosition.Value)
                                                {
                                                    TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(hex);

                                                    if (imp != TerrainImprovementTypeEnum.None)
                                                    {
                                                        unit.turnsForEndingAction = 8;
                                                        PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                        unit.improvement = imp;
                                                    }
                                                }

                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    unit.currentAction = UnitActionEnum.None;
                                }
                            }
                            else
                            {
                                List<HexData> hexes = null;

                                HexData targetHex = GetHexData(unit.targetPosition.Value);

                                if (targetHex.units.Count > 0 && targetHex.city == null)
                                {
                                    bool alreadyWorking = false;

                                    foreach (Unit ul in targetHex.units)
                                    {
                                        if (ul != unit)
                                        {
                                            if (ul.currentAction == UnitActionEnum.Improve || ul.currentAction == UnitActionEnum.AutoImprove)
                                            {
                                                alreadyWorking = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (alreadyWorking)
                                    {
                                        targetHex = null;
                                    }
                                }
                                else if (targetHex.city != null)
                                {
                                    targetHex = null;
                                }

                                if (targetHex == null || targetHex.terrainImprovement != null)
                                {
                                    unit.targetPosition = null;

                                    if (unit.origin != null)
                                    {
                                        hexes = unit.owner.GetPlacesToImprove(unit.origin.cityHexData.worldPosition, unit.unitHexData.worldPosition, 5);
                                        hexes.AddRange(unit.owner.GetPlacesToImprove(unit.unitHexData.worldPosition, unit.unitHexData.worldPosition, 5));
                                    }
                                    else
                                    {
                                        hexes = unit.owner.GetPlacesToImprove(unit.unitHexData.worldPosition, unit.unitHexData.worldPosition, 5);
                                    }

                                    if (hexes.Count > 0)
                                    {
                                        foreach (HexData hex in hexes)
                                        {
                                            if (hex.units.Count > 0)
                                            {
                                                bool alreadyWorking = false;

                                                foreach (Unit ul in hex.units)
                                                {
                                                    if (ul != unit)
                                                    {
                                                        if (ul.currentAction == UnitActionEnum.Improve || ul.currentAction == UnitActionEnum.AutoImprove)
                                                        {
                                                            alreadyWorking = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (alreadyWorking)
                                                {
                                                    continue;
                                                }
                                            }

                                            if (unit.unitHexData.worldPosition == hex.worldPosition)
                                            {
                                                TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(hex);

                                                if (imp != TerrainImprovementTypeEnum.None)
                                                {
                                                    unit.turnsForEndingAction = 8;
                                                    PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                    unit.improvement = imp;
                                                    unit.targetPosition = hex.worldPosition;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                foreach (Unit au in autoImproveUnits)
                                                {
                                                    if (au.targetPosition != null && au.targetPosition == hex.worldPosition)
                                                    {
                                                        alreadyTargeted = true;
                                                        break;
                                                    }
                                                }

                                                if (alreadyTargeted)
                                                {
                                                    alreadyTargeted = false;
                                                    continue;
                                                }

                                                HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, hex, unit);

                                                if (path != null)
                                                {
                                                    unit.targetPosition = hex.worldPosition;
                                                    _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);

                                                    List<HexData> hexPath = path.GetPath();
                                                    hexPath.RemoveAt(0);

                                                    unit.unitController.MoveUnitToHex(hexPath);

                                                    do
                                                    {
                                                        yield return new WaitForEndOfFrame();
                                                    } while (unit.unitController.isMoving);

                                                    if (unit.unitHexData.worldPosition == unit.targetPosition.Value)
                                                    {
                                                        TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(hex);

                                                        if (imp != TerrainImprovementTypeEnum.None)
                                                        {
                                                            unit.turnsForEndingAction = 8;
                                                            PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                            unit.improvement = imp;
                                                        }
                                                    }

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                    }
                                }
                                else
                                {
                                    if (unit.unitHexData.worldPosition == unit.targetPosition.Value)
                                    {
                                        if (unit.improvement == TerrainImprovementTypeEnum.None)
                                        {
                                            TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(unit.unitHexData);

                                            if (imp != TerrainImprovementTypeEnum.None)
                                            {
                                                unit.turnsForEndingAction = 8;
                                                PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                unit.improvement = imp;
                                            }
                                            else
                                            {
                                                unit.targetPosition = null;
                                            }
                                        }
                                        else
                                        {
                                            unit.turnsForEndingAction--;
                                            if (unit.turnsForEndingAction == 0)
                                            {
                                                unit.targetPosition = null;

                                                if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                                                else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                                                else
                                                    PlaceTerrainImprovement(unit.position, unit.improvement);
                                                unit.improvement = TerrainImprovementTypeEnum.None;
                                                if (worldParam.isUnitsAnimated)
                                                {
                                                    PlayUnitAnimation(unit, UnitActionEnum.Nothing);
                                                }

                                                if (unit.type.type == UnitTypeEnum.WorkBoat)
                                                {
                                                    DeleteUnit(unit);
                                                    u--;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, targetHex, unit);

                                        if (path == null)
                                        {
                                            unit.targetPosition = null;
                                        }
                                        else
                                        {
                                            _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);
                                            List<HexData> hexPath = path.GetPath();
                                            hexPath.RemoveAt(0);

                                            unit.unitController.MoveUnitToHex(hexPath);

                                            do
                                            {
                                                yield return new WaitForEndOfFrame();
                                            } while (unit.unitController.isMoving);

                                            if (unit.unitHexData.worldPosition == unit.targetPosition.Value)
                                            {
                                                TerrainImprovementTypeEnum imp = unit.owner.SelectBestImprovement(unit.unitHexData);

                                                if (imp != TerrainImprovementTypeEnum.None)
                                                {
                                                    unit.turnsForEndingAction = 8;
                                                    PlayUnitAnimation(unit, UnitActionEnum.Improve);
                                                    unit.improvement = imp;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            autoImproveUnits.Add(unit);
                        }
                        break;
                    case UnitActionEnum.Improve:
                        {
                            unit.turnsForEndingAction--;
                            if (unit.turnsForEndingAction == 0)
                            {
                                if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                                else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                                else
                                    PlaceTerrainImprovement(unit.position, unit.improvement);

                                unit.currentAction = UnitActionEnum.None;
                                unit.improvement = TerrainImprovementTypeEnum.None;
                                if (worldParam.isUnitsAnimated)
                                {
                                    PlayUnitAnimation(unit, UnitActionEnum.Nothing);
                                }

                                if (unit.type.type == UnitTypeEnum.WorkBoat)
                                {
                                    DeleteUnit(unit);
                                    u--;
                                }
                            }
                            
                            unit.nbTurnDoingNothing = 0;
                        }
                        break;
                    case UnitActionEnum.City:
                        {
                            // The settler founds the city as the computer players' settlers do
                            // and is used up.
                            unit.owner.DoUnitAction(unit);
                            if (unit.currentHitPoints <= 0)
                            {
                                DeleteUnit(unit);
                                u--;
                            }
                        }
                        break;
                    case UnitActionEnum.Nothing:
                        {
                            if (unit.nbTurnDoingNothing > 0)
                                unit.HealItSelf();

                            unit.nbTurnDoingNothing++;
                            unit.currentAction = UnitActionEnum.None;
                        }
                        break;
                    case UnitActionEnum.Alert:
                        {
                            if (unit.nbTurnDoingNothing > 0)
                                unit.HealItSelf();

                            unit.nbTurnDefending++;
                            if (unit.nbTurnDefending > 2)
                                unit.nbTurnDefending = 2;
                        }
                        break;
                    case UnitActionEnum.Defend:
                        {
                            if (unit.nbTurnDefending > 0)
                                unit.HealItSelf();

                            unit.nbTurnDefending++;
                            unit.nbTurnDoingNothing = 0;
                        }
                        break;
                    case UnitActionEnum.Rest:
                        {
                            if (unit.nbTurnDoingNothing > 0)
                                unit.HealItSelf();

                            unit.nbTurnDoingNothing++;
                        }
                        break;
                }

                if (unit.transportedInUnit == null && unit.currentAction == UnitActionEnum.None)
                    lstUnitsNoAction.Add(unit);
            }
            ShowWaitingMessage(string.Empty);
            
            // Other players actions
            for (int p = 1; p < Global.players.Count; p++)
            {
                Player player = Global.players[p];

                {
                    _waitingHelper.SetText(player.name + translationManager.GetTranslation("AI is playing, please wait ..."));

                    yield return new WaitForEndOfFrame();

                    player.DoEndOfTurn();

                    if (player.control == PlayerControlEnum.IA)
                    {
                        // Ask for / Accept / Decline proposition
                        for (int op = 0; op < Global.players.Count; op++)
                        {
                            Player otherPlayer = Global.players[op];
                            PlayerDiplomacy dipl = player.GetPlayerDiplomacy(otherPlayer);

                            if (op == 0)
                            {
                                if (dipl.diplomacy != DiplomacyTypeEnum.Unknown)
                                {
                                    PlayersDiplomacyProposition prop = player.DiplomacyAnalyse(otherPlayer);
                                    if (prop != null)
                                    {
                                        if (prop.player1.point > 1 || prop.player2.point > 1 || prop.player1.treaty != null)
                                        {
                                            ShowDiplomacy(prop);

                                            while (diplomacyObject.activeSelf)
                                            {
                                                yield return new WaitForEndOfFrame();
                                            }
                                        }
                                        else
                                        {
                                            dipl.lastCommunication = Global.turnNumber;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (otherPlayer.control != PlayerControlEnum.Barbarian && otherPlayer != player && dipl.diplomacy != DiplomacyTypeEnum.Unknown)
                                {
                                    PlayersDiplomacyProposition prop = player.DiplomacyAnalyse(otherPlayer);
                                    if (prop != null)
                                    {
                                        if (prop.player1.point > 1 || prop.player2.point > 1 || prop.player1.treaty != null)
                                        {
                                            DiplomacyPropositionResult result = otherPlayer.ReceiveDiplomacyProposition(prop);

                                            if (result.result)
                                            {
                                                AcceptDiplomacyProposition(prop, result);
                                            }

                                            dipl.lastCommunication = Global.turnNumber;
                                            dipl.lastProposition = prop;

                                            if (dipl.lastPropositionResult.result == result.result)
                                                dipl.nbSame++;
                                            else
                                                dipl.nbSame = 0;
                                            dipl.lastPropositionResult = result;

                                            if (dipl.nbSame >= 3 && !result.result)
                                            {
                                                int otherPower = otherPlayer.GetPower();
                                                int otherArmyPower = otherPlayer.GetArmyPower();

                                                int myPower = player.GetPower();
                                                int myArmyPower = player.GetArmyPower();

                                                if (myArmyPower > otherArmyPower || myPower > otherPower)
                                                {
                                                    player.PrepareAttack(otherPlayer, 20);
                                                }
                                            }

                                            if (!result.result && dipl.diplomacy == DiplomacyTypeEnum.Friend)
                                            {
                                                player.SetDiplomacy(otherPlayer, DiplomacyTypeEnum.None);
                                            }
                                        }
                                        else
                                        {
                                            dipl.lastCommunication = Global.turnNumber;
                                        }
                                    }
                                }
                            }

                            if (dipl.diplomacy == DiplomacyTypeEnum.War)
                            {
                                bool tacticalFound = false;
                                for (int t = 0; t < player.tacticals.Count; t++)
                                {
                                    Tactical tac = player.tacticals[t];

                                    Player targetPlayer = tac.targetCity != null ? tac.targetCity.owner : tac.targetUnit.owner;
                                    if (targetPlayer == otherPlayer)
                                    {
                                        tacticalFound = true;
                                        break;
                                    }
                                }

                                if (!tacticalFound)
                                {
                                    player.PrepareAttack(otherPlayer, 20);
                                }
                            }
                        }

                        yield return new WaitForEndOfFrame();

                        // Check Tacticals
                        player.CheckTacticals();

                        yield return new WaitForEndOfFrame();
                    }

                    DateTime startTime = DateTime.Now;
                    DateTime currentTime = DateTime.Now;

                    // Units
                    for (int u = 0; u < player.units.Count; u++)
                    {
                        Unit unit = player.units[u];
                        if (unit.transportedInUnit != null)
                        {
                            if (unit.transportedInUnit.targetPosition != null)
                            {
                                if (unit.transportedInUnit.position != unit.transportedInUnit.targetPosition.Value)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (unit.targetUnit != null)
                        {
                            if (!unit.targetUnit.owner.units.Contains(unit.targetUnit))
                            {
                                unit.targetUnit = null;
                            }
                            else
                            {
                                if(unit.currentAction != UnitActionEnum.GoForEmbark && unit.currentAction != UnitActionEnum.GoForDesembark)
                                {
                                    if (unit.targetUnit.position != unit.targetPosition)
                                        unit.targetPosition = unit.targetUnit.position;
                                }
                            }
                        }

                        if (unit.targetCity != null)
                        {
                            if (!unit.targetCity.owner.cities.Contains(unit.targetCity))
                            {
                                unit.targetCity = null;
                            }
                        }

                        switch (unit.type.type)
                        {
                            case UnitTypeEnum.Settler:
                                {
                                    if(unit.currentAction == UnitActionEnum.Move && unit.nbTimesFindingNoPlace > 3)
                                    {
                                        unit.currentAction = UnitActionEnum.Nothing;
                                    }
                                }
                                break;
                            case UnitTypeEnum.Worker:
                            case UnitTypeEnum.WorkBoat:
                            case UnitTypeEnum.Caravan:
                            case UnitTypeEnum.CargoShip:
                                break;
                            default:
                                {
                                    if (unit.tactical == null)
                                    {
                                        if (unit.targetCity != null || unit.targetUnit != null)
                                        {
                                            if (unit.currentAction != UnitActionEnum.GoForEmbark && unit.currentAction != UnitActionEnum.GoForDesembark && unit.currentAction != UnitActionEnum.WaitOnUnit)
                                            {
                                                unit.targetCity = null;
                                                unit.targetPosition = null;
                                                unit.targetUnit = null;
                                                player.UnitChooseNextAction(unit);
                                            }
                                        }
                                    }
                                }
                                break;
                        }

                        if (player.control == PlayerControlEnum.Barbarian)
                        {
                            List<HexData> hexes = GetHexDataInRadius(unit.unitHexData.worldPosition, 2);
                            foreach (HexData hex in hexes)
                            {
                                if (hex.units.Count > 0 && hex.units[0].owner != unit.owner)
                                {
                                    if (unit.unitHexData.city != null && unit.unitHexData.city.owner == unit.owner)
                                    {
                                        if (unit.unitHexData.units.Count > 1)
                                        {
                                            if (unit.rangedAttack > 0)
                                                unit.currentAction = UnitActionEnum.Bombarde;
                                            else
                                                unit.currentAction = UnitActionEnum.Attack;
                                            unit.targetPosition = hex.worldPosition;
                                            unit.targetUnit = hex.units[0];
                                        }
                                    }
                                    else
                                    {
                                        if (unit.rangedAttack > 0)
                                            unit.currentAction = UnitActionEnum.Bombarde;
                                        else
                                            unit.currentAction = UnitActionEnum.Attack;
                                        unit.targetPosition = hex.worldPosition;
                                        unit.targetUnit = hex.units[0];
                                    }
                                }
                            }

                            if (unit.currentAction == UnitActionEnum.None || unit.currentAction == UnitActionEnum.Nothing)
                                unit.currentMovePoints = 0;
                        }

                        if (unit.currentAction == UnitActionEnum.Improve)
                        {
                            unit.turnsForEndingAction--;
                            if (unit.turnsForEndingAction == 0)
                            {
                                if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                                else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                                    PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                                else
                                    PlaceTerrainImprovement(unit.position, unit.improvement);

                                if (unit.unitHexData.resourceType != ResourceTypeEnum.None)
                                {
                                    unit.unitHexData.terrainImprovement = GetTerrainImprovementTypeWithResource(unit.improvement, unit.unitHexData.resourceType);
                                }
                                else
                                {
                                    unit.unitHexData.terrainImprovement = GameData.instance.GetTerrainImprovement(unit.improvement);
                                }

                                unit.currentAction = UnitActionEnum.None;
                                unit.improvement = TerrainImprovementTypeEnum.None;
                                if (worldParam.isUnitsAnimated)
                                {
                                    PlayUnitAnimation(unit, UnitActionEnum.None);
                                }

                                if (unit.unitHexData.territory != null)
                                {
                                    unit.unitHexData.territory.UpdateNumbers();
                                }

                                if (unit.type.type == UnitTypeEnum.WorkBoat)
                                {
                                    DeleteUnit(unit);
                                    u--;
                                    continue;
                                }
                            }
                            
                            unit.nbTurnDoingNothing = 0;
                        }
                        else if(unit.currentAction == UnitActionEnum.Nothing)
                        {
                            unit.nbTurnDoingNothing++;
                            unit.currentAction = UnitActionEnum.None;

                            if (unit.nbTurnDoingNothing > 3 || unit.nbTimesFindingNoPlace > 3)
                            {
                                switch (unit.type.type)
                                {
                                    case UnitTypeEnum.Settler:
                                        {
                                            Unit navalUnitSelected = null;
                                            int distance = 0;
                                            for (int n = 0; n < player.units.Count; n++)
                                            {
                                                Unit navalUnit = player.units[n];
                                                if (navalUnit.type.dimension == UnitDimensionEnum.Naval
                                                    && navalUnit.transportCapacity > 0
                                                    && navalUnit.currentAction != UnitActionEnum.Attack
                                                    && navalUnit.currentAction != UnitActionEnum.Bombarde
                                                    && navalUnit.currentAction != UnitActionEnum.Defend
                                                    && navalUnit.currentAction != UnitActionEnum.GoForEmbark && navalUnit.currentAction != UnitActionEnum.GoForDesembark)
                                                {
                                                    if (navalUnitSelected == null)
                                                    {
                                                        navalUnitSelected = navalUnit;
                                                        distance = unit.position.DistanceTo(navalUnit.position);
                                                    }
                                                    else
                                                    {
                                                        int dt = unit.position.DistanceTo(navalUnit.position);
                                                        if (dt < distance)
                                                        {
                                                            distance = dt;
                                                            navalUnitSelected = navalUnit;
                                                        }
                                                    }
                                                }
                                            }

                                            if (navalUnitSelected == null)
                                            {
                                                List<HexData> hexes = GetHexDataInRadius(unit.position, 10);
                                                for (int h = 0; h < hexes.Count; h++)
                                                {
                                                    HexData hex = hexes[h];
                                                    if (hex.city != null
                                                        && hex.city.owner == player
                                                        && hex.city.distanceToOcean == 1
                                                        && hex.map == unit.unitHexData.map
                                                        && !hex.city.isAttacked)
                                                    {
                                                        if (hex.city.constructType == ConstructTypeEnum.Building)
                                                        {
                                                            if (!hex.city.buildingInConstruction.isUniqueInCivilization && !hex.city.buildingInConstruction.isUniqueInWorld)
                                                            {
                                                                player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                                if (hex.city.unitInConstruction != null && hex.city.unitInConstruction.dimension == UnitDimensionEnum.Naval)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.GoForEmbark;
                                                                    unit.targetCity = hex.city;
                                                                    unit.targetPosition = hex.city.position;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (hex.city.constructType == ConstructTypeEnum.Nothing)
                                                            {
                                                                player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                            }
                                                            else if (hex.city.unitInConstruction.dimension != UnitDimensionEnum.Naval)
                                                            {
                                                                player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                            }

                                                            if (hex.city.unitInConstruction != null && hex.city.unitInConstruction.dimension == UnitDimensionEnum.Naval)
                                                            {
                                                                unit.currentAction = UnitActionEnum.GoForEmbark;
                                                                unit.targetCity = hex.city;
                                                                unit.targetPosition = hex.city.position;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                HexPath<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(navalUnitSelected.unitHexData, unit.unitHexData, navalUnitSelected);

                                                if (path != null)
                                                {
                                                    List<HexData> navalPath = path.GetPath();
                                                    UpdateWaterPathToNearestCoast(navalPath);

                                                    path = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, navalUnitSelected.unitHexData, unit);
                                                    if (path != null)
                                                    {
                                                        List<HexData> landPath = path.GetPath();

                                                        UpdateLandPathToNearestCoast(landPath);

                                                        if (landPath.Count > 0 && navalPath.Count > 0)
                                                        {
                                                            navalUnitSelected.currentAction = UnitActionEnum.GoForEmbark;
                                                            navalUnitSelected.targetPosition = navalPath[navalPath.Count - 1].worldPosition;
                                                            navalUnitSelected.targetUnit = unit;
                                                            unit.currentAction = UnitActionEnum.GoForEmbark;
                                                            unit.targetPosition = landPath[landPath.Count - 1].worldPosition;
                                                            unit.targetUnit = navalUnitSelected;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case UnitTypeEnum.Worker:
                                        break;
                                    case UnitTypeEnum.WorkBoat:
                                        break;
                                }
                            }
                        }

                        if (unit.currentAction == UnitActionEnum.None)
                        {
                            player.UnitChooseNextAction(unit);
                        }

                        int loop = 0;
                        while (unit.currentMovePoints > 0)
                        {
                            switch (unit.currentAction)
                            {
                                case UnitActionEnum.WaitOnUnit:
                                    {
                                        if (unit.type.dimension == UnitDimensionEnum.Land)
                                        {
                                            List<HexData> hexes = GetHexDataInRadius(unit.position, 1);

                                            bool isTransported = false;

                                            if (unit.targetUnit != null)
                                            {
                                                for (int h = 0; h < hexes.Count; h++)
                                                {
                                                    HexData hex = hexes[h];
                                                    if (HexPathFinder.IsWater(hex) && hex.units.Count > 0)
                                                    {
                                                        for (int nu = 0; nu < hex.units.Count; nu++)
                                                        {
                                                            Unit navalUnit = hex.units[nu];

                                                            if (navalUnit.owner == unit.owner && navalUnit == unit.targetUnit)
                                                            {
                                                                int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                                if (freeCapacity > 0)
                                                                {
                                                                    // Is unit's target unit we embark
                                                                    unit.currentAction = UnitActionEnum.GoForEmbark;
                                                                    unit.targetUnit = navalUnit;
                                                                    unit.targetPosition = navalUnit.position;
                                                                    isTransported = true;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    // Else we wait
                                                                    unit.currentAction = UnitActionEnum.None;
                                                                    unit.targetUnit = null;
                                                                    navalUnit.currentAction = UnitActionEnum.None;
                                                                    navalUnit.targetUnit = null;
                                                                    isTransported = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (isTransported)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (!isTransported)
                                                {
                                                    if (unit.targetUnit.currentAction == UnitActionEnum.WaitOnUnit)
                                                    {
                                                        Unit navalUnit = unit.targetUnit;
                                                        HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(navalUnit.unitHexData, unit.unitHexData, navalUnit);
                                                        if (hexPath != null)
                                                        {
                                                            List<HexData> path = hexPath.GetPath();

                                                            UpdateWaterPathToNearestCoast(path);

                                                            if (path.Count > 0)
                                                            {
                                                                navalUnit.targetPosition = path[path.Count - 1].worldPosition;
                                                                navalUnit.currentAction = UnitActionEnum.GoForEmbark;
                                                            }
                                                            else
                                                            {
                                                                unit.currentAction = UnitActionEnum.Nothing;
                                                                navalUnit.currentAction = UnitActionEnum.Nothing;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.Nothing;
                                                            navalUnit.currentAction = UnitActionEnum.Nothing;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (hexes[0].city != null)
                                            {
                                                HexData hex = hexes[0];
                                                if (hex.units.Count > 0)
                                                {
                                                    for (int nu = 0; nu < hex.units.Count; nu++)
                                                    {
                                                        Unit navalUnit = hex.units[nu];

                                                        if (navalUnit.owner == unit.owner && navalUnit.type.dimension == UnitDimensionEnum.Naval)
                                                        {
                                                            int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                            if (freeCapacity > 0)
                                                            {
                                                                navalUnit.transportedUnits.Add(unit);
                                                                unit.transportedInUnit = navalUnit;
                                                                unit.unityMainObject.SetActive(false);
                                                                isTransported = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    if (isTransported)
                                                    {
                                                        unit.unitHexData.units.Remove(unit);

                                                        isTransported = false;
                                                        unit.currentMovePoints = 0;
                                                        unit.currentAction = UnitActionEnum.Nothing;

                                                        if (unit.type.type == UnitTypeEnum.Settler)
                                                        {
                                                            hexes = GetHexDataInRadius(unit.position, 10, 25);
                                                            HexData buildHex = unit.owner.FindBestPlaceForSettler(hex, hexes, true, null, true);

                                                            if (buildHex != null)
                                                            {
                                                                HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, buildHex, unit.transportedInUnit);
                                                                if (hexPath != null)
                                                                {
                                                                    List<HexData> path = hexPath.GetPath();
                                                                    path.RemoveAt(0);

                                                                    UpdateWaterPathToNearestCoast(path);

                                                                    if (path.Count > 0)
                                                                    {
                                                                        unit.targetPosition = buildHex.worldPosition;
                                                                        unit.transportedInUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                                        unit.transportedInUnit.targetPosition = path[path.Count - 1].worldPosition;
                                                                        isTransported = true;
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    buildHex = unit.owner.FindBestPlaceForSettler(hex, hexes, true, buildHex, true);
                                                                    if (buildHex != null)
                                                                    {
                                                                        hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, buildHex, unit.transportedInUnit);
                                                                        if (hexPath != null)
                                                                        {
                                                                            List<HexData> path = hexPath.GetPath();
                                                                            path.RemoveAt(0);

                                                                            UpdateWaterPathToNearestCoast(path);

                                                                            if (path.Count > 0)
                                                                            {
                                                                                unit.targetPosition = buildHex.worldPosition;
                                                                                unit.transportedInUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                                                unit.transportedInUnit.targetPosition = path[path.Count - 1].worldPosition;
                                                                                isTransported = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            unit.currentAction = UnitActionEnum.Nothing;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Nothing;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                unit.currentAction = UnitActionEnum.Nothing;
                                                            }
                                                        }

                                                        break;
                                                    }
                                                }
                                            }

                                            if (!isTransported)
                                            {
                                                for (int h = 0; h < hexes.Count; h++)
                                                {
                                                    HexData hex = hexes[h];
                                                    if (HexPathFinder.IsWater(hex) && hex.units.Count > 0)
                                                    {
                                                        for (int nu = 0; nu < hex.units.Count; nu++)
                                                        {
                                                            Unit navalUnit = hex.units[nu];

                                                            if (navalUnit.owner == unit.owner && navalUnit.currentAction == UnitActionEnum.WaitOnUnit)
                                                            {
                                                                int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                                if (freeCapacity > 0)
                                                                {
                                                                    // Is unit's target unit we embark
                                                                    unit.currentAction = UnitActionEnum.GoForEmbark;
                                                                    unit.targetUnit = navalUnit;
                                                                    unit.targetPosition = navalUnit.position;
                                                                    isTransported = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (isTransported)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (!isTransported)
                                            {
                                                unit.currentMovePoints = 0;
                                            }
                                        }
                                        else if(unit.type.dimension == UnitDimensionEnum.Naval)
                                        {
                                            if (unit.targetUnit != null && unit.transportedUnits.Contains(unit.targetUnit))
                                            {
                                                if (unit.targetUnit.type.type == UnitTypeEnum.Settler)
                                                {
                                                    List<HexData> hexes = GetHexDataInRadius(unit.position, 10, 25);
                                                    HexData buildHex = unit.owner.FindBestPlaceForSettler(unit.unitHexData, hexes, true, null, true);

                                                    if (buildHex != null)
                                                    {
                                                        HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, buildHex, unit);
                                                        if (hexPath != null)
                                                        {
                                                            List<HexData> path = hexPath.GetPath();

                                                            UpdateWaterPathToNearestCoast(path);

                                                            if (path.Count > 0)
                                                            {
                                                                unit.targetUnit.targetPosition = buildHex.worldPosition;
                                                                unit.currentAction = UnitActionEnum.GoForDesembark;
                                                                unit.targetPosition = path[path.Count - 1].worldPosition;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            buildHex = unit.owner.FindBestPlaceForSettler(unit.unitHexData, hexes, true, buildHex, true);
                                                            if (buildHex != null)
                                                            {
                                                                hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, buildHex, unit);
                                                                if (hexPath != null)
                                                                {
                                                                    List<HexData> path = hexPath.GetPath();

                                                                    UpdateWaterPathToNearestCoast(path);

                                                                    if (path.Count > 0)
                                                                    {
                                                                        unit.targetUnit.targetPosition = buildHex.worldPosition;
                                                                        unit.currentAction = UnitActionEnum.GoForDesembark;
                                                                        unit.targetPosition = path[path.Count - 1].worldPosition;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                unit.currentAction = UnitActionEnum.Nothing;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        unit.currentAction = UnitActionEnum.Nothing;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case UnitActionEnum.Improve:
                                    {
                                        unit.currentMovePoints = 0;
                                    }
                                    break;
                                case UnitActionEnum.Sentry:
                                    {
                                        if (unit.tactical == null)
                                        {
                                            // Nothing to do, unit is alone ...
                                            player.UnitChooseNextAction(unit);
                                        }
                                        else
                                        {
                                            if (unit.rangedAttackDistance > 0)
                                            {
                                                List<HexData> hexes = GetHexDataInRadius(unit.position, unit.rangedAttackDistance);

                                                for (int h = 1; h < hexes.Count; h++)
                                                {
                                                    HexData hex = hexes[h];
                                                    if (hex.units.Count > 0)
                                                    {
                                                        if (player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                                        {
                                                            // The unit attack
                                                            unit.currentAction = UnitActionEnum.Bombarde;
                                                            unit.targetUnit = hex.GetBestDefendingUnit(unit);
                                                            break;
                                                        }
                                                    }
                                                    else if (hex.city != null && player.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                                    {
                                                        // The unit attack
                                                        unit.currentAction = UnitActionEnum.Bombarde;
                                                        unit.targetCity = hex.city;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                List<HexData> hexes = GetHexDataInRadius(unit.position, 2);

                                                for (int h = 1; h < hexes.Count; h++)
                                                {
                                                    HexData hex = hexes[h];
                                                    if (hex.units.Count > 0)
                                                    {
                                                        if (player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                                        {
                                                            // The unit attack
                                                            unit.currentAction = UnitActionEnum.Attack;
                                                            unit.targetUnit = hex.GetBestDefendingUnit(unit);
                                                            break;
                                                        }
                                                    }
                                                    else if (hex.city != null && player.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                                    {
                                                        // The unit attack
                                                        unit.currentAction = UnitActionEnum.Attack;
                                                        unit.targetCity = hex.city;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (unit.currentAction == UnitActionEnum.Sentry)
                                            {
                                                // No target, so no fight
                                                unit.currentMovePoints = 0;
                                            }
                                        }
                                    }
                                    break;
                                case UnitActionEnum.Nothing:
                                    {
                                        unit.currentMovePoints = 0;
                                    }
                                    break;
                                case UnitActionEnum.None:
                                    {
                                        player.DoUnitAction(unit);

                                        if (unit.currentAction == UnitActionEnum.Nothing)
                                        {
                                            unit.currentMovePoints = 0;
                                        }
                                        else if (unit.currentAction == UnitActionEnum.None)
                                        {
                                            player.UnitChooseNextAction(unit);
                                        }
                                    }
                                    break;
                                case UnitActionEnum.Move:
                                case UnitActionEnum.Defend:
                                case UnitActionEnum.GoForEmbark:
                                case UnitActionEnum.GoForDesembark:
                                    {
                                        if (unit.currentAction == UnitActionEnum.Defend && unit.targetPosition == unit.position)
                                        {
                                            unit.currentHitPoints += 2;
                                            if (unit.currentHitPoints > unit.hitPoints)
                                            {
                                                unit.currentHitPoints = unit.hitPoints;

                                                if (unit.targetCity == null)
                                                    unit.owner.UnitChooseNextAction(unit);
                                            }
                                            else
                                            {
                                                unit.currentMovePoints = 0;
                                            }
                                            break;
                                        }

                                        if (unit.currentAction == UnitActionEnum.GoForEmbark && unit.type.dimension == UnitDimensionEnum.Naval)
                                        {
                                            if (unit.targetUnit != null)
                                            {
                                                // Update path to target Unit
                                                HexPath<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, unit.targetUnit.unitHexData, unit);
                                                if (path != null)
                                                {
                                                    List<HexData> navalPath = path.GetPath();

                                                    UpdateWaterPathToNearestCoast(navalPath);

                                                    if (navalPath.Count > 0)
                                                    {
                                                        unit.targetPosition = navalPath[navalPath.Count - 1].worldPosition;
                                                    }
                                                    else
                                                    {
                                                        unit.targetUnit.currentAction = UnitActionEnum.Nothing;
                                                        unit.targetUnit = null;
                                                        unit.targetPosition = null;
                                                        unit.currentAction = UnitActionEnum.Nothing;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    unit.targetUnit.currentAction = UnitActionEnum.Nothing;
                                                    unit.targetUnit = null;
                                                    unit.targetPosition = null;
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                    break;
                                                }

                                                if (unit.targetUnit.currentHitPoints <= 0)
                                                {
                                                    unit.targetPosition = null;
                                                    unit.targetCity = null;
                                                    unit.targetUnit = null;
                                                }
                                            }
                                            else
                                            {
                                                if (unit.targetUnit == null)
                                                {
                                                    if (unit.unitHexData.city != null)
                                                    {
                                                        City cityForEmbark = unit.unitHexData.city;
                                                        if (cityForEmbark.unitInConstruction != null
                                                            && cityForEmbark.unitInConstruction.dimension != UnitDimensionEnum.Naval)
                                                        {
                                                            unit.owner.ConstructMostEquilibratedUnit(cityForEmbark, UnitDimensionEnum.Naval);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (unit.targetPosition == null)
                                        {
                                            unit.currentAction = UnitActionEnum.None;
                                        }
                                        else if (unit.targetPosition.Value == unit.position)
                                        {
                                            if (unit.currentAction == UnitActionEnum.GoForEmbark)
                                            {
                                                if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                {
                                                    unit.currentAction = UnitActionEnum.WaitOnUnit;
                                                    unit.currentMovePoints = 0;
                                                }
                                                else
                                                {
                                                    HexData targetHex = GetHexData(unit.targetPosition.Value);
                                                    HexPath<HexData> path = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, targetHex, unit);

                                                    if(path != null)
                                                    {
                                                        List<HexData> landPath = path.GetPath();
                                                        UpdateWaterPathToNearestCoast(landPath);

                                                        if (landPath.Count > 0)
                                                        {
                                                            unit.targetPosition = landPath[landPath.Count - 1].worldPosition;
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.WaitOnUnit;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (unit.currentAction == UnitActionEnum.GoForDesembark)
                                            {
                                                if (unit.transportedUnits.Count == 0)
                                                {
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                    unit.targetPosition = null;
                                                }
                                                else
                                                {
                                                    for (int nu = 0; nu < unit.transportedUnits.Count; nu++)
                                                    {
                                                        Unit transUnit = unit.transportedUnits[nu];
                                                        if (transUnit.type.dimension == UnitDimensionEnum.Land)
                                                        {
                                                            transUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                        }
                                                    }
                                                    unit.currentMovePoints = 0;
                                                }
                                            }
                                            else
                                            {
                                                if (unit.tactical != null)
                                                {
                                                    unit.currentAction = unit.tactical.action;
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.None;
                                                    player.DoUnitAction(unit);
                                                }
                                            }
                                        }
                                        else if (unit.currentMovePoints > 0)
                                        {
                                            List<HexData> path = null;

                                            if (unit.currentAction == UnitActionEnum.GoForDesembark && unit.type.dimension == UnitDimensionEnum.Land)
                                            {
                                                if (unit.transportedInUnit != null)
                                                {
                                                    HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, GetHexData(unit.targetPosition.Value), unit.transportedInUnit);
                                                    if(hexPath != null)
                                                    {
                                                        path = hexPath.GetPath();

                                                        if (path.Count > 1)
                                                        {
                                                            path = new List<HexData>() { path[1] };

                                                            unit.transportedInUnit.transportedUnits.Remove(unit);
                                                            unit.transportedInUnit = null;
                                                            unit.unityMainObject.SetActive(true);
                                                        }
                                                        else
                                                        {
                                                            path = null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        path = null;
                                                    }
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                }
                                            }
                                            else if (unit.currentAction == UnitActionEnum.GoForEmbark && unit.type.dimension == UnitDimensionEnum.Land)
                                            {
                                                HexPath<HexData> hexPath = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, GetHexData(unit.targetPosition.Value), unit);
                                                if (hexPath != null)
                                                {
                                                    path = hexPath.GetPath();

                                                    if (path.Count > 1)
                                                    {
                                                        path = new List<HexData>() { path[1] };
                                                    }
                                                    else
                                                    {
                                                        path = null;
                                                    }
                                                }
                                                else
                                                {
                                                    path = null;
                                                }
                                            }
                                            else
                                            {
                                                path = unit.owner.GetUnitPath(unit);
                                            }

                                            if (path == null)
                                            {
                                                if (unit.tactical == null)
                                                {
                                                    player.UnitChooseNextAction(unit);

                                                    if (unit.currentAction == UnitActionEnum.Move || unit.currentAction == UnitActionEnum.Defend || unit.currentAction == UnitActionEnum.GoForEmbark || unit.currentAction == UnitActionEnum.GoForDesembark)
                                                    {
                                                        path = unit.owner.GetUnitPath(unit);
                                                        if (path == null)
                                                        {
                                                            unit.currentAction = UnitActionEnum.Nothing;
                                                            unit.currentMovePoints = 0;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    HexPath<HexData> directPath = HexPathFinder.FindPath(unit.unitHexData, unit.tactical.targetCity != null ? unit.tactical.targetCity.cityHexData : unit.tactical.targetUnit.unitHexData);
                                                    if (HexPathFinder.PathTraverseOcean(directPath))
                                                    {
                                                        unit.tactical.currentPower -= unit.rangedAttack > unit.attack ? unit.rangedAttack : unit.attack;
                                                        unit.tactical.units.Remove(unit);
                                                        unit.tactical = null;
                                                    }
                                                    else
                                                    {
                                                        unit.tactical.currentPower -= unit.rangedAttack > unit.attack ? unit.rangedAttack : unit.attack;
                                                        unit.tactical.units.Remove(unit);
                                                        unit.tactical = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                    _camHelper.MovePositionToGameObject(unit.unityMainObject);

                                                foreach (HexData hex in path)
                                                {
                                                    if (unit.currentAction == UnitActionEnum.Move || unit.currentAction == UnitActionEnum.Defend || unit.currentAction == UnitActionEnum.GoForEmbark || unit.currentAction == UnitActionEnum.GoForDesembark)
                                                    {
                                                        if (unit.currentMovePoints <= 0)
                                                        {
                                                            break;
                                                        }

                                                        if (hex.worldPosition == unit.targetPosition.Value)
                                                        {
                                                            if (unit.tactical == null)
                                                            {
                                                                if (hex.city != null)
                                                                {
                                                                    if (hex.city.owner != unit.owner && unit.owner.GetDiplomacy(hex.city.owner) != DiplomacyTypeEnum.Ally)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.None;
                                                                        break;
                                                                    }
                                                                }
                                                                else if (hex.units.Count > 0 && hex.units[0].owner != unit.owner && unit.owner.GetDiplomacy(hex.units[0].owner) != DiplomacyTypeEnum.Ally)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.None;
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                unit.currentAction = unit.tactical.action;
                                                                break;
                                                            }
                                                        }

                                                        if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                        {
                                                            MoveUnitToHex(unit, hex, false);
                                                            do
                                                            {
                                                                yield return new WaitForEndOfFrame();
                                                            } while (unitIsMoving);
                                                        }
                                                        else
                                                        {
                                                            MoveUnitToHex(unit, hex, true);
                                                        }

                                                        if (unit.transportedUnits.Count > 0)
                                                        {
                                                            for (int tu = 0; tu < unit.transportedUnits.Count; tu++)
                                                            {
                                                                MoveUnit(unit.transportedUnits[tu], hex.worldPosition);
                                                            }
                                                        }

                                                        // Is water
                                                        // Try to embark
                                                        if (unit.type.dimension == UnitDimensionEnum.Land)
                                                        {
                                                            if (unit.currentAction == UnitActionEnum.GoForDesembark)
                                                            {
                                                                unit.currentMovePoints = 0;
                                                                unit.nbTurnDoingNothing = 0;
                                                                unit.nbTimesFindingNoPlace = 0;
                                                            }

                                                            if (HexPathFinder.IsWater(hex))
                                                            {
                                                                bool hasEmbarked = false;
                                                                for (int nu = 0; nu < hex.units.Count; nu++)
                                                                {
                                                                    Unit navalUnit = hex.units[nu];
                                                                    if (navalUnit.owner == unit.owner)
                                                                    {
                                                                        int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                                        if (freeCapacity > 0)
                                                                        {
                                                                            unit.currentAction = UnitActionEnum.Nothing;
                                                                            unit.currentMovePoints = 0;

                                                                            navalUnit.transportedUnits.Add(unit);
                                                                            unit.transportedInUnit = navalUnit;
                                                                            unit.unityMainObject.SetActive(false);
                                                                            hasEmbarked = true;

                                                                            break;
                                                                        }
                                                                    }
                                                                }

                                                                if (hasEmbarked)
                                                                {
                                                                    hex.units.Remove(unit);

                                                                    if(unit.type.type == UnitTypeEnum.Settler)
                                                                    {
                                                                        // Find a new place for this settler, another continent
                                                                        List<HexData> hexes = GetHexDataInRadius(unit.position, 1);
                                                                        HexMap currentMap = null;
                                                                        for (int h = 0; h < hexes.Count; h++)
                                                                        {
                                                                            if (hexes[h].biome != BiomeEnum.OceanDeep)
                                                                            {
                                                                                currentMap = hexes[h].map;
                                                                                break;
                                                                            }
                                                                        }

                                                                        hexes = GetHexDataInRadius(unit.position, 10, 25);
                                                                        for (int h = 0; h < hexes.Count; h++)
                                                                        {
                                                                            HexData newHex = hexes[h];
                                                                            if (newHex.map != currentMap && newHex.biome != BiomeEnum.OceanDeep && newHex.territory == null)
                                                                            {
                                                                                HexData buildHex = unit.owner.FindBestPlaceForSettler(newHex.worldPosition, 1, true);

                                                                                if (buildHex != null)
                                                                                { 
                                                                                    HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, buildHex, unit.transportedInUnit);
                                                                                    if (hexPath != null)
                                                                                    {
                                                                                        List<HexData> path2 = hexPath.GetPath();
                                                                                        path2.RemoveAt(0); // We remove 1 because the unit is already in hex land

                                                                                        UpdateWaterPathToNearestCoast(path2);

                                                                                        if (path2.Count > 0)
                                                                                        {
                                                                                            unit.targetPosition = buildHex.worldPosition;

                                                                                            unit.transportedInUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                                                            unit.transportedInUnit.targetPosition = path2[path2.Count - 1].worldPosition;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }

                                                                    unit.currentAction = UnitActionEnum.None;
                                                                    unit.currentMovePoints = 0;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        // Find unit on arrive
                                                        List<HexData> aroundHexes = GetHexDataInRadius(unit.position, unit.distanceVisibility);
                                                        for (int h = 0; h < aroundHexes.Count; h++)
                                                        {
                                                            HexData ah = aroundHexes[h];
                                                            if (ah.territory != null && ah.territory.owner != unit.owner)
                                                            {
                                                                PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.territory.owner);
                                                                if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                                {
                                                                    unit.owner.SetDiplomacy(ah.territory.owner, DiplomacyTypeEnum.None);
                                                                }
                                                            }

                                                            if (ah.units.Count > 0)
                                                            {
                                                                if (ah.units[0].owner != unit.owner)
                                                                {
                                                                    if (unit.targetUnit != null && unit.currentAction == UnitActionEnum.Move)
                                                                    {
                                                                        if (unit.rangedAttack > 0)
                                                                        {
                                                                            bool isTargetable = false;
                                                                            for (int u2 = 0; u2 < ah.units.Count; u2++)
                                                                            {
                                                                                if (unit.targetUnit == ah.units[u2])
                                                                                {
                                                                                    if (unit.position.DistanceTo(ah.units[u2].position) <= unit.rangedAttackDistance)
                                                                                        isTargetable = true;
                                                                                    break;
                                                                                }
                                                                            }

                                                                            if (isTargetable)
                                                                            {
                                                                                unit.currentAction = UnitActionEnum.Bombarde;
                                                                                unit.targetPosition = unit.targetUnit.position;
                                                                                break;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            bool isAttackable = false;
                                                                            for (int u2 = 0; u2 < ah.units.Count; u2++)
                                                                            {
                                                                                if (unit.targetUnit == ah.units[u2])
                                                                                {
                                                                                    if (unit.position.DistanceTo(ah.units[u2].position) == 1)
                                                                                        isAttackable = true;
                                                                                    break;
                                                                                }
                                                                            }

                                                                            if (isAttackable)
                                                                            {
                                                                                unit.currentAction = UnitActionEnum.Attack;
                                                                                unit.targetPosition = unit.targetUnit.position;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.units[0].owner);
                                                                    if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                                    {
                                                                        unit.owner.SetDiplomacy(ah.units[0].owner, DiplomacyTypeEnum.None);
                                                                    }
                                                                }
                                                            }
                                                            else if (ah.city != null)
                                                            {
                                                                if (unit.targetCity != null && ah.city == unit.targetCity)
                                                                {
                                                                    if (unit.currentAction == UnitActionEnum.Move)
                                                                    {
                                                                        if (unit.rangedAttack > 0)
                                                                        {
                                                                            if (unit.position.DistanceTo(ah.city.position) <= unit.rangedAttackDistance)
                                                                            {
                                                                                unit.currentAction = UnitActionEnum.Bombarde;
                                                                                unit.targetPosition = unit.targetCity.position;
                                                                                break;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (unit.position.DistanceTo(unit.targetCity.position) == 1)
                                                                            {
                                                                                unit.currentAction = UnitActionEnum.Attack;
                                                                                unit.targetPosition = unit.targetCity.position;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.city.owner);
                                                                    if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                                    {
                                                                        unit.owner.SetDiplomacy(ah.city.owner, DiplomacyTypeEnum.None);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }

                                                if (unit.position == unit.targetPosition.Value)
                                                {
                                                    if (unit.currentAction == UnitActionEnum.GoForEmbark || unit.currentAction == UnitActionEnum.GoForDesembark)
                                                    {
                                                        if (unit.currentAction == UnitActionEnum.GoForDesembark && unit.type.dimension == UnitDimensionEnum.Land)
                                                        {
                                                            unit.currentAction = UnitActionEnum.None;
                                                            player.DoUnitAction(unit);
                                                        }
                                                        else if (unit.currentAction == UnitActionEnum.GoForEmbark)
                                                        {
                                                            unit.currentAction = UnitActionEnum.WaitOnUnit;
                                                            unit.currentMovePoints = 0;
                                                        }
                                                    }
                                                    else if (unit.tactical == null)
                                                    {
                                                        unit.currentAction = UnitActionEnum.None;
                                                        player.DoUnitAction(unit);
                                                    }
                                                }
                                                else
                                                {
                                                    if (unit.currentAction == UnitActionEnum.GoForDesembark && unit.type.dimension == UnitDimensionEnum.Land)
                                                    {
                                                        unit.currentAction = UnitActionEnum.None;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case UnitActionEnum.Attack:
                                    {
                                        if (unit.currentMovePoints <= 0)
                                            break;

                                        if (unit.targetPosition == null)
                                        {
                                            if (unit.targetCity != null)
                                            {
                                                unit.targetPosition = unit.targetCity.position;
                                            }
                                            else if (unit.targetUnit != null)
                                            {
                                                unit.targetPosition = unit.targetUnit.position;
                                            }
                                            else
                                            {
                                                unit.currentAction = UnitActionEnum.None;
                                                break;
                                            }
                                        }

                                        HexData hexTarget = GetHexData(unit.targetPosition.Value);

                                        Unit targetUnit = null;
                                        if (unit.targetCity != null && hexTarget.units.Count > 0)
                                            targetUnit = hexTarget.GetBestDefendingUnit(unit);
                                        if (unit.targetCity != null && targetUnit == null)
                                        {
                                            if (unit.targetCity.owner == unit.owner || !unit.targetCity.owner.cities.Contains(unit.targetCity))
                                            {
                                                unit.currentAction = UnitActionEnum.None;
                                                unit.targetCity = null;
                                                unit.targetUnit = null;
                                                unit.targetPosition = null;
                                                break;
                                            }

                                            if (unit.targetCity.owner == Global.userPlayer && !citiesNotifications.Contains(unit.targetCity))
                                                citiesNotifications.Add(unit.targetCity);

                                            if (unit.position.DistanceTo(unit.targetCity.position) == 1)
                                            {
                                                if (unit.targetCity.owner == Global.userPlayer)
                                                {
                                                    _camHelper.MovePositionToGameObject(unit.targetCity.unityCityObject);
                                                    yield return new WaitForEndOfFrame();
                                                }

                                                if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions || unit.targetCity.owner == Global.userPlayer)
                                                {
                                                    RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, hexTarget));
                                                    if (worldParam.isUnitsAnimated)
                                                    {
                                                        PlayUnitAnimation(unit, UnitActionEnum.Attack);
                                                        float start = Time.time;
                                                        float end = Time.time + 2;
                                                        while (start < end || weaponsPlayed.Count > 0)
                                                        {
                                                            start = Time.time;
                                                            yield return new WaitForEndOfFrame();

                                                            if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        PlayUnitAnimation(unit, UnitActionEnum.None);
                                                    }
                                                }

                                                CombatInfo info = unit.AttackCity(unit.targetCity, UnitActionEnum.Attack);
                                                unit.targetCity.isAttacked = true;

                                                unit.currentHitPoints -= info.damageToAttacker;
                                                unit.targetCity.hp -= info.damageToDefender;

                                                if (unit.targetCity.hp <= 0)
                                                {
                                                    unit.targetCity.hp = 0;

                                                    // Capture city
                                                    if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                    {
                                                        MoveUnitToHex(unit, unit.targetCity.cityHexData, false);
                                                        do
                                                        {
                                                            yield return new WaitForEndOfFrame();
                                                        } while (unitIsMoving);
                                                    }
                                                    else
                                                    {
                                                        MoveUnitToHex(unit, unit.targetCity.cityHexData, true);
                                                    }
                                                    SetCityOwner(unit.targetCity, unit.owner);
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                    unit.currentMovePoints = 0;
                                                }
                                                else
                                                {
                                                    unit.currentMovePoints = 0;
                                                }
                                            }
                                            else
                                            {
                                                unit.currentAction = UnitActionEnum.Move;
                                                unit.targetPosition = unit.targetCity.position;
                                            }
                                        }
                                        else
                                        {
                                            if (targetUnit == null)
                                            {
                                                targetUnit = unit.targetUnit;
                                            }

                                            if (targetUnit == null)
                                            {
                                                unit.currentAction = UnitActionEnum.None;
                                                break;
                                            }

                                            if (!targetUnit.owner.units.Contains(targetUnit))
                                            {
                                                unit.currentAction = UnitActionEnum.None;
                                                break;
                                            }

                                            int unitDistance = unit.position.DistanceTo(targetUnit.position);
                                            if (unitDistance == 1)
                                            {
                                                targetUnit = targetUnit.unitHexData.GetBestDefendingUnit(unit);

                                                CombatInfo info = unit.AttackUnit(targetUnit, UnitActionEnum.Attack);

                                                if (!_attackedUnits.Contains(targetUnit))
                                                    _attackedUnits.Add(targetUnit);
                                                targetUnit.lastTurnAttacked = true;

                                                unit.currentHitPoints -= info.damageToAttacker;
                                                targetUnit.currentHitPoints -= info.damageToDefender;

                                                if (targetUnit.owner == Global.userPlayer)
                                                {
                                                    _camHelper.MovePositionToGameObject(targetUnit.unityMainObject);
                                                    yield return new WaitForEndOfFrame();
                                                }

                                                if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions || targetUnit.owner == Global.userPlayer)
                                                {
                                                    RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, hexTarget));
                                                    RotateUnit(targetUnit, GetAngleBetweenHex(hexTarget, unit.unitHexData));
                                                    if (worldParam.isUnitsAnimated)
                                                    {
                                                        PlayUnitAnimation(unit, UnitActionEnum.Attack, targetUnit);
                                                        PlayUnitAnimation(targetUnit, UnitActionEnum.Attack, unit);

                                                        float start = Time.time;
                                                        float end = Time.time + 2;
                                                        while (start < end || weaponsPlayed.Count > 0)
                                                        {
                                                            start = Time.time;
                                                            yield return new WaitForEndOfFrame();

                                                            if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        PlayUnitAnimation(unit, UnitActionEnum.None);

                                                        if (targetUnit.currentAction == UnitActionEnum.Defend)
                                                        {
                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);
                                                        }
                                                        else
                                                        {
                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.None);
                                                        }
                                                    }
                                                }

                                                if (targetUnit.owner == Global.userPlayer && !unitsNotifications.Contains(targetUnit))
                                                    unitsNotifications.Add(targetUnit);

                                                if (unit.currentHitPoints <= 0)
                                                {
                                                    if (targetUnit.currentHitPoints <= 0)
                                                    {
                                                        if (unit.currentHitPoints < targetUnit.currentHitPoints)
                                                        {
                                                            // Don't allow to be killed by unit
                                                            // No effect on world
                                                            targetUnit.currentHitPoints = 1;
                                                        }
                                                        else if (targetUnit.currentHitPoints < unit.currentHitPoints)
                                                        {
                                                            // Don't allow target unit to kill us
                                                            // We destroy target unit

                                                            DeleteUnit(targetUnit, unit);
                                                            unit.currentHitPoints = 1;

                                                            // If there is nobody to defend, we move
                                                            if (hexTarget.units.Count == 0)
                                                            {
                                                                if (hexTarget.city == null)
                                                                {
                                                                    bool willMove = false;
                                                                    if (unit.type.dimension == UnitDimensionEnum.Land)
                                                                    {
                                                                        if (hexTarget.biome != BiomeEnum.OceanDeep && hexTarget.biome != BiomeEnum.Lake)
                                                                        {
                                                                            willMove = true;
                                                                        }
                                                                    }
                                                                    else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                                    {
                                                                        if (hexTarget.biome == BiomeEnum.OceanDeep || hexTarget.biome == BiomeEnum.Lake)
                                                                        {
                                                                            willMove = true;
                                                                        }
                                                                    }

                                                                    if (willMove)
                                                                    {
                                                                        if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                        {
                                                                            MoveUnitToHex(unit, hexTarget, false);
                                                                            do
                                                                            {
                                                                                yield return new WaitForEndOfFrame();
                                                                            } while (unitIsMoving);
                                                                        }
                                                                        else
                                                                        {
                                                                            MoveUnitToHex(unit, hexTarget, true);
                                                                        }
                                                                    }
                                                                }
                                                                else if(hexTarget.city.hp <= 0)
                                                                {
                                                                    if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                    {
                                                                        MoveUnitToHex(unit, hexTarget, false);
                                                                        do
                                                                        {
                                                                            yield return new WaitForEndOfFrame();
                                                                        } while (unitIsMoving);
                                                                    }
                                                                    else
                                                                    {
                                                                        MoveUnitToHex(unit, hexTarget, true);
                                                                    }
                                                                    SetCityOwner(hexTarget.city, unit.owner);
                                                                }
                                                            }

                                                            if (unit.tactical == null)
                                                            {
                                                                player.UnitChooseNextAction(unit);
                                                            }
                                                            else
                                                            {
                                                                unit.targetCity = unit.tactical.targetCity;
                                                                unit.targetUnit = unit.tactical.targetUnit;
                                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                                }
                                                                else
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Attack;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // We don't know which unit is the best
                                                            // 50% chance to win
                                                            int random = UnityEngine.Random.Range(0, 2);
                                                            if (random == 0)
                                                            {
                                                                // Our unit win

                                                                DeleteUnit(targetUnit, unit);
                                                                unit.currentHitPoints = 1;

                                                                // If there is nobody to defend, we move
                                                                if (hexTarget.units.Count == 0)
                                                                {
                                                                    if (hexTarget.city == null)
                                                                    {
                                                                        bool willMove = false;
                                                                        if (unit.type.dimension == UnitDimensionEnum.Land)
                                                                        {
                                                                            if (hexTarget.biome != BiomeEnum.OceanDeep && hexTarget.biome != BiomeEnum.Lake)
                                                                            {
                                                                                willMove = true;
                                                                            }
                                                                        }
                                                                        else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                                        {
                                                                            if (hexTarget.biome == BiomeEnum.OceanDeep || hexTarget.biome == BiomeEnum.Lake)
                                                                            {
                                                                                willMove = true;
                                                                            }
                                                                        }

                                                                        if (willMove)
                                                                        {
                                                                            if (hexTarget.visibility == HexVisibility.Visible &&worldParam.showEnemyActions)
                                                                            {
                                                                                MoveUnitToHex(unit, hexTarget, false);
                                                                                do
                                                                                {
                                                                                    yield return new WaitForEndOfFrame();
                                                                                } while (unitIsMoving);
                                                                            }
                                                                            else
                                                                            {
                                                                                MoveUnitToHex(unit, hexTarget, true);
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (hexTarget.city.hp <= 0)
                                                                    {
                                                                        if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                        {
                                                                            MoveUnitToHex(unit, hexTarget, false);
                                                                            do
                                                                            {
                                                                                yield return new WaitForEndOfFrame();
                                                                            } while (unitIsMoving);
                                                                        }
                                                                        else
                                                                        {
                                                                            MoveUnitToHex(unit, hexTarget, true);
                                                                        }
                                                                        SetCityOwner(hexTarget.city, unit.owner);
                                                                    }
                                                                }

                                                                if (unit.tactical == null)
                                                                {
                                                                    player.UnitChooseNextAction(unit);
                                                                }
                                                                else
                                                                {
                                                                    unit.targetCity = unit.tactical.targetCity;
                                                                    unit.targetUnit = unit.tactical.targetUnit;
                                                                    unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                    if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Sentry;
                                                                    }
                                                                    else
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Attack;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Our unit loose, let live it a litle ...
                                                                targetUnit.currentHitPoints = 1;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (targetUnit.currentHitPoints <= 0)
                                                {
                                                    // Target unit has lost
                                                    DeleteUnit(targetUnit, unit);

                                                    // If there is nobody to defend, we move
                                                    if (hexTarget.units.Count == 0)
                                                    {
                                                        if (hexTarget.city == null)
                                                        {
                                                            bool willMove = false;
                                                            if (unit.type.dimension == UnitDimensionEnum.Land)
                                                            {
                                                                if (hexTarget.biome != BiomeEnum.OceanDeep && hexTarget.biome != BiomeEnum.Lake)
                                                                {
                                                                    willMove = true;
                                                                }
                                                            }
                                                            else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                            {
                                                                if (hexTarget.biome == BiomeEnum.OceanDeep || hexTarget.biome == BiomeEnum.Lake)
                                                                {
                                                                    willMove = true;
                                                                }
                                                            }

                                                            if (willMove)
                                                            {
                                                                if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget, false);
                                                                    do
                                                                    {
                                                                        yield return new WaitForEndOfFrame();
                                                                    } while (unitIsMoving);
                                                                }
                                                                else
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget, true);
                                                                }
                                                            }
                                                        }
                                                        else if (hexTarget.city.hp <= 0)
                                                        {
                                                            if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                            {
                                                                MoveUnitToHex(unit, hexTarget, false);
                                                                do
                                                                {
                                                                    yield return new WaitForEndOfFrame();
                                                                } while (unitIsMoving);
                                                            }
                                                            else
                                                            {
                                                                MoveUnitToHex(unit, hexTarget, true);
                                                            }
                                                            SetCityOwner(hexTarget.city, unit.owner);
                                                        }
                                                    }

                                                    if (unit.tactical == null)
                                                    {
                                                        player.UnitChooseNextAction(unit);
                                                    }
                                                    else
                                                    {
                                                        unit.targetCity = unit.tactical.targetCity;
                                                        unit.targetUnit = unit.tactical.targetUnit;
                                                        unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                        if (unit.tactical.action == UnitActionEnum.Sentry)
                                                        {
                                                            unit.currentAction = UnitActionEnum.Sentry;
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.Attack;
                                                        }
                                                    }
                                                }

                                                unit.currentMovePoints = 0;
                                            }
                                            else if (unitDistance < unit.movePoints * 2)
                                            {
                                                // Unit can join target place in 1 turn
                                                unit.currentAction = UnitActionEnum.Move;
                                                if (unit.targetUnit != null)
                                                {
                                                    unit.targetPosition = unit.targetUnit.position;
                                                }
                                                else
                                                {
                                                    unit.targetPosition = targetUnit.position;
                                                }
                                            }
                                            else
                                            {
                                                if (unit.tactical == null)
                                                {
                                                    player.UnitChooseNextAction(unit);
                                                }
                                                else
                                                {
                                                    unit.targetCity = unit.tactical.targetCity;
                                                    unit.targetUnit = unit.tactical.targetUnit;
                                                    unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                    if (unit.tactical.action == UnitActionEnum.Sentry)
                                                    {
                                                        unit.currentAction = UnitActionEnum.Sentry;
                                                    }
                                                    else
                                                    {
                                                        unit.currentAction = UnitActionEnum.Attack;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case UnitActionEnum.Bombarde:
                                    {
                                        if (unit.currentMovePoints <= 0)
                                            break;

                                        if (unit.targetPosition == null)
                                        {
                                            unit.targetCity = null;
                                            unit.targetUnit = null;
                                            unit.currentAction = UnitActionEnum.None;
                                        }
                                        else
                                        {
                                            HexData hexTarget = GetHexData(unit.targetPosition.Value);

                                            Unit targetUnit = null;
                                            if (unit.targetCity != null && hexTarget.units.Count > 0)
                                                targetUnit = hexTarget.GetBestDefendingUnit(unit);
                                            if (unit.targetCity != null && targetUnit == null)
                                            {
                                                if (unit.targetCity.owner == unit.owner || !unit.targetCity.owner.cities.Contains(unit.targetCity))
                                                {
                                                    unit.targetCity = null;
                                                    unit.targetUnit = null;
                                                    unit.targetPosition = null;
                                                    unit.currentAction = UnitActionEnum.None;
                                                }
                                                else
                                                {
                                                    if (unit.position.DistanceTo(unit.targetCity.position) <= unit.rangedAttackDistance)
                                                    {
                                                        if (unit.targetCity.owner == Global.userPlayer && !citiesNotifications.Contains(unit.targetCity))
                                                            citiesNotifications.Add(unit.targetCity);

                                                        unit.currentMovePoints = 0;
                                                        CombatInfo info = unit.AttackCity(unit.targetCity, UnitActionEnum.Bombarde);
                                                        unit.targetCity.isAttacked = true;

                                                        unit.currentHitPoints -= info.damageToAttacker;
                                                        unit.targetCity.hp -= info.damageToDefender;

                                                        if (unit.targetCity.owner == Global.userPlayer)
                                                        {
                                                            _camHelper.MovePositionToGameObject(unit.targetCity.unityCityObject);
                                                            yield return new WaitForEndOfFrame();
                                                        }

                                                        if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions || unit.targetCity.owner == Global.userPlayer)
                                                        {
                                                            List<HexData> path = HexPathFinder.FindPath(unit.unitHexData, hexTarget).GetPath();
                                                            if (path.Count > 0)
                                                            {
                                                                path.RemoveAt(0);
                                                                RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, path[0]));
                                                            }
                                                            if (worldParam.isUnitsAnimated)
                                                            {
                                                                PlayUnitAnimation(unit, UnitActionEnum.Bombarde);

                                                                float start = Time.time;
                                                                float end = Time.time + 2;
                                                                while (start < end || weaponsPlayed.Count > 0)
                                                                {
                                                                    start = Time.time;
                                                                    yield return new WaitForEndOfFrame();

                                                                    if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                                PlayUnitAnimation(unit, UnitActionEnum.None);
                                                            }
                                                        }

                                                        if (unit.targetCity.hp <= 0)
                                                        {
                                                            unit.targetCity.hp = 0;
                                                            player.UnitChooseNextAction(unit);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        unit.currentAction = UnitActionEnum.Move;
                                                        unit.targetPosition = unit.targetCity.position;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (targetUnit == null)
                                                {
                                                    targetUnit = unit.targetUnit;
                                                }

                                                if (targetUnit == null)
                                                {
                                                    unit.currentAction = UnitActionEnum.None;
                                                }
                                                else
                                                {
                                                    if (!targetUnit.owner.units.Contains(targetUnit))
                                                    {
                                                        unit.currentAction = UnitActionEnum.None;
                                                    }
                                                    else
                                                    {
                                                        int unitDistance = unit.position.DistanceTo(targetUnit.position);
                                                        if (unitDistance <= unit.rangedAttackDistance)
                                                        {
                                                            if (unit.currentMovePoints > 0)
                                                            {
                                                                unit.currentMovePoints = 0;
                                                                targetUnit = targetUnit.unitHexData.GetBestDefendingUnit(unit);

                                                                CombatInfo info = unit.AttackUnit(targetUnit, UnitActionEnum.Bombarde);

                                                                if (!_attackedUnits.Contains(targetUnit))
                                                                    _attackedUnits.Add(targetUnit);
                                                                targetUnit.lastTurnAttacked = true;

                                                                unit.currentHitPoints -= info.damageToAttacker;
                                                                targetUnit.currentHitPoints -= info.damageToDefender;

                                                                if (targetUnit.owner == Global.userPlayer)
                                                                {
                                                                    if (!unitsNotifications.Contains(targetUnit))
                                                                        unitsNotifications.Add(targetUnit);

                                                                    _camHelper.MovePositionToGameObject(targetUnit.unityMainObject);
                                                                    yield return new WaitForEndOfFrame();
                                                                }

                                                                if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions || targetUnit.owner == Global.userPlayer)
                                                                {
                                                                    List<HexData> path = HexPathFinder.FindPath(unit.unitHexData, hexTarget).GetPath();
                                                                    if (path.Count > 0)
                                                                    {
                                                                        RotateUnit(targetUnit, GetAngleBetweenHex(hexTarget, path[path.Count - 2]));
                                                                        path.RemoveAt(0);
                                                                        RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, path[0]));
                                                                    }

                                                                    if (worldParam.isUnitsAnimated)
                                                                    {
                                                                        PlayUnitAnimation(unit, UnitActionEnum.Bombarde, targetUnit);
                                                                        PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);

                                                                        float start = Time.time;
                                                                        float end = Time.time + 2;
                                                                        while (start < end || weaponsPlayed.Count > 0)
                                                                        {
                                                                            start = Time.time;
                                                                            yield return new WaitForEndOfFrame();

                                                                            if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                                            {
                                                                                break;
                                                                            }
                                                                        }

                                                                        if (targetUnit.currentAction == UnitActionEnum.Defend)
                                                                        {
                                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);
                                                                        }
                                                                        else
                                                                        {
                                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.None);
                                                                        }
                                                                    }
                                                                }

                                                                if (unit.currentHitPoints <= 0)
                                                                {
                                                                    if (targetUnit.currentHitPoints <= 0)
                                                                    {
                                                                        if (unit.currentHitPoints < targetUnit.currentHitPoints)
                                                                        {
                                                                            targetUnit.currentHitPoints = 1;
                                                                        }
                                                                        else if (targetUnit.currentHitPoints < unit.currentHitPoints)
                                                                        {
                                                                            DeleteUnit(targetUnit, unit);
                                                                            unit.currentHitPoints = 1;

                                                                            if (unit.tactical == null)
                                                                            {
                                                                                player.UnitChooseNextAction(unit);
                                                                            }
                                                                            else
                                                                            {
                                                                                unit.targetCity = unit.tactical.targetCity;
                                                                                unit.targetUnit = unit.tactical.targetUnit;
                                                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                                {
                                                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                                                }
                                                                                else
                                                                                {
                                                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // We don't know which unit is the best
                                                                            // 50% chance to win
                                                                            int random = UnityEngine.Random.Range(0, 2);
                                                                            if (random == 0)
                                                                            {
                                                                                DeleteUnit(targetUnit, unit);
                                                                                unit.currentHitPoints = 1;

                                                                                if (unit.tactical == null)
                                                                                {
                                                                                    player.UnitChooseNextAction(unit);
                                                                                }
                                                                                else
                                                                                {
                                                                                    unit.targetCity = unit.tactical.targetCity;
                                                                                    unit.targetUnit = unit.tactical.targetUnit;
                                                                                    unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                                    if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                                    {
                                                                                        unit.currentAction = UnitActionEnum.Sentry;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        unit.currentAction = UnitActionEnum.Bombarde;
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // Our unit loose, let live it a litle ...
                                                                                targetUnit.currentHitPoints = 1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (targetUnit.currentHitPoints <= 0)
                                                                {
                                                                    // Target unit has lost
                                                                    DeleteUnit(targetUnit, unit);
                                                                    if (unit.tactical == null)
                                                                    {
                                                                        player.UnitChooseNextAction(unit);
                                                                    }
                                                                    else
                                                                    {
                                                                        unit.targetCity = unit.tactical.targetCity;
                                                                        unit.targetUnit = unit.tactical.targetUnit;
                                                                        unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                        if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                        {
                                                                            unit.currentAction = UnitActionEnum.Sentry;
                                                                        }
                                                                        else
                                                                        {
                                                                            unit.currentAction = UnitActionEnum.Bombarde;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (unitDistance < unit.movePoints * 2 + unit.rangedAttackDistance)
                                                        {
                                                            // Unit can join target place in 1 turn
                                                            unit.currentAction = UnitActionEnum.Move;
                                                            if (unit.targetUnit != null)
                                                            {
                                                                unit.targetPosition = unit.targetUnit.position;
                                                            }
                                                            else
                                                            {
                                                                unit.targetPosition = targetUnit.position;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (unit.tactical == null)
                                                            {
                                                                player.UnitChooseNextAction(unit);
                                                            }
                                                            else
                                                            {
                                                                unit.targetCity = unit.tactical.targetCity;
                                                                unit.targetUnit = unit.tactical.targetUnit;
                                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                                }
                                                                else
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }

                            if (unit.currentHitPoints <= 0)
                            {
                                DeleteUnit(unit);
                                u--;
                                break;
                            }

                            loop++;
                            if (loop >= 5)
                            {
                                Debug.Log("Error : Infinity Loop for " + unit.type.name + " (" + unit.id + ") Player " + p + " at " + unit.position);
                                break;
                            }

                            yield return new WaitForEndOfFrame();
                        }

                        unit.currentMovePoints = unit.movePoints;

                        if (unit.currentAction == UnitActionEnum.Defend)
                        {
                            if (unit.targetPosition != null)
                            {
                                if (unit.targetPosition.Value == unit.position)
                                {
                                    PlayUnitAnimation(unit, UnitActionEnum.Defend);
                                    unit.nbTurnDefending += 1;
                                }
                            }
                            else
                            {
                                PlayUnitAnimation(unit, UnitActionEnum.Defend);
                                unit.nbTurnDefending += 1;
                            }
                        }
                    }

                    // Its units have seen the attacks on its cities: none yet for the next turn.
                    player.cities.ForEach(c => c.isAttacked = false);

                    // Cities conctructions
                    if (player.control != PlayerControlEnum.Barbarian)
                    {
                        player.ChooseCitiesConstruction();
                    }

                    if (player.units.Count == 0 && player.cities.Count == 0)
                    {
                        NotificationType notif = new NotificationType();
                        notif.type = NotificationTypeEnum.PlayerEliminated;

                        notif.name = string.Format(translationManager.GetTranslation("PlayerEliminated"), player.name);
                        Global.userPlayer.notifications.Add(notif);

                        DeletePlayer(player);
                        p--;
                    }

                    currentTime = DateTime.Now;
                    while ((currentTime - startTime).TotalMilliseconds < 100)
                    {
                        yield return new WaitForEndOfFrame();
                        currentTime = DateTime.Now;
                    }
                }
            }

            if (Global.userPlayer.units.Count == 0 && Global.userPlayer.cities.Count == 0 && !worldParam.onlyAI)
            {
                QuitGame();
            }
            else
            {
                yield return new WaitForEndOfFrame();

                ResetUnitMovement();

                yield return new WaitForEndOfFrame();

                DoCitiesActions(Global.userPlayer);

                yield return new WaitForEndOfFrame();

                List<Unit> enemyUnitsApproaching = new List<Unit>();

                for (int p = 0; p < Global.players.Count; p++)
                {
                    Player player = Global.players[p];
                    if (player == Global.userPlayer)
                    {
                        for (int u = 0; u < player.units.Count; u++)
                        {
                            Unit unit = player.units[u];
                            if (!_attackedUnits.Contains(unit))
                            {
                                unit.lastTurnAttacked = false;
                            }

                            if (unit.currentAction == UnitActionEnum.Alert)
                            {
                                List<HexData> hexes = GetHexDataInRadius(unit.position, unit.distanceVisibility + 1);
                                for (int h = 1; h < hexes.Count; h++)
                                {
                                    HexData hex = hexes[h];
                                    if (hex.units.Count > 0 && player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        if (worldParam.isUnitsAnimated)
                                        {
                                            PlayUnitAnimation(unit, UnitActionEnum.None);
                                        }
                                        enemyUnitsApproaching.Add(unit);
                                        lstUnitsNoAction.Add(unit);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int u = 0; u < player.units.Count; u++)
                        {
                            Unit unit = player.units[u];
                            if (!_attackedUnits.Contains(unit))
                            {
                                unit.lastTurnAttacked = false;
                            }
                        }
                    }
                }

                _attackedUnits.Clear();

                // Add notifications
                for (int n = 0; n < citiesNotifications.Count; n++)
                {
                    City city = citiesNotifications[n];
                    if (city.cityHexData.city != city)
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.CityDestroyed), null, city, null, null);
                    }
                    else if (city.owner != Global.userPlayer)
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.CityCaptured), null, city, null, null);
                    }
                    else
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.CityAttacked), null, city, null, null);
                    }
                }

                for (int n = 0; n < unitsNotifications.Count; n++)
                {
                    Unit unit = unitsNotifications[n];
                    if (unit.currentHitPoints <= 0)
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.UnitDestroyed), unit, null, null, null);
                    }
                    else if (unit.owner != Global.userPlayer)
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.UnitCaptured), unit, null, null, null);
                    }
                    else
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.UnitAttacked), unit, null, null, null);
                    }
                }

                for (int e = 0; e < enemyUnitsApproaching.Count; e++)
                {
                    Unit unit = enemyUnitsApproaching[e];
                    if (!unitsNotifications.Contains(unit))
                    {
                        notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.EnemyUnitsApproaching), unit, null, null, null);
                    }
                }

                NotificationType queueEmpty = GameData.instance.GetNotification(NotificationTypeEnum.CityConstructionQueueEmpty);
                for (int c = 0; c < Global.userPlayer.cities.Count; c++)
                {
                    City city = Global.userPlayer.cities[c];
                    if (city.constructType == ConstructTypeEnum.Nothing)
                    {
                        notificationHelper.AddNotification(queueEmpty, null, city, null, null);
                    }
                }

                // Cleaning list
                for(int u = 0; u < lstUnitsNoAction.Count; u++)
                {
                    Unit unit = lstUnitsNoAction[u];
                    if (unit.unityMainObject == null || unit.currentHitPoints <= 0)
                    {
                        lstUnitsNoAction.RemoveAt(u);
                        u--;
                    }
                }
                if (lstUnitsNoAction.Count > 0)
                {
                    unitsNoActionButton = notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.UnitNoAction), null, null, null);
                }

                if (Global.userPlayer.currentSearch == null || Global.userPlayer.currentSearch.type == TechnologyTypeEnum.None)
                {
                    if (Global.userPlayer.GetAvailableSearches().Count > 0)
                    {
                        noSearchNotificationButton = notificationHelper.AddNotification(GameData.instance.GetNotification(NotificationTypeEnum.SearchNothing), null, null, null);
                    }
                }
                else
                {
                    noSearchNotificationButton = null;
                }

                if (notificationHelper.gridNotification.transform.childCount > 0)
                    ShowNotificationWindow();

                yield return new WaitForEndOfFrame();

                CheckCommercialExchanges();

                isEndOfTurn = false;

                EndOfTurnResourcesUpdate();

                UpdateTurnNumber();

                miniMapHelper.UpdateBigMap();

                GoFirstUnit();

                onlyAIStartTime = Time.time;

                SaveGame(Global.savedGameFolder + "Autosave.myciv", string.Format(Global.autoSavePattern, DateTime.Now.ToString("yyyy-MM-dd"), Global.turnNumber), FilePlaceEnum.Local);

                HideWaitingMessage();

                if (Global.turnNumber > 99)
                {
                    if ((Global.turnNumber - 100) % 40 == 0)
                    {
                        ShowPowerScore();
                    }
                    else if ((Global.turnNumber - 110) % 40 == 0)
                    {
                        ShowBiggestScore();
                    }
                    else if ((Global.turnNumber - 120) % 40 == 0)
                    {
                        ShowWiderScore();
                    }
                    else if ((Global.turnNumber - 130) % 40 == 0)
                    {
                        ShowMostIntelligentScore();
                    }
                }

                if(Global.userPlayer.notifications.Count > 0)
                {
                    StartCoroutine(ShowPlayerNotifications());
                }
                else if(advisorEvents.Count == 1)
                {
                    StartCoroutine(ShowAdvisorEvents());
                }
            }
        }
    }
}
