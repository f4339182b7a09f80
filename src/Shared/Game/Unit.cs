using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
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
        /// <summary>
        /// The controller of unityMainObject, added to it on first use.
        /// </summary>
        public UnitController unitController
        {
            get
            {
                if (_unitController == null)
                {
                    _unitController = unityMainObject.AddComponent<UnitController>();
                    _unitController.unit = this;
                }
                return _unitController;
            }
        }
        private UnitController _unitController;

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
            return Fight(Strength(action), 2 + 2 * city.size, 0, hitPoints, action);
        }

        public CombatInfo AttackUnit(Unit unit, UnitActionEnum action)
        {
            return Fight(Strength(action), unit.DefenceStrength(), TerrainBonus(unit.unitHexData), unit.hitPoints, action);
        }

        /// <summary>
        /// Resets the move points and, after a turn without fighting, heals.
        /// </summary>
        public void DoEndOfTurn()
        {
            if (!lastTurnAttacked)
                HealItSelf();
            currentMovePoints = movePoints;
        }

        /// <summary>
        /// Gets back one hit point, two in its owner's territory.
        /// </summary>
        public void HealItSelf()
        {
            bool home = unitHexData.territory != null && unitHexData.territory.owner == owner;
            currentHitPoints = Math.Min(hitPoints, currentHitPoints + (home ? 2 : 1));
        }

        /// <summary>
        /// The attack (ranged when bombarding), weakened down to half by lost hit points.
        /// </summary>
        private float Strength(UnitActionEnum action)
        {
            return (action == UnitActionEnum.Bombarde ? rangedAttack : attack) * (0.5f + 0.5f * currentHitPoints / hitPoints);
        }

        public float DefenceStrength()
        {
            return type.defense * (0.5f + 0.5f * currentHitPoints / hitPoints);
        }

        /// <summary>
        /// The defence bonus of the terrain, in percent.
        /// </summary>
        public static int TerrainBonus(HexData hex)
        {
            if (hex.city != null || hex.biome == BiomeEnum.Mountain)
                return 50;
            if (hex.biome == BiomeEnum.Hill || hex.biome == BiomeEnum.Forest || hex.biome == BiomeEnum.Jungle)
                return 25;
            return 0;
        }

        /// <summary>
        /// Each side loses 60% of the defender's or the attacker's full hit points times the ratio
        /// of the other's strength to its own; a ranged attack takes no damage back.
        /// </summary>
        private CombatInfo Fight(float attackStrength, float defence, int defenceBonus, int defenderHitPoints, UnitActionEnum action)
        {
            CombatInfo info = new CombatInfo();
            info.bonusToDefender = defenceBonus;
            float att = Math.Max(attackStrength, 0.1f);
            float def = Math.Max(defence * (100 + defenceBonus) / 100f, 0.1f);
            info.damageToDefender = Mathf.RoundToInt(0.6f * defenderHitPoints * att / def);
            info.damageToAttacker = action == UnitActionEnum.Bombarde ? 0 : Mathf.RoundToInt(0.6f * hitPoints * def / att);
            int balance = info.damageToDefender - info.damageToAttacker;
            if (balance == 0)
                info.result = CombatResultTypeEnum.Balance;
            else if (info.damageToAttacker >= currentHitPoints)
                info.result = CombatResultTypeEnum.CompleteDefeat;
            else if (info.damageToDefender >= defenderHitPoints)
                info.result = CombatResultTypeEnum.CompleteVictory;
            else if (Math.Abs(balance) * 4 >= Math.Max(defenderHitPoints, hitPoints))
                info.result = balance > 0 ? CombatResultTypeEnum.HighVictory : CombatResultTypeEnum.HighDefeat;
            else
                info.result = balance > 0 ? CombatResultTypeEnum.LowVictory : CombatResultTypeEnum.LowDefeat;
            return info;
        }
    }
}
