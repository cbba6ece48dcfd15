/*
 * Shot from the shooting powerup: it registers with the controller on Start and, on touching the
 * bounds or a block, deregisters and destroys itself.
 */
using UnityEngine;

public class ShotController : MonoBehaviour
{
    void Start()
    {
        GameController.instance.RegisterObject(this);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("Bounds") || collision.gameObject.CompareTag("Block")) {
            Destroy(true, true);
        }
    }

    public void Destroy(bool deregister = true, bool playEffect = true)
    {
        if(deregister){
            GameController.instance.DeregisterObject(this);
        }
        Object.Destroy(gameObject);
    }
}
