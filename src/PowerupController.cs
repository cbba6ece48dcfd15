/*
 * Falling pickup that tints itself from its spec, joins the controller's registry on Start, and
 * removes itself on touching the player or the end zone; its effects are applied by the paddle's
 * own trigger handler.
 */
using UnityEngine;

public class PowerupController : MonoBehaviour
{
    public PowerupSpec spec;

    void Start()
    {
        GetComponent<MeshRenderer>().material.color = spec.color;
        GameController.instance.RegisterObject(this);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("Player")){
            Destroy(true);
        }
        else if (collision.gameObject.CompareTag("EndZone"))
        {
            Destroy(true, false);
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
