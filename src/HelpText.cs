/*
 * Shows one of three fixed strings (instructions, controls or credits) in a single UI Text. Start
 * fills the strings and shows the instructions, and each public button method then swaps the
 * displayed text.
 */
using UnityEngine.UI;
using UnityEngine;

public class HelpText : MonoBehaviour
{
    private string instructionsText;
    private string controlsText;
    private string creditsText;
    public Text helpText;

   
    void Start()
    {
        instructionsText = "Insert text here";
        controlsText = "Mouse and Left-Click";
        creditsText = "Engineering - Alex Reed, Jordan Park,\n Casey Lane, Morgan Hale\n UI - Taylor Quinn, Riley Stone\n Music/SFX - Jamie Cole\n Art - Unity Asset Store";

        // The button methods read the strings assigned above, so Start must run before any of them
        // is called.
        helpText.text = instructionsText;
    }

    public void InstructionsButton()
    {
        helpText.text = instructionsText;
    }

    public void ControlsButton()
    {
        helpText.text = controlsText;
    }

    public void CreditsButton()
    {
        helpText.text = creditsText;
    }
}
