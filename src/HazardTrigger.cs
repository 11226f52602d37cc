/*
 * Registers with a HazardRoom on its parent in Awake. The first player floor-contact collider to
 * enter calls HazardTriggered(false) and destroys this object. Without a parent room, it destroys
 * itself at Start.
 */
using UnityEngine;

public class HazardTrigger : MonoBehaviour
{
	private HazardRoom parentHR;
	private bool triggered;


    private void Awake()
    {
        if (transform.parent != null)
		{
			parentHR = transform.parent.GetComponent<HazardRoom>();
			if (parentHR != null)
				parentHR.AddTrigger(this);
		}
    }

	private void Start(){
		if (parentHR == null)
			Disable();
	}

	// Trigger when player passes through
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (!triggered && col != null && col.name == "AllyFloorContact" && col.CompareTag("Player"))
		{
			triggered = true;
			if (parentHR != null)
				parentHR.HazardTriggered(false);

			Disable();
		}
	}

	public void Disable()
	{
		if (gameObject != null)
			Destroy(gameObject);
	}

}
