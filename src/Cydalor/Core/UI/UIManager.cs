/*
 * Finds every UIMenu at Awake, registers each under its concrete type in Start, and then shows or
 * hides menus by type. Before calling the menu's own animation, show and hide make sure the menu's
 * GameObject is active. On completion they run the caller's callback and then the menu's one-shot
 * OnOpened or OnClosed handler. Menus with disableOnHide are deactivated once their hide finishes,
 * and registrations are dropped on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cydalor.Core.Event;

namespace Cydalor.Core.UI
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set to the last UIManager to awake; MessageMenu and other callers reach the manager
        /// through it.
        /// </summary>
        public static UIManager Main = null;     // Singleton
        public EventDispatcher Dispatcher = null;

        UIMenu[] uiMenus = null;
        Dictionary<Type, UIMenu> uiMenuMap = new Dictionary<Type, UIMenu>();

        void Awake()
        {
            Main = this;

            // FindObjectsOfTypeAll also returns inactive objects, so menus unchecked in the editor
            // are still found.
            uiMenus = Resources.FindObjectsOfTypeAll<UIMenu>();
        }

        void Start()
        {
            foreach (var uiMenu in uiMenus)
            {
                RegisterUIMenu(uiMenu);

                // Menus need to start enabled for registration
                // so we disable them after we've registered them

                // Re-enable so that the menu shows up when you uncheck it in the editor
                if (!uiMenu.gameObject.activeSelf)
                {
                    uiMenu.gameObject.SetActive(true);
                }

                // Menus without startsVisible are hidden instantly, which puts their transitions
                // in the hidden pose even though isVisible already starts false, and are then
                // deactivated if disableOnHide is set.
                if (!uiMenu.startsVisible)
                {
                    uiMenu.HideInstant();
                    if (uiMenu.disableOnHide)
                    {
                        uiMenu.gameObject.SetActive(false);
                    }
                }
            }
        }

        void OnDestroy()
        {
            foreach (var uiMenu in uiMenus)
            {
                UnregisterUIMenu(uiMenu);
            }
        }

        public void RegisterUIMenu(UIMenu menu)
        {
            // Keyed by GetType(), so a second menu of the same concrete type replaces the first.
            uiMenuMap[menu.GetType()] = menu;
        }

        public void UnregisterUIMenu(UIMenu menu)
        {
            uiMenuMap.Remove(menu.GetType());
        }

        public void ShowMenu<T>() where T : UIMenu
        {
            ShowMenu<T>(null);
        }

        public void ShowMenu<T>(Action completeCallback) where T : UIMenu
        {
            ShowMenu<T>(completeCallback, null);
        }

        public void ShowMenu<T>(Action completeCallback, object arguments) where T : UIMenu
        {
            ShowMenu(typeof(T), completeCallback, arguments);
        }

        public void ShowMenu(Type menuType, Action completeCallback, object arguments)
        {
            var menu = GetMenuOfType(menuType);
            if (menu == null)
            {
                Logger.Err("Could not find registered menu of type: " + menuType);
                return;
            }

            // Re-enable so that the menu shows up
            if (!menu.gameObject.activeSelf)
            {
                menu.gameObject.SetActive(true);
            }

            // The wrapper runs the caller's callback before OnOpened, then resets OnOpened to a
            // no-op so handlers added for one opening fire only once.
            menu.Show(() => {
                if (completeCallback != null)
                {
                    completeCallback();
                }
                menu.OnOpened();
                menu.OnOpened = delegate { };
            }, arguments);
        }

        public void HideMenu<T>() where T : UIMenu
        {
            HideMenu<T>(null);
        }

        public void HideMenu<T>(Action completeCallback) where T : UIMenu
        {
            HideMenu<T>(completeCallback, null);
        }

        public void HideMenu<T>(Action completeCallback, object arguments) where T : UIMenu
        {
            HideMenu(typeof(T), completeCallback, arguments);
        }

        public void HideMenu(Type menuType, Action completeCallback, object arguments = null)
        {
            var menu = GetMenuOfType(menuType);
            if (menu == null)
            {
                Logger.Err("Could not find registered menu of type: " + menuType);
                return;
            }

            // Re-enable so that the menu shows up
            if (!menu.gameObject.activeSelf)
            {
                menu.gameObject.SetActive(true);
            }

            // Deactivation happens before the callbacks, so code run on close already sees the
            // object inactive when disableOnHide is set.
            menu.Hide(() => {
                if (menu.disableOnHide)
                {
                    menu.gameObject.SetActive(false);
                }

                if (completeCallback != null)
                {
                    completeCallback();
                }
                
                menu.OnClosed();
                menu.OnClosed = delegate { };
            }, arguments);
        }

        public T GetMenu<T>() where T : UIMenu
        {
            // Unlike GetMenuOfType, an unregistered type here surfaces as the dictionary's
            // KeyNotFoundException.
            return uiMenuMap[typeof(T)] as T;
        }

        public UIMenu GetMenuOfType(Type type)
        {
            // Throws ArgumentException for unregistered types instead of returning null.
            if (!uiMenuMap.ContainsKey(type))
            {
                throw new ArgumentException("Could not find menu of type: " + type);
            }

            return uiMenuMap[type];
        }
    }
}
