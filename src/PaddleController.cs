/*
 * Moves the player's paddle by mouse ray or keyboard, bounces balls off it at an angle set by
 * where they hit, and applies the shoot and sticky powerups it catches. Each paddle starts holding
 * one ball on a joint; ShootBalls releases held balls and turns on the controller's
 * movementEnabled, which unfreezes the field after a start or a lost life. Shoot and sticky are
 * timed by comparing time since level load with a start time and a duration, so switching one off
 * just zeroes its duration. Touching the end zone destroys the paddle and reports to the
 * controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaddleController : MonoBehaviour
{
    /// <summary>
    /// 75 degrees in radians: a hit at either end of the top edge leaves at this angle from
    /// straight up.
    /// </summary>
    public const float MAX_BOUNCE_ANGLE = 75f  * Mathf.PI/180;
    public float speed;
    public GameObject ballPrefab;
    public GameObject shotPrefab;
    public Transform ballSpawner;
    public List<Transform> shotSpawners;
    public float fireRateSeconds;
    /// <summary>
    /// Vertical range the paddle may move in; x is not limited here.
    /// </summary>
    public float minYPos;
    public float maxYPos;
    [Tooltip("How long the color of the picked up powerup lasts")]
    public float colorEffectDuration;

    private GameController gameController;
    private Rigidbody2D rigidBody;
    private CapsuleCollider2D ownCollider;
    // material and effects
    private Material baseMaterial;
    private Material effectMaterial;
    /// <summary>
    /// Held balls, each with the direction it gets on release, computed at the moment it was
    /// caught.
    /// </summary>
    private List<(BallController,Vector2)> attachedBalls;

    // color
    private Color currentColor {
        get { return _currentColor;}
        set {
            _currentColor = value;
            // apply on base material
            baseMaterial.color = currentColor;
        }
    }
    private Color _currentColor;
    private Color defaultColor;
    /// <summary>
    /// Tint of the last pickup and when it was caught; Update fades from it back to currentColor
    /// over colorEffectDuration.
    /// </summary>
    private Color overlayColor;
    private float overlayColorTime;

    // powerup states
    private float shootPowerupTime;
    public bool isShooting {
        // Active while the time since the last shoot pickup is within shootingDuration, so
        // shootingDuration must be assigned before this is set to true.
        get {return Time.timeSinceLevelLoad - shootPowerupTime <= shootingDuration;}
        set {
            if(value){ // start activation
                // Only a fresh activation resets the shot timer, so a repeat pickup extends the
                // window without delaying the next shot.
                if(!isShooting){ // if not already on event active
                    lastShotTime = Time.timeSinceLevelLoad;
                }
                shootPowerupTime = Time.timeSinceLevelLoad;
            }else{ // cancel event
                shootingDuration = 0;
            }
        }
    }
    private float shootingDuration;
    private float lastShotTime;
    private float stickyPowerupTime;
    public bool isSticky {
        // Same timing scheme as isShooting; switching it off also releases every held ball.
        get{ return Time.timeSinceLevelLoad - stickyPowerupTime <= stickyDuration;}
        set {
            if(value){ // start
                stickyPowerupTime = Time.timeSinceLevelLoad;
            }else { // stop
                stickyDuration = 0;
                ShootBalls();
            }
        }
    }
    private float stickyDuration;


    /// <summary>
    /// Last cursor position seen; mouse control applies only on steps where the cursor moved.
    /// </summary>
    private Vector3 prevPointerPosition;

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        ownCollider = GetComponent<CapsuleCollider2D>();
        attachedBalls = new List<(BallController, Vector2)>();
        // Slot 0 is the tinted body and slot 1 carries the bounce shader properties.
        baseMaterial = GetComponent<MeshRenderer>().materials[0];
        effectMaterial = GetComponent<MeshRenderer>().materials[1];
        defaultColor = baseMaterial.color;
        _currentColor = defaultColor;
        overlayColor = defaultColor;
    }
    void Start()
    {
        gameController = GameController.instance;
        // Every new paddle starts with a held ball, which waits because the controller leaves
        // movement off until it is launched.
        SpawnBall();
        prevPointerPosition = Input.mousePosition;
    }
    void FixedUpdate()
    {
        Vector3 mousePos = Input.mousePosition;
        // When the cursor moved it is followed; otherwise the keyboard axes are used, so the two
        // inputs do not fight.
        if(Vector3.Distance(mousePos, prevPointerPosition) > 0.0001f){
            prevPointerPosition = mousePos;
            Vector3 cameraPos = Camera.main.transform.position;
            mousePos.z = Camera.main.nearClipPlane; // must add the clipping distance
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);
            // A 3D ray from the camera through the cursor, tested only against physics layer 12;
            // its hit point, clamped to the y range, becomes the target.
            int layerMask = 1 << 12;
            if(Physics.Raycast(cameraPos, (worldPos - cameraPos), out RaycastHit hit, Mathf.Infinity, layerMask)){
                Vector2 target = hit.point;
                if(target.y < minYPos){ target.y = minYPos; }
                else if (target.y > maxYPos){ target.y = maxYPos; }
                rigidBody.MovePosition(target);
            }
        } else {
            Vector3 movement = Vector3.zero;
            movement.x = Input.GetAxisRaw("Horizontal");
            movement.y = Input.GetAxisRaw("Vertical");
            // Time.deltaTime returns the fixed step here. Example: speed 10, step 0.02 and both
            // axes held give about 0.141 per axis, then y is quartered to about 0.035.
            movement = movement.normalized * speed * Time.deltaTime;
            movement.y /= 4;
            // Y motion is dropped only when already at or past a limit and heading further out.
            if((movement.y < 0 && transform.position.y <= minYPos)
               || (movement.y > 0 && transform.position.y >= maxYPos)
            ) {
                movement.y = 0;
            }
            rigidBody.MovePosition(transform.position + movement);
        }
    }
    void Update()
    {
        // Any paddle that is not the controller's live one removes itself.
        if(!ReferenceEquals(gameController.livePaddle, this)){
            Destroy();
        }
        // Firing input is ignored while paused.
        if(Time.timeScale > 0f){ // if not paused
            if(Input.GetButtonDown("Fire1")){ // click or fire
                ShootBalls();
            }
            if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.C)){
                Shoot();
            }
        } 
        // Fires once per fireRateSeconds while the shoot window lasts.
        if(isShooting){
            if(Time.timeSinceLevelLoad - lastShotTime >= fireRateSeconds){
                Shoot();
                lastShotTime = Time.timeSinceLevelLoad;
            }
        }
        // With sticky off, held balls are launched once movement is on, as when sticky runs out
        // during play.
        if(!isSticky){
            if(gameController.movementEnabled && attachedBalls.Count > 0){
                ShootBalls();
            }
        }
        // The body returns to the default tint once neither timed powerup is active.
        if(!isSticky && !isShooting && currentColor != defaultColor){
            currentColor = defaultColor;
        }

        // color
        float timeSince = Time.timeSinceLevelLoad - overlayColorTime;
        // Fades the overlay: 0.125 s into a 0.5 s effect, percent is 0.75, so the color is three
        // quarters of the way to the overlay tint.
        if(timeSince < colorEffectDuration){
            float percent = 1 - (timeSince/colorEffectDuration);
            baseMaterial.color = Color.Lerp(currentColor, overlayColor, percent);
        }

    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.CompareTag("Ball")){
            var ball = collision.gameObject.GetComponent<BallController>();
            var contactPoint = collision.GetContact(0);
            var outgoingDirection = CalculateOutgoingBallDirection(contactPoint.point);
            // Sticky: the ball stops, is jointed to the paddle and keeps the direction computed
            // now for its release.
            if(isSticky){
                ball.shouldMove = false;
                var joint = ball.gameObject.AddComponent<FixedJoint2D>();
                joint.connectedBody = rigidBody;
                attachedBalls.Add((ball, outgoingDirection));
            } else {
                ball.SetDirection(outgoingDirection);
                PlayBounceEffect(contactPoint.point);
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("Powerup")){
            var powerup = collision.GetComponent<PowerupController>();
            var spec = powerup.spec;
            overlayColor = spec.color;
            overlayColorTime = Time.timeSinceLevelLoad;
            // Paddle-side state changes here and the controller then handles score, lives and
            // superball; shoot and sticky exclude each other, and multiball, superball and cancel
            // end both.
            switch (spec.type)
            {
                case PowerupType.shoot:
                    // Set before isShooting so the setter's activity check uses the new window.
                    shootingDuration = spec.duration;
                    isShooting = true;
                    isSticky = false;
                    currentColor = spec.color;
                    break;
                case PowerupType.life:
                    // nothing
                    break;
                case PowerupType.multiBall:
                    isSticky = false;
                    isShooting = false;
                    break;
                case PowerupType.superBall:
                    isSticky = false;
                    isShooting = false;
                    break;
                case PowerupType.cancel:
                    isSticky = false;
                    isShooting = false;
                    break;
                case PowerupType.sticky:
                    stickyDuration = spec.duration;
                    isSticky = true;
                    isShooting = false;
                    currentColor = spec.color;
                    break;
                default:
                    break;
            }
            gameController.RegisterPowerupPickup(spec);
        } else if(collision.gameObject.CompareTag("EndZone")){
            // Reaching the end zone loses the paddle; the controller drops its reference and takes
            // a life.
            Destroy();
            gameController.PaddleDestroyed();
        }
    }
    // Class
    Vector2 CalculateOutgoingBallDirection(Vector2 contactPoint)
    {
        Vector2 topCollider = ownCollider.bounds.center; // as it's a capsule, the no-bouncing zone is the center of top semicircle
        topCollider.y += ownCollider.bounds.extents.y; // append half height
        // make range -1 to 1
        float ballPercentOfBorder = (contactPoint.x - topCollider.x) / ownCollider.bounds.extents.x;
        // Offset from the top center over half the width: about -1 at the left end and 1 at the
        // right; a hit halfway to the right gives 0.5, which is 37.5 degrees.
        float angle = ballPercentOfBorder * MAX_BOUNCE_ANGLE;

        // rotate -angle around z on vector.up (reflection at 0 deg should be big X)
        return Utils.Rotate(Vector2.up, -angle);
    }

    void PlayBounceEffect(Vector2 collisionPoint)
    {
        // The shader gets the hit time and the hit point in local space, with z set to minus half
        // the local z scale.
        effectMaterial.SetFloat("_CollisionTime", Time.timeSinceLevelLoad);
    
        Vector4 collisionPos = transform.InverseTransformPoint(collisionPoint);
        collisionPos.z = -transform.localScale.z/2;
        effectMaterial.SetVector("_CollisionPos", collisionPos);
        gameController.audioController.Play("PaddleBounceSynth");
    }

    // Shooting powerup methods
    void Shoot()
    {
        foreach (var spawner in shotSpawners)
        {
            Instantiate(shotPrefab, spawner.position, Quaternion.identity);
        }
        gameController.audioController.Play("LaserSynth");
    }

    public void SpawnBall()
    {   
        // create ball prefab at ball spawn
        GameObject ball = Instantiate(
            ballPrefab,
            ballSpawner.position,
            Quaternion.identity // rotation
        );

        // Computed at the top center, so the held ball gets angle 0 when launched.
        Vector2 topCollider = ownCollider.bounds.center; // as it's a capsule, the no-bouncing zone is the center of top semicircle
        topCollider.y += ownCollider.bounds.extents.y; // append half height

        Vector2 direction = CalculateOutgoingBallDirection(topCollider);

        attachedBalls.Add((ball.GetComponent<BallController>(), direction));

        // connect to the paddle
        FixedJoint2D joint = ball.AddComponent<FixedJoint2D>();
        joint.connectedBody = rigidBody;

    }

    public void ShootBalls()
    {
        if(attachedBalls.Count == 0){ // no balls to shoot
            return;
        }

        // Ends at the last held ball's position; the effect is placed where a ray from there
        // toward the paddle meets layer 6.
        Vector2 startPoint = Vector2.zero;
        foreach(var (ball, direction) in attachedBalls){
            // disconnect from paddle
            Object.Destroy(ball.GetComponent<FixedJoint2D>());
            
            // move to foreground
            ball.shouldMove = true;
            // set direction
            ball.SetDirection(direction);
            startPoint = ball.transform.position;
        }
        // clear list
        attachedBalls.Clear();

        // Launching restarts the field after a spawn or a lost life.
        gameController.movementEnabled = true;

        // bounce shader
        int layerMask = 1 << 6;
        RaycastHit2D hit = Physics2D.Raycast(startPoint, (Vector2)this.transform.position - startPoint, Mathf.Infinity, layerMask);
        PlayBounceEffect(hit.point);
    }
    public Color GetCollisionColor() {
        return effectMaterial.GetColor("_CollisionColor");
    }
    public void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
