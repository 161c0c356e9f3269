using System;
using com.shephertz.app42.paas.sdk.csharp;

/// <summary>
/// Answer of an online score save: once stored, the leaderboard is shown when the menu asks for it
/// (as a local save does); a failure shows the leaderboard error. Either way the menu is no longer saving.
/// </summary>
public class UnitySavingCallBack : App42CallBack
{
	private MenuManager menuManager;
	
	public UnitySavingCallBack(MenuManager menuManager)
	{
		this.menuManager = menuManager;
	}
	
	public void OnSuccess(object response)
	{
		menuManager.saving = false;
		if(menuManager.renderScores)
		{
			menuManager.ShowAndRenderLeaderboard();
		}
	}
	
	public void OnException(Exception e)
	{
		menuManager.saving = false;
		menuManager.leaderboardError.SetActive(true);
	}
}
