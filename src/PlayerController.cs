/*
 * Drives a 2D player from per-frame input: horizontal movement with a speed ramp, a jump allowed
 * only while grounded, and a mouse-aimed grapple. Each frame the cursor selects a grapple point
 * that is within grappleAssistDistance of the cursor and within grappleDistance of the player.
 * Pressing the left button ties the player to that point with the DistanceJoint2D and draws the
 * rope with the LineRenderer. Releasing frees the player and adds a boost impulse. Any collision
 * marks the player grounded again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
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
    public float grappleAssistDistance;
    public Transform spawnPoint;
    public GameObject grappleAssistVisual;

    // Start is called before the first frame update
    void Start()
    {
        isGrounded = true;
        // The joint starts off so the player is not tethered before the first grapple.
        distanceJoint.enabled = false;
        transform.position = spawnPoint.position;
    }

    // Update is called once per frame
    void Update()
    {
        movement.x = Input.GetAxisRaw("Horizontal");

        // ScreenToWorldPoint returns a Vector3, and assigning it to a Vector2 drops z.
        Vector2 targetPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        lookDir = (targetPos - new Vector2(transform.position.x, transform.position.y)).normalized;
        float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;
        // The child is looked up by name every frame and turned to face the cursor.
        transform.Find("FirePointAxis").eulerAngles = new Vector3(0, 0, angle);

        this.grapplePoint = null;
        // The loop does not break, so when several points qualify, the last one in the list is
        // used.
        foreach(GameObject grapplePoint in grapplePoints) {
            if (Vector2.Distance(targetPos, grapplePoint.transform.position) < grappleAssistDistance && Vector2.Distance(transform.position, grapplePoint.transform.position) < grappleDistance) {
                // Chosen afresh each frame, so a point the cursor or player has left is not grabbed.
                this.grapplePoint = grapplePoint;
                // The marker moves only when a point qualifies, so otherwise it stays where it was
                // last placed.
                grappleAssistVisual.transform.position = this.grapplePoint.transform.position;
            }
        }

        if (Input.GetMouseButtonDown(0)) {
            // Pressing with no qualifying point does nothing, and isGrappled stays false, so the
            // later release gives no boost.
            if (grapplePoint != null) {
                lineRenderer.SetPosition(0, grapplePoint.transform.position);
                lineRenderer.SetPosition(1, firePoint.position);
                // With no connected body, connectedAnchor is a world position, so the joint pins
                // the player to the point's current spot.
                distanceJoint.connectedAnchor = grapplePoint.transform.position;
                distanceJoint.enabled = true;
                lineRenderer.enabled = true;
                Debug.Log("Hit");
                isGrappled = true;
            }
        }
        else if (Input.GetMouseButtonUp(0)) {
            distanceJoint.enabled = false;
            lineRenderer.enabled = false;
            grapplePoint = null;
            if (isGrappled) {
                // Release impulse grows with swing speed times grappleBoost.
                rb.AddForce(rb.velocity * grappleBoost, ForceMode2D.Impulse);
            }
            isGrappled = false;
        }

        if(distanceJoint.enabled) {
            // End 0 stays on the grapple point while end 1 follows the player as it swings.
            lineRenderer.SetPosition(1, transform.position);
        }

        if (Input.GetKeyDown(KeyCode.Space) && isGrounded) {
            rb.velocity = new Vector2(rb.velocity.x, jumpSpeed);
            // Any later collision sets this back to true, walls included, which allows the next
            // jump.
            isGrounded = false;
        }

        if(movement.x != 0) {
            if (acceleration < maxSpeed) {
                // The ramp adds accelerationSpeed per second and can pass maxSpeed by one step.
                // For example, starting at 5 with a rate of 10 and a cap of 12, the value reaches
                // 10 after half a second.
                acceleration += accelerationSpeed * Time.deltaTime;
            }
        }
        else {
            acceleration = defaultAcceleration;
        }
        // Horizontal velocity follows the input on the ground or while a direction is held; in the
        // air with no input it keeps the boost and swing momentum.
        if (isGrounded || movement.x != 0) {
            // With keyboard input GetAxisRaw gives -1, 0 or 1, so the horizontal speed is plus or
            // minus acceleration.
            rb.velocity = new Vector2(movement.x * acceleration, rb.velocity.y); 
        }
    }

    public void OnCollisionEnter2D(Collision2D col) {
        isGrounded = true;
    }

    void OnDrawGizmosSelected() {
        Gizmos.DrawWireSphere(transform.position, grappleDistance + 1);
        // The assist radius is drawn around the player, but the code measures it from the cursor.
        Gizmos.DrawWireSphere(transform.position, grappleAssistDistance);
    }
}
