/*
 * Moves this object to a target transform plus an offset in LateUpdate, after other updates have
 * moved the target; with followCamera set, Start targets the camera.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour {
    public Transform followTransform;
    public Vector3 followOffset;
    Vector3 calcPosition;

    public bool useMinMaxYPos;
    public Vector2 minMaxYPos;
    public bool followCamera;

    void Start() {
        if(followCamera) {
            followTransform = GameController.cameraController.transform;
        }
    }

    void LateUpdate() {
        if(followTransform == null) {
            return;
        }

        calcPosition = followTransform.position + followOffset;
        if(useMinMaxYPos) {
            // When the Y value is out of range, the object stays where it is instead of being
            // clamped, and X is not updated either.
            if(calcPosition.y < minMaxYPos.x || calcPosition.y > minMaxYPos.y) {
                return;
            }
        }

        transform.position = calcPosition;
    }
}
