// Stand-in for HighlightingSystem: the outline highlighter of an object and the camera-side renderer,
// holding the highlight state (on/off, see-through, colour) with nothing drawn.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool highlighted, seeThrough;
        public Color color = Color.white;

        public void SeeThroughOn() => seeThrough = true;

        // Sets the colour used while the highlight is on.
        public void OnParams(Color color) => this.color = color;

        public void On() => highlighted = true;

        public void Off() => highlighted = false;
    }

    public class HighlighterRenderer : MonoBehaviour { }
}
