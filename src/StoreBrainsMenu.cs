using System;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Analytics;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using UnityEngine;

/// <summary>
/// Crystal store. Where it returns on close or back depends on the arguments given to OnMenuShow.
/// </summary>
public class StoreBrainsMenu : UIMenu
{
	public tk2dTextMesh currencyBalance;
	private Type closeScreen = null;
	private Type backScreen = null;
	private Action closeCallback = null;
	private object pageArgs = null;
	
	private EventHandle<AdsDisabledEvent> adsDisabledHandle;
	public List<GameObject> disabledWhenRemovingAds = new List<GameObject>();
	
	protected override void OnEnable()
	{
		// Keeps the shown balance in step with crystal changes made while the menu is open.
		// OnDisable removes it again.
		Inventory.onCrystalsChangedDelegate += new Inventory.CrystalsChangedDelegate(this.OnCrystalsChange);
		
		adsDisabledHandle = GetContext().GetEventDispatcher().Subscribe<AdsDisabledEvent>(OnAdsDisabled);
	}
	
	protected override void OnDisable()
	{
		Inventory.onCrystalsChangedDelegate -= new Inventory.CrystalsChangedDelegate(this.OnCrystalsChange);
		
		GetContext().GetEventDispatcher().Unsubscribe<AdsDisabledEvent>(adsDisabledHandle);
	}
	
	protected void OnMenuShow(object args)
	{
		// Cleared on every show so a callback from an earlier opening never runs. CloseScreen and
		// BackScreen are kept from earlier openings when absent from the arguments.
		closeCallback = null;
		
		//The idea here is that through the args object, you can display not only the items within a menu,
		// but also what kind of close button you want to have for the screen, e.g, Some screens won't merely "close"
		// if you press the close button, but rather, send you to another menu, or reload the level so you can set off down the level again
		if (args != null) {
			// Args must be a string-keyed dictionary when not null, or this cast throws.
			Dictionary<string, object> argsDictionary = (Dictionary<string, object>)args;
			if (argsDictionary.ContainsKey("CloseScreen"))
				closeScreen = (Type)argsDictionary["CloseScreen"];
			
			if (argsDictionary.ContainsKey("BackScreen"))
				backScreen = (Type)argsDictionary["BackScreen"];
			
			if (argsDictionary.ContainsKey("PageArgs"))
				pageArgs = argsDictionary["PageArgs"];
			else
				pageArgs = null;
			
			if (argsDictionary.ContainsKey("CloseCallback"))
				closeCallback = (Action)argsDictionary["CloseCallback"];
			
		}
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
		
		//Analytics to log how many times people open and close the store
		Analytics.Main.LogEvent("StoreOpened");
		
		currencyBalance.text = Inventory.Crystals.ToString();
		// Hides ad-related objects when ads were already turned off before the menu opened;
		// OnAdsDisabled handles a change while it is open.
		if (!PlayerConfig.Get("AdsEnabled", true)) {
			foreach (GameObject adObject in this.disabledWhenRemovingAds)
			{
				adObject.SetActive(false);
			}
		}
	}

	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4",1f,1f,0.2f);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Escape acts as back, but not while a message box is showing, so one press does not close
		// both.
		if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible())
		{
			Back ();
		}
	}

	private void Close() {
		//Analytics to log how many times people open and close the store
		Analytics.Main.LogEvent("StoreClosed");
		
		// The next screen opens only once this menu has finished hiding. With no CloseScreen the
		// menu simply hides.
		UIManager.Main.HideMenu(GetType(), delegate {
			if (closeScreen != null) {
				UIManager.Main.ShowMenu(closeScreen, closeCallback, pageArgs);
			}
		});
	}
	
	private void OnCrystalsChange()
	{
		currencyBalance.text = Inventory.Crystals.ToString();
	}
	
	private void OnAdsDisabled(AdsDisabledEvent evt)
	{
		foreach (GameObject adObject in this.disabledWhenRemovingAds)
		{
			adObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same as Close but goes to BackScreen and logs no analytics event.
	/// </summary>
	public void Back() {
		UIManager.Main.HideMenu(GetType(), delegate {
			if (backScreen != null) {
				UIManager.Main.ShowMenu(backScreen, closeCallback, pageArgs);
			}
		});
	}
}
