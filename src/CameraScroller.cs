/*
 * Moves the one CameraScroller in the scene, found lazily, through static calls. moveCamera
 * records the start, target and rate, and Update advances a factor shaped by cameraCurve until it
 * reaches 1. Any move requested while one is running is ignored. lerpSize animates the
 * orthographic size the same way.
 */
using UnityEngine;

public class CameraScroller : MonoBehaviour
{
    static CameraScroller _I;
    static CameraScroller I
    {
        get
        {
            if (_I == null)
            {
                _I = FindObjectOfType<CameraScroller>();
            }

            return _I;
        }
    }

    public AnimationCurve cameraCurve;
    public float speed;
    bool _anim;
    bool _animating
    {
        get { return _anim; }
        set
        {
            _anim = value;
        }
    }

    /// <summary>
    /// y - 5.5 is only used to decide clamping. Without canGoUnderZero, y = 4 gives -1.5 and the
    /// target becomes 0, while y = 10 targets 10 itself.
    /// </summary>
    public static void MoveCamera(float y, bool canGoUnderZero = false)
    {
        Vector3 _poz = new Vector3(I.transform.localPosition.x, y - 5.5f, I.transform.localPosition.z);
        if (_poz.y < 0 && !canGoUnderZero)
        {
            _poz.y = 0;
        }
        else
        {
            _poz.y = y;
        }
        I.moveCamera(_poz);
    }


    public static void SetToZero()
    {
        I.transform.localPosition = new Vector3(0,0,-10);
    }

    /// <summary>
    /// Moves relative to the current position, never below 0.
    /// </summary>
    public static void MoveFor(float y)
    {
        Vector3 _poz = I.transform.localPosition;
        _poz.y += y;
        if(_poz.y < 0)
        {
            _poz.y = 0;
        }
        I.moveCamera(_poz);
    }

    public static void LerpSize(float s)
    {
    }

    float _factor, _delta;
    Vector3 _from, _to;float _distance;
    void moveCamera(Vector3 pos)
    {
        // Moves shorter than 0.3 fill in the fields but never animate.
        if(_animating) { return; }
        _factor = 0f;
        _from = transform.localPosition;
        _to = pos;
        _distance = Vector2.Distance(_from, _to);
        // _factor rises by _delta per second, so the move takes distance/speed seconds. With speed
        // 10 and distance 5, that is 0.5 s.
        _delta = speed / _distance;
        if(_distance > 0.3f)
            _animating = true;

    }

    bool _lerpSize;
    float _fromLerp, _toLerp, _factorLerp;
    /// <summary>
    /// Starts a size change that Update finishes in about one second.
    /// </summary>
    void lerpSize(float s)
    {
        _lerpSize = true;
        _fromLerp = Camera.main.orthographicSize;
        _toLerp = s;
        _factorLerp = 0f;
    }

    void Update()
    {
        if (_animating) { 

            _factor += Mathf.Abs(_delta * Time.deltaTime);

            // Vector3.Lerp clamps its t, so curve values outside 0 to 1 stop at the ends.
            transform.localPosition = Vector3.Lerp(_from, _to, cameraCurve.Evaluate(_factor));

            if (_factor >= 1)
            {
                _animating = false;
            }
        }

        if (_lerpSize)
        {
            _factorLerp += Time.deltaTime;

            Camera.main.orthographicSize = Mathf.Lerp(_fromLerp, _toLerp, cameraCurve.Evaluate(_factorLerp));

            if (_factorLerp >= 1)
            {
                _lerpSize = false;
            }
        }
    }
}
