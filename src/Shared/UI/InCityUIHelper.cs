using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The city screen's construction panel: the details of the building or unit selected in
    /// the build list, its buy price and the buy and construct buttons.
    /// </summary>
    public class InCityUIHelper : MonoBehaviour
    {
        public City citySelected;
        public ConstructTypeEnum constructionTypeSelected;
        public BuildingType buildingConstructSelected;
        public UnitType unitConstructSelected;
        public string strBuyTranslated;

        public Text txtBuildingCulture;
        public Text txtBuildingFood;
        public Text txtBuildingGold;
        public Text txtBuildingHappy;
        public Text txtBuildingProd;
        public Text txtBuildingSearch;
        public Text txtBuildingMaintenanceCost;
        public Text txtBuildingDefense;
        public Text txtBuildingInfo;

        public Text txtUnitAttack;
        public Text txtUnitAttackDistance;
        public Text txtUnitBombarde;
        public Text txtUnitMovement;
        public Text txtUnitVisibility;
        public Text txtUnitDefense;
        public Text txtUnitInfo;

        public Text txtBuy;
        public Button btnBuy;
        public GameObject btnConstructObject;
    }
}
