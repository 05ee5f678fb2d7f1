/*
 * Turns on manual scaling for the main camera at start and, shortly after each enable, refreshes
 * the cube's remaining-help label.
 */
using UnityEngine;

public class CommandPanelScript : GeneralBehaviour
{
    public override void Start()
    {
        var go = GameObject.Find("Main Camera");
        go.GetComponent<ScaleBehaviour>().ManualUpdate = true;
    }

    public override void Update()
    {
    }

    private void OnEnable()
    {
        SetTimeoutAction(0.01f, () => Level.Cube.ShowHelpsLeftCount());
    }
}
