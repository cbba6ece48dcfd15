using UnityEngine;

/// <summary>
/// Moves along its direction while shouldMove, bounces off walls and blocks, and is lost in the end
/// zone.
/// </summary>
public class BallController : MonoBehaviour
{
    public float speed;
    [Tooltip("Cleared by the paddle while it holds the ball, set when it launches it")]
    public bool shouldMove;
    [HideInInspector]
    public bool super;

    private Rigidbody2D rigidBody;
    private GameController gameController;
    private Vector2 direction;
    private float superEndTime;

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody2D>();
    }
    void Start()
    {
        gameController = GameController.instance;
        gameController.RegisterObject(this);
    }
    void FixedUpdate()
    {
        if(super && Time.timeSinceLevelLoad >= superEndTime){
            SetSuper(false);
        }
        if(shouldMove){
            rigidBody.MovePosition((Vector2)transform.position + direction * speed * gameController.speedModifier * Time.deltaTime);
        }
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        // A super ball goes on through blocks; the block breaks itself.
        bool isBlock = collision.gameObject.CompareTag("Block");
        if(collision.gameObject.CompareTag("Bounds") || (isBlock && !super)){
            Vector2 normal = collision.GetContact(0).normal;
            // Only a ball moving into the surface turns, so two contacts in one step bounce it once.
            if(Vector2.Dot(direction, normal) < 0){
                SetDirection(Vector2.Reflect(direction, normal));
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("EndZone")){
            Destroy();
        }
    }

    public void SetDirection(Vector2 direction)
    {
        this.direction = direction.normalized;
    }
    public void SetSuper(bool value, float duration = 0)
    {
        super = value;
        superEndTime = Time.timeSinceLevelLoad + duration;
    }
    /// <summary>
    /// Adds count moving balls at this one's place, their directions spread evenly around its own.
    /// </summary>
    public void Split(int count)
    {
        for (int i = 1; i <= count; i++)
        {
            GameObject newBall = Instantiate(gameController.livePaddle.ballPrefab, transform.position, Quaternion.identity);
            BallController ball = newBall.GetComponent<BallController>();
            ball.SetDirection(Utils.Rotate(direction, 2 * Mathf.PI * i / (count + 1)));
            ball.shouldMove = true;
        }
    }
    /// <summary>
    /// Pass deregister false when the caller clears the list itself.
    /// </summary>
    public void Destroy(bool deregister = true)
    {
        if(deregister){
            GameController.instance.DeregisterObject(this);
        }
        Object.Destroy(gameObject);
    }
}
