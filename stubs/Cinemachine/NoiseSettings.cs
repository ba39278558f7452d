// Stand-in for Unity Cinemachine: a noise profile asset (only handed around here).
using UnityEngine;

namespace Cinemachine
{
    public class NoiseSettings : ScriptableObject
    {
    }
}
