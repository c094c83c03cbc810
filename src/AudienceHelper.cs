/*
 * Keeps the crowd out of sync at start: every child Animation loops a randomly chosen clip from
 * names, starting at a random offset between zero and three seconds.
 */
using UnityEngine;

public class AudienceHelper : MonoBehaviour
{
    private string[] names = {"idle", "applause", "applause2",
                              "celebration", "celebration2","celebration3"};
    void Start()
    {
        Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
        foreach(Animation anim in anims) {
            // The integer Random.Range excludes its upper bound, so any of the six names can be
            // picked.
            string name = names[Random.Range(0, names.Length)];
            anim.wrapMode = WrapMode.Loop;
            anim.CrossFade(name);
            anim[name].time = Random.Range(0f, 3f);
        }
    }
}
