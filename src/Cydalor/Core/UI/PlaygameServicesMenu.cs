/*
 * Menu whose Toggle shows it when hidden and hides it when visible.
 */
using UnityEngine;
using Cydalor.Core.UI;

namespace Cydalor.Core.UI {
	public class PlaygameServicesMenu : UIMenu
	{
		public void Toggle()
		{
			if (!this.IsVisible())
			{
                Show();
			}
			else
			{
                Hide();
			}
		}
	}
}
