// The intro cameras' hexagonal-bokeh depth-of-field image effect. Nothing is drawn in this build, so it has
// no settings; IntroCameraManager only switches it off through enabled when a camera move starts.
using UnityEngine;

public class HexBokeh : MonoBehaviour
{
}
