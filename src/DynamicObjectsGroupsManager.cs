/*
 * Keeps a static registry of Unity objects, grouped by name, so that a whole group can be
 * destroyed in one call. AddObject creates a group on demand and skips objects already in it.
 * DestroyGroup destroys the objects of one group and empties it. DestroyAll does the same for
 * every group and then drops all the names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Groups destroy
public class DynamicObjectsGroupsManager
{

    public static Dictionary<string, List<UnityEngine.Object>> mGroups = new Dictionary<string, List<UnityEngine.Object>>();

    public static void AddObject(string group, UnityEngine.Object obj)
    {
        if (!mGroups.ContainsKey(group))
        {
            mGroups.Add(group, new List<UnityEngine.Object>());
        }

        if (!mGroups[group].Contains(obj))
        {
            mGroups[group].Add(obj);
        }
    }

    public static void DestroyGroup(string group)
    {
        if (!mGroups.ContainsKey(group))
            return;

        // Each object is destroyed and then removed from the front until the list is empty; the
        // group name itself stays registered.
        while (mGroups[group].Count > 0)
        {
            GameObject.Destroy(mGroups[group][0]);
            mGroups[group].RemoveAt(0);
        }
    }

    public static void DestroyAll()
    {
        // Enumerating the dictionary here is allowed because DestroyGroup changes only the lists,
        // never the keys; the keys are cleared after the loop.
        foreach (var iter in mGroups)
        {
            DynamicObjectsGroupsManager.DestroyGroup(iter.Key);
        }

        mGroups.Clear();
    }
}
