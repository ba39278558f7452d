using UnityEngine;

namespace Sellaren.Dragon
{
public class AirstrikeCrate : DragonDestructible
{
	Rigidbody m_rigidbody;

	[SerializeField]
	LootPackage m_loot;

	protected override void Awake()
	{
		base.Awake();
		m_rigidbody = GetComponent< Rigidbody >();
	}

	public void Setup()
	{
		// Gravity stays off while the crate is carried and is turned on only by Drop.
		m_rigidbody.useGravity = false;
	}

	public void Drop()
	{
		m_rigidbody.useGravity = true;
		// Unparenting lets the crate fall freely instead of following the carrier.
		transform.SetParent( null );
	}

    private void Update()
    {
        if (m_rigidbody != null && m_rigidbody.useGravity && m_rigidbody.IsSleeping())
        {
			// Once the crate comes to rest under gravity its rigidbody is removed, so it never moves again. The
			// null check stops this from repeating.
			Destroy(m_rigidbody);
        }
    }

    protected override void OnTriggered()
	{
		base.OnTriggered();

		Singleton< LootSystem >.Instance.ProcessLootSequence( m_loot, transform, false );
	}
}
}
