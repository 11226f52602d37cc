/*
 * Cursed item that drops 250 gold at the owner's position on activation and turns it into debt
 * with interest. On the first scene load after activation, the loan amount is deposited into the
 * debt wallet. Each scene load in a game scene with outstanding debt adds 10 percent interest,
 * rounded up. When a withdrawal leaves the debt at zero or below, the item removes itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class BankLoan : Item
{
	public BankLoan()
	{
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
	}

	public static string staticID = "BankLoan";

	private bool debtAdded;
	private int loanAmount = 250;
	private float loanInterestRate = 0.1f;

	private int CurrentDebt{get{return Player.goldDebtWallet.balance;}}

	protected override string ExtraInfo {get {return debtAdded ? CurrentDebt.ToString() : string.Empty;}}

	public override void Activate()
	{
		LootManager.DropGold(parentEntity.transform.position, loanAmount);
		debtAdded = false;
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		RemoveFromItemBar();
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		Player.goldDebtWallet.withdrawEventHandlers -= OnWithdraw;
		if(givenStatus)
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
			Player.goldDebtWallet.withdrawEventHandlers += OnWithdraw;
		}
	}

	private void OnWithdraw(int givenAmount)
	{
		if(CurrentDebt <= 0 && parentEntity != null){parentEntity.inventory.RemoveItem(staticID, true, true);}
	}

	public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
	{
		if(debtAdded == false)
		{
			debtAdded = true;
			Player.goldDebtWallet.Deposit(loanAmount);
		}
		
		if(Globals.InGameScene(string.Empty) && CurrentDebt > 0)
		{
			// With 275 debt, interest is ceil(27.5) = 28, giving 303.
			Player.goldDebtWallet.Deposit(Mathf.CeilToInt(CurrentDebt * loanInterestRate));
		}
	}
}
