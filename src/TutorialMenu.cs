/*
 * Showing the tutorial swaps the game HUD for the dimmer, and GotIt notifies GameManager only
 * after the hide finishes.
 */
using Cydalor.Core.UI;

public class TutorialMenu : UIMenu {
	
	public void OnMenuShow() {
		UIManager.Main.HideMenu<GameUIMenu>();
		UIManager.Main.ShowMenu<DimmerMenu>();
	}
	
	public void OnMenuHide() {
		UIManager.Main.HideMenu<DimmerMenu>();
	}

	public void GotIt() {
		UIManager.Main.HideMenu<TutorialMenu>(
			delegate {
				GameManager.Main.TutorialMenuComplete();
			}
		);
	}
}
