using UnityEngine;
using Cydalor.Core.UI;

namespace Cydalor.Core.UI {
	public class PowerUpMenu : UIMenu
	{
		private void OnMenuShow()
		{
			this.EnableTransforms(base.transform);
		}

		public void UseMultiplier(tk2dUIItem button)
		{
			this.UsePowerup(PowerupType.Multiplier, button);
		}

		public void UseHighJump(tk2dUIItem button)
		{
			this.UsePowerup(PowerupType.HighJump, button);
		}

		public void UseHeadStart(tk2dUIItem button)
		{
			this.UsePowerup(PowerupType.HeadStart, button);
		}

		/// <summary>
		/// The pressed button is switched off until the menu shows again; GameManager spends the
		/// powerup, or opens its store when none are left.
		/// </summary>
		private void UsePowerup(PowerupType type, tk2dUIItem button)
		{
			button.gameObject.SetActive(false);
			base.GetContext().GetEventDispatcher().DispatchEvent<PowerupUsedEvent>(new PowerupUsedEvent() { type = type });
		}

		/// <summary>
		/// Recursively activates every descendant, not just direct children, so objects switched
		/// off inside the menu reappear each time it shows.
		/// </summary>
		private void EnableTransforms(Transform trans)
		{
			foreach (Transform child in trans)
			{
				child.gameObject.SetActive(true);
				this.EnableTransforms(child);
			}
		}
	}
}
