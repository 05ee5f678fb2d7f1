/*
 * Fits the UI to the screen. It applies the chosen orientation and its autorotate flags whenever
 * settings change. When the screen size changes or ManualUpdate is set, it rescales the menu
 * panels and chooses the camera field of view. In portrait it also rescales the command panel
 * buttons and their positions relative to the previous scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ScaleBehaviour : MonoBehaviour {
	public bool ManualUpdate;

	private float screenWidth;
	private float screenHeight;
	private float positionScale = 1f;

	// Use this for initialization
	void Start () {
        UserData.SettingsChanged += UserData_SettingsChanged;
	}

    private void UserData_SettingsChanged(object sender, System.EventArgs e)
    {
        if (Screen.orientation != UserData.Orientation)
        {
            Screen.orientation = UserData.Orientation;
        }
        // Autorotation is enabled in every direction only when AutoRotation is chosen. Any fixed
        // orientation disables all of them so the screen stays where it was set.
        if (UserData.Orientation != ScreenOrientation.AutoRotation)
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        } 
        else
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
		if (Screen.width != screenWidth || Screen.height != screenHeight || ManualUpdate)
		{
            // Wider than tall counts as the tablet (landscape) layout.
            bool isTabletView = ((float)Screen.width/Screen.height) > 1f;

            var scaleX = Screen.width / 600f;
			var scaleY = Screen.height / 960f;
			
            // Landscape uses the smaller ratio so the 600x960 layout fits, and portrait uses the
            // larger so it fills the screen. At 1080x1920 the ratios are 1.8 and 2.0, so portrait
            // takes 2.0. At 1920x1080 they are 3.2 and 1.125, so landscape takes 1.125.
            float scale = isTabletView ? scaleX < scaleY ? scaleX : scaleY : scaleX > scaleY ? scaleX : scaleY;

            foreach (Transform child in GameObject.Find("Canvas").transform)
			{
                if (child.name.StartsWith("Pause") || child.name.StartsWith("Main") || child.name.StartsWith("End"))
                {
                    var rt = child.GetComponent<RectTransform>();
                    rt.localScale = new Vector3(scale, scale, 1f);
                }
                else if (child.name.StartsWith("Command"))
				{
                    // Паутинка - нужно правильно скалировать т.к. у коммандной панели stretch
                    foreach (Transform commandChild in child)
                    {
                        if (commandChild.name == "PausePanel")
                        {
                            var rt = commandChild.GetComponent<RectTransform>();
                            rt.localScale = new Vector3(scale, scale, 1f);
                        }
                    }
				}
            }

			if (ManualUpdate)
			{
				ManualUpdate = false;
			}
			
			// Must run on every rescale so the field of view follows the orientation.
			ScreenRotated(isTabletView);

            if (isTabletView == false) {
                IEnumerable<Transform> items = FindObjectsOfType(typeof(Transform)).Select(t => (Transform) t).Where(t => t.parent != null && t.parent.name == "CommandPanel");
                foreach (var item in items)
                {
                    var rt = item.GetComponent<RectTransform>();
                    rt.localScale = new Vector3(scale, scale, 1f);
                    // Positions are divided by the previous scale before multiplying by the new
                    // one, so resizes do not compound. With a base position of 100, a scale of 2
                    // gives 200, and a later scale of 1.5 gives 200 / 2 * 1.5 = 150.
                    rt.anchoredPosition = new Vector3(
                        rt.anchoredPosition.x / positionScale * scale,
                        rt.anchoredPosition.y / positionScale * scale,
                        1f);
                }
                // Updated only in portrait, so after a landscape pass the next portrait pass still
                // divides by the last portrait scale.
                positionScale = scale;
            }

			// Stored last so the next frame rescales only when the size actually changes.
			screenWidth = Screen.width;
			screenHeight = Screen.height;
        }
	}

	public void ScreenRotated(bool isTabletView = false)
	{
		// Landscape uses a narrower field of view of 30, and portrait uses 45.
		if (isTabletView)
		{
			GameObject.Find("Main Camera").GetComponent<Camera>().fieldOfView = 30;
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<Camera>().fieldOfView = 45;
		}  
	}
}
