namespace Buildings.Items
{
	/// <summary>
	/// Shows an item's description while its ItemButton is hovered or selected; ItemButton calls it
	/// only for items that have a description.
	/// </summary>
	public interface IItemMessageReceiver
	{
		void OnItemSelected(global::Items.Item item);

		void OnItemDeselected();
	}
}
