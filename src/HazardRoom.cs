/*
 * Groups a room's child hazards and switches them all on or off together. Start records each
 * hazard's configured activationType before Disable overwrites it with Disabled. The first
 * HazardTriggered call can then restore that type and call Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class HazardRoom : MonoBehaviour
{
	private bool isActivated;

	private bool shutdown;

	private List<HazardTrigger> triggerList = new List<HazardTrigger>();

	private Dictionary<Hazard.ActivationType, List<Hazard>> hazardDict = new Dictionary<Hazard.ActivationType, List<Hazard>>();

	private void Start()
	{
		Hazard[] componentsInChildren = GetComponentsInChildren<Hazard>();
		foreach (Hazard hazard in componentsInChildren)
		{
			if (!hazardDict.ContainsKey(hazard.activationType))
			{
				hazardDict[hazard.activationType] = new List<Hazard>();
			}
			hazardDict[hazard.activationType].Add(hazard);
			hazard.Disable();
		}
	}

	public void AddTrigger(HazardTrigger givenTrigger)
	{
		triggerList.Add(givenTrigger);
	}

	/// <summary>
	/// Alternates between turning the hazards on and shutting them down; after a shutdown, further
	/// calls are ignored unless overrideShutdown is true.
	/// </summary>
	public void HazardTriggered(bool overrideShutdown = false)
	{
		if (shutdown && !overrideShutdown)
		{
			return;
		}
		if (isActivated)
		{
			shutdown = true;
			foreach (List<Hazard> hazardList in hazardDict.Values)
			{
				foreach (Hazard hazard in hazardList)
				{
					if (hazard != null)
					{
						hazard.Disable();
					}
				}
			}
			foreach (HazardTrigger trigger in triggerList)
			{
				if (trigger != null)
				{
					trigger.Disable();
				}
			}
		}
		else
		{
			foreach (KeyValuePair<Hazard.ActivationType, List<Hazard>> item in hazardDict)
			{
				foreach (Hazard item2 in item.Value)
				{
					if (item2 != null)
					{
						item2.activationType = item.Key;
						item2.Initialize();
					}
				}
			}
		}
		isActivated = !isActivated;
	}

	public void ForceShutdown()
	{
		// Forcing isActivated and clearing shutdown routes the call into the shutdown branch,
		// leaving isActivated false and shutdown true.
		isActivated = true;
		shutdown = false;
		HazardTriggered();
	}
}
