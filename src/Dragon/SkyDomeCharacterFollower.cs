/*
 * Keeps the sky dome centred on the player horizontally while the dome holds its own height, and
 * sets the fog strength on one of its materials. Following starts only once SetPlayer has supplied
 * a player.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyDomeCharacterFollower : BaseObject
    {
        private SkyPlayer m_player;

        Renderer m_skydomeRenderer;
        [SerializeField]
        private int m_skydomeMaterialIndex = 1;

        protected override void Awake()
        {
            base.Awake();
            m_skydomeRenderer = GetComponent<Renderer>();
        }

        public void SetPlayer(SkyPlayer player)
        {
            m_player = player;
        }

        void Update()
        {
            if (m_player != null)
            {
                Vector3 pos = m_player.transform.position;
                // Only x and z follow the player; the dome keeps its own height.
                pos.y = transform.position.y;
                transform.position = pos;
            }
        }

        public void SetFog(float value)
        {
            // Renderer.materials gives this renderer its own material instances, and
            // m_skydomeMaterialIndex must be a valid index into them.
            m_skydomeRenderer.materials[m_skydomeMaterialIndex].SetFloat("_FogStrength", value);
        }
    }
}
