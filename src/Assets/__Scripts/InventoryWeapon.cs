/*
 * Runs one weapon slot in an inventory grid: Start fills in the slot's name, sprite and frame
 * colour and attaches an InventoryInfoWeapon to the child "Button", while Update copies this
 * weapon's count from the root Inventory every frame. Hover and click write weaponNumber into the
 * root Inventory's selection fields. The attached InventoryInfoWeapon opens the "Weapon Info"
 * panel on a right press and closes it when the right button is released anywhere.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryWeapon : MonoBehaviour
{
    public int weaponNumber;

    public int weaponCount;
    [SerializeField] private TextMeshProUGUI weaponNameObject;
    public Sprite weaponImage;
    [SerializeField] private Image weaponImageObject;
    [SerializeField] private TextMeshProUGUI weaponCountObject;
    public string weaponName;
    public GameObject infoPopup;

    public void HoverOver()
    {
        transform.root.GetComponent<Inventory>().hoverSelection = weaponNumber;
    }

    public void ClickOn()
    {
        transform.root.GetComponent<Inventory>().clickSelection = weaponNumber;
    }

    void Start()
    {
        weaponNameObject.text = weaponName;
        weaponImageObject.sprite = weaponImage;
        infoPopup = transform.Find("Button").gameObject;
        infoPopup.AddComponent<InventoryInfoWeapon>();
        // weaponNumber is set straight after AddComponent; the new component's Start runs later,
        // before its first Update.
        infoPopup.GetComponent<InventoryInfoWeapon>().weaponNumber = weaponNumber;
        GameControl.ColorWeaponFrame(weaponNumber, transform.Find("Frame").GetComponent<Image>());
    }

    void Update()
    {
        weaponCount = transform.root.GetComponent<Inventory>().WeaponCount[weaponNumber];
        // A count of -1 hides the label; a count of 3 shows "x3".
        if (weaponCount != -1)
        {
            weaponCountObject.text = "x" + weaponCount;
        }
        else
        {
            weaponCountObject.text = "";
        }
    }
}

public class InventoryInfoWeapon : MonoBehaviour, IPointerDownHandler
{
    public int weaponNumber;
    public GameObject weaponInfo;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Debug.Log("Left Clicked");
            return;
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            Debug.Log("Right Clicked");
            weaponInfo.SetActive(true);
            weaponInfo.GetComponent<WeaponInfo>().UpdateWeapon(weaponNumber);
            return;
        }
    }

    public void Start()
    {
        // Five parent steps up from the button, so this depends on exact hierarchy depth.
        weaponInfo = transform.parent.parent.parent.parent.parent.Find("Weapon Info").gameObject;
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(1))
        {
            weaponInfo.SetActive(false);
        }
    }
}
