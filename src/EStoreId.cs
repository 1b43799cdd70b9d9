/*
 * Store identifiers, where None is zero and so the default when no store is set.
 */
using UnityEngine;

public enum EStoreId
{
    None,
    AppStore,
    GooglePlay,
    Amazon,
    Samsung,
    Windows,
}
