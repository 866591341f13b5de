using System;
using System.Collections.Generic;
using NativeUI;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Provides easier creation of menu buttons for further usage in NativeUI.
    /// </summary>
    public class MenuBuilder
    {
        public MenuBuilder()
        {
            MenuItems = new List<UIMenuItem>();
        }

        /// <summary>
        /// All added menu buttons.
        /// </summary>
        public List<UIMenuItem> MenuItems { get; private set; }
        
        /// <summary>
        /// Creates a menu button without description.
        /// </summary>
        /// <param name="caption">The button title.</param>
        /// <param name="handler">The reference that assigns a callback-method on menu button click.
        /// It does not take a parameter, so you can call anything immediately.</param>
        public void AddMenuItem(string caption, Action handler)
        {
            // Passes an empty description.
            AddMenuItem(caption, string.Empty, handler);
        }

        /// <summary>
        /// Creates the menu button with additional description text.
        /// </summary>
        /// <param name="caption">The button title.</param>
        /// <param name="description">The button's description text of what happens on click.</param>
        /// <param name="handler">The reference that assigns a callback-method on menu button click.
        /// It does not take a parameter, so you can call anything immediately.</param>
        public void AddMenuItem(string caption, string description, Action handler)
        {
            var menuItem = new UIMenuItem(caption, description);
            menuItem.Activated += (sender, args) =>
                                  {
                                      handler();
                                  };
            MenuItems.Add(menuItem);
        }

        /// <summary>
        /// Creates a menu button without description and takes an action parameter supplied at generic type.
        /// </summary>
        /// <typeparam name="T">The type of the parameter you want supplied to the action.</typeparam>
        /// <param name="caption">The button title.</param>
        /// <param name="handler">The reference that assigns a callback-method on menu button click.
        /// It takes a generic action, so you can use lambda expressions to specify its behavior without
        /// restrictions to the handler's parameter type.</param>
        /// <param name="handlerArgument">The parameter the above given action will be called with.</param>
        public void AddMenuItem<T>(string caption, Action<T> handler, T handlerArgument)
        {
            AddMenuItem(caption, string.Empty, handler, handlerArgument);
        }

        /// <summary>
        /// Creates the menu button with description text and takes an action parameter supplied at generic type.
        /// </summary>
        /// <typeparam name="T">The type of the parameter you want supplied to the action.</typeparam>
        /// <param name="caption">The button title.</param>
        /// <param name="description">The button's description text of what happens on click.</param>
        /// <param name="handler">The reference that assigns a callback-method on menu button click.
        /// It takes a generic action, so you can use lambda expressions to specify its behavior without
        /// restrictions to the handler's parameter type.</param>
        /// <param name="handlerArgument">The parameter the above given action will be called with.</param>
        public void AddMenuItem<T>(string caption, string description, Action<T> handler, T handlerArgument)
        {
            var menuItem = new UIMenuItem(caption, description);
            menuItem.Activated += (sender, args) =>
                                  {
                                      // The argument is captured when the button is created, not
                                      // when it is clicked.
                                      handler(handlerArgument);
                                  };
            MenuItems.Add(menuItem);
        }
        
        /// <summary>
        /// Creates a menu button for each key container supplied. The title is the container key's name.
        /// All buttons get the callback handler applied so every key gets the opportunity to be changed.
        /// </summary>
        /// <param name="keyContainers">The key containing all keys of your configuration.</param>
        /// <param name="changeKeyHandler">The reference that assigns a callback-method on menu button click.
        /// The name of the key gets injected into the callback-method at the specified parameter.</param>
        /// <param name="menuCloseHandler">The reference to call when the menu is closed.</param>
        public List<UIMenuItem> CreateKeyMenuButtons(List<KeyContainer> keyContainers, Action<string> changeKeyHandler, Action menuCloseHandler)
        {
            if (keyContainers.Count == 0)
            {
                // An empty list throws. The items are returned to the caller and are not added to
                // MenuItems.
                throw new ArgumentException("keyContainers is empty.");
            }
            var desiredItems = new List<UIMenuItem>();

            foreach (var keyContainer in keyContainers)
            {
                var uiMenuItem = new UIMenuItem(keyContainer.Name);
                uiMenuItem.Activated += (sender, args) =>
                                        {
                                            changeKeyHandler(keyContainer.Name);
                                        };
                desiredItems.Add(uiMenuItem);
            }
            return desiredItems;
        }
        
        /// <summary>
        /// Removes a single menu item from the internal list and returns the success.
        /// </summary>
        /// <param name="caption">The title of the menu-item to be removed.</param>
        /// <returns>True if the menu item was found and removed, otherwise false.</returns>
        public bool RemoveMenuItem(string caption)
        {
            UIMenuItem item;
            try
            {
                // Find returns null when the caption is absent.
                item = MenuItems.Find(m => m.Text == caption);
            }
            catch (System.ArgumentNullException)
            {
                return false;
            }
            return MenuItems.Remove(item);
        }
    }
}
