/*
 * Times buffs and debuffs by starting one coroutine per call, so several effects can overlap. Each
 * coroutine logs when it is applied and again after duration seconds, which WaitForSeconds
 * measures in scaled game time. The serialized fields let an effect be fired from the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModifierHandler : MonoBehaviour
{
    // Debuff related
    [SerializeField] GameControl.Debuffs debuff;
    [SerializeField] float debuffStrength;
    [SerializeField] float debuffDuration;
    [SerializeField] bool applyDebuff;

    // Buff related
    [Space(5)]
    [SerializeField] GameControl.Buffs buff;
    [SerializeField] float buffStrength;
    [SerializeField] float buffDuration;
    [SerializeField] bool applyBuff;

    public void ApplyDebuff(GameControl.Debuffs debuff, float strength, float duration)
    {
        StartCoroutine(DebuffTimer(debuff, strength, duration));
    }

    public void ApplyBuff(GameControl.Buffs buff, float strength, float duration)
    {
        StartCoroutine(BuffTimer(buff, strength, duration));
    }

    IEnumerator DebuffTimer(GameControl.Debuffs debuff, float strength, float duration)
    {
        Debug.Log("Applied " + debuff + " at " + strength + " strength for " + duration + " seconds.");
        yield return new WaitForSeconds(duration);
        Debug.Log("Effect " + debuff + " at " + strength + " ended");
    }

    IEnumerator BuffTimer(GameControl.Buffs buff, float strength, float duration)
    {
        Debug.Log("Applied " + buff + " at " + strength + " strength for " + duration + " seconds.");
        yield return new WaitForSeconds(duration);
        Debug.Log("Effect " + buff + " at " + strength + " ended");
    }

    private void Update()
    {
        // Each toggle resets itself so it fires once; if both are set in the same frame, the
        // debuff goes first and the buff follows next frame.
        if (applyDebuff) // Test/design purposes
        {
            applyDebuff = false;
            ApplyDebuff(debuff, debuffStrength, debuffDuration);
        }
        else if (applyBuff) // Test/design purposes
        {
            applyBuff = false;
            ApplyBuff(buff, buffStrength, buffDuration);
        }
    }
}
