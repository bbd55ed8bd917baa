/*
 * Shows a two-option consent pop-up about anonymous statistics. Holding accept sets
 * GameStats.sendStats to true; holding deny sets it to false.
 */
using UnityEngine;
using lemon;

namespace flatHeroes{
public class PopUpMessageStatistics : PopUpMessageText
{

	public PopUpMessageStatistics()
	{
	}

	public static PopUpMessageStatistics GenerateGameObject()
	{
		GameObject go = new GameObject ();
		PopUpMessageStatistics p = go.AddComponent <PopUpMessageStatistics>();
		p.Init ();
		return p;
	}

	public override void Init ()
	{
		// Calls the Mode overload, which in turn calls the parent's Init explicitly through base,
		// so this override is not re-entered.
		base.Init (PopUpMessageText.Mode.TwoOptions);
		name = "Statistics message";
		title.text = "Hey!";
		textBody.text = "It would be great if the game could send anonymous statistics\nso we can make it more awesome!";
	}

	protected override void OnAccept ()
	{
		GameStats.sendStats = true;
	}
	
	protected override void OnDeny ()
	{
		GameStats.sendStats = false;
	}
}
}
