using UnityEngine;
using Cydalor.Core.UI;

namespace Cydalor.Core.UI {
	public class PowerUpMenu : UIMenu
	{
		public PowerUpMenu()
		{
		}

		private void OnMenuShow()
		{
			this.EnableTransforms(base.transform);
		}

		/// <summary>
		/// Recursively activates every descendant, not just direct children, so objects switched
		/// off inside the menu reappear each time it shows.
		/// </summary>
		private void EnableTransforms(Transform trans)
		{
			foreach (Transform transform in trans)
			{
				transform.gameObject.SetActive(true);
				this.EnableTransforms(transform);
			}
		}
	}
}
