/*
 * Keeps reusable GameObject instances in two lists, available and active. Awake fills the pool up
 * front. GetObject hands out the most recently stored object, or creates a new one when the pool
 * is empty, moves it to the active list and activates it. ReturnToPool moves it back and resets
 * its local position. The caller deactivates the object, because ReturnToPool leaves its active
 * state unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectPool : MonoBehaviour
{
    public GameObject objectForPooling;
    public float startAmount;
    internal List<GameObject> availablePool;
    internal List<GameObject> activePool;
    public Transform container;

    public bool debug;

    void Awake()
    {
        FillPool();
    }

    internal void FillPool()
    {
        availablePool = new List<GameObject>();
        activePool = new List<GameObject>();

        // startAmount is a float, so a fractional value rounds up; for example, 2.5 creates 3
        // objects, for i = 0, 1, 2.
        for (int i = 0; i < startAmount; i++)
        {
            CreateObject();
        }
    }

    internal GameObject CreateObject()
    {
        var newObj = Instantiate(objectForPooling, container);
        // The suffix is the number of objects created so far, which gives each instance a distinct
        // name as long as nothing is removed from both lists.
        newObj.name = objectForPooling.name + "_" + (availablePool.Count + activePool.Count);
        newObj.SetActive(false);
        newObj.transform.localPosition = Vector3.zero;
        availablePool.Add(newObj);

        return newObj;
    }

    internal GameObject GetObject()
    {
        if (debug)
        {
            Debug.Log("Return firework");
        }

        GameObject result = null;
        if (availablePool.Count > 0)
        {
            // Takes the last item, so the pool is used as a stack.
            result = availablePool[availablePool.Count - 1];
        }
        else
        {
            result = CreateObject();
        }

        availablePool.Remove(result);
        activePool.Add(result);
        result.SetActive(true);
        return result;
    }

    internal void ReturnToPool(GameObject toReturn)
    {
        // An object that is not in the active list, such as one returned twice, is ignored.
        if (activePool.Contains(toReturn))
        {
            toReturn.transform.localPosition = Vector3.zero;
            activePool.Remove(toReturn);
            availablePool.Add(toReturn);
        }
    }
}
