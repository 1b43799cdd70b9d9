/*
 * Holds empty Start and Update methods and performs no work.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIScrollMap : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
