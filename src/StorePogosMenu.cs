/// <summary>
/// Pogo store page that supplies the pogo unlockable type and previews the selected item by writing
/// it into the definition's pogo field. The active item is the saved pogo. Showing and hiding play
/// menu sounds, lowering playlist volume to half and then restoring it.
/// </summary>
public class StorePogosMenu : BaseUnlockablesStoreMenu
{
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
		return UnlockableType.Pogo;
	}
		
	protected override PlayerDefinition GetPlayerDefinition()
	{
		PlayerDefinition result = unlockablesService.GetPlayerDefinition();
		result.pogo = selectedItem;
		return result;
	}
	
	protected override IUnlockable GetCurrentlyActiveItem()
	{
		PlayerDefinition playerDefiniton = unlockablesService.GetPlayerDefinition();
		return playerDefiniton.pogo;
	}
}
