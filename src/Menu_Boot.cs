/*
 * Boot screen shows normally, then after displayDuration seconds switches the manager to Main.
 */
using UnityEngine;
using DG.Tweening;
using KDate = Torlanex.Util.Date;
using Torlanex.Util;

public class Menu_Boot : Menu 
{
	public float displayDuration = 2f;

	public override void Show ()
	{
		base.Show ();
		ThreadedDelegate.ExecuteDelayed(displayDuration, ()=>
		{
				MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
				
		});
	}
}
