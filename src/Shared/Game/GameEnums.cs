/*
 * Three enumerations whose values are numbered from 0 in declaration order: unit kinds, weapon
 * kinds and urban improvement kinds.
 */
namespace DalreLor.Shared.Game {
    public enum UnitTypeEnum {
        Settler,
        Worker,
        WorkBoat,
        Caravan,
        CargoShip,
        Warrior,
        Scout,
        Archer,
        Spearman,
        ChariotArcher,
        Trireme,
        CompositeBowman,
        Catapult,
        Swordsman,
        Horseman,
        Crossbowman,
        Trebuchet,
        Longswordman,
        Pikeman,
        Knight,
        Cannon,
        Musketman,
        Lancer,
        Caravel,
        Frigate,
        Artillery,
        Rifleman,
        Cavalry,
        Ironclad,
        AntiAircraftGun,
        Infantry,
        Destroyer,
        Battleship,
        Carrier,
        Submarine,
        RocketArtillery,
        AntiTankGun,
        MobileSAM,
        Marine,
        Bomber,
        Fighter,
        HelicopterGunship,
        AtomicBomb,
        MechanizedInfantry,
        MissileCruiser,
        NuclearSubmarine,
        ModernArmor,
        MechWarrior,
        StealthBomber,
        JetFighter,
        GuidedMissile,
        NuclearMissile,
        /// <summary>
        /// None is 52, not 0, so default(UnitTypeEnum) is Settler and an unset value reads as
        /// Settler rather than None. Tank, Triplane and Barbarian follow at 53 to 55, and a member
        /// inserted anywhere above shifts every later value.
        /// </summary>
        None,
        Tank,
        Triplane,
        Barbarian
    }

    public enum WeaponTypeEnum
    {
        /// <summary>
        /// Unlike in UnitTypeEnum, None comes first here, so it is the default value 0.
        /// </summary>
        None,
        Sword,
        Spear,
        Axe,
        Arrow,
        Cannon,
        Musket,
        Rock,
        MachineGun,
        HeavyMachineGun,
        Rifle,
        MissileSolSol,
        MissileSolAir
    }

    public enum UrbanImprovementTypeEnum {
        None,
        Roads,
        Railroads
    }
}
