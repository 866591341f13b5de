// Small replacement of the NativeUI menu library, which no registry serves here: only the members
// that MenuHandling and MenuBuilder call. ProcessMenus works the visible menu with the keys held in
// the current frame; a menu prints its title and items when it becomes visible.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VAutodrive.Tests")]

namespace NativeUI
{
    /// <summary>
    /// Menus and items here only print to the console; NativeUI draws them on screen.
    /// </summary>
    public delegate void IndexChangedEvent(UIMenu sender, int newIndex);

    public delegate void ItemActivatedEvent(UIMenu sender, UIMenuItem selectedItem);

    public class MenuPool
    {
        private readonly List<UIMenu> _menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            _menus.Add(menu);
        }

        /// <summary>
        /// Only the first visible menu reacts, to raw key state; NativeUI processes every menu in
        /// the pool through game controls.
        /// </summary>
        public void ProcessMenus()
        {
            _menus.FirstOrDefault(menu => menu.Visible)?.ProcessKeys();
        }
    }

    public class UIMenu
    {
        private readonly string _subtitle;
        private readonly string _title;
        private bool _visible;

        public UIMenu(string title, string subtitle)
        {
            _title = title;
            _subtitle = subtitle;
        }

        public event IndexChangedEvent OnIndexChange;

        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value && !_visible)
                {
                    System.Console.WriteLine("menu: " + _title + " " + _subtitle);
                    MenuItems.ForEach(item => System.Console.WriteLine("menu item: " + (item.Selected ? "> " : "  ") + item.Text));
                }
                _visible = value;
            }
        }

        internal int CurrentSelection => System.Math.Max(0, MenuItems.FindIndex(item => item.Selected));

        public void AddItem(UIMenuItem item)
        {
            item.Parent = this;
            MenuItems.Add(item);
        }

        public void RefreshIndex()
        {
            MenuItems.ForEach(item => item.Selected = false);
            if (MenuItems.Count > 0)
            {
                MenuItems[0].Selected = true;
            }
        }

        internal void ProcessKeys()
        {
            if (MenuItems.Count == 0)
            {
                return;
            }
            var index = CurrentSelection;
            if (Game.IsKeyPressed(Keys.Return))
            {
                MenuItems[index].Activate();
                return;
            }
            var step = Game.IsKeyPressed(Keys.Down) ? 1 : Game.IsKeyPressed(Keys.Up) ? -1 : 0;
            if (step == 0)
            {
                return;
            }
            MenuItems[index].Selected = false;
            index = (index + step + MenuItems.Count) % MenuItems.Count;
            MenuItems[index].Selected = true;
            OnIndexChange?.Invoke(this, index);
        }
    }

    public class UIMenuItem
    {
        private bool _selected;

        public UIMenuItem(string text) : this(text, string.Empty)
        {
        }

        /// <summary>
        /// The description is dropped; NativeUI keeps it as the item's Description.
        /// </summary>
        public UIMenuItem(string text, string description)
        {
            Text = text;
        }

        public event ItemActivatedEvent Activated;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (value && Parent != null && Parent.Visible)
                {
                    System.Console.WriteLine("menu item selected: " + Text);
                }
            }
        }

        public string Text { get; set; }

        internal UIMenu Parent { get; set; }

        internal void Activate()
        {
            Activated?.Invoke(Parent, this);
        }
    }
}
