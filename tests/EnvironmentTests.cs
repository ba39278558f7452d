/*
 * Tests for two environment fixtures in the engine test harness. The first builds a game with a
 * player spawner and a LightManager capped at two point lights, places four disabled point lights
 * along x, and checks which of them end up lit before and after the player moves. The second
 * checks the fog a FogModifier applies while active and after it is deactivated, and that
 * SetEnvironmentCausticts copies a CausticsStats scale onto its material.
 */
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class EnvironmentTests : EngineTest
    {
        /// <summary>
        /// Builds a light at (x, 0, 0) that starts disabled at intensity 4, with a PointLight
        /// beside it, so any light found enabled later was switched on by the manager. The name
        /// includes x to tell the objects apart.
        /// </summary>
        private static Light MakePointLight(float x)
        {
            var go = new GameObject("PointLight" + x);
            go.transform.position = new Vector3(x, 0f, 0f);
            Light light = go.AddComponent<Light>();
            light.intensity = 4f;
            light.enabled = false;
            go.AddComponent<PointLight>();
            return light;
        }

        [Fact]
        public void LightManagerLightsPointLightsNearThePlayerUpToItsCap()
        {
            var game = Make<Game>();
            var playerPrefab = new GameObject("PlayerPrefab");
            playerPrefab.AddComponent<PlayerPawn>();
            Set(game, "m_playerPrefab", playerPrefab);
            var spawner = Make<PlayerSpawner>();

            var managerObject = new GameObject("LightManager");
            // The manager stays inactive while its private cap and fade time are set, so both are
            // in place when it wakes on reactivation.
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<LightManager>();
            Set(manager, "m_maxPointLightsOn", 2);
            Set(manager, "m_pointLightsFadeTime", 1);
            managerObject.SetActive(true);

            Light near1 = MakePointLight(10f);
            Light near2 = MakePointLight(20f);
            Light near3 = MakePointLight(30f);
            Light far = MakePointLight(500f);

            spawner.Spawn();
            PlayerPawn player = game.GetPlayer();
            Assert.NotNull(player);

            // The test expects the lights at 10 and 20 to be lit at full intensity, the one at 30
            // held off by the cap, and the one at 500 left off.
            Run(120);
            Assert.True(near1.enabled && near2.enabled);
            Assert.Equal(4f, near1.intensity);
            Assert.False(near3.enabled, "a third light would pass the cap of two");
            Assert.False(far.enabled, "a light outside the radius stays off");

            // At x = 500 only the far light is in reach: it must come on at 4, and the two earlier
            // lights must have faded to 0.
            player.transform.position = new Vector3(500f, 0f, 0f);
            Run(120);
            Assert.True(far.enabled);
            Assert.Equal(4f, far.intensity);
            Assert.Equal(0f, near1.intensity);
            Assert.Equal(0f, near2.intensity);
        }

        [Fact]
        public void FogModifierOverridesFogWhileEnabledAndCausticsReachTheMaterial()
        {
            var fog = Make<FogModifier>();
            Assert.True(RenderSettings.fog);
            Assert.Equal(0.065f, RenderSettings.fogDensity);
            // Once the modifier is inactive, the fog is expected back at a density of 0.01 and a
            // gray colour.
            fog.gameObject.SetActive(false);
            Assert.Equal(0.01f, RenderSettings.fogDensity);
            Assert.Equal(Color.gray, RenderSettings.fogColor);

            var material = new Material((Shader)null);
            // The extra height is set before the run and checked after it, to show that the
            // caustics step writes the scale and leaves this property alone.
            material.SetFloat("_CausticsExtraHeight", 7f);
            var stats = ScriptableObject.CreateInstance<CausticsStats>();
            stats.material = material;
            stats.CausticsScale = 3f;
            var caustics = Make<SetEnvironmentCausticts>();
            Set(caustics, "m_caustics", stats);
            Run(1);
            Assert.Equal(3f, material.GetFloat("_CausticsScale"));
            Assert.Equal(7f, material.GetFloat("_CausticsExtraHeight"));
        }
    }
}
