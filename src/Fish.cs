/*
 * Drives one fish. While free, it swims along -transform.right until a raycast hits a limit, then
 * rotates about y to turn around. Tilapia also bob and tilt, and lucio get impulse bursts. When it
 * touches a hook that holds no fish, it becomes caught: each LateUpdate it copies two hook child
 * transforms and alternates timed fight and rest phases, changing the hook's drag and calling its
 * StartFight and StopFight. The tag properties are written from outside, and Start reads TempTag
 * to choose cold, hot or no effects.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
    /// <summary>
    /// Only tilapia and lucio get extra movement in Update; the other three types use just the
    /// shared swim and turn.
    /// </summary>
    private enum Behaviour { carpa, tilapia, trucha, lucio, esturion }

    [Header("Stats")]
    [SerializeField] int _score;

    /// <summary>
    /// FishSpawner sets all three after taking the fish from the pool. ZoneTag decides which
    /// spawner list the fish is removed from.
    /// </summary>
    private string _fishTag;
    private string _tempTag;
    private string _zoneTag;

    public int Score => _score;
    public string FishTag { get { return _fishTag; } set { _fishTag = value; } }
    public string TempTag { get { return _tempTag; } set { _tempTag = value; } }
    public string ZoneTag { get { return _zoneTag; } set { _zoneTag = value; } }


    [Header("Movement")]
    [SerializeField] Rigidbody2D _rB;
    /// <summary>
    /// Drawn once in Start and reused to relaunch the fish after every turn.
    /// </summary>
    private float _movingSpeed;
    [SerializeField] float _minMovingSpeed;
    [SerializeField] float _maxMovingSpeed;

    private float _rotationSpeed;
    [SerializeField] float _minRotationSpeed;
    [SerializeField] float _maxRotationSpeed;

    [SerializeField] float _checkDistance;
    [SerializeField] LayerMask _whatIsLimit;

    /// <summary>
    /// Current y rotation in degrees. It is 0 when facing left, because -transform.right then
    /// points to world left, and 180 when facing right.
    /// </summary>
    private float _goalYAngle;


    [Header("Fighting")]
    [SerializeField] float _fightTime;
    [SerializeField] float _restTime;
    /// <summary>
    /// Seconds spent in the current fight or rest phase; reset to 0 at every switch.
    /// </summary>
    private float _timer;
    [SerializeField] float _fightDrag;
    [SerializeField] bool _fighting;
    public float _fightForce;


    [Header("Animation")]
    [SerializeField] GameObject _surpriseVFX;


    [Header("Tilapia")]
    [SerializeField] float _maxWaveAmplitude;
    [SerializeField] float _minWaveAmplitude;
    private float _waveAmplitude;
    [SerializeField] float _maxWaveDuration;
    [SerializeField] float _minWaveDuration;
    private float _waveDuration;
    [SerializeField] float _minStartDelay;
    [SerializeField] float _maxStartDelay;
    /// <summary>
    /// Random offset subtracted from Time.time in PingPong, which shifts this fish's wave phase.
    /// </summary>
    private float _startTime;
    [SerializeField] float _maxAngle;


    [Header("Lucio")]
    [SerializeField] float _minPropulsion;
    [SerializeField] float _maxPropulsion;
    private float _propulsion;
    [SerializeField] float _minVelocity;
    [SerializeField] float _maxDrag;
    [SerializeField] float _minDrag;
    private float _drag;


    [Header("Particle System")]
    [SerializeField] GameObject _coldVFX;
    [SerializeField] GameObject _hotVFX;
    [SerializeField] TrailRenderer _trailRenderer;
    [SerializeField] Color _coldTrailColor;
    [SerializeField] Color _hotTrailColor;


    [Header("Behaviour")]
    [SerializeField] private Behaviour _fishType;

    [Header("Bools")]
    [SerializeField] bool _caught;
    [SerializeField] bool _facingLeft;
    [SerializeField] bool _turning;

    private Transform _targetPosition;
    private Transform _targetRotation;
    private HookController _hookC;


    private void Start()
    {
        _caught = false;

        // The integer Random.Range excludes its max, so this draws from 1 to 99, and 49 of those
        // 99 values (51 to 99) face left.
        if (Random.Range(1, 100) > 50)
        {
            _facingLeft = true;
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            _facingLeft = false;
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        _movingSpeed = Random.Range(_minMovingSpeed, _maxMovingSpeed);
        _rotationSpeed = Random.Range(_minRotationSpeed, _maxRotationSpeed);

        // The turn starts from the facing just set, which is 0 or 180.
        _goalYAngle = transform.rotation.eulerAngles.y;

        SetVelocity(-transform.right, _movingSpeed);

        // TILAPIA movement
        _startTime = Random.Range(_minStartDelay, _maxStartDelay);
        _waveDuration = Random.Range(_minWaveDuration, _maxWaveDuration);
        _waveAmplitude = Random.Range(_minWaveAmplitude, _maxWaveAmplitude);

        // LUCIO movement
        _drag = Random.Range(_minDrag, _maxDrag);
        _propulsion = Random.Range(_minPropulsion, _maxPropulsion);

        // Drag comes from the lucio range for every fish type.
        _rB.drag = _drag;

        // Only the exact strings "cold" and "hot" enable effects; any other value, including null,
        // hides both and disables the trail.
        if (_tempTag == "cold")
        {
            _coldVFX.SetActive(true);
            _hotVFX.SetActive(false);

            _trailRenderer.enabled = true;
            _trailRenderer.material.color = _coldTrailColor;
        }
        else if (_tempTag == "hot")
        {
            _coldVFX.SetActive(false);
            _hotVFX.SetActive(true);

            _trailRenderer.enabled = true;
            _trailRenderer.material.color = _hotTrailColor;
        }
        else
        {
            _coldVFX.SetActive(false);
            _hotVFX.SetActive(false);

            _trailRenderer.enabled = false;
        }
    }


    private void Update()
    {
        // The wall check runs before TurnAround, so a hit found this frame starts rotating in the
        // same frame.
        if (!_caught)
        {
            CheckForWall();
            if (_turning) TurnAround();

            switch (_fishType)
            {
                case Behaviour.carpa:      break;
                case Behaviour.tilapia:    TilapiaMovement();              break;
                case Behaviour.trucha:     break;
                case Behaviour.lucio:      LucioPropulsion();              break;
                case Behaviour.esturion:   break;
            }
        }
        else
        {
            // Once caught, drag is cleared every frame, while the position comes from the hook in
            // LateUpdate.
            _rB.drag = 0f;
        }
    }


    /// <summary>
    /// Example: with _fightTime 2 and _restTime 1, the fish fights 2 s, rests 1 s, fights 2 s, and
    /// so on. Each switch happens on the first frame the timer reaches the limit.
    /// </summary>
    private void LateUpdate()
    {
        if (_caught)
        {
            FollowHookPosition();
            FollowHookRotation();

            _timer += Time.deltaTime;

            if (_fighting)
            {
                if (_timer >= _fightTime)
                {
                    StopFight();
                    return;
                }
            }
            else
            {
                if (_timer >= _restTime)
                {
                    StartFight();
                    return;
                }
            }
        }
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        // After being caught, further hook contacts are ignored.
        if (other.CompareTag("Hook") && !_caught)
        {
            _hookC = other.GetComponent<HookController>();
            if (_hookC.FishOnHook) return; // no caza varios peces a la vez

            GetCaught();
        }
    }

    /// <summary>
    /// Sets FishOnHook and fishCaught, which later fish check in OnTriggerEnter2D and
    /// FisherCollider checks too. The hook's first child is the rotation anchor, and that child's
    /// second child is the position anchor, so both children must exist.
    /// </summary>
    private void GetCaught()
    {
        _caught = true;

        _hookC.FishOnHook = true;
        _hookC.fishCaught = gameObject;

        _targetRotation = _hookC.transform.GetChild(0);
        _targetPosition = _targetRotation.GetChild(1);

        _surpriseVFX.SetActive(true);

        StartFight();
    }


    /// <summary>
    /// Applies _fightDrag to the hook; StopFight puts back the hook's UnderwaterDrag.
    /// </summary>
    private void StartFight()
    {
        _fighting = true;

        _timer = 0f;

        _hookC.SetDrag(_fightDrag);
        _hookC.StartFight();
    }

    private void StopFight()
    {
        _fighting = false;
        _timer = 0f;

        _hookC.SetDrag(_hookC.UnderwaterDrag);
        _hookC.StopFight();
    }

    private void FollowHookPosition()
    {
        transform.position = _targetPosition.position;
    }

    private void FollowHookRotation()
    {
        // Adds -90 degrees about z to the rotation anchor's Euler angles.
        transform.rotation = Quaternion.Euler(_targetRotation.rotation.eulerAngles + new Vector3(0f, 0f, -90f));
    }


    /// <summary>
    /// Casts _checkDistance along the swim direction against _whatIsLimit. The first hit zeroes
    /// velocity and starts a turn; hits during the turn change nothing.
    /// </summary>
    private void CheckForWall()
    {
        if (Physics2D.Raycast(transform.position, -transform.right, _checkDistance, _whatIsLimit))
        {
            if (!_turning)
            {
                _turning = true;
                _rB.velocity = Vector2.zero;
            }
        }
    }

    private void SetVelocity(Vector3 direction, float speed)
    {
        _rB.velocity = direction.normalized * speed;
    }

    /// <summary>
    /// Moves _goalYAngle toward 180 if facing left or toward 0 otherwise, at _rotationSpeed degrees
    /// per second; at 90 deg/s a turn takes 2 s. MoveTowards lands exactly on the target, and then
    /// the facing flips and the fish is relaunched at _movingSpeed.
    /// </summary>
    private void TurnAround()
    {
        if (_facingLeft)
        {
            _goalYAngle = Mathf.MoveTowards(_goalYAngle, 180f, _rotationSpeed * Time.deltaTime);
        }
        else
        {
            _goalYAngle = Mathf.MoveTowards(_goalYAngle, 0f, _rotationSpeed * Time.deltaTime);
        }
        transform.rotation = Quaternion.Euler(0f, _goalYAngle, 0f);

        if (_goalYAngle == 0f || Mathf.Abs(_goalYAngle) == 180f)
        {
            _turning = false;
            _facingLeft = !_facingLeft;
            SetVelocity(-transform.right, _movingSpeed);
        }
    }

    private void TilapiaMovement()
    {
        // Each frame adds between +_waveAmplitude/10 and -_waveAmplitude/10 to the current y;
        // amplitude 2 gives up to 0.2. The fish rises while PingPong is below 0.5 and sinks above
        // it.
        float yMove = transform.position.y + Mathf.Lerp(_waveAmplitude / 10f, -_waveAmplitude / 10f, PingPong());
        transform.position = new Vector3(transform.position.x, yMove, transform.position.z);

        // Tilts about z from -_maxAngle to +_maxAngle on the same wave, while keeping the x and y
        // angles so a turn in progress is kept.
        float yRot = Mathf.Lerp(-_maxAngle, _maxAngle, PingPong());
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, yRot);
    }

    private void LucioPropulsion()
    {
        // Skipped while turning, because CheckForWall has zeroed the velocity and the fish is
        // rotating in place.
        if (_turning) return;

        // An impulse fires whenever speed drops below _minVelocity. Drag then slows the fish
        // again, which gives repeated bursts.
        if (_rB.velocity.magnitude < _minVelocity)
        {
            _rB.AddForce(-transform.right * _propulsion, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Returns (cos(pi*(t-_startTime)/_waveDuration + pi) + 1)/2. With _waveDuration 2 it gives 0
    /// at t = _startTime, 1 two seconds later, and 0 again at four seconds.
    /// </summary>
    private float PingPong()
    {
        float duration = _waveDuration;
        float magnitude = 1f;
        return ((Mathf.Cos(((Time.time - _startTime) * Mathf.PI / duration) + Mathf.PI) + 1f) * (magnitude / 2f));
    }

    /// <summary>
    /// Draws a ray one unit long along the swim direction; _checkDistance is not used here.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position, -transform.right);
    }

}
