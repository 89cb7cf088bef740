/*
 * Counts a Slider down from 10 to just below 0 over about ten seconds, writing the remaining
 * seconds into it each frame. Enabling the object starts a fresh countdown and disabling it stops
 * the one held in routine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
    private Slider _slider;
    private Slider slider
    {
        get
        {
            if (!_slider)
                _slider = GetComponent<Slider>();

            return _slider;
        }
    }

    void OnEnable()
    {
        Init();
    }

    void OnDisable()
    {
        StopCoroutine(routine);
    }

    void Init()
    {
        routine = TimerRoutine();
        StartCoroutine(routine);
    }

    /// <summary>
    /// Holds the running countdown so that OnDisable can stop that same instance.
    /// </summary>
    IEnumerator routine;
    IEnumerator TimerRoutine()
    {
        float _t = 10f;

        while (_t >= 0f)
        {
            _t -= Time.deltaTime;
            slider.value = _t;
            yield return new WaitForEndOfFrame();
        }
    }

}
