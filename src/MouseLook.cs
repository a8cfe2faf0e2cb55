/*
 * Turns mouse movement into yaw, pitch or both for the object it is attached to. It accumulates
 * angles, clamps them, and applies them on top of the rotation captured in Start. It stops while
 * the game is paused, and ApplyAngle lets other code add offsets such as recoil, which are clamped
 * and applied on the next Update.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15.0f;
    public float sensitivityY = 15.0f;

    public float minimumX = -360.0f;
    public float maximumX = 360.0f;

    public float minimumY = -60.0f;
    public float maximumY = 60.0f;

    /// <summary>
    /// Accumulated angles in degrees, relative to originalRotation.
    /// </summary>
    private float rotationX;
    private float rotationY;

    Quaternion originalRotation;

    private void Update()
    {
        if( CrossSceneValues.gamePaused )
        {
            return;
        }

        if (axes == RotationAxes.MouseXAndY)
        {
            rotationX += Input.GetAxis("Mouse X") * sensitivityX;
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;

            rotationX = ClampAngle(rotationX, minimumX, maximumX);
            rotationY = ClampAngle(rotationY, minimumY, maximumY);

            Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
            Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, -Vector3.right);

            // Yaw is applied before pitch, so pitch turns around the already-yawed local right
            // axis.
            transform.localRotation = originalRotation * xQuaternion * yQuaternion;
        }
        else if (axes == RotationAxes.MouseX)
        {
            rotationX += Input.GetAxis("Mouse X") * sensitivityX;
            
            rotationX = ClampAngle(rotationX, minimumX, maximumX);

            Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
            transform.localRotation = originalRotation * xQuaternion;
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;

            rotationY = ClampAngle(rotationY, minimumY, maximumY);

            Quaternion yQuaternion = Quaternion.AngleAxis(-rotationY, Vector3.right);
            transform.localRotation = originalRotation * yQuaternion;
        }
    }

    void Start()
    {
        // Freezing physics rotation keeps the rigidbody from fighting the rotation set here.
        if (rigidbody)
        {
            rigidbody.freezeRotation = true;
        }

        // Captured once, so all mouse rotation is measured from the pose the object started in.
        originalRotation = transform.localRotation;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Wraps by a single turn, then clamps. Example: 370 becomes 10, then clamps to 10 within
        // -60..60, while -400 becomes -40.
        if (angle < -360)
            angle += 360;

        if (angle > 360)
            angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }

    public void ApplyAngle( Vector2 angle )
    {
        // Only adds to the accumulated angles, so limits are enforced when Update next clamps
        // them.
        rotationX += angle.x;
        rotationY += angle.y;
    }

}
