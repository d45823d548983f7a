/*
 * Drives a player tank's view and aim each frame from the mouse. Mouse movement accumulates into
 * mouseRotation, which is clamped with ClampAngle and applied to a phantom camera; a phantom
 * target eases toward that rotation at the turret rate, is clamped again, and its angles are
 * copied to the turret and barrel, or to the barrel alone on a destroyer. Right-click toggles a
 * scope through ScopeIn and ScopeOut, which swap cameras and HUD sets, and the scroll wheel zooms
 * while scoped. The third-person camera is pulled in when a raycast toward it hits the Tank layer.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public bool isAiming = false;
    /// <summary>
    /// Counts scroll zoom steps and scales sensitivity; ScopeOut does not reset it, so ScopeIn
    /// reapplies the last level's sensitivity.
    /// </summary>
    public int zoomLevel = 1;
    /// <summary>
    /// x is yaw, wrapped to 0-360; y is pitch, kept by ClampAngle within 90 degrees either side of
    /// level.
    /// </summary>
    public Vector3 mouseRotation = new Vector3(0f, 0f, 0f);
    Vector3 targetRotationClamped;
    Initialization tank;
    RaycastHit aimInfo;
    Vector3 oldTurretRot;
    Vector3 oldBarrelRot;
    public float targetCameraDistance;
    Vector3 initialCameraPos;
    RaycastHit cameraInfo;
    Transform cameraTP;
    void Start()
    {
        tank = GetComponent<Initialization>();
        if (tank.isPlayer == true)
        {
            // Default third-person offset whose depth comes from the saved fov; for example fov 60
            // gives z = 5.4 - 13.4 = -8.
            initialCameraPos = new Vector3(0f, 2.6f, 0.09f * PlayerPrefs.GetFloat("fov") - 13.4f);
            // Measured from the camera's starting placement; Update compares raycast hits against
            // it.
            targetCameraDistance = Vector3.Distance(tank.cameraThirdPerson.transform.position, transform.position);
        }
        else
        {
            // AI tanks hide both HUD sets, and their Update does nothing.
            SetAimHUD(false);
            SetGeneralHUD(false);
        }
    }

    public void SetAimHUD(bool isActive)
    {
        tank.aimCornerTL.SetActive(isActive);
        tank.aimCornerTR.SetActive(isActive);
        tank.aimCornerBL.SetActive(isActive);
        tank.aimCornerBR.SetActive(isActive);

        tank.aimWallT.SetActive(isActive);
        tank.aimWallB.SetActive(isActive);
        tank.aimWallL.SetActive(isActive);
        tank.aimWallR.SetActive(isActive);

        tank.aimGuidelineL.SetActive(isActive);
        tank.aimGuidelineR.SetActive(isActive);

        tank.aimPowerHUD.SetActive(isActive);
        tank.aimPowerBar.SetActive(isActive);

        tank.aimReloadHUD.SetActive(isActive);
        tank.aimReloadBar.SetActive(isActive);

        tank.aimDot.SetActive(isActive);

        tank.aimTankParent.SetActive(isActive);
    }

    public void SetGeneralHUD(bool isActive)
    {
        // Re-fetches the component, so unlike SetAimHUD this does not rely on Start having run.
        tank = GetComponent<Initialization>();
        tank.healthHUD.SetActive(isActive);
        tank.healthBar.SetActive(isActive);
        tank.healthText.SetActive(isActive);

        tank.armorHUD.SetActive(isActive);
        tank.armorBar.SetActive(isActive);
        tank.armorText.SetActive(isActive);

        tank.powerHUD.SetActive(isActive);
        tank.powerBar.SetActive(isActive);

        tank.weaponName.SetActive(isActive);
        tank.weaponImage.SetActive(isActive);


        tank.speedHUD.SetActive(isActive);
        tank.speedText.SetActive(isActive);

        tank.speedometerHUD.SetActive(isActive);
        tank.speedometerBar.SetActive(isActive);
        tank.speedometerLimit.SetActive(isActive);


        tank.reloadHUD.SetActive(isActive);
        tank.reloadBar.SetActive(isActive);

    }

    public void ScopeIn()
    {
        SetAimHUD(true);
        SetGeneralHUD(false);
        isAiming = true;
        tank.cameraThirdPerson.SetActive(false);
        tank.cameraAim.SetActive(true);
        // Linear blend toward scoped sensitivity, 20% per zoom level: with sensitivity 2, scoped 1
        // and zoomLevel 1 this gives 1.8, and at zoomLevel 5 it equals the scoped value.
        tank.sensitivityCurrent = tank.sensitivity - ((tank.sensitivity - tank.sensitivityScoped) * (0.2f * zoomLevel));
    }

    public void ScopeOut()
    {
        SetAimHUD(false);
        SetGeneralHUD(true);
        isAiming = false;
        tank.cameraThirdPerson.SetActive(true);
        tank.cameraAim.SetActive(false);
        tank.sensitivityCurrent = tank.sensitivity;
    }

    public float ClampAngle(float angle, float maxAngle, float minAngle)
    {
        // All three angles are wrapped to 0-360, and halfway is the midpoint of the two limits,
        // dividing the circle into a side near maxAngle and a side near minAngle.
        angle = Mathf.Repeat(angle, 360f);
        maxAngle = Mathf.Repeat(maxAngle, 360f);
        minAngle = Mathf.Repeat(minAngle, 360f);

        float halfway = Mathf.Repeat((Mathf.Abs(maxAngle) + Mathf.Abs(minAngle)) / 2f, 360f);

        if (maxAngle == 360)
        {
            maxAngle += 1;
        }

        if (minAngle == 360)
        {
            minAngle += 1;
        }

        // Here angles past the midpoint are raised to at least maxAngle and the rest lowered to at
        // most minAngle; with limits 270 and 90 (midpoint 180), 300 stays, 200 becomes 270, 30
        // stays and 120 becomes 90.
        if (maxAngle >= halfway)
        {
            if (angle > halfway)
            {
                return Mathf.Max(angle, maxAngle);
            }
            else
            {
                return Mathf.Min(angle, minAngle);
            }
        }
        else
        {
            if (angle < halfway)
            {
                return Mathf.Max(angle, maxAngle);
            }
            else
            {
                return Mathf.Min(angle, minAngle);
            }
        }
    }

    void Update()
    {
        if (tank.isPlayer == true)
        {
            if (tank.paused == false && tank.inventoryOpen == false)
            {
                // Mouse input accumulates only while unpaused with the inventory closed.
                mouseRotation += new Vector3(Input.GetAxis("Mouse X") * tank.sensitivityCurrent, Input.GetAxis("Mouse Y") * tank.sensitivityCurrent);
                mouseRotation = new Vector3(Mathf.Repeat(mouseRotation.x, 360f), ClampAngle(mouseRotation.y, 270f, 90f));
            }

            if (isAiming == true)
            {
                if (tank.turret == GameControl.TurretParts.destroyer)
                {
                    // The limits subtract the hull's yaw because mouseRotation.x is applied
                    // negated as yaw, so the aim stays within horizontalClamp of the hull's
                    // heading.
                    mouseRotation.x = ClampAngle(mouseRotation.x, -(tank.horizontalClamp) - transform.eulerAngles.y, tank.horizontalClamp - transform.eulerAngles.y);
                    mouseRotation.y = ClampAngle(mouseRotation.y, tank.verticalClampTopNoTurret + transform.eulerAngles.x, tank.verticalClampBottomNoTurret + transform.eulerAngles.x);
                }
                else
                {
                    mouseRotation.y = ClampAngle(mouseRotation.y, tank.verticalClampTopTurret, tank.verticalClampBottomTurret);
                }


            }

            // Casts up to 6 units from the tank toward the third-person camera, against the Tank
            // layer only.
            if (Physics.Raycast(transform.position, (tank.cameraThirdPerson.transform.position - transform.position).normalized, out cameraInfo, 6f, 1 << LayerMask.NameToLayer("Tank")))
            {
                Debug.DrawRay(transform.position, (tank.cameraThirdPerson.transform.position - transform.position).normalized * 6f, Color.red, Time.deltaTime);
                // A hit between 2 units and targetCameraDistance puts the camera 0.5 units from
                // the hit point toward the tank; a farther hit or no hit restores the default
                // offset, and a hit within 2 units leaves the camera where it is.
                if (Vector3.Distance(transform.position, cameraInfo.point) < targetCameraDistance && Vector3.Distance(transform.position, cameraInfo.point) > 2f)
                {
                    tank.cameraThirdPerson.transform.position = Vector3.MoveTowards(cameraInfo.point, transform.position, 0.5f);
                }
                else if (cameraInfo.distance > targetCameraDistance)
                {
                    tank.cameraThirdPerson.transform.localPosition = initialCameraPos;
                }
            }
            else
            {
                tank.cameraThirdPerson.transform.localPosition = initialCameraPos;
            }

            // The phantom camera takes the mouse rotation at once; the turret follows only through
            // phantomTarget below.
            tank.phantomCamera.transform.rotation = Quaternion.Euler(mouseRotation.y, -mouseRotation.x, 0);
            Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * 1000f, Color.red, Time.deltaTime);
            Debug.DrawRay(tank.phantomTarget.transform.position, tank.phantomTarget.transform.forward * 1000f, Color.red, Time.deltaTime);

            //Stick to FOV
            tank.phantomTarget.transform.localRotation = Quaternion.RotateTowards(tank.phantomTarget.transform.localRotation, tank.phantomCamera.transform.localRotation, tank.turretRotationRate * Time.deltaTime);

            // phantomTarget has just turned at most turretRotationRate degrees per second toward
            // the phantom camera, e.g. 0.6 degrees in a 0.02 s frame at rate 30; here it is
            // clamped, in yaw too only without a turret.
            if (tank.turret == GameControl.TurretParts.destroyer)
            {
                tank.phantomTarget.transform.localRotation = Quaternion.Euler(ClampAngle(tank.phantomTarget.transform.localEulerAngles.x, tank.verticalClampTopNoTurret, tank.verticalClampBottomNoTurret),
                ClampAngle(tank.phantomTarget.transform.localEulerAngles.y, -(tank.horizontalClamp), tank.horizontalClamp), tank.phantomTarget.transform.localEulerAngles.z);
            }
            else
            {
                tank.phantomTarget.transform.localRotation = Quaternion.Euler(ClampAngle(tank.phantomTarget.transform.localEulerAngles.x, tank.verticalClampTopTurret, tank.verticalClampBottomTurret), tank.phantomTarget.transform.localEulerAngles.y, tank.phantomTarget.transform.localEulerAngles.z);
            }

            //Rotate Turret
            if (tank.isDead == false)
            {
                // Without a turret the barrel carries both pitch and yaw; otherwise the turret
                // takes yaw and the barrel takes pitch.
                if (tank.turret == GameControl.TurretParts.destroyer)
                {
                    tank.barrelObject.transform.localRotation = Quaternion.Euler(tank.phantomTarget.transform.localEulerAngles.x, tank.phantomTarget.transform.localEulerAngles.y, 0);
                }
                else
                {
                    tank.turretObject.transform.localRotation = Quaternion.Euler(0, tank.phantomTarget.transform.localEulerAngles.y, 0);

                    tank.barrelObject.transform.localRotation = Quaternion.Euler(tank.phantomTarget.transform.localEulerAngles.x, 0, 0);
                }
            }

            if (tank.isDead == false && tank.paused == false && tank.inventoryOpen == false)
            {
                if (Input.GetMouseButtonDown(1) && isAiming == false)
                {
                    ScopeIn();
                }
                else if (Input.GetMouseButtonDown(1) && isAiming == true)
                {
                    ScopeOut();
                }


                //Zoom Out
                if (Input.mouseScrollDelta.y < 0 && tank.cameraAim.GetComponent<Camera>().fieldOfView < (tank.fov) && isAiming == true)
                {
                    // Each zoom step is tank.fov / 6 degrees (15 at fov 90); zooming out is
                    // allowed only below tank.fov and zooming in only above tank.fov / 6.
                    tank.cameraAim.GetComponent<Camera>().fieldOfView += 15f * (tank.fov / 90f);
                    zoomLevel--;
                    tank.sensitivityCurrent = tank.sensitivity - ((tank.sensitivity - tank.sensitivityScoped) * (0.2f * zoomLevel));
                    tank.audioController.PlaySound("zoom_out", true);
                }//Zoom In
                else if (Input.mouseScrollDelta.y > 0 && tank.cameraAim.GetComponent<Camera>().fieldOfView > (tank.fov / 6f) && isAiming == true)
                {
                    tank.cameraAim.GetComponent<Camera>().fieldOfView -= 15f * (tank.fov / 90f);
                    zoomLevel++;
                    tank.sensitivityCurrent = tank.sensitivity - ((tank.sensitivity - tank.sensitivityScoped) * (0.2f * zoomLevel));
                    tank.audioController.PlaySound("zoom_in", true);
                }
            }
            else
            {
                // While dead, paused or in the inventory this runs every frame, forcing the
                // third-person camera and general HUD back on.
                ScopeOut();
            }
        }
    }
}
