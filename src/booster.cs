using UnityEngine;

/// <summary>
/// Trigger that pushes any object tagged "Player" on entry; its Rigidbody2D takes the force.
/// </summary>
public class booster : MonoBehaviour
{
    public float boosterSpeed;

     /// <summary>
     /// boosterSpeed scales the player's current velocity, so a player standing still gets only the
     /// constant term.
     /// </summary>
     private void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.tag == "Player") {
            Debug.Log("Contacted Booster");
            Rigidbody2D collidedBody = col.gameObject.GetComponent<Rigidbody2D>();
            collidedBody.AddForce(new Vector2(1, 1) + (collidedBody.velocity * boosterSpeed));
        }
    }
}
