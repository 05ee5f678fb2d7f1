/*
 * Shows a number that counts up from zero to a value given to SetValue over about one second. The
 * number is written either as a plain integer or as a time string, between a fixed prefix and
 * postfix.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;
using UnityEngine.Events;
using UnityEngine.UI;

public class TextValue : GeneralBehaviour {
    private float value;
    public String prefix = String.Empty;
    public String postfix = String.Empty;
    private float current;
    private Text _Text;
    public Text Text { get {
        if (_Text == null)
            _Text = GetComponent<Text>();
        return _Text;
     } }

    public bool IsTimeFormat;

    public void SetValue(float value)
    {
        this.value = value;
        // Restarts the count at zero; Update then climbs toward the new value.
        this.current = 0;
        if (!IsTimeFormat)
        {
            SetText("0");
        }
        else
        {
            SetText("00:00");
        }
    }

    public void SetText(string txt)
    {
        Text.text = prefix + txt + postfix;

        // Copies the composed text to every Text component in the children, which in Unity
        // includes the one on this object.
        foreach (var item in GetComponentsInChildren<Text>())
        {
            item.text = Text.text;
        }
    }

    public override void Start() 
    {
        
    }

    public override void Update() 
    {
        if (this.value != this.current)
        {
            // The step is proportional to the target, so the count reaches it in roughly one
            // second whatever its size; e.g. a target of 120 at 60 frames per second rises by 2 a
            // frame.
            this.current += this.value * Time.deltaTime;
            // Overshoot on the last frame is clamped to the target.
            if (current > value )
                current = value;

            if (!IsTimeFormat)
            {
                SetText(Mathf.CeilToInt(current).ToString());
            }
            else
            {
                // Rounded up to whole seconds before formatting.
                var ts = TimeSpan.FromSeconds(Mathf.CeilToInt(current));
                SetText(ts.ToTimeString());
            }
        }
    }
}
