using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
#endif

public class ElementBoostManager : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ElementBoostEffect.prefab"));
        }
    }

	public Transform followTrans;

	private int maxLevel = 3;

	private ParticleSystem particleSys;
	private ElementType queuedElement;
	private Dictionary<ElementType, string> elementStatusDictionary;
	private Dictionary<ElementType, Color> elementColorDictionary;
	private string queuedStatusString;
	private float statusModifier;

	private float empowerDuration;
	private int empowerStopwatchID;

	private bool isEmpowered;

	// Use this for initialization
	private void Awake()
	{
		particleSys = GetComponent<ParticleSystem>();
		particleSys.Stop();

		queuedElement = ElementType.Neutral;

		elementStatusDictionary = new Dictionary<ElementType, string>()
		{
			{ ElementType.Neutral, string.Empty },
			{ ElementType.Fire, "burnChance" },
			{ ElementType.Air, "slowChance" },
			{ ElementType.Earth, "poisonChance" },
			{ ElementType.Lightning, "shockChance" },
			{ ElementType.Water, "freezeChance" }
		};

		elementColorDictionary = new Dictionary<ElementType, Color>()
		{
			{ ElementType.Neutral, Color.black },
			{ ElementType.Fire, new Color(1f, 0.5f, 0f) },
			{ ElementType.Air, Color.white },
			{ ElementType.Earth, new Color(0.45f, 0.75f, 0.5f) },
			{ ElementType.Lightning, Color.yellow },
			{ ElementType.Water, new Color(0.4f, 0.6f, 1f) }
		};

		statusModifier = 1f;
		empowerDuration = 2.5f;
	}

	private void LateUpdate()
	{
		if (followTrans != null)
			transform.position = followTrans.position;
	}

	public void Empower(string skillID, ElementType element, StatData skillData)
	{
		Reset(skillID, skillData);

		if (queuedElement != ElementType.Neutral && queuedElement != ElementType.Air && queuedElement != ElementType.Earth)
		{
			for (int i = 0; i < maxLevel; i++)
			{
				skillData.SetValue(queuedStatusString, statusModifier, i);
			}
		}

		if (element == ElementType.Neutral || element == ElementType.Air || element == ElementType.Earth)
		{
			queuedElement = ElementType.Neutral;
			return;
		}

		queuedElement = element;
		queuedStatusString = elementStatusDictionary[queuedElement];
	}

	public void StartEmpowerEffect(string skillID = "", ElementType overrideElement = ElementType.Neutral)
	{
		if (overrideElement != ElementType.Neutral)
			StartCoroutine(UpdateEffect(elementColorDictionary[overrideElement]));
		else if (queuedElement != ElementType.Neutral)
			StartCoroutine(UpdateEffect(elementColorDictionary[queuedElement]));
	}

	private IEnumerator UpdateEffect(Color color)
	{
		particleSys.startColor = color;
		particleSys.Emit(40);
		particleSys.Play();

		if (isEmpowered)
			yield break;

		isEmpowered = true;
		empowerStopwatchID = ChaosStopwatch.Begin(empowerDuration);
		while (!ChaosStopwatch.Check(empowerStopwatchID) && queuedElement != ElementType.Neutral)
		{
			yield return null;
		}

		queuedElement = ElementType.Neutral;
		isEmpowered = false;
		particleSys.Stop();
	}

	private void Reset(string skillID, StatData skillData)
	{
		for (int i = 0; i < maxLevel; i++)
		{
			skillData.SetValue("burnChance", StatManager.GetSkillData("Player", skillID).GetValue<float>("burnChance", i), i);
			skillData.SetValue("freezeChance", StatManager.GetSkillData("Player", skillID).GetValue<float>("freezeChance", i), i);
			skillData.SetValue("shockChance", StatManager.GetSkillData("Player", skillID).GetValue<float>("shockChance", i), i);
		}
	}

}
