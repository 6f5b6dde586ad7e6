/*
 * Fills the popup's title and message texts before switching it on, so both show at once. The
 * sniper-enemy popup takes the same path, and PlayerDead switches on the game-over panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the level's popup messages and the game-over panel.
/// </summary>
public class GamePlayController : MonoBehaviour {

	public GameObject PopUp;
	public Text PopUpTitle;
	public Text PopUpMessage;
	public GameObject GameOverPanel;

	public void ShowMessage(string title,string message)
	{
		PopUpTitle.text=title;
		PopUpMessage.text=message;
		PopUp.SetActive(true);
	}

	public void ShowSniperEnemyPopUp(string title,string message)
	{
		ShowMessage(title,message);
	}

	public void PlayerDead()
	{
		GameOverPanel.SetActive(true);
		print("Player dead");
	}
}
