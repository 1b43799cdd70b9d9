/*
 * Keeps the first UIPrefabs to wake as a static instance that holds a list of PoolInfo entries,
 * each naming a pool with its prefab and size. Any later copy removes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPrefabs : MonoBehaviour
{
    #region Public fields
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields

    #endregion
    #region Private fields
    #endregion
    #region Public methods
    public static UIPrefabs instance;
    #endregion
    #region Protected methods

    #endregion
    #region Private methods
    #endregion
    public List<PoolInfo> Prefabs;

    void Awake()
    {
        if (instance != null)
        {
            // This destroys the whole GameObject of the later copy, not just this component, so
            // the first instance stays in place.
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }
}

/// <summary>
/// Serializable so entries can be edited and saved as list items in the inspector.
/// </summary>
[System.Serializable]
public class PoolInfo
{
    #region Public fields
    public string poolName;
    public GameObject prefab;
    public int poolSize;
    #endregion
    #region Serialization fields
    #endregion
    #region Private fields
    #endregion
    #region Public methods

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
