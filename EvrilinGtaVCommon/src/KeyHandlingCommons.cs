using System.Collections.Generic;
using System.Linq;
using GTA;

namespace Evrilin.GtaV.Common
{
    public static class KeyHandlingCommons
    {
        private static readonly object SyncLock = new object();

        /// <summary>
        /// Determines if any keycombinations in the list are a whole subset of each other (e.g. Ctrl+J = Shift+Ctrl+J).
        /// </summary>
        /// <param name="keys">A list of key containers to iterate through.</param>
        /// <param name="listOfSameKeyNames">A list of all keys that are similar.</param>
        /// <returns>False if no similar key exist otherwise true. When similar keys are found a list of names is supplied.</returns>
        public static bool KeyCombinationAlreadyInList(List<KeyContainer> keys, out List<string> listOfSameKeyNames)
        {
            lock (SyncLock)
            {
                var sameKeysFound = false;
                List<KeyContainer> keyContainers = new List<KeyContainer>();
                listOfSameKeyNames = new List<string>();
                foreach (KeyContainer key in keys)
                {
                    // Two bindings clash only when all three modifiers and the key are equal. The
                    // loop stops at the first clash, so only that group of names is reported.
                    keyContainers = keys.FindAll(x => x.Alt == key.Alt && x.Ctrl == key.Ctrl && x.Key == key.Key && x.Shift == key.Shift);
                    if (keyContainers.Count <= 1)
                    {
                        continue;
                    }
                    sameKeysFound = true;
                    break;
                }
                // After the loop, keyContainers holds either the clashing group or the matches for
                // the last key. Count above 1 only happens in the clash case.
                if (keyContainers.Count > 1)
                {
                    listOfSameKeyNames.AddRange(keyContainers.Select(keyContainer => keyContainer.Name));
                }
                return sameKeysFound;
            }
        }

        /// <summary>
        /// Determines whether a key already exist in the list with a different name.
        /// This check compares a single key against the list of other keys excluding its name.
        /// </summary>
        /// <param name="key">The key to query.</param>
        /// <param name="keys">The key list to look in excluding the key used for checking.</param>
        /// <param name="listOfSameKeyNames">The list of keys with the same combination.</param>
        /// <returns>True if a key with a different name uses the same combination, otherwise false.</returns>
        public static bool KeyCombinationAlreadyInUseByDifferentKey(KeyContainer key, List<KeyContainer> keys, out List<string> listOfSameKeyNames)
        {
            var sameKeysFound = false;
            listOfSameKeyNames = new List<string>();
            // Bindings that share this key's name are excluded, so the key is never reported as
            // clashing with itself.
            var keyContainers = keys.FindAll(x => x.Alt == key.Alt && x.Ctrl == key.Ctrl && x.Key == key.Key && x.Name != key.Name && x.Shift == key.Shift);
            if (keyContainers.Count > 0)
            {
                sameKeysFound = true;
                listOfSameKeyNames.AddRange(keyContainers.Select(keyContainer => keyContainer.Name));
            }
            return sameKeysFound;
        }

        /// <summary>
        /// Determines whether the key exist by the supplied <paramref name="keyName"/> and returns the <see cref="KeyContainer"/>.
        /// </summary>
        /// <param name="keyName">Finds a key by the supplied name.</param>
        /// <param name="keys">The key list from your configuration.</param>
        /// <returns>The desired key container, or null if the <paramref name="keyName"/> doesn't exist.</returns>
        public static KeyContainer GetKeyContainer(List<KeyContainer> keys, string keyName)
        {
            lock (SyncLock)
            {
                KeyContainer keyContainer;
                try
                {
                    keyContainer = keys.Find(container => container.Name == keyName);
                }
                catch (System.ArgumentNullException)
                {
                    UI.ShowSubtitle("Error: Key configuration not found! Check KeyContainer.Name", 5000);
                    return null;
                }
                if (keyContainer == null)
                {
                    // A missing name shows the error subtitle and returns null.
                    UI.ShowSubtitle("Error: Key configuration not found! Check KeyContainer.Name", 5000);
                }
                return keyContainer;
            }
        }

        /// <summary>
        /// Determines whether a supplied KeyContainer associated with a specified name is the same as the current event args. This method is
        /// thread safe and can be run in a tick-handler without impacting the overall performance.
        /// </summary>
        /// <param name="keyContainer">The expected value. You should use <code>GetKeyContainer</code> to acquire one from a list.</param>
        /// <param name="keyEventArgs">The current key event arguments used for determining if the user has pressed a key.</param>
        public static bool KeyIs(KeyContainer keyContainer, System.Windows.Forms.KeyEventArgs keyEventArgs)
        {
            lock (SyncLock)
            {
                // All three modifiers must match exactly, so a binding with no modifiers does not
                // fire when Shift is held.
                return keyContainer.Alt == keyEventArgs.Alt && keyContainer.Ctrl == keyEventArgs.Control 
                    && keyContainer.Shift == keyEventArgs.Shift && keyContainer.Key == keyEventArgs.KeyCode;
            }
        }
    }
}
