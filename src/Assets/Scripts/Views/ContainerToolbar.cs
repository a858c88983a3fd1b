/*
 * Builds a vertical toolbar of ContainerButton instances from a list of button types. It relays
 * their presses, releases and the volume track's value through its own ButtonPressed,
 * ButtonReleased and VolumeChanged actions. Init must run first: it instantiates the buttons in
 * list order, picks each one's default and toggled icons by index into buttonIcons, applies the
 * theme and fills _buttons, which every later lookup searches by type. On release, toggleable
 * buttons are toggled here, with extra handling for Volume and Favourite. OnDestroy detaches the
 * handlers that Init attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class ContainerToolbar : MonoBehaviour
    {
        [SerializeField] private RectTransform buttonPrefab;
        [SerializeField] private ButtonIcons buttonIcons;
        [SerializeField] private VerticalLayoutGroup toolbarLayoutGroup;
        [SerializeField] private ContainerVolumeTrack containerVolumeTrack;
        
        /// <summary>
        /// Buttons in creation order. Lookups by type take the first match, so when types repeat
        /// only the first button of that type is reached.
        /// </summary>
        private readonly List<ContainerButton> _buttons = new ();

        public System.Action<ButtonType> ButtonPressed;
        public System.Action<ButtonType> ButtonReleased;
        public System.Action<float> VolumeChanged;

        public enum ButtonType
        {
          Close,
          Fullscreen,
          Play,
          Volume,
          FloorPlan,
          Dimensions,
          Favourite,
          Mail,
          Back,
          Forward,
          Refresh
        }
        
        // -------------------------------------------------------------------------------------------
        // PUBLIC METHODS
        // -------------------------------------------------------------------------------------------

        public void Init(List<ButtonType> buttonTypes, WallModeTheme wallModeTheme)
        {
            foreach (var buttonType in buttonTypes)
            {
                var containerButton = Instantiate(buttonPrefab, transform).GetComponent<ContainerButton>();
                
                // Both indexes start at 0, so Close uses icons[0] for both states, and buttons
                // that are not toggleable keep toggledIconIndex 0.
                var iconIndex = 0;
                var toggledIconIndex = 0;
                
                switch (buttonType)
                {
                    case ButtonType.Close:
                        break;
                    case ButtonType.Fullscreen:
                        containerButton.toggleable = true;
                        iconIndex = 1;
                        toggledIconIndex = 2;
                        break;
                    case ButtonType.Volume:
                        // Clones the volume track as a child of this button and stores the clone
                        // in the field. SetVolume, OnButtonRelease and OnDestroy then act on the
                        // clone, not the serialized original.
                        containerVolumeTrack = Instantiate(containerVolumeTrack.gameObject, containerButton.transform).GetComponent<ContainerVolumeTrack>();
                        containerVolumeTrack.OnValueChanged += OnValueChanged;
                        containerVolumeTrack.SetTheme(wallModeTheme);
                        containerButton.toggleable = true;
                        iconIndex = 5;
                        toggledIconIndex = 5;
                        break;
                    case ButtonType.Play:
                        containerButton.toggleable = true;
                        iconIndex = 4;
                        toggledIconIndex = 3;
                        break;
                    case ButtonType.FloorPlan:
                        containerButton.toggleable = true;
                        iconIndex = 7;
                        toggledIconIndex = 7;
                        break;
                    case ButtonType.Dimensions:
                        containerButton.toggleable = true;
                        iconIndex = 8;
                        toggledIconIndex = 8;
                        break;
                    case ButtonType.Favourite:
                        containerButton.toggleable = true;
                        iconIndex = 9;
                        toggledIconIndex = 10;
                        break;
                    case ButtonType.Mail:
                        iconIndex = 11;
                        break;
                    case ButtonType.Back:
                        iconIndex = 12;
                        break;
                    case ButtonType.Forward:
                        iconIndex = 13;
                        break;
                    case ButtonType.Refresh:
                        iconIndex = 14;
                        break;
                    default:
                        // Reached only for a value outside the declared members, such as an
                        // integer cast to ButtonType. It aborts Init, leaving the buttons created
                        // before it in place and listed.
                        throw new ArgumentOutOfRangeException(nameof(buttonType), buttonType, null);
                }
                
                containerButton.OnPress += OnButtonPress;
                containerButton.OnRelease += OnButtonRelease;
                containerButton.defaultIcon = buttonIcons.icons[iconIndex];
                containerButton.toggledIcon = buttonIcons.icons[toggledIconIndex];
                containerButton.Icon = containerButton.defaultIcon;
                containerButton.WallModeTheme = wallModeTheme;
                // Runs after the theme is applied, so the cached resting colour is the theme's
                // primary colour, which the button returns to when a highlight ends.
                containerButton.CacheBackgroundColour();
                containerButton.type = buttonType;
                containerButton.Visible = true;
                
                _buttons.Add(containerButton);
            }
        }
        
        public void ToggleFullscreen(bool isFullscreen)
        {
            if (isFullscreen)
            {
                // In fullscreen the Close button shows its bottom border and the buttons are
                // centred vertically; otherwise they sit at the bottom.
                ShowButtonBottomBorder(ButtonType.Close, true);
                toolbarLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
            }
            else
            {
                toolbarLayoutGroup.childAlignment = TextAnchor.LowerCenter;
                ShowButtonBottomBorder(ButtonType.Close, false);
            }
        }

        public void ToggleButton(ButtonType type)
        {
            // Toggles only the button's own state. Unlike a release, it raises no event and does
            // not toggle the volume track.
            var button = _buttons.FirstOrDefault(button => button.type == type);
            if (button == null) return;
            
            button.Toggle();
        }
        
        public bool GetButtonState(ButtonType type)
        {
            var button = _buttons.FirstOrDefault(button => button.type == type);
            // False both when no button of that type exists and when it is not toggled on.
            return button != null && button.Active;
        }

        public void SetVolume(float value)
        {
            containerVolumeTrack.Value = value;
            var volumeButton = _buttons.FirstOrDefault(button => button.type == ButtonType.Volume);
            if (volumeButton == null) return;
            // Values above 0.05 show icons[5] and anything else shows icons[6]: 0.3 gives
            // icons[5], and 0.03 or 0 gives icons[6].
            volumeButton.Icon = value > 0.05f ? buttonIcons.icons[5] : buttonIcons.icons[6];
        }
        
        // -------------------------------------------------------------------------------------------
        // PRIVATE METHODS
        // -------------------------------------------------------------------------------------------

        private void OnButtonRelease(ContainerButton containerButton)
        {
            // The event fires before the toggle, so listeners that call GetButtonState here see
            // the state from before this release.
            ButtonReleased?.Invoke(containerButton.type);

            if (containerButton.toggleable)
            {
                containerButton.Toggle();
                
                if (containerButton.type == ButtonType.Volume)
                {
                    containerVolumeTrack.Toggle();
                }
                else if (containerButton.type == ButtonType.Favourite)
                {
                    // Sets Favourite's icon again from Active: active shows icons[10] and inactive
                    // shows icons[9], the same pair that Init assigned as the toggled and default
                    // icons.
                    containerButton.Icon = buttonIcons.icons[containerButton.Active ? 10 : 9];
                }
            }
        }

        private void OnButtonPress(ContainerButton containerButton)
        {
            ButtonPressed?.Invoke(containerButton.type);
        }

        private void OnValueChanged(float value)
        {
            VolumeChanged?.Invoke(value);
            // Forwards the new value, then updates the track value and the volume icon through
            // SetVolume.
            SetVolume(value);
        }
        
        public void SetButtonVisibility(ButtonType type, bool value)
        {
            var button = _buttons.FirstOrDefault(b => b.type == type);
            if (button != null) button.Visible = value;
        }

        private void ShowButtonBottomBorder(ButtonType type, bool value)
        {
            var button = _buttons.FirstOrDefault(b => b.type == type);
            if (button != null) button.ShowBottomBorder = value;
        }

        private void OnDestroy()
        {
            foreach (var containerButton in _buttons)
            {
                containerButton.OnPress -= OnButtonPress;
                containerButton.OnRelease -= OnButtonRelease;
                // Removes the track handler only for a Volume button, since Init subscribed to the
                // track only for that type.
                if (containerButton.type == ButtonType.Volume)
                    containerVolumeTrack.OnValueChanged -= OnValueChanged;
            }
        }
    }
}
