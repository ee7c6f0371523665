/*
 * Shows a localized tip for a usable item until that item's tutorial step is completed, and clears
 * it when the tip is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTooltip : MonoBehaviour {

	private Text tooltip;

	[TextArea(2, 7)]
	public string[] itemDescriptions; 

	void Start () {
		tooltip = GetComponent<Text> ();
		tooltip.text = string.Empty;
	}

	void Update () {
	
	}

	/// <summary>
	/// Anything other than SlowDown or Fly, None included, maps to ItemFlip.
	/// </summary>
	private UserState.TutorialStep ItemToStep(ItemDescriptor.UsableItem item) {
		if (item == ItemDescriptor.UsableItem.SlowDown)
			return UserState.TutorialStep.ItemSlow;
		if (item == ItemDescriptor.UsableItem.Fly)
			return UserState.TutorialStep.ItemWings;
		return UserState.TutorialStep.ItemFlip;
	}

	public void ItemTooltip(ItemDescriptor.UsableItem item) {
		UserState.TutorialStep step = ItemToStep (item);
		if (UserState.current.IsTutorialCompleted (step) == false) {
			tooltip.text = LocalizationSupport.dictionary [itemDescriptions[(int)item]];
		}
	}

	/// <summary>
	/// Completing the step here means later ItemTooltip calls for the same item show nothing.
	/// </summary>
	public void CloseItemTooltip(ItemDescriptor.UsableItem item) {
		UserState.TutorialStep step = ItemToStep (item);
		UserState.current.CompleteTutorial (step);
		tooltip.text = string.Empty;
	}
}
