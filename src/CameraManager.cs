using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// One camera framing, chosen by id: the camera sits distance behind pivot (local to the rig)
/// and looks at the point lookAtHeight above the rig, straight ahead of the pivot.
/// </summary>
[System.Serializable]
public class CameraState
{
    public string id;
    public Vector3 pivot;
    public float distance;
    public float lookAtHeight;
}

/// <summary>
/// Camera rig. The root follows the target and is turned by the look axes; the child camera is
/// blended to the active state's framing and then left alone, so a shake on it is not fought.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager singleton;

    #region Public Variables
    public Transform target;
    public Transform cameraTrans;
    public List<CameraState> states = new List<CameraState>();
    public string activeStateID;
    /// <summary>
    /// While true the "Mouse X"/"Mouse Y" axes (touch pad or mouse) turn the rig.
    /// </summary>
    public bool isController = true;
    /// <summary>
    /// True eases toward the target at followSpeed; false snaps onto it every frame.
    /// </summary>
    public bool isSmoothFollow;
    public float followSpeed = 5f;
    public float turnSpeed = 2f;
    public float minPitch = -30f;
    public float maxPitch = 60f;
    /// <summary>
    /// A state change takes 1 / transitionSpeed seconds.
    /// </summary>
    public float transitionSpeed = 3f;
    #endregion

    #region Private Variables
    private CameraState currentState;
    private float yaw;
    private float pitch;
    private float blend = 1f;
    private Vector3 fromPosition;
    private Quaternion fromRotation;
    #endregion

    #region BuiltIn Methods

    void Awake()
    {
        singleton = this;

        if (cameraTrans == null)
        {
            Camera cam = GetComponentInChildren<Camera>();
            if (cam != null)
                cameraTrans = cam.transform;
        }

        yaw = transform.eulerAngles.y;
        pitch = transform.eulerAngles.x;
        // Euler angles come back in 0..360; e.g. 350 means 10 degrees up.
        if (pitch > 180f)
            pitch -= 360f;

        // The first state is the starting framing; with none the camera stays where it was put.
        if (states.Count > 0)
            SetState(states[0]);
    }

    void LateUpdate()
    {
        FollowTarget();
        HandleRotation();
        PlaceCamera();
    }

    #endregion

    #region Core Methods

    /// <summary>
    /// Blends to the state with this id; an unknown id or the current one changes nothing.
    /// </summary>
    public void ChangeState(string id)
    {
        CameraState next = GetState(id);

        if (next == null || next == currentState)
            return;

        SetState(next);
    }

    CameraState GetState(string id)
    {
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i].id == id)
                return states[i];
        }
        return null;
    }

    void SetState(CameraState state)
    {
        currentState = state;
        activeStateID = state.id;

        if (cameraTrans != null)
        {
            fromPosition = cameraTrans.localPosition;
            fromRotation = cameraTrans.localRotation;
        }
        blend = 0f;
    }

    void FollowTarget()
    {
        if (target == null)
            return;

        if (isSmoothFollow)
            transform.position = Vector3.Lerp(transform.position, target.position, followSpeed * Time.deltaTime);
        else
            transform.position = target.position;
    }

    void HandleRotation()
    {
        if (isController)
        {
            yaw += CrossPlatformInputManager.GetAxis("Mouse X") * turnSpeed;
            pitch -= CrossPlatformInputManager.GetAxis("Mouse Y") * turnSpeed;
            pitch = Mathf.Clamp(pitch, minPitch, maxPitch);
        }

        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
    }

    /// <summary>
    /// Writes the camera only while blending, and stops once the state's framing is reached.
    /// </summary>
    void PlaceCamera()
    {
        if (blend >= 1f || currentState == null || cameraTrans == null)
            return;

        blend = Mathf.Clamp01(blend + transitionSpeed * Time.deltaTime);

        Vector3 wantedPosition = currentState.pivot - Vector3.forward * currentState.distance;
        Vector3 lookDir = new Vector3(currentState.pivot.x, currentState.lookAtHeight, 0f) - wantedPosition;
        Quaternion wantedRotation = lookDir == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(lookDir);

        cameraTrans.localPosition = Vector3.Lerp(fromPosition, wantedPosition, blend);
        cameraTrans.localRotation = Quaternion.Slerp(fromRotation, wantedRotation, blend);
    }

    #endregion
}
