/*
 * Moves the attached camera from a stored first pose (position, rotation, field of view) to a
 * second pose with DOTween, either once or looping. Awake hides the object. When PlayOnAwake is
 * set, StartMoving snaps the camera to the first pose, shows it again and starts the tweens. A
 * one-shot move ends in RaiseOnComplete, which may stop and hide the camera before notifying the
 * static OnCameraMoveComplete listeners; the looping branch never reaches it.
 */
using UnityEngine;
using System;
using DG.Tweening;

[RequireComponent(typeof(Camera))]
public class CameraMover : MonoBehaviour {

    public float MOVE_TIME;
    public bool SHOULD_LOOP;
    public LoopType LOOP_TYPE;

    [Header("Position Data")]
    public Vector3 FirstPosition;
    public Quaternion FirstRotation;
    public float FirstFov;
    public Vector3 SecondPosition;
    public Quaternion SecondRotation;
    public float SecondFov;
    
    public bool PlayOnAwake = true;
    public bool KillOnFinish = true;
    
    public static Action<CameraMover> OnCameraMoveComplete;
    
    /// <summary>
    /// The kill runs before the listeners, so a listener that restarts this mover is not undone by
    /// StopAndKill.
    /// </summary>
    private void RaiseOnComplete() {
        if (KillOnFinish) {
            StopAndKill();
        }
        if (OnCameraMoveComplete != null) {
            OnCameraMoveComplete(this);
        }
    }
    
    public void GoToFirst() {
        transform.position = FirstPosition;
        transform.rotation = FirstRotation;
        transform.GetComponent<Camera>().fieldOfView = FirstFov;
    }
    
    public void GoToSecond() {
        transform.position = SecondPosition;
        transform.rotation = SecondRotation;
        transform.GetComponent<Camera>().fieldOfView = SecondFov;
    }
    
    public void SetCurAsFirst() {
        FirstPosition = transform.position;
        FirstRotation = transform.rotation;
        FirstFov = transform.GetComponent<Camera>().fieldOfView;        
    }

    public void SetCurAsSecond() {
        SecondPosition = transform.position;
        SecondRotation = transform.rotation;
        SecondFov = transform.GetComponent<Camera>().fieldOfView;        
    }
    
    /// <summary>
    /// Hiding first means a mover with PlayOnAwake off stays hidden until StartMoving is called.
    /// </summary>
    void Awake() {
        gameObject.SetActive(false);
        if (PlayOnAwake) {
            StartMoving();
        }
    }
    
    /// <summary>
    /// Only x changes, so later moves slide along the given x while y, z, rotation and field of
    /// view keep their stored values.
    /// </summary>
    public void OverrideXPos(float x) {
        FirstPosition.x = x;
        SecondPosition.x = x;
    }
    
    public void StartMoving() {
        transform.position = FirstPosition;
        transform.rotation = FirstRotation;
        transform.GetComponent<Camera>().fieldOfView = FirstFov;
        gameObject.SetActive(true);
        
        // Looping moves repeat 100 times by LOOP_TYPE with DOTween's default ease and raise no
        // completion; the field of view is never tweened, only set to FirstFov above.
        if (SHOULD_LOOP) {
            transform.DOMove(SecondPosition, MOVE_TIME).SetLoops(100, LOOP_TYPE);
        } else {
            transform.DOMove(SecondPosition, MOVE_TIME).SetEase(Ease.Linear).OnComplete(RaiseOnComplete);
        }
        transform.DORotate(SecondRotation.eulerAngles, MOVE_TIME, RotateMode.Fast);
    }
    
    public void StopAndKill() {
        transform.DOKill(false);
        gameObject.SetActive(false);
    }
    
}
