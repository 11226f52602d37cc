/*
 * Room behaviour that hides its exit portal at start and shows it once the needed players are
 * present. On a first visit it grants a one-time platinum deposit and saves, and it swaps in
 * alternate furniture when an outfit is available.
 */
using UnityEngine;

public class PlayerRoom : MonoBehaviour {
	private GameObject exitPortal;
	protected bool exitActive = false;
	public GameObject defaultPainting;
	public GameObject defaultChair;

	public GameObject superSuraChair;
	public GameObject superSuraPainting;

	private int oneTimePlatinumGift = 100;

	// Use this for initialization
	public virtual void Start ()
    {
		exitPortal = transform.Find("Interactables/ExitRoom/ExitPortal").gameObject;
		exitPortal.SetActive(false);
		// The coroutine runs on the GameController instance, not on this component.
		GameController.Instance.StartCoroutine(LayoutGenerator.LoadRoomData(GameController.Instance));

		if( GameDataManager.gameData.tutorialCleared == false &&
			Player.platWallet != null)
		{
			// The flag is set before the save, so the saved data records that the gift was given.
			GameDataManager.gameData.tutorialCleared = true;
			Player.platWallet.Deposit(oneTimePlatinumGift);
			GameDataManager.Save(true, false);
		}

		if (Outfit.OutfitIsAvailable(Outfit.normalID))
		{
			defaultPainting.SetActive(false);
			defaultChair.SetActive(false);
			superSuraChair.SetActive(true);
			superSuraPainting.SetActive(true);
		}
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (exitActive) {
			return;
		}

		// Without co-op one player is enough, with co-op both must have joined; exitActive then
		// stops further checks.
		if (!GameController.coopOn || (GameController.p1Joined && GameController.p2Joined)) {
			exitActive = true;
			exitPortal.SetActive(true);
		}
	}
}
