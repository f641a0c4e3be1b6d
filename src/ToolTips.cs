/*
 * Shows one tutorial tip at a time in a TextMeshPro box. Tips come from one of two fixed lists; F
 * steps forward and G steps back. setToolTips picks a list and resets to its first tip. setToolTip
 * writes the tip, a key prompt that matches its position and a "Tip n of m" footer. Update keeps
 * the index in range by taking a step and undoing it when it leaves the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ToolTips : MonoBehaviour
{
    public TextMeshProUGUI tooltipBox;
    /// <summary>
    /// Points at whichever list setToolTips chose; it stays unset until Start calls setToolTips.
    /// </summary>
    private List<string> toolTips;
    /// <summary>
    /// Zero-based index into toolTips; the player sees it as index plus one.
    /// </summary>
    private int currentTip = 0;

    /// <summary>
    /// Ten tips, shown first because Start selects index 0.
    /// </summary>
    List<string> toolTipsTower = new List<string>() {
            "Welcome to tutorial tower!\n            \nIn the real game players will spawn somewhere like this which will encourage learning the mechanics in a sort of linear way before forcing them into the procedural world.\n\nYou can move the mouse to look around the tower.",

            "In front of the player you'll see a mirror. This mirror represents Ipso (that is 'you' the player/main character).\n            \nHence why it only reflects Ipso (the green floating blobs) and tutorial tower.",

            "The goal here will be to teach the players this concept (that the mirror represents them).",

            "First you'll want to collect the 'Grabber' shape. It's the one rolling on the ground.\n            \nTo collect it just click it.You may have noticed how it was the only thing clicking would get a response from.",

            "The idea is that the player will learn about 'grabber' shapes and how shapes can interact with the enviroment and with the player character.\n            \nYou can now use the grabber shape to pick up the mirror reflecting Ipso (you, the player character) by clicking.",

            "You now have 2 shapes in your inventory.\nWhen you have more than one shape you can switch between the shapes in your inventory by scrolling.\n            \nWe plan to make the scrolling inventory a lot smoother and easier to use in future builds.",

            "Once you collect the mirror you'll realise that you can walk around.\n            \nWe're hoping to make it a bit more obvious in the real game that the mirror represents you.\n            \nHence why you need to collect it to move and why combining objects with it effects what you/Ipso can do.",

            "The 'Grabber' shape can now be combined with the 'Ipso Mirror' shape.\nTry combinining the two shapes, first press 'Q' while holding the first shape you wish to combine (held shapes are the ones spinning).",

            "This will make the focused spinning shape drop down to show it's ready to be combined with other shapes.\nCombining mode will be changed to be more obvious in a future build.",

            "Then, press the 'E' key while you have the second shape selected (so it's spinning) to combine the shapes.\nYou may have to exit combining mode if you used the mirror as the combining object.\n\nTo exit combining mode it's currently just the 'Q' key again.\n\nNow you should be able to pick up the plug on the ground!"
        };

    /// <summary>
    /// Twelve tips, selected only by a setToolTips(1) call.
    /// </summary>
    List<string> toolTipsGround = new List<string>() {
            "Jump through the hole to get to the world proper...\n\nIt looks a bit different from the room above doesn't it?\n\nTry exploring and picking up any shapes that stand out or look interesting\n\nHave fun!",

            "Controls:\n\nWASD/↑←↓→ - Move Ipso\nMouse Move - Look Around\nMouse Click - Use currently held shape with shape in world\nMouse Scroll - Switch held shape",

            "More Controls\nQ - Toggle combine mode\nE - Combine shapes (In Combine Mode) / Enter Placement Mode\nI - Toggle inventory (note currently inventory must be open to pick shapes up)",

            "Hints:\n\nCheck out the coloured shapes... what happens when you approach them?\n\nCan you pick them up? Can they be combined with anything?",

            "So you may have noticed that the colours shift when near the stripy coloured shapes.\n\nOnly stripy shapes (known as Specs) that share a quadrant (tile) with a mirror bring a colour back when approached.\n\nThis is because again the mirrors represent Ipso.",

            "Quadrants with all 3 specs (red,green and blue) fully regain colour as that's all 3 common digital colour values (RGB).\n\nYou can also combine one of each spec with Ipso's special mirror shape (like with the grabber) to gain colour vision.",

            "Sadly we ran out of time to implement the colour blindness friendly mode in time for this prototype.",

            "This mode shall use shaders instead of colour to demonstrate the change in vision (with transparent patterns taking up the screen except for the spec shapes).\nEach of the 3 specs will then remove a specific pattern from the screen when combined until Ipso's vision is cleared.",

            "Lastly the shapes admitting particles are currently known as Hives.\n\nThe particles change based on if a particular other shape is present in their quadrant.\nIn the eventual game we're thinking that these particles (known as shaps) might be a problem for Ipso when in a certain mode.",

            "In the real game we will have a proper interaction logging menu (like in the trailer).",

            "The logging menu is a core part of the game (as the game's goal is to discover shape interactions and use these to explore further and discover more interactions).\n\nSo players might finally work out what triggers the hive shaps to change and log that interaction.",

            "Feel free to explore the world and move shapes around to see how things change.\n\nYou might experience some bugs as this prototype was thrown together quite quickly to have a demonstration build.\n\nWe hope you still have fun and enjoy exploring!"
        };

    void Start()
    {
        setToolTips(0);
    }

    void Update()
    {
        // GetKeyUp fires once on release, so holding F advances a single tip.
        if (Input.GetKeyUp(KeyCode.F))
        {
            // Step, then check. On the last of ten tips, currentTip becomes 10, fails the bound
            // and is put back to 9, leaving the text unchanged.
            currentTip++;
            if (currentTip < toolTips.Count)
            {
                setToolTip();
            }
            else
            {
                currentTip--;
            }
        }
        else if (Input.GetKeyUp(KeyCode.G))
        {
            // Mirrors the forward case: from tip 0 the index drops to -1 and is restored, so G on
            // the first tip does nothing.
            currentTip--;
            if (currentTip > -1)
            {
                setToolTip();
            }
            else
            {
                currentTip++;
            }
        }
    }

    public void setToolTips(int index)
    {
        // Any index other than 0 or 1 keeps the current list but still goes back to its first tip.
        if (index == 0)
        {
            toolTips = toolTipsTower;
        }

        if (index == 1)
        {
            toolTips = toolTipsGround;
        }

        // The reset is needed because the lists differ in length. Index 11 left over from the
        // ground list would fall outside the ten-tip tower list.
        currentTip = 0;
        this.setToolTip();
    }

    private void setToolTip()
    {
        // The first tip is checked first, so a one-tip list shows only the F prompt even though
        // that tip is also the last.
        if (currentTip==0)
        {
            Debug.Log("Tooltip: " + this.toolTips.Count.ToString());
            tooltipBox.text = toolTips[currentTip] + "\n\nPress 'F' to view the next tip.";
        }
        else if (currentTip == (toolTips.Count - 1))
        {
            // Last tip: in the ground list, index 11 gets only the G prompt.
            tooltipBox.text = toolTips[currentTip] + "\n\nPress 'G' to view the previous tip.";
        }
        else if ((currentTip > 0) && (currentTip < (toolTips.Count - 1)))
        {
            tooltipBox.text = toolTips[currentTip] + "\n\nPress 'F' to view the next tip or 'G' to view the previous tip.";
        }
        else
        {
            // Out-of-range index: the box keeps its current text and no footer is added.
            return;
        }

        // The footer goes after the prompt; for index 11 of the ground list it reads Tip 12 of 12.
        this.tooltipBox.text += ("\nTip " + (currentTip + 1).ToString() + " of " + this.toolTips.Count.ToString());

    }
}
