/*
 * Keeps one GameUIManager across scene loads; any later copy destroys its own object, and the
 * first registers itself in GlobalAccessor.
 */
using UnityEngine;
using Sellaren;

namespace Sellaren
{
	public class GameUIManager : BaseObject
	{
		protected override void Awake()
		{
			base.Awake();
			if (GlobalAccessor.GameUIManager != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				DontDestroyOnLoad(this.gameObject);
				GlobalAccessor.GameUIManager = this;
			}
		}
	}
}
