/*
 * Lets the player rebind seven control actions by clicking one of their buttons and then pressing
 * a key. ToggleButtons starts a selection by storing the clicked button and disabling the back
 * button and every other action button. While a selection is active, Update polls the keyboard
 * each frame, checks the held key and writes it into the GameControl.gc field matched by the
 * selected button's name. It then refreshes the key labels, ends the selection and calls
 * GameControl.ApplyControls, and Escape cancels without a change. selectedButton and buttonPressed
 * are the state shared between ToggleButtons and Update.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class UserControls : MonoBehaviour
{
    public bool mainMenu;
    public Transform forwardButton;
    public Transform backwardButton;
    public Transform leftButton;
    public Transform rightButton;
    public Transform inventoryButton;
    public Transform handBrakeButton;
    public Transform toggleFlashlightButton;
    public Button backButton;
    /// <summary>
    /// Null means no rebinding is in progress; while it is set, Update polls keys every frame.
    /// </summary>
    public Transform selectedButton = null;
    /// <summary>
    /// Keeps the last key found across frames, because Update only overwrites it when some key is
    /// held. A rejected key therefore stays here and is tested again each frame until ToggleButtons
    /// clears it.
    /// </summary>
    private KeyCode buttonPressed;
    
    // Button stuff
    public void ToggleButtons(Transform button)
    {
        // Disables all buttons to only test the var button functions with no other buttons on so no accidental button switching
        if (selectedButton == null && button != null)
        {
            selectedButton = button;
            backButton.interactable = false;
            DisableAllBut(button);
            Debug.Log("Selected button");
        }
        // Opposite of disabling
        else
        {
            // Reached on any call while a button is selected, whatever the argument, and also on a
            // null call with nothing selected, where it only re-enables the buttons.
            EnableAllButtons();
            backButton.interactable = true;
            selectedButton = null;
            buttonPressed = KeyCode.None;
            Debug.Log("Deselected button");
        }
    }

    // Disables all the buttons apart from the selected button
    private void DisableAllBut(Transform button)
    {
        // Buttons are matched by name rather than by reference, so any listed button whose name
        // equals the selected one's also stays enabled.
        if (button.name != forwardButton.name) forwardButton.GetComponent<Button>().interactable = false;
        if (button.name != backwardButton.name) backwardButton.GetComponent<Button>().interactable = false;
        if (button.name != leftButton.name) leftButton.GetComponent<Button>().interactable = false;
        if (button.name != rightButton.name) rightButton.GetComponent<Button>().interactable = false;
        if (button.name != inventoryButton.name) inventoryButton.GetComponent<Button>().interactable = false;
        if (button.name != handBrakeButton.name) handBrakeButton.GetComponent<Button>().interactable = false;
        if (button.name != toggleFlashlightButton.name) toggleFlashlightButton.GetComponent<Button>().interactable = false;
    }
    // Enables all the buttons after the selected button is finished
    private void EnableAllButtons()
    {
        forwardButton.GetComponent<Button>().interactable = true;
        backwardButton.GetComponent<Button>().interactable = true;
        leftButton.GetComponent<Button>().interactable = true;
        rightButton.GetComponent<Button>().interactable = true;
        inventoryButton.GetComponent<Button>().interactable = true;
        handBrakeButton.GetComponent<Button>().interactable = true;
        toggleFlashlightButton.GetComponent<Button>().interactable = true;
    }
    // Sets the text on the sub button to the current key
    private void UpdateButtonText()
    {
        // Labels show KeyCode enum names, for example "W" or "LeftShift".
        forwardButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.forward.ToString();
        backwardButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.backward.ToString();
        leftButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.left.ToString();
        rightButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.right.ToString();
        inventoryButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.inventory.ToString();
        handBrakeButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.handBrake.ToString();
        toggleFlashlightButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.toggleFlashlight.ToString();
    }
    private void Start()
    {
        // Outside the main menu the labels are only written after a successful rebind.
        if(mainMenu) // Main menu prepping
            UpdateButtonText();
    }
    private void Update()
    {
        // Finds the next keyboard key pressed down and adds it to the button
        if(selectedButton != null)
        {
            // Code finds the key pressed and reads and assigns it
            foreach (KeyCode code in System.Enum.GetValues(typeof(KeyCode)))
            {
                // GetKey reports held keys, and the loop stops at the first match in KeyCode
                // enumeration order, so when two keys are held the one declared earlier wins.
                if (Input.GetKey(code))
                {
                    buttonPressed = code;
                    break;
                }
            }

            // Instantly closes page if player presses escape
            if(buttonPressed == KeyCode.Escape)
            {
                // selectedButton is non-null here, so ToggleButtons takes its deselect branch,
                // restores the buttons and resets buttonPressed to None.
                ToggleButtons(selectedButton);
                return;
            }
            // Ensures button can only be assigned a valid key and that button isn't already assigned to something
            if (buttonPressed != KeyCode.None && buttonPressed != GameControl.gc.forward && buttonPressed != GameControl.gc.backward && 
                buttonPressed != GameControl.gc.left && buttonPressed != GameControl.gc.right && buttonPressed != GameControl.gc.inventory && 
                buttonPressed != GameControl.gc.handBrake && buttonPressed != GameControl.gc.toggleFlashlight && buttonPressed != KeyCode.Escape && 
                buttonPressed != KeyCode.Mouse0 && buttonPressed != KeyCode.Mouse1 && buttonPressed != KeyCode.Mouse3 && 
                buttonPressed != KeyCode.Mouse4 && buttonPressed != KeyCode.Mouse5 && buttonPressed != KeyCode.Mouse6)
            {
                // Assigns buttons to the new keys
                if (selectedButton.name == "Forward")
                    GameControl.gc.forward = buttonPressed; 
                else if(selectedButton.name == "Backward")
                    GameControl.gc.backward = buttonPressed; 
                else if (selectedButton.name == "Left")
                    GameControl.gc.left = buttonPressed;
                else if(selectedButton.name == "Right")
                    GameControl.gc.right = buttonPressed; 
                else if(selectedButton.name == "Inventory")
                    GameControl.gc.inventory = buttonPressed;
                else if(selectedButton.name == "Hand Brake")
                    GameControl.gc.handBrake = buttonPressed;
                else if(selectedButton.name == "Toggle Flashlight")
                    GameControl.gc.toggleFlashlight = buttonPressed;
                else
                    Debug.LogError("Failed to find button to assign " + buttonPressed + " to.");
                // Only reached when the key is not one of the seven current bindings, Escape or
                // the listed mouse buttons. Pressing the selected action's own current key
                // therefore leaves the selection waiting.
                UpdateButtonText();
                // Passing null still deselects, because selectedButton is set and the deselect
                // branch does not look at its argument.
                ToggleButtons(null);
                GameControl.ApplyControls();
                Debug.Log("Updated button to " + buttonPressed);
            }
        }
    }
}
