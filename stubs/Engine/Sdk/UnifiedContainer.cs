// Stand-in for IUnifiedContainer<T>, the serializable holder of an interface reference: it keeps a
// UnityEngine.Object (a component implementing T) and hands it back as T.
using System;
using UnityEngine;

[Serializable]
public class IUnifiedContainer<T> where T : class
{
    [SerializeField]
    private UnityEngine.Object target;

    // The setter is for the host that builds the scene.
    public T Result
    {
        get { return target != null ? target as T : null; }
        set { target = value as UnityEngine.Object; }
    }
}
