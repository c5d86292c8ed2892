/// <summary>
/// Character store page that supplies the player unlockable type and previews the selected item by
/// placing it into the definition's player field. The active item is the player saved in the
/// definition. Showing the page plays a sound and lowers the playlists to half volume, and hiding
/// it plays another sound and restores full volume.
/// </summary>
public class StorePlayersMenu : BaseUnlockablesStoreMenu
{
	// ====== GUI EVENT HANDLING ==================================

	protected override void OnMenuShow(object args)
	{
		base.OnMenuShow(args);
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
	}
	
	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4",1f,1f,0.2f);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
	}

	protected override UnlockableType GetUnlockableType()
	{
		return UnlockableType.Player;
	}
	
	protected override PlayerDefinition GetPlayerDefinition()
	{
		PlayerDefinition result = unlockablesService.GetPlayerDefinition();
		result.player = selectedItem;
		return result;
	}
	
	protected override IUnlockable GetCurrentlyActiveItem()
	{
		PlayerDefinition playerDefiniton = unlockablesService.GetPlayerDefinition();
		return playerDefiniton.player;
	}
}
