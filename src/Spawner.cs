/*
 * Keeps a fixed-size pool of prefab clones that carry a Spawnable component, parented under a root
 * object inside a shared "Spawners" holder. The constructor fills every slot up front. Allocate
 * hands out the next idle slot by advancing a live count. Update compacts the array by swapping
 * entries flagged Deleted past that count, then raises OnChange.
 */
using UnityEngine;
using System;

public class Spawner<T> where T: Spawnable {

    public Action OnChange;
    private int _capacity;
    private GameObject _prefab;
    /// <summary>
    /// Live count: slots below this index have been handed out, and slots from it up to capacity
    /// are idle.
    /// </summary>
    private int _last;
    private T[] _siblings;
    private GameObject _root;
    private int _cloneCount = 0;

    public int Capacity { get { return _capacity; } }
    public int Count{ get { return _last; } }
    public GameObject Prefab { get { return _prefab; } }
    public GameObject Root { get { return _root; } }

    public Spawner( int capacity, GameObject prefab )
    {
        // The holder is looked up by name, so every spawner instance shares one "Spawners" parent.
        var holder = GameObject.Find("Spawners");
        if (!holder) holder = new GameObject("Spawners");

        GameObject go = new GameObject("Spawner<" + typeof(T).ToString() + ">");
        go.transform.SetParent(holder.transform);
        go.transform.localScale = Vector2.one;
        go.transform.localPosition = Vector2.one;
        _root = go;
        _last = 0;

        _prefab = prefab;
        _capacity = capacity;
        _siblings = new T[_capacity];

        for (int i = 0; i < _capacity; i++)
        {
            _siblings[i] = NewObject();
        }
    }

    private T NewObject()
    {
        GameObject clone = GameObject.Instantiate<GameObject>(_prefab);
        clone.transform.SetParent(_root.transform);
        // _cloneCount only grows, so each clone gets a distinct numbered name, including
        // replacements made by Allocate.
        clone.name = _prefab.name+" "+(_cloneCount++);
        T script = clone.GetComponent<T>();
        // A new clone starts flagged Deleted so that it counts as idle until it is allocated.
        script.Deleted = true;

        return script;
    }

    public T Allocate()
    {
        if (_last < _capacity)
        {
            T basic =_siblings[_last];

            // Unity's bool conversion is false for a destroyed object, so a slot whose clone was
            // destroyed gets a fresh clone here.
            if (!basic)
            {
                basic = NewObject();
                _siblings[_last] = basic;
            }

            basic.Deleted = false;
            _last++;

            return basic;

        } else {
            // When every slot is live, the pool does not grow and the object in slot 0 is handed
            // out again.
            T first = _siblings[0];
            first.Deleted = false;

            return first;
        }
    }

    public void Update()
    {
        int i = 0;
        T[] siblings = _siblings;

        // i does not advance after a swap, so the entry moved into slot i is checked too. For
        // example, with live [A,B,C] and A deleted, _last becomes 2, the swap gives [C,B,A], and C
        // is then checked at index 0.
        while (i < _last)
        {
            T spawnable = siblings[i];

            if (spawnable.Deleted)
            {
                _last--;

                if (_last > 0)
                {
                    siblings[i] = siblings[_last];
                    siblings[_last] = spawnable;
                }

            } else
                i++;
        }

        if( OnChange != null ){
            OnChange();
        }
    }
}
