/*
 * Builds a fixed sequence of four dialog entries and passes them to the assigned DialogManager
 * each time Trigger is called.
 */
using Doublsb.Dialog;
using System.Collections.Generic;
using UnityEngine;

public class TestMessage : MonoBehaviour
{
    public DialogManager DialogManager;
    public void Trigger()
    {
        var dialogTexts = new List<DialogData>();
        // Slash-delimited commands inside each text set timing, color, sound and closing; every
        // entry ends with a wait before close.
        dialogTexts.Add(new DialogData("/wait:0.5/Welcome to /color:yellow/GENOMZA INDUSTRIES/color:white/... Grant!/wait:3.0//close/", "Asia"));
        dialogTexts.Add(new DialogData("Something is wrong... I thought there will be guards here./sound:bejbiGirl//wait:3.0//close/", "Asia"));
        dialogTexts.Add(new DialogData("Let's infiltrate the facility and check underground passages..../wait:3.0//close/", "Asia"));
        dialogTexts.Add(new DialogData("Secure /color:yellow/DR. WYSK/color:white/ and intercept him swiftly./wait:3.0//close/", "Asia"));
        DialogManager.Show(dialogTexts, 23);
    }
}
