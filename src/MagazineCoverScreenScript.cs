/*
 * Declares inspector references to exit and share buttons and a private foal object field.
 */
using UnityEngine;

public class MagazineCoverScreenScript : MonoBehaviour {

    [Header("Objects")]
    public GameObject ExitButton;
    public GameObject ShareButton;

    private GameObject _Foal3D = null;
}
