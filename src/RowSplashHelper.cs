/*
 * Spawns a splash quad each time the CrewAnimListener on this object raises OarSplash, then scales
 * it up and fades it in and out before destroying it. Awake subscribes and OnDestroy unsubscribes,
 * so the listener must stay on the object.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CrewAnimListener))]
public class RowSplashHelper : MonoBehaviour
{
    public GameObject OarSplashQuadPrefab;

    private CrewAnimListener _myOarListener;
    
    void Awake()
    {
        _myOarListener = GetComponent<CrewAnimListener>();
        _myOarListener.OarSplash += OnOarSplash;
    }

    void OnOarSplash()
    {
        GameObject splash = Instantiate(OarSplashQuadPrefab);
        // The quad is first placed relative to this object. Its world height is then pinned to
        // 0.01 and the parent is dropped, so the splash stays where it spawned even if this object
        // moves.
        splash.transform.SetParent(this.transform);
        splash.transform.ResetToZero();
        splash.transform.localScale = new Vector3(10f,8f,1f);
        splash.transform.localRotation = Quaternion.Euler(new Vector3(90f,90f,0f));
        splash.transform.position = new Vector3(splash.transform.position.x, 0.01f, splash.transform.position.z);
        splash.transform.SetParent(null);

        // Make this renderer quad into its own material
        Renderer quadRenderer = splash.GetComponent<Renderer>();
        // A cloned material lets each splash fade on its own without changing the prefab's shared
        // material. It starts fully transparent.
        Material cloneMat = Instantiate(quadRenderer.sharedMaterial);
        quadRenderer.material = cloneMat;
        cloneMat.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        float timer = 2f;
        splash.transform.DOScale(new Vector3(16f, 12f, 1f), 2f);
        // timer runs from 2 to 0 over 1.5 s. Above 1 the alpha is 2 - timer, so it fades in from 0
        // to 1; below 1 the alpha equals timer, so it fades out. At timer 1.5 or 0.5 the alpha is
        // 0.5. The 2 s scale tween is cut short when the splash is destroyed at 1.5 s.
        DOTween.To(()=>timer, x=>timer=x, 0f, 1.5f).OnUpdate(()=>
            {
                float alpha = timer;
                if(timer > 1f)
                {
                    alpha = 1f - (timer - 1f);
                }
                cloneMat.color = new Color(cloneMat.color.r, cloneMat.color.g, cloneMat.color.b, alpha);
            }).OnComplete(()=>
            {
                if(splash != null)
                {
                    GameObject.Destroy(splash);
                }
                // The cloned material is destroyed separately, because destroying the GameObject
                // does not free a Material made with Instantiate.
                GameObject.Destroy(cloneMat);
            });
    }

    void OnDestroy()
    {
        _myOarListener.OarSplash -= OnOarSplash;
    }
}
