/*
 * Deleted flag for a spawned object: setting it true disables this component and deactivates its
 * GameObject, and setting it false restores both.
 */
using UnityEngine;

public class Spawnable : MonoBehaviour
{
    private bool _deleted;

    public bool Deleted
    {
        get
        {
            return _deleted;
        }

        set
        {
            // Only a real change touches the component and GameObject.
            if (value != _deleted)
            {
                _deleted = value;
                enabled = !value;
                gameObject.SetActive(!value);
            }
        }
    }
}
