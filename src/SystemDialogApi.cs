/*
 * Opens yes/no and ok pop-ups by firing a ShowPopupDialogEvent on the game's UI event bus. The
 * dialogOpen flag stays set until the pop-up reports a result, and yes/no answers are converted to
 * SystemDialogResult before reaching the caller.
 */
using System;
using Sellaren.Dragon;

namespace Sellaren
{
    public class SystemDialogApi
    {
        /// <summary>
        /// One flag shared by both dialog kinds: set when either opens and cleared by whichever
        /// result callback runs.
        /// </summary>
        bool m_dialogOpen;

        public bool pauseSupported
        {
            get { return true; }
        }
        public bool dialogOpen { get { return m_dialogOpen; } }

        /// <summary>
        /// Init and Update have empty bodies and do nothing.
        /// </summary>
        public void Init()
        {
        }

        public void Update()
        {
        }

        public void OpenYesNoDialog(string titleTextId, string bodyTextId, Action<SystemDialogResult> callback = null)
        {
            m_dialogOpen = true;
            var l_dialogData = new PopUpDialogData(titleTextId, bodyTextId, PopUpDialogType.YesNo, (PopUpDialogResult result) =>
            {
                // The flag is cleared before the null check, so it resets even when no callback
                // was given.
                m_dialogOpen = false;
                if (callback == null)
                    return;
                var l_systemDialogResult = ConvertPopUpDialogResultToSystemDialogResult(result);
                callback(l_systemDialogResult);
            });
            GlobalAccessor.Game.uiEventBus.FireEvent(new DragonUIEvent.ShowPopupDialogEvent(l_dialogData));
        }

        public void OpenOkDialog(string titleTextId, string bodyTextId, Action callback = null)
        {
            m_dialogOpen = true;
            // The ok dialog ignores the result value and just invokes the caller's callback.
            var l_dialogData = new PopUpDialogData(titleTextId, bodyTextId, PopUpDialogType.Ok, (PopUpDialogResult result) =>
            {
                m_dialogOpen = false;
                if (callback == null)
                    return;
                callback();
            });
            GlobalAccessor.Game.uiEventBus.FireEvent(new DragonUIEvent.ShowPopupDialogEvent(l_dialogData));
        }

        /// <summary>
        /// Confirm maps to Yes, Cancel maps to No, and any other value maps to Undefined.
        /// </summary>
        static SystemDialogResult ConvertPopUpDialogResultToSystemDialogResult(PopUpDialogResult popUpDialogResult)
        {
            switch (popUpDialogResult)
            {
                case PopUpDialogResult.Confirm:
                    return SystemDialogResult.Yes;

                case PopUpDialogResult.Cancel:
                    return SystemDialogResult.No;

                default:
                    return SystemDialogResult.Undefined;
            }
        }
    }
}
