// TouchRotate.cs
using UnityEngine;

public class TouchRotate : MonoBehaviour
{
    public Transform target;
    float x;
    float y;
    float distance = 10f;
    float xSpeed = 250f;
    float ySpeed = 120f;
    int xsign = 1;
    
    void Start()
    {
        // Seeds yaw (x) from the Y Euler angle and pitch (y) from X. It then places the object
        // distance units back from target along that rotation, so it faces target.
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        
        
        Quaternion rotation = Quaternion.Euler(y, x, 0);  
        
        Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
        
        
        transform.rotation = rotation;
        transform.position = position;
    }

    void LateUpdate ()
    {

        Vector3 dir = transform.TransformDirection(Vector3.up);
        Vector3 dirTarget = target.transform.TransformDirection(Vector3.up);

        

        // When the object's up points against the target's up (the view has flipped past
        // vertical), horizontal drags are inverted so the orbit keeps following the finger.
        if(Vector3.Dot( dir, dirTarget) < 0){
            xsign = -1;
        }
        else{
            xsign = 1;
        }

        foreach (Touch touch in Input.touches) {
            Logger.Debug(touch.phase.ToString());
           if (touch.phase == TouchPhase.Moved) {
                // Each moved touch adds its pixel delta × speed × 0.02, so a 10-pixel drag turns
                // yaw 50° and pitch 24°. Upward drags lower the pitch, and pitch is not clamped.
                x += xsign * touch.deltaPosition.x * xSpeed * 0.02f;
                y -= (touch.deltaPosition.y * ySpeed * 0.02f);
                
                Quaternion rotation = Quaternion.Euler(y, x, 0);
                Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
                
                transform.rotation = rotation;
                transform.position = position;
            }
        }
    }


}
