/*
 * Rotates the compass on the map shader with the dragon's heading. Each frame it writes the
 * negated yaw of the dragon transform, fetched once in Start, to the map's shader animator.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyMapCompass : BaseObject
    {
        [SerializeField]
        private ShaderSkyMapManager m_mapShaderAnimator;

        private Transform m_player;

        protected override void Start()
        {
            base.Start();

            m_player = DragonGlobalAccessor.DragonGame.GetSkyPlayer().GetDragonTransform();
        }

        void Update()
        {
            m_mapShaderAnimator.Animate = -m_player.eulerAngles.y;
        }
    }
}
