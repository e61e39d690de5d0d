/*
 * Reuses inactive copies of a template object instead of instantiating one each time. Start builds
 * iPoolCount objects, counting the template itself. GetGo scans round-robin from the slot after
 * the last one handed out for an inactive object and grows the pool when every object is active.
 * The returned object is always inactive, so callers must activate it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pooler : MonoBehaviour {

    public GameObject goBase;

    public List<GameObject> list;

    int iLast = 0;
    public int iPoolCount = 1;

	// Use this for initialization
	void Start ()
    {
        list = new List<GameObject>();

        // The template itself becomes the last entry, so iPoolCount 5 gives 4 clones plus the
        // template.
        for (int i = 0; i < iPoolCount - 1; i++)
        {
            GameObject instantiated = GameObject.Instantiate(goBase);
            instantiated.SetActive(false);
            instantiated.transform.parent = transform;
            list.Add(instantiated);
        }

        goBase.SetActive(false);
        goBase.transform.parent = transform;
        list.Add(goBase);
    }

    public GameObject GetGo ()
    {
        GameObject go = null;

        for (int i = 0; i < list.Count; i++)
        {
            // Starting one past iLast spreads reuse: with 3 objects and iLast 2, the scan checks
            // 0, 1 and then 2.
            iLast++;
            if (iLast > list.Count - 1) iLast = 0;

            if (list[iLast].activeSelf)
            {
                continue;
            }

            return list[iLast];
        }

        Debug.Log("not enough pool : " + goBase.gameObject.name);

        go = GameObject.Instantiate(goBase);
        go.transform.parent = transform;
        go.SetActive(false);
        list.Add(go);

        // Pointing iLast at the new object makes the next search start at the beginning of the
        // list.
        iLast = list.Count - 1;

        return go;
    }
}
