/*
 * Shows the Play (continue) button only while a saved game exists. When the button is hidden or
 * shown, the other buttons except Exit move by one button height to close or reopen the gap.
 */
using UnityEngine;

public class MainMenuPanel : GeneralBehaviour {
    private const float BUTTON_HEIGHT = 135.315f;

    private GameObject _PlayButton;

    public GameObject PlayButton
    {
        get
        {
            if (_PlayButton == null)
            {
                _PlayButton = transform.FindChild("PlayButton").gameObject;
            }
            return _PlayButton;
        }
    }

    public override void Start() {
	}
	
	public override void Update() {
        // The active state is compared with the wanted state, so each shift happens once per
        // change rather than every frame.
        if (!Level.IsLoadGameAvailable && PlayButton.activeSelf)
        {
            PlayButton.SetActive(false);
            ShiftPersistentButtons(BUTTON_HEIGHT);
        }
        else if (Level.IsLoadGameAvailable && !PlayButton.activeSelf)
        {
            PlayButton.SetActive(true);
            ShiftPersistentButtons(-BUTTON_HEIGHT);
        }
    }

    /// <summary>
    /// Positive values move the buttons up in anchored coordinates to fill the gap left by the
    /// hidden Play button. Negative values move them back down.
    /// </summary>
    private void ShiftPersistentButtons(float diff)
    {
        foreach (Transform child in transform)
        {
            if (!child.name.StartsWith("Exit") && !child.name.StartsWith("Play"))
            {
                var rectTransform = child.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(
                    rectTransform.anchoredPosition.x,
                    rectTransform.anchoredPosition.y + diff);
            }
        }
    }
}
