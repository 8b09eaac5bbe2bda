/*
 * Declares the callbacks a receiver implements to be told of each player action, from moving
 * between buildings, buying, working and studying to banking, loans, investments, pets, hexes,
 * emojis and quitting. Most calls carry the building involved, amounts of cash, time, happiness or
 * health, and an int blunder value as their last argument. Every implementing class must supply
 * each member, so adding a method here means adding a matching method to each implementer.
 */
using Items;
using Jobs;
using Network.NetworkData;
using Types;

namespace Level
{
	public interface IActionReceiver
	{
		void PlayerAppliedForJob(Job job, int blunder);
		void PlayerMoving(BuildingType origin, BuildingType target, int timeCost);
		void PlayerOpenBuilding(BuildingType building);
		void PlayerClosedBuilding(BuildingType building);
		/// <summary>
		/// This overload passes only the item, building and blunder, while the next one carries the
		/// price, happiness, health and time figures explicitly.
		/// </summary>
		void PlayerBuyingItem(Item item, BuildingType building, int blunder);
		void PlayerBuyingItem(Item item, int price, int happinessEffect, int healthEffect, int timeCost, BuildingType building, int blunder);
		void PlayerBuyingGymItem(Item item, int happinessEffect, int healthEffect, BuildingType building, int blunder);
		void PlayerSwappingTab(int tabIndex, BuildingType building);
		void PlayerWorking(BuildingType building, int cash, int blunder);
		void PlayerRelaxing(BuildingType building, int blunder);
		void PlayerOpenedEnrollmentWindow(Educations.Education education, int cost);
		void PlayerApplyingForEducation(Educations.Education education, int cost, int blunder, bool cancelled);
		void PlayerStudying(Educations.Education education, int level, int blunder);
		void PlayerRentedApartment(BuildingType buildingType, int cash, int blunder);
		void PlayerPaidRent(int cash, int week, int blunder);
		void PlayerBankDeposit(int cash, int blunder);
		void PlayerBankWithdraw(int cash, int blunder);
		void PlayerApplyingForLoan(int cash, int amountWithInterest, int blunder);
		void PlayerPayingLoan(int cash, int blunder);
		void PlayerAddingInvestment(InvestmentItem investment, int price, int blunder);
		void PlayerSendData(Network.NetworkData.PlayerWeekData playerWeekData);
		void PlayerShowNextCard();
		void ShowPlayerInfo();
		void HidePlayerInfo();
		void PlayerHighlightingBuilding(BuildingType buildingType);
		void PlayerSelectingInvestment(int investmentId);
		void PlayerSelectingJob(int id);
		void PlayerQuitGame(int playerCount, int week);
		void PlayerUsingEmoji(int emojiType, int emojiTextNumber);
		/// <summary>
		/// Takes both the building the player is in and a separate close-building target, alongside
		/// the price, happiness, health and time figures.
		/// </summary>
		void PlayerBuyingHexItem(HexItem item, int itemPrice, int itemHappinessPrice, int itemHealthPrice, int timeCost, BuildingType currentBuildingType, BuildingType closeBuildingType, int blunder);
		void PlayerPetting(BuildingType buildingType, int blunder);
		void PlayerBuyingPet(PetItem item, int price, Types.BuildingType buildingType, int blunder);
		void OnCloseBuildingButtonSelected(BuildingType buildingType);
		void OnCloseBuildingButtonDeselected(BuildingType buildingType);
	}
}
