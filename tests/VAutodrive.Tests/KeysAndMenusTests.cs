/*
 * Tests key bindings, key matching and conflict search, the key event throttle and the menu
 * builder. The game host is used only for the message an unknown key name prints. Bindings come
 * from the Key helper, which sets only a name, a key and, optionally, Ctrl.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Evrilin.GtaV.Common;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 19 and 20: KeyContainer, KeyHandlingCommons, KeyEventFilter and MenuBuilder.
    /// </summary>
    public class KeysAndMenusTests
    {
        private static KeyContainer Key(string name, Keys key, bool ctrl = false) => new KeyContainer { Name = name, Key = key, Ctrl = ctrl };

        [Fact]
        public void KeyContainerTextListsTheModifiersInOrder()
        {
            // Modifiers are listed as Alt, Ctrl, Shift, then the key.
            Assert.Equal("Open = Alt+Ctrl+Shift+M", new KeyContainer { Name = "Open", Alt = true, Ctrl = true, Shift = true, Key = Keys.M }.ToString());
        }

        [Fact]
        public void KeyMatchesOnlyWithTheSameModifiers()
        {
            // Ctrl+J matches a Ctrl binding, but a plain J binding rejects J with Shift, so an
            // extra modifier prevents a match.
            Assert.True(KeyHandlingCommons.KeyIs(Key("A", Keys.J, true), new KeyEventArgs(Keys.J | Keys.Control)));
            Assert.False(KeyHandlingCommons.KeyIs(Key("A", Keys.J), new KeyEventArgs(Keys.J | Keys.Shift)));
        }

        [Fact]
        public void UnknownKeyNameGivesNullAndAMessage()
        {
            // Looking up B in a list holding only A yields null and prints a message.
            var output = ModHost.Capture(() => Assert.Null(KeyHandlingCommons.GetKeyContainer(new List<KeyContainer> { Key("A", Keys.J) }, "B")));

            Assert.Contains("Key configuration not found!", output);
        }

        [Fact]
        public void ConflictsAreTheBindingsWithTheSameCombination()
        {
            var keys = new List<KeyContainer> { Key("A", Keys.J), Key("B", Keys.J, true), Key("C", Keys.J, true) };

            // B and C share Ctrl+J and are both reported; A with plain J clashes with neither, so
            // A and B alone give false.
            Assert.True(KeyHandlingCommons.KeyCombinationAlreadyInList(keys, out var names));
            Assert.Equal(new[] { "B", "C" }, names);
            Assert.False(KeyHandlingCommons.KeyCombinationAlreadyInList(keys.GetRange(0, 2), out _));
            // Asking for Ctrl+J under the name A finds B and C; asking for plain J finds only A's
            // own binding, which does not count.
            Assert.True(KeyHandlingCommons.KeyCombinationAlreadyInUseByDifferentKey(Key("A", Keys.J, true), keys, out var used));
            Assert.Equal(new[] { "B", "C" }, used);
            Assert.False(KeyHandlingCommons.KeyCombinationAlreadyInUseByDifferentKey(Key("A", Keys.J), keys, out _));
        }

        [Fact]
        public void FilterThrottlesOnlyItsIncludedKeys()
        {
            var passed = new List<Keys>();
            // Only J is throttled, because K is not in IncludedKeys.
            var filter = new KeyEventFilter { BlockingTimeFrame = 100, IncludedKeys = new List<KeyContainer> { Key("A", Keys.J) } };
            filter.FilteredKeyEvent += (sender, e) => passed.Add(e.KeyData);

            // The second J within the block time is dropped, both K presses pass, and after the
            // 300 ms sleep J passes again.
            filter.FilterKeyEvent(null, new KeyEventArgs(Keys.J));
            filter.FilterKeyEvent(null, new KeyEventArgs(Keys.J));
            filter.FilterKeyEvent(null, new KeyEventArgs(Keys.K));
            filter.FilterKeyEvent(null, new KeyEventArgs(Keys.K));
            Thread.Sleep(300);
            filter.FilterKeyEvent(null, new KeyEventArgs(Keys.J));

            Assert.Equal(new[] { Keys.J, Keys.K, Keys.K, Keys.J }, passed.ToArray());
        }

        [Fact]
        public void MenuButtonsCallTheirHandlers()
        {
            var called = new List<string>();
            var builder = new MenuBuilder();
            builder.AddMenuItem("Plain", () => called.Add("plain"));
            builder.AddMenuItem("With argument", text => called.Add(text), "argument");
            // Each key button calls the handler with its binding's name.
            var keyButtons = builder.CreateKeyMenuButtons(new List<KeyContainer> { Key("Open", Keys.M) }, name => called.Add(name), () => { });

            builder.MenuItems.ForEach(item => item.Activate());
            keyButtons[0].Activate();

            Assert.Equal(new[] { "plain", "argument", "Open" }, called);
            // An empty key list is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => builder.CreateKeyMenuButtons(new List<KeyContainer>(), name => { }, () => { }));
        }

        [Fact]
        public void RemovingAButtonTellsWhetherItWasThere()
        {
            var builder = new MenuBuilder();
            builder.AddMenuItem("Plain", () => { });

            // Removing an absent item returns false; removing a present one returns true and
            // leaves the list empty.
            Assert.False(builder.RemoveMenuItem("Missing"));
            Assert.True(builder.RemoveMenuItem("Plain"));
            Assert.Empty(builder.MenuItems);
        }
    }
}
