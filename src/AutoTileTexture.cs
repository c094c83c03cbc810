/*
 * In the editor, while Active is set, every gizmo draw matches main texture tiling to the object's
 * world X scale and pins local Y scale to 1.
 */
using UnityEngine;

public class AutoTileTexture : MonoBehaviour
{

    public bool Active;
    private float yscale = 1.0f;


	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    void OnDrawGizmos()
    {
        yscale = 1.0f;

        if (Active)
        {
            // sharedMaterial is the material asset itself, so every renderer using it gets this
            // tiling; lossyScale.x of 4 gives tiling (4, 1).
            gameObject.GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", new Vector2(gameObject.transform.lossyScale.x * 1.0f, yscale));
            transform.localScale = new Vector3(transform.localScale.x, 1.0f, transform.localScale.z);
        }
    }

}
