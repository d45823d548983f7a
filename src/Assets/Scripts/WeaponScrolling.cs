/*
 * Scrolls the weapon tree row sideways while an arrow button is held, or faster with the mouse
 * wheel, and keeps the row inside limits sized by the number of trees. ScrollLeft and ScrollRight
 * set flags, StopScrolling clears them, and Update turns the flags into movement each frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponScrolling : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject treeParent;
    bool scrollingLeft;
    bool scrollingRight;
    float scrollAmount;
    float scrolled;
    float scrollLimit;

    // Start is called before the first frame update
    void Start()
    {
        // Speed is 36 units per second per tree, and the limit is 120 per tree; for example, 5
        // trees give 180 units/s and a limit of 600.
        scrollAmount = GameControl.gc.GetComponent<SaveInfo>().treeXP.ToArray().Length * 36;
        scrollLimit = GameControl.gc.GetComponent<SaveInfo>().treeXP.ToArray().Length * 120;
    }

    public void ScrollLeft()
    {
        scrollingLeft = true;
    }

    public void ScrollRight()
    {
        scrollingRight = true;
    }

    public void StopScrolling()
    {
        scrollingLeft = false;
        scrollingRight = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Left takes priority when both flags are set, and scrolling left moves the row toward +x.
        if(scrollingLeft)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x + scrollAmount * Time.deltaTime, 0, 0);
        }
        else if(scrollingRight)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x - scrollAmount * Time.deltaTime, 0, 0);
        }

        // The wheel moves the row at four times the button speed, and scrolling the wheel down
        // moves it toward +x.
        if(Input.mouseScrollDelta.y < 0)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x + scrollAmount * 4 * Time.deltaTime, 0, 0);
        }
        else if (Input.mouseScrollDelta.y > 0)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x - scrollAmount * 4 * Time.deltaTime, 0, 0);
        }
        // Clamps the local x to [-scrollLimit, 0] and zeroes the local y and z after each move.
        treeParent.transform.localPosition = new Vector3(Mathf.Clamp(treeParent.transform.localPosition.x, -scrollLimit, 0), 0, 0);
    }
}
