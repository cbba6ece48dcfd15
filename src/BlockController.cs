using UnityEngine;

/// <summary>
/// Breaks when a ball or a shot hits it, scoring and maybe dropping a powerup; falling is Mover's
/// work.
/// </summary>
public class BlockController : MonoBehaviour
{
    public GameObject powerupPrefab;

    void Start()
    {
        GameController.instance.RegisterObject(this);
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.CompareTag("Ball")){
            Hit();
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("Shot")){
            Hit();
        }
    }

    void Hit()
    {
        GameController gameController = GameController.instance;
        gameController.RegisterBlockHit();
        PowerupSpec loot = gameController.GetLootToDrop();
        if(loot != null){
            GameObject powerup = Instantiate(powerupPrefab, transform.position, Quaternion.identity);
            powerup.GetComponent<PowerupController>().spec = loot;
        }
        Destroy();
    }

    /// <summary>
    /// Moves the block by offset, as when a lost life pushes the matrix back.
    /// </summary>
    public void MovePosition(Vector3 offset)
    {
        transform.position += offset;
    }
    /// <summary>
    /// Pass deregister false when the caller clears the list itself.
    /// </summary>
    public void Destroy(bool deregister = true, bool playEffect = true)
    {
        if(deregister){
            GameController.instance.DeregisterObject(this);
        }
        if(playEffect){
            GameController.instance.audioController.Play("BlockDestroySynth");
        }
        Object.Destroy(gameObject);
    }
}
