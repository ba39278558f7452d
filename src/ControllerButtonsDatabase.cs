using TMPro;
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Data;
using UnityEngine;

namespace Sellaren {
    /// <summary>
    /// Serializable struct containing data for each button in the corresponding controller.
    /// </summary>
    [Serializable]
    public struct ControllerButtonEntry
    {
        /// <summary>
        /// Lookups match the first entry with this ID, so duplicate IDs in one database hide later
        /// entries.
        /// </summary>
        public int buttonId;//The button ID. This is not unique among controllers (for keyboard/mouse the same ID might have different names on each device)
        public string buttonName;//The button name (used for quicker debugging, not really practical in actual builds)
        public string spriteName; //The sprite name used by TMP to tag into the sprite sheet(sprite asset)
        [HideInInspector]
        public int spriteIndex;//The actual index for TMP used in Text Mesh Pro tags

        public override string ToString()
        {
            return "ID: " + buttonId + " Name: " + buttonName + " SpriteName: " + spriteName + " SpriteIndex: " + spriteIndex;
        }
    }
    /// <summary>
    /// Serializable class used in buttons database to support multiple hardware ids
    /// </summary>
    [Serializable]
    public class HardwareControllerID
    {
        [HideInInspector]
        [SerializeField]private string controllerGUIDString = string.Empty;
        private Guid controllerGUID = Guid.Empty;
        public Guid ControllerGUID
        {
            get
            {
                // Lazily parses the stored string once; an empty string leaves the Guid empty, and
                // a malformed string makes the Guid constructor throw.
                if(controllerGUID == Guid.Empty && controllerGUIDString != string.Empty)
                {
                    controllerGUID = new Guid(controllerGUIDString);
                }
                return controllerGUID;
            }
            set
            {
                controllerGUID = value;
                // The setter keeps the serialized string in step so the value survives saving the
                // asset.
                controllerGUIDString = controllerGUID.ToString();
            }
        }
    }
    /// <summary>
    /// Serializable class containing all data to match buttons to ids and corresponting sprites
    /// <para/> Each type of controller would have its own ControllerButtonsDatabase
    /// </summary>
    [Serializable]
    [CreateAssetMenu(menuName = "Sellaren/Input/Controller Buttons Database")]
    public class ControllerButtonsDatabase : ScriptableObject
    {
        public TMP_SpriteAsset spriteAsset;//The sprite asset used by the controller buttons
        public ControllerType controllerType;//The type of controller (keyboard,mouse,joystick)
        public ControllerDataFiles controllerDataFile;//Used by ReWired to initalize custom controllers
        [HideInInspector]
        public HardwareControllerID mainControllerID;//Several different joysticks could share the same buttons - which ID is used as the main one?
        [HideInInspector]
        public List<ControllerButtonEntry> buttons; //List of buttons
        public HardwareControllerID[] supportedHardwareControllers;//List of all hardware ids that are equivalent for this controller
        public bool matchHardwareByID = true; //Lets us decide if we should match the controller types by hardwareID or just joystick type (we need this update because if we play on a keyboard that had a joystick before connected then it will still try to use the old configuration)
        /// <summary>
        /// Must run before any sprite tags are built, since spriteIndex is otherwise left at its
        /// serialized value.
        /// </summary>
        public void InitializeSpriteIds()
        {
            for(int i = 0;i < buttons.Count;i++)
            {
                // ControllerButtonEntry is a struct, so the copy is edited and written back into
                // the list.
                var entry = buttons[i];
                if(buttons[i].spriteName != string.Empty)
                { 
                    entry.spriteIndex = spriteAsset.GetSpriteIndexFromName(buttons[i].spriteName);
                }
                else
                {
                    // -1 marks an entry with no sprite, matching the index used when a button is
                    // not found.
                    entry.spriteIndex = -1;
                }
                buttons[i] = entry;
            }
        }
        /// <summary>
        /// Returns button sprite info
        /// </summary>
        /// <param name="buttonElement">Button identified with rewired ControllerElementIdentifier</param>
        public ButtonSpriteInfo GetButtonInfo(ControllerElementIdentifier buttonElement )
        {
            // When the button is not found the result keeps buttonIndex -1, so the tag still names
            // the sprite asset but no valid sprite.
            var result = new ButtonSpriteInfo();
            result.spriteName = spriteAsset.name;
            result.buttonIndex = -1;
            int index = buttons.FindIndex(x => (x.buttonId == buttonElement.id));
            if(index >= 0) 
            {
                result.buttonIndex = buttons[index].spriteIndex;
            }
            else
            {
                Debug.LogError("Button " + buttonElement + " not found in buttons list for Controller " + Application.platform);
            }
             return result;
        }
        ButtonSpriteInfo GetButtonInfo(int buttonElementID)
        {
            var result = new ButtonSpriteInfo();
            result.spriteName = spriteAsset.name;
            result.buttonIndex = -1;
            List<ControllerButtonEntry> entries = buttons;
            int index = entries.FindIndex(x => (x.buttonId == buttonElementID));
            if (index >= 0)
            {
                result.buttonIndex = buttons[index].spriteIndex;
            }
            else
            {
                Debug.LogError("Button ID " + buttonElementID + " not found in buttons list for Controller " + Application.platform);
            }
            return result;
        }
        /// <summary>
        /// Creates a text mesh pro tag to display the button sprite
        /// </summary>
        /// <para>
        /// It has the following format: "Text Mesh Pro Tag"
        /// </para>
        /// <param name="buttonElementID"> The Id of the button </param>
        public string GetButtonSpriteText(int buttonElementID)
        {
            var spriteInfo = GetButtonInfo(buttonElementID);
            return GetButtonSpriteText(spriteInfo);
        }
        /// <summary>
        /// Creates a text mesh pro tag to display the button sprite
        /// </summary>
        /// <para>
        /// It has the following format: "Text Mesh Pro Tag"
        /// </para>
        /// <param name="buttonInfo"> Struct containing information about button ID and its corresponding sprite </param>
        public string GetButtonSpriteText(ButtonSpriteInfo buttonInfo)
        {
            // Builds a tag such as <sprite="Pad" index=4> naming the sprite asset so TMP can look
            // it up, rather than relying on the text's default sprite asset.
            string text = "<sprite=\"" + buttonInfo.spriteName + "\"" + " index=" + buttonInfo.buttonIndex + ">";
            return text;
        }
        /// <summary>
        /// Sets the Sprite name of a button entry to display the correct sprite if the bindings were changed
        /// </summary>
        /// <param name="buttonId"> Id of the button </param>
        /// <param name="spriteName"> name of the sprite to be set in the button entry </param>
        public void SetSpriteNameToButtonId(int buttonId, string spriteName)
        {
            for(int i = 0;i < buttons.Count;i++)
            { 
                if(buttons[i].buttonId == buttonId)
                {
                    var entry = buttons[i];
                    entry.spriteName = spriteName;
                    buttons[i] = entry;
                    break;
                }
            }
        }
        /// <summary>
        /// Checks if given hardware is compatible with this controller database
        /// </summary>
        /// <param name="hardwareID"> Id of the Hardware </param>
        public bool MatchesHardwareIds(Guid hardwareID)
        {
            // The main ID is checked first; supportedHardwareControllers may be null and is then
            // skipped.
            if(hardwareID == mainControllerID.ControllerGUID)
            {
                return true;
            }
            if(supportedHardwareControllers != null)
            {
                for(int i = 0; i < supportedHardwareControllers.Length;i++)
                {
                    if(hardwareID == supportedHardwareControllers[i].ControllerGUID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
