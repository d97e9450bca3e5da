// Stand-in for the Dynamic Fog renderer effect (a plain stand-in: nothing is drawn).
using UnityEngine;

namespace DynamicFogAndMist
{
    public class DynamicFog : MonoBehaviour
    {
        public float alpha = 1f;
    }
}
