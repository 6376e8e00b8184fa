/*
 * Drives a 2D fishing hook through launching, flight, reeling and fish fighting, with OnPullInput
 * as the single input entry point. A first press starts a strength meter that sweeps between the
 * minimum and maximum, and a second press stops it; LaunchHook, called from outside as
 * PuppetController does, then applies the stored strength as an impulse. Until launched, the hook
 * is snapped to the rod every frame. Crossing y = 0 switches between air and water drag. During a
 * fight a fish drags a meter down while pulls push it up. CatchFish and LoseFish notify listeners
 * and return the fish to its pool.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class HookController : MonoBehaviour
{
    [Header("Launching")]
    public Vector2 launchDirection;
    /// <summary>
    /// Magnitude of the launch impulse; rewritten every frame while launching and frozen at
    /// whatever value it had when EndLaunch stopped the sweep.
    /// </summary>
    private float _launchStrength;
    [SerializeField] private float _maxLaunchStrength;
    [SerializeField] private float _minLaunchStrength;
    /// <summary>
    /// Rate of the launch timer, where one timer unit is a full sweep from minimum to maximum; e.g.
    /// 2 gives one sweep per half second.
    /// </summary>
    [SerializeField] private float _launchStrengthVariationSpeed;

    [Header("Movement")]
    [Tooltip("Resistencia del movimiento del gancho en el agua. A mayor resistencia, más lento se mueve")]
    [SerializeField] private float _underwaterDrag;
    [Tooltip("Resistencia del movimiento del gancho en el aire. A mayor resistencia, más lento se mueve")]
    [SerializeField] private float _airDrag;
    public float UnderwaterDrag => _underwaterDrag;

    [Header("Pulling")]
    [Tooltip("Fuerza para subir el gancho en cada tirada")]
    [SerializeField] private float _pullForce;

    [Header("Fish Catching")]
    public GameObject fishCaught;
    public System.Action<Fish> OnFishCatched;
    public System.Action<Fish> OnFishLost;

    [Header("Fish Fighting")]
    public GameObject fightUI;
    public Transform fightMeterUI;
    /// <summary>
    /// Raw fight target: it falls by fishForce per second and rises with each pull during a fight.
    /// </summary>
    public float fightMeter;
    public float fishForce;
    public float maxY;
    public float minY;
    public float lerpSpeed;
    /// <summary>
    /// Smoothed copy of fightMeter, used as the bar's local y and tested against minY and maxY.
    /// </summary>
    public float goalY;

    [Header("Bools")]
    [SerializeField] private bool _hookLaunched;
    public bool HookLaunched { get { return _hookLaunched; } set { _hookLaunched = value; } }
    [SerializeField] private bool _launching;
    [SerializeField] private bool _fishOnHook;
    public bool IsLaunchStrengthSet => _isLaunchStrengthSet;
    public bool FishOnHook { get { return _fishOnHook; } set { _fishOnHook = value; } }
    [SerializeField] private bool _isUnderwater;
    [SerializeField] private bool _isLaunchStrengthSet;
    [SerializeField] private bool _fighting;

    [Header("UI")]
    [SerializeField] private Image _launchStrengthArea;
    [SerializeField] private Image _launchStrengthBar;
    [SerializeField] private float _launchStrengthMaxFill;

    [Header("Animation & Audio")]
    public Animator anim;
    [SerializeField] private GameObject _splashVFX;
    [SerializeField] private AudioSource _audioSrc;
    [SerializeField] private AudioClip _launchSFX;
    [SerializeField] private AudioClip _splashSFX;
    [SerializeField] private AudioClip _pullSFX;
    [SerializeField] private AudioClip _catchSFX;

    [Header("Points")]
    [SerializeField] private Transform _hookTailPoint;
    [SerializeField] private Transform _launchPoint;
    [SerializeField] private Transform _fisherPoint;

    [Header("Rigidbody 2D")]
    [SerializeField] private Rigidbody2D _rigidbody2D;

    [Header("Line Renderer")]
    [SerializeField] private LineRenderer _lineRenderer;

    private float _launchTimer;

    // Start is called before the first frame update
    void Start()
    {
        ResetHook();
    }

    private void Update()
    {
        UpdateTimers();

        // Seguir a la caña si no se ha lanzado
        if (!_hookLaunched) FollowRodHead();

        // Lerp strength on maximum and minimum while launching
        if (_launching)
        {
            // PingPong makes t rise from 0 to 1 and fall back, e.g. timer 1.3 gives t 0.7; with
            // min 5 and max 15 the strength becomes 12.
            float t = Mathf.PingPong(_launchTimer, 1f);

            UpdateLaunchUI(t);
            Debug.Log(t);

            _launchStrength = Mathf.Lerp(_minLaunchStrength, _maxLaunchStrength, t);
        }

        // y = 0 is treated as the water surface; the flag makes the splash and drag change happen
        // only on the crossing frame, not every frame spent below.
        if (!_isUnderwater && transform.position.y <= 0) // de aire a agua
        {
            _isUnderwater = true;

            PlaySplashFX();
            SetDrag(_underwaterDrag);
        }

        if (_isUnderwater && transform.position.y >= 0) // de agua a aire
        {
            _isUnderwater = false;

            PlaySplashFX();
            SetDrag(_airDrag);
        }

        if (_fighting)
        {
            fightMeter -= fishForce * Time.deltaTime;
            // MoveTowards moves at most lerpSpeed * deltaTime per frame, so the bar lags the
            // meter; e.g. speed 2 at 60 fps moves about 0.033 per frame.
            goalY = Mathf.MoveTowards(goalY, fightMeter, lerpSpeed * Time.deltaTime);

            fightMeterUI.localPosition = new Vector3(fightMeterUI.localPosition.x, goalY, fightMeterUI.localPosition.z);

            // The fish is lost once the smoothed bar leaves [minY, maxY]; losing it ends the fight.
            if (goalY > maxY || goalY < minY)
            {
                LoseFish();
            }
        }
    }

    /// <summary>
    /// Runs after every Update, so the line joins the hook's and rod's positions as they stand at
    /// the end of this frame.
    /// </summary>
    private void LateUpdate()
    {
        UpdateLineRenderer();
    }

    private void UpdateTimers()
    {
        // Launching timer
        if (_launching) _launchTimer += Time.deltaTime * _launchStrengthVariationSpeed;
    }

    private void UpdateLineRenderer()
    {
        if (_lineRenderer == null)
        {
            Debug.LogError("NO se ha asignado LineRenderer");
            return;
        }

        _lineRenderer.SetPosition(0, _launchPoint.position);
        _lineRenderer.SetPosition(1, _hookTailPoint.position);
    }

    /// <summary>
    /// Each press either advances the launch (start, then stop the meter) or, once launched, pulls;
    /// presses while the hook is launched but still in the air do nothing.
    /// </summary>
    public void OnPullInput(InputAction.CallbackContext context)
    {
        // Lanzar
        if (!_hookLaunched)
        {
            if (!_launching) StartLaunch();
            else EndLaunch();
        }
        else // Tirar de caña
        {
            if (_isUnderwater)
            {
                if(!_fighting) PullHook();
                else
                {
                    // Scaled by the frame time of the press itself, so one press adds (pullForce +
                    // 1) * deltaTime, e.g. (4 + 1) * 0.016 = 0.08; zeroing velocity holds the hook
                    // still while fighting.
                    fightMeter += (_pullForce + 1) * Time.deltaTime;
                    _rigidbody2D.velocity = Vector2.zero;
                }

                anim.SetTrigger("pull");

                _audioSrc.clip = _pullSFX;
                _audioSrc.Play();
            }
        }
    }

    void StartLaunch()
    {
        _launching = true;

        // Restarting the timer at 0 makes each sweep begin at the minimum strength.
        _launchTimer = 0;

        ShowLaunchUI(true);

        anim.SetTrigger("startLaunch");
    }

    void EndLaunch()
    {
        _launching = false;

        ShowLaunchUI(false);

        anim.SetTrigger("endLaunch");
    }

    void ShowLaunchUI(bool state)
    {
        _launchStrengthBar.gameObject.SetActive(state);
        _launchStrengthArea.gameObject.SetActive(state);
    }

    public void ShowSplashVFX(bool state)
    {
        _splashVFX.SetActive(state);
    }

    private void PlaySplashFX()
    {
        ShowSplashVFX(true);

        _audioSrc.clip = _splashSFX;
        _audioSrc.Play();
    }

    void UpdateLaunchUI(float t)
    {
        // t is already in [0, 1], so the fill is t times the maximum fill; e.g. t 0.5 with max
        // fill 0.8 gives 0.4.
        _launchStrengthBar.fillAmount = Mathf.Lerp(0, _launchStrengthMaxFill, Mathf.Abs(t));
    }

    public void LaunchHook()
    {
        // Set before the impulse so that FollowRodHead stops overriding the position from the next
        // Update on.
        _hookLaunched = true;

        // Launch
        _rigidbody2D.AddForce(launchDirection.normalized * _launchStrength, ForceMode2D.Impulse);

        _audioSrc.clip = _launchSFX;
        _audioSrc.Play();
    }

    /// <summary>
    /// Places the hook so its tail point lands on the launch point: the new tail position is launch
    /// - offset + offset. E.g. a tail 0.5 above the hook puts the hook 0.5 below the launch point.
    /// </summary>
    void FollowRodHead()
    {
        // Distancia hasta la cola del gancho
        Vector3 offset = _hookTailPoint.position - transform.position;

        // Moverse respecto al punto de lanzamiento con el offset entre el gancho y su cola como referencia
        transform.position = _launchPoint.position - offset;
    }

    /// <summary>
    /// Applies an impulse of fixed size _pullForce toward the fisher point, whatever the distance.
    /// </summary>
    void PullHook()
    {
        // Direccion a la que tirar del gancho
        Vector2 direction = _fisherPoint.position - transform.position;

        // Fuerza a la que tira el gancho
        Vector2 force = direction.normalized * _pullForce;

        _rigidbody2D.AddForce(force, ForceMode2D.Impulse);
    }

    public void SetDrag(float drag)
    {
        _rigidbody2D.drag = drag;
    }

    /// <summary>
    /// Requires fishCaught to hold a Fish. Listeners are invoked before the fish goes back to the
    /// pool, so they still see it. The ResetHook at the end finds no fish and does not call back
    /// here.
    /// </summary>
    public void CatchFish()
    {
        // Puntuacion
        OnFishCatched?.Invoke(fishCaught.GetComponent<Fish>());

        // Poner el pescado en su pool
        FishPooler.instance.ReturnToPool(ref fishCaught, fishCaught.GetComponent<Fish>().FishTag);

        fishCaught = null;

        _fishOnHook = false;

        anim.ResetTrigger("pull");

        anim.SetTrigger("catchFish");

        _audioSrc.clip = _catchSFX;
        _audioSrc.Play();

        ResetHook();
    }

    /// <summary>
    /// Unlike CatchFish this neither resets the hook nor plays feedback, but it ends the fight;
    /// fishCaught must still be set.
    /// </summary>
    public void LoseFish()
    {
        // Puntuacion
        OnFishLost?.Invoke(fishCaught.GetComponent<Fish>());

        // Poner el pescado en su pool
        FishPooler.instance.ReturnToPool(ref fishCaught, fishCaught.GetComponent<Fish>().FishTag);

        fishCaught = null;

        _fishOnHook = false;

        StopFight();
        SetDrag(_underwaterDrag);
    }

    public void ResetHook()
    {
        // A fish still attached is scored first; the CatchFish call runs ResetHook once more, and
        // this call then repeats the same reset steps.
        if (_fishOnHook || fishCaught != null) CatchFish();

        // Reset launch strength
        _isLaunchStrengthSet = false;

        // Reset launch
        _hookLaunched = false;

        // Resetear velocidad
        _rigidbody2D.velocity = Vector2.zero;

        // Comenzar mov en el aire
        SetDrag(_airDrag);

        // Ajustar posición al resetear
        Vector2 offset = transform.position - _hookTailPoint.position;
        transform.position = _launchPoint.position + (Vector3)offset;

        _fishOnHook = false;
    }

    /// <summary>
    /// Requires fishCaught to hold a Fish; the meter starts from 0 and the fish's fight force sets
    /// how fast it falls.
    /// </summary>
    public void StartFight()
    {
        _fighting = true;

        ShowFightUI(true);

        fightMeter = 0;

        fishForce = fishCaught.GetComponent<Fish>()._fightForce;
    }

    public void StopFight()
    {
        _fighting = false;

        ShowFightUI(false);
    }

    void ShowFightUI(bool state)
    {
        fightUI.SetActive(state);
    }

    private void OnDrawGizmos()
    {
        // Draws the raw launchDirection, not normalized, from the launch point in the editor.
        Gizmos.DrawRay(_launchPoint.position, launchDirection);
    }
}
