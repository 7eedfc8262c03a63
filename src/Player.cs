/*
 * Keyboard input sets a Rigidbody's velocity each physics step, and the mouse turns the body
 * sideways and the camera up and down once a left click locks the cursor. CursorLocknroll keeps
 * cursorLockState matched to the cursor, which gates mouse look.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    private Rigidbody rigid;
    /// <summary>
    /// Set only by CursorLocknroll and false at start, so mouse look waits for a click.
    /// </summary>
    private bool cursorLockState;
    [SerializeField]
    private Transform camera_T;
    [SerializeField]
    private float speed = 2f;

    // Start is called before the first frame update
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (cursorLockState)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X"), 0);
            camera_T.Rotate(-Input.GetAxis("Mouse Y"), 0, 0);
        }
        else if (Input.GetMouseButton(0) && !cursorLockState)
            CursorLocknroll(true);
    }

    private void FixedUpdate()
    {
        // Velocity is overwritten each step, so the body stops when no key is held. The direction
        // is not normalized, so W plus D moves at about 1.41 times speed.
        rigid.velocity = MoveDirection() * speed;
    }

    private Vector3 MoveDirection()
    {
        Vector3 moveDir = new Vector3();

        if (Input.GetKey(KeyCode.W))
        {
            moveDir = moveDir + transform.forward;
        }
        if (Input.GetKey(KeyCode.A))
        {
            moveDir = moveDir - transform.right;
        }
        if (Input.GetKey(KeyCode.S))
        {
            moveDir = moveDir - transform.forward;
        }
        if (Input.GetKey(KeyCode.D))
        {
            moveDir = moveDir + transform.right;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            moveDir = moveDir + Vector3.up;
        }
        if (Input.GetKey(KeyCode.LeftShift))
        {
            moveDir = moveDir + Vector3.down;
        }

        return moveDir;
    }

    public void CursorLocknroll(bool locked)
    {
        // Unlocking always goes through, but locking is refused while a menu is open or this
        // component is disabled.
        if ((GUIDirecter.OpenMenu || !enabled) && locked)
            return;

        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        print("Cursor " + Cursor.lockState.ToString());
        // The cursor is hidden exactly when it is locked.
        Cursor.visible = !locked;
        cursorLockState = locked;
    }
}
