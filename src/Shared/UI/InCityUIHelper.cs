using System;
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

        /// <summary>
        /// The construct button: the selected city builds the item selected in the build list.
        /// </summary>
        public void Construct()
        {
            citySelected.constructType = constructionTypeSelected;
            citySelected.unitInConstruction = constructionTypeSelected == ConstructTypeEnum.Unit ? unitConstructSelected : null;
            citySelected.buildingInConstruction = constructionTypeSelected == ConstructTypeEnum.Building ? buildingConstructSelected : null;
        }

        /// <summary>
        /// The buy button: the item is constructed, the owner pays the price shown for it and the
        /// production stock is made up so that the next end of turn finishes it.
        /// </summary>
        public void Buy()
        {
            Construct();
            bool unit = constructionTypeSelected == ConstructTypeEnum.Unit;
            citySelected.owner.gold -= unit ? citySelected.GetPriceToBuyUnit(unitConstructSelected) : citySelected.GetPriceToBuyBuilding(buildingConstructSelected);
            citySelected.productionStock = Math.Max(citySelected.productionStock, unit ? unitConstructSelected.cost : buildingConstructSelected.constructionCost);
            citySelected.alreadyBought = true;
        }
    }
}
