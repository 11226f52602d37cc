/*
 * Plays a "FlashRed" animation on one of three child border animators to show damage: the full
 * border when co-op is off, or else the half that belongs to the hurt player.
 */
using UnityEngine;

public class CameraHurtEffect : MonoBehaviour 
{
	private Animator singlePlayerAnim;
	private Animator P1HurtAnim;
	private Animator P2HurtAnim;
		
	private void Awake()
	{ 
		singlePlayerAnim = transform.Find("RedBorderFull").GetComponent<Animator>();
		P1HurtAnim = transform.Find("RedBorderP1").GetComponent<Animator>();
		P2HurtAnim = transform.Find("RedBorderP2").GetComponent<Animator>();
	}
	
	public void FlashRed(int playerID, float normalizedTime)
	{
		//flash the full border if in single player
		if (!GameController.coopOn)
			singlePlayerAnim.Play("FlashRed", -1, normalizedTime);
		else
		{
			// Any ID other than 0 flashes P2's border, so in co-op IDs 1 and 5 both land here.
			if (playerID == 0)
				P1HurtAnim.Play("FlashRed", -1, normalizedTime);
			else
				P2HurtAnim.Play("FlashRed", -1, normalizedTime);
		}
	}
}
