/*
 * Creates one object from each element model and shows or hides each one from its own condition
 * and a shared hidden flag. Create builds the objects, SetPlayer sets whose items are checked, and
 * EvaluateConditions, Hide and Show apply the result. Until SetPlayer is called, owned-item
 * elements stay off.
 */
using UnityEngine;

/// <summary>
/// The scene's own interface, placed on the scene's "ScenePropertiesProvider" object. Create makes
/// one element from each model; an element is shown while its condition holds (the condition is
/// read as InteractionController.ShouldExist reads one: type, element code, positive) and hidden
/// otherwise.
/// </summary>
public class LocalInterface : MonoBehaviour
{
	/// <summary>
	/// This is the only type ConditionHolds tests; any other value, including its -1 for "no type",
	/// counts as holding.
	/// </summary>
	public const int CONDITION_TYPE_OWNED_ITEM = 0;

	public GameObject[] elementModels;
	public int[] conditionTypes;
	public int[] conditionElementCodes;
	public bool[] conditionsPositive;

	private GameObject[] elementObjects;
	private PlayerController playerController;
	private bool hidden;

	void Awake()
	{
		elementObjects = null;
		playerController = null;
		hidden = false;
	}

	public void Create()
	{
		// Earlier objects are destroyed first, so a second Create leaves one set. New objects keep
		// their models' active state until EvaluateConditions, Hide or Show runs.
		Clear();
		if (elementModels != null)
		{
			elementObjects = new GameObject[elementModels.Length];
			for (int i = 0; i < elementModels.Length; i++)
			{
				if (elementModels[i] != null)
				{
					elementObjects[i] = Instantiate(elementModels[i]);
				}
			}
		}
		hidden = false;
	}

	public void SetPlayer(PlayerController newPlayerController)
	{
		playerController = newPlayerController;
	}

	public void EvaluateConditions()
	{
		if (elementObjects != null)
		{
			for (int i = 0; i < elementObjects.Length; i++)
			{
				if (elementObjects[i] != null)
				{
					// hidden overrides every condition, and Show turns on only the elements whose
					// condition holds.
					elementObjects[i].SetActive(!hidden && ConditionHolds(i));
				}
			}
		}
	}

	public void Hide()
	{
		hidden = true;
		EvaluateConditions();
	}

	public void Show()
	{
		hidden = false;
		EvaluateConditions();
	}

	public void Clear()
	{
		if (elementObjects != null)
		{
			for (int i = 0; i < elementObjects.Length; i++)
			{
				if (elementObjects[i] != null)
				{
					Destroy(elementObjects[i]);
				}
			}
			elementObjects = null;
		}
	}

	private bool ConditionHolds(int elementIndex)
	{
		int conditionType = -1;
		bool positive = true;

		// An index past a shorter array takes the defaults. With conditionTypes {0} and
		// conditionsPositive null, element 0 shows only while the player has
		// conditionElementCodes[0], and element 1 always shows.
		if (conditionTypes != null && elementIndex < conditionTypes.Length)
		{
			conditionType = conditionTypes[elementIndex];
		}
		if (conditionsPositive != null && elementIndex < conditionsPositive.Length)
		{
			positive = conditionsPositive[elementIndex];
		}
		switch (conditionType)
		{
		case CONDITION_TYPE_OWNED_ITEM:
			// A missing player or code fails the condition, even a negative one.
			if (playerController == null || conditionElementCodes == null || elementIndex >= conditionElementCodes.Length)
			{
				return false;
			}
			return (playerController.HasItem(conditionElementCodes[elementIndex]) == positive);
		}
		return true;
	}
}
