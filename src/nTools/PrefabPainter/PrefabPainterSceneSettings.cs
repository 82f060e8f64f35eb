/*
 * Declares a two-value enum and a component holding one Inspector-assignable GameObject reference.
 */
using UnityEngine;

public enum InteractionType
{
    Chair_View = 0,
    Screen_UI = 1
}

namespace nTools.PrefabPainter
{
    public class PrefabPainterSceneSettings : MonoBehaviour
    {
        public GameObject parentForPrefabs;

    }
}
