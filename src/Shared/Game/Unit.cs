using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A unit on the map, its state and its current order (currentAction with its targets).
    /// </summary>
    public class Unit
    {
        public int id;
        public UnitType type;
        public Player owner;
        /// <summary>
        /// The city that built the unit, or null.
        /// </summary>
        public City origin;
        public HexPoint position;
        public HexData unitHexData;
        public GameObject unityMainObject;
        public UnitController unitController;

        public int attack;
        public int rangedAttack;
        public int rangedAttackDistance;
        public int hitPoints;
        public int currentHitPoints;
        public int movePoints;
        public int currentMovePoints;
        public int distanceVisibility;
        public int transportCapacity;

        public UnitActionEnum currentAction;
        public HexPoint? targetPosition;
        public City targetCity;
        public Unit targetUnit;
        public Tactical tactical;
        public TerrainImprovementTypeEnum improvement;
        public UrbanImprovementTypeEnum urbanImprovement;
        public int turnsForEndingAction;

        public bool lastTurnAttacked;
        public int nbTurnDefending;
        public int nbTurnDoingNothing;
        public int nbTimesFindingNoPlace;

        /// <summary>
        /// The ship carrying this unit, or null.
        /// </summary>
        public Unit transportedInUnit;
        public List<Unit> transportedUnits = new List<Unit>();

        public CombatInfo AttackCity(City city, UnitActionEnum action)
        {
            throw new NotImplementedException("#9");
        }

        public CombatInfo AttackUnit(Unit unit, UnitActionEnum action)
        {
            throw new NotImplementedException("#9");
        }

        public void DoEndOfTurn()
        {
            throw new NotImplementedException("#9");
        }

        public void HealItSelf()
        {
            throw new NotImplementedException("#9");
        }
    }
}
