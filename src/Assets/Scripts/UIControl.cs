/*
 * Drives a main menu camera that glides between preset viewpoints, and links settings widgets to
 * PlayerPrefs, the audio mixer and the screen. It also starts game modes and returns to the menu
 * through the shared GameControl.gc object. SetMenuPosition stores a target and per-second speeds,
 * and Update then steps the camera each frame until it reaches the target. Start fills the
 * resolution list and restores saved settings only in the "Main Menu" scene, so SetResolution
 * relies on that setup having run. MainMenu adds the XP and sines earned in a run to the saved
 * totals before the menu reloads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Audio;
using System.Linq;

public class UIControl : MonoBehaviour
{
    /// <summary>
    /// The order of these names must match the order of cameraPositions, because a value's integer
    /// is used as the list index.
    /// </summary>
    public enum MenuPosition { mainMenu, singleplayer, firingRange, towerOfTurrets, multiplayer, settings, inventory, loadout, weapons, exiting, moving };

    public List<Transform> cameraPositions = new List<Transform>();
    public float distanceDif;
    public float rotationDif;
    public MenuPosition targetMenuPosition;
    public MenuPosition menuPosition;
    public AudioMixer audioMixer;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown graphicsDropdown;
    public Slider volumeSlider;
    public Slider sensitivitySlider;
    public Slider sensitivityScopedSlider;
    public Slider fovSlider;
    public Slider difficultySlider;
    public TextMeshProUGUI volumeNumber;
    public TextMeshProUGUI sensitivityNumber;
    public TextMeshProUGUI sensitivityScopedNumber;
    public TextMeshProUGUI fovNumber;
    public TextMeshProUGUI difficultyNumber;
    public GameObject weaponTree;
    public GameObject treeParent;
    /// <summary>
    /// Set only in Start in the "Main Menu" scene, and SetResolution indexes into it.
    /// </summary>
    Resolution[] resolutions;

    // Start is called before the first frame update
    void Start()
    {
        // Setup runs only in the "Main Menu" scene, because the widgets and tree parent are used
        // only there.
        if(SceneManager.GetActiveScene().name == "Main Menu")
        {
            resolutions = Screen.resolutions;

            resolutionDropdown.ClearOptions();

            List<string> options = new List<string>();
            // Stays 0 if no listed resolution equals the current one, so the first entry is then
            // shown as selected.
            int currentResolutionIndex = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                string option = resolutions[i].width + " x " + resolutions[i].height;
                options.Add(option);

                if (resolutions[i].Equals(Screen.currentResolution))
                {
                    currentResolutionIndex = i;
                }
            }

            resolutionDropdown.AddOptions(options);
            resolutionDropdown.value = currentResolutionIndex;
            resolutionDropdown.RefreshShownValue();

            volumeSlider.value = PlayerPrefs.GetFloat("volume");
            graphicsDropdown.value = PlayerPrefs.GetInt("QualityLevel");
            // The scoped, normal and FOV sliders are reached as the parents of their number
            // labels, not through the slider fields.
            sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivityScoped");
            sensitivityNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivity");
            fovNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("fov");

            // Creates one tree per entry in treeXP, numbered from 1 and spaced 145 units apart
            // from x = -110; for example, three trees sit at -110, 35 and 180.
            for (int i = 1; i <= GameControl.gc.GetComponent<SaveInfo>().treeXP.ToArray().Length; i++)
            {
                GameObject tree = Instantiate(weaponTree, treeParent.transform);
                tree.transform.localPosition = new Vector3(-110 + 145 * (i - 1), 37, 0);
                tree.GetComponent<WeaponTree>().tree = i;
            }

            // Called here to fill in the difficulty label and push the slider's starting value
            // into GameControl.
            SetDifficulty();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(menuPosition != targetMenuPosition)
        {
            // Unity's == on Vector3 and Quaternion compares approximately, so the camera snaps to
            // the arrived state once it is close enough.
            if(transform.position == cameraPositions[(int)targetMenuPosition].position && transform.rotation == cameraPositions[(int)targetMenuPosition].rotation)
            {
                menuPosition = targetMenuPosition;
                return;
            }
            // distanceDif and rotationDif hold the whole gap measured in SetMenuPosition, so both
            // moves take about one second and finish together.
            transform.position = Vector3.MoveTowards(transform.position, cameraPositions[(int)targetMenuPosition].position, distanceDif * Time.deltaTime);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, cameraPositions[(int)targetMenuPosition].rotation, rotationDif * Time.deltaTime);
        }
    }

    public void SetMenuPosition(string menuPos)
    {
        try
        {
            // Setting moving makes Update see a mismatch even when the target equals the previous
            // position. If parsing or indexing throws, the old target is kept and Update settles
            // back onto it.
            menuPosition = MenuPosition.moving;
            targetMenuPosition = (MenuPosition)Enum.Parse(typeof(MenuPosition), menuPos);
            // Records the full distance and angle as per-second speeds, so the move takes about
            // one second whatever the distance.
            distanceDif = Vector3.Distance(transform.position, cameraPositions[(int)targetMenuPosition].position);
            rotationDif = Quaternion.Angle(transform.rotation, cameraPositions[(int)targetMenuPosition].rotation);
        }
        catch (Exception)
        {
        }
    }

    public void FiringRange()
    {
        // LoadScene finishes on a later frame, so the mode and rules set below are already in
        // place when the new scene starts.
        SceneManager.LoadScene("Firing Range");
        GameControl.gc.gameMode = GameControl.GameModes.FiringRange;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        GameControl.gc.UpdateRules();
    }

    public void TowerOfTurrets()
    {
        SceneManager.LoadScene("Tower Of Turrets");
        GameControl.gc.gameMode = GameControl.GameModes.TowerOfTurrets;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        GameControl.gc.UpdateRules();
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void MainMenu()
    {
        GameControl.gc.gameMode = GameControl.GameModes.MainMenu;
        // Clears the per-run registries before the menu scene loads.
        GameControl.gc.tankList = new List<Initialization>();
        GameControl.gc.turretList = new List<Initialization>();

        GameControl.gc.healthDispenserList = new List<DispenserHandler>();
        GameControl.gc.supplyCrateList = new List<CrateHandler>();

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Debug.Log("Before: " + GameControl.gc.GetComponent<SaveInfo>().xpEarned + " | " + GameControl.gc.GetComponent<SaveInfo>().sinesEarned);
        // Earned amounts are added to the totals before they are zeroed, and then saved; for
        // example, 40 earned XP with 100 total leaves 140 total and 0 earned.
        GameControl.gc.GetComponent<SaveInfo>().totalXP += GameControl.gc.GetComponent<SaveInfo>().xpEarned;
        GameControl.gc.GetComponent<SaveInfo>().xpEarned = 0;
        GameControl.gc.GetComponent<SaveInfo>().sines += GameControl.gc.GetComponent<SaveInfo>().sinesEarned;
        GameControl.gc.GetComponent<SaveInfo>().sinesEarned = 0;
        GameControl.gc.GetComponent<SaveInfo>().SaveStats();
        Debug.Log("After: " + GameControl.gc.GetComponent<SaveInfo>().xpEarned + " | " + GameControl.gc.GetComponent<SaveInfo>().sinesEarned);
        SceneManager.LoadScene("Main Menu");
    }

    public void SetDifficulty()
    {
        float modifier = difficultySlider.value;
        string color = "";

        // The bands are [<0.5, 0.5–1.5, 1.5–2.5, 2.5–3.5, ≥3.5], and each picks a rich-text color
        // tag.
        if(modifier < 0.5f)
        {
            color = "<color=#99FFA4>";
        }
        else if(modifier >= 0.5f && modifier < 1.5f)
        {
            color = "<color=#FFF08A>";
        }
        else if(modifier >= 1.5f && modifier < 2.5f)
        {
            color = "<color=#FF908A>";
        }
        else if(modifier >= 2.5f && modifier < 3.5f)
        {
            color = "<color=#DD3229>";
        }
        else
        {
            color = "<color=#600500>";
        }
        // Shows the modifier as a percentage with two decimals; for example, 1.2345 becomes 12345
        // / 100, which gives "123.45%".
        difficultyNumber.text = "Difficulty: "+ color + (Mathf.Round(modifier * 10000)/100) + "%</color>";
        // Uses <= where the color bands use <, so 0.5 takes the second color and still gets the
        // low rewards note.
        if(modifier <= 0.5f)
        {
            difficultyNumber.text += " (low rewards)";
        }
        if (modifier >= 2.5f && modifier < 3.5f)
        {
            difficultyNumber.text += " (high difficulty)";
        }
        if (modifier >= 3.5f)
        {
            difficultyNumber.text += " (<color=#600500>death wish</color>)";
        }
        GameControl.gc.difficultyModifier = modifier;
    }

    public void SetVolume()
    {
        PlayerPrefs.SetFloat("volume", volumeSlider.value);
        volumeNumber.SetText(Mathf.Round(volumeSlider.value * 100) + "%");
        // Turns the linear slider into decibels for the mixer; for example, 1 gives 0 dB and 0.5
        // gives about -6 dB.
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(volumeSlider.value) * 20);
    }

    public void SetQuality()
    {
        int qualityLevel = graphicsDropdown.value;
        QualitySettings.SetQualityLevel(qualityLevel);
        PlayerPrefs.SetInt("QualityLevel", qualityLevel);
    }

    public void SetResolution()
    {
        int pos = resolutionDropdown.value;
        Resolution resolution = resolutions[pos];
        Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.FullScreenWindow);
        // Saves the list index, not the width and height.
        PlayerPrefs.SetInt("ResolutionLevel", pos);
    }

    public void SetSensitivity(Slider sensitivity)
    {
        // Stores the value rounded to two decimals; for example, 1.234 becomes 1.23.
        PlayerPrefs.SetFloat("sensitivity", (float)Math.Round(sensitivity.value, 2));
        sensitivityNumber.SetText(PlayerPrefs.GetFloat("sensitivity").ToString());
        sensitivityScopedNumber.SetText(PlayerPrefs.GetFloat("sensitivityScoped") + " / " + PlayerPrefs.GetFloat("sensitivity"));
        // Caps the scoped slider at the normal sensitivity and lowers its value if it is now above
        // that; for example, a scoped 2.0 drops to 1.23.
        sensitivityScopedNumber.transform.parent.GetComponent<Slider>().maxValue = PlayerPrefs.GetFloat("sensitivity");
        if (sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value > PlayerPrefs.GetFloat("sensitivity"))
        {
            sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivity");
        }
    }

    public void SetSensitivityScoped(Slider sensitivityScoped)
    {
        PlayerPrefs.SetFloat("sensitivityScoped", (float)Math.Round(sensitivityScoped.value, 2));
        sensitivityScopedNumber.SetText(PlayerPrefs.GetFloat("sensitivityScoped") + " / " + PlayerPrefs.GetFloat("sensitivity"));
    }

    public void SetFOV(Slider fov)
    {
        PlayerPrefs.SetFloat("fov", fov.value);
        fovNumber.SetText(Mathf.Round(PlayerPrefs.GetFloat("fov")) + "°");
    }

    public void PressAndClick()
    {
        PlayerPrefs.SetString("Inventory Preference", "Press and Click");
    }

    public void HoldAndRelease()
    {
        PlayerPrefs.SetString("Inventory Preference", "Hold and Release");
    }
}
