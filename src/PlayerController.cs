/*
 * Drives a swinging pod through three states in turn: ROTATION swings it between about -90 and 90
 * degrees; SHOOT, started by Space or the button, moves it along its local down axis; REWIND pulls
 * it back along local up. When it is back at its starting spot, it snaps to that spot and starts
 * swinging again. The origin is captured in Start.
 */
using UnityEngine;
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The rotation speed is degrees per frame and its sign sets the swing direction. The speed is
    /// in world units per second.
    /// </summary>
    private float _rotationSpeed = 1.5f, _angle, _speed = 7, _slowDown;
    /// <summary>
    /// These are the world-space limits. Once |x| passes 8 or |y| passes 5, a shot turns into a
    /// rewind.
    /// </summary>
    private float maxX = 8, MaxY = 5;
    private Vector2 _Origin;
    private bool _flagRob = false;
    private PobState pobState = PobState.ROTATION;
    public enum PobState
    {
        ROTATION,
        SHOOT,
        REWIND
    };

    void Start()
    {
        _Origin = transform.position;
    }

    /// <summary>
    /// Button presses during SHOOT or REWIND are ignored, so a shot cannot restart halfway.
    /// </summary>
    public void ShootButtonClick()
    {
        if (pobState == PobState.ROTATION)
        {
            pobState = PobState.SHOOT;
        }
    }

    void Update()
    {
        switch (pobState)
        {
            case PobState.ROTATION: //đang ở trang thái quay

                // Switching state here does not skip this frame's rotation step below, so the pod
                // turns once more before it fires.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    pobState = PobState.SHOOT;
                }
                _angle += _rotationSpeed;
                // The check runs after the increment, so the angle overshoots before it turns
                // back. For example, 89 + 1.5 = 90.5, which flips the sign, and the next frame
                // gives 89.
                if (_angle > 90 || _angle < -90)
                {
                    _rotationSpeed *= -1;
                }
                transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);

                break;
            case PobState.SHOOT:    //đang ở trạng thái phóng
                // The translation is in local space, so the pod travels along whatever angle it
                // held when it fired.
                transform.Translate(Vector3.down * _speed * Time.deltaTime);
                if (Mathf.Abs(transform.position.x) > maxX || Mathf.Abs(transform.position.y) > MaxY)
                {
                    pobState = PobState.REWIND;
                    return;
                }

                break;
            // The pod retraces its outward path because the rotation does not change during SHOOT
            // and REWIND.
            case PobState.REWIND:   //đang trường hợp thu về
                
                transform.Translate(Vector3.up * (_speed - _slowDown) * Time.deltaTime);
                // The floored coordinates are compared so that the pod does not have to land
                // exactly on the origin. For example, x=0.2 and origin x=0.9 both floor to 0. The
                // next line then snaps it exactly into place.
                if (Mathf.Floor(transform.position.x) == Mathf.Floor(_Origin.x) && Mathf.Floor(transform.position.y) == Mathf.Floor(_Origin.y))  // khi đang trạng thái thu về mà vị trí trùng vớ vị trí ban đầu là về trạng thái quay,
                {
                    transform.position = _Origin;

                    _slowDown = 0;
                    pobState = PobState.ROTATION;
                    _flagRob = false;
                   
                }
                break;
        }



    }
}
