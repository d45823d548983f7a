/*
 * Refreshes one tank's displays every frame and handles pausing. For the player tank, Start hides
 * the tank's overhead world-space bars and picks the pause menu for the current game mode. Update
 * then fills the screen HUD from Initialization, Shooting and Inventory, and pauses on Escape. For
 * other tanks, Update turns the overhead health and armor display toward the main camera and
 * refreshes it while the tank is alive. PauseGame and ResumeGame flip tank.paused, the menu and
 * the cursor lock, so they rely on Start having assigned pauseMenu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Any value set in the Inspector is replaced in Start by the Initialization component on this
    /// same GameObject.
    /// </summary>
    public Initialization tank;
    /// <summary>
    /// Looked up by name under escapeMenu in Start, and only for the player tank in FiringRange or
    /// TowerOfTurrets mode. In any other case it stays unassigned.
    /// </summary>
    private GameObject pauseMenu;

    /// <summary>
    /// Undoes PauseGame: it hides the menu and locks and hides the cursor again for gameplay
    /// control.
    /// </summary>
    public void ResumeGame()
    {
        tank.paused = false;
        pauseMenu.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

    }
    
    /// <summary>
    /// Besides showing the menu and freeing the cursor, this leaves scope view, closes the
    /// inventory and sets Shooting.power to 0, dropping any charge built up before the pause.
    /// </summary>
    public void PauseGame()
    {
        tank.paused = true;
        tank.GetComponent<CameraControl>().ScopeOut();
        pauseMenu.gameObject.SetActive(true);
        GetComponent<Inventory>().CloseInventory();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        GetComponent<Shooting>().power = 0;
    }

    private void Awake()
    {
    }

    private void Start()
    {
        tank = GetComponent<Initialization>();
        // The player tank reads the screen HUD, so its own overhead displays are switched off.
        if (tank.isPlayer == true)
        {
            tank.healthDisplayBorder.SetActive(false);
            tank.healthDisplayBackground.SetActive(false);
            tank.healthDisplayBar.SetActive(false);
            tank.healthDisplayText.SetActive(false);
            tank.armorDisplayBorder.SetActive(false);
            tank.armorDisplayBackground.SetActive(false);
            tank.armorDisplayBar.SetActive(false);
            tank.armorDisplayText.SetActive(false);
            tank.usernameDisplay.SetActive(false);
            if (GameControl.gc.gameMode == GameControl.GameModes.FiringRange)
            {
                pauseMenu = tank.escapeMenu.transform.Find("Pause Menu (Firing Range)").gameObject;
            }
            else if (GameControl.gc.gameMode == GameControl.GameModes.TowerOfTurrets)
            {
                pauseMenu = tank.escapeMenu.transform.Find("Pause Menu (Tower Of Turrets)").gameObject;
            }
        }
    }

    private void Update()
    {
        if (tank.isPlayer == true)
        {
            tank.healthText.GetComponent<TextMeshProUGUI>().text = tank.healthCurrent + "/" + tank.healthMax;
            // The bar slides left as health drops: x = -284.5 + clamp(284.5 * ratio, 0, 284.5). At
            // 50/100 the bar sits at -142.25, at full health it sits at 0, and at zero health it
            // sits at -284.5.
            tank.healthBar.transform.localPosition = new Vector3(-284.5f + Mathf.Clamp((284.5f * ((float)tank.healthCurrent / tank.healthMax)), 0f, 284.5f), 0f, 0f);

            tank.armorText.GetComponent<TextMeshProUGUI>().text = tank.armor + " ~ " + Mathf.RoundToInt(tank.armorBlock * 100f) + "%";
            // The armor bar is hidden when either the armor amount or the block fraction is zero.
            if (tank.armor == 0 || tank.armorBlock == 0f)
            {
                tank.armorBar.GetComponent<Image>().enabled = false;
            }
            else
            {
                tank.armorBar.GetComponent<Image>().enabled = true;
            }

            tank.speedText.GetComponent<TextMeshProUGUI>().text = System.Math.Round(tank.velocity) + " / " + System.Math.Ceiling(tank.maxSpeed) + "tm";
            // At half of maxSpeed the bar's y is -190.5 and the limit marker's y is 190.5. Both
            // are clamped, so going over maxSpeed stops them at 0.
            tank.speedometerBar.transform.localPosition = new Vector3(0f, Mathf.Clamp(-381f + (381f * tank.velocity / tank.maxSpeed), -381f, 0f), 0f);
            tank.speedometerLimit.transform.localPosition = new Vector3(0f, Mathf.Clamp(381f + (-381f * tank.velocity / tank.maxSpeed), 0f, 381f), 0f);

            // These fills are only refreshed while not shooting, so during a shot the bars keep
            // their last power value.
            if (tank.isCurrentlyShooting == false)
            {
                tank.powerBar.GetComponent<Image>().fillAmount = tank.power;
                tank.aimPowerBar.GetComponent<Image>().fillAmount = tank.power;
            }

            // The weapon index from Shooting selects the entry in GameControl.gc.WeaponList and
            // the count in Inventory.WeaponCount.
            tank.weaponImage.GetComponent<Image>().sprite = GameControl.gc.WeaponList[GetComponent<Shooting>().weapon].GetComponent<WeaponBasic>().image;
            tank.weaponName.GetComponent<TextMeshProUGUI>().text = GameControl.gc.WeaponList[GetComponent<Shooting>().weapon].GetComponent<WeaponBasic>().weaponName;
            GameControl.ColorWeaponFrame(GetComponent<Shooting>().weapon, tank.weaponFrame.GetComponent<Image>());

            // A count of -1 or below shows a blank. A count of 0 still shows "x0".
            if(GetComponent<Inventory>().WeaponCount[GetComponent<Shooting>().weapon] > -1)
            {
                tank.weaponAmount.GetComponent<TextMeshProUGUI>().text = "x" + GetComponent<Inventory>().WeaponCount[GetComponent<Shooting>().weapon];
            }
            else
            {
                tank.weaponAmount.GetComponent<TextMeshProUGUI>().text = " ";
            }

            if (tank.reloadTime > 0)
            {
                // Fill is the fraction of the reload that has finished. For example, reloadTime
                // 0.5 with reloadSpeed 2 gives 0.75.
                float t = 1 - (tank.reloadTime / tank.reloadSpeed);
                tank.reloadBar.GetComponent<Image>().fillAmount = t;
                tank.aimReloadBar.GetComponent<Image>().fillAmount = t;
            }
            else
            {
                tank.reloadBar.GetComponent<Image>().fillAmount = 1f;
                tank.aimReloadBar.GetComponent<Image>().fillAmount = 1f;
            }

            if (tank.GetComponent<CameraControl>().isAiming == true)
            {
                // Each indicator's z angle is the camera's yaw minus a part's yaw. For the
                // destroyer turret, that part is the barrel rather than the turret object.
                if (tank.turret == GameControl.TurretParts.destroyer)
                {
                    tank.aimTurretDirection.transform.eulerAngles = new Vector3(0f, 0f, tank.phantomCamera.transform.eulerAngles.y - tank.barrelObject.transform.eulerAngles.y);
                }
                else
                {
                    tank.aimTurretDirection.transform.eulerAngles = new Vector3(0f, 0f, tank.phantomCamera.transform.eulerAngles.y - tank.turretObject.transform.eulerAngles.y);
                }
                tank.aimChasseDirection.transform.eulerAngles = new Vector3(0f, 0f, tank.phantomCamera.transform.eulerAngles.y - transform.root.eulerAngles.y);
                tank.aimForwardDirection.transform.rotation = tank.aimChasseDirection.transform.rotation;
            }

            // Escape only pauses here; nothing in Update resumes the game.
            if (Input.GetKeyDown(KeyCode.Escape) == true && tank.paused == false)
            {
                PauseGame();
            }

            //Tower Of Turrets
            if (tank.paused == true && GameControl.gc.gameMode == GameControl.GameModes.TowerOfTurrets)
            {
                // While paused in Tower of Turrets, the stats text is rebuilt every frame from the
                // current floor and the XP and sines earned.
                pauseMenu.transform.Find("Stats").GetComponent<TextMeshProUGUI>().text = "Floor: " + TowerOfTurretsControl.tot.floor + "\nXP: +" + GameControl.gc.GetComponent<SaveInfo>().xpEarned + "\nSines: +" + GameControl.gc.GetComponent<SaveInfo>().sinesEarned + "§";
            }
        }
        else
        {
            // The rotation is reset before LookAt so the overhead display always faces the main
            // camera.
            tank.displayParent.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            tank.displayParent.transform.LookAt(Camera.main.transform);
            if (tank.isDead == false)
            {
                tank.healthDisplayText.GetComponent<TextMeshPro>().text = tank.healthCurrent + "/" + tank.healthMax;
                // This bar moves the opposite way over a 5-unit width: x = 5 - clamp(5 * ratio, 0,
                // 5). At 40/100 it sits at 3, and at full health it sits at 0.
                tank.healthDisplayBar.transform.localPosition = new Vector3(5f - Mathf.Clamp((5f * ((float)tank.healthCurrent / tank.healthMax)), 0f, 5f), 0f, 0f);

                tank.armorDisplayText.GetComponent<TextMeshPro>().text = tank.armor + " ~ " + Mathf.RoundToInt(tank.armorBlock * 100f) + "%";
                if (tank.armor == 0 || tank.armorBlock == 0f)
                {
                    tank.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = false;
                }
                else 
                {
                    tank.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
        }
    }
}
