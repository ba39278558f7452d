/*
 * Shows yes/no and OK system dialogs one at a time through SystemDialogApi. A request opens its
 * dialog at once when none is open; otherwise it is queued in a SimpleTaskManager, which Update
 * advances only while no dialog is open. A given result callback is queued together with the
 * unpause and runs at the start of the next Update, before the API updates. Init must run before
 * any other call.
 */
using System;

namespace Sellaren {
	public class SystemDialogManager : IPlatformDependent {
		private SystemDialogApi m_api;
		private SimpleTaskManager m_taskManager;
		private ListQueue<Action> m_callbacks;
		public interface IPauser {
			void Pause();

			void Unpause();
		}
		private IPauser m_pauser;

		public SystemDialogManager (IPauser pauser = null) {
			m_pauser = pauser;
		}

		public void Init () {
			m_taskManager = new SimpleTaskManager();
			m_callbacks = new ListQueue<Action>();
			m_api = new SystemDialogApi();
			m_api.Init();
		}

		public void Update () {
			ExecuteAndClearCallbacks();

			m_api.Update();

			if (!m_api.dialogOpen) {
				m_taskManager.Update();
			}
		}

		public void OpenYesNoDialog(string titleTextId, string bodyTextId, Action<SystemDialogResult> callback = null) {
			// The task returns false without opening anything while a dialog is open, and true
			// once it has opened one; onComplete is null when the task runs directly.
			var task = new SimpleTaskManager.Task(delegate(SimpleTaskManager.OnComplete onComplete){
				if (m_api.dialogOpen) {
					return false;
				}

				Pause();

				m_api.OpenYesNoDialog(titleTextId, bodyTextId, delegate(SystemDialogResult result) {
					if (callback != null) {
						m_callbacks.Enqueue(delegate() {
							Unpause();
							callback(result);
						});
					}
					if	(onComplete != null) {
						onComplete();
					}
				});

				return true;
			});

			if (!m_api.dialogOpen) {
				// we can call this right away
				task(null);
			} else {
				//we need to wait until the current dialog is closed
				m_taskManager.AddTask(task);
			}
		}

		public void OpenOkDialog(string titleTextId, string bodyTextId, Action callback = null) {
			var task = new SimpleTaskManager.Task(delegate(SimpleTaskManager.OnComplete onComplete){
				if (m_api.dialogOpen) {
					return false;
				}

				Pause();

				m_api.OpenOkDialog(titleTextId, bodyTextId, delegate() {
					if (callback != null) {
						m_callbacks.Enqueue(delegate() {
							Unpause();
							callback();
						});
					}
					if	(onComplete != null) {
						onComplete();
					}
				});

				return true;
			});

			if (!m_api.dialogOpen) {
				// we can call this right away
				task(null);
			} else {
				//we need to wait until the current dialog is closed
				m_taskManager.AddTask(task);
			}
		}

		private void ExecuteAndClearCallbacks() {
			while(m_callbacks.Count > 0) {
				Action action = m_callbacks.Dequeue();
				action();
			}
		}

		private void Pause() {
			// The external pauser is used only when the dialog API cannot pause by itself and a
			// pauser was passed to the constructor.
			if (!m_api.pauseSupported && m_pauser != null) {
				m_pauser.Pause();
			}
		}

		private void Unpause() {
			if (!m_api.pauseSupported && m_pauser != null) {
				m_pauser.Unpause();
			}
		}
	}
}
