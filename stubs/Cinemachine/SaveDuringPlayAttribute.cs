// Stand-in for Unity Cinemachine: marks a component whose play-mode edits the editor keeps (no effect here).
using System;

namespace Cinemachine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute
    {
    }
}
