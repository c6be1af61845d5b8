/*
 * Extension helpers for Unity objects: parent lookup, ancestor and direct-child component
 * searches, child destruction, and small vector and anchored-position arithmetic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public static class UnityObjectsExtensions 
{

    public static GameObject Parent(this GameObject gameObj)
    {
        // Throws if the object has no parent, since transform.parent is then null.
        return gameObj.transform.parent.gameObject;
    }

    public static GameObject Parent(this Component component)
    {
        return component.transform.parent.gameObject;
    }
    
    /// <summary>
    /// Searches this game object and ancestors for a component of type T.
    /// </summary>
    public static T GetComponentInAncestors<T>(this GameObject gameObj, bool includeInactive=false)
    {
        GameObject curParent = gameObj;

        // The search starts with the object itself and returns default(T) if nothing up to the
        // root has T.
        while (curParent != null)
        {
            T checkComponent = curParent.GetComponent<T>();

            // Equals(null) also rejects Unity objects that compare equal to null without being
            // null references, such as destroyed ones.
            if (checkComponent != null && !checkComponent.Equals(null))
                return checkComponent;


            // At the root, parent is null, which ends the loop.
            curParent = curParent.transform.parent?.gameObject;
        }

        // a component could not be found
        return default(T);
    }

    /// <summary>
    /// Searches this game object and ancestors for a component of type T.
    /// </summary>
    public static T GetComponentInAncestors<T>(this Component component, bool includeInactive = false)
    {
        return component.gameObject.GetComponentInAncestors<T>(includeInactive);
    }

    /// <summary>
    /// Gets all components in the immediate child layer.
    /// </summary>
    public static T[] GetComponentsInImmediateChildren<T>(this GameObject gameObj, bool includeInactive=false)
    {
        Transform transform = gameObj.transform;

        List<T> components = new List<T>(transform.childCount);
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only the first T on each direct child is taken; grandchildren are not searched.
            T childComp = transform.GetChild(i).GetComponent<T>();
            if (childComp != null)
            {
                components.Add(childComp);
            }
        }
        return components.ToArray();
    }
    
    /// <summary>
    /// Gets all components in the immediate child layer.
    /// </summary>
    public static T[] GetComponentsInImmediateChildren<T>(this Component component, bool includeInactive = false)
    {
        return component.gameObject.GetComponentsInImmediateChildren<T>(includeInactive);
    }

    public static void DestroyChildren(this Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Destroy is deferred until after the current update loop, so the DetachChildren below
            // makes childCount 0 at once and new children can be added without counting the dying
            // ones.
            UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }

    public static Vector2 Add(this Vector2 target, float x, float y)
    {
        // Builds a new vector; the receiver is a struct copy and stays unchanged.
        return new Vector2(target.x + x, target.y + y);
    }

    public static Vector3 Add(this Vector3 target, float x, float y, float z)
    {
        return new Vector3(target.x + x, target.y + y, target.z + z);
    }

    public static Vector2 Modify(this Vector2 target, float? x, float? y)
    {
        // A null argument keeps that component, so (1, 2).Modify(null, 5) gives (1, 5).
        return new Vector2(x ?? target.x, y ?? target.y);
    }
    public static Vector3 Modify(this Vector3 target, float? x, float? y, float? z)
    {
        return new Vector3(x ?? target.x, y ?? target.y, z ?? target.z);
    }

    public static RectTransform TranslateAnchored(this RectTransform target, float x, float y)
    {
        target.anchoredPosition = new Vector2(target.anchoredPosition.x + x, target.anchoredPosition.y + y);
        // Returning the transform lets calls be chained.
        return target;
    }
}
