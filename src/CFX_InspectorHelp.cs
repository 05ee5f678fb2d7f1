/*
 * Holds a title, help text and message type, plus a Locked flag that a context menu command
 * clears.
 */
using System;
using UnityEngine;

public class CFX_InspectorHelp : MonoBehaviour
{
    public bool Locked = false;
    public String Title;
    public String HelpText;
    public int MsgType = 0;

    [ContextMenu("Unlock editing")]
    void Unlock()
    {
        Locked = false;
    }
}
