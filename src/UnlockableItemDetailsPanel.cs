using UnityEngine;

public class UnlockableItemDetailsPanel : MonoBehaviour
{
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh descriptionSubText;
	public tk2dTextMesh costText;
	public tk2dSprite btnIcon;
	public tk2dUIItem btn;
	public tk2dSprite btnBackgroundSprite;

	/// <summary>
	/// Fills the details panel and sets the action button for the item's state: buy, use, remove,
	/// or a disabled "Active".
	/// </summary>
	public void DisplayItem(IUnlockable item)
	{
		nameText.text = item.Name;
		descriptionText.text = item.Description;
		if(descriptionSubText != null){
			if(item.SubDescription != null){
				descriptionSubText.text = item.SubDescription;
			}else if (!item.CanBeUnlocked){
				descriptionSubText.text = "EXCLUSIVE to the STORE!";
			}else{
				descriptionSubText.text = string.Empty;
			}
		}

		// Locked items show their price and the crystal icon on the buy button.
		if (item.Locked) {
			costText.text = item.Cost.ToString();
			btnIcon.gameObject.SetActive(true);
			btnBackgroundSprite.SetSprite("Greenbtn");
			btn.enabled = true;
		} else {
			if (item.Active) {

				if (item.Id != "None")
				{
					// Worn accessories can be taken off, so the button is enabled; an active
					// character or pogo cannot be deselected.
					if (item is UnlockableAccessory) {
						costText.text = "Remove";
						btnBackgroundSprite.SetSprite("Greenbtn");
						btn.enabled = true;
					} else {
						costText.text = "Active";
						btn.enabled = false;
						btnBackgroundSprite.SetSprite("GreyButton");
					}
				} else { // if we are active, we don't need to be able to remove the no hat option
					costText.text = "Use";
					btnBackgroundSprite.SetSprite("Greenbtn");
					btn.enabled = true;
				}
			} else {
				costText.text = "Use";
				btnBackgroundSprite.SetSprite("Greenbtn");
				btn.enabled = true;
			}

			btnIcon.gameObject.SetActive(false);
		}
	}
}
