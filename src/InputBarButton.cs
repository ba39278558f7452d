/*
 * One input bar entry: a localised label plus glyph text that the input manager supplies for an
 * action id. The glyph is drawn once the input manager is ready, either straight away in
 * SetButtonImageActionID or OnEnable or through a coroutine that polls each frame until ready. It
 * is redrawn on each input-method change, subscribed in Start and released in OnDestroy.
 */
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Sellaren
{
	public class InputBarButton : MonoBehaviour
	{
		[SerializeField]
		protected TextMeshProUGUI buttonImageText = null;

		[SerializeField] private Localizable buttonNameText = null;

		protected InputActionTagIndex actionID;

		public virtual void SetButtonImageActionID(int actionId)
		{
			actionID.ID = actionId;
			if (GlobalAccessor.InputManager.IsReady)
			{
				InitButton();
			}
		}

		public virtual void SetText(string textId)
		{
			buttonNameText.Translate(textId);
		}

		protected virtual void Start()
		{
			GlobalAccessor.InputManager.OnInputMethodChangedEvent += OnInputMethodChanged;
		}

		/// <summary>
		/// Yields one frame at a time until the input manager is ready, then initialises the
		/// button.
		/// </summary>
		System.Collections.IEnumerator DelayedStart ()
		{
			while (!GlobalAccessor.InputManager.IsReady)
			{
				yield return null;
			}

			InitButton ();
		}

		protected virtual void InitButton()
		{
			UpdateButtonImage();
		}

		protected virtual void UpdateButtonImage ()
		{
			string text_string = GlobalAccessor.InputManager.GetButtonSpriteFromAction((int)actionID);
			// An empty result leaves the current text untouched.
			if (text_string != string.Empty)
			{
				// When the label already holds rich-text tags, each tag is replaced with the new
				// text and the rest is kept, so "Press <a> now" with "<b>" becomes "Press <b>
				// now"; otherwise the whole text is replaced.
				if (Regex.IsMatch(buttonImageText.text, "<.*?>"))
				{
					buttonImageText.text = Regex.Replace(buttonImageText.text, "<.*?>", text_string);
				}
				else
				{
					buttonImageText.text = text_string;
				}
			}
		}

		protected virtual void OnEnable()
		{
			if (!GlobalAccessor.InputManager.IsReady)
			{
				StartCoroutine(DelayedStart());
			}
			else
			{
				InitButton ();
			}
		}

		protected virtual void OnDisable()
		{
		}

		/// <summary>
		/// Stores the action without redrawing, unlike SetButtonImageActionID.
		/// </summary>
		public void SetActionID(InputActionTagIndex action)
		{
			actionID = action;
		}

		protected virtual void OnDestroy()
		{
			if (GlobalAccessor.InputManager != null)
			{
				GlobalAccessor.InputManager.OnInputMethodChangedEvent -= OnInputMethodChanged;
			}
		}

		private void OnInputMethodChanged()
		{
			// Skips the redraw while the input manager is not ready.
			if (GlobalAccessor.InputManager.IsReady)
			{
				UpdateButtonImage();
			}
		}
	}
}
