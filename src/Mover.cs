/*
 * Moves its rigidbody by a fixed velocity each physics step; objects with listenToMovementEnabled
 * stop while the controller freezes movement and are scaled by its speed modifier, while others
 * always move at plain speed.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    public Vector3 velocity;
    public bool listenToMovementEnabled;
    //movement speed should be defined in units per seconds
    private Rigidbody2D rigidBody;
    private GameController gameController;

    void Awake() {
        rigidBody = GetComponent<Rigidbody2D>();
    }
    void Start() {
        gameController = GameController.instance;
    }
    void FixedUpdate()
    {
        if(!listenToMovementEnabled || gameController.movementEnabled){
            float velModifier = listenToMovementEnabled? gameController.speedModifier : 1f;
            rigidBody.MovePosition(transform.position + velocity * Time.deltaTime * velModifier);
        }
    }
}
