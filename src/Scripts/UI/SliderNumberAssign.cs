/*
 * Each frame, shows the parent Slider's value rounded to two decimals, so 0.456 reads 0.46.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SliderNumberAssign : MonoBehaviour{

    void Update(){
        Slider s = transform.parent.GetComponent<Slider>();
        GetComponent<TextMeshProUGUI>().text = (Mathf.Round(s.value * 100) / 100).ToString();
    }
}
