/*
 * Each frame, copies the static gold wallet balance into the Text on the child named GoldAmount.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentGoldUI : MonoBehaviour
{
	private void Awake()
	{
		this.goldText = base.transform.Find("GoldAmount").GetComponent<Text>();
	}

	private void Update()
	{
		this.goldText.text = Player.goldWallet.balance.ToString();
	}

	public Player currentPlayer;

	private Text goldText;
}
