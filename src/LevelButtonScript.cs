/*
 * Drives one level-select button, whose level number comes from its object name. The button starts
 * locked with its text and stars hidden. SetResult then unlocks it, wires its click to start that
 * level and colours its stars from the stored result. A result that arrives before Start has run
 * is held and applied in Update. Child objects are found by name prefix and cached on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelButtonScript : GeneralBehaviour {
    private int _Number;
    private GameObject _Lock;
    private GameObject[] _Text;
    private GameObject[] _Stars;

    private bool IsInitialized;
    private UserData.Result? result;

    private int Number
    {
        get
        {
            // Parsed once from the object name with "Level" removed, so a button named "Level12"
            // gets number 12. A value below 1 is treated as not parsed yet.
            if (_Number < 1)
            {
                var clearName = name.Replace("Level", string.Empty);
                _Number = Convert.ToInt32(clearName);
            }
            return _Number;
        }
    }

    private GameObject Lock
    {
        get
        {
            if (_Lock == null)
            {
                // The child named "Image" is treated as the lock overlay that SetResult hides.
                _Lock = transform.FindChild("Image").gameObject;
            }
            return _Lock;
        }
    }

    private GameObject[] Text
    {
        get
        {
            if (_Text == null)
            {
                var texts = new List<GameObject>();

                foreach (Transform child in transform)
                {
                    if (child.name.StartsWith("Text"))
                    {
                        texts.Add(child.gameObject);
                    }
                }
                _Text = texts.ToArray();
            }
            return _Text;
        }
    }

    private GameObject[] Stars
    {
        get
        {
            if (_Stars == null)
            {
                var stars = new List<GameObject>();

                foreach (Transform child in transform)
                {
                    if (child.name.StartsWith("Star"))
                    {
                        stars.Add(child.gameObject);
                    }
                }
                _Stars = stars.ToArray();
            }
            return _Stars;
        }
    }

    public override void Start()
    {
        // Every child with a Text component gets the level number and is hidden until SetResult
        // shows it.
        var clearName = name.Replace("Level", string.Empty);
        foreach (Transform child in transform)
        {
            var text = child.GetComponent<Text>();
            if (text != null)
            {
                text.text = clearName;
                child.gameObject.SetActive(false);
            }
            else if (child.name.StartsWith("Star"))
            {
                child.gameObject.SetActive(false);
            }
        }

        IsInitialized = true;
    }

    public override void Update()
    {
        // Applies a result that SetResult stored before Start ran, then clears it so it is applied
        // only once.
        if (result != null && IsInitialized)
        {
            SetResult(result.Value);
            result = null;
        }
    }

    public void SetResult(UserData.Result result)
    {
        if (!IsInitialized)
        {
            this.result = result;
            return;
        }
        // A result for a different level means buttons and results were paired out of order, so it
        // fails loudly.
        if (result.level != Number)
        {
            Debug.LogError(result.level + " != " + Number);
            throw new Exception();
        }
        Lock.SetActive(false);
       
        // Existing listeners are removed first, so calling SetResult again does not start the
        // level more than once per click.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() => {
            Level.NewGame(Number.ToString());
            Level.MainMenu.SetActive(false);
        });

        foreach (var item in Text)
        {
            item.SetActive(true);
        }

        // A level that is unlocked but not yet completed has result 0 and shows no stars. Indexing
        // 0 to 2 requires at least three children whose names start with "Star".
        if (result.result > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                Stars[i].SetActive(true);
                // With 2 stars, stars 1 and 2 turn white and star 3 turns grey.
                if (i + 1 <= result.stars)
                {
                    Stars[i].GetComponent<Image>().color = Color.white;
                }
                else
                {
                    Stars[i].GetComponent<Image>().color = Color.gray;
                }
            }
        }
    }
}
