/*
 * Fills the shared in-city panel, reached through HexWorld.instance, with the stats of one
 * building or unit when UpdateConstructInfo is called. It also records that entry as the panel's
 * current selection, shows its buy price and sets the buy and construct buttons. The panel's
 * citySelected is read throughout, so it must already be set before the call. Only constructType
 * decides which of the two type fields is read.
 */
using UnityEngine;
using DalreLor.Shared.Hex;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
	public class InCityConstructHelper : MonoBehaviour
	{
		public UnitType unitType;
		public BuildingType buildingType;
		/// <summary>
		/// Picks which of unitType or buildingType is shown; the other field is ignored, and a
		/// value other than Building or Unit leaves the panel untouched because the switch has no
		/// default.
		/// </summary>
		public ConstructTypeEnum constructType;
		
		/// <summary>
		/// Updates the info about the selected construction
		/// </summary>
		public void UpdateConstructInfo()
		{
			InCityUIHelper mgr = HexWorld.instance._inCityUIHelper;
			switch (constructType)
			{
			case ConstructTypeEnum.Building:
				// Each yield shows as a bare number, or with a trailing percent sign when its
				// matching IsPercent flag is set, e.g. culture 10 with cultureIsPercent gives
				// "10%"; maintenance cost has no such flag.
				mgr.txtBuildingCulture.text = buildingType.cultureIsPercent ? System.Convert.ToString (buildingType.culture) + "%" : System.Convert.ToString (buildingType.culture);
                mgr.txtBuildingFood.text = buildingType.foodIsPercent ? System.Convert.ToString (buildingType.food) + "%" : System.Convert.ToString (buildingType.food);
                mgr.txtBuildingGold.text = buildingType.goldIsPercent ? System.Convert.ToString (buildingType.gold) + "%" : System.Convert.ToString (buildingType.gold);
                mgr.txtBuildingHappy.text = buildingType.happyIsPercent ? System.Convert.ToString (buildingType.happy) + "%" : System.Convert.ToString (buildingType.happy);
                mgr.txtBuildingProd.text = buildingType.productionIsPercent ? System.Convert.ToString (buildingType.production) + "%" : System.Convert.ToString (buildingType.production);
                mgr.txtBuildingSearch.text = buildingType.searchIsPercent ? System.Convert.ToString (buildingType.search) + "%" : System.Convert.ToString(buildingType.search);
                mgr.txtBuildingMaintenanceCost.text = System.Convert.ToString(buildingType.maintenanceCost);      
                mgr.txtBuildingDefense.text = buildingType.defenseIsPercent ? System.Convert.ToString(buildingType.defense) + "%" : System.Convert.ToString(buildingType.defense);                                   
                mgr.txtBuildingInfo.text = buildingType.name;
				// Overwrites the panel's selection kind and building, so the last entry updated is
				// the one the panel holds.
				mgr.constructionTypeSelected = ConstructTypeEnum.Building;
				mgr.buildingConstructSelected = buildingType;

                int costBuilding = 0;
                // If the city is already building this same building, the city computes the buy
                // price itself; otherwise it is the full cost times Global.constructionCostRatio,
                // e.g. cost 40 with a ratio of 2 gives 80.
                if(mgr.citySelected.constructType == ConstructTypeEnum.Building && mgr.citySelected.buildingInConstruction == buildingType)
                    costBuilding = mgr.citySelected.GetPriceToBuyBuilding(buildingType);
                else
                    costBuilding = buildingType.constructionCost * Global.constructionCostRatio;
                

                mgr.txtBuy.text = mgr.strBuyTranslated +  costBuilding + " $";

                // Science and Wealth buildings can never be bought, whatever the owner's gold.
                if (buildingType.type == BuildingTypeEnum.Science || buildingType.type == BuildingTypeEnum.Wealth)
                {
                    mgr.btnBuy.interactable = false;
                }
                else if (mgr.citySelected.owner.gold >= costBuilding && !mgr.citySelected.alreadyBought && buildingType.isAvailableForCity)
                {
                    mgr.btnBuy.interactable = true;
                }
                else
                {
                    mgr.btnBuy.interactable = false;
                }


                // The construct button is shown only for buildings available to this city.
                if (buildingType.isAvailableForCity)
                    mgr.btnConstructObject.SetActive(true);
                else
                    mgr.btnConstructObject.SetActive(false);


				break;
			case ConstructTypeEnum.Unit :
				mgr.txtUnitAttack.text = System.Convert.ToString(unitType.attack);
                mgr.txtUnitAttackDistance.text = System.Convert.ToString(unitType.rangedAttackDistance);
                mgr.txtUnitBombarde.text = System.Convert.ToString(unitType.rangedAttack);
                mgr.txtUnitMovement.text = System.Convert.ToString(unitType.mp);
                mgr.txtUnitVisibility.text = System.Convert.ToString(unitType.distanceVisibility);
                mgr.txtUnitDefense.text= System.Convert.ToString(unitType.defense);       
				mgr.txtUnitInfo.text = unitType.name;
				// Overwrites the panel's selection kind and unit, as the building case does.
				mgr.constructionTypeSelected = ConstructTypeEnum.Unit;
				mgr.unitConstructSelected = unitType;

                int costUnit = 0;
                // Same pricing rule as for buildings, using the city's unit price when this unit
                // is already in construction, else cost times the ratio.
                if(mgr.citySelected.constructType == ConstructTypeEnum.Unit && mgr.citySelected.unitInConstruction == unitType)
                    costUnit = mgr.citySelected.GetPriceToBuyUnit(unitType);
                else
                    costUnit = unitType.cost * Global.constructionCostRatio;
                
                mgr.txtBuy.text = mgr.strBuyTranslated +  costUnit + " $";

                // Unlike buildings, no unit kind is excluded from buying; the gold, one-purchase
                // and availability checks still apply.
                if (mgr.citySelected.owner.gold >= costUnit && !mgr.citySelected.alreadyBought && unitType.isAvailableForCity)
                {
                    mgr.btnBuy.interactable = true;
                }
                else
                {
                    mgr.btnBuy.interactable = false;
                }
                
                // The construct button is shown only for units available to this city.
                if(unitType.isAvailableForCity)
                {
                    mgr.btnConstructObject.SetActive(true);
                }
                else
                {
                    mgr.btnConstructObject.SetActive(false);
                }
				break;
			}
		}
	}
}
