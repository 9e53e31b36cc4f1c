/*
 * Gathers the Animator on each direct child, then forever fires the Active trigger on a randomly
 * chosen one.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Collections;

public class SpaceCraftManager : MonoBehaviour
{
    private List<Animator> animators = new List<Animator>();
    private void Awake()
    {
        foreach(Transform child in transform)
        {
                animators.Add(child.GetComponent<Animator>());
        }

        StartCoroutine(RepeatLaunch());
    }

    private IEnumerator RepeatLaunch()
    {
        while (true)
        {
            // Integer Random.Range excludes its maximum, so waits are 7 to 19 seconds.
            yield return new WaitForSeconds(Random.Range(7, 20));
            animators[Random.Range(0, animators.Count)].SetTrigger("Active");
        }
    }
}
