/*
 * Moves the player the same way as the mouse-aimed controller, but grapples with the configurable
 * grappleKey and jumps with W. No cursor is involved. Each frame, any grapple point within
 * grappleDistance of the player qualifies, and the last qualifying one in the list is used.
 * Holding the key ties the player to that point with the DistanceJoint2D and draws the rope.
 * Releasing the key frees the player and adds a velocity-scaled impulse.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerControllerRangeMode : MonoBehaviour
{
    public float maxSpeed;
    public float acceleration;
    public float accelerationSpeed;
    public float defaultAcceleration;
    public Camera mainCamera;
    public LineRenderer lineRenderer;
    public DistanceJoint2D distanceJoint;
    public float grappleDistance;
    public Vector2 movement;
    public float jumpSpeed;
    public Rigidbody2D rb;
    public Vector2 lookDir;
    public Transform firePoint;
    public float grappleBoost;
    private bool isGrappled;
    public bool isGrounded = true;
    public List<GameObject> grapplePoints = new List<GameObject>();
    private GameObject grapplePoint;
    public Transform spawnPoint;
    public KeyCode grappleKey;

    // Start is called before the first frame update
    void Start()
    {
        isGrounded = true;
        distanceJoint.enabled = false;
        transform.position = spawnPoint.position;
    }

    // Update is called once per frame
    void Update()
    {
        movement.x = Input.GetAxisRaw("Horizontal");

        this.grapplePoint = null;
        foreach(GameObject grapplePoint in grapplePoints) {
            // This check uses distance from the player only, so the nearest point is not
            // preferred.
            if (Vector2.Distance(transform.position, grapplePoint.transform.position) < grappleDistance) {
                // Chosen afresh each frame, so a point the player has left is not grabbed.
                this.grapplePoint = grapplePoint;
            }
        }

        if (Input.GetKeyDown(grappleKey)) {
            // A key press out of range does nothing, and the release that follows gives no boost.
            if (grapplePoint != null) {
                lineRenderer.SetPosition(0, grapplePoint.transform.position);
                lineRenderer.SetPosition(1, firePoint.position);
                // With no connected body the anchor is in world space, fixed at the point's
                // position at press time.
                distanceJoint.connectedAnchor = grapplePoint.transform.position;
                distanceJoint.enabled = true;
                lineRenderer.enabled = true;
                Debug.Log("Hit");
                isGrappled = true;
            }
        }
        else if (Input.GetKeyUp(grappleKey)) {
            distanceJoint.enabled = false;
            lineRenderer.enabled = false;
            // Clearing the point here has no lasting effect, because the next frame's scan selects
            // it again.
            grapplePoint = null;
            if (isGrappled) {
                // Same release impulse as the mouse controller: velocity times grappleBoost.
                rb.AddForce(rb.velocity * grappleBoost, ForceMode2D.Impulse);
            }
            isGrappled = false;
        }

        if(distanceJoint.enabled) {
            lineRenderer.SetPosition(1, transform.position);
        }

        if (Input.GetKeyDown(KeyCode.W) && isGrounded) {
            rb.velocity = new Vector2(rb.velocity.x, jumpSpeed);
            // Jumping resets only the vertical speed, and any collision re-enables it.
            isGrounded = false;
        }

        if(movement.x != 0) {
            if (acceleration < maxSpeed) {
                // The speed ramps toward maxSpeed while a direction is held and drops back to
                // defaultAcceleration when it is released.
                acceleration += accelerationSpeed * Time.deltaTime;
            }
        }
        else {
            acceleration = defaultAcceleration;
        }
        // In the air with no input, horizontal momentum is kept.
        if (isGrounded || movement.x != 0) {
            rb.velocity = new Vector2(movement.x * acceleration, rb.velocity.y); 
        }
    }

    public void OnCollisionEnter2D(Collision2D col) {
        isGrounded = true;
    }

    void OnDrawGizmosSelected() {
        // This sphere shows the grapple reach, drawn one unit larger than grappleDistance.
        Gizmos.DrawWireSphere(transform.position, grappleDistance + 1);
    }
}
