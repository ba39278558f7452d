/*
 * Picks random points spread evenly by area over a surface of triangles, taken either from the
 * scene's nav mesh or from the points polygon projected onto the XZ plane. PreAwake drops
 * populations with no prefab, builds the triangles and their cumulative area table through
 * SetupSpawnMesh and Initialize, then runs Populate, which draws a count for each population and
 * samples positions with GetRandomPosition, checking each against the nav mesh within 2 units.
 * OnPawnSpawn records each spawned pawn, applies customisation when presets are listed and calls
 * the voice hook.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Sellaren
{
	public class Habitat : BaseObject
	{
		[SerializeField, HideInInspector]
		bool m_useNavMesh;

		/// <summary>
		/// Polygon corners used when the nav mesh is off, as offsets from this object's position;
		/// only their x and z reach the triangulation, while their y values still feed the areas
		/// and the sampled heights.
		/// </summary>
		public Vector3[] points;

		private Vector3[] m_nmPoints;
		/// <summary>
		/// After Initialize, holds running totals of each triangle's share of the whole area,
		/// rising to about 1, so a uniform random value picks triangles in proportion to their
		/// size.
		/// </summary>
		private float[] m_areas;
		private int[] m_indices;
		private int m_triangleCount;
		
		[System.Serializable]
		internal struct Population
		{
			public int min;
			public int max;
			public Pawn prefab;
			public List<string> customisationPresetIDs;
		}

		[SerializeField, HideInInspector]
		List<Population> m_population = new List<Population>();
		List<Pawn> m_spawnedPopulation = new List<Pawn>();

		protected override void Start()
		{
			base.Start();

			// Hides any mesh renderer on this object once play starts.
			MeshRenderer mr = GetComponent<MeshRenderer>();
			if (mr != null)
				mr.enabled = false;
		}

		public override bool PreAwake(int stage) {
			// Walks backwards so RemoveAt does not shift an entry that is still to be checked.
			for (int i = m_population.Count - 1; i >= 0; i--) {
				if (m_population[i].prefab == null)
					m_population.RemoveAt (i);
			}
		
			SetupSpawnMesh ();
			Populate ();
			return true;
		}
			
		void SetupSpawnMesh()
		{
			if (m_useNavMesh) { 

				NavMeshTriangulation triangulated = NavMesh.CalculateTriangulation();
				m_nmPoints = triangulated.vertices;
				m_indices = triangulated.indices;

				Initialize(m_nmPoints, m_indices);
			} else {

				m_indices = Triangulate (ref points);
				Initialize (points, m_indices);
			}
		}

		void Populate()
		{
			int popCount = m_population.Count;
			for (int p = 0; p < popCount; p++)
			{					
				var popSegment = m_population[p];
				var randomCount = Random.Range(popSegment.min, popSegment.max);
				for (int i = 0; i < randomCount; i++)
				{
					Vector3 randomPos = GetRandomPosition();
					NavMeshHit hit;
					if (NavMesh.SamplePosition(randomPos, out hit, 2.0f, NavMesh.AllAreas))
					{
					}
				}
			}
		}

		static void SetupCustomisation(Pawn pawn, Population population)
		{
		}

		internal void OnPawnSpawn(Pawn pawn, Population pop)
		{
			if (pop.customisationPresetIDs.Count > 0)
				SetupCustomisation(pawn, pop);

			m_spawnedPopulation.Add(pawn);

			SetupVoice(pawn);
		}

		protected virtual void SetupVoice(Pawn pawn)
		{
		}

		void Initialize(Vector3[] points, int[] indices)
		{
			float sum = 0.0f;
			m_triangleCount = indices.Length / 3;
			m_areas = new float[m_triangleCount];

			for (int i = 0; i < m_triangleCount; i++)
			{
				int indx = i * 3;
				Vector3 a = points[indices[indx]];
				Vector3 b = points[indices[indx + 1]];
				Vector3 c = points[indices[indx + 2]];

				Vector3 cross = Vector3.Cross(a - b, a - c);

				// Half the length of the cross product of two edges is the triangle's area.
				m_areas[i] = cross.magnitude * 0.5f;
				sum += m_areas[i];
			}

			float total = 0.0f;
			// Turns areas into running shares: with areas 1 and 3 the sum is 4, so the table
			// becomes 0.25 and 1.0.
			for (int i = 0; i < m_triangleCount; i++)
			{
				float area = m_areas[i] / sum;
				m_areas[i] = total + area;
				total += area;
			}
		}

		public Vector3 GetRandomPosition()
		{
			Vector3[] vertices = m_useNavMesh ? m_nmPoints : points;

			int index = 0;
			float value = Random.value;
			// Takes the first triangle whose running total exceeds the draw; for 0.6 against 0.25
			// and 1.0 that is the second, so index becomes 3. If no total exceeds it, the first
			// triangle is used.
			for (int i = 0; i < m_areas.Length; i++)
			{
				if (m_areas[i] > value)
				{
					index = i * 3;
					break;
				}
			}

			float a = Random.value;
			float b = Random.value;
			Vector3 v1 = vertices[m_indices[index]];
			Vector3 v2 = vertices[m_indices[index + 1]];
			Vector3 v3 = vertices[m_indices[index + 2]];

			Vector3 ab = (1f - a) * v1 + a * v2;
			// Using the square root of b as the weight keeps samples uniform over the triangle
			// instead of bunching them near v3.
			Vector3 abc = (1f - Mathf.Sqrt(b)) * v3 + Mathf.Sqrt(b) * ab;
			// Nav mesh vertices are already in world space; the polygon points are offsets, so
			// this object's position is added.
			return m_useNavMesh ? abc : abc + transform.position;
		}

		/// <summary>
		/// Projects the points onto the XZ plane and returns the triangle indices Triangulator
		/// produces from them.
		/// </summary>
		int[] Triangulate(ref Vector3[] vertices)
		{
			var points2D = new Vector2[points.Length];
			for (int i = 0; i < points.Length; i++) {
				points2D [i] = new Vector2 (points [i].x, points [i].z);
			}
			return Triangulator.Triangulate (ref points2D);
		}
	}
}
