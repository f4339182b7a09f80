/*
 * Lists the kinds of step a tutorial can ask for, from selecting units and building in cities to
 * choosing technologies, attacking, ending turns and clicking notifications.
 */
using UnityEngine;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Camera
{
    // D?finit l'action passée dans une ?tape
    public enum TutorialActionEnum
    {
        SelectUnit,
        ShowUnitsAvailableInCity,
        ShowBuildingsAvailableInCity,
        ConstructUnit,
        ConstructBuilding,
        ClickTechnologyButton,
        ChooseTechnology,
        SelectUnitAction,
        AttackUnit,
        BombardUnit,
        EndOfTurn,
        EndOfTurnWaitCreation,
        ShowMessage,
        ClickOnNotification,
    }
}
