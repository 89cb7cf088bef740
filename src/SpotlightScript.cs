/*
 * Drives a UI Image spotlight's colour and z-rotation. Update swings the angle back and forth
 * between _minR and _maxR while _playing is set. The coroutines do one-off sweeps: a single pass
 * for the lost light, an entry from OutRot, and an exit back to OutRot. LostLight, ShowHomeLight
 * and HideHomeLight stop the coroutine held in _routine before they start a new one. WinLight
 * starts the swing at once with no coroutine, MoveIn switches the swing on when its entry ends,
 * and MoveOut hides the image when it is done.
 */
using UnityEngine;
using System.Collections;
	
using UnityEngine.UI;

public class SpotlightScript : MonoBehaviour
{
	private Image _i;
    /// <summary>
    /// The Image component is looked up on first use and cached in _i.
    /// </summary>
    private Image sp
    {
        get
        {
            if (!_i)
                _i = GetComponent<Image>();

            return _i;
        }
    }

    public Color[] possibleColors;

    public Color RedLight;

    public float minRot;
    public float maxRot;
    public float LostRot;
    public float OutRot;

    public float minSpeed;
    public float maxSpeed;


    private bool _playing = false;

    private float _factor;

    private float _minR, _maxR;
    private float _speed;
    private int _dir;

    private IEnumerator _routine;

    public void Disable()
    {
        sp.enabled = false;
    }

	public void LostLight()
    {
        _playing = false;

        // _minR is drawn from the lower half of [minRot, maxRot]. With minRot 20 and maxRot 100,
        // it falls in [20, 60].
        _minR = Random.Range(minRot, maxRot - (maxRot-minRot)/2f);
        // The lost light sweeps once up to the full maxRot.
        _maxR = maxRot;
        _speed = Random.Range(minSpeed, maxSpeed);
        sp.enabled = true;
        sp.color = RedLight;

        if (_routine != null)
            StopCoroutine(_routine);

        _routine = PlayOnce();
        StartCoroutine(_routine);
    }

    public void WinLight()
    {
        _playing = true;

        _factor = Random.Range(0f, 1f);
        // The integer Random.Range excludes its upper bound and yields 1 to 6. Its three even
        // values give +1, so each direction is equally likely.
        _dir = Random.Range(1, 7) % 2 == 0 ? 1 : -1;

        _minR = Random.Range( minRot, maxRot - (maxRot-minRot)/2f);
        // _maxR lies at least 100 degrees above _minR, unless maxRot is closer, in which case it
        // equals maxRot. With minRot 0, maxRot 300 and _minR 120, it falls in [220, 300].
        _maxR = Random.Range(Mathf.Min(_minR + 100f, maxRot), maxRot);
        _speed = Random.Range(minSpeed, maxSpeed);
        sp.enabled = true;
        sp.color = possibleColors[Random.Range(0, possibleColors.Length)];
    }

    public void ShowHomeLight()
    {
        // Update's swing stops while MoveIn turns the light, which starts it again at the end.
        _playing = false;

        _factor = Random.Range(0f, 1f);
        _dir = Random.Range(1, 7) % 2 == 0 ? 1 : -1;

        _minR = Random.Range(minRot, maxRot - (maxRot-minRot)/2f);
        _maxR = Random.Range(Mathf.Min(_minR + 100f, maxRot), maxRot);
        // The home light swings at a fixed 0.4 to 0.8 of the range per second, instead of using
        // minSpeed and maxSpeed.
        _speed = Random.Range(0.4f, 0.8f);
        sp.enabled = true;
        sp.color = possibleColors[Random.Range(0, possibleColors.Length)];

        if (_routine != null)
            StopCoroutine(_routine);

        _routine = MoveIn();
        StartCoroutine(_routine);
    }

    public void HideHomeLight()
    {
        _playing = false;

        if (_routine != null)
            StopCoroutine(_routine);

        _routine = MoveOut();
        StartCoroutine(_routine);
    }

    void Update()
    {
        if (!_playing)
            return;
      
        // _factor moves back and forth across 0 to 1. Mathf.Lerp clamps t, so when _factor
        // overshoots an end, the angle stays there until the direction flips below.
        _factor += Time.deltaTime * _speed * _dir;
        
        
        float z = Mathf.Lerp(_minR, _maxR, _factor);

        transform.localEulerAngles = new Vector3(0f, 0f, z);

        if (_factor > 1 && _dir == 1)
        {
                _dir = -1; 
        }

        if (_factor < 0 && _dir == -1)
        {
            _dir = 1;
        }

    }

    IEnumerator PlayOnce()
    {
        _factor = 0f;
        // _speed is progress per second, so the sweep lasts 1/_speed seconds. A value of 0.5 gives
        // 2 s.
        while (_factor < 1f)
        {
            _factor += Time.deltaTime * _speed;

            float z = Mathf.Lerp(_minR, _maxR, _factor);

            transform.localEulerAngles = new Vector3(0f, 0f, z);

            yield return new WaitForEndOfFrame();

        }
        // Clearing _routine marks that no sweep is running, so later calls do not stop a finished
        // coroutine.
        _routine = null;
    }
    IEnumerator MoveIn()
    {
        _factor = 0f;
        while (_factor < 1f)
        {
            _factor += Time.deltaTime * _speed;

            // The entry turns from the off-stage angle OutRot to _minR, where Update's swing then
            // begins.
            float z = Mathf.Lerp(OutRot, _minR, _factor);

            transform.localEulerAngles = new Vector3(0f, 0f, z);

            yield return new WaitForEndOfFrame();

        }
        _playing = true;
        // The swing restarts at _factor 0, which matches the _minR angle that the entry ends on.
        _factor = 0f;
        _routine = null;
    }
    IEnumerator MoveOut()
    {
        _playing = false;

        _factor = 0f;

        // The exit starts from the current angle, so it continues from wherever the swing or the
        // sweep left the light.
        float _startZ = transform.localEulerAngles.z;

        while (_factor < 1f)
        {
            // The exit takes about a third of a second, whatever _speed is.
            _factor += Time.deltaTime * 3f;

            float z = Mathf.Lerp(_startZ, OutRot, _factor);

            transform.localEulerAngles = new Vector3(0f, 0f, z);

            yield return new WaitForEndOfFrame();

        }

        _routine = null;
        // The image is hidden only once the light has reached OutRot.
        Disable();
    }

}
