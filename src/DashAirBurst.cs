using UnityEngine;

public class DashAirBurst : MonoBehaviour
{

    Animator anim;
    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Get a Vector3
    /// Play an animation in the direction of the vector
    /// </summary>
    public void Burst(Vector3 spawnLoc, Vector3 targetVec, bool useOffset = true)
    {
        BaseBurst("Burst", spawnLoc, targetVec, useOffset);
    }

    /// <summary>
    /// Get a Vector3
    /// Play an animation in the direction of the vector
    /// </summary>
    private void BaseBurst(string givenAnimName, Vector3 givenLoc, Vector3 givenVec, bool useOffset)
    {
        // Angle from up is unsigned, so rightward vectors get negated: (1,0,0) gives -90 degrees.
        gameObject.SetActive(true);

        //Rotate the object to be in the direction of the vector
        transform.localEulerAngles = new Vector3(0,0,Vector3.Angle(Vector3.up, givenVec) * (givenVec.x > 0 ? -1 : 1));
        // The offset is givenVec's full length, so its magnitude sets how far ahead it appears.
        transform.position = useOffset ? givenLoc + givenVec : givenLoc;

        // Time 0 restarts the clip even mid-play.
        anim.Play(givenAnimName, -1,0);
    }

    public void DisableGameObject()
    {
        gameObject.SetActive(false);
    }
}
