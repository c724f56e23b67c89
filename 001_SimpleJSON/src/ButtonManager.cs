using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This script is used to set up a button and pass certain
/// events to the menu manager. This script should be attached
/// to every button object in the menu, and its control status
/// must be set. It has three options:
/// Normal: Can be clicked, or activated with a button press if
/// it is being hovered over.
/// NoClick: Can not be clicked or activated with a button press.
/// Does not need to have the Hovered() method called to be
/// usable.
/// Move: Can not be clicked, and must have the Hovered() method
/// called with a parameter of 1 or -1 to perform the correct
/// action.
/// </summary>
public class ButtonManager : MonoBehaviour, IPointerClickHandler
                                          , ISubmitHandler
                                          , ISelectHandler
                                          , IDeselectHandler
                                          , IMoveHandler
                                          , ICancelHandler
{
    /// <summary>
    /// Only the enum is declared here; nothing in this class reads m_controlStatus, so the
    /// Normal/NoClick/Move behaviour described above is not enforced by this script.
    /// </summary>
    public enum ButtonType { Normal, NoClick, Move };
    GameObject menuManager;
    public ButtonType m_controlStatus;
    EventSystem eventSys;

    bool selected = false;

    public void Start()
    {
        eventSys = EventSystem.current;
        // The manager is looked up by tag once at start, so every SendMessage below throws if no
        // object tagged MainMenuManager exists when this button starts.
        menuManager = GameObject.FindGameObjectWithTag("MainMenuManager");
        selected = false;
    }

    /// <summary>
    /// If a button is in the options menu, and this button is for a single button option... 
    /// </summary>
    public void OnSubmit(BaseEventData eventData)
    {
        /// ... then we are able to determine which option this button is representing, call the proper method in the menu manager
        /// which will update the option's control based on the button's functionallity. Finally, call the  
        /// confirm sound to be played.
        if (name.Equals("Button_Language"))
        {
            // Submit always moves an option forward by one step; there is no way to step backward
            // from a submit press.
            menuManager.SendMessage("Options_LanguageMove", 1);
        }
        else if (name.Equals("Button_MusicVolume"))
        {
            menuManager.SendMessage("Options_MusicMove", 1);
        }
        else if (name.Equals("Button_SfxVolume"))
        {
            menuManager.SendMessage("Options_SFXMove", 1);
        }
        else if (name.Equals("Button_TextSize"))
        {
            menuManager.SendMessage("Options_TextSizeMove", 1);
        }
        else if (name.Equals("Button_TextSpeed"))
        {
            menuManager.SendMessage("Options_TextSpeedMove", 1);
        }
        else if (name.Equals("Button_Vsync"))
        {
            menuManager.SendMessage("Options_VSyncMove", 1);
        }
        else if (name.Equals("Button_Quality"))
        {
            menuManager.SendMessage("Options_QualityMove", 1);
        }
        else if (name.Equals("Button_Resolution"))
        {
            menuManager.SendMessage("Options_ResolutionMove", 1);
        }
        else if (name.Equals("Button_FullScreen"))
        {
            menuManager.SendMessage("Options_FullscreenMove", 1);
        }
        // The confirm sound plays on every submit, even when the button name matches none of the
        // options above.
        menuManager.SendMessage("Sound_ConfirmButton");
    }

    /// <summary>
    /// If this button is being used in a sub menu of multiple buttons, or if this button
    /// is part of the main menu...
    /// </summary>
    public void OnCancel(BaseEventData eventData)
    {
        /// ... send a message to the menu manager to exit this submenu, passing the parent object name of this object.
        menuManager.SendMessage("OnCancelButton", transform.parent.gameObject.name);
    }

    /// <summary>
    /// If this button is being used in a menu of sliders or single buttons being used as a slider. This is 
    /// the event called when the D-Pad is pressed if this object is currently selected.
    /// </summary>
    public void OnMove(AxisEventData eventData)
    {
        /// Pass the D-Pad direction to the menu manager so it can move the sliders if needed.
        menuManager.SendMessage("MoveMenu", eventData);
    }

    /// <summary>
    /// Clicks accept either the label button or its "...Value" twin, so both parts of an option row
    /// step the same option forward.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        /// If the button is a part of the options menu.
        if (name.Equals("Button_Language") || name.Equals("Button_LanguageValue"))
        {
            menuManager.SendMessage("Options_LanguageMove", 1);
        }
        else if (name.Equals("Button_MusicVolume") || name.Equals("Button_MusicVolumeValue"))
        {
            menuManager.SendMessage("Options_MusicMove", 1);
        }
        else if (name.Equals("Button_SfxVolume") || name.Equals("Button_SfxVolumeValue"))
        {
            menuManager.SendMessage("Options_SFXMove", 1);
        }
        else if (name.Equals("Button_TextSize") || name.Equals("Button_TextSizeValue"))
        {
            menuManager.SendMessage("Options_TextSizeMove", 1);
        }
        else if (name.Equals("Button_TextSpeed") || name.Equals("Button_TextSpeedValue"))
        {
            menuManager.SendMessage("Options_TextSpeedMove", 1);
        }
        else if(name.Equals("Button_Vsync") || name.Equals("Button_VsyncValue"))
        {
            menuManager.SendMessage("Options_VSyncMove", 1);
        }
		else if(name.Equals("Button_Quality") || name.Equals("Button_QualityValue"))
		{
			menuManager.SendMessage("Options_QualityMove", 1);
		}
        else if(name.Equals("Button_Resolution") || name.Equals("Button_ResolutionValue"))
        {
            menuManager.SendMessage("Options_ResolutionMove", 1);
        }
        else if(name.Equals("Button_FullScreen") || name.Equals("Button_FullScreenValue"))
        {
            menuManager.SendMessage("Options_FullscreenMove", 1);
        }
		
		else if(name.Equals("Button_Overscan") || name.Equals("Button_OverscanValue"))
		{
			// Overscan and the how-to-play page respond only to clicks; OnSubmit has no branch for
			// them.
			menuManager.SendMessage("Options_OverscanMove", 1);
		}
		
		else if(name.Equals("Button_Page"))
		{
			menuManager.SendMessage("HowToPlay_PageMove", 1);
		}
		
        /// If this button is one of the music or sfx sliders.
        if (name.Equals("Button_MusicLeftArrow"))
        {
            // This chain is separate from the one above, so a name could match both; the arrow
            // names here are distinct, so in practice only one fires.
            menuManager.SendMessage("Options_MusicMove", -1);
        }
        else if (name.Equals("Button_MusicRightArrow"))
        {
            menuManager.SendMessage("Options_MusicMove", 1);
        }
        else if (name.Equals("Button_SfxLeftArrow"))
        {
            menuManager.SendMessage("Options_SFXMove", -1);
        }
        else if (name.Equals("Button_SfxRightArrow"))
        {
            menuManager.SendMessage("Options_SFXMove", 1);
        }
        else if (name.Equals("Button_TextLeftArrow"))
        {
            // The text arrows drive text speed, not text size, so the arrows and the text size
            // option must stay separate.
            menuManager.SendMessage("Options_TextSpeedMove", -1);
        }
        else if (name.Equals("Button_TextRightArrow"))
        {
            menuManager.SendMessage("Options_TextSpeedMove", 1);
        }
        
        // As with submit, the confirm sound plays on any click, including clicks on buttons with
        // no matching name.
        menuManager.SendMessage("Sound_ConfirmButton");
    }

    /// <summary>
    /// The selected flag is kept in step with the event system but is not read anywhere in this
    /// class.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        /// This object has been selctected.
        selected = true;
    }

    public void OnDeselect(BaseEventData data)
    {
        selected = false;
    }
}
