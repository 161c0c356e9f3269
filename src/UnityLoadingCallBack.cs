using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

/// <summary>
/// Answer of an online leaderboard load: renders the page it found, or shows the leaderboard error.
/// Either way the menu is no longer loading.
/// </summary>
public class UnityLoadingCallBack : App42CallBack
{
	private MenuManager menuManager;
	
	public UnityLoadingCallBack(MenuManager menuManager)
	{
		this.menuManager = menuManager;
	}
	
	public void OnSuccess(object response)
	{
		menuManager.RenderJSONLeaderboard(((Storage)response).GetJsonDocList());
		menuManager.loading = false;
	}
	
	public void OnException(Exception e)
	{
		menuManager.loading = false;
		menuManager.leaderboardError.SetActive(true);
	}
}
