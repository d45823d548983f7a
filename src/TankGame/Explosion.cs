/*
 * Scales an explosion up to size within roughly a tenth of a second, spins it randomly each frame,
 * then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float size;
    Vector3 tSize;

    // Start is called before the first frame update
    void Start()
    {
        tSize = new Vector3(size, size, size);
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.localScale.x < size)
        {
            // Growing by size times ten per second, it reaches full size from zero scale in about
            // 0.1 s.
            transform.localScale += tSize * (Time.deltaTime * 10.0f);
        }
        else
        {
            transform.localScale = tSize;

            StartCoroutine(DestroySelf());
        }

        transform.rotation = Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
    }

    IEnumerator DestroySelf()
    {
        // For example, size 5 waits 0.05 seconds.
        yield return new WaitForSeconds(size / 100);

        Destroy(gameObject);
    }
}
