/*
 * Single-list tip viewer. Start fills five tips and shows the first, and Update steps with F and
 * G. Each step writes the tip and a "Tip n of m" footer directly, with no prompts that depend on
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ToolTipsOLD : MonoBehaviour
{
    public TextMeshProUGUI tooltipBox;
    /// <summary>
    /// Public, but Start replaces it with its own five tips, so any list set in the inspector is
    /// discarded.
    /// </summary>
    public List<string> toolTips;
    private int currentTip = 0;

    void Start()
    {
        // The key prompts are written into the tip strings themselves, so the footer follows after
        // a single line break.
        toolTips = new List<string>() {
            "Welcome to tutorial tower!\n            \nIn the real game players will spawn somewhere like this which will encourage learning the mechanics in a sort of linear way before forcing them into the procedural world.\n\nPress 'F' to view the next tip.",

            "In front of the player you'll see a mirror. This mirror represents Ipso (that is the player/main character).\n            \nHence why it only reflects Ipso and tutorial tower.\n            \nThe goal here will be to teach the players this concept (that the mirror represents them).",

            "First you'll want to collect the 'Grabber' shape. It's the one rolling on the ground.\n            \nTo collect it just click it. You may have noticed how it was the only thing clicking would get a response from.\n\nPress 'F' to view the next tip (or 'G' to view the last tip).",

            "The idea is that the player will learn about 'grabber' shapes and how shapes can interact with the enviroment.\n            \nYou can now use the grabber shape to pick up the mirror reflecting Ipso (you the main character)\n            \nPress 'F' to view the next tip (or 'G' to view the last tip).",

            "Collecting the mirror means there's 2 shapes in your inventory.\n            \nThe 'Grabber' shape can now be combined with the 'Ipso Mirror' shape.\n            \nPress 'F' to view the next tip (or 'G' to view the last tip)."
        };

        // With currentTip at 0, the box shows the first tip and Tip 1 of 5.
        tooltipBox.text = toolTips[currentTip] + "\nTip " + (currentTip + 1).ToString() + " of " + this.toolTips.Count.ToString();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.F))
        {
            // Past the fifth tip the index goes to 5, fails the bound and returns to 4, leaving
            // the text unchanged.
            currentTip++;
            if (currentTip< toolTips.Count)
            {
                tooltipBox.text = toolTips[currentTip] + "\nTip " + (currentTip + 1).ToString() + " of " + this.toolTips.Count.ToString();
            }
            else
            {
                currentTip--;
            }
        }else if (Input.GetKeyUp(KeyCode.G))
        {
            // G on the first tip drops the index to -1 and is undone, so the text stays the same.
            currentTip--;
            if (currentTip > -1)
            {
                tooltipBox.text = toolTips[currentTip] + "\nTip " + (currentTip+1).ToString() + " of " + this.toolTips.Count.ToString();
            }
            else
            {
                currentTip++;
            }
        }
    }
}
