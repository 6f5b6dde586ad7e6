using UnityEngine;

/// <summary>
/// Keeps the player's cash and gold in PlayerPrefs ("Cash", "Gold").
/// </summary>
public class GameController : MonoBehaviour {

	public void UpdateCash(int amount)
	{
		PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")+amount);
	}

	public void UpdateGold(int amount)
	{
		PlayerPrefs.SetInt("Gold",PlayerPrefs.GetInt("Gold")+amount);
	}
}
